/*
 * Sets up a tank or static turret when its scene object starts, and holds the tuning values, part
 * choices and scene references that other components read. On Start, an object named "Tank" does
 * several things in order. It adds itself to GameControl's tank list and, if it is the player,
 * picks its loadout from saved equipment. It then passes the part choices to
 * GameControl.SetLoadout and reattaches the barrel, aim camera, muzzle flash and muzzle to the
 * built parts. Last, GameControl.SetStats fills in stats and health is topped up. An object named
 * "Turret" only looks up its barrel, hides its first muzzle flash and takes its team colour.
 * SpawnStuff adds random enemies through GameControl, and MainMenu banks earned rewards, saves and
 * leaves the match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class Initialization : MonoBehaviour
{
    [Header("Teams")]
    public bool isFriendly = true;
    public bool isPlayer = true;

    [Header("Health")]
    public bool isDead = false;
    public int healthMax = 500;
    public int healthCurrent = 500;
    public int armor = 100;
    public float armorBlock;
    public float maxSpeed = 30f;
    public float damageThreshold = 0.75f;
    public float maxSpeedDamage = 0.25f;
    public float turnRate = 45f;

    [Header("Turret")]
    public float turretRotationRate = 90f;
    public float verticalClampTopTurret = -45f;
    public float verticalClampBottomTurret = 10f;
    public float verticalClampTopNoTurret = -45f;
    public float verticalClampBottomNoTurret = 5f;
    public float horizontalClamp = 30f;

    [Header("Movement")]
    public float velocity = 0f;
    public float velocityLast = 0f;

    [Header("Sensitivity")]
    public float sensitivity = 100f;
    public float sensitivityScoped = 100f;
    public float sensitivityCurrent = 100f;

    [Header("Shooting Stats")]
    public float spread = 10f;
    public float reloadTime;
    public float reloadSpeed = 5f;
    public float power = 0f;
    public float damageMod = 1f;
    public float recoilMod = 1f;
    /// <summary>
    /// Inventory.Update resupplies and resets this to GameControl's shotsPerResupply when it
    /// reaches exactly 0.
    /// </summary>
    public int shotsUntilResupply;

    [Header("Part List")]
    public List<GameObject> trackObjects;
    public List<GameObject> girderObjects;
    public List<GameObject> armorObjects;
    public List<GameObject> turretObjects;
    public List<GameObject> barrelObjects;

    /// <summary>
    /// Only the player tank reads this; when it is false, the five part fields below keep their
    /// Inspector values, as they do for every non-player tank.
    /// </summary>
    public bool useSaveLoadout = true;

    public GameControl.TrackParts tracks;
    public GameControl.GirderParts girders;
    public GameControl.ArmorParts armorLevel;
    public GameControl.TurretParts turret;
    public GameControl.BarrelParts barrel;

    [Header("General")]
    public Rigidbody rb;

    public GameObject cameraThirdPerson;
    public GameObject cameraAim;
    public GameObject flashlight;
    public GameObject headlights;

    public List<GameObject> muzzleFlashes;
    public GameObject muzzle;
    public AudioController audioController;

    [Header("HUD - General")]
    public GameObject escapeMenu;
    public GameObject healthHUD;
    public GameObject healthBar;
    public GameObject healthBarLoss;
    public GameObject healthText;
    public GameObject armorHUD;
    public GameObject armorBar;
    public GameObject armorText;
    public GameObject powerHUD;
    public GameObject powerBar;
    public GameObject weaponName;
    public GameObject weaponImage;
    public GameObject weaponFrame;
    public GameObject weaponAmount;
    public GameObject speedHUD;
    public GameObject speedText;
    public GameObject speedometerHUD;
    public GameObject speedometerBar;
    public GameObject speedometerLimit;
    public GameObject reloadHUD;
    public GameObject reloadBar;

    [Header("HUD - Aim")]
    public GameObject aimCornerTL;
    public GameObject aimCornerTR;
    public GameObject aimCornerBL;
    public GameObject aimCornerBR;
    public GameObject aimWallT;
    public GameObject aimWallB;
    public GameObject aimWallL;
    public GameObject aimWallR;
    public GameObject aimGuidelineL;
    public GameObject aimGuidelineR;
    public GameObject aimPowerHUD;
    public GameObject aimPowerBar;
    public GameObject aimReloadHUD;
    public GameObject aimReloadBar;
    public GameObject aimDot;
    public GameObject aimTankParent;
    public GameObject aimChasseDirection;
    public GameObject aimTurretDirection;
    public GameObject aimForwardDirection;
    public GameObject aimCameraDirection;

    [Header("HUD - Third Person")]
    public GameObject displayParent;
    public GameObject healthDisplayBorder;
    public GameObject healthDisplayBackground;
    public GameObject healthDisplayBar;
    public GameObject healthDisplayBarLoss;
    public GameObject healthDisplayText;
    public GameObject armorDisplayBorder;
    public GameObject armorDisplayBackground;
    public GameObject armorDisplayBar;
    public GameObject armorDisplayText;
    public GameObject usernameDisplay;

    [Header("Particles")]
    public ParticleSystem smokeEngine;
    public ParticleSystem fireEngine;
    public ParticleSystem smokeBurst;
    public ParticleSystem smokePlume;
    public ParticleSystem fireball;
    public ParticleSystem explosionShrapnel;
    public GameObject smokeTrail;
    public ParticleSystem shrapnel;

    public bool paused = false;
    /// <summary>
    /// Inventory sets inventoryOpen when its screen opens and closes, and it reads paused and
    /// isCurrentlyShooting to block opening the screen.
    /// </summary>
    public bool inventoryOpen = false;
    public bool isCurrentlyShooting = false;

    [Header("Read Only")]
    public float fov = 60.0f;

    public int totalMass = 750;
    
    public float acceleration = 100f;

    public GameObject barrelObject;
    public GameObject turretObject;

    public GameObject phantomTarget;
    public GameObject phantomCamera;
    public GameObject phantomAim;

    public List<GameObject> partList = new List<GameObject>();

    /// <summary>
    /// Spawns one random enemy at a random ground point: a tank when tank is true, otherwise a
    /// turret. Integer Random.Range excludes its upper bound, so x falls in -240..-11 and z in
    /// 10..239.
    /// </summary>
    public void SpawnStuff(bool tank)
    {
        if (tank)
        {
            // Builds a five-digit number from independent random digits: 1–3, then three digits of
            // 1–4, then 1–5. Rolls of 2, 3, 1, 4 and 5 give 23145, which is passed to SpawnTank as
            // its last argument.
            int b = Random.Range(1, 4) * 10000;
            b += Random.Range(1, 5) * 1000;
            b += Random.Range(1, 5) * 100;
            b += Random.Range(1, 5) * 10;
            b += Random.Range(1, 6);

            GameControl.gc.SpawnTank(new Vector3(Random.Range(-240, -10), 0, Random.Range(10, 240)), Vector3.zero, false, b);
        }
        else
        {
            // Picks an index from 0 to one less than the number of TurretType values and casts it
            // to the enum.
            GameControl.gc.SpawnTurret(new Vector3(Random.Range(-240, -10), 0, Random.Range(10, 240)), Vector3.zero, (AIHandler.TurretType)Random.Range(0, System.Enum.GetValues(typeof(AIHandler.TurretType)).Length));
        }
    }

    private void Start()
    {
        //Setup
        if (gameObject.name == "Tank")
        {
            // Every tank registers here, player or not, before any loadout or stat work.
            GameControl.gc.tankList.Add(this);

            if (isPlayer)
            {
                // The cursor is locked and hidden for the player from the start of the match.
                fov = PlayerPrefs.GetFloat("fov");
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                SaveInfo saveInfo = GameControl.gc.GetComponent<SaveInfo>();

                // For each part, slot 0 is taken whenever it is marked equipped, with no unlock
                // check. Later slots need both the equipped and unlocked flags, and the first
                // match in index order wins. When none match, the slot-0 part is used, so if slots
                // 0 and 2 are both equipped, slot 0 wins.
                if (useSaveLoadout)
                {
                    // Set turret
                    if (saveInfo.turretsEquipped[0])
                        turret = GameControl.TurretParts.closed;

                    else if (saveInfo.turretsEquipped[1] && saveInfo.turretsUnlocked[1])
                        turret = GameControl.TurretParts.open;

                    else if (saveInfo.turretsEquipped[2] && saveInfo.turretsUnlocked[2])
                        turret = GameControl.TurretParts.destroyer;

                    else if (saveInfo.turretsEquipped[3] && saveInfo.turretsUnlocked[3])
                        turret = GameControl.TurretParts.spaced;
                    else
                        turret = GameControl.TurretParts.closed;

                    // Set barrel
                    if (saveInfo.barrelsEquipped[0])
                        barrel = GameControl.BarrelParts.rifled;

                    else if (saveInfo.barrelsEquipped[1] && saveInfo.barrelsUnlocked[1])
                        barrel = GameControl.BarrelParts.smooth;

                    else if (saveInfo.barrelsEquipped[2] && saveInfo.barrelsUnlocked[2])
                        barrel = GameControl.BarrelParts.suppressed;

                    else if (saveInfo.barrelsEquipped[3] && saveInfo.barrelsUnlocked[3])

                        barrel = GameControl.BarrelParts.braked;
                    else if (saveInfo.barrelsEquipped[4] && saveInfo.barrelsUnlocked[4])
                        barrel = GameControl.BarrelParts.autoCannon;
                    else
                        barrel = GameControl.BarrelParts.rifled;

                    // Set armor
                    if (saveInfo.armorEquipped[0])
                        armorLevel = GameControl.ArmorParts.medium;

                    else if (saveInfo.armorEquipped[1] && saveInfo.armorUnlocked[1])
                        armorLevel = GameControl.ArmorParts.light;

                    else if (saveInfo.armorEquipped[2] && saveInfo.armorUnlocked[2])
                        armorLevel = GameControl.ArmorParts.heavy;

                    else if (saveInfo.armorEquipped[3] && saveInfo.armorUnlocked[3])
                        armorLevel = GameControl.ArmorParts.spaced;
                    else
                        armorLevel = GameControl.ArmorParts.medium;

                    // Set track
                    if (saveInfo.tracksEquipped[0])
                        tracks = GameControl.TrackParts.rubber;

                    else if (saveInfo.tracksEquipped[1] && saveInfo.tracksUnlocked[1])
                        tracks = GameControl.TrackParts.metal;

                    else if (saveInfo.tracksEquipped[2] && saveInfo.tracksUnlocked[2])
                        tracks = GameControl.TrackParts.wheels;
                    else
                        tracks = GameControl.TrackParts.rubber;

                    // Set girders
                    if (saveInfo.girdersEquipped[0])
                        girders = GameControl.GirderParts.girder;

                    else if (saveInfo.girdersEquipped[1] && saveInfo.girdersUnlocked[1])
                        girders = GameControl.GirderParts.sideSkirts;

                    else if (saveInfo.girdersEquipped[2] && saveInfo.girdersUnlocked[2])
                        girders = GameControl.GirderParts.none;

                    else if (saveInfo.girdersEquipped[3] && saveInfo.girdersUnlocked[3])
                        girders = GameControl.GirderParts.spaced;
                    else
                        girders = GameControl.GirderParts.girder;
                }

                // Only the player tank starts the Shooting weapon coroutine here.
                StartCoroutine(GetComponent<Shooting>().NewWeapon());
            }
            else
            {
                // Tanks that are not the player hide both HUD sets and switch off their own two
                // cameras.
                GetComponent<CameraControl>().SetGeneralHUD(false);
                GetComponent<CameraControl>().SetAimHUD(false);

                cameraThirdPerson.SetActive(false);
                cameraAim.SetActive(false);
            }

            // Sensitivities are stored negated, and this runs for every tank, not only the player.
            sensitivity = -PlayerPrefs.GetFloat("sensitivity");
            sensitivityScoped = -PlayerPrefs.GetFloat("sensitivityScoped");
            sensitivityCurrent = sensitivity;

            // Applies the chosen parts to this object; the reparenting below runs after it and
            // uses barrelObject and turretObject.
            GameControl.SetLoadout(gameObject, tracks, girders, armorLevel, turret, barrel);

            // The barrel follows turret rotation, and the aim camera, first muzzle flash and
            // muzzle follow the barrel, placed 1.9, 1.85 and 1.9 units along its local forward
            // axis.
            barrelObject.transform.parent = turretObject.transform;
            cameraAim.transform.parent = barrelObject.transform;
            cameraAim.transform.localPosition = new Vector3(0, 0, 1.9f);
            muzzleFlashes[0].transform.parent = barrelObject.transform;
            muzzleFlashes[0].transform.localPosition = new Vector3(0, 0, 1.85f);
            muzzle.transform.parent = barrelObject.transform;
            muzzle.transform.localPosition = new Vector3(0, 0, 1.9f);
            // Both phantom helpers start at the turret's world position.
            phantomTarget.transform.position = turretObject.transform.position;
            phantomAim.transform.position = turretObject.transform.position;

            // Runs only after the loadout is applied and the parts are reattached.
            GameControl.SetStats(this);

            // Requires at least four muzzle flashes; all start hidden, and the aim camera is
            // switched off, leaving only the third-person camera active for the player.
            muzzleFlashes[0].SetActive(false);
            muzzleFlashes[1].SetActive(false);
            muzzleFlashes[2].SetActive(false);
            muzzleFlashes[3].SetActive(false);
            cameraAim.SetActive(false);

            GetComponent<TankColorSwap>().ChangeColor(isFriendly);

            // Both cameras take the same fov; for non-players this is the Inspector value, since
            // only the player reads PlayerPrefs.
            cameraAim.GetComponent<Camera>().fieldOfView = fov;
            cameraThirdPerson.GetComponent<Camera>().fieldOfView = fov;

            // Set last, so the tank starts at full health using whatever healthMax holds after
            // SetStats.
            healthCurrent = healthMax;
        }
        else if (gameObject.name == "Turret")
        {
            // Requires a direct child named "Turret Barrel"; turrets skip all loadout and stat
            // setup, and objects named neither "Tank" nor "Turret" get no setup at all.
            barrelObject = transform.Find("Turret Barrel").gameObject;
            muzzleFlashes[0].SetActive(false);
            GetComponent<TankColorSwap>().ChangeColor(isFriendly);
        }
    }

    /// <summary>
    /// Returns to the main menu. The tank, turret, dispenser and crate lists are replaced with new
    /// empty lists before the scene changes. Earned XP and sines are added to the totals and zeroed
    /// before SaveStats, so a second call adds nothing more.
    /// </summary>
    public void MainMenu()
    {
        GameControl.gc.gameMode = GameControl.GameModes.MainMenu;
        GameControl.gc.tankList = new List<Initialization>();
        GameControl.gc.turretList = new List<Initialization>();
        GameControl.gc.healthDispenserList = new List<DispenserHandler>();
        GameControl.gc.supplyCrateList = new List<CrateHandler>();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        GameControl.gc.GetComponent<SaveInfo>().totalXP += GameControl.gc.GetComponent<SaveInfo>().xpEarned;
        GameControl.gc.GetComponent<SaveInfo>().xpEarned = 0;
        GameControl.gc.GetComponent<SaveInfo>().sines += GameControl.gc.GetComponent<SaveInfo>().sinesEarned;
        GameControl.gc.GetComponent<SaveInfo>().sinesEarned = 0;
        GameControl.gc.GetComponent<SaveInfo>().SaveStats();
        // The scene loads last, after the save has run.
        SceneManager.LoadScene("Main Menu");
    }
}

/*
 * Keeps one persistent set of game-wide state: saved key bindings, registries of spawned objects,
 * game-mode rules and weapon tier lists. It also provides helpers that spawn tanks, turrets,
 * health dispensers, supply crates and firing-range targets. Awake claims the static gc reference,
 * loads bindings from PlayerPrefs and builds the weapon lists from Resources. Most static helpers
 * work through gc, so they depend on Awake having run first. Every spawner first finds the ground
 * with a downward raycast from height 100. Tanks are assembled in two steps: SetLoadout toggles
 * the visible part objects and rebuilds partList, and SetStats scales the tank prefab's base
 * values by per-part modifiers. DmgCalc and ProjCount follow split and called-strike prefabs
 * recursively to total one shot's damage and projectile count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The booleans reloadInventories, cleanLists and goToTowerOfTurrets work as editor triggers.
/// Ticking one in the inspector makes Update clear it and run its action once.
/// </summary>
public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake. ApplyControls, ReloadWeaponLists, FindWeaponTier,
    /// FindWeaponNumber and SetStats dereference it, so calling them before any GameControl has
    /// woken throws NullReferenceException.
    /// </summary>
    public static GameControl gc;

	private void Awake()
    {
        // A second GameControl, for example one placed in a scene that is loaded later, destroys
        // its own GameObject. The first instance keeps its bindings, lists and settings.
        if (gc == null)
        {
            gc = this;
        }
        else
        {
            Destroy(gameObject);
            // Destroy only takes effect at the end of the frame. Without this return, the
            // duplicate would still run the setup below, including DontDestroyOnLoad and a full
            // weapon reload.
            return;
        }
        // Keeps this object across scene loads, so the registries, rules and bindings survive
        // changes of game mode.
        DontDestroyOnLoad(gameObject);

		// Each binding is stored as a KeyCode member name, and the given default is used when
		// nothing is saved. Enum.Parse throws if the saved text is not a KeyCode name. The
		// PlayerPrefs keys must match the ones ApplyControls writes.
		forward = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("forwardKey", "W"));
        backward = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("backwardKey", "S"));
        left = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("leftKey", "A"));
        right = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("rightKey", "D"));
        inventory = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("inventoryKey", "I"));
        handBrake = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("handBrakeKey", "Space"));
        // This binding is stored under "toggleFlashlight", without the Key suffix the others use.
        // ApplyControls writes the same key, so a rename must change both places.
        toggleFlashlight = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("toggleFlashlight", "F"));

        // Awake runs once for the persistent instance, so this captures only the first
        // TerrainCollider found in the scene that was open at startup.
        terrain = FindObjectOfType<TerrainCollider>();

        // Caps the frame rate at 60 frames per second for the whole session.
        Application.targetFrameRate = 60;

        // Must follow the gc assignment, because ReloadWeaponLists is static and reads and writes
        // everything through gc.
        ReloadWeaponLists();
	}

    /// <summary>
    /// Bindings live only in memory until ApplyControls writes them to PlayerPrefs. Changing a
    /// property alone is lost on restart.
    /// </summary>
    public KeyCode forward { get; set; }
    public KeyCode backward { get; set; }
    public KeyCode left { get; set; }
    public KeyCode right { get; set; }
    public KeyCode handBrake { get; set; }
    public KeyCode inventory { get; set; }
    public KeyCode toggleFlashlight { get; set; }

    /// <summary>
    /// Writes each binding as its KeyCode name, the same form Awake parses back. It does not call
    /// PlayerPrefs.Save, so the values reach disk only when Unity flushes PlayerPrefs itself, such
    /// as on a normal quit.
    /// </summary>
    public static void ApplyControls()
    {
        PlayerPrefs.SetString("forwardKey", gc.forward.ToString());
        PlayerPrefs.SetString("backwardKey", gc.backward.ToString());
		PlayerPrefs.SetString("leftKey", gc.left.ToString());
		PlayerPrefs.SetString("rightKey", gc.right.ToString());
        PlayerPrefs.SetString("inventoryKey", gc.inventory.ToString());
        PlayerPrefs.SetString("handBrakeKey", gc.handBrake.ToString());
        PlayerPrefs.SetString("toggleFlashlight", gc.toggleFlashlight.ToString());
    }

    /// <summary>
    /// Places a tank and configures it from a five-digit layout code read left to right: tracks,
    /// girders, armor, turret, barrel. The default 11111 gives metal tracks, girder, light armor,
    /// closed turret and rifled barrel. 23412 gives rubber tracks, no girders, spaced armor, closed
    /// turret and smooth barrel. A digit outside a slot's range leaves that part at the prefab's
    /// value. A number with fewer than five digits, including a negative one whose string starts
    /// with "-", either throws from Substring or misreads its slots.
    /// </summary>
    public void SpawnTank(Vector3 pos, Vector3 rot, bool friendly = false, int layout = 11111)
    {
        RaycastHit raycastHit;
        // The ray starts at y = 100 and only tests the Terrain layer, so it finds the terrain
        // directly below (x, z) and ignores buildings or props in between.
        Physics.Raycast(new Vector3(pos.x, 100f, pos.z), Vector3.down, out raycastHit, 1000f, 1 << LayerMask.NameToLayer("Terrain"));
        // The ground normal's x and z components become the X and Z Euler angles, and the
        // requested yaw is kept. Quaternion.Euler takes degrees, so a normal component of 0.2
        // tilts by 0.2 degrees on that axis.
        rot = new Vector3(raycastHit.normal.x, rot.y, raycastHit.normal.z);

        // A y of exactly zero means "snap to ground": the object is placed one unit above the hit
        // point. Any other y is used unchanged.
        if (pos.y == 0)
        {
            pos = new Vector3(pos.x, raycastHit.point.y + 1, pos.z);
        }

        // An exact zero yaw is treated as unspecified and replaced with a random whole-number yaw
        // from -180 to 179, since the int overload of Random.Range excludes its maximum. A
        // deliberate yaw of 0 therefore cannot be requested.
        if (rot.y == 0)
        {
            rot = new Vector3(rot.x, UnityEngine.Random.Range(-180, 180), rot.z);
        }

        // The object is instantiated at the scene root with no parent. The prefab needs an
        // Initialization component on its root, or the assignments below throw.
        Initialization component = Instantiate(tankPrefab, pos, Quaternion.Euler(rot), null).GetComponent<Initialization>();

        component.isPlayer = false;
        component.isFriendly = friendly;
        component.name = "Tank";

        // The digits are a code of their own, not enum ordinals. For example, 1 selects metal even
        // though rubber is the first TrackParts member, and 1 in the armor slot selects light
        // although medium comes first in ArmorParts.
        if(layout.ToString().Substring(0, 1) == "1") { component.tracks = TrackParts.metal; }
        else if (layout.ToString().Substring(0, 1) == "2") { component.tracks = TrackParts.rubber; }
        else if (layout.ToString().Substring(0, 1) == "3") { component.tracks = TrackParts.wheels; }

        if (layout.ToString().Substring(1, 1) == "1") { component.girders = GirderParts.girder; }
        else if (layout.ToString().Substring(1, 1) == "2") { component.girders = GirderParts.sideSkirts; }
        else if (layout.ToString().Substring(1, 1) == "3") { component.girders = GirderParts.none; }
        else if (layout.ToString().Substring(1, 1) == "4") { component.girders = GirderParts.spaced; }

        if (layout.ToString().Substring(2, 1) == "1") { component.armorLevel = ArmorParts.light; }
        else if (layout.ToString().Substring(2, 1) == "2") { component.armorLevel = ArmorParts.medium; }
        else if (layout.ToString().Substring(2, 1) == "3") { component.armorLevel = ArmorParts.heavy; }
        else if (layout.ToString().Substring(2, 1) == "4") { component.armorLevel = ArmorParts.spaced; }

        if (layout.ToString().Substring(3, 1) == "1") { component.turret = TurretParts.closed; }
        else if (layout.ToString().Substring(3, 1) == "2") { component.turret = TurretParts.open; }
        else if (layout.ToString().Substring(3, 1) == "3") { component.turret = TurretParts.destroyer; }
        else if (layout.ToString().Substring(3, 1) == "4") { component.turret = TurretParts.spaced; }

        // The barrel slot accepts 1 to 5. BarrelParts.none has no digit, so any other value keeps
        // the prefab's barrel.
        if (layout.ToString().Substring(4, 1) == "1") { component.barrel = BarrelParts.rifled; }
        else if (layout.ToString().Substring(4, 1) == "2") { component.barrel = BarrelParts.smooth; }
        else if (layout.ToString().Substring(4, 1) == "3") { component.barrel = BarrelParts.suppressed; }
        else if (layout.ToString().Substring(4, 1) == "4") { component.barrel = BarrelParts.braked; }
        else if (layout.ToString().Substring(4, 1) == "5") { component.barrel = BarrelParts.autoCannon; }
    }

    /// <summary>
    /// Uses the same placement rules as SpawnTank. It then configures the AIHandler on the turret
    /// and registers the turret in turretList.
    /// </summary>
    public void SpawnTurret(Vector3 pos, Vector3 rot, AIHandler.TurretType turretType, float diffMod = 1, bool friendly = false)
    {
        RaycastHit raycastHit;
        // Unlike the tank raycast, this one hits every layer except Ceiling. A turret can
        // therefore land on a roof, a platform or any collider below y = 100, not only on terrain.
        Physics.Raycast(new Vector3(pos.x, 100f, pos.z), Vector3.down, out raycastHit, 1000f, ~(1 << LayerMask.NameToLayer("Ceiling")));
        rot = new Vector3(raycastHit.normal.x, rot.y, raycastHit.normal.z);

        if (pos.y == 0)
        {
            pos = new Vector3(pos.x, raycastHit.point.y + 1, pos.z);
        }

        if (rot.y == 0)
        {
            rot = new Vector3(rot.x, UnityEngine.Random.Range(-180, 180), rot.z);
        }

        Initialization component = Instantiate(turretPrefab, pos, Quaternion.Euler(rot), null).GetComponent<Initialization>();

        component.isPlayer = false;
        // The turret prefab must carry an AIHandler on the same object as Initialization. Each of
        // these lines looks it up again with GetComponent.
        component.GetComponent<AIHandler>().isAI = true;
        component.GetComponent<AIHandler>().difficultyModifier = diffMod;

        component.GetComponent<AIHandler>().turretType = turretType;
        component.isFriendly = friendly;
        component.name = "Turret";

        // Turrets stay in this list after being destroyed. Unity makes destroyed components
        // compare equal to null, and such entries remain until CleanLists strips them.
        turretList.Add(component);
    }

    /// <summary>
    /// Creates a dispenser that starts full: health fills both current and maximum health, and
    /// fluid fills both the pool and its maximum. The remaining parameters are copied as given.
    /// </summary>
    public void SpawnHealthDispenser(Vector3 pos, Vector3 rot, int health, float fluid, bool friendly,
        float diffMod = 1f, float refillTime = 0, float dispenseRate = 0.1f, float range = 10)
    {
        RaycastHit raycastHit;
        // Same ground search as the turret spawner, so dispensers can also rest on non-terrain
        // colliders below the Ceiling layer.
        Physics.Raycast(new Vector3(pos.x, 100f, pos.z), Vector3.down, out raycastHit, 1000f, ~(1 << LayerMask.NameToLayer("Ceiling")));
        rot = new Vector3(raycastHit.normal.x, rot.y, raycastHit.normal.z);

        if (pos.y == 0)
        {
            pos = new Vector3(pos.x, raycastHit.point.y + 1, pos.z);
        }

        if (rot.y == 0)
        {
            rot = new Vector3(rot.x, UnityEngine.Random.Range(-180, 180), rot.z);
        }

        DispenserHandler component = Instantiate(healthDispenser, pos, Quaternion.Euler(rot), null).GetComponent<DispenserHandler>();

        component.healthCurrent = health;
        component.healthMax = health;

        component.healthPool = fluid;
        component.maxHealthPool = fluid;
        component.difficultyModifier = diffMod;
        component.refillTime = refillTime;
        component.dispenseRate = dispenseRate;

        component.isFriendly = friendly;
        component.rangeLimit = range;

        component.name = "Health Dispenser";

        // Registered for later lookup. As with the other registries, destroyed dispensers leave
        // null entries until CleanLists runs.
        healthDispenserList.Add(component);
    }

    /// <summary>
    /// Chooses the prefab and display name from crateType. A CrateType other than the three handled
    /// spawns nothing, although the raycast and random yaw are still computed.
    /// </summary>
    public void SpawnSupplyCrate(Vector3 pos, Vector3 rot, CrateHandler.CrateType crateType, float mod = 1)
    {
        RaycastHit raycastHit;
        Physics.Raycast(new Vector3(pos.x, 100f, pos.z), Vector3.down, out raycastHit, 1000f, ~(1 << LayerMask.NameToLayer("Ceiling")));
        rot = new Vector3(raycastHit.normal.x, rot.y, raycastHit.normal.z);

        if (pos.y == 0)
        {
            pos = new Vector3(pos.x, raycastHit.point.y + 1, pos.z);
        }

        if (rot.y == 0)
        {
            rot = new Vector3(rot.x, UnityEngine.Random.Range(-180, 180), rot.z);
        }

        // Each branch repeats the same steps with a different prefab. The prefab must have a
        // CrateHandler on its root for modifier and registration to work.
        if (crateType == CrateHandler.CrateType.Wooden)
        {
            CrateHandler component = Instantiate(woodenCrate, pos, Quaternion.Euler(rot), null).GetComponent<CrateHandler>();
            component.modifier = mod;
            component.name = "Wooden Crate";
            supplyCrateList.Add(component);
        }
        else if (crateType == CrateHandler.CrateType.Reinforced)
        {
            CrateHandler component = Instantiate(reinforcedCrate, pos, Quaternion.Euler(rot), null).GetComponent<CrateHandler>();
            component.modifier = mod;
            component.name = "Reinforced Crate";
            supplyCrateList.Add(component);
        }
        else if (crateType == CrateHandler.CrateType.Enchanted)
        {
            CrateHandler component = Instantiate(enchantedCrate, pos, Quaternion.Euler(rot), null).GetComponent<CrateHandler>();
            component.modifier = mod;
            component.name = "Enchanted Crate";
            supplyCrateList.Add(component);
        }
    }

    /// <summary>
    /// Coroutine that respawns a firing-range target. After respawnDelay seconds it builds a fresh
    /// target at the saved pose, copies every setting onto it, registers it, and only then destroys
    /// the old object. It must be started with StartCoroutine. Starting it on this persistent
    /// object rather than on the target lets it finish after the old target is gone.
    /// </summary>
    public IEnumerator ReplaceTarget(GameObject tGameObject, Vector3 tPosition, Quaternion tRotation, RangeTarget.DeathType deathType,
        int health, int armor, float armorP, float respawnDelay, float tHorizDist, float tVertDist, float tMoveSpeed)
    {
        // WaitForSeconds counts scaled time, so setting Time.timeScale to 0 also holds the
        // respawn.
        yield return new WaitForSeconds(respawnDelay);
        GameObject rt = Instantiate(targetPrefab, tPosition, tRotation, null);
        rt.name = "Target";
        RangeTarget rtRef = rt.GetComponent<RangeTarget>();
        // The new target is added to rangeTargetList before its fields are set. The old target's
        // entry turns null once destroyed and stays until CleanLists.
        gc.rangeTargetList.Add(rtRef);
        rtRef.health = health;
        rtRef.armor = armor;
        rtRef.armorP = armorP;
        // respawnDelay and the other settings are carried over, so each replacement behaves like
        // the target it replaces, including when it respawns.
        rtRef.respawnDelay = respawnDelay;
        rtRef.deathType = deathType;
        rtRef.horizontalDistance = tHorizDist;
        rtRef.verticalDistance = tVertDist;
        rtRef.movementSpeed = tMoveSpeed;
        // Unity's overloaded equality treats an object destroyed during the delay as null. That
        // case skips the Destroy call.
        if (tGameObject != null)
            Destroy(tGameObject);
    }

    /// <summary>
    /// Applies the weapon rules for gameMode. FiringRange sets both counts to -1, and
    /// TowerOfTurrets sets 15 starting weapons and 10 shots per resupply. MainMenu matches neither
    /// branch, so the previous values stay in place.
    /// </summary>
    public void UpdateRules()
    {
        if(gc.gameMode == GameModes.FiringRange)
        {
            gc.startingWeapons = -1;
            gc.shotsPerResupply = -1;
        }
        else if(gc.gameMode == GameModes.TowerOfTurrets)
        {
            gc.startingWeapons = 15;
            gc.shotsPerResupply = 10;
        }
    }

    public float difficultyModifier = 1;

	public enum ChasseParts
    {
        MBT,
        AFC,
        BTR,
        SPG,
        ATV,
        TDT,
        VBT
    }

    /// <summary>
    /// Member order sets the integer values Unity serializes for fields of this type. Reordering
    /// members changes the part that existing scenes and prefabs load.
    /// </summary>
    public enum TrackParts
    {
        rubber, 
        metal,
        wheels
    }

    public enum GirderParts
    {
        girder,
        sideSkirts,
        none,
        spaced
    }

    /// <summary>
    /// medium is the first member, so an ArmorParts field that was never assigned holds medium.
    /// </summary>
    public enum ArmorParts
    {
        medium,
        light,
        heavy,
        spaced
    }

    /// <summary>
    /// mounted has no layout digit in SpawnTank and no branch in SetLoadout or SetStats. Both
    /// methods reach their error branch for it.
    /// </summary>
    public enum TurretParts
    {
        closed, 
        open,
        destroyer,
        spaced,
        mounted
    }

    /// <summary>
    /// none has no branch in SetLoadout or SetStats. Both log an error for it.
    /// </summary>
    public enum BarrelParts
    {
        rifled,
        smooth,
        suppressed,
        braked,
        autoCannon,
        none
    }

    public Material blueLight;
    public Material blueMid;
    public Material blueDark;
    public Material redLight;
    public Material redMid;
    public Material redDark;
    public Material neutralLight;
    public Material neutralMid;
    public Material neutralDark;
    public Material highlight;
    public Material dead;
    /// <summary>
    /// Prefabs the spawn methods instantiate. tankPrefab's Initialization also provides the base
    /// values that SetStats scales.
    /// </summary>
    public GameObject tankPrefab;
    public GameObject turretPrefab;
    public GameObject targetPrefab;
    public GameObject healthDispenser;
    public GameObject woodenCrate;
    public GameObject reinforcedCrate;
    public GameObject enchantedCrate;
    public GameObject audioController;
    /// <summary>
    /// Editor trigger: Update calls ReloadWeaponLists once and resets this to false.
    /// </summary>
    public bool reloadInventories;

    /// <summary>
    /// Registries of spawned objects. Destroying an object does not remove its entry; Unity makes
    /// it compare equal to null, and CleanLists removes such entries. SpawnTurret,
    /// SpawnHealthDispenser, SpawnSupplyCrate and ReplaceTarget add to these lists. SpawnTank does
    /// not add to tankList.
    /// </summary>
    public List<Initialization> tankList = new List<Initialization>();
    public List<Initialization> turretList = new List<Initialization>();
    public List<DispenserHandler> healthDispenserList = new List<DispenserHandler>();
    public List<CrateHandler> supplyCrateList = new List<CrateHandler>();
    public List<RangeTarget> rangeTargetList = new List<RangeTarget>();

    /// <summary>
    /// Read by UpdateRules. Assigning a new mode does not change startingWeapons or
    /// shotsPerResupply until UpdateRules is called.
    /// </summary>
    public GameModes gameMode;

    public bool friendlyFire;

    /// <summary>
    /// Written by UpdateRules for the two modes it handles.
    /// </summary>
    public int startingWeapons;
    public int shotsPerResupply;

    public List<int> chassePrices;
    public List<int> trackPrices;
    public List<int> girderPrices;
    public List<int> armorPrices;
    public List<int> turretPrices;
    public List<int> barrelPrices;

    public enum GameModes
    {
        MainMenu,
        FiringRange,
        TowerOfTurrets
    }

    public enum Buffs
    {
        Speed, 
        Quickloading, 
        Regeneration,
        Shield,
        spread,
        Damageboost, 
        Thorns, 
        Radar, 
        Copycat, 
        Reinforced
}
    public enum Debuffs
    {
        Slowness,
        Blindness,
        Stun,
        Inverted,
        Slowloading, 
        Inspread,
        Weaponloss,
        Damagedampen, 
        Deafen, 
        Colorblind
    }

    public static string version = "publicDEV12";
    public static List<string> whiteVersions = new List<string> { "devException", "publicDEV11" };

    /// <summary>
    /// Filled from Resources/Weapons by ReloadWeaponLists. An index into this array is the weapon
    /// number used by FindWeaponTier and ColorWeaponFrame. Each reload replaces the array, so
    /// stored numbers refer to whatever order the new array has.
    /// </summary>
    public GameObject[] WeaponList;
    /// <summary>
    /// The tier lists hold weapon names, not numbers, grouped by the "-N-" tier marker in each
    /// name. ReloadWeaponLists replaces all five with new lists on every reload.
    /// </summary>
    public List<string> WeaponTier1 = new List<string>();
    public List<string> WeaponTier2 = new List<string>();
    public List<string> WeaponTier3 = new List<string>();
    public List<string> WeaponTier4 = new List<string>();
    public List<string> WeaponTier5 = new List<string>();
    /// <summary>
    /// Loaded alongside WeaponList but never sorted into tiers.
    /// </summary>
    public GameObject[] AIWeaponList;

    public TerrainCollider terrain;

    public bool cleanLists;

    [Space(10)]
    public bool goToTowerOfTurrets;

    /// <summary>
    /// Polls the editor trigger flags once per frame. Each flag is cleared before its action runs,
    /// so an action that throws is not retried on every later frame.
    /// </summary>
    private void Update()
    {
        if(reloadInventories)
        {
            reloadInventories = false;
            ReloadWeaponLists();
        }
        if (cleanLists)
        {
            cleanLists = false;
            CleanLists();
        }

        if(goToTowerOfTurrets)
        {
            goToTowerOfTurrets = false;
            // Looks up the UIControl in the current scene each time. If none exists,
            // FindObjectOfType returns null and this call throws.
            FindObjectOfType<UIControl>().TowerOfTurrets();
        }
    }

    /// <summary>
    /// Tints a weapon frame by tier: 1 light gray (value 0.75, no saturation), 2 dark green, 3
    /// blue, 4 purple, 5 yellow. A -1 tier result, or any exception, falls back to red with a
    /// warning. For example, an out-of-range weapon number such as -1 makes FindWeaponTier throw
    /// and ends in the catch.
    /// </summary>
    public static void ColorWeaponFrame(int weapon, Image border)
    {
        try
        {
            int wTier = FindWeaponTier(weapon);
            if (wTier == 1)
                border.color = Color.HSVToRGB(0, 0, 0.75f);
            else if (wTier == 2)
                border.color = Color.HSVToRGB(0.28f, 0.68f, 0.4f);
            else if (wTier == 3)
                border.color = Color.HSVToRGB(0.58f, 1, 0.71f);
            else if (wTier == 4)
                border.color = Color.HSVToRGB(0.78f, 0.74f, 0.54f);
            else if (wTier == 5)
                border.color = Color.HSVToRGB(0.15f, 1, 1);
            else
            {
                Debug.LogWarning("ColorWewaponBorder() couldn't find a weapon tier. Using red instead.");
                border.color = Color.red;
            }
        }
        catch
        {
            // Also catches a null border or an uninitialized gc. In those cases the assignment
            // below throws again, outside any handler.
            Debug.LogWarning("ColorWewaponBorder() couldn't find a weapon tier. Using red instead.");
            border.color = Color.red;
        }
    }

    /// <summary>
    /// RemoveAll with == null uses Unity's overloaded equality. Entries whose GameObject was
    /// destroyed are removed along with true nulls.
    /// </summary>
    public void CleanLists()
    {
        tankList.RemoveAll(item => item == null);
        turretList.RemoveAll(item => item == null);
        tankList.RemoveAll(item => item == null);
        healthDispenserList.RemoveAll(item => item == null);
        supplyCrateList.RemoveAll(item => item == null);
        rangeTargetList.RemoveAll(item => item == null);

        Debug.Log("Cleaned lists!");
    }

    /// <summary>
    /// Estimates one shot's total damage and returns a two-element list. Slot 0 sums damage from
    /// projectiles whose WeaponBasic is not marked isChild, and slot 1 sums damage from those that
    /// are. Split and called-strike prefabs are evaluated by calling DmgCalc on them, so the prefab
    /// references must not form a cycle, or the recursion never ends. Every prefab in those lists
    /// needs a WeaponBasic component.
    /// </summary>
    public List<float> DmgCalc(WeaponBasic wepRef, int calcStyle = 0)
    {
        List<float> dmgCalcArray = new List<float>();
        dmgCalcArray.Add(0);
        dmgCalcArray.Add(0);

        float calcMod;
        // calcStyle picks where to sample the damage range. 0 adds half of damageRange, 1 uses
        // base damage only, and 2 adds the full range. With damage 10 and damageRange 4, these
        // give 12, 10 and 14. Any other value warns, becomes 0, and that corrected value is passed
        // into the recursive calls.
        if (calcStyle == 0) { calcMod = 0.5f; } else if (calcStyle == 1) { calcMod = 0; } else if (calcStyle == 2) { calcMod = 1.0f; }
        else { Debug.LogWarning("Variable calcStyle (" + calcStyle + ") was not assigned properly. Assuming 0 to prevent errors"); calcStyle = 0; calcMod = 0.5f; }

        float rawDmg = 0;
        // Direct hits are per-projectile damage times projectiles per volley times volleys. For
        // example, 12 damage, 3 projectiles and 2 volleys give 72. Damage over time then adds its
        // sampled per-hit value times DOTHits.
        rawDmg += (wepRef.damage + wepRef.damageRange * calcMod) * wepRef.projectileCount * wepRef.volleyCount;
        rawDmg += (wepRef.DOTDamage + wepRef.DOTRange * calcMod) * wepRef.DOTHits;

        // Bounces count only when explodeOnBounce is set. Each bounce adds another sampled hit
        // plus a boost that grows linearly, (i + 1) × bounceDamageBoost. Three bounces with boost
        // 5 add 5 + 10 + 15 = 30 on top of three extra hits.
        for (int i = 0; i < wepRef.bounceNumber; i++)
        {
            if (wepRef.explodeOnBounce == true)
            {
                rawDmg += (wepRef.damage + wepRef.damageRange * calcMod);
                //bounce boost
                rawDmg += (i + 1) * wepRef.bounceDamageBoost;
            }
        }

        // The weapon's own damage goes entirely into one slot, chosen by its isChild flag. The
        // other slot is filled only by split or called projectiles.
        if (!wepRef.isChild)
        { dmgCalcArray[0] = dmgCalcArray[0] + rawDmg; }
        else
        { dmgCalcArray[1] = dmgCalcArray[1] + rawDmg; }

        // Split damage is gathered in its own list so that averaging and scaling apply only to it,
        // not to the direct damage already counted.
        List<float> onExplodeDmgCalcArray = new List<float>();
        onExplodeDmgCalcArray.Add(0);
        onExplodeDmgCalcArray.Add(0);
        // With specificSplits, each listed prefab is counted as many times as its
        // splitObjectCounts entry, and the results are summed, not averaged. Prefabs with counts 3
        // and 1 dealing 20 and 50 contribute 3 × 20 + 50 = 110. splitObjectCounts needs an entry
        // for every index of whichever list is walked, including the apex list.
        if (wepRef.specificSplits == true)
        {
            // When apexSplit or apexShoot is set, the apex list is used and onExplodeSplit is not
            // considered.
            if (wepRef.apexSplit || wepRef.apexShoot)
            {
                int count = 0, count2 = 0;
                for (int i = 0; i < wepRef.apexShootSplitObjects.ToArray().Length; i++)
                {
                    for (int x = wepRef.splitObjectCounts[i]; x > 0; x--)
                    {
                        float dmg1 = DmgCalc(wepRef.apexShootSplitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[0];
                        float dmg2 = DmgCalc(wepRef.apexShootSplitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[1];

                        // Only positive slot values are added. A prefab that deals nothing in a
                        // slot contributes nothing there.
                        if (dmg1 > 0)
                        {
                            count++;
                            onExplodeDmgCalcArray[0] += dmg1;
                        }
                        if (dmg2 > 0)
                        {
                            count2++;
                            onExplodeDmgCalcArray[1] += dmg2;
                        }
                    }
                }
            }
            else if (wepRef.onExplodeSplit)
            {
                int count = 0, count2 = 0;
                for (int i = 0; i < wepRef.splitObjects.ToArray().Length; i++)
                {
                    for (int x = wepRef.splitObjectCounts[i]; x > 0; x--)
                    {
                        float dmg1 = DmgCalc(wepRef.splitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[0];
                        float dmg2 = DmgCalc(wepRef.splitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[1];

                        if (dmg1 > 0)
                        {
                            count++;
                            onExplodeDmgCalcArray[0] += dmg1;
                        }
                        if (dmg2 > 0)
                        {
                            count2++;
                            onExplodeDmgCalcArray[1] += dmg2;
                        }
                    }
                }
            }
        }
        else if (wepRef.apexSplit || wepRef.apexShoot)
        {
            // Without specificSplits, the split prefabs are averaged. Positive results are summed
            // and divided by how many were positive, then scaled by how many pieces spawn. Prefabs
            // dealing 20 and 40 average to 30, and an apexShootSplitCount of 4 gives 120.
            int count = 0, count2 = 0;
            for (int i = 0; i < wepRef.apexShootSplitObjects.ToArray().Length; i++)
            {
                float dmg1 = DmgCalc(wepRef.apexShootSplitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[0];
                float dmg2 = DmgCalc(wepRef.apexShootSplitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[1];

                if (dmg1 > 0)
                {
                    count++;
                    onExplodeDmgCalcArray[0] += dmg1;
                }
                if (dmg2 > 0)
                {
                    count2++;
                    onExplodeDmgCalcArray[1] += dmg2;
                }
            }
            // A count of 0 means no prefab dealt positive damage in that slot. The division is
            // skipped and the sum stays 0.
            if (count != 0)
                onExplodeDmgCalcArray[0] /= count;
            if (count2 != 0)
                onExplodeDmgCalcArray[1] /= count2;
            onExplodeDmgCalcArray[0] *= wepRef.apexShootSplitCount;
            onExplodeDmgCalcArray[1] *= wepRef.apexShootSplitCount;
        }
        else if (wepRef.onExplodeSplit)
        {
            // Same averaging as the apex branch, scaled by splitNumber instead of
            // apexShootSplitCount.
            int count = 0, count2 = 0;
            for (int i = 0; i < wepRef.splitObjects.ToArray().Length; i++)
            {
                float dmg1 = DmgCalc(wepRef.splitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[0];
                float dmg2 = DmgCalc(wepRef.splitObjects[i].GetComponent<WeaponBasic>(), calcStyle)[1];

                if (dmg1 > 0)
                {
                    count++;
                    onExplodeDmgCalcArray[0] += dmg1;
                }
                if (dmg2 > 0)
                {
                    count2++;
                    onExplodeDmgCalcArray[1] += dmg2;
                }
            }
            if(count != 0)
                onExplodeDmgCalcArray[0] /= count;
            if (count2 != 0)
                onExplodeDmgCalcArray[1] /= count2;

            onExplodeDmgCalcArray[0] *= wepRef.splitNumber;
            onExplodeDmgCalcArray[1] *= wepRef.splitNumber;
        }
        // Split damage is added to the direct damage slot by slot, so each slot keeps its own
        // isChild grouping.
        dmgCalcArray[0] = dmgCalcArray[0] + onExplodeDmgCalcArray[0];
        dmgCalcArray[1] = dmgCalcArray[1] + onExplodeDmgCalcArray[1];


        List<float> CA = new List<float>();
        CA.Add(0);
        CA.Add(0);
        // A CallWeaponStrike on the same object adds its called projectiles. Their positive
        // per-slot results are averaged, then multiplied by projectiles × volleys. An average of
        // 25 with 4 projectiles and 2 volleys adds 200.
        if (wepRef.GetComponent<CallWeaponStrike>())
        {
            CallWeaponStrike CWS = wepRef.GetComponent<CallWeaponStrike>();

            int count = 0, count2 = 0;
            for (int i = 0; i < CWS.calledProjectiles.ToArray().Length; i++)
            {
                float dmg1 = DmgCalc(CWS.calledProjectiles[i].GetComponent<WeaponBasic>(), calcStyle)[0];
                float dmg2 = DmgCalc(CWS.calledProjectiles[i].GetComponent<WeaponBasic>(), calcStyle)[1];

                if (dmg1 > 0)
                {
                    count++;
                    CA[0] += dmg1;
                }
                if (dmg2 > 0)
                {
                    count2++;
                    CA[1] += dmg2;
                }
            }
            if (count != 0)
                CA[0] /= count;
            if (count2 != 0)
                CA[1] /= count2;

            CA[0] *= CWS.projectiles * CWS.volleys;
            CA[1] *= CWS.projectiles * CWS.volleys;
        }
        dmgCalcArray[0] = dmgCalcArray[0] + CA[0];
        dmgCalcArray[1] = dmgCalcArray[1] + CA[1];

        // Returns a new two-element list. Callers, including the recursive calls above, read index
        // 0 and index 1.
        return dmgCalcArray;
    }

    /// <summary>
    /// Counts the projectiles one shot produces, following the same split and called-strike
    /// structure as DmgCalc. It ignores specificSplits and splitObjectCounts. Child counts are
    /// averaged with integer division, which truncates: children with counts 3 and 4 sum to 7, 7 /
    /// 2 = 3, and a splitNumber of 5 gives 15. An empty child list with its flag set divides by
    /// zero.
    /// </summary>
    public int ProjCount(WeaponBasic wepRef)
    {
        int count = 0;

        // Starts from projectiles per volley times volleys, before any split or strike children.
        count += wepRef.projectileCount * wepRef.volleyCount;

        int count2 = 0;
        // Apex lists take precedence over onExplodeSplit here too, matching the branch choice in
        // DmgCalc.
        if (wepRef.apexSplit || wepRef.apexShoot)
        {
            for (int i = 0; i < wepRef.apexShootSplitObjects.ToArray().Length; i++)
            {
                count2 += ProjCount(wepRef.apexShootSplitObjects[i].GetComponent<WeaponBasic>());
            }
            count2 /= wepRef.apexShootSplitObjects.ToArray().Length;

            count2 *= wepRef.apexShootSplitCount;
        }
        else if (wepRef.onExplodeSplit)
        {
            for (int i = 0; i < wepRef.splitObjects.ToArray().Length; i++)
            {
                count2 += ProjCount(wepRef.splitObjects[i].GetComponent<WeaponBasic>());
            }
            count2 /= wepRef.splitObjects.ToArray().Length;
            count2 *= wepRef.splitNumber;
        }
        count += count2;


        int count3 = 0;
        // The called-strike average is scaled by projectiles × volleys, as in DmgCalc.
        if (wepRef.GetComponent<CallWeaponStrike>())
        {
            CallWeaponStrike CWS = wepRef.GetComponent<CallWeaponStrike>();

            for (int i = 0; i < CWS.calledProjectiles.ToArray().Length; i++)
            {
                count3 += ProjCount(CWS.calledProjectiles[i].GetComponent<WeaponBasic>());
            }
            count3 /= CWS.calledProjectiles.ToArray().Length;

            count3 *= CWS.projectiles * CWS.volleys;
        }
        count += count3;


        return count;
    }

    /// <summary>
    /// Reloads every prefab from the Resources folders Weapons and AIWeapons and rebuilds the five
    /// tier lists from scratch. Any reference to an old tier list held elsewhere keeps its stale
    /// contents.
    /// </summary>
    public static void ReloadWeaponLists()
    {
        gc.WeaponList = Resources.LoadAll<GameObject>("Weapons");
        gc.AIWeaponList = Resources.LoadAll<GameObject>("AIWeapons");

        gc.WeaponTier1 = new List<string>();
        gc.WeaponTier2 = new List<string>();
        gc.WeaponTier3 = new List<string>();
        gc.WeaponTier4 = new List<string>();
        gc.WeaponTier5 = new List<string>();

        for (int i = 0; i < gc.WeaponList.Length; i++)
        {
            // Each name is mapped back to an index through FindWeaponNumber's substring match,
            // which returns the first weapon whose name contains this one. A name contained in an
            // earlier weapon's name therefore reads that earlier weapon's tier. A weapon with no
            // "-1-" to "-5-" marker joins no tier.
            if (FindWeaponTier(FindWeaponNumber(gc.WeaponList[i].name)) == 1)
            {
                gc.WeaponTier1.Add(gc.WeaponList[i].name);
            }
            else if (FindWeaponTier(FindWeaponNumber(gc.WeaponList[i].name)) == 2)
            {
                gc.WeaponTier2.Add(gc.WeaponList[i].name);
            }
            else if (FindWeaponTier(FindWeaponNumber(gc.WeaponList[i].name)) == 3)
            {
                gc.WeaponTier3.Add(gc.WeaponList[i].name);
            }
            else if (FindWeaponTier(FindWeaponNumber(gc.WeaponList[i].name)) == 4)
            {
                gc.WeaponTier4.Add(gc.WeaponList[i].name);
            }
            else if (FindWeaponTier(FindWeaponNumber(gc.WeaponList[i].name)) == 5)
            {
                gc.WeaponTier5.Add(gc.WeaponList[i].name);
            }
        }
    }

    /// <summary>
    /// Reads the tier from a "-N-" marker in the name at weaponNumber, checking 1 through 5 in
    /// order, so "Gun-2-A" gives 2. With no marker it logs a warning and returns -1. An index
    /// outside WeaponList, including -1, throws.
    /// </summary>
    public static int FindWeaponTier(int weaponNumber)
    {
        if (gc.WeaponList[weaponNumber].name.Contains("-1-"))
            return 1;
        else if (gc.WeaponList[weaponNumber].name.Contains("-2-"))
            return 2;
        else if (gc.WeaponList[weaponNumber].name.Contains("-3-"))
            return 3;
        else if (gc.WeaponList[weaponNumber].name.Contains("-4-"))
            return 4;
        else if (gc.WeaponList[weaponNumber].name.Contains("-5-"))
            return 5;

        Debug.LogWarning("Function FindWeaponTier(weaponNumber) failed to find a weapon with a string tier (" + gc.WeaponList[weaponNumber].name + " #" + weaponNumber + ") in the name");
        return -1;
    }

    /// <summary>
    /// Returns the index of the first weapon whose name contains wepName, so a partial code can
    /// match a longer name. Returns -1 with a warning when nothing matches. That -1 must not be
    /// passed on to FindWeaponTier.
    /// </summary>
    public static int FindWeaponNumber(string wepName)
    {
        for(int i = 0; i < gc.WeaponList.Length; i++)
        {
            if (gc.WeaponList[i].name.Contains(wepName))
            {
                return i;
            }
        }

        Debug.LogWarning("Function FindWeaponNumber(wepName) failed to find a weapon with the code: " + wepName);
        return -1;
    }

    /// <summary>
    /// Shows the child objects for the chosen parts, hides the alternatives, and rebuilds partList
    /// with the tank root followed by each visible piece. It then recolors the tank. The
    /// Initialization slot arrays must follow fixed indexes: trackObjects 0 tracks and 1 wheels;
    /// girderObjects and armorObjects 0 base, 1 side skirts or heavy, 2 spaced; barrelObjects 0
    /// main, 1 suppressed, 2 brake, 3 autocannon; turretObjects 0 closed, 1 open, 2 destroyer, 3
    /// spaced add-on.
    /// </summary>
    public static void SetLoadout(GameObject tankObj, TrackParts tracks, GirderParts girder, ArmorParts armor, TurretParts turret, BarrelParts barrel)
    {
        Initialization t = tankObj.GetComponent<Initialization>();
        Transform tTransform = tankObj.transform;

        // partList is cleared first, so calling SetLoadout again does not stack pieces from the
        // previous loadout. Index 0 is always the tank root.
        t.partList.Clear();
        t.partList.Add(t.gameObject);

        // Rubber and metal use the same track model and differ only in SetStats. The
        // WheelColliders child is skipped, so collider holders never enter partList.
        if (tracks == TrackParts.rubber || tracks == TrackParts.metal)
        {
            t.trackObjects[1].SetActive(false);
            t.trackObjects[0].SetActive(true);

            foreach (Transform TrackObject in t.trackObjects[0].transform)
            {
                if (TrackObject.name != "WheelColliders")
                {
                    t.partList.Add(TrackObject.gameObject);
                }
            }
        }
        else if (tracks == TrackParts.wheels)
        {
            t.trackObjects[0].SetActive(false);
            t.trackObjects[1].SetActive(true);

            foreach (Transform WheelObject in t.trackObjects[1].transform)
            {
                if (WheelObject.name != "WheelColliders")
                {
                    t.partList.Add(WheelObject.gameObject);
                }
            }
        } else
        {
            Debug.LogError("No wheels were found in SetLoadout()! No action taken!");
        }

        // Every girder choice except none shows slot 0. Side skirts add slot 1 and spaced adds
        // slot 2, and each shown slot's direct children go into partList.
        if(girder == GirderParts.none)
        {
            t.girderObjects[0].SetActive(false);
            t.girderObjects[1].SetActive(false);
            t.girderObjects[2].SetActive(false);
        }
        else if (girder == GirderParts.girder)
        {
            t.girderObjects[0].SetActive(true);
            t.girderObjects[1].SetActive(false);
            t.girderObjects[2].SetActive(false);

            foreach (Transform GirderObject in t.girderObjects[0].transform)
            {
                t.partList.Add(GirderObject.gameObject);
            }
        }
        else if (girder == GirderParts.sideSkirts)
        {
            t.girderObjects[0].SetActive(true);
            t.girderObjects[1].SetActive(true);
            t.girderObjects[2].SetActive(false);

            foreach (Transform GirderObject in t.girderObjects[0].transform)
            {
                t.partList.Add(GirderObject.gameObject);
            }
            foreach (Transform GirderObject in t.girderObjects[1].transform)
            {
                t.partList.Add(GirderObject.gameObject);
            }
        }
        else if (girder == GirderParts.spaced)
        {
            t.girderObjects[0].SetActive(true);
            t.girderObjects[1].SetActive(false);
            t.girderObjects[2].SetActive(true);

            foreach (Transform GirderObject in t.girderObjects[0].transform)
            {
                t.partList.Add(GirderObject.gameObject);
            }
            foreach (Transform GirderObject in t.girderObjects[2].transform)
            {
                t.partList.Add(GirderObject.gameObject);
            }
        }
        else
        {
            Debug.LogError("No girder was found in SetLoadout()! No action taken!");
        }

        // Light armor hides all three armor slots and adds nothing to partList. Every other armor
        // shows slot 0.
        if (armor == ArmorParts.light)
        {
            t.armorObjects[0].SetActive(false);
            t.armorObjects[1].SetActive(false);
            t.armorObjects[2].SetActive(false);
        }
        else if (armor == ArmorParts.medium)
        {
            t.armorObjects[0].SetActive(true);
            t.armorObjects[1].SetActive(false);
            t.armorObjects[2].SetActive(false);

            foreach (Transform ArmorObject in t.armorObjects[0].transform)
            {
                t.partList.Add(ArmorObject.gameObject);
            }
        }
        else if (armor == ArmorParts.heavy && turret != TurretParts.destroyer)
        {
            t.armorObjects[0].SetActive(true);
            t.armorObjects[1].SetActive(true);
            t.armorObjects[2].SetActive(false);

            foreach (Transform ArmorObject in t.armorObjects[0].transform)
            {
                t.partList.Add(ArmorObject.gameObject);
            }
            foreach (Transform ArmorObject in t.armorObjects[1].transform)
            {
                if (ArmorObject.name != "Top Full")
                {
                    Debug.Log("showing " + ArmorObject.name);
                    ArmorObject.gameObject.SetActive(true);
                    t.partList.Add(ArmorObject.gameObject);
                }
                else
                {
                    Debug.Log("hiding " + ArmorObject.name);
                    ArmorObject.gameObject.SetActive(false);
                }
            }
        }
        else if (armor == ArmorParts.heavy && turret == TurretParts.destroyer)
        {
            // With the destroyer turret, "Top Front" and "Top Rear" are hidden instead, and "Top
            // Full" is shown.
            t.armorObjects[0].SetActive(true);
            t.armorObjects[1].SetActive(true);
            t.armorObjects[2].SetActive(false);

            foreach (Transform ArmorObject in t.armorObjects[0].transform)
            {
                t.partList.Add(ArmorObject.gameObject);
            }
            foreach (Transform ArmorObject in t.armorObjects[1].transform)
            {
                if (ArmorObject.name != "Top Front" && ArmorObject.name != "Top Rear")
                {
                    Debug.Log("showing " + ArmorObject.name);
                    ArmorObject.gameObject.SetActive(true);
                    t.partList.Add(ArmorObject.gameObject);
                }
                else
                {
                    Debug.Log("hiding " + ArmorObject.name);
                    ArmorObject.gameObject.SetActive(false);
                }
            }
        }
        else if (armor == ArmorParts.spaced)
        {
            t.armorObjects[0].SetActive(true);
            t.armorObjects[1].SetActive(false);
            t.armorObjects[2].SetActive(true);

            foreach (Transform ArmorObject in t.armorObjects[0].transform)
            {
                t.partList.Add(ArmorObject.gameObject);
            }
            foreach (Transform ArmorObject in t.armorObjects[2].transform)
            {
                t.partList.Add(ArmorObject.gameObject);
            }
        }
        else
        {
            Debug.LogError("No armor was found in SetLoadout()! No action taken!");
        }

        // Picks barrelObject, the piece that the turret block below parents and positions. Rifled
        // and smooth share one model. On the error path barrelObject keeps whatever it held before
        // and is still added to partList.
        if (barrel == BarrelParts.suppressed)
        {
            t.barrelObjects[0].SetActive(false);
            t.barrelObjects[1].SetActive(true);
            t.barrelObjects[2].SetActive(false);
            t.barrelObjects[3].SetActive(false);

            t.barrelObject = t.barrelObjects[1];
        }
        else if (barrel == BarrelParts.rifled || barrel == BarrelParts.smooth)
        {
            t.barrelObjects[0].SetActive(true);
            t.barrelObjects[1].SetActive(false);
            t.barrelObjects[2].SetActive(false);
            t.barrelObjects[3].SetActive(false);

            t.barrelObject = t.barrelObjects[0];
        }
        else if (barrel == BarrelParts.braked)
        {
            t.barrelObjects[0].SetActive(true);
            t.barrelObjects[1].SetActive(false);
            t.barrelObjects[2].SetActive(true);
            t.barrelObjects[3].SetActive(false);

            // Parenting the brake to the main barrel, 1.55 units forward, makes it follow the
            // barrel when the barrel is reparented to the turret below.
            t.barrelObjects[2].transform.parent = t.barrelObjects[0].transform;
            t.barrelObjects[2].transform.localPosition = new Vector3(0, 0, 1.55f);
            t.partList.Add(t.barrelObjects[2]);

            t.barrelObject = t.barrelObjects[0];
        }
        else if (barrel == BarrelParts.autoCannon)
        {
            t.barrelObjects[0].SetActive(false);
            t.barrelObjects[1].SetActive(false);
            t.barrelObjects[2].SetActive(false);
            t.barrelObjects[3].SetActive(true);

            t.barrelObject = t.barrelObjects[3];
        }
        else
        {
            Debug.LogError("No barrel was found in SetLoadout()! No action taken!");
        }
        // Added once after the choice, so each barrel variant contributes exactly one barrel
        // entry. The brake piece is added separately above.
        t.partList.Add(t.barrelObject);

        // The barrel block must run before this one, because every turret branch parents
        // barrelObject to the chosen turret. The barrel sits 0.4 units forward for closed, open
        // and spaced turrets, and 0.2 units back for the destroyer.
        if (turret == TurretParts.closed)
        {
            t.turretObjects[0].SetActive(true);
            t.turretObjects[1].SetActive(false);
            t.turretObjects[2].SetActive(false);
            t.turretObjects[3].SetActive(false);

            t.turretObject = t.turretObjects[0];

            t.barrelObject.transform.parent = t.turretObject.transform;
            t.barrelObject.transform.localPosition = new Vector3(0, 0, .4f);
            t.partList.Add(t.turretObject);
        }
        else if (turret == TurretParts.open)
        {
            t.turretObjects[0].SetActive(false);
            t.turretObjects[1].SetActive(true);
            t.turretObjects[2].SetActive(false);
            t.turretObjects[3].SetActive(false);

            t.turretObject = t.turretObjects[1];

            t.barrelObject.transform.parent = t.turretObject.transform;
            t.barrelObject.transform.localPosition = new Vector3(0, 0, .4f);
            t.partList.Add(t.turretObject);
        }
        else if (turret == TurretParts.destroyer)
        {
            t.turretObjects[0].SetActive(false);
            t.turretObjects[1].SetActive(false);
            t.turretObjects[2].SetActive(true);
            t.turretObjects[3].SetActive(false);

            t.turretObject = t.turretObjects[2];

            t.barrelObject.transform.parent = t.turretObject.transform;
            t.barrelObject.transform.localPosition = new Vector3(0, 0, -.2f);
            t.partList.Add(t.turretObject);
        }
        else if (turret == TurretParts.spaced)
        {
            // The spaced turret is the closed turret with the add-on in slot 3 parented to it.
            // turretObject is slot 0, and partList receives the add-on's children and the closed
            // turret.
            t.turretObjects[0].SetActive(true);
            t.turretObjects[1].SetActive(false);
            t.turretObjects[2].SetActive(false);
            t.turretObjects[3].SetActive(true);
            t.turretObjects[3].transform.parent = t.turretObjects[0].transform;
            t.turretObject = t.turretObjects[0];

            t.barrelObject.transform.parent = t.turretObject.transform;
            t.barrelObject.transform.localPosition = new Vector3(0, 0, .4f);

            foreach (Transform TurretPartsObject in t.turretObjects[3].transform)
            {
                t.partList.Add(TurretPartsObject.gameObject);
            }
            t.partList.Add(t.turretObjects[0].gameObject);
        }
        else
        {
            Debug.LogError("No turret was found in SetLoadout()! No action taken!");
        }

        // Runs after every slot has been toggled, passing the tank's current isFriendly value.
        t.GetComponent<TankColorSwap>().ChangeColor(t.isFriendly);
    }

    /// <summary>
    /// Derives a tank's stats from its chosen parts. Each part adds to ten modifier totals and
    /// increases totalMass from its current value. The totals are then applied to the base values
    /// from tankPrefab. Most totals are fractions applied as a multiplier of (1 + total).
    /// armorBlock, spread and turnRate add their totals directly instead.
    /// </summary>
    public static void SetStats(Initialization tank)
    {
        float healthModT = 0;
        float armorModT = 0;
        float damageModT = 0;
        float recoilModT = 0;
        float spreadT = 0;
        float reloadSpeedT = 0;
        float traverseSpeedT = 0;
        float accelerationT = 0;
        float maxSpeedT = 0;
        float turnRateT = 0;

        // Rubber tracks are the neutral track choice: every modifier is 0 and the mass is 170.
        // Metal adds durability but loses 15 percent acceleration and top speed.
        if (tank.tracks == TrackParts.rubber)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 170;
        }
        else if (tank.tracks == TrackParts.metal)
        {
            healthModT += 0.1f;
            armorModT += 0.05f;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += -0.15f;
            maxSpeedT += -0.15f;
            turnRateT += 0;
            tank.totalMass += 170;
        }
        else if (tank.tracks == TrackParts.wheels)
        {
            healthModT += -0.05f;
            armorModT += 0f;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            // The wheel acceleration bonus of 4.1 is a fraction like the others. Wheels alone give
            // acceleration 2 × base × 5.1.
            accelerationT += 4.1f;
            maxSpeedT += 0.1f;
            turnRateT += 0;
            tank.totalMass += 100;
        }
        else
        {
            Debug.LogError("Track type stats not found!");
        }

        if (tank.girders == GirderParts.girder)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 80;
        }
        else if (tank.girders == GirderParts.sideSkirts)
        {
            healthModT += 0.05f;
            armorModT += 0.15f;
            damageModT += 0f;
            recoilModT += 0f;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += -.1f;
            maxSpeedT += -.1f;
            // turnRate is additive, so side skirts lower the base turn rate by 15 units, not by a
            // fraction.
            turnRateT += -15;
            tank.totalMass += 80;
        }
        else if (tank.girders == GirderParts.none)
        {
            healthModT += -0.05f;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0.1f;
            maxSpeedT += 0.1f;
            turnRateT += 0;
            tank.totalMass += 0;
        }
        else if (tank.girders == GirderParts.spaced)
        {
            healthModT += 0;
            armorModT += 0.2f;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += -.05f;
            turnRateT += 0;
            tank.totalMass += 100;
        }
        else
        {
            Debug.LogError("Girder type stats not found!");
        }
        // Heavy armor is the largest single mass addition at 510. Spaced armor trades 15 percent
        // health for armor and speed.
        if (tank.armorLevel == ArmorParts.medium)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 200;
        }
        else if (tank.armorLevel == ArmorParts.heavy)
        {
            healthModT += 0.15f;
            armorModT += 0.2f;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += -0.2f;
            maxSpeedT += -0.2f;
            turnRateT += 0;
            tank.totalMass += 510;
        }
        else if (tank.armorLevel == ArmorParts.light)
        {
            healthModT += -0.2f;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0.3f;
            maxSpeedT += 0.3f;
            turnRateT += 0;
            tank.totalMass += 0;
        }
        else if (tank.armorLevel == ArmorParts.spaced)
        {
            healthModT += -0.15f;
            armorModT += 0.3f;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0.1f;
            turnRateT += 0;
            tank.totalMass += 100;
        }
        else
        {
            Debug.LogError("Armor type stats not found!");
        }

        if (tank.turret == TurretParts.closed)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 200;
        }
        else if (tank.turret == TurretParts.destroyer)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0.05f;
            recoilModT += 0;
            // spread is additive, so the destroyer turret subtracts 10 from the base spread. Its
            // -0.5 traverse fraction halves turret rotation speed when no other part changes it.
            spreadT += -10;
            reloadSpeedT += 0;
            traverseSpeedT += -0.5f;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 40;
        }
        else if (tank.turret == TurretParts.open)
        {
            healthModT += -0.1f; ;
            armorModT += 0;
            damageModT += 0.0f;
            recoilModT += 0;
            spreadT += -5;
            reloadSpeedT += -0.1f;
            traverseSpeedT += 0.1f;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 150;
        }
        else if (tank.turret == TurretParts.spaced)
        {
            healthModT += 0;
            armorModT += 0.15f;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += -0.02f;
            turnRateT += 0;
            tank.totalMass += 215;
        }
        else
        {
            Debug.LogError("Turret type stats not found!");
        }

        if (tank.barrel == BarrelParts.rifled)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0;
            recoilModT += 0;
            spreadT += 0;
            reloadSpeedT += 0;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 0;
        }
        else if (tank.barrel == BarrelParts.smooth)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0.1f;
            recoilModT += 0;
            spreadT += 5;
            reloadSpeedT += 0.1f;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 0;
        }
        else if(tank.barrel == BarrelParts.suppressed)
        {
            // The suppressed barrel block adds no mass. Every barrel adds 0, so barrels never
            // change totalMass.
            healthModT += 0;
            armorModT += 0;
            damageModT += -0.1f;
            recoilModT += 0;
            spreadT += -5;
            reloadSpeedT += -0.1f;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
        }
        else if (tank.barrel == BarrelParts.braked)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += 0;
            recoilModT += -0.5f;
            spreadT += -5;
            reloadSpeedT += 0.1f;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 0;
        }
        else if (tank.barrel == BarrelParts.autoCannon)
        {
            healthModT += 0;
            armorModT += 0;
            damageModT += -0.5f;
            recoilModT += -0.25f;
            spreadT += 5;
            reloadSpeedT += -0.6f;
            traverseSpeedT += 0;
            accelerationT += 0;
            maxSpeedT += 0;
            turnRateT += 0;
            tank.totalMass += 0;
        }
        else
        {
            Debug.LogError("Barrel type stats not found!");
        }

        // A flat 100 mass is added to every tank regardless of parts, with no stat changes.
        healthModT += 0;
        armorModT += 0;
        damageModT += 0;
        recoilModT += 0;
        spreadT += 0;
        reloadSpeedT += 0;
        traverseSpeedT += 0;
        accelerationT += 0;
        maxSpeedT += 0;
        turnRateT += 0;
        tank.totalMass += 100;

        // Base values come from the prefab rather than the tank, so repeated calls start from the
        // same baseline and stats do not compound. totalMass is the exception, since it is added
        // to.
        GameObject refObj = gc.tankPrefab;

        float originalHP = refObj.GetComponent<Initialization>().healthMax;
        float originalArmor = refObj.GetComponent<Initialization>().armorBlock;
        float originalDamage = refObj.GetComponent<Initialization>().damageMod;
        float originalRecoil = refObj.GetComponent<Initialization>().recoilMod;
        float originalSpread = refObj.GetComponent<Initialization>().spread;
        float originalReload = refObj.GetComponent<Initialization>().reloadSpeed;
        float originalTraverse = refObj.GetComponent<Initialization>().turretRotationRate;
        float originalAcceleration = refObj.GetComponent<Initialization>().acceleration;
        float originalSpeed = refObj.GetComponent<Initialization>().maxSpeed;
        float originalTurnRate = refObj.GetComponent<Initialization>().turnRate;

        // Health example: metal tracks (+0.1), side skirts (+0.05), heavy armor (+0.15), closed
        // turret and rifled barrel (0) sum to 0.3. A base of 100 becomes RoundToInt(130) = 130.
        // Mathf.RoundToInt sends exact halves to the even integer.
        tank.healthMax = Mathf.RoundToInt(originalHP * (healthModT + 1));
        tank.armorBlock = originalArmor + armorModT;
        tank.damageMod = originalDamage * (damageModT + 1);
        tank.recoilMod = originalRecoil * (recoilModT + 1);
        // Spread example: a destroyer turret (-10) with a smooth barrel (+5) gives the base spread
        // minus 5.
        tank.spread = originalSpread + spreadT;
        tank.reloadSpeed = originalReload * (reloadSpeedT + 1);
        tank.turretRotationRate = originalTraverse * (traverseSpeedT + 1);
        // Only acceleration doubles the base before the modifier. Metal tracks and heavy armor sum
        // to -0.35, so a base of 10 gives 20 × 0.65 = 13.
        tank.acceleration = (originalAcceleration  * 2f) * (accelerationT + 1);
        tank.maxSpeed = originalSpeed * (maxSpeedT + 1);
        tank.turnRate = originalTurnRate + turnRateT;

        // reloadTime is set to the newly scaled reloadSpeed, so both fields match the current
        // parts after the call.
        tank.reloadTime = tank.reloadSpeed;
    }
}

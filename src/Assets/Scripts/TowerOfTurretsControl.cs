/*
 * Runs the endless tower mode as a per-frame state machine driven by the inElevator and isFighting
 * flags. StartFloor waits, fills a randomly chosen room preset and opens the entrance doors.
 * Update watches the player's z position and the shared turret list to close the entrance, detect
 * a cleared floor and open the exit path. Driving past the exit elevator starts NextFloor, which
 * updates the save counters, rolls the next floor's spawn counts, removes the old objects, moves
 * the player back to the entrance elevator and calls StartFloor again. Difficulty rises by a small
 * random step on each floor, and that same step picks the lighting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerOfTurretsControl : MonoBehaviour
{
    /// <summary>
    /// Single instance set in Awake; a later copy destroys its own GameObject, so the first one
    /// loaded stays.
    /// </summary>
    public static TowerOfTurretsControl tot;

    public bool inElevator = false;
    /// <summary>
    /// True from the start of each floor until Update finds no living enemy turret; together with
    /// inElevator it gates the exit doors and the next-floor trigger.
    /// </summary>
    public bool isFighting = true;
    public int floor = 1;
    /// <summary>
    /// Copied from GameControl in Start and raised by 0.01 to 0.10 on each new floor, so it only
    /// grows during a run.
    /// </summary>
    public float difficultyModifier = 1f;

    /// <summary>
    /// The inspector value of turrets is used for the first floor; NextFloor recomputes it for
    /// later floors.
    /// </summary>
    [Header("Objects on this floor:")]
    public int turrets = 1;

    /// <summary>
    /// Extra spawn counts rolled per turret in NextFloor and passed to SpawnObjects; they stay at
    /// their inspector values for the first floor.
    /// </summary>
    public int dispensers;
    public int turretsF;
    public int dispensersF;
    public int crates;

    [Space(5)]
    public GameObject playerTank;
    public ElevatorDoor entranceDoorL, entranceDoorR, exitDoorL, exitDoorR, exitElevatorDoorL, exitElevatorDoorR;

    public List<GameObject> healthDispensers;
    public List<GameObject> supplyCrates;
    public List<GameObject> weaponCaches;

    public GameObject roomList;
    /// <summary>
    /// Filled in Start from the PresetHandler of every child of roomList.
    /// </summary>
    [Tooltip("Does not need to be filled in editor")]
    public List<PresetHandler> roomPresets;

    /// <summary>
    /// The room that is active now; PopulateFloor resets and hides it before choosing the next one.
    /// </summary>
    public PresetHandler roomPreset;

    public GameObject dimLights, brightLights;

    private AudioController audioController;
    private AudioController elevator1, elevator2;

    private void Awake()
    {
        if (tot == null)
        {
            tot = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        difficultyModifier = GameControl.gc.difficultyModifier;
        foreach (Transform child in roomList.transform)
        {
            roomPresets.Add(child.GetComponent<PresetHandler>());
        }
        audioController = transform.Find("AudioController").GetComponent<AudioController>();
        // Two sound sources parented to this object, one at the entrance elevator (z -110) and one
        // at the exit elevator (z 150); elevator1 plays the entrance door sounds and elevator2 the
        // exit door sounds.
        elevator1 = Instantiate(GameControl.gc.audioController, new Vector3(0f, 10f, -110f), Quaternion.Euler(Vector3.zero), transform).GetComponent<AudioController>();
        elevator1.PlaySound("tot_elevator");
        elevator2 = Instantiate(GameControl.gc.audioController, new Vector3(0f, 10f, 150f), Quaternion.Euler(Vector3.zero), transform).GetComponent<AudioController>();
        elevator2.PlaySound("tot_elevator");
        StartCoroutine(StartFloor());
    }

    private void Update()
    {
        // Floor cleared and the player is not riding up yet. The exit doors open only once,
        // because the open check stops the sound from repeating every frame.
        if (isFighting == false && inElevator == false)
        {
            if (exitDoorL.open == false)
            {
                exitDoorL.open = true;
                exitDoorR.open = true;
                elevator2.PlaySound("tot_doors");
                elevator2.PlaySound("tot_ding");
            }
            // The inner elevator doors open only while the player is in the z 100 to 140 band in
            // front of them.
            if (playerTank.transform.position.z >= 100f && playerTank.transform.position.z <= 140f && exitElevatorDoorL.open == false)
            {
                exitElevatorDoorL.open = true;
                exitElevatorDoorR.open = true;
                elevator2.PlaySound("tot_doors");
            }
            // NextFloor sets inElevator before its first yield, so this fires only once even
            // though the player stays past z 145 during the wait.
            if (playerTank.transform.position.z > 145f && inElevator == false)
            {
                StartCoroutine(NextFloor());
            }
        }
        else
        {
            // While fighting or riding the elevator, the exit stays shut.
            if (exitDoorL.open == true)
            {
                exitDoorL.open = false;
                exitDoorR.open = false;
                elevator2.PlaySound("tot_doors");
            }
        }
        // Once the player has moved past z -95, out of the entrance elevator, the entrance closes
        // behind them and the cleared-floor check starts.
        if (playerTank.transform.position.z >= -95f)
        {
            if (entranceDoorL.open == true)
            {
                entranceDoorL.open = false;
                entranceDoorR.open = false;
                elevator1.PlaySound("tot_doors");
            }
            // Any living non-friendly turret keeps the floor in combat; an empty list counts as
            // cleared at once.
            bool dead = true;
            foreach (Initialization tank in GameControl.gc.turretList)
            {
                if (tank.isDead == false && tank.isFriendly == false)
                {
                    dead = false;
                }
            }
            if (dead == true)
            {
                isFighting = false;
            }
        }
    }

    private IEnumerator NextFloor()
    {
        // Rewards for the floor just cleared: the sine amount is 1 scaled by difficulty, so a
        // modifier of 1.3 still rounds to 1; XP is an integer from 50 to 149, scaled the same way.
        GameControl.gc.GetComponent<SaveInfo>().sinesEarned += Mathf.RoundToInt(1 * difficultyModifier);
        GameControl.gc.GetComponent<SaveInfo>().xpEarned += Mathf.RoundToInt(Random.Range(50, 150) * difficultyModifier);
        GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsFloorsCleared++;
        // The high score records the floor number before it is incremented.
        if (floor > GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsHighscore)
        {
            GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsHighscore = floor;
        }
        floor++;
        isFighting = true;
        inElevator = true;
        exitDoorL.open = false;
        exitDoorR.open = false;
        exitElevatorDoorL.open = false;
        exitElevatorDoorR.open = false;
        elevator2.PlaySound("tot_doors");
        dispensers = 0;
        turretsF = 0;
        dispensersF = 0;
        crates = 0;
        // Turret count grows with the log of the new floor: floor 10 gives round(2.5 × log10 11) =
        // round(2.60) = 3, and floor 2 gives round(1.19) = 1.
        turrets = Mathf.RoundToInt(2.5f * Mathf.Log(floor + 1, 10));
        // Each turret slot rolls on its own: 10% for a dispenser and 5% for each of the other
        // three counts, so one slot can add several extras.
        for (int x = 0; x < turrets; x++)
        {
            if (Random.Range(0f, 1f) <= 0.10f)
            {
                dispensers++;
            }
            if (Random.Range(0f, 1f) <= 0.05f)
            {
                turretsF++;
            }
            if (Random.Range(0f, 1f) <= 0.05f)
            {
                dispensersF++;
            }
            if (Random.Range(0f, 1f) <= 0.05f)
            {
                crates++;
            }
        }
        // The old floor's objects are removed only after the doors have had three seconds to
        // close.
        yield return new WaitForSeconds(3f);
        foreach (Initialization tank in GameControl.gc.turretList)
        {
            if (tank != null)
            {
                Destroy(tank.gameObject);
            }
        }
        foreach (DispenserHandler dispenser in GameControl.gc.healthDispenserList)
        {
            if (dispenser != null)
            {
                Destroy(dispenser.gameObject);
            }
        }
        foreach (CrateHandler crate in GameControl.gc.supplyCrateList)
        {
            if (crate != null)
            {
                Destroy(crate.gameObject);
            }
        }
        // Together these two lines map z to 40 − z and x to −x, mirroring the player through the
        // point halfway between the elevators. For example, z 146 at the exit becomes z -106 at
        // the entrance, the same spot relative to that elevator.
        playerTank.transform.position -= new Vector3(0f, 0f, 260f);
        playerTank.transform.position = new Vector3(playerTank.transform.position.x * -1f, playerTank.transform.position.y, playerTank.transform.position.z - (playerTank.transform.position.z + 110f) * 2f);
        // Yaw, horizontal velocity and the camera's mouse rotation are all turned by 180 degrees,
        // so the mirrored player keeps the same heading and motion relative to the elevator.
        playerTank.transform.rotation = Quaternion.Euler(playerTank.transform.eulerAngles.x, playerTank.transform.eulerAngles.y + 180f, playerTank.transform.eulerAngles.z);
        playerTank.GetComponent<Rigidbody>().velocity = new Vector3(-playerTank.GetComponent<Rigidbody>().velocity.x, playerTank.GetComponent<Rigidbody>().velocity.y, -playerTank.GetComponent<Rigidbody>().velocity.z);
        playerTank.GetComponent<CameraControl>().mouseRotation.x += 180f;
        // This roll also sets the lighting: up to 0.05 is bright, up to 0.08 is dim, and above
        // that both light sets are off.
        float floorDifficultyModifier = Random.Range(0.01f, 0.10f);
        difficultyModifier += floorDifficultyModifier;
        if (floorDifficultyModifier <= 0.05f)
        {
            brightLights.SetActive(true);
            dimLights.SetActive(false);
        }
        else if (floorDifficultyModifier <= 0.08f)
        {
            brightLights.SetActive(false);
            dimLights.SetActive(true);
        }
        else
        {
            brightLights.SetActive(false);
            dimLights.SetActive(false);
        }
        StartCoroutine(StartFloor());
    }

    /// <summary>
    /// Called from Start for the first floor and from NextFloor for later ones. isFighting is set
    /// first so that Update keeps the exit closed during the wait.
    /// </summary>
    private IEnumerator StartFloor()
    {
        isFighting = true;
        // The player spends five seconds in the entrance elevator before the room is filled and
        // the doors open.
        yield return new WaitForSeconds(5f);
        PopulateFloor();
        inElevator = false;
        entranceDoorL.open = true;
        entranceDoorR.open = true;
        elevator1.PlaySound("tot_doors");
        elevator1.PlaySound("tot_ding");
    }

    private void PopulateFloor()
    {
        // The previous room is reset and hidden so that it does not stay active next to the new
        // one.
        if (roomPreset != null)
        {
            roomPreset.ResetRoom();
            roomPreset.gameObject.SetActive(false);
        }
        // Uniform pick from 0 to Count − 1; roomPresets needs at least one entry, or the index
        // lookup throws.
        int id = Random.Range(0, roomPresets.ToArray().Length);
        roomPreset = roomPresets[id];
        roomPreset.gameObject.SetActive(true);
        roomPreset.SpawnObjects(turrets, dispensers, turretsF, dispensersF, crates, difficultyModifier);
        // Every floor also gets a health dispenser at z 120, near the exit elevator.
        GameControl.gc.SpawnHealthDispenser(new Vector3(-10f, 0.8f, 120f), new Vector3(0f, 90f, 0f), 50, Random.Range(50, 151), true, difficultyModifier, 0f, 0.1f, 10f);
        // Half of the floors get a crate next to it; of the eleven values 0 to 10, seven give
        // Wooden, three give Reinforced and one gives Enchanted.
        if (Random.Range(0, 2) == 1)
        {
            int random = Random.Range(0, 11);
            if (random < 7)
            {
                GameControl.gc.SpawnSupplyCrate(new Vector3(10f, 1f, 120f), Vector3.zero, CrateHandler.CrateType.Wooden, difficultyModifier);
            }
            else if (random < 10)
            {
                GameControl.gc.SpawnSupplyCrate(new Vector3(10f, 1f, 120f), Vector3.zero, CrateHandler.CrateType.Reinforced, difficultyModifier);
            }
            else
            {
                GameControl.gc.SpawnSupplyCrate(new Vector3(10f, 1f, 120f), Vector3.zero, CrateHandler.CrateType.Enchanted, difficultyModifier);
            }
        }
    }
}

/*
 * Marks a spot where a turret spawns, choosing its type by weighted roll on each spawn and passing
 * position, rotation, difficulty and isFriendly to GameControl. hasSpawned is set after every
 * spawn and is what PresetHandler checks and resets.
 */
using UnityEngine;

public class TurretSpawnPoint : MonoBehaviour
{
    public bool spawnTurret, isFriendly, hasSpawned; // Set isFriendly to spawn a turret with a blue paint job for the player to run into
    [Header("Turret Weights")]
    [Range(0f, 1f)] public float basicWeight = 1f / 6f;
    [Range(0f, 1f)] public float sniperWeight = 1f / 6f;
    [Range(0f, 1f)] public float heavyWeight = 1f / 6f;
    [Range(0f, 1f)] public float closeWeight = 1f / 6f;
    [Range(0f, 1f)] public float supportWeight = 1f / 6f;
    [Range(0f, 1f)] public float spotterWeight = 1f / 6f;
    private AIHandler.TurretType turretType;
    [Header("Optional")]
    public HealthDispenserSpawnPoint healthDispenser;

    /// <summary>
    /// Compares one roll in 0 to 1 with running sums of the weights in order: with all at 1/6, a
    /// roll of 0.4 passes 1/6 and 2/6 but not 3/6, giving Heavy; anything above the first five sums
    /// becomes Spotter.
    /// </summary>
    public void ChooseType()
    {
        float chosenScore = Random.Range(0f, 1f);

        if (chosenScore <= basicWeight)
        {
            turretType = AIHandler.TurretType.Basic;
        }
        else if (chosenScore <= basicWeight + sniperWeight)
        {
            turretType = AIHandler.TurretType.Sniper;
        }
        else if (chosenScore <= basicWeight + sniperWeight + heavyWeight)
        {
            turretType = AIHandler.TurretType.Heavy;
        }
        else if (chosenScore <= basicWeight + sniperWeight + heavyWeight + closeWeight)
        {
            turretType = AIHandler.TurretType.Close;
        }
        else if(chosenScore <= basicWeight + sniperWeight + heavyWeight + closeWeight + supportWeight)
        {
            turretType = AIHandler.TurretType.Support;
        }
        else
        {
            turretType = AIHandler.TurretType.Spotter;
        }
    }

    public void SpawnTurret(float diffMod = 1f)
    {
        ChooseType();
        GameControl.gc.SpawnTurret(transform.position, transform.eulerAngles, turretType, diffMod, isFriendly);
        hasSpawned = true;
    }

    /// <summary>
    /// Hides the marker mesh so the point is invisible in play.
    /// </summary>
    void Start()
    {
        if (GetComponent<MeshRenderer>() != null)
        {
            GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Setting spawnTurret fires one spawn on the next frame at the default difficulty of 1, then
    /// clears the flag.
    /// </summary>
    void Update()
    {
        if (spawnTurret == true)
        {
            spawnTurret = false;
            SpawnTurret();
        }
    }
}

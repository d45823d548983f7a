/*
 * Collects a room preset's spawnpoints from its named child containers on Awake, then hides the
 * preset object. ResetRoom marks every collected point unused, and SpawnObjects places a requested
 * number of turrets, turret-linked dispensers, friendly turrets, free dispensers and crates. Each
 * placement picks an unused point at random, and placements stack on one point once every point is
 * used. Turret-linked dispensers depend on turrets, so the turret pass runs first and those
 * dispensers only go beside turrets already spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class PresetHandler : MonoBehaviour
{
    // General Spawnpoints
    public List<TurretSpawnPoint> turretSpawns;
    /// <summary>
    /// Dispenser points that sit under turret points, one per entry of turretSpawns, filled in
    /// Awake rather than from a separate container.
    /// </summary>
    public List<HealthDispenserSpawnPoint> turretDispenserSpawns;
    public List<TurretSpawnPoint> friendlyTurretSpawns;
    public List<HealthDispenserSpawnPoint> healthDispenserSpawns;
    public List<SupplyCrateSpawnPoint> supplyCrateSpawns;
    // Used to hide the safety spawnpoint from being spawned once a new preset of the room is chosen
    void Awake()
    {
        // Each direct child of the container is expected to carry the matching spawnpoint
        // component; the lists are appended to, so entries set in the Inspector stay in front.
        foreach (Transform item in transform.Find("Turret Spawnpoints"))
        {
            turretSpawns.Add(item.GetComponent<TurretSpawnPoint>());
        }
        foreach (TurretSpawnPoint spawnpoint in turretSpawns)
        {
            // Every turret point needs a child named Health Dispenser Spawnpoint; the link is
            // stored on the turret point so SpawnObjects can reach its dispenser.
            spawnpoint.healthDispenser = spawnpoint.transform.Find("Health Dispenser Spawnpoint").GetComponent<HealthDispenserSpawnPoint>();
            turretDispenserSpawns.Add(spawnpoint.healthDispenser);
        }
        foreach (Transform item in transform.Find("Friendly Turret Spawnpoints"))
        {
            friendlyTurretSpawns.Add(item.GetComponent<TurretSpawnPoint>());
        }
        foreach (Transform item in transform.Find("Health Dispenser Spawnpoints"))
        {
            healthDispenserSpawns.Add(item.GetComponent<HealthDispenserSpawnPoint>());
        }
        foreach (Transform item in transform.Find("Supply Crate Spawnpoints"))
        {
            supplyCrateSpawns.Add(item.GetComponent<SupplyCrateSpawnPoint>());
        }
        // Deactivating here runs after the lists are filled, so the references are kept while the
        // preset stays hidden.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears hasSpawned on all five lists so the next SpawnObjects call treats every point as free
    /// again.
    /// </summary>
    public void ResetRoom()
    {
        foreach(TurretSpawnPoint spawn in turretSpawns)
        {
            spawn.hasSpawned = false;
        }
        foreach (HealthDispenserSpawnPoint spawn in turretDispenserSpawns)
        {
            spawn.hasSpawned = false;
        }
        foreach (TurretSpawnPoint spawn in friendlyTurretSpawns)
        {
            spawn.hasSpawned = false;
        }
        foreach (HealthDispenserSpawnPoint spawn in healthDispenserSpawns)
        {
            spawn.hasSpawned = false;
        }
        foreach (SupplyCrateSpawnPoint spawn in supplyCrateSpawns)
        {
            spawn.hasSpawned = false;
        }
    }

    /// <summary>
    /// Each count is consumed one placement at a time, and a count of zero or less skips its pass.
    /// A list must hold at least one point whenever its count is positive, since the fallback
    /// indexes element 0.
    /// </summary>
    public void SpawnObjects(int turrets, int turretDispensers, int turretsF, int dispensers, int crates, float diffMod)
    {
        // Referencing general spawnpoints
        bool hasSpawned = false;

        while (turrets > 0)
        {
            hasSpawned = false;
            // Shuffle list
            List<TurretSpawnPoint> tSpawns = turretSpawns;

            // The local is the same list object as turretSpawns, so this swap-based shuffle
            // reorders the field itself; Random.Range with int bounds excludes the upper bound, so
            // each index draws from i to the last.
            for (int i = 0; i < tSpawns.ToArray().Length; i++)
            {
                var temp = tSpawns[i];
                int randomIndex = Random.Range(i, tSpawns.ToArray().Length);
                tSpawns[i] = tSpawns[randomIndex];
                tSpawns[randomIndex] = temp;
            }

            // Reshuffling before every placement makes the first unused point a uniform pick among
            // unused ones, e.g. with 4 points and 3 turrets each lands on a different point.
            foreach (TurretSpawnPoint spawn in tSpawns)
            {
                if (spawn.hasSpawned == false)
                {
                    spawn.SpawnTurret(diffMod);
                    turrets -= 1;
                    hasSpawned = true;
                    break;
                }
            }
            // With 4 points and 5 turrets, the fifth finds none free and spawns at whatever point
            // the shuffle left at index 0, on top of an earlier turret.
            if(hasSpawned == false)
            {
                // Just spawns a turret at the first spawnpoint if it can't find one
                tSpawns[0].SpawnTurret(diffMod);
                turrets -= 1;
                Debug.LogWarning("Spawn point limit reached! Spawning at point 0 instead");
            }
        }

        hasSpawned = false;

        // Shuffles turretSpawns again, so this pass also changes that field's order.
        while (turretDispensers > 0)
        {
            hasSpawned = false;
            // Shuffle list
            List<TurretSpawnPoint> tSpawns = turretSpawns;

            for (int i = 0; i < tSpawns.ToArray().Length; i++)
            {
                var temp = tSpawns[i];
                int randomIndex = Random.Range(i, tSpawns.ToArray().Length);
                tSpawns[i] = tSpawns[randomIndex];
                tSpawns[randomIndex] = temp;
            }

            foreach (TurretSpawnPoint spawn in tSpawns)
            {
                // Only a turret point that already spawned and whose linked dispenser hasn't
                // qualifies; if none does, the dispenser at index 0 spawns regardless.
                if (spawn.hasSpawned && spawn.healthDispenser.hasSpawned == false)
                {
                    spawn.healthDispenser.SpawnHealthDispenser(diffMod);
                    turretDispensers -= 1;
                    hasSpawned = true;
                    break;
                }
            }
            if (hasSpawned == false)
            {
                // Just spawns a dispenser at the first spawnpoint if it can't find one
                tSpawns[0].healthDispenser.SpawnHealthDispenser(diffMod);
                turretDispensers -= 1;
            }
        }

        hasSpawned = false;

        // Same placement steps as the turret pass, over friendlyTurretSpawns; friendliness comes
        // from each point's isFriendly setting.
        while (turretsF > 0)
        {
            hasSpawned = false;
            // Shuffle list
            List<TurretSpawnPoint> tFSpawns = friendlyTurretSpawns;

            for (int i = 0; i < tFSpawns.ToArray().Length; i++)
            {
                var temp = tFSpawns[i];
                int randomIndex = Random.Range(i, tFSpawns.ToArray().Length);
                tFSpawns[i] = tFSpawns[randomIndex];
                tFSpawns[randomIndex] = temp;
            }

            foreach (TurretSpawnPoint spawn in tFSpawns)
            {
                if (spawn.hasSpawned == false)
                {
                    spawn.SpawnTurret(diffMod);
                    turretsF -= 1;
                    hasSpawned = true;
                    break;
                }
            }
            if (hasSpawned == false)
            {
                // Just spawns a turret at the first spawnpoint if it can't find one
                tFSpawns[0].SpawnTurret(diffMod);
                turretsF -= 1;
            }
        }

        hasSpawned = false;

        // Free-standing dispensers, drawn from healthDispenserSpawns rather than the turret-linked
        // ones.
        while (dispensers > 0)
        {
            hasSpawned = false;
            // Shuffle list
            List<HealthDispenserSpawnPoint> hdSpawns = healthDispenserSpawns;

            for (int i = 0; i < hdSpawns.ToArray().Length; i++)
            {
                var temp = hdSpawns[i];
                int randomIndex = Random.Range(i, hdSpawns.ToArray().Length);
                hdSpawns[i] = hdSpawns[randomIndex];
                hdSpawns[randomIndex] = temp;
            }

            foreach (HealthDispenserSpawnPoint spawn in hdSpawns)
            {
                if (spawn.hasSpawned == false)
                {
                    spawn.SpawnHealthDispenser(diffMod);
                    dispensers -= 1;
                    hasSpawned = true;
                    break;
                }
            }
            if (hasSpawned == false)
            {
                // Just spawns a dispenser at the first spawnpoint if it can't find one
                hdSpawns[0].SpawnHealthDispenser(diffMod);
                dispensers -= 1;
            }
        }

        hasSpawned = false;

        // Crates follow the same shuffle, first-unused and index-0 fallback steps.
        while (crates > 0)
        {
            hasSpawned = false;
            // Shuffle list
            List<SupplyCrateSpawnPoint> scSpawns = supplyCrateSpawns;

            for (int i = 0; i < scSpawns.ToArray().Length; i++)
            {
                var temp = scSpawns[i];
                int randomIndex = Random.Range(i, scSpawns.ToArray().Length);
                scSpawns[i] = scSpawns[randomIndex];
                scSpawns[randomIndex] = temp;
            }

            foreach (SupplyCrateSpawnPoint spawn in scSpawns)
            {
                if (spawn.hasSpawned == false)
                {
                    spawn.SpawnSupplyCrate(diffMod);
                    crates -= 1;
                    hasSpawned = true;
                    break;
                }
            }
            if (hasSpawned == false)
            {
                // Just spawns a crate at the first spawnpoint if it can't find one
                scSpawns[0].SpawnSupplyCrate(diffMod);
                crates -= 1;
            }
        }
    }
}

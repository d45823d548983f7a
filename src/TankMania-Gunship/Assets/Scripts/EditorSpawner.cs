/*
 * Lets spawns be triggered at runtime from the Inspector. Each nested class holds the arguments
 * for one GameControl spawn call, plus a bool that acts as a button. Update polls every button
 * each frame and clears it before the call, so one check of the box spawns once. It then forwards
 * the fields to the matching method on GameControl.gc. Several boxes checked together all spawn in
 * the same frame.
 */
using UnityEngine;

[System.Serializable]
public class EditorSpawner : MonoBehaviour
{
    [System.Serializable]
    public class TankSpawner
    {
        public bool spawnTank;
        public Vector3 position;
        public Vector3 rotation;
        public bool friendly;
        public int layout;
    }
    public TankSpawner tankSpawner;

    [System.Serializable]
    public class TurretSpawner
    {
        public bool spawnTurret;
        public Vector3 position;
        public Vector3 rotation;
        public AIHandler.TurretType turretType;
        public bool friendly;
        public float difficultyModifier = 1f;
    }
    public TurretSpawner turretSpawner;

    [System.Serializable]
    public class HealthDispenserSpawner
    {
        public bool spawnHealthDispenser;
        public Vector3 position;
        public Vector3 rotation;
        public int health;
        public float fluid;
        public bool friendly;
        public float refillTime;
        public float dispenseRate = 0.1f;
        public float range = 10f;
    }
    public HealthDispenserSpawner healthDispenserSpawner;

    [System.Serializable]
    public class SupplyCrateSpawner
    {
        public bool spawnSupplyCrate;
        public Vector3 position;
        public Vector3 rotation;
        public CrateHandler.CrateType crateType;
        public float modifier = 1f;
    }
    public SupplyCrateSpawner supplyCrateSpawner;

    [System.Serializable]
    public class RangeTargetSpawner
    {
        public bool spawnRangeTarget;
        public Vector3 position;
        public Vector3 rotation;
        public RangeTarget.DeathType deathType;
        public int health;
        public int armor;
        public float armorP;
        public float respawnDelay;
        public float tHorizDistance;
        public float tVertDistance;
        public float tMoveSpeed;
    }
    public RangeTargetSpawner rangeTargetSpawner;

    private void Update()
    {
        if (tankSpawner.spawnTank == true)
        {
            // If the flag were cleared after the call instead, an exception thrown by the call
            // would leave it set, and the spawn would retry every frame.
            tankSpawner.spawnTank = false;
            GameControl.gc.SpawnTank(tankSpawner.position, tankSpawner.rotation, tankSpawner.friendly, tankSpawner.layout);
        }

        if (turretSpawner.spawnTurret == true)
        {
            turretSpawner.spawnTurret = false;
            GameControl.gc.SpawnTurret(turretSpawner.position, turretSpawner.rotation, turretSpawner.turretType, turretSpawner.difficultyModifier, turretSpawner.friendly);
        }

        if (healthDispenserSpawner.spawnHealthDispenser == true)
        {
            healthDispenserSpawner.spawnHealthDispenser = false;
            // The sixth argument is always 1f; no field feeds it.
            GameControl.gc.SpawnHealthDispenser(healthDispenserSpawner.position, healthDispenserSpawner.rotation, healthDispenserSpawner.health, healthDispenserSpawner.fluid, healthDispenserSpawner.friendly, 1f, healthDispenserSpawner.refillTime, healthDispenserSpawner.dispenseRate, healthDispenserSpawner.range);
        }

        if (supplyCrateSpawner.spawnSupplyCrate == true)
        {
            supplyCrateSpawner.spawnSupplyCrate = false;
            GameControl.gc.SpawnSupplyCrate(supplyCrateSpawner.position, supplyCrateSpawner.rotation, supplyCrateSpawner.crateType, supplyCrateSpawner.modifier);
        }

        if (rangeTargetSpawner.spawnRangeTarget == true)
        {
            rangeTargetSpawner.spawnRangeTarget = false;
            // ReplaceTarget runs as a coroutine started on GameControl.gc, so its lifetime is tied
            // to that object rather than this one. It receives null as its first argument.
            GameControl.gc.StartCoroutine(GameControl.gc.ReplaceTarget(null, rangeTargetSpawner.position, Quaternion.Euler(rangeTargetSpawner.rotation), rangeTargetSpawner.deathType, rangeTargetSpawner.health, rangeTargetSpawner.armor, rangeTargetSpawner.armorP, rangeTargetSpawner.respawnDelay, rangeTargetSpawner.tHorizDistance, rangeTargetSpawner.tVertDistance, rangeTargetSpawner.tMoveSpeed));
        }
    }
}

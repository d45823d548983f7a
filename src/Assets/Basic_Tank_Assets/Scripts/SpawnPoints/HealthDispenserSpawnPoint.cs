using UnityEngine;

public class HealthDispenserSpawnPoint : MonoBehaviour
{
    // Contains HP available on dispenser at start + the dispense rate, pool is randomized if set to 0 at start
    public int health = 50;
    public bool spawnDispenser, isFriendly, hasSpawned;
    public int healthPool; // The health capacity the dispenser holds
    public float dispenseRate = 0.1f;
    public float refillTime;

    public void SpawnHealthDispenser(float diffMod = 1f)
    {
        GameControl.gc.SpawnHealthDispenser(transform.position, transform.eulerAngles, health, healthPool, isFriendly, diffMod, refillTime, dispenseRate, 10f);
        hasSpawned = true;
    }

    void Start()
    {
        if (GetComponent<MeshRenderer>() != null)
        {
            GetComponent<MeshRenderer>().enabled = false;
        }
        if (healthPool == 0)
        {
            healthPool = Random.Range(50, 151);
        }
    }

    void Update()
    {
        if (spawnDispenser == true)
        {
            spawnDispenser = false;
            SpawnHealthDispenser();
        }
    }
}

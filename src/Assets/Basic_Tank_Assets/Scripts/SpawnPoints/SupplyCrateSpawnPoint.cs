/*
 * Marks a spot where a supply crate spawns, with a weighted random crate type chosen anew on every
 * spawn; a spawn comes from a SpawnSupplyCrate call or from setting spawnCrate.
 */
using UnityEngine;

public class SupplyCrateSpawnPoint : MonoBehaviour
{
    public bool spawnCrate, hasSpawned;
    [Range(0f, 1f)] public float woodenWeight = 1f / 3f;
    [Range(0f, 1f)] public float reinforcedWeight = 1f / 3f;
    [Range(0f, 1f)] public float enchantedWeight = 1f / 3f;
    private CrateHandler.CrateType crateType;

    /// <summary>
    /// Weights are read cumulatively against one roll in 0 to 1: with the defaults, 0.5 exceeds 1/3
    /// but not 2/3, giving Reinforced; any roll above the first two weights falls to Enchanted.
    /// </summary>
    public void ChooseType()
    {
        float chosenScore = Random.Range(0f, 1f);
        
        if(chosenScore <= woodenWeight)
        {
            crateType = CrateHandler.CrateType.Wooden;
        }
        else if (chosenScore <= woodenWeight + reinforcedWeight)
        {
            crateType = CrateHandler.CrateType.Reinforced;
        }
        else
        {
            crateType = CrateHandler.CrateType.Enchanted;
        }
    }

    public void SpawnSupplyCrate(float diffMod = 1f)
    {
        ChooseType();
        GameControl.gc.SpawnSupplyCrate(transform.position, transform.eulerAngles, crateType, diffMod);
        hasSpawned = true;
    }

    void Start()
    {
        if (GetComponent<MeshRenderer>() != null)
        {
            GetComponent<MeshRenderer>().enabled = false;
        }
    }

    void Update()
    {
        if (spawnCrate == true)
        {
            spawnCrate = false;
            SpawnSupplyCrate();
        }
    }
}

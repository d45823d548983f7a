/*
 * Sets up the firing range on start by queuing seven target spawns through
 * GameControl.gc.ReplaceTarget and placing one friendly health dispenser. The target arguments
 * follow the same order RangeTarget.CheckDeath uses: position, rotation, death type, health,
 * armor, armor block, respawn delay, horizontal and vertical travel, and speed.
 */
using UnityEngine;

public class FiringRangeControl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Spawn Targets
        // Row 1
        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-100, 3, -100), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.TurnDead, 100, 0, 0, 5, 0, 0, 0));

        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-50, 5, -150), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.TurnDead, 500, 0, 0, 5, 0, 0, 0));

        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-175, 3, -200), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.TurnDead, 10, 0, 0, 5, 0, 0, 0));

        // Row 2
        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-125, 10, -50), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.ActivatePhysics, 50, 0, 0, 5, 25, 0, 0.5f));

        // The moving targets differ in travel and speed: the first sweeps 25 units horizontally at
        // speed 0.5, this one 5 horizontally, and the next 5 vertically, each at speed 1.
        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-90, 10, -50), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.ActivatePhysics, 50, 0, 0, 5, 5, 0, 1));

        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-160, 10, -50), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.ActivatePhysics, 50, 0, 0, 5, 0, 5, 1));

        // Row 3
        StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(-125, 3, -50), Quaternion.Euler(0, 0, 0), RangeTarget.DeathType.TurnDead, 1000, 100, 0.5f, 5, 0, 0, 0));

        // Spawn Health Dispenser
        GameControl.gc.SpawnHealthDispenser(new Vector3(35, 0, -12), Vector3.zero, 100, 500, true, 1, 60, 0.1f, 10);
    }
}

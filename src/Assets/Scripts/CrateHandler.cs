/*
 * Turns a crate into a one-time pickup for a tank that touches it fast enough. Start sets a speed
 * threshold by crate type; OnCollisionStay compares the tank's last speed with it and raises a
 * flag; Update consumes that flag and starts DestroyCrate, which hides the crate, grants one to
 * three rewards to the recorded tank and removes the object after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrateHandler : MonoBehaviour
{
    public enum CrateType { Wooden, Reinforced, Enchanted }
    public CrateType crateType;
    
    /// <summary>
    /// Fraction of the touching tank's maxSpeed it must reach to break the crate; set only in
    /// Start.
    /// </summary>
    float collisionThreshold;
    
    public float modifier = 1f;
    /// <summary>
    /// Latches false on the first qualifying hit so later collision frames cannot retarget or
    /// retrigger the crate.
    /// </summary>
    private bool canCollide = true;
    private bool destroyed;
    private GameObject targetTank;

	// Use this for initialization
	void Start ()
    {
        if(crateType == CrateType.Wooden)
        {
            collisionThreshold = 0.2f;
        }
        else if(crateType == CrateType.Reinforced)
        {
            collisionThreshold = 0.35f;
        }
        else if(crateType == CrateType.Enchanted)
        {
            collisionThreshold = 0.25f;
            transform.Find("AudioController").GetComponent<AudioController>().PlaySound("crate_enchanted_hum", true);
        }
	}

    private void Update()
    {
        if(destroyed)
        {
            // Clearing the flag before starting the coroutine means it starts once per break.
            destroyed = false;
            StartCoroutine(DestroyCrate());
        }
    }

    IEnumerator DestroyCrate()
    {
        // Removing physics, rendering and collision makes the crate vanish and stop touching tanks
        // while the object itself stays alive.
        Destroy(this.GetComponent<Rigidbody>());
        Destroy(this.GetComponent<MeshRenderer>());
        Destroy(this.GetComponent<BoxCollider>());

        this.GetComponent<ParticleSystem>().Emit(50);

        // Integer Random.Range excludes the upper bound, so this gives 1 to 3 rewards, each
        // rolling r from 1 to 10.
        int rewards = Random.Range(1, 4);
        for (int i = 0; i < rewards; i++)
        {
            //Determine reward
            int r = Random.Range(1, 11);
            
            //AMMO BOX
            if(crateType == CrateType.Wooden)
            {
                transform.Find("AudioController").GetComponent<AudioController>().PlaySound("crate_wooden_open", true);

                if(r < 9)
                {
                    targetTank.GetComponent<Inventory>().SupplyWeapons(1, false, true);
                }
                else
                {
                    // A roll of 9 or 10 (20%) lands here: armor from 20 to 39 before scaling, so a
                    // roll of 30 with modifier 1.5 repairs 45.
                    targetTank.GetComponent<Deaths>().RepairArmor(Mathf.RoundToInt(Random.Range(20, 40) * modifier));
                }
            }//REPAIR BOX
            else if(crateType == CrateType.Reinforced)
            {
                transform.Find("AudioController").GetComponent<AudioController>().PlaySound("crate_reinforced_open", true);

                if (r < 5)
                {
                    targetTank.GetComponent<Inventory>().SupplyWeapons(1, false, true);
                }
                else
                {
                    targetTank.GetComponent<Deaths>().RepairArmor(Mathf.RoundToInt(Random.Range(50, 100) * modifier));
                }
            }//ENCHANTED CRATE
            else if(crateType == CrateType.Enchanted)
            {
                transform.Find("AudioController").GetComponent<AudioController>().PlaySound("crate_enchanted_open", true);
                transform.Find("AudioController").GetComponent<AudioController>().StopSound("crate_enchanted_hum");

                if (r < 6)
                {
                    targetTank.GetComponent<Inventory>().SupplyWeapons(1, false, true);
                }
                else
                {
                    targetTank.GetComponent<Deaths>().RepairArmor(Mathf.RoundToInt(Random.Range(25, 50) * modifier));
                }
            }
        }

        // The object, with its particle system and child AudioController, remains for 2.5 more
        // seconds before removal.
        yield return new WaitForSeconds(2.5f);
        Destroy(this.gameObject);
    }
    
    void OnCollisionStay(Collision other)
    {
        if(other.transform.root.name == "Tank")
        {
            var tank = other.transform.root.GetComponent<Initialization>();

            // For example, a Wooden crate (0.2) breaks when a tank with maxSpeed 20 was last
            // moving at 4 or more.
            if(tank.velocityLast >= tank.maxSpeed * collisionThreshold && canCollide)
            {
                targetTank = tank.gameObject;
                canCollide = false;
                destroyed = true;
            }
        }
    }
}

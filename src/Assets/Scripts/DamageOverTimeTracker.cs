/*
 * Deals delayHits damage ticks to the Deaths component on this object's root, damageDelay seconds
 * apart, then removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageOverTimeTracker : MonoBehaviour
{
    public int delayHits;
    public int damageRate;
    public float damageDelay;
    public bool ignoreArmor;
    public int damageRange;

	void Start ()
    {
        StartCoroutine(Damage());
	}

    IEnumerator Damage()
    {
        for(var i = 0; i < delayHits; i++)
        {
            if(ignoreArmor)
            {
                // Armor-ignoring ticks get no random bonus.
                transform.root.GetComponent<Deaths>().DamageTank(damageRate, true, true);
            }
            else
            {
                // Random.Range with ints excludes its upper bound, so this adds 0 to damageRange
                // minus one.
                transform.root.GetComponent<Deaths>().DamageTank(damageRate + Random.Range(0, damageRange), true, false);
            }
            
            yield return new WaitForSeconds(damageDelay);
        }

        Destroy(this.gameObject);
    }
}

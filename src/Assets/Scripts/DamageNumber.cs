/*
 * Floating damage text: on start it sizes its font, and for real damage its lifetime, by the hit's
 * share of the target's max health, then enables its sphere collider after 0.2 seconds and
 * destroys itself timeScale seconds later, while facing the camera each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DamageNumber : MonoBehaviour
{
    public float damage;
    public Initialization tank;
    public DispenserHandler disp;

    public string preString;
    public bool notDamage;
    public float damageScale;

    public float timeScale;

    void Start()
    {
        if(notDamage)
        {
            // This works out to damage times two, held between 5 and 10; this branch leaves the
            // text and timeScale as they were set.
            damageScale = Mathf.Clamp(damage / 5f * 10f, 5f, 10f);
        }
        else
        {
            if(tank != null)
            {
                // For example, 10 damage on 100 max health gives a font size of 10 and a lifetime
                // of 1 second.
                damageScale = Mathf.Clamp((damage / tank.healthMax) * 100f, 5f, 25f);
                timeScale = Mathf.Clamp((damage / tank.healthMax) * 10f, 1f, 2f);
            }
            else if(disp != null)
            {
                damageScale = Mathf.Clamp((damage / disp.healthMax) * 100f, 5f, 25f);
                timeScale = Mathf.Clamp((damage / disp.healthMax) * 10f, 1f, 2f);
            }

            GetComponent<TextMeshPro>().text = preString + damage;
        }
        

        GetComponent<TextMeshPro>().fontSize = damageScale;

        StartCoroutine(ActivatePhysics());
    }

    IEnumerator ActivatePhysics()
    {
        yield return new WaitForSeconds(0.2f);
        GetComponent<SphereCollider>().enabled = true;
        yield return new WaitForSeconds(timeScale);
        Destroy(this.gameObject);
    }

    void Update()
    {
        transform.LookAt(Camera.main.transform);
        transform.Rotate(0, 180, 0);

        if (transform.position.y <= -100)
        {
            Destroy(this.gameObject);
        }
    }

}

/*
 * Drops randomly chosen projectile prefabs straight down from a fixed height above this object.
 * Start runs StartTimer, which raises the shooting flag after startDelay. Update clears that flag
 * and starts the ShootProjectiles coroutine, once for each time the flag is raised. Each spawned
 * copy takes parentTank and parentInit from this object's WeaponBasic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CallWeaponStrike : MonoBehaviour
{
    public int startingHeight = 100;
    public float startingSpeed = 1f;
    public float startDelay;
    public float dispersion = 1f;
    public int projectiles = 1;
    public int volleys = 1;
    public bool shooting;
    public List<GameObject> calledProjectiles;
    public float volleyDelay;


    private IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(startDelay);
        // With startDelay of zero or less, the flag is not raised here, so firing depends on
        // shooting being set elsewhere.
        if (startDelay > 0)
        {
            shooting = true;
        }
    }

    private IEnumerator ShootProjectiles()
    {
        for (int i = 0; i < volleys; i++)
        {
            for (int j = 0; j < projectiles; j++)
            {
                // Random.Range with int arguments excludes the maximum, so every list index from 0
                // to Count-1 can be picked.
                GameObject projectile = calledProjectiles[Random.Range(0, calledProjectiles.ToArray().Length)];
                // The chosen prefab's own volleyCount and projectileCount nest inside this
                // strike's loops. Its volleyDelay is waited after each of its inner volleys.
                for (int v = 0; v < projectile.GetComponent<WeaponBasic>().volleyCount; v++)
                {
                    for (int p = 0; p < projectile.GetComponent<WeaponBasic>().projectileCount; p++)
                    {
                        GameObject spawnProjectile = Instantiate(projectile);
                        spawnProjectile.GetComponent<WeaponBasic>().parentTank = GetComponent<WeaponBasic>().parentTank;
                        spawnProjectile.GetComponent<WeaponBasic>().parentInit = GetComponent<WeaponBasic>().parentInit;
                        spawnProjectile.transform.parent = null;
                        // With dispersion 1, each copy lands within ±1 unit on x and z of this
                        // object, startingHeight units above it.
                        spawnProjectile.transform.position = new Vector3(transform.position.x + Random.Range(-dispersion, dispersion), transform.position.y + startingHeight, transform.position.z + Random.Range(-dispersion, dispersion));
                        spawnProjectile.transform.rotation = Quaternion.Euler(90, 0, 0);
                        // The velocity points straight down, scaled by the prefab's speed: a
                        // startingSpeed of 1 and speed of 50 give y = -50.
                        spawnProjectile.GetComponent<Rigidbody>().velocity = new Vector3(0, -(startingSpeed * spawnProjectile.GetComponent<WeaponBasic>().speed), 0);
                    }
                    yield return new WaitForSeconds(projectile.GetComponent<WeaponBasic>().volleyDelay);
                }
            }
            // This wait comes after every outer volley, including the last one.
            yield return new WaitForSeconds(volleyDelay);
        }
    }

    private void Start()
    {
        StartCoroutine(StartTimer());
    }

    private void Update()
    {
        if (shooting)
        {
            shooting = false;
            StartCoroutine(ShootProjectiles());
        }
    }
}

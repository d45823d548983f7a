/*
 * Fires a tank's weapons for both player and AI. The player path charges power while the left
 * mouse button is held and fires on release; the AI path fires when fireNow is set. Both load the
 * weapon's volley and projectile counts, start ShootProjectiles, and spend one unit of inventory,
 * switching weapon through NewWeapon when a count hits zero. ShootProjectiles spawns the
 * projectiles, then clears canShoot, which the player path answers by running Reloading until the
 * tank's reload timer runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shooting : MonoBehaviour
{
    // Fires all weapons
    public int weapon; // ID for current selected weapon
    private int volleyWeapon; // ID for current weapon in volley (affects inventory)
    GameObject projectile;
    GameObject projectilePhysical;
    WeaponBasic wepRef;
    /// <summary>
    /// Number of volleys per shot, and projectiles per volley in staggerCount, copied from the
    /// weapon's WeaponBasic before each shot.
    /// </summary>
    int volleyCount;
    int staggerCount;
    Initialization tank;
    /// <summary>
    /// canShoot starts false, so the player's first frame runs Reloading before the first shot is
    /// allowed.
    /// </summary>
    bool canShoot, reloading;
    public float power; // Also used by AI
    float extraSpread; // Adds to the spread set on the tank, taken from the weapon's WeaponBasic

    public bool fireNow; // Used by the AI Controller to actually fire (so that it essentially has multiple clicks per trigger pull)
    List<int> applicableWeapons;

    public void ToggleFlashlight()
    {
        if (tank.flashlight.activeSelf)
        {
            tank.flashlight.SetActive(false);
            tank.headlights.SetActive(false);
        }
        else
        {
            tank.flashlight.SetActive(true);
            tank.headlights.SetActive(true);
        }
    }

    /// <summary>
    /// Changes the weapon id only once no shot is running. Counts that are not zero, including
    /// negative ones, count as available.
    /// </summary>
    public IEnumerator NewWeapon()
    {
        applicableWeapons = new List<int>();
        yield return new WaitUntil(() => !tank.isCurrentlyShooting);
        bool selectedNewWeapon = true;
        // With the Random setting, any available weapon index may be picked; otherwise the lowest
        // available index wins, and weapon stays as it was if none is found.
        if (PlayerPrefs.GetString("AutoWeaponSelect") == "Random")
        {
            for (int i = 0; i < GameControl.gc.WeaponList.GetLength(0); i++)
            {
                if(GetComponent<Inventory>().WeaponCount[i] != 0)
                {
                    applicableWeapons.Add(i);
                }
            }
            if (selectedNewWeapon == true)
            {
                int index = Random.Range(0, applicableWeapons.ToArray().Length);
                weapon = applicableWeapons[index];
                selectedNewWeapon = false;
            }
        }
        else
        {
            if (selectedNewWeapon == true)
            {
                for (int i = 0; i < GameControl.gc.WeaponList.GetLength(0); i++)
                {
                    if (GetComponent<Inventory>().WeaponCount[i] != 0)
                    {
                        weapon = i;
                        selectedNewWeapon = false;
                        break;
                    }
                }
            }
        }
    }

    void Start()
    {
        tank = GetComponent<Initialization>(); // Getting tank init and audio script
    }
    
    void Update()
    {
        // AI shots skip the charge, canShoot and reload checks that the player path applies, and
        // use whatever is already in power.
        if (fireNow)
        {
            tank.power = power;
            fireNow = false;
            tank.isCurrentlyShooting = true;
            if (GetComponent<AIHandler>() != null && GetComponent<AIHandler>().isAI)
            {
                projectile = GameControl.gc.AIWeaponList[weapon];
                volleyCount = GameControl.gc.AIWeaponList[weapon].GetComponent<WeaponBasic>().volleyCount;
                staggerCount = GameControl.gc.AIWeaponList[weapon].GetComponent<WeaponBasic>().projectileCount;
                extraSpread = GameControl.gc.AIWeaponList[weapon].GetComponent<WeaponBasic>().spread;
            }
            else
            {
                projectile = GameControl.gc.WeaponList[weapon];
                volleyCount = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>().volleyCount;
                staggerCount = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>().projectileCount;
                extraSpread = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>().spread;
            }
            StartCoroutine(ShootProjectiles());
            tank.shotsUntilResupply = tank.shotsUntilResupply - 1;
            // Negative counts are never decremented, so such a weapon never runs out; a count of 1
            // drops to 0 and triggers NewWeapon.
            if (GetComponent<Inventory>().WeaponCount[weapon] > -1)
            {
                GetComponent<Inventory>().WeaponCount[weapon] -= 1;
            }
            if (GetComponent<Inventory>().WeaponCount[weapon] == 0)
            {
                StartCoroutine(NewWeapon());
            }
        }

        #region Player Sections
        // Adds power to the shot when holding down primary fire if active weapon is a non-zero quantity
        // Matching blocks in the fireNow loop and in the player section of Update (BE WARY if adding edits)
        // -----------------------------------
        // PLAYER SHOOTING IS HERE
        // Everything except guided's meant to be dumb, controlled bombs should be highly inaccurate at longer range scopes and auto-cannons beyond mid-range

        if (tank.isPlayer)
        {
            projectile = GameControl.gc.WeaponList[weapon];
            // Power rises by elapsed time while the button is held, reaching 1 after about a
            // second, and only while the current weapon's count is not zero.
            if (Input.GetMouseButton(0) && canShoot == true && reloading == false && tank.isPlayer == true && power < 1 && tank.paused == false && tank.inventoryOpen == false && GetComponent<Inventory>().WeaponCount[weapon] != 0)
            {
                power = power + Time.deltaTime;
            }

            if (power > 1)
            {
                power = 1;
            }

            // Releasing with under 0.1 power discards the charge without firing.
            if (Input.GetMouseButton(0) == false && power < 0.1f)
            {
                power = 0;
            }

            tank.power = power;

            // Only the frame the button comes up fires, and not while a previous shot's volleys
            // are still running.
            if (Input.GetMouseButtonUp(0) && canShoot == true && reloading == false && tank.isPlayer == true && power >= 0.1f && tank.paused == false && tank.inventoryOpen == false && !tank.isCurrentlyShooting)
            {
                tank.isCurrentlyShooting = true;
                volleyCount = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>().volleyCount;
                staggerCount = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>().projectileCount;
                extraSpread = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>().spread;
                StartCoroutine(ShootProjectiles());
                tank.shotsUntilResupply = tank.shotsUntilResupply - 1;
                if (GetComponent<Inventory>().WeaponCount[weapon] > -1)
                {
                    GetComponent<Inventory>().WeaponCount[weapon] -= 1;
                }
                if(GetComponent<Inventory>().WeaponCount[weapon] == 0)
                {
                    StartCoroutine(NewWeapon());
                }
            }

            // ShootProjectiles clears canShoot at its end, which starts one Reloading coroutine
            // because reloading is set right away.
            if (canShoot == false && reloading == false)
            {
                StartCoroutine(Reloading());
            }

            if (Input.GetKeyDown(GameControl.gc.toggleFlashlight))
            {
                ToggleFlashlight();
            }
        }

        #endregion
    }

    /// <summary>
    /// Shows the flash objects for the tank's barrel type for 0.05 seconds, each turned a further
    /// 15 to 344 degrees about its axis so repeated shots look different; barrel types not listed
    /// show no flash.
    /// </summary>
    IEnumerator MuzzleFlashDelay()
    {
        if (tank.barrel == GameControl.BarrelParts.smooth || tank.barrel == GameControl.BarrelParts.none || tank.barrel == GameControl.BarrelParts.autoCannon)
        {
            tank.muzzleFlashes[0].transform.Rotate(0, 0, Random.Range(15,345));
            tank.muzzleFlashes[0].SetActive(true);
        }
        else if (tank.barrel == GameControl.BarrelParts.braked)
        {
            tank.muzzleFlashes[1].transform.Rotate(0, 0, Random.Range(15, 345));
            tank.muzzleFlashes[2].transform.Rotate(0, 0, Random.Range(15, 345));
            tank.muzzleFlashes[3].transform.Rotate(0, 0, Random.Range(15, 345));

            tank.muzzleFlashes[1].SetActive(true);
            tank.muzzleFlashes[2].SetActive(true);
            tank.muzzleFlashes[3].SetActive(true);
        }
        yield return new WaitForSeconds(0.05f);
        if (tank.barrel == GameControl.BarrelParts.smooth || tank.barrel == GameControl.BarrelParts.none || tank.barrel == GameControl.BarrelParts.autoCannon)
        {
            tank.muzzleFlashes[0].SetActive(false);
        }
        else if (tank.barrel == GameControl.BarrelParts.braked)
        {
            tank.muzzleFlashes[1].SetActive(false);
            tank.muzzleFlashes[2].SetActive(false);
            tank.muzzleFlashes[3].SetActive(false);
        }
    }

    /// <summary>
    /// Counts tank.reloadTime down by frame time until it drops below zero, e.g. a reloadSpeed of
    /// 1.5 gives about 1.5 seconds, then allows shooting again.
    /// </summary>
    IEnumerator Reloading()
    {
        reloading = true;
        while (tank.reloadTime >= 0)
        {
            tank.reloadTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        canShoot = true;
        reloading = false;
    }

    /// <summary>
    /// Runs the whole shot: volleyCount volleys, each of staggerCount projectiles fired in the same
    /// frame, with the weapon's volleyDelay between volleys. tank.isCurrentlyShooting stays true
    /// throughout, which blocks new player shots and holds NewWeapon back.
    /// </summary>
    IEnumerator ShootProjectiles()
    {
        #region summary
        // Basic cannon shell shoot
        // This is where the projectile prefab is told to "Shoot" (hands off projectile control to other side)
        #endregion
        if (power < 0.1f)
        {
            // A charge under 0.1 is raised to 0.1 for the projectiles; recoil still uses
            // tank.power, which was set before this call.
            power = 0.1f;
        }
        volleyWeapon = weapon;
        // Reloading only runs after the shot ends, so the full reloadSpeed is counted from then,
        // not from here.
        tank.reloadTime = tank.reloadSpeed;
        tank.isCurrentlyShooting = true;
        for(int j = 0; j < volleyCount; j++)
        {
            tank.smokeBurst.Emit(20);
            // Recoil pushes the hull back along the barrel as an instant velocity change scaled by
            // the weapon's recoil, the charge and recoilMod.
            tank.rb.AddForce(-tank.barrelObject.transform.forward * projectile.GetComponent<WeaponBasic>().recoil * tank.power * tank.recoilMod, ForceMode.VelocityChange);
            if (tank.barrel == GameControl.BarrelParts.suppressed)
            {
                tank.audioController.PlaySound("shoot_suppressed", true);
            }
            else if(GameControl.gc.DmgCalc(GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>(), 0)[0] * tank.damageMod <= 10)
            {
                tank.audioController.PlaySound("shoot_small", true);
            }
            else if (GameControl.gc.DmgCalc(GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>(), 0)[0] * tank.damageMod <= 40)
            {
                tank.audioController.PlaySound("shoot_medium", true);
            }
            else if (GameControl.gc.DmgCalc(GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>(), 0)[0] * tank.damageMod <= 100)
            {
                tank.audioController.PlaySound("shoot_large", true);
            }
            else
            {
                tank.audioController.PlaySound("shoot_huge", true);
            }

            for (int i = 0; i < staggerCount; i++)
            {
                StartCoroutine(MuzzleFlashDelay());
                // With spread 4, velocity 5 and maxSpeed 10 this gives 4 × 0.25 / 2 = 0.5; it
                // reaches the spread / 2 cap of 2 only at twice maxSpeed.
                float spreadMod = tank.spread * (tank.velocity / tank.maxSpeed * 0.5f) / 2f; // Modifies random range by tank velocity, treating it as the tank being fired IS the worst-case scenario
                if (spreadMod > tank.spread / 2) // Defines lowest possible hit range at ~1, as 0.5 creates an ellipse which makes hitting close enemies way easier
                {
                    spreadMod = tank.spread / 2;
                }
                // The weapon's own spread is added after the cap, e.g. extraSpread 2 adds 1, so
                // angles are drawn from ±1.5 in that example.
                spreadMod += extraSpread / 2f;

                float xShift = Random.Range(-spreadMod, spreadMod);
                float yShift = Random.Range(-spreadMod, spreadMod);

                projectilePhysical = Instantiate(projectile);
                wepRef = projectilePhysical.GetComponent<WeaponBasic>();
                // Raising the field power to speedMin also carries over to later projectiles in
                // this shot, until power is reset at the end.
                if (power < wepRef.speedMin)
                {
                    power = wepRef.speedMin;
                }
                projectilePhysical.transform.position = tank.muzzle.transform.position;
                projectilePhysical.transform.rotation = tank.muzzle.transform.rotation;
                projectilePhysical.transform.Rotate(xShift, yShift, 0);
                // The projectile inherits the tank's velocity, then gains speed × power along its
                // aimed forward, e.g. speed 50 at power 0.5 adds 25.
                projectilePhysical.GetComponent<Rigidbody>().velocity = tank.rb.velocity;
                wepRef.parentTank = this.gameObject;
                wepRef.parentInit = tank;
                // Damage is scaled by the tank's damageMod and rounded, e.g. 15 × 1.2 becomes 18.
                wepRef.damage = Mathf.RoundToInt(projectilePhysical.GetComponent<WeaponBasic>().damage * tank.damageMod);
                projectilePhysical.GetComponent<Rigidbody>().AddForce(projectilePhysical.transform.forward * projectile.GetComponent<WeaponBasic>().speed * power, ForceMode.VelocityChange);
                wepRef.power = power;
            }

            // No delay follows the last volley, so a single-volley shot completes within the
            // StartCoroutine call.
            if (j < volleyCount - 1)
            {
                yield return new WaitForSeconds(projectilePhysical.GetComponent<WeaponBasic>().volleyDelay);
            }
        }
        // Clearing canShoot hands over to the player path's reload check; power returns to 0 for
        // the next charge.
        power = 0;
        tank.isCurrentlyShooting = false;
        canShoot = false;
        tank.smokePlume.Play();
    }
}

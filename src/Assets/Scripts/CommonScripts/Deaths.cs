/*
 * Handles damage, health feedback and destruction for objects carrying either an Initialization
 * component (named "Tank", "Turret" or "Target") or a DispenserHandler. DamageTank is the entry
 * point. It lets armor absorb part of the hit, spawns floating damage numbers and starts the
 * delayed slide of the health-loss bar, then calls a death check chosen by the object's name.
 * Update reads health every frame to toggle engine smoke and fire and, for the player, to play
 * warning sounds; it also moves the loss bar once SlidingBarLoss sets lossMoving. The death checks
 * set isDead, remove UI and call DeathKill or DeathExtreme, which turn parts into loose physics
 * bodies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Deaths : MonoBehaviour
{
    //Local vars
    private Initialization tank;
    /// <summary>
    /// Scratch reference to the most recently spawned damage number; it is overwritten on every
    /// spawn.
    /// </summary>
    private GameObject dmgNum;
    /// <summary>
    /// Damage that reaches health after armor, recomputed on each DamageTank call; it is negative
    /// when the incoming damage is negative, which heals.
    /// </summary>
    private int penetrated;
    /// <summary>
    /// These flags make Play and Stop run once per threshold crossing instead of on every frame.
    /// </summary>
    private bool smokeEngineB;
    private bool fireEngineB;

    /// <summary>
    /// Cloned for each floating number; GetComponent is used without null checks for TextMeshPro,
    /// DamageNumber and Rigidbody on the clone.
    /// </summary>
    public GameObject damageNumber;
    [Header("Debug Damage")]
    public bool dealDamage;
    public bool isTankDamage;
    public float damageToDeal;

    [Header("Health Bar Loss")]
    public GameObject bar;
    public GameObject lossBar;
    public float barDistance;
    public int recentHits;
    public bool lossMoving;
    /// <summary>
    /// Fraction of healthMax. Example: with healthMax 400, a killing blow of 100 or more penetrated
    /// damage from a tank triggers DeathExtreme.
    /// </summary>
    public float deathExtremeThreshold = 0.25f;

    /// <summary>
    /// Seconds to wait after the last hit before the loss bar slides; duration is how long the
    /// slide takes.
    /// </summary>
    public float delay = 1f;
    public float duration = 0.25f;

    /// <summary>
    /// 4 means above 75% health, 3 at or below 75%, 2 at or below 50%, 1 at or below 25%. A big hit
    /// can drop through several levels in one frame, but recovery climbs only one level per frame.
    /// </summary>
    private int healthState = 4;

    void Start()
    {
        // Cached for Update and the tank paths. The dispenser path of DamageTank does not use it.
        tank = GetComponent<Initialization>();
    }

    //Called once per frame
    void Update()
    {
        // Only tanks and turrets have engine effects and warnings; objects with any other name
        // skip to the debug and bar logic.
        if(name == "Tank" || name == "Turret")
        {
            // Resetting world rotation every frame keeps the smoke and fire upright however the
            // hull is tilted.
            tank.smokeEngine.transform.rotation = Quaternion.Euler(0, 0, 0);
            tank.fireEngine.transform.rotation = Quaternion.Euler(0, 0, 0);

            // Smoke starts at 25% health or less, e.g. 50 out of 200, and stops once health is
            // healed back above that level.
            if(tank.healthCurrent <= (tank.healthMax * 0.25f) && smokeEngineB == false)
            {
                tank.smokeEngine.Play();
                smokeEngineB = true;
            }
            else if(smokeEngineB == true && tank.healthCurrent > (tank.healthMax * 0.25f))
            {
                tank.smokeEngine.Stop();
                smokeEngineB = false;
            }

            // Fire starts at 10% health or less. Both sounds start on the crossing, but only
            // fire_burn is stopped when health recovers.
            if(tank.healthCurrent <= (tank.healthMax * 0.1f) && fireEngineB == false)
            {
                tank.fireEngine.Play();
                fireEngineB = true;

                tank.audioController.PlaySound("fire_burn");
                tank.audioController.PlaySound("explode_fireball", true);
            }
            else if(fireEngineB == true && tank.healthCurrent > (tank.healthMax * 0.1f))
            {
                tank.fireEngine.Stop();
                fireEngineB = false;

                tank.audioController.StopSound("fire_burn");
            }

            if(tank.isPlayer)
            {
                // Each level falls only from the level above it. With health at 20%, this block
                // and the two below it run in sequence within the same frame, and all three
                // warnings play.
                if(healthState == 4 && tank.healthCurrent <= (tank.healthMax * 0.75f))
                {
                    tank.audioController.PlaySound("warning_25");
                    healthState = 3;
                }
                else if(healthState == 3 && tank.healthCurrent > (tank.healthMax * 0.75f))
                {
                    healthState = 4;
                }

                if(healthState == 3 && tank.healthCurrent <= (tank.healthMax * 0.5f))
                {
                    tank.audioController.PlaySound("warning_50");
                    healthState = 2;
                }
                else if(healthState == 2 && tank.healthCurrent > (tank.healthMax * 0.5f))
                {
                    healthState = 3;
                }

                if(healthState == 2 && tank.healthCurrent <= (tank.healthMax * 0.25f))
                {
                    tank.audioController.PlaySound("warning_75");
                    healthState = 1;
                }
                else if(healthState == 1 && tank.healthCurrent > (tank.healthMax * 0.25f))
                {
                    healthState = 2;
                }
            }
        }

        if(dealDamage)
        {
            dealDamage = false;
            DamageTank(damageToDeal, isTankDamage);
        }

        if(bar != null && lossBar != null)
        {
            if(lossMoving == true && lossBar.transform.localPosition.x != bar.transform.localPosition.x)
            {
                // Each frame's step is barDistance * deltaTime / duration, so the bar covers the
                // gap in about duration seconds. Example: gap 0.5, duration 0.25, deltaTime 0.02
                // gives 0.04 per frame, about 12.5 frames.
                lossBar.transform.localPosition = Vector3.MoveTowards(lossBar.transform.localPosition, bar.transform.localPosition, (barDistance / (duration / Time.deltaTime)));
            }
            else if(lossMoving == true)
            {
                // Once the positions match, the slide ends until SlidingBarLoss starts another
                // one.
                lossMoving = false;
            }
        }
    }

    /// <summary>
    /// Negative damageDealt heals. For Initialization objects, armor takes the raw rounded damage
    /// while health takes the reduced amount; dispensers take the full rounded damage to health.
    /// </summary>
    public void DamageTank(float damageDealt, bool dealtByTank = true, bool ignoreArmor = false)
    {
        if(this.GetComponent<Initialization>() != null)
        {
            if(tank.isDead == false)
            {
                // Armor applies only to positive damage while armor remains and armorBlock is
                // above zero. Heals and unarmored hits go straight to health.
                if(tank.armorBlock > 0 && tank.armor > 0 && damageDealt > 0)
                {
                    if(ignoreArmor)
                    {
                        penetrated = Mathf.RoundToInt(damageDealt);
                    }
                    else
                    {
                        // Example: damage 40 with armorBlock 0.25 gives penetrated round(30) = 30,
                        // while armor below loses the full 40.
                        penetrated = Mathf.RoundToInt(damageDealt * (1.0f - tank.armorBlock));
                    }
                    tank.armor -= Mathf.RoundToInt(damageDealt);

                    if(tank.armor < 0)
                    {
                        tank.armor = 0;
                    }

                    // A blue number shows the full damage taken by armor, separate from the health
                    // number spawned later.
                    dmgNum = Instantiate(damageNumber);
                    dmgNum.GetComponent<TextMeshPro>().color = Color.blue;
                    dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                    dmgNum.SetActive(true);
                    dmgNum.GetComponent<DamageNumber>().tank = tank;
                    dmgNum.GetComponent<DamageNumber>().damage = Mathf.RoundToInt(damageDealt);
                    // The integer Random.Range excludes its upper bound, so x and z each land in
                    // -4..3 and y is 2 or 3.
                    dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3((Random.Range(-6, 2) + 2), Random.Range(2, 4), (Random.Range(-6, 2) + 2)), ForceMode.Impulse);
                }
                else
                {
                    penetrated = Mathf.RoundToInt(damageDealt);
                }

                // Health may go below zero here, and a heal may push it above max until the clamp
                // below.
                tank.healthCurrent -= penetrated;

                // The player uses HUD bars; other tanks use their world-space display bars.
                if(tank.isPlayer == true)
                {
                    bar = tank.healthBar;
                    lossBar = tank.healthBarLoss;
                }
                else
                {
                    bar = tank.healthDisplayBar;
                    lossBar = tank.healthDisplayBarLoss;
                }

                // Started before the clamp, and on heals as well. For dmg of zero or less the
                // coroutine snaps the loss bar instead of sliding it.
                StartCoroutine(SlidingBarLoss(damageDealt));

                if(tank.healthCurrent > tank.healthMax)
                {
                    tank.healthCurrent = tank.healthMax;
                }

                // The death checks receive penetrated, so the extreme-death test uses damage after
                // armor. Target objects delegate to RangeTarget.
                if(transform.name == "Tank")
                {
                    DeathCheck(penetrated, dealtByTank);
                }
                else if(transform.name == "Target")
                {
                    GetComponent<RangeTarget>().CheckDeath();
                }
                else if(transform.name == "Turret")
                {
                    TurretDeathCheck(penetrated);
                }

                // This health number is spawned even when penetrated is 0.
                dmgNum = Instantiate(damageNumber);
                dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                dmgNum.SetActive(true);
                dmgNum.GetComponent<DamageNumber>().tank = tank;

                // A heal arrives as negative penetrated and is shown as a positive green value.
                if(penetrated >= 0)
                {
                    dmgNum.GetComponent<DamageNumber>().damage = Mathf.RoundToInt(penetrated);
                }
                else
                {
                    dmgNum.GetComponent<DamageNumber>().damage = -Mathf.RoundToInt(penetrated);
                    dmgNum.GetComponent<TextMeshPro>().color = Color.green;
                }

                dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3((Random.Range(-6, 2) + 2), Random.Range(2, 4), (Random.Range(-6, 2) + 2)), ForceMode.Impulse);
            }
        }
        else if(this.GetComponent<DispenserHandler>() != null)
        {
            // Dispensers have no armor, so the whole rounded damage reaches health.
            DispenserHandler disp = GetComponent<DispenserHandler>();

            if(disp.isDead == false)
            {
                disp.healthCurrent -= Mathf.RoundToInt(damageDealt);

                bar = disp.healthDisplayBar;
                lossBar = disp.healthDisplayBarLoss;

                StartCoroutine(SlidingBarLoss(damageDealt));

                if(disp.healthCurrent > disp.healthMax)
                {
                    disp.healthCurrent = disp.healthMax;
                }

                dmgNum = Instantiate(damageNumber);
                dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                dmgNum.SetActive(true);
                dmgNum.GetComponent<DamageNumber>().disp = disp;

                // Same sign rule as the tank path: negative rounded damage is shown as a green
                // positive value.
                if(Mathf.RoundToInt(damageDealt) >= 0)
                {
                    dmgNum.GetComponent<DamageNumber>().damage = Mathf.RoundToInt(damageDealt);
                }
                else
                {
                    dmgNum.GetComponent<DamageNumber>().damage = -Mathf.RoundToInt(damageDealt);
                    dmgNum.GetComponent<TextMeshPro>().color = Color.green;
                }

                dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3((Random.Range(-6, 2) + 2), Random.Range(2, 4), (Random.Range(-6, 2) + 2)), ForceMode.Impulse);

                // Runs after the number spawns, so a killing hit still shows its damage.
                HealthDispenserDeathCheck(Mathf.RoundToInt(damageDealt));
            }
        }
    }

    /// <summary>
    /// Adds armor with no upper limit and shows it as a blue "+N" number. It relies on tank being
    /// set in Start.
    /// </summary>
    public void RepairArmor(int armorToGain)
    {
        tank.armor += armorToGain;

        dmgNum = Instantiate(damageNumber);
        dmgNum.GetComponent<TextMeshPro>().color = Color.blue;
        dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
        dmgNum.SetActive(true);
        dmgNum.GetComponent<DamageNumber>().tank = tank;
        dmgNum.GetComponent<DamageNumber>().damage = armorToGain;
        dmgNum.GetComponent<DamageNumber>().preString = "+";
        dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3((Random.Range(-6, 2) + 2), Random.Range(2, 4), (Random.Range(-6, 2) + 2)), ForceMode.Impulse);
    }

    /// <summary>
    /// damageDealt is post-armor damage. Deaths not dealt by a tank only play the collision sound
    /// and detach no parts; otherwise a large enough killing blow scatters every part.
    /// </summary>
    public void DeathCheck(int damageDealt, bool dealtByTank = true)
    {
        if(tank.healthCurrent <= 0 && tank.isDead == false)
        {
            tank.fireball.Emit(50);
            tank.explosionShrapnel.Emit(10);
            tank.shrapnel.Emit(5);

            SetDeadMaterial();

            // The non-short-circuit & gives the same result as && for two bools here.
            if(damageDealt >= (tank.healthMax * deathExtremeThreshold) & dealtByTank == true)
            {
                DeathExtreme();
            }
            else if(dealtByTank == true)
            {
                DeathKill();
            }
            else
            {
                tank.audioController.PlaySound("death_collision", true);
            }

            // The heavier hull and destroyed wheels leave a wreck, and disabling Shooting stops
            // the tank from firing.
            tank.GetComponent<Rigidbody>().mass = 750;
            // Once isDead is set, later DamageTank calls on this object do nothing.
            tank.isDead = true;
            tank.GetComponent<Movement>().DestoryWheels();
            transform.GetComponent<Shooting>().enabled = false;

            // The player keeps the HUD and leaves scope view; other tanks lose their floating
            // health and armor displays, and the username label is moved.
            if(tank.isPlayer)
            {
                tank.GetComponent<CameraControl>().ScopeOut();
            }
            else
            {
                Destroy(tank.healthDisplayBorder);
                Destroy(tank.healthDisplayBackground);
                Destroy(tank.healthDisplayBar);
                Destroy(tank.healthDisplayText);

                Destroy(tank.armorDisplayBorder);
                Destroy(tank.armorDisplayBackground);
                Destroy(tank.armorDisplayBar);
                Destroy(tank.armorDisplayText);

                tank.usernameDisplay.transform.localPosition = new Vector3(0f, 1.75f, 0f);
            }
        }   
    }

    /// <summary>
    /// Like DeathCheck, but the cause of damage is not checked, so a turret always gets DeathKill
    /// or DeathExtreme. A turret kill also adds to the Tower of Turrets count when that mode is
    /// active.
    /// </summary>
    public void TurretDeathCheck(int damageDealt)
    {
        if(tank.healthCurrent <= 0 && tank.isDead == false)
        {
            tank.fireball.Emit(50);
            tank.explosionShrapnel.Emit(10);
            tank.shrapnel.Emit(5);

            SetDeadMaterial();

            if(damageDealt >= (tank.healthMax * deathExtremeThreshold))
            {
                DeathExtreme();
            }
            else
            {
                DeathKill();
            }
            
            tank.isDead = true;
            transform.GetComponent<Shooting>().enabled = false;

            Destroy(tank.healthDisplayBorder);
            Destroy(tank.healthDisplayBackground);
            Destroy(tank.healthDisplayBar);
            Destroy(tank.healthDisplayText);

            Destroy(tank.armorDisplayBorder);
            Destroy(tank.armorDisplayBackground);
            Destroy(tank.armorDisplayBar);
            Destroy(tank.armorDisplayText);

            tank.usernameDisplay.transform.localPosition = new Vector3(0f, 2f, 0f);

            if(GameControl.gc.gameMode == GameControl.GameModes.TowerOfTurrets)
            {
                GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsKills++;
            }
        }
    }

    /// <summary>
    /// Called after every dispenser hit; it only acts once health reaches zero while the dispenser
    /// is still alive.
    /// </summary>
    public void HealthDispenserDeathCheck(int damageDealt)
    {
        DispenserHandler disp = GetComponent<DispenserHandler>();

        if(disp.healthCurrent <= 0 && disp.isDead == false)
        {
            disp.fireball.Emit(50);
            disp.explosionShrapnel.Emit(10);
            disp.shrapnel.Emit(10);

            disp.isDead = true;
            disp.SetColorDead();

            Destroy(disp.healthDisplayBorder);
            Destroy(disp.healthDisplayBackground);
            Destroy(disp.healthDisplayBar);
            Destroy(disp.healthDisplayText);

            Destroy(disp.liquidDisplayBorder);
            Destroy(disp.liquidDisplayBackground);
            Destroy(disp.liquidDisplayBar);
            Destroy(disp.liquidDisplayText);

            // Also removes the child named "Range Circle".
            Destroy(disp.transform.Find("Range Circle").gameObject);
        }
    }

    /// <summary>
    /// Standard kill. A "Tank" with the destroyer turret launches only its barrel; any other tank
    /// turret is thrown upward with spin. A "Turret" launches its barrel.
    /// </summary>
    public void DeathKill()
    {
        tank.audioController.PlaySound("death_standard", true);

        SetDeadMaterial();

        tank.shrapnel.Emit(5);

        if(name == "Tank")
        {
            if(tank.turret == GameControl.TurretParts.destroyer)
            {
                tank.barrelObject.AddComponent<CollisionSounds>();
                tank.barrelObject.GetComponent<CollisionSounds>().audioController = Instantiate(GameControl.gc.audioController, tank.barrelObject.transform).GetComponent<AudioController>();
                tank.barrelObject.AddComponent<Rigidbody>();
                // AddRelativeForce takes a local direction, so the hull's forward vector is
                // converted into the barrel's local space first. The integer range gives a force
                // of 15 to 24.
                tank.barrelObject.GetComponent<Rigidbody>().AddRelativeForce(tank.barrelObject.transform.worldToLocalMatrix.MultiplyVector(transform.forward) * Random.Range(15, 25), ForceMode.Impulse);
                tank.barrelObject.GetComponent<Rigidbody>().mass = 100;
                GameObject smoke = Instantiate(tank.smokeTrail, tank.barrelObject.transform, false);
                smoke.GetComponent<ParticleSystem>().Play();
            }
            else
            {
                tank.turretObject.AddComponent<CollisionSounds>();
                tank.turretObject.GetComponent<CollisionSounds>().audioController = Instantiate(GameControl.gc.audioController, tank.turretObject.transform).GetComponent<AudioController>();
                tank.barrelObject.AddComponent<CollisionSounds>();
                tank.barrelObject.GetComponent<CollisionSounds>().audioController = Instantiate(GameControl.gc.audioController, tank.barrelObject.transform).GetComponent<AudioController>();
                GameObject smoke = Instantiate(tank.smokeTrail, tank.turretObject.transform, false);
                smoke.GetComponent<ParticleSystem>().Play();

                tank.turretObject.AddComponent<Rigidbody>();

                // Random tilt of -5 to 4 degrees on each axis before the turret is thrown.
                tank.turretObject.transform.localEulerAngles = new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5));

                tank.turretObject.GetComponent<Rigidbody>().AddRelativeForce(tank.turretObject.transform.up * Random.Range(10, 20), ForceMode.Impulse);
                tank.turretObject.GetComponent<Rigidbody>().AddRelativeTorque(tank.turretObject.transform.up * Random.Range(-15, 15), ForceMode.Impulse);
                tank.turretObject.GetComponent<Rigidbody>().AddRelativeTorque(tank.turretObject.transform.right * Random.Range(-15, 15), ForceMode.Impulse);

                // Mounted turrets get mass 300 and every other turret type gets 250.
                if(tank.turret == GameControl.TurretParts.mounted)
                {
                    tank.turretObject.GetComponent<Rigidbody>().mass = 300;
                }
                else
                {
                    tank.turretObject.GetComponent<Rigidbody>().mass = 250;
                }
            }
        }
        else if(name == "Turret")
        {
            tank.barrelObject.AddComponent<CollisionSounds>();
            tank.barrelObject.GetComponent<CollisionSounds>().audioController = Instantiate(GameControl.gc.audioController, tank.barrelObject.transform).GetComponent<AudioController>();
            tank.barrelObject.AddComponent<Rigidbody>();
            tank.barrelObject.GetComponent<Rigidbody>().AddRelativeForce(tank.barrelObject.transform.worldToLocalMatrix.MultiplyVector(transform.forward) * Random.Range(15, 25), ForceMode.Impulse);
            tank.barrelObject.GetComponent<Rigidbody>().mass = 100;
            GameObject smoke = Instantiate(tank.smokeTrail, tank.barrelObject.transform, false);
            smoke.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Extreme kill: every non-null part in partList is reparented to this object, given collision
    /// sounds, a smoke trail, an enabled mesh collider and a rigidbody, then blown away from the
    /// hull's position.
    /// </summary>
    public void DeathExtreme()
    {
        tank.audioController.PlaySound("death_extreme", true);

        SetDeadMaterial();

        tank.shrapnel.Emit(10);

        if(name == "Tank")
        {
            foreach(GameObject part in tank.partList)
            {
                if(part != null)
                {
                    part.AddComponent<CollisionSounds>();
                    part.GetComponent<CollisionSounds>().audioController = Instantiate(GameControl.gc.audioController, part.transform).GetComponent<AudioController>();
                    part.transform.parent = transform;
                    part.tag = "Projectile";
                    GameObject smoke = Instantiate(tank.smokeTrail, part.transform, false);
                    smoke.GetComponent<ParticleSystem>().Play();
                    part.GetComponent<MeshCollider>().enabled = true;

                    if(part.GetComponent<Rigidbody>() == null)
                    {
                        part.AddComponent<Rigidbody>();
                    }
                    else
                    {
                        // Reused rigidbodies are freed from all constraints so the blast can move
                        // them.
                        part.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                    }

                    // Arguments are force, origin, radius 3 and no upward modifier. Tank parts get
                    // force 10 to 24.
                    part.GetComponent<Rigidbody>().AddExplosionForce(
                        Random.Range(10, 25),
                        tank.transform.position,
                        3.0f,
                        0.0f,
                        ForceMode.Impulse
                    );
                }
            }
        }
        else if(name == "Turret")
        {
            foreach(GameObject part in tank.partList)
            {
                if(part != null)
                {
                    part.transform.parent = transform;
                    part.tag = "Projectile";
                    GameObject smoke = Instantiate(tank.smokeTrail, part.transform, false);
                    // Smoke sits at each part's origin, but the barrel's smoke is moved 3.3 along
                    // its local z.
                    smoke.transform.localPosition = Vector3.zero;
                    smoke.GetComponent<ParticleSystem>().Play();
                    part.GetComponent<MeshCollider>().enabled = true;

                    if(part.GetComponent<Rigidbody>() == null)
                    {
                        part.AddComponent<Rigidbody>();
                    }

                    // Turret parts get fixed masses by name, and their blast force is 25 to 49.
                    if(part.name == "Turret Cap")
                    {
                        part.GetComponent<Rigidbody>().mass = 250;
                    }
                    else if(part.name == "Turret Barrel")
                    {
                        part.GetComponent<Rigidbody>().mass = 100;
                        smoke.transform.localPosition = new Vector3(0f, 0f, 3.3f);
                    }

                    part.GetComponent<Rigidbody>().AddExplosionForce(
                        Random.Range(25, 50),
                        tank.transform.position,
                        3.0f,
                        0.0f,
                        ForceMode.Impulse
                    );
                }
            }
        }
    }

    public void SetDeadMaterial()
    {
        // All three color slots get the same dead color.
        GetComponent<TankColorSwap>().ColorSwap(GameControl.gc.dead, GameControl.gc.dead, GameControl.gc.dead);
    }

    /// <summary>
    /// Each positive hit takes a number from recentHits and waits delay seconds; only the coroutine
    /// whose number is still current starts the slide. Example: hits at 0 s and 0.5 s with delay 1
    /// mean the first wakes at 1.0 s, sees a newer hit and stops; the second starts the slide at
    /// 1.5 s.
    /// </summary>
    public IEnumerator SlidingBarLoss(float dmg)
    {
        if(dmg > 0f)
        {
            recentHits++;
            int hits = recentHits;
            // Freezes any slide in progress so the loss bar holds still while hits keep coming.
            lossMoving = false;
            yield return new WaitForSeconds(delay);

            if (hits == recentHits)
            {
                lossMoving = true;
                if(bar != null && lossBar != null)
                {
                    barDistance = Vector3.Distance(lossBar.transform.localPosition, bar.transform.localPosition);
                }
            }
        }
        else
        {
            // For heals or zero damage, the loss bar jumps to the health bar without a slide.
            lossBar.transform.localPosition = bar.transform.localPosition;
        }
    }
}

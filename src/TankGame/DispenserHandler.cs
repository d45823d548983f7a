/*
 * Runs a healing turret that, each frame, picks a damaged unit on its own side that it can see
 * from GameControl.gc's tank, turret and dispenser lists. It turns toward that unit and, while its
 * pool holds at least 1, sprays particles and starts a one-second HealCooldown coroutine. That
 * coroutine heals by passing negative damage to the target's Deaths.DamageTank. The pool drains by
 * each heal and refills over refillTime seconds whenever the dispenser is not dispensing. Health
 * thresholds drive smoke, fire and sounds, and at zero health it marks itself dead and recolors.
 * Start scales health and dispense rate once, so difficultyModifier must be set before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DispenserHandler : MonoBehaviour
{
    /// <summary>
    /// Chooses blue or red materials, whether the range circle shows, and which side's units are
    /// healed; a friendly dispenser is also the only kind that targets the player.
    /// </summary>
    public bool isFriendly = true;
    public int healthCurrent = 50;
    public int healthMax = 50;
    public float rangeLimit = 10f;

    /// <summary>
    /// Reserve spent by each heal and refilled at maxHealthPool / refillTime per second while not
    /// dispensing; with 500 and 600 that is about 0.83 per second, roughly ten minutes from empty
    /// to full.
    /// </summary>
    public float healthPool = 500;
    public float maxHealthPool = 500;
    public float refillTime = 600f;
    /// <summary>
    /// Fraction of the target's healthMax given per heal, before the caps in HealCooldown; 0.2 on a
    /// 100-max tank gives 20.
    /// </summary>
    public float dispenseRate = 0.2f;

    /// <summary>
    /// Multiplies healthMax, healthCurrent and dispenseRate once in Start; the health results are
    /// truncated to int.
    /// </summary>
    public float difficultyModifier = 1f;

    /// <summary>
    /// Set true when a target is in range, aimed within 5 degrees and the pool has at least 1. It
    /// is cleared only when that same check finds the pool below 1, and while it is true the pool
    /// does not refill.
    /// </summary>
    public bool dispensing;

    /// <summary>
    /// Allows only one HealCooldown at a time: it is cleared when one starts and set again at the
    /// end of its wait.
    /// </summary>
    bool canHeal = true;

    /// <summary>
    /// Setting this true makes the next Update reapply the team colors once and clear the flag.
    /// </summary>
    public bool swapColor;

    [Header("Objects")]
    public GameObject healthLiquid;
    /// <summary>
    /// Helper object pointed at the target with LookAt; its rotation is the goal the body turns
    /// toward, and its yaw is compared with the body's yaw to decide whether the dispenser is
    /// aimed.
    /// </summary>
    public GameObject targetRotatation;

    [Header("3D UI")]
    public GameObject displayParent;
    public GameObject healthDisplayBorder;
    public GameObject healthDisplayBackground;
    public GameObject healthDisplayBar;
    public GameObject healthDisplayBarLoss;
    public GameObject healthDisplayText;
    public GameObject liquidDisplayBorder;
    public GameObject liquidDisplayBackground;
    public GameObject liquidDisplayBar;
    public GameObject liquidDisplayText;

    [Header("Particle Effects")]
    public ParticleSystem healSpray;
    public ParticleSystem smokeEngine;
    public ParticleSystem fireEngine;
    public ParticleSystem fireball;
    public ParticleSystem explosionShrapnel;
    public GameObject smokeTrail;
    public ParticleSystem shrapnel;

    [Header("Read Only")]
    public GameObject targetTank;
    [Tooltip("3 = Player\n2 = Tank\n1 = Turret\n0 = Health Dispenser\n-1 = No target")]
    public int targetType;
    public AudioController audioController;
    public bool isDead;
    /// <summary>
    /// These flags record whether smoke and fire are playing, so Play and Stop fire once per
    /// threshold crossing instead of every frame.
    /// </summary>
    bool smokeEngineB;
    bool fireEngineB;
    Vector3 lastRot;
    /// <summary>
    /// False means the start clip plays next; true means it has played and the loop clip follows
    /// once neither clip is playing.
    /// </summary>
    bool soundLock;

    // Start is called before the first frame update
    void Start()
    {        
        // Swap colors
        ColorSwap();

        // Health Modifier
        healthMax = (int)(healthMax * difficultyModifier);
        healthCurrent = (int)(healthCurrent * difficultyModifier);
        dispenseRate *= difficultyModifier;
    }

    // Update is called once per frame
    void Update()
    {
        // Swap Colors
        if(swapColor)
        {
            swapColor = false;

            ColorSwap();
        }

        // Lock particle effects to 0|0|0 
        smokeEngine.transform.rotation = Quaternion.Euler(0, 0, 0);
        fireEngine.transform.rotation = Quaternion.Euler(0, 0, 0);

        // Particle Effects
        if(healthCurrent <= healthMax * 0.25f && smokeEngineB == false)
        {
            smokeEngine.Play();

            smokeEngineB = true;
        }
        else if(smokeEngineB && healthCurrent > healthMax * 0.25f)
        {
            smokeEngine.Stop();

            smokeEngineB = false;
        }

        if (healthCurrent <= healthMax * 0.1f && fireEngineB == false)
        {
            fireEngine.Play();

            fireEngineB = true;

            // Audio
            audioController.PlaySound("fire_burn");
            audioController.PlaySound("explode_fireball");
        }
        else if (fireEngineB && healthCurrent > healthMax * 0.1f)
        {
            fireEngine.Stop();

            fireEngineB = false;

            // Audio
            audioController.StopSound("fire_burn");
        }

        // Find nearest unit to heal
        foreach (Initialization script in GameControl.gc.tankList)
        {
            // This first pass looks only for the player. Each qualifying entry overwrites
            // targetTank, so the last one in list order wins rather than the closest.
            if(script != null)
            {
                // Dead units and units at full health are skipped, and the current target is
                // dropped if it is one of them, so healing stops once the target is topped off.
                if(!script.isDead && script.healthCurrent < script.healthMax)
                {
                    RaycastHit hit;

                    // The ray is limited to rangeLimit. A unit counts as visible only if the first
                    // hit's transform is that unit's own transform, so an obstacle in between or
                    // too great a distance drops it if it is the current target.
                    if (Physics.Raycast(transform.position, (script.transform.position - transform.position).normalized, out hit, rangeLimit))
                    {
                        if(hit.transform == script.transform)
                        {
                            // Player found
                            if (script.isPlayer)
                            {
                                // isPlayer is already true here, so this test passes only for a
                                // friendly dispenser.
                                if (isFriendly == script.isPlayer)
                                {
                                    if (!script.isDead)
                                    {
                                        targetTank = script.gameObject;

                                        targetType = 3;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Tank no longer in Line of Sight; remove from target list
                            if(targetTank == script.gameObject)
                            {
                                targetTank = null;
                                targetType = -1;
                            }
                        }
                    }
                    else
                    {
                        // Tank no longer in Line of Sight; remove from target list
                        if (targetTank == script.gameObject)
                        {
                            targetTank = null;
                            targetType = -1;
                        }
                    }
                }
                else
                {
                    // Tank destroyed; remove from target list
                    if (targetTank == script.gameObject)
                    {
                        targetTank = null;
                        targetType = -1;
                    }
                }
            }
        }

        // Runs only when the player is not held. Tanks match by comparing their isFriendly with
        // this dispenser's, and each match takes priority 2.
        if(targetType < 3)
        {
            // Find nearest unit to heal
            foreach (Initialization script in GameControl.gc.tankList)
            {
                if (script != null)
                {
                    if (!script.isDead && script.healthCurrent < script.healthMax)
                    {
                        RaycastHit hit;

                        if (Physics.Raycast(transform.position, (script.transform.position - transform.position).normalized, out hit, rangeLimit))
                        {
                            if (hit.transform == script.transform)
                            {
                                if (script.isFriendly == isFriendly)
                                {
                                    if (!script.isDead)
                                    {
                                        targetTank = script.gameObject;

                                        targetType = 2;
                                    }
                                    else
                                    {
                                        if (targetTank == script.gameObject)
                                        {
                                            targetTank = null;
                                            targetType = -1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Tank no longer in Line of Sight; remove from target list
                                if (targetTank == script.gameObject)
                                {
                                    targetTank = null;
                                    targetType = -1;
                                }
                            }
                        }
                        else
                        {
                            // Tank no longer in Line of Sight; remove from target list
                            if (targetTank == script.gameObject)
                            {
                                targetTank = null;
                                targetType = -1;
                            }
                        }
                    }
                    else
                    {
                        // Tank destroyed; remove from target list
                        if (targetTank == script.gameObject)
                        {
                            targetTank = null;
                            targetType = -1;
                        }
                    }
                }
            }
        }

        // Turrets from turretList are considered only while no player or tank is held.
        if(targetType < 2)
        {
            foreach (Initialization script in GameControl.gc.turretList)
            {
                if (script != null)
                {
                    if (!script.isDead && script.healthCurrent < script.healthMax)
                    {
                        RaycastHit hit;

                        if (Physics.Raycast(transform.position, (script.transform.position - transform.position).normalized, out hit, rangeLimit))
                        {
                            if (hit.transform == script.transform)
                            {
                                if (script.isFriendly == isFriendly)
                                {
                                    if (!script.isDead)
                                    {
                                        targetTank = script.gameObject;

                                        targetType = 1;
                                    }
                                    else
                                    {
                                        if (targetTank == script.gameObject)
                                        {
                                            targetTank = null;
                                            targetType = -1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Tank no longer in Line of Sight; remove from target list
                                if (targetTank == script.gameObject)
                                {
                                    targetTank = null;
                                    targetType = -1;
                                }
                            }
                        }
                        else
                        {
                            // Tank no longer in Line of Sight; remove from target list
                            if (targetTank == script.gameObject)
                            {
                                targetTank = null;
                                targetType = -1;
                            }
                        }
                    }
                    else
                    {
                        // Tank destroyed; remove from target list
                        if (targetTank == script.gameObject)
                        {
                            targetTank = null;
                            targetType = -1;
                        }
                    }
                }
            }
        }

        // Other dispensers are considered last, excluding this one. Because 0 is below 1, a held
        // dispenser target can be replaced by a later qualifying dispenser in the list.
        if (targetType < 1)
        {
            foreach (DispenserHandler script in GameControl.gc.healthDispenserList)
            {
                if (script != null && script != this)
                {
                    if (!script.isDead && script.healthCurrent < script.healthMax)
                    {
                        RaycastHit hit;

                        if (Physics.Raycast(transform.position, (script.transform.position - transform.position).normalized, out hit, rangeLimit))
                        {
                            if (hit.transform == script.transform)
                            {
                                if (script.isFriendly == isFriendly)
                                {
                                    if (!script.isDead)
                                    {
                                        targetTank = script.gameObject;

                                        targetType = 0;
                                    }
                                    else
                                    {
                                        if (targetTank == script.gameObject)
                                        {
                                            targetTank = null;
                                            targetType = -1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Tank no longer in Line of Sight; remove from target list
                                if (targetTank == script.gameObject)
                                {
                                    targetTank = null;
                                    targetType = -1;
                                }
                            }
                        }
                        else
                        {
                            // Tank no longer in Line of Sight; remove from target list
                            if (targetTank == script.gameObject)
                            {
                                targetTank = null;
                                targetType = -1;
                            }
                        }
                    }
                    else
                    {
                        // Tank destroyed; remove from target list
                        if (targetTank == script.gameObject)
                        {
                            targetTank = null;
                            targetType = -1;
                        }
                    }
                }
            }
        }

        // Aim at the tank, but only on the Y axis
        if(targetTank != null && isDead == false)
        {
            // The body turns from its current rotation toward the look rotation by at most 180
            // degrees per second. Only the yaw goes to the body, while the pitch tilts healSpray
            // about its local x axis.
            targetRotatation.transform.LookAt(targetTank.transform);

            Quaternion targetRotatationReal = Quaternion.RotateTowards(transform.rotation, targetRotatation.transform.rotation, 180f * Time.deltaTime);

            transform.rotation = Quaternion.Euler(0, targetRotatationReal.eulerAngles.y, 0);

            healSpray.transform.localRotation = Quaternion.Euler(targetRotatationReal.eulerAngles.x, 0, 0);
        }

        // Is this health dispenser alive?
        if (healthCurrent > 0)
        {
            // Move Health Liquid in Coolant Tank
            healthLiquid.transform.localPosition = new Vector3(0, -0.852f + (0.875f * (healthPool / maxHealthPool)), 0);

            // Make sure target is alive and is in range
            if(targetTank != null && Vector3.Distance(targetTank.transform.position, transform.position) <= rangeLimit && Mathf.Abs(Mathf.DeltaAngle(targetRotatation.transform.eulerAngles.y, transform.eulerAngles.y)) <= 5)
            {
                if(healthPool >= 1)
                {
                    dispensing = true;

                    // Audio
                    if(audioController.IsPlaying("healthDispenser_start") == false && audioController.IsPlaying("healthDispenser_loop") == false && soundLock == false)
                    {
                        audioController.PlaySound("healthDispenser_start");

                        soundLock = true;
                    }
                    else if(audioController.IsPlaying("healthDispenser_start") == false && audioController.IsPlaying("healthDispenser_loop") == false && soundLock == true)
                    {
                        audioController.PlaySound("healthDispenser_loop");

                        soundLock = false;
                    }
                }
                else
                {
                    // With less than 1 in the pool, spraying stops and the stop clip replaces
                    // whichever dispensing clip is playing.
                    dispensing = false;

                    // Audio
                    if(audioController.IsPlaying("healthDispenser_loop") || audioController.IsPlaying("healthDispenser_start"))
                    {
                        audioController.StopSound("healthDispenser_loop");

                        audioController.PlaySound("healthDispenser_stop");

                        soundLock = false;
                    }
                }
            }

            if (dispensing == true && targetTank != null)
            {
                if (healthPool >= 1)
                {
                    // One spray particle per frame is purely visual, since the actual healing
                    // happens in HealCooldown.
                    healSpray.Emit(1);
                }
                else
                {
                    // Audio
                    if (audioController.IsPlaying("healthDispenser_loop") || audioController.IsPlaying("healthDispenser_start"))
                    {
                        audioController.StopSound("healthDispenser_loop");

                        audioController.PlaySound("healthDispenser_stop");

                        soundLock = false;
                    }
                }

                // Heal target
                if (targetTank != null && canHeal == true)
                {
                    // Clearing canHeal before starting the coroutine keeps later frames from
                    // stacking extra heals during the one-second wait.
                    canHeal = false;

                    StartCoroutine(HealCooldown());
                }
            }
            else
            {
                // Refill coolant reserve
                if(refillTime > 0)
                {
                    if(healthPool < maxHealthPool)
                    {
                        healthPool += (maxHealthPool / refillTime) * Time.deltaTime;
                    }
                    else
                    {
                        healthPool = maxHealthPool;
                    }

                    // Audio
                    if (audioController.IsPlaying("healthDispenser_loop") || audioController.IsPlaying("healthDispenser_start"))
                    {
                        audioController.StopSound("healthDispenser_loop");

                        audioController.PlaySound("healthDispenser_stop");

                        soundLock = false;
                    }
                }
            }

            // Update Health text
            displayParent.transform.rotation = Quaternion.Euler(0, 0, 0);

            displayParent.transform.LookAt(Camera.main.transform);

            healthDisplayText.GetComponent<TMPro.TextMeshPro>().text = healthCurrent + "/" + healthMax;

            // The bar slides by 5 - 5 * fraction, clamped to 0..5, so full health sits at 0; for
            // example 25/50 shifts it 2.5 units.
            healthDisplayBar.transform.localPosition = new Vector3(5 - Mathf.Clamp(5 * ((float)healthCurrent / healthMax), 0, 5), 0, 0);


            // The pool is shown truncated to int, while the max is printed as the float field.
            liquidDisplayText.GetComponent<TMPro.TextMeshPro>().text = (int)healthPool + "/" + maxHealthPool;

            liquidDisplayBar.transform.localPosition = new Vector3(5 - Mathf.Clamp(5 * (healthPool / maxHealthPool), 0, 5), 0, 0);
        }
        else
        {
            // Kill
            isDead = true;

            // Color tank dead
            SetColorDead();

            // Audio
            if(audioController.IsPlaying("healthDispenser_loop") || audioController.IsPlaying("healthDispenser_start"))
            {
                audioController.StopSound("healthDispenser_loop");

                audioController.PlaySound("healthDispenser_stop");

                soundLock = false;
            }
        }

        lastRot = transform.eulerAngles;
    }

    /// <summary>
    /// Waits one second and then heals whatever targetTank holds at that moment, which may differ
    /// from the target when the coroutine started. The amount is healthMax * dispenseRate,
    /// truncated, then capped by the missing health and by the pool. Example: healthMax 100, rate
    /// 0.2, health 90 and pool 500 give 20, capped to 10, which leaves 490 in the pool. The canHeal
    /// flag is restored at the end whatever happened.
    /// </summary>
    IEnumerator HealCooldown()
    {
        yield return new WaitForSeconds(1);

        // Safety check
        if (targetTank != null)
        {
            // Units carrying Initialization use the first branch and dispensers the second. Both
            // need a Deaths component on the target, because the heal is sent as negative damage.
            if (targetTank.GetComponent<Initialization>() != null)
            {
                Initialization targetTankF = targetTank.GetComponent<Initialization>();

                // Drain coolant reserves
                int healAmount = (int)(targetTankF.healthMax * dispenseRate);

                // Greater than ammount to full health?
                if (healAmount >= targetTankF.healthMax - targetTankF.healthCurrent)
                {
                    healAmount = targetTankF.healthMax - targetTankF.healthCurrent;
                }

                // Greater than coolant reserves?
                if (healAmount >= healthPool)
                {
                    // A fractional pool is truncated here, so a pool of 7.6 caps the heal at 7.
                    healAmount = (int)healthPool;
                }

                if (targetTankF.healthCurrent < targetTankF.healthMax && healthPool > 0)
                {
                    targetTank.GetComponent<Deaths>().DamageTank(-healAmount, true, true);

                    healthPool -= healAmount;
                }
                else
                {
                    // When no heal is applied, a pool that has gone negative is clamped back to
                    // zero.
                    if(healthPool < 0)
                    {
                        healthPool = 0;
                    }
                }
            }
            else if(targetTank.GetComponent<DispenserHandler>() != null)
            {
                DispenserHandler targetTankF = targetTank.GetComponent<DispenserHandler>();

                // Drain coolant reserves
                int healAmount = (int)(targetTankF.healthMax * dispenseRate);

                // Greater than ammount to full health?
                if (healAmount >= targetTankF.healthMax - targetTankF.healthCurrent)
                {
                    healAmount = targetTankF.healthMax - targetTankF.healthCurrent;
                }

                // Greater than coolant reserves?
                if (healAmount >= healthPool)
                {
                    healAmount = (int)healthPool;
                }

                if (targetTankF.healthCurrent < targetTankF.healthMax && healthPool > 0)
                {
                    targetTank.GetComponent<Deaths>().DamageTank(-healAmount, true, true);

                    healthPool -= healAmount;
                }
                else
                {
                    if (healthPool < 0)
                    {
                        healthPool = 0;
                    }
                }
            }
        }

        canHeal = true;
    }

    /// <summary>
    /// Renderer.materials returns a copy of the array, so the edited array is assigned back. The
    /// renderer needs at least two material slots and a child named Range Circle, which is shown
    /// only for a friendly dispenser.
    /// </summary>
    void ColorSwap()
    {
        // Swap colors
        Material[] mats;

        if (isFriendly)
        {
            mats = GetComponent<Renderer>().materials;

            mats[0] = GameControl.gc.blueDark;

            mats[1] = GameControl.gc.blueLight;

            GetComponent<Renderer>().materials = mats;

            // Enable Range circle
            transform.Find("Range Circle").gameObject.SetActive(true);
        }
        else
        {
            mats = GetComponent<Renderer>().materials;

            mats[0] = GameControl.gc.redDark;

            mats[1] = GameControl.gc.redLight;

            GetComponent<Renderer>().materials = mats;

            // Disable Range circle
            transform.Find("Range Circle").gameObject.SetActive(false);
        }
    }  

    /// <summary>
    /// Expects at least six material slots on the renderer and turns them all, plus the liquid, to
    /// the shared dead material.
    /// </summary>
    public void SetColorDead()
    {
        Material[] mats;
        mats = GetComponent<Renderer>().materials;

        mats[0] = GameControl.gc.dead;

        mats[1] = GameControl.gc.dead;

        mats[2] = GameControl.gc.dead;

        mats[3] = GameControl.gc.dead;

        mats[4] = GameControl.gc.dead;

        mats[5] = GameControl.gc.dead;

        GetComponent<Renderer>().materials = mats;

        healthLiquid.GetComponent<Renderer>().material = GameControl.gc.dead;
    }
}

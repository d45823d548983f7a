/*
 * Drives a computer-controlled turret. Start picks stats from turretType, writes them into the
 * sibling Initialization component and scales them by difficultyModifier. Update then picks a
 * target, leads it and fires. Target choice runs each frame over GameControl's shared tank, turret
 * and health-dispenser lists in falling priority, and targetType from earlier frames decides which
 * passes still run. Firing goes through the sibling Shooting component: this script sets its power
 * and raises its fireNow flag, while the Reloading coroutine and the canShoot and reloading flags
 * space shots reloadSpeed seconds apart.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AIHandler : MonoBehaviour
{

    [Header("AI")]
    public bool isAI;
    /// <summary>
    /// Set to Attacking when a target is taken and to Idle when it is dropped; no other state is
    /// assigned in this class.
    /// </summary>
    public AIState currentState;
    /// <summary>
    /// Holds whatever is being aimed at, which may be a tank, turret or health dispenser despite
    /// the name; while it is null, Update skips aiming and firing.
    /// </summary>
    public GameObject targetTank;

    [Tooltip("3 = Player\n" +
        "2 = Tank\n" +
        "1 = Turret\n" +
        "0 = Health Dispenser\n" +
        "-1 = No target")]
    public int targetType; //3 = Player; 2 = Tank; 1 = Turret; 0 = Health Dispenser; -1 = None
    public TurretType turretType; //0 = Basic; 1 = Sniper; 2 = Heavy; 3 = Close; 4 = Support; 5 = Spotter
    /// <summary>
    /// Helper object pointed at the predicted target position each frame; its pitch and yaw are the
    /// goal the barrel turns toward, and its yaw is what the fire check compares against.
    /// </summary>
    public GameObject targetRotation;
    /// <summary>
    /// Object with a TextMeshPro label that Start fills with the turret type's name and then hands
    /// to Initialization as its username display.
    /// </summary>
    public GameObject username;

    /// <summary>
    /// Sibling component holding health, armor, damage modifier, side flags and the barrel object;
    /// this script writes stats into it and turns its barrel.
    /// </summary>
    private Initialization tank;
    /// <summary>
    /// Starts false, so the first shot comes only after one reload period; Reloading sets it true
    /// and Update clears it right after each shot.
    /// </summary>
    private bool canShoot;
    /// <summary>
    /// Guards against starting a second Reloading coroutine while one is still waiting.
    /// </summary>
    private bool reloading;

    //Special Values
    public float range = 50f;
    /// <summary>
    /// Seconds between shots, used as the wait in Reloading. Start overwrites range, reloadSpeed,
    /// power and barrelRotation for each enum value of turretType, so these initial values only
    /// last if turretType holds a value outside the enum.
    /// </summary>
    public float reloadSpeed = 5f;
    public float power = 1f;
    /// <summary>
    /// Degrees per second the barrel may turn toward its aim.
    /// </summary>
    public float barrelRotation = 15f;
    /// <summary>
    /// Distance from this object's position, toward each candidate, at which line-of-sight rays
    /// start.
    /// </summary>
    public float barrelOffset = 3.5f;
    /// <summary>
    /// Multiplier applied once to all stats at the end of Start; see DifficultyModifier.
    /// </summary>
    public float difficultyModifier = 1f;

    public enum AIState
    {
        Idle,
        Wandering,
        Attacking,
        Retreating,
        Dead
    }

    public enum TurretType
    {
        Basic,
        Sniper,
        Heavy,
        Close,
        Support,
        Spotter
    }

    private void Awake()
    {
        // Fetched in Awake because Start writes into it right away, and Awake runs before Start.
        tank = GetComponent<Initialization>();
    }

    /// <summary>
    /// Each branch resets healthCurrent to the new healthMax, so the turret starts at full health.
    /// DifficultyModifier runs last so it scales the chosen values rather than the field defaults.
    /// </summary>
    private void Start()
    {
        if (turretType == TurretType.Basic)
        {
            username.GetComponent<TextMeshPro>().text = "Basic";
            range = 100f;
            reloadSpeed = 5f;
            power = 0.8f;
            tank.damageMod = 0.9f;
            tank.healthMax = 100;
            tank.healthCurrent = tank.healthMax;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 15f;
        }
        else if (turretType == TurretType.Sniper)
        {
            username.GetComponent<TextMeshPro>().text = "Sniper";
            range = 200f;
            reloadSpeed = 8f;
            power = 1.5f;
            tank.damageMod = 2f;
            tank.healthMax = 25;
            tank.healthCurrent = tank.healthMax;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 10f;
        }
        else if (turretType == TurretType.Heavy)
        {
            username.GetComponent<TextMeshPro>().text = "Heavy";
            range = 75f;
            reloadSpeed = 6f;
            power = 0.5f;
            tank.damageMod = 0.8f;
            tank.healthMax = 100;
            tank.healthCurrent = tank.healthMax;
            // Heavy is the only type given armor and armorBlock values above zero.
            tank.armor = 100;
            tank.armorBlock = 0.25f;
            barrelRotation = 17.5f;
        }
        else if (turretType == TurretType.Close)
        {
            username.GetComponent<TextMeshPro>().text = "Close";
            range = 50f;
            // Close fires every 0.25 s, far faster than any other type, but with a damage modifier
            // of only 0.2.
            reloadSpeed = 0.25f;
            power = 0.8f;
            tank.damageMod = 0.2f;
            tank.healthMax = 75;
            tank.healthCurrent = tank.healthMax;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 20f;
        }
        else if (turretType == TurretType.Support)
        {
            username.GetComponent<TextMeshPro>().text = "Support";
            range = 125f;
            reloadSpeed = 4f;
            power = 1f;
            tank.damageMod = 0.45f;
            tank.healthMax = 125;
            tank.healthCurrent = tank.healthMax;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 17.5f;
        }
        else if (turretType == TurretType.Spotter)
        {
            username.GetComponent<TextMeshPro>().text = "Spotter";
            range = 150f;
            reloadSpeed = 5f;
            power = 0.7f;
            tank.damageMod = 0.6f;
            tank.healthMax = 50;
            tank.healthCurrent = tank.healthMax;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 25f;
        }

        // Handed over after the label text is set.
        tank.usernameDisplay = username;
        DifficultyModifier(difficultyModifier);
    }

    /// <summary>
    /// Scales every stat by percentModifier, but divides reloadSpeed, so a higher modifier also
    /// fires faster; integer stats are truncated. Example, 1.5 on a Basic turret: range 150, reload
    /// 5 / 1.5 ≈ 3.33 s, power 1.2, damageMod 1.35, healthMax 150. The scaling compounds, so each
    /// further call multiplies the already scaled values again.
    /// </summary>
    public void DifficultyModifier(float percentModifier)
    {
        range *= percentModifier;
        reloadSpeed /= percentModifier;
        power *= percentModifier;
        tank.damageMod *= percentModifier;
        tank.healthMax = (int)(tank.healthMax * percentModifier);
        // healthCurrent is scaled on its own, so a turret below full health keeps about the same
        // fraction after truncation.
        tank.healthCurrent = (int)(tank.healthCurrent * percentModifier);
        tank.armor = (int)(tank.armor * percentModifier);
        tank.armorBlock = tank.armorBlock * percentModifier;
        barrelRotation *= percentModifier;
    }

    private void Update()
    {
        // The whole targeting and firing routine is skipped for the player's object.
        if (tank.isPlayer == false)
        {
            // Pushed to Shooting every frame so its shots use this turret's scaled power.
            GetComponent<Shooting>().power = power;
            // First pass: the player outranks every other target (type 3). A target counts as
            // visible only if a ray toward it, starting barrelOffset ahead and limited to range,
            // hits its own transform first.
            foreach (Initialization t in GameControl.gc.tankList)
            {
                if (t != null)
                {
                    if (t.isDead == false)
                    {
                        RaycastHit rcHit;
                        if (Physics.Raycast(transform.position + (t.transform.position - transform.position).normalized * barrelOffset, (t.transform.position - transform.position).normalized, out rcHit, range) && rcHit.transform == t.transform)
                        {
                            // Because t.isPlayer is true here, only a turret whose isFriendly is
                            // false takes the player.
                            if (t.isPlayer == true && tank.isFriendly != t.isPlayer && t.isDead == false)
                            {
                                targetTank = t.gameObject;
                                currentState = AIState.Attacking;
                                targetType = 3;
                            }
                        }
                        else if (targetTank == t.gameObject)
                        {
                            // Dropping a target that is out of sight or range sets targetType to
                            // -1, so the lower passes can pick a new target in this same frame.
                            targetTank = null;
                            currentState = AIState.Idle;
                            targetType = -1;
                        }
                    }
                    else if (targetTank == t.gameObject)
                    {
                        targetTank = null;
                        currentState = AIState.Idle;
                        targetType = -1;
                    }
                }
            }

            // Lower passes run only while no better target is held. targetType carries over
            // between frames: a turret target (1) still lets the tank pass switch to an enemy
            // tank, but a tank target (2) blocks the turret and dispenser passes. Within a pass, a
            // later visible match in the list overwrites an earlier one.
            if (targetType < 3)
            {
                foreach (Initialization t in GameControl.gc.tankList)
                {
                    if (t != null)
                    {
                        if (t.isDead == false)
                        {
                            RaycastHit rcHit;
                            if (Physics.Raycast(transform.position + (t.transform.position - transform.position).normalized * barrelOffset, (t.transform.position - transform.position).normalized, out rcHit, range) && rcHit.transform == t.transform)
                            {
                                // Any visible tank on the other side, the player included, is
                                // taken as type 2.
                                if (t.isFriendly != tank.isFriendly)
                                {
                                    if (t.isDead == false)
                                    {

                                        targetTank = t.gameObject;
                                        currentState = AIState.Attacking;
                                        targetType = 2;
                                    }
                                    else if (targetTank == t.gameObject)
                                    {
                                        targetTank = null;
                                        currentState = AIState.Idle;
                                        targetType = -1;
                                    }
                                }
                            }
                            else if (targetTank == t.gameObject)
                            {
                                targetTank = null;
                                currentState = AIState.Idle;
                                targetType = -1;
                            }
                        }
                        else if (targetTank == t.gameObject)
                        {
                            targetTank = null;
                            currentState = AIState.Idle;
                            targetType = -1;
                        }
                    }
                }
            }

            if (targetType < 2)
            {
                // Same visibility and side test, run over the turret list, giving type 1.
                foreach (Initialization t in GameControl.gc.turretList)
                {
                    if (t != null)
                    {
                        if (t.isDead == false)
                        {
                            RaycastHit rcHit;
                            if (Physics.Raycast(transform.position + (t.transform.position - transform.position).normalized * barrelOffset, (t.transform.position - transform.position).normalized, out rcHit, range) && rcHit.transform == t.transform)
                            {
                                if (t.isFriendly != tank.isFriendly)
                                {
                                    if (t.isDead == false)
                                    {
                                        targetTank = t.gameObject;
                                        currentState = AIState.Attacking;
                                        targetType = 1;
                                    }
                                    else if (targetTank == t.gameObject)
                                    {
                                        targetTank = null;
                                        currentState = AIState.Idle;
                                        targetType = -1;
                                    }
                                }
                            }
                            else if (targetTank == t.gameObject)
                            {
                                targetTank = null;
                                currentState = AIState.Idle;
                                targetType = -1;
                            }
                        }
                        else if (targetTank == t.gameObject)
                        {
                            targetTank = null;
                            currentState = AIState.Idle;
                            targetType = -1;
                        }
                    }
                }
            }

            if (targetType < 1)
            {
                // Health dispensers rank lowest (type 0) and come from a separate list of
                // DispenserHandler.
                foreach (DispenserHandler d in GameControl.gc.healthDispenserList)
                {
                    if (d != null)
                    {
                        if (d.isDead == false)
                        {
                            RaycastHit rcHit;
                            if (Physics.Raycast(transform.position + (d.transform.position - transform.position).normalized * barrelOffset, (d.transform.position - transform.position).normalized, out rcHit, range) && rcHit.transform == d.transform)
                            {
                                if (d.isFriendly != tank.isFriendly)
                                {
                                    if (d.isDead == false)
                                    {
                                        targetTank = d.gameObject;
                                        currentState = AIState.Attacking;
                                        targetType = 0;
                                    }
                                    else if (targetTank == d.gameObject)
                                    {
                                        targetTank = null;
                                        currentState = AIState.Idle;
                                        targetType = -1;
                                    }
                                }
                            }
                            else if (targetTank == d.gameObject)
                            {
                                targetTank = null;
                                currentState = AIState.Idle;
                                targetType = -1;
                            }
                        }
                        else if (targetTank == d.gameObject)
                        {
                            targetTank = null;
                            currentState = AIState.Idle;
                            targetType = -1;
                        }
                    }
                }
            }

            if (targetTank != null)
            {
                // Despite the name, this is flight time: distance divided by shell speed. Example:
                // a target 100 units away, with power 0.8 and weapon speed 50, gives 100 / 40 =
                // 2.5 s.
                float travelDistance = Vector3.Distance(transform.position, targetTank.transform.position) / (power * GameControl.gc.AIWeaponList[GetComponent<Shooting>().weapon].GetComponent<WeaponBasic>().speed);
                Vector3 predictedPosition = targetTank.transform.position;
                if (targetTank.GetComponent<Rigidbody>() != null)
                {
                    // Leads the target to where it will be after that flight time at its current
                    // velocity; a target without a Rigidbody is aimed at directly.
                    predictedPosition = targetTank.transform.position + targetTank.GetComponent<Rigidbody>().velocity * travelDistance;
                }
                targetRotation.transform.LookAt(predictedPosition);

                // Turns the barrel toward the helper's pitch and yaw with zero roll, at most
                // barrelRotation degrees per second.
                tank.barrelObject.transform.rotation = Quaternion.RotateTowards(tank.barrelObject.transform.rotation, Quaternion.Euler(targetRotation.transform.eulerAngles.x, targetRotation.transform.eulerAngles.y, 0f), barrelRotation * Time.deltaTime);
                // Fires only when loaded and when the barrel's yaw is within 1 degree of the aim;
                // pitch is not checked. DeltaAngle handles wrap-around, so 359 and 1 degrees count
                // as 2 apart.
                if (canShoot == true && Mathf.Abs(Mathf.DeltaAngle(tank.barrelObject.transform.eulerAngles.y, targetRotation.transform.eulerAngles.y)) <= 1f)
                {
                    // Shooting is only flagged here; clearing canShoot makes the block below start
                    // a reload.
                    GetComponent<Shooting>().fireNow = true;
                    canShoot = false;
                }
            }

            // Starts one reload per shot; reloading is set in the same frame, so later frames do
            // not stack coroutines. This also runs with no target, so the turret reloads while
            // idle.
            if (canShoot == false && reloading == false)
            {
                StartCoroutine(Reloading());
                reloading = true;
            }
        }
    }

    /// <summary>
    /// Waits reloadSpeed seconds, then allows the next shot and lets Update start the next reload
    /// after that shot.
    /// </summary>
    IEnumerator Reloading()
    {
        yield return new WaitForSeconds(reloadSpeed);
        canShoot = true;
        reloading = false;
    }
}

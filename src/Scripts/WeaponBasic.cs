/*
 * Drives a single fired projectile from spawn to removal: Start randomises its damage and
 * explosion size, shrinks it and arms timers, FixedUpdate applies per-step flight behaviour
 * (scale-in, gravity change, steering, apex and proximity triggers), and the collision callbacks
 * decide when it bounces, sticks or explodes. Explode builds a visual sphere, light and sound,
 * then applies damage through ExplosionDamage to each eligible object in range. ExplosionDelay and
 * QueueDestroy then handle follow-up splits, remaining bounces and final removal. Split spawns
 * child projectiles carrying this same component and copies the owner onto them. State such as
 * bounceNumber, hitList, safetyFuseReady, canExplode and exploded is shared across these methods,
 * and parentTank and parentInit must be assigned before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Settings are read per projectile instance; children spawned by Split use their own prefab
/// settings, and only the owner, damage scaling and launch power are copied onto them from this
/// one.
/// </summary>
public class WeaponBasic : MonoBehaviour
{
    /// <summary>
    /// Any projectile whose world y drops below this value is queued for removal on the next
    /// physics step.
    /// </summary>
    public int cleanupHeight = -100;
    public bool obtainable = true;
    public int levelRequired;
    public int xpRequired;
    public int sinesRequired;
    public string description;
    [Header("General")]
    public Sprite image;
    public string weaponName;
    /// <summary>
    /// Launch velocity for a split child is its speed times the power it is given, so with the
    /// default 100 and a power of 0.1 a child leaves at 10 units per second.
    /// </summary>
    public float speed = 100f;
    public int damage;
    public float explosionPower = 2f;
    public bool isChild;
    /// <summary>
    /// Lower bound on the power handed to this projectile when it is spawned by Split; the parent's
    /// power is raised to this value when smaller.
    /// </summary>
    public float speedMin;
    public Material explosionColor;
    public float explosionSize;
    public float explosionSizeVariance;
    /// <summary>
    /// Seconds after spawn before the projectile can explode on contact, collide with its owner,
    /// steer, or trigger apex, proximity and vertical-strike effects.
    /// </summary>
    public float safetyFuseDuration;
    public float recoil = 2f;
    public float volleyDelay;
    /// <summary>
    /// Maximum random rotation in degrees per axis applied when this prefab is spawned as a split
    /// child.
    /// </summary>
    public float spread;

    [Header("Multishot/Volleys")]
    public int volleyCount = 1;
    public int projectileCount = 1;

    [Space(10)]
    [Header("Special")]
    public bool onHitInstantiate;
    public bool onExplodeInstantiate;
    public GameObject instantiateObject;

    [Space(5)]
    public bool onHitSplit;
    public bool onExplodeSplit;
    public int splitNumber;
    /// <summary>
    /// Prefabs for on-hit and on-explode splits; each needs a WeaponBasic and a Rigidbody because
    /// Split configures both.
    /// </summary>
    public List<GameObject> splitObjects = new();
    /// <summary>
    /// Used only with specificSplits: entry x is how many copies of splitObjects[x] to spawn, so it
    /// needs at least as many entries as splitObjects.
    /// </summary>
    public List<int> splitObjectCounts = new();
    public bool specificSplits;

    [Space(5)]
    public bool onHitBounce;
    public bool explodeOnBounce;
    /// <summary>
    /// Remaining bounces; Explode or ExplosionDelay counts it down, and several triggers force it
    /// to zero so the next hit is a full explosion.
    /// </summary>
    public int bounceNumber;
    /// <summary>
    /// Added to damage each time a bounce is spent, so later hits grow stronger.
    /// </summary>
    public int bounceDamageBoost;

    [Space(5)]
    public bool onApex;
    public bool apexStop;
    public bool apexExplode;
    public bool apexShoot;
    public bool apexSplit;
    public List<GameObject> apexShootSplitObjects = new();
    public int apexShootSplitCount;

    [Space(5)]
    public float lifeTime = -1f;
    public bool explodeOnExpire = true;
    public bool startLifeTimeOnHit;
    public bool startLifeTimeOnStick;

    [Space(5)]
    public bool onHitStick;
    public bool alignNormal;
    public bool onlyStickTank;
    public bool explodeOnTank;

    [Space(5)]
    public int damageRange;

    [Space(5)]
    [Tooltip("Whether the shot follows the camera")]
    public bool guided;

    public float rotateSpeed;

    [Space(5)]
    public bool tracking;
    public float trackingRange;
    public float trackingInaccuracy;

    [Space(5)]
    public bool ignoresGround;

    [Space(5)]
    public bool ignoresArmor;

    [Space(5)]
    public bool proximityExplode;
    public float triggerRange;

    [Space(5)]
    public bool teleportHit;
    public float teleportDistance;
    public bool teleportSpecific;
    public float teleportYMinimum;
    public float teleportYMaximum;

    [Space(5)]
    public bool hitsNearby;
    public float nearbyDistance;
    /// <summary>
    /// Shock hits allowed on nearby tanks; -1 is never decremented and so means no limit, while 0
    /// disables the shock pass.
    /// </summary>
    public int nearbyLimit = -1;

    [Space(5)]
    public float gravityModifier = 1f;

    [Space(5)]
    public bool inflictDebuff;
    public GameControl.Debuffs debuff;
    public float debuffStrength;
    public float debuffDuration;

    [Space(5)]
    public bool damageOverTime;
    public int DOTHits;
    public int DOTDamage;
    public int DOTRange;
    public float DOTDelay;

    [Space(5)]
    public float accelerates = -1f;

    [Space(5)]
    public bool teleportSelfToHit;
    public bool canExplode = true;

    [Space(5)]
    public bool hitWithoutYAxis;
    public bool canHitWithoutY = true;
    public float hitWithoutYSpeed;

    [Space(5)]
    public bool lookAtVelocity;

    [Space(10)]
    [Header("Read Only")]

    public GameObject parentTank;
    public Initialization parentInit;
    public int weaponListPos;
    public float timeAlive;
    public Vector3 finalScale;
    public bool hasScaled;
    public bool safetyFuseReady;
    /// <summary>
    /// Root instance IDs already affected by the current explosion, so an object with several
    /// colliders is hit only once; ExplosionDelay clears it.
    /// </summary>
    public List<int> hitList;
    public bool exploded;
    public bool waitSplit;
    /// <summary>
    /// World y from the previous physics step, compared with the current y to detect the top of the
    /// arc.
    /// </summary>
    public float previousApexY;
    public bool apexActivated;
    public GameObject trackingTarget;

    [Tooltip("4 = Player\n3 = Tank\n2 = Turret\n1 = Health Dispenser\n0 = Target\n-1 = No target")]
    public int targetType;
    public RaycastHit hitWithoutYHit;
    /// <summary>
    /// Launch power multiplier passed from parent to children in Split.
    /// </summary>
    public float power = 0.1f;
    public float randomExplosionSize;
    public int randomDamage;
    public Vector3 prevVel;

    /// <summary>
    /// Set after the first physics step, so acceleration starts one step after spawn.
    /// </summary>
    private bool oneFrameDelay;
    private AudioController audioController;
    private GameObject stickyParent;
    /// <summary>
    /// Index into SaveInfo.treeXP that gainXP credits, taken from the object name in Start; stays 0
    /// when no name matches.
    /// </summary>
    private int tree;

    /// <summary>
    /// Resolves a hit either as a bounce or as a full explosion. A bounce only spends one bounce,
    /// adds the damage boost and may split; a full explosion spawns the effect, picks a sound by
    /// size, damages everything in range nearest first, and hands off to ExplosionDelay.
    /// </summary>
    private void Explode()
    {
        // Once QueueDestroy has set exploded, further triggers do nothing.
        if (!exploded)
        {
            // Worked case: bounceNumber 2, damage 10, boost 5 gives damage 15 on the first hit and
            // 20 on the second, where onHitBounce turns off so the third hit explodes.
            if (onHitBounce && bounceNumber > 0 && !explodeOnBounce)
            {
                bounceNumber--;
                damage += bounceDamageBoost;
                if (bounceNumber == 0)
                    onHitBounce = false;

                // A bounce can still split, so each hit along the way can spawn children.
                if (onHitSplit) StartCoroutine(Split(splitObjects, splitNumber));
            }
            else if (!onHitBounce || explodeOnBounce)
            {
                if (onHitInstantiate)
                {
                    // Spawned under this projectile to take its position, then detached so it
                    // survives the projectile's removal.
                    GameObject splitEffect = Instantiate(instantiateObject, transform);
                    splitEffect.transform.parent = null;
                }

                if (teleportSelfToHit)
                    parentTank.transform.position = transform.position;

                // The sphere is only a visual: its collider is destroyed and it starts at zero
                // scale, with the Explosion component given the final size.
                GameObject newExplosion = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                newExplosion.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                newExplosion.AddComponent<Explosion>();
                newExplosion.GetComponent<Explosion>().size = explosionSize + randomExplosionSize;
                Destroy(newExplosion.GetComponent<SphereCollider>());
                newExplosion.transform.parent = null;
                newExplosion.transform.localScale = new Vector3(0, 0, 0);
                newExplosion.transform.rotation = Quaternion.Euler(0, 0, 0);
                newExplosion.transform.position = transform.position;
                newExplosion.GetComponent<Renderer>().material = explosionColor;

                // Sound tier uses the randomised total size: for example size 4 plus a variance
                // roll of 2 gives 6, which falls in the large tier.
                if (explosionSize + randomExplosionSize <= 1)
                    audioController.PlaySound("explosion_small", true);
                else if (explosionSize + randomExplosionSize <= 5)
                    audioController.PlaySound("explosion_medium", true);
                else if (explosionSize + randomExplosionSize <= 10)
                    audioController.PlaySound("explosion_large", true);
                else if (explosionSize + randomExplosionSize <= 30)
                    audioController.PlaySound("explosion_huge", true);
                else
                    audioController.PlaySound("explosion_gargantuan", true);

                newExplosion.AddComponent<Light>();
                Light fx = newExplosion.GetComponent<Light>();
                fx.intensity = 3f;
                // Light range scales with the base size only, without the random part.
                fx.range = explosionSize * 10;
                fx.color = Color.Lerp(Color.yellow, Color.red, .5f);

                // The radius is half the total size, so the size acts as a diameter; sorting by
                // distance lets nearer objects claim hitList entries and nearbyLimit first.
                foreach (Collider hit in Physics.OverlapSphere(transform.position, (explosionSize + randomExplosionSize) / 2).OrderBy(hit => Vector3.Distance(transform.position, hit.transform.position)).ToArray())
                {
                    if (hit.transform.root.name == "Tank" || hit.transform.root.name == "Target" || hit.transform.root.name == "Turret")
                    {
                        if (hit.transform.root.GetComponent<Initialization>().isFriendly != parentInit.isFriendly) //If you are not friendly with the tank you hit...
                        {
                            ExplosionDamage(hit);
                        }
                        else if (hit.transform.root.GetComponent<Initialization>().isFriendly && GameControl.gc.friendlyFire) //If you are friendly with the tank, but friendly fire is on...
                        {
                            ExplosionDamage(hit);
                        }
                        else if (hit.gameObject == parentTank) //If you are being targeted by your own explosion...
                        {
                            ExplosionDamage(hit);
                        }

                        // This pass runs once per qualifying collider of the outer loop, but
                        // hitList keeps any tank from being affected twice in one explosion.
                        if (hitsNearby && nearbyLimit != 0) //Attracts or repels nearby enemies. Doesnt work on target. Also goes through walls lmao
                        {
                            foreach (Collider tank in Physics.OverlapSphere(transform.position, nearbyDistance / 2).OrderBy(x => Vector3.Distance(transform.position, x.transform.position)).ToArray())
                            {
                                // nearbyLimit is rechecked per tank because ExplosionDamage
                                // decrements it on each new shock hit; friendly tanks other than
                                // the owner are skipped here regardless of friendly fire.
                                if (tank.transform.root.name == "Tank" && nearbyLimit != 0)
                                {
                                    Initialization tankInit = tank.transform.root.GetComponent<Initialization>();
                                    if (tankInit.isFriendly != parentInit.isFriendly)
                                    {
                                        ExplosionDamage(tank, true);
                                    }
                                    else if (tankInit.gameObject == parentTank)
                                    {
                                        ExplosionDamage(tank, true);
                                    }
                                }
                            }
                        }
                    }
                    else if (hit.transform.root.name == "Health Dispenser")
                    {
                        // Dispensers are only damaged when on the other side; friendly fire is not
                        // consulted for them.
                        if (hit.transform.root.GetComponent<DispenserHandler>().isFriendly != parentInit.isFriendly)
                            ExplosionDamage(hit);
                    }
                }

                // Follow-up work runs in a coroutine so splits can finish before the projectile is
                // removed or re-armed.
                StartCoroutine(ExplosionDelay());
            }
        }
    }

    /// <summary>
    /// Credits damage to the owner's skill tree in the save data. Dead or friendly targets give
    /// nothing, and only a player owner outside the firing range mode earns it; a target with
    /// neither component skips those checks.
    /// </summary>
    private void gainXP(int damageDealt, GameObject target)
    {
        if (target.GetComponent<Initialization>())
        {
            if (target.GetComponent<Initialization>().isDead || target.GetComponent<Initialization>().isFriendly)
                return;
        }
        else if (target.GetComponent<DispenserHandler>())
        {
            if (target.GetComponent<DispenserHandler>().isDead || target.GetComponent<DispenserHandler>().isFriendly)
                return;
        }

        if (parentInit.isPlayer && GameControl.gc.gameMode != GameControl.GameModes.FiringRange)
        {
            // Uses the tree index resolved from the projectile name in Start.
            GameControl.gc.GetComponent<SaveInfo>().treeXP[tree] += damageDealt;
            Debug.Log("Added " + damageDealt + " damage to tree " + tree);
        }
    }

    /// <summary>
    /// Applies one explosion's effects to the root of a hit collider, at most once per root per
    /// explosion via hitList. Tanks, targets and turrets get knockback, optional damage over time,
    /// damage, XP, teleport and debuff; dispensers get only damage over time and damage. With shock
    /// set, each new hit uses up one nearbyLimit.
    /// </summary>
    private void ExplosionDamage(Collider hit, bool shock = false)
    {
        if (hit.transform.root.name == "Tank" || hit.transform.root.name == "Target" || hit.transform.root.name == "Turret")
        {
            if (!hitList.Contains(hit.transform.root.GetInstanceID()))
            {
                hitList.Add(hit.transform.root.GetInstanceID());

                Initialization tankInit = hit.transform.root.GetComponent<Initialization>();
                // Knockback uses VelocityChange, so explosionPower is a speed change independent
                // of mass, and it fades to zero at the randomised explosion size.
                tankInit.rb.AddExplosionForce(explosionPower, transform.position, explosionSize + randomExplosionSize, -1f, ForceMode.VelocityChange);

                if (damageOverTime)
                {
                    // A new child object under the victim carries the tracker, so each
                    // damage-over-time hit adds its own separate tracker.
                    DamageOverTimeTracker tracker = new GameObject { transform = { parent = hit.transform.root } }.AddComponent<DamageOverTimeTracker>();
                    tracker.delayHits = DOTHits;
                    tracker.damageRate = DOTDamage;
                    tracker.damageDelay = DOTDelay;
                    tracker.ignoreArmor = ignoresArmor;
                    tracker.damageRange = DOTRange;
                }

                if (ignoresArmor)
                {
                    // Damage is the base plus the per-projectile roll from Start; the third
                    // argument passes whether armour is ignored.
                    tankInit.GetComponent<Deaths>().DamageTank(damage + randomDamage, true, true);
                    gainXP(damage + randomDamage, tankInit.gameObject);
                }
                else
                {
                    tankInit.GetComponent<Deaths>().DamageTank(damage + randomDamage, true, false);
                    gainXP(damage + randomDamage, tankInit.gameObject);
                }

                if (teleportHit)
                {
                    if (teleportSpecific)
                    {
                        // Specific mode only lifts or drops the victim by a random amount between
                        // the y limits; otherwise each axis moves by up to teleportDistance either
                        // way.
                        hit.transform.root.position += new Vector3(0, Random.Range(teleportYMinimum, teleportYMaximum), 0);
                    }
                    else
                    {
                        hit.transform.root.position += new Vector3(Random.Range(-teleportDistance, teleportDistance), Random.Range(-teleportDistance, teleportDistance), Random.Range(-teleportDistance, teleportDistance));
                    }
                }

                if (inflictDebuff)
                {
                    hit.transform.root.GetComponent<ModifierHandler>().ApplyDebuff(debuff, debuffStrength, debuffDuration);
                }

                // A limit of -1 is never counted down, so shocks stay unlimited.
                if (shock && nearbyLimit > 0)
                {
                    nearbyLimit--;
                }
            }
        }
        else if (hit.transform.root.name == "Health Dispenser")
        {
            if (!hitList.Contains(hit.transform.root.GetInstanceID()))
            {
                hitList.Add(hit.transform.root.GetInstanceID());

                if (damageOverTime)
                {
                    DamageOverTimeTracker tracker = new GameObject { transform = { parent = hit.transform.root } }.AddComponent<DamageOverTimeTracker>();
                    tracker.delayHits = DOTHits;
                    tracker.damageRate = DOTDamage;
                    tracker.damageDelay = DOTDelay;
                    tracker.ignoreArmor = ignoresArmor;
                    tracker.damageRange = DOTRange;
                }

                // Here the Deaths component is taken from the hit collider itself rather than the
                // root, and damage always respects armour.
                if (hit.GetComponent<Deaths>() != null)
                {
                    hit.GetComponent<Deaths>().DamageTank(damage + randomDamage, true, false);
                    gainXP(damage + randomDamage, hit.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Spawns child projectiles at this position after waiting one frame. Each child inherits the
    /// owner, has its own prefab damage scaled by the owner's damageMod, turns randomly within its
    /// own spread, and is launched from rest at its speed times the parent's power, raised to its
    /// speedMin if lower. Example: damage 10 with damageMod 1.5 becomes 15; power 0.1, speedMin 0.3
    /// and speed 100 launch the child at 30.
    /// </summary>
    private IEnumerator Split(List<GameObject> gameObjects, int numberOfProjectiles)
    {
        yield return null;

        // Snaps to full size so the scale-in in FixedUpdate no longer applies.
        if (transform.localScale != finalScale)
        {
            transform.localScale = finalScale;
            hasScaled = true;
        }

        if (specificSplits)
        {
            // Specific mode ignores numberOfProjectiles and spawns splitObjectCounts[x] copies of
            // each prefab in list order.
            for (int x = 0; x < gameObjects.ToArray().Length; x++) //Spawn projectile stored in list at the segment corresponding to splitObjectCounts
            {
                for (int n = splitObjectCounts[x]; n > 0; n--)
                {
                    GameObject spawned = Instantiate(gameObjects[x], null);
                    // Owner fields are set right after Instantiate, before the child's Start runs
                    // and reads parentInit.
                    spawned.GetComponent<WeaponBasic>().parentTank = parentTank;
                    spawned.GetComponent<WeaponBasic>().parentInit = parentInit;
                    spawned.GetComponent<WeaponBasic>().damage = Mathf.RoundToInt(spawned.GetComponent<WeaponBasic>().damage * parentTank.GetComponent<Initialization>().damageMod);
                    spawned.transform.localRotation = transform.localRotation * Quaternion.Euler(Random.Range(-spawned.GetComponent<WeaponBasic>().spread, spawned.GetComponent<WeaponBasic>().spread), Random.Range(-spawned.GetComponent<WeaponBasic>().spread, spawned.GetComponent<WeaponBasic>().spread), Random.Range(-spawned.GetComponent<WeaponBasic>().spread, spawned.GetComponent<WeaponBasic>().spread));
                    spawned.transform.position = transform.position;
                    spawned.transform.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
                    float newMPH = power;
                    if (newMPH < spawned.GetComponent<WeaponBasic>().speedMin)
                        newMPH = spawned.GetComponent<WeaponBasic>().speedMin;

                    spawned.GetComponent<WeaponBasic>().power = newMPH;
                    spawned.transform.GetComponent<Rigidbody>().AddForce(spawned.transform.forward * (spawned.GetComponent<WeaponBasic>().speed * newMPH), ForceMode.VelocityChange);

                    // Clearing waitSplit releases ExplosionDelay; it is cleared only once at least
                    // one child has been spawned.
                    waitSplit = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < numberOfProjectiles; i++)
            {
                // Random mode picks a prefab uniformly for each of numberOfProjectiles shots, so
                // the same prefab can repeat.
                GameObject instantiatedProjectile = Instantiate(gameObjects[Random.Range(0, gameObjects.Count)], null);
                instantiatedProjectile.GetComponent<WeaponBasic>().parentTank = parentTank;
                instantiatedProjectile.GetComponent<WeaponBasic>().parentInit = parentInit;
                instantiatedProjectile.GetComponent<WeaponBasic>().damage = Mathf.RoundToInt(instantiatedProjectile.GetComponent<WeaponBasic>().damage * parentTank.GetComponent<Initialization>().damageMod);
                instantiatedProjectile.transform.localRotation = transform.localRotation * Quaternion.Euler(Random.Range(-instantiatedProjectile.GetComponent<WeaponBasic>().spread, instantiatedProjectile.GetComponent<WeaponBasic>().spread), Random.Range(-instantiatedProjectile.GetComponent<WeaponBasic>().spread, instantiatedProjectile.GetComponent<WeaponBasic>().spread), Random.Range(-instantiatedProjectile.GetComponent<WeaponBasic>().spread, instantiatedProjectile.GetComponent<WeaponBasic>().spread));
                instantiatedProjectile.transform.position = transform.position;
                instantiatedProjectile.transform.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
                float newMPH = power;
                if (newMPH < instantiatedProjectile.GetComponent<WeaponBasic>().speedMin)
                    newMPH = instantiatedProjectile.GetComponent<WeaponBasic>().speedMin;

                instantiatedProjectile.GetComponent<WeaponBasic>().power = newMPH;
                instantiatedProjectile.transform.GetComponent<Rigidbody>().AddForce(instantiatedProjectile.transform.forward * (instantiatedProjectile.GetComponent<WeaponBasic>().speed * newMPH), ForceMode.VelocityChange);

                waitSplit = false;
            }
        }
    }

    /// <summary>
    /// Runs per physics step in a fixed order: arm the fuse, scale in, cull below cleanupHeight,
    /// adjust gravity and steering, accelerate, check the apex, check proximity, strike a target
    /// straight above or below, then record y and velocity for the next step.
    /// </summary>
    private void FixedUpdate()
    {
        // Inside FixedUpdate Time.deltaTime returns the fixed step, so timeAlive counts physics
        // time.
        timeAlive += Time.deltaTime;
        if (timeAlive >= safetyFuseDuration)
        {
            safetyFuseReady = true;
            if (GetComponent<Collider>() != null)
            {
                // Re-enables collisions with the owner that Start disabled, so the shot cannot hit
                // its own tank while leaving the barrel.
                Physics.IgnoreCollision(parentInit.rb.GetComponent<Collider>(), GetComponent<Collider>(), false);
            }
        }

        if (transform.localScale != finalScale && !hasScaled)
        {
            // Start shrank the projectile to 10 percent, so adding 10 percent of the final scale
            // each step restores it in about nine steps.
            transform.localScale += finalScale * .1f;
        }
        if (transform.localScale == finalScale)
        {
            hasScaled = true;
        }

        if (transform.position.y < cleanupHeight)
        {
            StartCoroutine(QueueDestroy());
        }

        if (GetComponent<Rigidbody>())
        {
            transform.GetComponent<Rigidbody>().AddForce(Vector3.up * ((1 - gravityModifier) * 9.81f), ForceMode.Acceleration);

            // Faces along the current velocity for projectiles set to point where they travel.
            if (lookAtVelocity && Quaternion.LookRotation(GetComponent<Rigidbody>().velocity) != Quaternion.Euler(Vector3.zero))
            {
                transform.rotation = Quaternion.LookRotation(GetComponent<Rigidbody>().velocity);
            }

            if (guided && safetyFuseReady)
            {
                // Guided shots turn toward whatever the owner's aim camera sees under the mouse
                // cursor; only rotation changes here, so velocity follows the new heading only
                // through accelerates.
                if (Physics.Raycast(parentTank.GetComponent<Initialization>().cameraAim.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                {
                    transform.LookAt(hit.point);
                }
            }

            // Target choice follows the priority in the targetType tooltip: each pass runs only if
            // no higher type is held, and a candidate needs a raycast within trackingRange whose
            // first hit is the candidate's own transform.
            if (tracking && safetyFuseReady)
            {
                foreach (Initialization tank in GameControl.gc.tankList)
                {
                    if (tank != null)
                    {
                        if (Physics.Raycast(transform.position, (tank.transform.position - transform.position).normalized, out RaycastHit hit, trackingRange) && hit.transform == tank.transform)
                        {
                            // This first pass only considers enemy player tanks.
                            if (tank.isFriendly != parentInit.isFriendly && tank.isPlayer)
                            {
                                if (!tank.isDead)
                                {
                                    trackingTarget = tank.gameObject;
                                    targetType = 4;
                                }
                                else
                                {
                                    // Dead or unseen candidates drop the target only when they are
                                    // the one currently held.
                                    if (trackingTarget == tank.gameObject)
                                    {
                                        trackingTarget = null;
                                        targetType = -1;
                                    }
                                }

                            }
                        }
                        else
                        {
                            if (trackingTarget == tank.gameObject)
                            {
                                trackingTarget = null;
                                targetType = -1;
                            }
                        }
                    }
                }

                // Any enemy tank, player or not, can be chosen here; the last visible one in list
                // order wins.
                if (targetType < 4)
                {
                    foreach (Initialization tank in GameControl.gc.tankList)
                    {
                        if (tank != null)
                        {
                            if (Physics.Raycast(transform.position, (tank.transform.position - transform.position).normalized, out RaycastHit hit, trackingRange) && hit.transform == tank.transform)
                            {
                                if (tank.isFriendly != parentInit.isFriendly)
                                {
                                    if (!tank.isDead)
                                    {
                                        trackingTarget = tank.gameObject;
                                        targetType = 3;
                                    }
                                    else
                                    {
                                        if (trackingTarget == tank.gameObject)
                                        {
                                            trackingTarget = null;
                                            targetType = -1;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                if (trackingTarget == tank.gameObject)
                                {
                                    trackingTarget = null;
                                    targetType = -1;
                                }
                            }
                        }
                    }
                }

                if (targetType < 3)
                {
                    foreach (Initialization turret in GameControl.gc.turretList)
                    {
                        if (turret != null)
                        {
                            if (Physics.Raycast(transform.position, (turret.transform.position - transform.position).normalized, out RaycastHit hit, trackingRange) && hit.transform == turret.transform)
                            {
                                if (turret.isFriendly != parentInit.isFriendly)
                                {
                                    if (!turret.isDead)
                                    {
                                        trackingTarget = turret.gameObject;
                                        targetType = 2;
                                    }
                                    else
                                    {
                                        if (trackingTarget == turret.gameObject)
                                        {
                                            trackingTarget = null;
                                            targetType = -1;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                if (trackingTarget == turret.gameObject)
                                {
                                    trackingTarget = null;
                                    targetType = -1;
                                }
                            }
                        }
                    }
                }

                if (targetType < 2)
                {
                    foreach (DispenserHandler dispenser in GameControl.gc.healthDispenserList)
                    {
                        if (dispenser != null)
                        {
                            if (Physics.Raycast(transform.position, (dispenser.transform.position - transform.position).normalized, out RaycastHit hit, trackingRange) && hit.transform == dispenser.transform)
                            {
                                if (dispenser.isFriendly != parentInit.isFriendly)
                                {
                                    if (!dispenser.isDead)
                                    {
                                        trackingTarget = dispenser.gameObject;
                                        targetType = 1;
                                    }
                                    else
                                    {
                                        if (trackingTarget == dispenser.gameObject)
                                        {
                                            trackingTarget = null;
                                            targetType = -1;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                if (trackingTarget == dispenser.gameObject)
                                {
                                    trackingTarget = null;
                                    targetType = -1;
                                }
                            }
                        }
                    }
                }

                if (targetType < 1)
                {
                    // Range targets have no side and count as alive while health is above zero.
                    foreach (RangeTarget rangeTarget in GameControl.gc.rangeTargetList)
                    {
                        if (rangeTarget != null)
                        {
                            if (Physics.Raycast(transform.position, (rangeTarget.transform.position - transform.position).normalized, out RaycastHit hit, trackingRange) && hit.transform == rangeTarget.transform)
                            {
                                if (rangeTarget.health > 0)
                                {
                                    trackingTarget = rangeTarget.gameObject;
                                    targetType = 0;
                                }
                                else
                                {
                                    if (trackingTarget == rangeTarget.gameObject)
                                    {
                                        trackingTarget = null;
                                        targetType = -1;
                                    }
                                }

                            }
                            else
                            {
                                if (trackingTarget == rangeTarget.gameObject)
                                {
                                    trackingTarget = null;
                                    targetType = -1;
                                }
                            }
                        }
                    }
                }

                if (trackingTarget != null)
                {
                    // This is the velocity magnitude.
                    float speed = Mathf.Sqrt(Mathf.Abs(GetComponent<Rigidbody>().velocity.x) * Mathf.Abs(GetComponent<Rigidbody>().velocity.x) +
                                             Mathf.Abs(GetComponent<Rigidbody>().velocity.y) * Mathf.Abs(GetComponent<Rigidbody>().velocity.y) +
                                             Mathf.Abs(GetComponent<Rigidbody>().velocity.z) * Mathf.Abs(GetComponent<Rigidbody>().velocity.z));

                    // Time to cover the current distance at the current speed.
                    float hitTime = Vector3.Distance(trackingTarget.transform.position, transform.position) / speed;

                    // Offset between where the projectile would be after hitTime on its current
                    // velocity and where the target is now. Example: at the origin moving (10,0,0)
                    // toward a target at (20,5,0), distance is about 20.6, hitTime about 2.06,
                    // predicted point (20.6,0,0) and offset (0.6,-5,0).
                    Vector3 interceptCalculus = (transform.position + GetComponent<Rigidbody>().velocity * hitTime) - trackingTarget.transform.position;

                    float xAccuracy = Random.Range(-trackingInaccuracy / 2, trackingInaccuracy / 2);
                    float yAccuracy = Random.Range(-trackingInaccuracy / 2, trackingInaccuracy / 2);
                    // Aiming at the target minus three times the offset steers hard against the
                    // miss; in the example the aim point is (18.2,20,0). Random pitch and yaw of
                    // up to half trackingInaccuracy either way are then added.
                    transform.LookAt(trackingTarget.transform.position - interceptCalculus * 3);
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x + xAccuracy, transform.localEulerAngles.y + yAccuracy, transform.localEulerAngles.z);
                }
                else
                {
                    // Without a target the projectile simply faces its velocity.
                    transform.rotation = Quaternion.LookRotation(GetComponent<Rigidbody>().velocity);
                }
            }

            // VelocityChange each step means speed grows by accelerates units per second on every
            // physics step, independent of mass.
            if (accelerates > 0 && oneFrameDelay && safetyFuseReady)
            {
                transform.GetComponent<Rigidbody>().AddForce(transform.forward * accelerates, ForceMode.VelocityChange);
            }
        }

        // The apex is the first armed step whose y is lower than the previous step's;
        // apexActivated then blocks repeats until the projectile rises again.
        if (!apexActivated && previousApexY > transform.position.y && safetyFuseReady)
        {
            apexActivated = true;
            if (apexStop && transform.GetComponent<Rigidbody>() != null)
            {
                transform.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            }
            if (apexExplode)
            {
                Explode();
            }
            // apexShoot splits and removes the carrier, while apexSplit splits and lets it keep
            // flying; both use the apex prefab list and count.
            if (apexShoot)
            {
                StartCoroutine(Split(apexShootSplitObjects, apexShootSplitCount));
                StartCoroutine(QueueDestroy());
            }
            if (apexSplit)
            {
                StartCoroutine(Split(apexShootSplitObjects, apexShootSplitCount));
            }
        }
        else if (apexActivated && previousApexY < transform.position.y)
        {
            apexActivated = false;
        }

        if (safetyFuseReady)
        {
            // Empty by default, so no proximity check happens unless proximityExplode or a
            // positive triggerRange is set.
            Collider[] hit = new Collider[0];

            // proximityExplode uses the explosion radius itself; triggerRange is only used when
            // proximityExplode is off.
            if (proximityExplode)
                hit = Physics.OverlapSphere(transform.position, (explosionSize + randomExplosionSize) / 2f);
            else if (triggerRange > 0)
                hit = Physics.OverlapSphere(transform.position, triggerRange);

            foreach (Collider h in hit)
            {
                // Colliders under the owner's root never trigger.
                if (h.transform.root != parentTank.transform)
                {
                    if (h.transform.root.name == "Tank" || h.transform.root.name == "Target" || h.transform.root.name == "Turret")
                    {
                        if (h.transform.root.GetComponent<Initialization>().isFriendly != parentInit.isFriendly || GameControl.gc.friendlyFire)
                        {
                            // Clearing bounces makes Explode do a full explosion instead of
                            // spending a bounce; the break stops at the first trigger.
                            bounceNumber = 0;
                            onHitBounce = false;
                            Explode();
                            break;
                        }
                    }
                    else if (h.transform.root.name == "Health Dispenser")
                    {
                        if (h.transform.root.GetComponent<DispenserHandler>().isFriendly != parentInit.isFriendly || GameControl.gc.friendlyFire)
                        {
                            bounceNumber = 0;
                            onHitBounce = false;
                            Explode();
                            break;
                        }
                    }
                }
            }
        }

        // Lets a shot strike a target directly below or above it regardless of height, once per
        // projectile.
        if (hitWithoutYAxis && canHitWithoutY && safetyFuseReady)
        {
            // The downward ray is cast first and the upward ray only if it hits nothing; both
            // exclude the Tank layer from the mask.
            if (Physics.Raycast(transform.position, new Vector3(0, -1), out hitWithoutYHit, float.PositiveInfinity, ~(1 << LayerMask.NameToLayer("Tank"))) || Physics.Raycast(transform.position, new Vector3(0, 1), out hitWithoutYHit, float.PositiveInfinity, ~(1 << LayerMask.NameToLayer("Tank"))))
            {
                if (hitWithoutYHit.transform.root.name == "Tank" || hitWithoutYHit.transform.root.name == "Turret")
                {
                    if (hitWithoutYHit.transform.root.GetComponent<Initialization>().isFriendly != parentInit.isFriendly && !hitWithoutYHit.transform.root.GetComponent<Initialization>().isDead)
                    {
                        // With a positive speed the body is stopped and pushed along its local
                        // down axis; with zero or less the projectile is moved onto the hit
                        // object's position.
                        if (hitWithoutYSpeed > 0 && GetComponent<Rigidbody>() != null)
                        {
                            GetComponent<Rigidbody>().velocity = Vector3.zero;
                            GetComponent<Rigidbody>().AddForce(-transform.up * hitWithoutYSpeed, ForceMode.VelocityChange);
                        }
                        else if (hitWithoutYSpeed <= 0)
                        {
                            transform.position = hitWithoutYHit.transform.position;
                        }
                        canHitWithoutY = false;
                    }
                }
                else if (hitWithoutYHit.transform.root.name == "Health Dispenser")
                {
                    if (hitWithoutYHit.transform.root.GetComponent<DispenserHandler>().isFriendly != parentInit.isFriendly && !hitWithoutYHit.transform.root.GetComponent<DispenserHandler>().isDead)
                    {
                        if (hitWithoutYSpeed > 0 && GetComponent<Rigidbody>() != null)
                        {
                            GetComponent<Rigidbody>().velocity = Vector3.zero;
                            GetComponent<Rigidbody>().AddForce(-transform.up * hitWithoutYSpeed, ForceMode.VelocityChange);
                        }
                        else if (hitWithoutYSpeed <= 0)
                        {
                            transform.position = hitWithoutYHit.transform.position;
                        }
                        canHitWithoutY = false;
                    }
                }
                else if (hitWithoutYHit.transform.root.name == "Target" && hitWithoutYHit.transform.root.GetComponent<RangeTarget>().health > 0)
                {
                    if (hitWithoutYSpeed > 0 && GetComponent<Rigidbody>() != null)
                    {
                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                        GetComponent<Rigidbody>().AddForce(-transform.up * hitWithoutYSpeed, ForceMode.VelocityChange);
                    }
                    else if (hitWithoutYSpeed <= 0)
                    {
                        transform.position = hitWithoutYHit.transform.position;
                    }
                    canHitWithoutY = false;
                }
            }
        }

        // Stored last so the next step's apex check compares against this step's final height.
        previousApexY = transform.position.y;

        if (!oneFrameDelay)
        {
            oneFrameDelay = true;
        }

        if (GetComponent<Rigidbody>() != null)
            prevVel = GetComponent<Rigidbody>().velocity;
    }

    /// <summary>
    /// Handles first contact. Projectiles whose names contain the marker pass through objects
    /// tagged Ceiling. Otherwise, once the fuse is ready, it explodes or bounces once per contact,
    /// may start the lifetime timer, may stick, and with explodeOnTank forces a full explosion
    /// against tanks, turrets, targets and dispensers.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Ceiling" && name.Contains("[010"))
        {
            Debug.LogWarning("Ignored a collision");
            Physics.IgnoreCollision(collision.collider, GetComponent<Collider>());
        }
        else
        {
            if (safetyFuseReady)
            {
                // canExplode is re-armed only by OnCollisionExit, so a resting contact cannot
                // explode every step.
                if (canExplode)
                {
                    Explode();
                    canExplode = false;
                }

                if (startLifeTimeOnHit && lifeTime > 0)
                {
                    // startLifeTimeOnHit is cleared so later contacts do not start a second timer.
                    StartCoroutine(ExplosionTimer(lifeTime));
                    startLifeTimeOnHit = false;
                }

                if (onHitStick || onlyStickTank)
                {
                    // Tanks, turrets, targets and dispensers always accept a sticking projectile;
                    // other surfaces need onHitStick without onlyStickTank, and here must not be
                    // tagged Projectile.
                    if (collision.transform.root.name == "Tank" || collision.transform.root.name == "Turret" || collision.transform.root.name == "Target" || collision.transform.root.name == "Health Dispenser")
                    {
                        CreateStickyParent(collision);
                    }
                    else if (!onlyStickTank && collision.transform.tag != "Projectile")
                    {
                        CreateStickyParent(collision);
                    }
                }

                if (collision.transform.root.name == "Tank" || collision.transform.root.name == "Turret" || collision.transform.root.name == "Target" || collision.transform.root.name == "Health Dispenser")
                {
                    if (explodeOnTank)
                    {
                        // Clearing bounces first makes this call a full explosion even if the
                        // contact above only spent a bounce.
                        bounceNumber = 0;
                        onHitBounce = false;
                        Explode();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repeats the contact handling every physics step while touching, so a contact that began
    /// before the fuse was ready still explodes once it arms. Unlike OnCollisionEnter it has no
    /// ceiling exception and no Projectile tag check when sticking.
    /// </summary>
    public void OnCollisionStay(Collision collision)
    {
        if (safetyFuseReady)
        {
            if (canExplode)
            {
                Explode();
                canExplode = false;
            }

            if (startLifeTimeOnHit && lifeTime > 0)
            {
                StartCoroutine(ExplosionTimer(lifeTime));
                startLifeTimeOnHit = false;
            }

            if (onHitStick || onlyStickTank)
            {
                if (collision.transform.root.name == "Tank" || collision.transform.root.name == "Turret" || collision.transform.root.name == "Target" || collision.transform.root.name == "Health Dispenser")
                {
                    CreateStickyParent(collision);
                }
                else if (!onlyStickTank)
                {
                    CreateStickyParent(collision);
                }

            }

            if (collision.transform.root.name == "Tank" || collision.transform.root.name == "Turret" || collision.transform.root.name == "Target" || collision.transform.root.name == "Health Dispenser")
            {
                if (explodeOnTank)
                {
                    bounceNumber = 0;
                    onHitBounce = false;
                    Explode();
                }
            }
        }
    }

    /// <summary>
    /// Attaches the projectile to what it hit through a new intermediate object, removes its
    /// Rigidbody so physics no longer moves it, and optionally turns it to face out of the surface.
    /// Bounces are cleared so any later Explode is full.
    /// </summary>
    private void CreateStickyParent(Collision collision)
    {
        bounceNumber = 0;
        onHitBounce = false;
        stickyParent = new GameObject("Sticky Parent");
        stickyParent.transform.parent = null;
        stickyParent.transform.position = transform.position;
        // The intermediate takes the hit object's rotation and a scale of 1 before being parented,
        // so the projectile sits under a unit-scale node that QueueDestroy later removes.
        stickyParent.transform.rotation = collision.transform.rotation;
        stickyParent.transform.localScale = new Vector3(1, 1, 1);
        stickyParent.transform.parent = collision.transform;
        transform.parent = stickyParent.transform;

        Destroy(GetComponent<Rigidbody>());

        if (alignNormal)
        {
            // Casts up to 10 units toward the first contact point; on a hit the anchor moves to
            // the surface point and the projectile looks along the surface normal.
            Vector3 rayDirection = (collision.GetContact(0).point - transform.position).normalized;
            if (Physics.Raycast(transform.position, rayDirection, out RaycastHit hit, 10f))
            {
                stickyParent.transform.position = hit.point;
                transform.LookAt(hit.point + hit.normal);
                transform.eulerAngles += new Vector3(0, 0, 0);
            }
            // Zero local position puts the projectile exactly on the anchor, whether or not the
            // ray hit.
            transform.localPosition = Vector3.zero;
        }

        if (startLifeTimeOnStick && lifeTime > 0)
        {
            StartCoroutine(ExplosionTimer(lifeTime));
        }
    }

    /// <summary>
    /// Re-arms explosion for the next contact; with bounces this is what lets each new surface
    /// trigger Explode again.
    /// </summary>
    private void OnCollisionExit(Collision other)
    {
        canExplode = true;
    }

    /// <summary>
    /// Marks the projectile exploded so Explode ignores it, strips its physics, mesh and collider
    /// so it stops acting in the world, and waits for the child audio controller to finish every
    /// playing sound before destroying the sticky anchor and itself.
    /// </summary>
    private IEnumerator QueueDestroy()
    {
        exploded = true;

        Destroy(GetComponent<Rigidbody>());
        Destroy(GetComponent<MeshRenderer>());
        Destroy(GetComponent<Collider>());
        yield return new WaitUntil(() => audioController.playingSounds.ToArray().Length == 0);
        Destroy(stickyParent);
        Destroy(gameObject);
    }

    /// <summary>
    /// Post-explosion step: optional spawn, optional split, then a wait until Split has cleared
    /// waitSplit. With no bounces left the projectile is queued for removal; otherwise one bounce
    /// is spent with its damage boost. hitList is reset so the next explosion can hit the same
    /// objects. For example bounceNumber 2 with explodeOnBounce gives three explosions before
    /// removal.
    /// </summary>
    private IEnumerator ExplosionDelay()
    {
        if (onExplodeInstantiate)
        {
            Instantiate(instantiateObject, transform);
        }

        if (onExplodeSplit)
        {
            StartCoroutine(Split(splitObjects, splitNumber));

            // With bounces left the flag stays on, so each further explosion splits again.
            if (bounceNumber == 0)
                onExplodeSplit = false;
        }
        // waitSplit starts true only when a split option is set, so projectiles without splits
        // pass straight through.
        yield return new WaitUntil(() => waitSplit == false);

        if (bounceNumber == 0)
            StartCoroutine(QueueDestroy());

        if (bounceNumber > 0)
        {
            bounceNumber--;
            damage += bounceDamageBoost;
        }

        hitList = new List<int> { };
    }

    /// <summary>
    /// After waitTime seconds it clears all bounce settings so the outcome is final: a full
    /// explosion when explodeOnExpire is set, otherwise silent removal.
    /// </summary>
    private IEnumerator ExplosionTimer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        bounceNumber = 0;
        onHitBounce = false;
        explodeOnBounce = false;

        if (explodeOnExpire)
        {
            Explode();
        }
        else
        {
            StartCoroutine(QueueDestroy());
        }
    }

    /// <summary>
    /// Sets up per-instance state before the first physics step. It needs parentInit already
    /// assigned, because it disables collision with the owner, and it needs a Rigidbody and
    /// Collider on this object.
    /// </summary>
    private void Start()
    {
        // A separate audio controller is spawned as a child so sounds follow the projectile;
        // QueueDestroy waits on it.
        audioController = Instantiate(GameControl.gc.audioController, transform.position, transform.rotation, transform).GetComponent<AudioController>();

        // Finds the tree by looking for the one-based index i + 1 after a bracket, zero-padded to
        // three digits: index 2 matches a name containing [003. The last matching index wins.
        for (int i = 0; i < GameControl.gc.GetComponent<SaveInfo>().treeXP.ToArray().Length; i++)
        {
            if (i < 9)
            {
                if (name.Contains("[00" + (i + 1)))
                {
                    tree = i;
                }
            }
            else if (i < 99)
            {
                if (name.Contains("[0" + (i + 1)))
                {
                    tree = i;
                }
            }
            else
            {

                if (name.Contains("[" + (i + 1)))
                {
                    tree = i;
                }
            }
        }

        if (ignoresGround)
        {
            // Terrain collisions are disabled for the whole life of shots that ignore the ground.
            Physics.IgnoreCollision(GameControl.gc.terrain, GetComponent<Collider>());
        }

        // Rolls made once per projectile: the float size roll can reach explosionSizeVariance,
        // while the integer damage roll ranges from 0 to damageRange - 1, or is 0 when damageRange
        // is 0.
        randomExplosionSize = Random.Range(0, explosionSizeVariance);
        randomDamage = Random.Range(0, damageRange);

        Physics.IgnoreCollision(parentInit.rb.GetComponent<Collider>(), GetComponent<Collider>());

        if (!lookAtVelocity)
        {
            // Without lookAtVelocity the shot gets a random spin; the integer ranges give -10 to 9
            // per axis.
            GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10)), ForceMode.VelocityChange);
        }

        // The prefab scale is saved as the target and the projectile starts at one tenth of it;
        // FixedUpdate grows it back.
        finalScale = transform.localScale;
        transform.localScale *= .1f;

        if (onExplodeSplit || onHitSplit)
        {
            waitSplit = true;
        }
        else
        {
            waitSplit = false;
        }

        // A lifetime of zero or more starts the timer now unless it is meant to start on hit or on
        // stick.
        if (lifeTime >= 0 && !startLifeTimeOnHit && !startLifeTimeOnStick)
        {
            StartCoroutine(ExplosionTimer(lifeTime));
        }
    }
}

/*
 * Drives a shooting-range target. Start copies its configured health and armor into the
 * Initialization component on the same object, and Update moves it back and forth inside a box
 * around its start position while refreshing its health, armor and distance labels. CheckDeath
 * does nothing until healthCurrent is at or below zero. It then asks GameControl.gc to replace the
 * target with the same settings when respawnDelay is above 0, marks it dead, removes its bars, and
 * applies the effect chosen by deathType.
 */
using UnityEngine;

public class RangeTarget : MonoBehaviour
{
    /// <summary>
    /// Setting this true re-copies health and armor on the next frame and adopts the current
    /// rotation as the respawn rotation; it does not change startingPosition.
    /// </summary>
    public bool updateStats;

    public int health;
    public int armor;
    /// <summary>
    /// Copied into armorBlock and shown multiplied by 100, so 0.5 appears as 50%.
    /// </summary>
    public float armorP;
    public float respawnDelay;
    bool respawning;

    public enum DeathType { TurnDead, ActivatePhysics, ZeroG, Delete };
    public DeathType deathType;

    /// <summary>
    /// Half-extents of travel around startingPosition on x and y. Each frame the target moves
    /// distance * movementSpeed * deltaTime, so 25 at speed 0.5 moves 12.5 units per second and a
    /// 50-unit sweep takes 4 seconds.
    /// </summary>
    public float horizontalDistance;
    public float verticalDistance;
    public float movementSpeed;
    public Vector3 startingPosition;
    public Quaternion startingRotation;

    /// <summary>
    /// When false the target moves toward the positive limits, and when true toward the negative
    /// ones. It flips only after both axes reach their limit, and an axis with zero travel always
    /// counts as there.
    /// </summary>
    bool moveStagger;

    Initialization target;

    // Start is called before the first frame update
    void Start()
    {
        target = GetComponent<Initialization>();

        target.healthCurrent = health;
        target.healthMax = health;

        target.armor = armor;
        target.armorBlock = armorP;

        // Serves as both the center of movement and the spot passed to ReplaceTarget for
        // respawning.
        startingPosition = transform.position;
        startingRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        if(updateStats)
        {
            updateStats = false;

            target.healthCurrent = health;
            target.healthMax = health;

            target.armor = armor;
            target.armorBlock = armorP;

            startingRotation = transform.rotation;
        }

        // Update UI Rotation
        target.displayParent.transform.rotation = Quaternion.Euler(0, 0, 0);

        target.displayParent.transform.LookAt(Camera.main.transform);

        if (!target.isDead)
        {
            // Update movement
            if (moveStagger)
            {
                // Each step is clamped to the box, so the position lands exactly on the limit and
                // this comparison can succeed.
                if(transform.localPosition.x <= startingPosition.x - horizontalDistance && transform.localPosition.y <= startingPosition.y - verticalDistance)
                {
                    moveStagger = false;
                }
                else
                {
                    // Move towards initial
                    transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x - horizontalDistance * Time.deltaTime * movementSpeed, startingPosition.x - horizontalDistance, startingPosition.x + horizontalDistance), Mathf.Clamp(transform.localPosition.y - verticalDistance * Time.deltaTime * movementSpeed, startingPosition.y - verticalDistance, startingPosition.y + verticalDistance), transform.localPosition.z);
                }
            }
            else
            {
                if (transform.localPosition.x >= startingPosition.x + horizontalDistance && transform.localPosition.y >= startingPosition.y + verticalDistance)
                {
                    moveStagger = true;
                }
                else
                {
                    // Move away from initial
                    transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x + horizontalDistance * Time.deltaTime * movementSpeed, startingPosition.x - horizontalDistance, startingPosition.x + horizontalDistance), Mathf.Clamp(transform.localPosition.y + verticalDistance * Time.deltaTime * movementSpeed, startingPosition.y - verticalDistance, startingPosition.y + verticalDistance), transform.localPosition.z);
                }
            }

            // Update Health text
            target.healthDisplayText.GetComponent<TMPro.TextMeshPro>().text = target.healthCurrent + "/" + target.healthMax;

            // Same layout as the dispenser's bar: full health sits at 0 and empty shifts it 5
            // units.
            target.healthDisplayBar.transform.localPosition = new Vector3(5 - Mathf.Clamp(5 * ((float)target.healthCurrent / target.healthMax), 0, 5), 0, 0);

            // Update Armor Text
            target.armorDisplayText.GetComponent<TMPro.TextMeshPro>().text = target.armor + " ~ " + target.armorBlock * 100 + "%";

            // The armor bar is hidden when either armor or its block fraction is zero.
            if(target.armor == 0 || target.armorBlock == 0)
            {
                target.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = false;
            }    
            else
            {
                target.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = true;
            }
        }
        
        // Distance
        target.usernameDisplay.GetComponent<TMPro.TextMeshPro>().text = Mathf.RoundToInt(Vector3.Distance(transform.position, Camera.main.transform.root.position) * 10) / 10.0f + "tm";
    }

    /// <summary>
    /// The respawn is requested before the death effect, so a Delete target is still replaced; its
    /// current settings are passed through unchanged.
    /// </summary>
    public void CheckDeath()
    {
        if (target.healthCurrent <= 0)
        {
            if (respawnDelay > 0)
            {
                GameControl.gc.StartCoroutine(GameControl.gc.ReplaceTarget(gameObject, startingPosition, startingRotation, deathType, health, armor, armorP, respawnDelay, horizontalDistance, verticalDistance, movementSpeed));
            }

            target.isDead = true;

            // Destroy 2D UI
            Destroy(target.healthDisplayBorder);
            Destroy(target.armorDisplayBorder);

            // Set name and distance text to top of target
            target.usernameDisplay.transform.localPosition = new Vector3(0, 1.75f, 0);

            if (deathType == DeathType.ActivatePhysics)
            {                
                // Removing all constraints and adding an instant angular-velocity kick about the
                // local x axis makes the target tumble.
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

                GetComponent<Rigidbody>().AddRelativeTorque(Vector3.right, ForceMode.VelocityChange);
            }
            else if (deathType == DeathType.Delete)
            {
                Destroy(gameObject);
            }
            else if (deathType == DeathType.TurnDead)
            {
                transform.Find("Target Outer").GetComponent<Renderer>().material = GameControl.gc.dead;

                transform.Find("Target Mid").GetComponent<Renderer>().material = GameControl.gc.dead;

                transform.Find("Target Inner").GetComponent<Renderer>().material = GameControl.gc.dead;
            }
            else
            {
                // The remaining case, ZeroG, frees the body and turns off gravity so it drifts
                // instead of falling.
                GetComponent<Rigidbody>().useGravity = false;

                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            }
        }
    }
}

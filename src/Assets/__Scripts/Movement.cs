/*
 * Drives a tank's WheelColliders from the keys held in GameControl.gc, using trackInfos for
 * tracked tanks (torque differs per side) and wheelInfos for wheeled tanks (front wheels steer).
 * FixedUpdate writes velocity and velocityLast into the shared Initialization component, and
 * OnCollisionStay reads them to deal impact damage to this tank and to another "Tank" or "Tower"
 * root. Update pitches the engine sounds with speed, spots a flipped tank and rights it three
 * seconds later. Start needs Initialization on the same object and a non-empty trackInfos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Movement : MonoBehaviour
{
    /// <summary>
    /// A y position below -resetHeight (-100 by default) teleports the tank back to (0, 1, 0).
    /// </summary>
    public int resetHeight = 100;
    /// <summary>
    /// Written only in the tracked player branch of FixedUpdate, recording the last key
    /// combination.
    /// </summary>
    public DrivingState drivingState;
    private Initialization tank;
    public bool isFlipped = false;
    /// <summary>
    /// Set by FlipWaitTime and cleared once Update has turned the tank upright.
    /// </summary>
    [SerializeField] private bool flippingOver = false;
    /// <summary>
    /// Limits collision damage to one hit per physics step; FixedUpdate sets it true again at its
    /// end.
    /// </summary>
    private bool canCollide = true;

    public enum DrivingState
    {
        Autobrake,
        Handbrake,
        Forward,
        ForwardLeft,
        ForwardRight,
        Backward,
        BackwardLeft,
        BackwardRight,
        Left,
        Right
    }
#region Tracks and Wheels
    [Header("Tracks and Wheels")]
    public List<WheelInfos> trackInfos;
    public List<WheelInfos> wheelInfos;


    /// <summary>
    /// Overwritten each FixedUpdate from tank.turnRate, so an inspector value lasts only until the
    /// first step.
    /// </summary>
    public float maxSteeringAngle;
    private float brakeStrength;
    private float acceleration;
    private float maxSpeed;

    private void Start()
    {
        tank = GetComponent<Initialization>();
        // Computed once here, so later changes to tank.acceleration don't change it: acceleration
        // 500 gives 1000. Autobrake and handbrake use it whole, wheeled coasting uses a half or a
        // quarter, and idle tanks use a tenth.
        brakeStrength = tank.acceleration * 2;
        tank.audioController.PlaySound("engine_start");
        // Substep settings apply to the whole vehicle rigidbody: 12 substeps below speed 1 and 5
        // above.
        trackInfos[0].leftWheelCollider.ConfigureVehicleSubsteps(1.0f, 12, 5);
    }

    private void Update()
    {
        if (tank.audioController.IsPlaying("engine_start"))
        {
            // Pitch is 1 + 2 × velocity / maxSpeed: 1 when still, 2 at half speed and 3 at top
            // speed.
            tank.audioController.ChangePitch("engine_start", 1 + (tank.velocity / tank.maxSpeed * 2));
        }
        // The idle loop starts only after the start sound has finished, and never while dead.
        if (!tank.audioController.IsPlaying("engine_start") && !tank.isDead)
        {
            if (!tank.audioController.IsPlaying("engine_idle"))
            { 
                tank.audioController.PlaySound("engine_idle");
            }
        }
        tank.audioController.ChangePitch("engine_idle", 1 + (tank.velocity / tank.maxSpeed * 2));

        if (!tank.isDead)
        {
            // Righting turns gravity off, lifts the tank at 2 units per second and turns it toward
            // level with its yaw kept, at most 5 degrees per frame. It ends when the rotation
            // matches level, and the return skips flip detection for that frame.
            if (flippingOver)
            {
                GetComponent<Rigidbody>().useGravity = false;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                GetComponent<Rigidbody>().velocity = new Vector3(0, 2, 0);

                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y, 0), 5f);
                if (transform.rotation == Quaternion.Euler(0, transform.eulerAngles.y, 0))
                {
                    GetComponent<Rigidbody>().useGravity = true;
                    isFlipped = false;
                    flippingOver = false;
                    return;
                }
            }
            else if (transform.eulerAngles.x > 90 && transform.eulerAngles.x < 270)
            {
                isFlipped = true;
            }
            else if (transform.eulerAngles.z > 90 && transform.eulerAngles.z < 270)
            {
                isFlipped = true;
            }
            else
            {
                isFlipped = false;
            }
            // A coroutine is started on each frame in which the tank is flipped but not yet
            // righting; any that finds it still flipped and slow after three seconds sets
            // flippingOver.
            if (!flippingOver && isFlipped)
            {
                StartCoroutine(FlipWaitTime());
                return;
            }
        }
        else
        {
            // Idle is never restarted while dead, so this stop-and-play pair runs only once.
            if (tank.audioController.IsPlaying("engine_idle"))
            {
                tank.audioController.StopSound("engine_idle");
                tank.audioController.PlaySound("engine_stop");
            }
        }
    }

    void OnCollisionStay(Collision other)
    {
        // A hit needs the speed to change by at least 10% of maxSpeed between the last two steps,
        // and the earlier speed to reach damageThreshold × maxSpeed. With maxSpeed 20, threshold
        // 0.5 and healthMax 100, a drop from 16 to 10 passes both (6 ≥ 2 and 16 ≥ 10) and deals
        // (0.8 − 0.5) × 100 = 30.
        if (Math.Abs(tank.velocityLast - tank.velocity) >= tank.maxSpeed * 0.1)
        {
            if (tank.velocityLast >= tank.maxSpeed * tank.damageThreshold)
            {
                if (canCollide)
                {
                    canCollide = false;
                    GetComponent<Deaths>().DamageTank((tank.velocityLast / tank.maxSpeed - tank.damageThreshold) * tank.healthMax);
                    // The other root must carry Movement; it takes damage worked out from this
                    // tank's speed and stats.
                    if (other.transform.root.name == "Tank" || other.transform.root.name == "Tower")
                    {
                        other.transform.root.GetComponent<Movement>().DealCollisionDamage(tank);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the other tank's stats, so both tanks take the same amount from one impact.
    /// </summary>
    public void DealCollisionDamage(Initialization other)
    {
        GetComponent<Deaths>().DamageTank((other.velocityLast / other.maxSpeed - other.damageThreshold) * other.healthMax);
    }

    IEnumerator FlipWaitTime()
    {
        yield return new WaitForSeconds(3);
        // Righting starts only if the tank is still flipped and moving slower than 2 after three
        // seconds.
        if (isFlipped && tank.velocity < 2)
        {
            flippingOver = true;
        }
    }

    public void FixedUpdate()
    {
        // velocityLast is saved before velocity is refreshed, so it holds the previous step's
        // speed for OnCollisionStay.
        tank.velocityLast = tank.velocity;
        tank.velocity = tank.rb.velocity.magnitude;

        // Refreshed each step so changes to the tank's stats take effect at once.
        acceleration = tank.acceleration;
        maxSpeed = tank.maxSpeed;
        maxSteeringAngle = tank.turnRate;

        if (!tank.isDead)
        {
            // Handle the player movement if the player isn't using wheels
            if (tank.isPlayer && tank.tracks != GameControl.TrackParts.wheels)
            {
                // Loop through the list of trackInfos which contains the info needed to move.
                foreach (WheelInfos info in trackInfos)
                {
                    // Set the temporary variables to zero each fixed update
                    float leftTorque = 0;
                    float rightTorque = 0;

                    // If the player is hitting the forward key.
                    if (Input.GetKey(GameControl.gc.forward))
                    {
                        // Accelerate forward.
                        leftTorque += acceleration;
                        rightTorque += acceleration;

                        // If the player is also hitting left, make that track account for the forward/left input.
                        if (Input.GetKey(GameControl.gc.left))
                        {
                            drivingState = DrivingState.ForwardLeft;
                            // Forward + left gives left = a − a = 0 and right = a + a = 2a, capped
                            // below to a, so only the right track drives and the tank pivots left.
                            leftTorque -= acceleration;
                            rightTorque += acceleration;
                        }
                        // Otherwise if the player is hitting right, make that track account for the forward/right input.
                        else if (Input.GetKey(GameControl.gc.right))
                        {
                            drivingState = DrivingState.ForwardRight;
                            leftTorque += acceleration;
                            rightTorque -= acceleration;
                        }
                        // If the player ONLY hit forward, make both tracks accelerate forward.
                        else
                        {
                            drivingState = DrivingState.Forward;
                        }
                    }
                    // If the player is hitting the backward key.
                    else if (Input.GetKey(GameControl.gc.backward))
                    {
                        // Accelerate backward.
                        leftTorque -= acceleration;
                        rightTorque -= acceleration;

                        // If the player is also hitting left, make that track account for the backward/left input.
                        if (Input.GetKey(GameControl.gc.left))
                        {
                            drivingState = DrivingState.BackwardLeft;
                            // Backward + left gives left = −a + a = 0 and right = −2a, capped to
                            // −a, so only the right track reverses.
                            leftTorque += acceleration;
                            rightTorque -= acceleration;
                        }
                        // Otherwise if the player is hitting right, make that track account for the backward/right input.
                        else if (Input.GetKey(GameControl.gc.right))
                        {
                            drivingState = DrivingState.BackwardRight;
                            leftTorque -= acceleration;
                            rightTorque += acceleration;
                        }
                        // If the player ONLY hit backward, make both tracks accelerate backward.
                        else
                        {
                            drivingState = DrivingState.Backward;
                        }
                    }
                    // If the player hits the left key without hitting forward/backward, rotate to the left to simulate tank turning.
                    else if (Input.GetKey(GameControl.gc.left))
                    {
                        drivingState = DrivingState.Left;
                        // Left alone gives left = −a and right = +a, which spins the tank on the
                        // spot.
                        leftTorque -= acceleration;
                        rightTorque += acceleration;
                    }
                    // If the player hits the right key without hitting forward/backward, rotate to the right to simulate tank turning.
                    else if (Input.GetKey(GameControl.gc.right))
                    {
                        drivingState = DrivingState.Right;
                        leftTorque += acceleration;
                        rightTorque -= acceleration;
                    }

                    // If the player isn't hitting any keys, the tank will stop through autobraking
                    if (!Input.GetKey(GameControl.gc.forward)
                        && !Input.GetKey(GameControl.gc.backward)
                        && !Input.GetKey(GameControl.gc.left)
                        && !Input.GetKey(GameControl.gc.right))
                    {
                        // Full brake while no key is held; the handbrake block below sets the same
                        // values.
                        drivingState = DrivingState.Autobrake;
                        leftTorque = 0;
                        rightTorque = 0;
                        info.leftWheelCollider.motorTorque = 0;
                        info.rightWheelCollider.motorTorque = 0;
                        info.leftWheelCollider.brakeTorque = brakeStrength;
                        info.rightWheelCollider.brakeTorque = brakeStrength;                        
                    }

                    // When the player hits the handbrake, just make the wheels brake
                    if (Input.GetKey(GameControl.gc.handBrake))
                    {
                        drivingState = DrivingState.Handbrake;
                        // The torques are zeroed here, so the motorTorque assignment below applies
                        // 0 and the handbrake wins over any direction keys.
                        leftTorque = 0;
                        rightTorque = 0;
                        info.leftWheelCollider.motorTorque = 0;
                        info.rightWheelCollider.motorTorque = 0;
                        info.leftWheelCollider.brakeTorque = brakeStrength;
                        info.rightWheelCollider.brakeTorque = brakeStrength;
                    }
                    else
                    // If the player is hitting forwards/backwards/left/right, disable brakes
                    if (Input.GetKey(GameControl.gc.forward) || Input.GetKey(GameControl.gc.backward)
                        || Input.GetKey(GameControl.gc.left) || Input.GetKey(GameControl.gc.right))
                    {
                        info.leftWheelCollider.brakeTorque = 0;
                        info.rightWheelCollider.brakeTorque = 0;
                    }

                    // The following code just caps the acceleration so the tank doesn't move faster diagonally
                    // Does NOT affect top speed
                    if (leftTorque > acceleration)
                    {
                        leftTorque = acceleration;
                    }
                    else if (leftTorque < -acceleration)
                    {
                        leftTorque = -acceleration;
                    }

                    if (rightTorque > acceleration)
                    {
                        rightTorque = acceleration;
                    }
                    else if (rightTorque < -acceleration)
                    {
                        rightTorque = -acceleration;
                    }

                    // Check to see if the tank is going slower than the maximum speed. If true, give the wheels torque.
                    if (tank.velocity < maxSpeed)
                    {
                        info.leftWheelCollider.motorTorque = leftTorque;
                        info.rightWheelCollider.motorTorque = rightTorque;
                    }
                    // If we ARE at max forward speed, stop us from accelerating forward any more.
                    else if (transform.InverseTransformDirection(tank.rb.velocity).z >= tank.maxSpeed)
                    {
                        if (info.leftWheelCollider.motorTorque > 0)
                        {
                            info.leftWheelCollider.motorTorque = 0;
                        }
                        if (info.rightWheelCollider.motorTorque > 0)
                        {
                            info.rightWheelCollider.motorTorque = 0;
                        }
                    }
                    // Otherwise, if we are at max reverse speed, stop us from accelerating backward any more.
                    else if (-transform.InverseTransformDirection(tank.rb.velocity).z >= tank.maxSpeed)
                    {
                        if (info.leftWheelCollider.motorTorque < 0)
                        {
                            info.leftWheelCollider.motorTorque = 0;
                        }
                        if (info.rightWheelCollider.motorTorque < 0)
                        {
                            info.rightWheelCollider.motorTorque = 0;
                        }
                    }


                    // Position the colliders based on the tire collider's positions and rotations
                    info.leftWheelCollider.GetWorldPose(out Vector3 leftWheelPosition, out Quaternion leftWheelRotation);
                    info.rightWheelCollider.GetWorldPose(out Vector3 rightWheelPosition, out Quaternion rightWheelRotation);

                    info.leftWheelTransform.position = leftWheelPosition;
                    info.leftWheelTransform.rotation = leftWheelRotation;
                    info.rightWheelTransform.position = rightWheelPosition;
                    info.rightWheelTransform.rotation = rightWheelRotation;
                }
            }
            // If the player is using wheels
            else if (tank.isPlayer && !tank.paused && tank.tracks == GameControl.TrackParts.wheels)
            {
                foreach (WheelInfos info in wheelInfos)
                {
                    // Forward beats backward. tank.velocity is total speed, so at top speed either
                    // key gives zero torque, even one that would slow the tank.
                    if (Input.GetKey(GameControl.gc.forward))
                    {
                        if (tank.velocity < maxSpeed)
                        {
                            info.leftWheelCollider.motorTorque = acceleration;
                            info.rightWheelCollider.motorTorque = acceleration;
                        }
                        else
                        {
                            info.leftWheelCollider.motorTorque = 0;
                            info.rightWheelCollider.motorTorque = 0;
                        }
                    }
                    else if (Input.GetKey(GameControl.gc.backward))
                    {
                        if (tank.velocity < maxSpeed)
                        {
                            info.leftWheelCollider.motorTorque = -acceleration;
                            info.rightWheelCollider.motorTorque = -acceleration;
                        }
                        else
                        {
                            info.leftWheelCollider.motorTorque = 0;
                            info.rightWheelCollider.motorTorque = 0;
                        }
                    }
                    else
                    {
                        // Neither forward nor backward held: coast with half brake.
                        info.leftWheelCollider.motorTorque = 0;
                        info.rightWheelCollider.motorTorque = 0;
                        info.leftWheelCollider.brakeTorque = brakeStrength / 2;
                        info.rightWheelCollider.brakeTorque = brakeStrength / 2;
                    }

                    // Only entries flagged steering turn; left uses a negative angle.
                    if(info.steering)
                    {
                        if (Input.GetKey(GameControl.gc.left))
                        {
                            info.leftWheelCollider.steerAngle = -maxSteeringAngle;
                            info.rightWheelCollider.steerAngle = -maxSteeringAngle;
                        }
                        else if (Input.GetKey(GameControl.gc.right))
                        {
                            info.leftWheelCollider.steerAngle = maxSteeringAngle;
                            info.rightWheelCollider.steerAngle = maxSteeringAngle;
                        }
                        else
                        {
                            info.leftWheelCollider.steerAngle = 0;
                            info.rightWheelCollider.steerAngle = 0;
                        }
                    }

                    // With no key held, the quarter brake replaces the half brake set above.
                    // Steering alone keeps the half brake.
                    if (!Input.GetKey(GameControl.gc.forward)
                        && !Input.GetKey(GameControl.gc.backward)
                        && !Input.GetKey(GameControl.gc.left)
                        && !Input.GetKey(GameControl.gc.right))
                    {
                        info.leftWheelCollider.motorTorque = 0;
                        info.rightWheelCollider.motorTorque = 0;
                        info.leftWheelCollider.brakeTorque = brakeStrength / 4;
                        info.rightWheelCollider.brakeTorque = brakeStrength / 4;
                    }

                    // Only forward or backward releases the brakes; left or right alone does not.
                    if (Input.GetKey(GameControl.gc.handBrake))
                    {
                        info.leftWheelCollider.motorTorque = 0;
                        info.rightWheelCollider.motorTorque = 0;
                        info.leftWheelCollider.brakeTorque = brakeStrength;
                        info.rightWheelCollider.brakeTorque = brakeStrength;
                    }
                    else if (Input.GetKey(GameControl.gc.forward) || Input.GetKey(GameControl.gc.backward))
                    {
                        info.leftWheelCollider.brakeTorque = 0;
                        info.rightWheelCollider.brakeTorque = 0;
                    }

                    
                    // Position the colliders
                    info.leftWheelCollider.GetWorldPose(out Vector3 leftWheelPosition, out Quaternion leftWheelRotation);
                    info.rightWheelCollider.GetWorldPose(out Vector3 rightWheelPosition, out Quaternion rightWheelRotation);

                    info.leftWheelTransform.position = leftWheelPosition;
                    info.leftWheelTransform.rotation = leftWheelRotation;
                    info.rightWheelTransform.position = rightWheelPosition;
                    info.rightWheelTransform.rotation = rightWheelRotation;
                }
            }
            // If the player not already using wheels, apply brakes
            else if (tank.tracks != GameControl.TrackParts.wheels)
            {
                foreach (WheelInfos info in trackInfos)
                {
                    info.leftWheelCollider.motorTorque = 0;
                    info.rightWheelCollider.motorTorque = 0;
                    info.leftWheelCollider.brakeTorque = brakeStrength / 10;
                    info.rightWheelCollider.brakeTorque = brakeStrength / 10;

                    info.leftWheelCollider.GetWorldPose(out Vector3 leftWheelPosition, out Quaternion leftWheelRotation);
                    info.rightWheelCollider.GetWorldPose(out Vector3 rightWheelPosition, out Quaternion rightWheelRotation);

                    info.leftWheelTransform.position = leftWheelPosition;
                    info.leftWheelTransform.rotation = leftWheelRotation;
                    info.rightWheelTransform.position = rightWheelPosition;
                    info.rightWheelTransform.rotation = rightWheelRotation;
                }
            }
            // Otherwise, the player is already using wheels, so apply brakes
            else if (tank.tracks == GameControl.TrackParts.wheels)
            {
                foreach (WheelInfos info in wheelInfos)
                {
                    info.leftWheelCollider.motorTorque = 0;
                    info.rightWheelCollider.motorTorque = 0;
                    info.leftWheelCollider.brakeTorque = brakeStrength / 10;
                    info.rightWheelCollider.brakeTorque = brakeStrength / 10;

                    info.leftWheelCollider.GetWorldPose(out Vector3 leftWheelPosition, out Quaternion leftWheelRotation);
                    info.rightWheelCollider.GetWorldPose(out Vector3 rightWheelPosition, out Quaternion rightWheelRotation);

                    info.leftWheelTransform.position = leftWheelPosition;
                    info.leftWheelTransform.rotation = leftWheelRotation;
                    info.rightWheelTransform.position = rightWheelPosition;
                    info.rightWheelTransform.rotation = rightWheelRotation;
                }
            }
        }
        // Reset the tank if the player falls off the map
        if (transform.position.y < -resetHeight)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.position = new Vector3(0, 1, 0);
        }
        // Lets the next physics step's collisions deal damage again.
        canCollide = true;
    }

    /// <summary>
    /// Destroys the collider objects of the layout in use, with Destroy taking effect at the end of
    /// the frame. It then turns on the MeshColliders of the visible wheels so they still collide.
    /// </summary>
    public void DestoryWheels()
    {
        if (tank.tracks != GameControl.TrackParts.wheels)
        {
            foreach (var wheel in trackInfos)
            {
                Destroy(wheel.leftWheelCollider.gameObject);
                Destroy(wheel.rightWheelCollider.gameObject);
                wheel.leftWheelTransform.GetComponent<MeshCollider>().enabled = true;
                wheel.rightWheelTransform.GetComponent<MeshCollider>().enabled = true;
            }
        }
        else
        {
            foreach (var wheel in wheelInfos)
            {
                Destroy(wheel.leftWheelCollider.gameObject);
                Destroy(wheel.rightWheelCollider.gameObject);
                wheel.leftWheelTransform.GetComponent<MeshCollider>().enabled = true;
                wheel.rightWheelTransform.GetComponent<MeshCollider>().enabled = true;
            }
        }
    }
    #endregion
}

/// <summary>
/// Serializable so both lists can be edited in the inspector. Each entry pairs a left and right
/// WheelCollider with their visible transforms, and steering is read only in the wheeled branch.
/// </summary>
[Serializable]
public class WheelInfos
{
    public WheelCollider leftWheelCollider;
    public WheelCollider rightWheelCollider;
    public Transform leftWheelTransform;
    public Transform rightWheelTransform;
    public bool steering;
}

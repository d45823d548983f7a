/*
 * Resists body roll by comparing how far a left and right wheel's suspension is extended each
 * physics step. It then pushes the tank's rigidbody in opposite directions at the two wheel
 * positions, with force in proportion to the difference.
 */
using UnityEngine;

public class AntiRollBar : MonoBehaviour
{
    public Initialization tank;
    public WheelCollider WheelL;
    public WheelCollider WheelR;
    public float AntiRoll = 10000.0f;

    public void FixedUpdate()
    {
        WheelHit hit;
        // A wheel that is not touching ground keeps travel 1, which counts it as fully extended.
        float travelL = 1.0f;
        float travelR = 1.0f;

        if (WheelL != null && WheelR != null)
        {
            bool groundedL = WheelL.GetGroundHit(out hit);
            if (groundedL)
            {
                // The hit point's depth below the wheel centre, minus the radius, divided by
                // suspensionDistance: 0 means fully compressed and 1 fully extended.
                travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;
            }

            bool groundedR = WheelR.GetGroundHit(out hit);
            if (groundedR)
            {
                travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;
            }

            // With travelL 0.2, travelR 0.6 and AntiRoll 10000, the result is -4000. The left
            // wheel position then gets +4000 along its up axis and the right gets -4000.
            var antiRollForce = (travelL - travelR) * AntiRoll;


            // The non-short-circuit OR still needs only one grounded wheel before both forces are
            // applied.
            if (groundedL | groundedR)
            {
                tank.GetComponent<Rigidbody>().AddForceAtPosition(WheelL.transform.up * -antiRollForce, WheelL.transform.position);
                tank.GetComponent<Rigidbody>().AddForceAtPosition(WheelR.transform.up * antiRollForce, WheelR.transform.position);
            }
        }
    }
}

/*
 * Slides this object along moveAxis while open is true and back while it is false, keeping
 * distanceTraveled between 0 and travelDistance so the door stops at either end.
 */
using UnityEngine;

public class ElevatorDoor : MonoBehaviour
{
    public Vector3 moveAxis = new Vector3(1, 0, 0);
    public bool open;
    public float travelDistance = 10f;
    public float timeModifier = 1f;
    float distanceTraveled;

    void Update()
    {
        if(open == true && distanceTraveled < travelDistance)
        {
            // Covers travelDistance per second scaled by timeModifier; Min trims the last frame,
            // e.g. 0.3 left yields 0.3, not a full step, so the door never passes its end.
            float step = Mathf.Min(travelDistance * Time.deltaTime * timeModifier, travelDistance - distanceTraveled);
            transform.position = transform.position + (step * moveAxis);
            distanceTraveled = distanceTraveled + step;
        }
        else if(open == false && distanceTraveled > 0)
        {
            float step = Mathf.Min(travelDistance * Time.deltaTime * timeModifier, distanceTraveled);
            transform.position = transform.position - (step * moveAxis);
            distanceTraveled = distanceTraveled - step;
        }
    }
}

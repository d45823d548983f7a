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
            transform.position = transform.position + (travelDistance * Time.deltaTime * timeModifier * moveAxis);
            distanceTraveled = distanceTraveled + (travelDistance * Time.deltaTime * timeModifier);
        }
        else if(open == false && distanceTraveled > 0)
        {
            transform.position = transform.position - (travelDistance * Time.deltaTime * timeModifier * moveAxis);
            distanceTraveled = distanceTraveled - (travelDistance * Time.deltaTime * timeModifier);
        }
    }
}

/*
 * Loops a turret-turn sound through the tank's audio controller while its barrel rotates, and
 * stops the sound when the barrel holds still or the tank is dead.
 */
using UnityEngine;

public class TurretExtras : MonoBehaviour
{
    private Initialization tank;
    private Vector3 oldBarrelRot;

    private void Start()
    {
        tank = GetComponent<Initialization>();
    }

    private void Update()
    {
        if (tank.isDead == true)
        {
            if (tank.audioController.IsPlaying("turret_turn") == true)
            {
                tank.audioController.StopSound("turret_turn");
            }
        }
        else
        {
            // The barrel counts as turning when its local x or y angle has moved at least 0.03
            // degrees since the previous frame; on the first frame the comparison is against zero.
            if (Mathf.Abs(oldBarrelRot.x - tank.barrelObject.transform.localEulerAngles.x) >= 0.03f || Mathf.Abs(oldBarrelRot.y - tank.barrelObject.transform.localEulerAngles.y) >= 0.03f)
            {
                if (tank.audioController.IsPlaying("turret_turn") == false)
                {
                    tank.audioController.PlaySound("turret_turn", true);
                }
            }
            else
            {
                if (tank.audioController.IsPlaying("turret_turn") == true)
                {
                    tank.audioController.StopSound("turret_turn");
                }
            }
            oldBarrelRot = tank.barrelObject.transform.localEulerAngles;
        }
    }
}

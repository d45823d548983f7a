/*
 * Plays the scrap impact sound on every collision, when an audio controller is assigned.
 */
using UnityEngine;

public class CollisionSounds : MonoBehaviour
{
    public AudioController audioController;
    public float pitch = 1f;
	
	private void OnCollisionEnter(Collision other)
    {
        if(audioController)
        {
            audioController.PlaySound("scrap_impact", true);
        }
    }
}

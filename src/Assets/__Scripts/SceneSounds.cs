/*
 * Plays the "forest" sound through the AudioController on the same object at start when scene is 0
 * or 1.
 */
using UnityEngine;

public class SceneSounds : MonoBehaviour
{
    [Tooltip("-1 = Don't play sounds\n0 = Main menu\n1 = Firing Range\n2 = Tower of Turrets")]
    public int scene = -1;

    void Start()
    {
        if (scene == 0 || scene == 1)
        {
            GetComponent<AudioController>().PlaySound("forest");
        }
    }
}

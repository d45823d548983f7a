/*
 * Recolors a tank's parts to the friendly blue or hostile red palette. Setting setColor triggers
 * one recolor on the next Update; ChangeColor picks the team's three shades and ColorSwap maps
 * each part's materials onto them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TankColorSwap : MonoBehaviour
{
    public bool friendly, setColor;
    Initialization tank;

    void Update()
    {
        if (setColor)
        {
            ChangeColor(friendly);
            // Cleared so the recolor runs once per request rather than every frame.
            setColor = false;
        }
    }
    public void ChangeColor(bool isFriendly)
    {
        // ColorSwap reads tank.partList, so calling ChangeColor first is what gives it a tank.
        tank = GetComponent<Initialization>();
        if (isFriendly)
        {
            ColorSwap(GameControl.gc.blueLight, GameControl.gc.blueMid, GameControl.gc.blueDark);
        }
        else
        {
            ColorSwap(GameControl.gc.redLight, GameControl.gc.redMid, GameControl.gc.redDark);
        }
    }

    public void ColorSwap(Material matLight, Material matMid, Material matDark)
    {
        foreach(GameObject part in tank.partList)
        {
            // Slots keep their index, so a part with [neutralDark, blueLight] becomes [redDark,
            // redLight] when set hostile.
            List<Material> partMaterial = new List<Material>(); // Weird roundabout way of defining the material for objects with multiple materials

            for (int i = 0; i < part.GetComponent<Renderer>().sharedMaterials.Length; i++)
            {
                Material mat = part.GetComponent<Renderer>().sharedMaterials[i];

                if(mat == GameControl.gc.neutralDark || mat == GameControl.gc.blueDark || mat == GameControl.gc.redDark)
                {
                    partMaterial.Add(matDark);
                }
                else if (mat == GameControl.gc.neutralMid || mat == GameControl.gc.blueMid || mat == GameControl.gc.redMid)
                {
                    partMaterial.Add(matMid);
                }
                else if (mat == GameControl.gc.neutralLight || mat == GameControl.gc.blueLight || mat == GameControl.gc.redLight)
                {
                    partMaterial.Add(matLight);
                }
                else
                {
                    // Materials outside the nine palette entries are kept unchanged in their slot.
                    Debug.LogWarning("Color swap could not find color " + mat + " in blue/red/neutral light/mid/dark");
                    partMaterial.Add(mat);
                }
            }
            // The new list replaces the renderer's whole material array.
            part.GetComponent<Renderer>().sharedMaterials = partMaterial.ToArray();
        }
    }
}

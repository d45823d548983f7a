/*
 * Fills a weapon info panel from an entry of the weapon list chosen by index. It shows the sprite,
 * name, description and coloured frames, one or two damage ranges, the projectile count and, when
 * a cost label is assigned, the xp and sine cost. A debug toggle in Update allows a refresh from
 * the inspector.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponInfo : MonoBehaviour
{
    [Header("Objects")]
    public Image weaponImage;
    public TextMeshProUGUI weaponName;
    public TextMeshProUGUI weaponStats;
    public TextMeshProUGUI weaponDescription;
    public TextMeshProUGUI xpCost;
    public Image weaponFrame;
    public Image border;

    [Header("Debug")]
    public int weapon = -1;
    public int newWeapon;
    public bool updateStats;
    private int splitDamage;
    private int explodeBounces;
    WeaponBasic wepRef;

    public void UpdateWeapon(int newWeapon)
    {
        // Asking for the index already shown does nothing, so repeated right presses on one button
        // do not rebuild the text.
        if (newWeapon != weapon)
        {
            weapon = newWeapon;
            wepRef = GameControl.gc.WeaponList[weapon].GetComponent<WeaponBasic>();
            weaponImage.sprite = wepRef.image;
            weaponName.text = wepRef.weaponName;
            weaponDescription.text = wepRef.description;
            GameControl.ColorWeaponFrame(newWeapon, weaponFrame);
            GameControl.ColorWeaponFrame(newWeapon, border);


            // Each damage range pairs a value from the first list with one from the second, at
            // indexes 0 and 1. A component is shown only when its value in the second list is
            // non-zero, and the second one is drawn in grey.
            List<float> splitDmg = GameControl.gc.DmgCalc(wepRef, 1);
            List<float> damage = GameControl.gc.DmgCalc(wepRef, 2);
            weaponStats.text = "Damage Range:\n";
            if(damage[0] != 0)
            {
                weaponStats.text += splitDmg[0] + "-" + damage[0];
            }
            if(damage[0] != 0 && damage[1] != 0)
            {
                weaponStats.text += " + ";
            }
            if (damage[1] != 0)
            {
                weaponStats.text += "<color=#CCCCCC>" + splitDmg[1] + "-" + damage[1] + "</color>";
            }
            // When both components are zero the damage line stays empty, and an error is logged
            // with the weapon index.
            if (damage[0] == 0 && damage[1] == 0)
            {
                Debug.LogError("No damage was found for weapon pos " + newWeapon);
            }
            weaponStats.text += "\nTotal Projectiles: " + GameControl.gc.ProjCount(wepRef);
            // The cost label is optional, so panels without one skip the cost text.
            if (xpCost != null)
            {
                if (wepRef.sinesRequired > 0)
                {
                    xpCost.text = wepRef.xpRequired + "xp " + wepRef.sinesRequired + "§";
                }
                else
                {
                    xpCost.text = wepRef.xpRequired + "xp";
                }
            }
        }
    }

    void Update()
    {
        // Setting updateStats in the inspector forces UpdateWeapon(newWeapon) once, and the flag
        // clears itself.
        if(updateStats == true)
        {
            updateStats = false;
            UpdateWeapon(newWeapon);
        }
    }
}

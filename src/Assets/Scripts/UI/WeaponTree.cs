using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;

public class WeaponTree : MonoBehaviour
{
    public int tree; // First number, aka [hundreds] of weapons [tens] [ones] [spacing]
    public List<GameObject> weaponButtons; // Holds all the buttons for weapons in the tree
    public TextMeshProUGUI treeName;  // Holds the name that displays the weapon tree
    public TextMeshProUGUI treeXP;
    public TextMeshProUGUI lockLevel;
    [SerializeField] private List<GameObject> weapons; // Holds all the finalized weapons with the correct [tens] & [ones] so not mixed up
    private WeaponBasic wep; // Holds weapon info while setting up tree

    private void Start()
    {
        // Store weapons list in this to sort
        foreach (GameObject w in GameControl.gc.WeaponList)
        {
            // Checks to see which weapons to add based off of the weapon tree number
            // Incase weapon tree number is higher than 9, 99 then removes a 0 and formatting issues
            if (tree < 10 && w.name.Contains("[00" + tree))
                weapons.Add(w);
            else if (tree < 100 && w.name.Contains("[0" + tree))
                weapons.Add(w);
            else if (w.name.Contains("[" + tree))
                weapons.Add(w);
        }
        // Sorts list of weapons based off their weapon number ending with the first weapon count
        weapons = weapons.OrderBy(x => x.name).ToList();
        // Updates the lock level and name texts of the tree
        lockLevel.text = "LVL " + weapons[0].GetComponent<WeaponBasic>().levelRequired;
        treeName.text = weapons[0].GetComponent<WeaponBasic>().weaponName;
        // Sets up all the weapon images & colors appropriately
        UpdateWeapons();
    }

    // Updates the weapons on the tree that appear when opening the tree panel
    public void UpdateWeapons()
    {
        // Ensures that the weapon tree gets unlocked when you reach enough of a level. Also unlocks the 1st weapon in the tree
        if(weapons[0].GetComponent<WeaponBasic>().levelRequired <= GameControl.gc.GetComponent<SaveInfo>().level)
        {
            lockLevel.transform.parent.parent.gameObject.SetActive(false);
            GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(weapons[0].name)] = true;
        }
        else lockLevel.transform.parent.parent.gameObject.SetActive(true);
        // Sets up all the weapon images and frames properly
        treeXP.text = GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1] + " xp";
        for (int w = 0; w < weapons.ToArray().Length; w++)
        {
            wep = weapons[w].GetComponent<WeaponBasic>();
            GameControl.ColorWeaponFrame(GameControl.FindWeaponNumber(wep.transform.name), weaponButtons[w].transform.Find("Frame").GetComponent<Image>());
            // Update texts based off what text is in the given slot
            if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(wep.transform.name)] == true && wep.xpRequired > 0)
                weaponButtons[w].transform.Find("xp").GetComponent<TextMeshProUGUI>().text = "|\nV"; // Sets up the text for if weapon is owned
            else if (wep.xpRequired > 0 && wep.sinesRequired <= 0)
                weaponButtons[w].transform.Find("xp").GetComponent<TextMeshProUGUI>().text = wep.xpRequired.ToString(); // Sets up the text for the amount of xp needed for next weapon
            else if(wep.sinesRequired > 0)
                weaponButtons[w].transform.Find("xp").GetComponent<TextMeshProUGUI>().text = wep.xpRequired + " | " + wep.sinesRequired + "§"; // Sets up the text for both xp & sines
            wep.image = weaponButtons[w].transform.Find("Image").GetComponent<Image>().sprite;
        }
    }
}

/*
 * Handles one research-tree weapon button. Start works out the weapon's code from the parent
 * object's name and the tree number, and also the code of the weapon just before it in the same
 * chain. A left press checks whether the weapon may be researched and, if so, takes copies of the
 * tree's xp and sines and the weapon's costs. Update then counts those copies down every frame
 * while the button is held. Saved data changes only when both costs reach zero. A right press
 * opens the shared info panel, and releasing the right button hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class WeaponButtons : MonoBehaviour, IPointerDownHandler
{
    public GameObject weaponInfo;
    public bool unlocking;
    public int lvlReq;
    public float xp;
    public float xpCost;
    public int initialXPCost;
    public float sines;
    public float sineCost;
    public int initialSineCost;
    public int tree;
    public string weaponCode;
    public string previousWeaponCode;
    public int weaponPos;
    public bool previousUnlock;
    AudioController audioController;

    // Start is called before the first frame update
    void Start()
    {
        // Looks the controller up by its name under the scene root, so it must be named
        // "AudioController" there.
        audioController = transform.root.Find("AudioController").GetComponent<AudioController>();
        tree = transform.parent.parent.GetComponent<WeaponTree>().tree;
        // Pads the tree number to three digits before putting it in place of "###": tree 7 gives
        // "007", 42 gives "042" and 120 gives "120".
        if (tree < 10)
        {
            weaponCode = this.transform.parent.name.Replace("###", "00" + tree);
        }
        else if (tree < 100)
        {
            weaponCode = this.transform.parent.name.Replace("###", "0" + tree);
        }
        else
        {
            weaponCode = this.transform.parent.name.Replace("###", "" + tree);
        }
        weaponPos = GameControl.FindWeaponNumber(weaponCode);
        lvlReq = GameControl.gc.WeaponList[weaponPos].GetComponent<WeaponBasic>().levelRequired;
        // Lowers the single digit at index 5 by one and keeps the rest of the code, so a code with
        // '3' there has a previous code with '2' there.
        previousWeaponCode = weaponCode.Substring(0, 5) + ((int.Parse(weaponCode.Substring(5, 1))) - 1) + weaponCode.Substring(6);
        // The info panel is found by name five parents up, so it depends on how deeply this button
        // sits in the hierarchy.
        weaponInfo = this.transform.parent.parent.parent.parent.parent.Find("Weapon Info").gameObject;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            previousUnlock = false;
            // A digit of 1 or less on the previous code treats this weapon as first in its chain,
            // so only the player level decides.
            if(int.Parse(previousWeaponCode.Substring(5, 1)) <= 1)
            {
                if(GameControl.gc.WeaponList[weaponPos].GetComponent<WeaponBasic>().levelRequired <= GameControl.gc.GetComponent<SaveInfo>().level)
                {
                    previousUnlock = true;
                }
                else
                {
                    previousUnlock = false;
                }
            }
            else if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(previousWeaponCode)])
            {
                if (GameControl.gc.WeaponList[weaponPos].GetComponent<WeaponBasic>().levelRequired <= GameControl.gc.GetComponent<SaveInfo>().level)
                {
                    previousUnlock = true;
                }
                else
                {
                    previousUnlock = false;
                }
            }


            // An unlock starts only for a weapon not yet researched. The current balances and
            // costs are copied into fields, and only those copies drain.
            if (!GameControl.gc.GetComponent<SaveInfo>().weaponResearch[weaponPos] && previousUnlock)
            {
                unlocking = true;
                xp = GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1];
                xpCost = GameControl.gc.WeaponList[weaponPos].GetComponent<WeaponBasic>().xpRequired;
                // The rounded starting costs are the drain rates per second, and they are also the
                // amounts taken from saved data once the unlock finishes.
                initialXPCost = Mathf.RoundToInt(xpCost);
                sines = GameControl.gc.GetComponent<SaveInfo>().sines;
                sineCost = GameControl.gc.WeaponList[weaponPos].GetComponent<WeaponBasic>().sinesRequired;
                initialSineCost = Mathf.RoundToInt(sineCost);
            }
        }
        else if(eventData.button == PointerEventData.InputButton.Right)
        {
            weaponInfo.SetActive(true);
            weaponInfo.GetComponent<WeaponInfo>().UpdateWeapon(weaponPos);
        }
    }

    void Update()
    {
        // Releasing the right button anywhere hides the panel that a right press on any button
        // opened.
        if(Input.GetMouseButtonUp(1))
        {
            weaponInfo.SetActive(false);
        }

        // Releasing the left button cancels the unlock. Saved xp and sines are still unchanged,
        // because only local copies were drained.
        if (Input.GetMouseButtonUp(0) && unlocking)
        {
            unlocking = false;
            this.transform.parent.parent.GetComponent<WeaponTree>().UpdateWeapons();
            audioController.StopSound("researchTree_unlocking");
        }

        if (unlocking)
        {
            if (xp > 0 && xpCost > 0)
            {
                if(!audioController.IsPlaying("researchTree_unlocking"))
                {
                    audioController.PlaySound("researchTree_unlocking", false);
                }
                // Both values fall by the full cost per second, so paying a cost takes about one
                // second of holding. For example, a cost of 200 drops by 2 in a 0.01 s frame.
                xp -= (initialXPCost * Time.deltaTime);
                xpCost -= (initialXPCost * Time.deltaTime);
                this.transform.parent.parent.Find("Tree XP").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xp) + " xp";
                if (initialSineCost > 0)
                {
                    this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
                }
                else
                {
                    this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = "" + Mathf.RoundToInt(xpCost);
                }
            }
            else if(xp < 0)
            {
                audioController.StopSound("researchTree_unlocking");
                xpCost = initialXPCost - GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1];
                xp = 0;
                this.transform.parent.parent.Find("Tree XP").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xp) + " xp";
                if (initialSineCost > 0)
                {
                    this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
                }
                else
                {
                    this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = "" + Mathf.RoundToInt(xpCost);
                }
            }
            else if(xpCost < 0)
            {
                xpCost = 0;
                xp = GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1] - initialXPCost;
                this.transform.parent.parent.Find("Tree XP").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xp) + " xp";
                if (initialSineCost > 0)
                {
                    this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
                }
                else
                {
                    this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = "" + Mathf.RoundToInt(xpCost);
                }
            }


            // Sines drain the same way. When the sine cost is zero, none of the branches matches,
            // and sineCost stays 0 so it does not block completion.
            if (sines > 0 && sineCost > 0)
            {
                sines -= (initialSineCost * Time.deltaTime);
                sineCost -= (initialSineCost * Time.deltaTime);
                this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
            }
            else if(sines < 0)
            {
                sineCost = initialSineCost - GameControl.gc.GetComponent<SaveInfo>().sines;
                sines = 0;
                this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
            }
            else if (sineCost < 0)
            {
                sineCost = 0;
                sines = GameControl.gc.GetComponent<SaveInfo>().sines - initialSineCost;
                this.transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
            }

            // The exact zero tests are reached only through the clamps above, or when a cost
            // started at zero.
            if (xpCost == 0 && sineCost == 0)
            {
                audioController.PlaySound("researchTree_unlocked", false);
                unlocking = false;
                // Commits the purchase by taking the rounded starting costs from saved data,
                // marking the weapon researched and saving, and then asks the tree to refresh its
                // buttons.
                GameControl.gc.GetComponent<SaveInfo>().treeXP[tree-1] -= initialXPCost;
                GameControl.gc.GetComponent<SaveInfo>().weaponResearch[weaponPos] = true;
                GameControl.gc.GetComponent<SaveInfo>().sines -= initialSineCost;
                GameControl.gc.GetComponent<SaveInfo>().SaveStats();
                this.transform.parent.parent.GetComponent<WeaponTree>().UpdateWeapons();
            }
        }
    }
}

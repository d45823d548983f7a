/*
 * Lets the player choose tank parts from five dropdowns, previews the choice on a spinning display
 * tank with stat differences against the default tank prefab, and charges for any locked parts
 * that were picked. UpdatePrices does most of the work. It relabels the dropdown options with
 * prices and turns the selections into working equipped flags (or, on the first pass, sets the
 * dropdowns from the save). It then applies the loadout to the display tank, writes the stat
 * texts, and either shows a purchase button or saves. The handler keeps its own copies of the
 * unlocked and equipped flags from the SaveInfo on GameControl.gc: LoadLoadout copies them in and
 * SaveLoadout copies them back. Start must run before UpdatePrices or PurchaseLoadout, since both
 * read save.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Each dropdown's value serves as an index into the matching unlocked and equipped lists and as a
/// GameControl part enum value, so the option order must match both.
/// </summary>
public class LoadoutHandler : MonoBehaviour {
    /// <summary>
    /// Set from the inspector to rerun UpdatePrices on the next frame; Update clears it before the
    /// call, so it fires once per setting.
    /// </summary>
    public bool forceUpdate;

    [Header("Objects")]
    public TMP_Dropdown turretDD;
    public TMP_Dropdown barrelDD;
    public TMP_Dropdown armorDD;
    public TMP_Dropdown tracksDD;
    public TMP_Dropdown girdersDD;
    public TextMeshProUGUI purchaseText;
    public TextMeshProUGUI leftText;
    public TextMeshProUGUI centerText;
    public TextMeshProUGUI rightText;

    /// <summary>
    /// Working copies of the saved part flags, one bool per dropdown option; the code indexes
    /// tracks up to 2, girders, armor and turrets up to 3, and barrels up to 4. Changes reach the
    /// save only through SaveLoadout.
    /// </summary>
    public List<bool> tracksUnlocked;
    public List<bool> tracksEquipped;
    public List<bool> girdersUnlocked;
    public List<bool> girdersEquipped;
    public List<bool> armorUnlocked;
    public List<bool> armorEquipped;
    public List<bool> turretsUnlocked;
    public List<bool> turretsEquipped;
    public List<bool> barrelsUnlocked;
    public List<bool> barrelsEquipped;
    /// <summary>
    /// Total price of the selected parts that are still locked; rebuilt on each UpdatePrices call
    /// and spent by PurchaseLoadout.
    /// </summary>
    public int currentPrice;

    public GameObject displayTank;
    /// <summary>
    /// Stays true until the first UpdatePrices run that takes the restore branch; while it is set,
    /// every call restores the dropdowns from the save instead of reading them.
    /// </summary>
    bool loading = true;
    SaveInfo save;

    /// <summary>
    /// When initialStart is true or loading is still set, the dropdowns are synced from the saved
    /// equipped flags; otherwise the dropdown selections become the working equipped flags. Either
    /// way the display tank, stat texts and purchase button are refreshed afterwards.
    /// </summary>
    public void UpdatePrices(bool initialStart = false) {
        // Option 0 of each dropdown is never relabelled. Options 1 and up carry a price suffix
        // while their flag in save is false, so the labels change only after SaveLoadout has
        // written the working copies back.
        if(save.turretsUnlocked[1])
            turretDD.options[1].text = "Open";
        else
            turretDD.options[1].text = "Open (" + GameControl.gc.turretPrices[1] + "§)";
        if(save.turretsUnlocked[2])
            turretDD.options[2].text = "Destroyer";
        else
            turretDD.options[2].text = "Destroyer (" + GameControl.gc.turretPrices[2] + "§)";
        if(save.turretsUnlocked[3])
            turretDD.options[3].text = "Spaced";
        else
            turretDD.options[3].text = "Spaced (" + GameControl.gc.turretPrices[3] + "§)";
        if(save.barrelsUnlocked[1])
            barrelDD.options[1].text = "Smooth";
        else
            barrelDD.options[1].text = "Smooth (" + GameControl.gc.barrelPrices[1] + "§)";
        if(save.barrelsUnlocked[2])
            barrelDD.options[2].text = "Suppressed";
        else
            barrelDD.options[2].text = "Suppressed (" + GameControl.gc.barrelPrices[2] + "§)";
        if(save.barrelsUnlocked[3])
            barrelDD.options[3].text = "Braked";
        else
            barrelDD.options[3].text = "Braked (" + GameControl.gc.barrelPrices[3] + "§)";
        if(save.barrelsUnlocked[4])
            barrelDD.options[4].text = "Autocannon";
        else
            barrelDD.options[4].text = "Autocannon (" + GameControl.gc.barrelPrices[4] + "§)";
        if(save.armorUnlocked[1])
            armorDD.options[1].text = "Light";
        else
            armorDD.options[1].text = "Light (" + GameControl.gc.armorPrices[1] + "§)";
        if(save.armorUnlocked[2])
            armorDD.options[2].text = "Heavy";
        else
            armorDD.options[2].text = "Heavy (" + GameControl.gc.armorPrices[2] + "§)";
        if(save.armorUnlocked[3])
            armorDD.options[3].text = "Spaced";
        else
            armorDD.options[3].text = "Spaced (" + GameControl.gc.armorPrices[3] + "§)";
        if(save.tracksUnlocked[1])
            tracksDD.options[1].text = "Metal";
        else
            tracksDD.options[1].text = "Metal (" + GameControl.gc.trackPrices[1] + "§)";
        if(save.tracksUnlocked[2])
            tracksDD.options[2].text = "Wheels";
        else
            tracksDD.options[2].text = "Wheels (" + GameControl.gc.trackPrices[2] + "§)";
        if(save.girdersUnlocked[1])
            girdersDD.options[1].text = "Side Skirts";
        else
            girdersDD.options[1].text = "Side Skirts (" + GameControl.gc.girderPrices[1] + "§)";
        if(save.girdersUnlocked[2])
            girdersDD.options[2].text = "None";
        else
            girdersDD.options[2].text = "None (" + GameControl.gc.girderPrices[2] + "§)";
        if(save.girdersUnlocked[3])
            girdersDD.options[3].text = "Spaced";
        else
            girdersDD.options[3].text = "Spaced (" + GameControl.gc.girderPrices[3] + "§)";

        // Starts from zero so the total covers only the current selections; the restore branch
        // adds nothing, which leaves it at zero.
        currentPrice = 0;


        // In each category a locked selection adds its price and an unlocked one is equipped for
        // free; for an in-range value exactly one flag of that category ends up true. Option 0
        // never adds a price. Example: a locked turret 2 priced 300 plus an already unlocked
        // barrel 1 gives currentPrice 300.
        if(!initialStart && !loading) {
            if(turretDD.value == 0) {
                turretsEquipped[0] = true;
                turretsEquipped[1] = false;
                turretsEquipped[2] = false;
                turretsEquipped[3] = false;
            } else if(turretDD.value == 1 && !save.turretsUnlocked[1]) {
                currentPrice += GameControl.gc.turretPrices[1];
                turretsEquipped[0] = false;
                turretsEquipped[1] = true;
                turretsEquipped[2] = false;
                turretsEquipped[3] = false;
            } else if(turretDD.value == 2 && !save.turretsUnlocked[2]) {
                currentPrice += GameControl.gc.turretPrices[2];
                turretsEquipped[0] = false;
                turretsEquipped[1] = false;
                turretsEquipped[2] = true;
                turretsEquipped[3] = false;
            } else if(turretDD.value == 3 && !save.turretsUnlocked[3]) {
                currentPrice += GameControl.gc.turretPrices[3];
                turretsEquipped[0] = false;
                turretsEquipped[1] = false;
                turretsEquipped[2] = false;
                turretsEquipped[3] = true;
            } else if(turretDD.value == 1) {
                // Owned parts reach these branches because the matching locked check above was
                // false.
                turretsEquipped[0] = false;
                turretsEquipped[1] = true;
                turretsEquipped[2] = false;
                turretsEquipped[3] = false;
            } else if(turretDD.value == 2) {
                turretsEquipped[0] = false;
                turretsEquipped[1] = false;
                turretsEquipped[2] = true;
                turretsEquipped[3] = false;
            } else if(turretDD.value == 3) {
                turretsEquipped[0] = false;
                turretsEquipped[1] = false;
                turretsEquipped[2] = false;
                turretsEquipped[3] = true;
            }
            // Barrels follow the same pattern over five options, indexes 0 to 4.
            if(barrelDD.value == 0) {
                barrelsEquipped[0] = true;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 1 && !save.barrelsUnlocked[1]) {
                currentPrice += GameControl.gc.barrelPrices[1];
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = true;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 2 && !save.barrelsUnlocked[2]) {
                currentPrice += GameControl.gc.barrelPrices[2];
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = true;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 3 && !save.barrelsUnlocked[3]) {
                currentPrice += GameControl.gc.barrelPrices[3];
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = true;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 4 && !save.barrelsUnlocked[4]) {
                currentPrice += GameControl.gc.barrelPrices[4];
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = true;
            } else if(barrelDD.value == 1) {
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = true;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 2) {
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = true;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 3) {
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = true;
                barrelsEquipped[4] = false;
            } else if(barrelDD.value == 4) {
                barrelsEquipped[0] = false;
                barrelsEquipped[1] = false;
                barrelsEquipped[2] = false;
                barrelsEquipped[3] = false;
                barrelsEquipped[4] = true;
            }
            if(armorDD.value == 0) {
                armorEquipped[0] = true;
                armorEquipped[1] = false;
                armorEquipped[2] = false;
                armorEquipped[3] = false;
            } else if(armorDD.value == 1 && !save.armorUnlocked[1]) {
                currentPrice += GameControl.gc.armorPrices[1];
                armorEquipped[0] = false;
                armorEquipped[1] = true;
                armorEquipped[2] = false;
                armorEquipped[3] = false;
            } else if(armorDD.value == 2 && !save.armorUnlocked[2]) {
                currentPrice += GameControl.gc.armorPrices[2];
                armorEquipped[0] = false;
                armorEquipped[1] = false;
                armorEquipped[2] = true;
                armorEquipped[3] = false;
            } else if(armorDD.value == 3 && !save.armorUnlocked[3]) {
                currentPrice += GameControl.gc.armorPrices[3];
                armorEquipped[0] = false;
                armorEquipped[1] = false;
                armorEquipped[2] = false;
                armorEquipped[3] = true;
            } else if(armorDD.value == 1) {
                armorEquipped[0] = false;
                armorEquipped[1] = true;
                armorEquipped[2] = false;
                armorEquipped[3] = false;
            } else if(armorDD.value == 2) {
                armorEquipped[0] = false;
                armorEquipped[1] = false;
                armorEquipped[2] = true;
                armorEquipped[3] = false;
            } else if(armorDD.value == 3) {
                armorEquipped[0] = false;
                armorEquipped[1] = false;
                armorEquipped[2] = false;
                armorEquipped[3] = true;
            }
            // Tracks have three options, so only indexes 0 to 2 are touched.
            if(tracksDD.value == 0) {
                tracksEquipped[0] = true;
                tracksEquipped[1] = false;
                tracksEquipped[2] = false;
            } else if(tracksDD.value == 1 && !save.tracksUnlocked[1]) {
                currentPrice += GameControl.gc.trackPrices[1];
                tracksEquipped[0] = false;
                tracksEquipped[1] = true;
                tracksEquipped[2] = false;
            } else if(tracksDD.value == 2 && !save.tracksUnlocked[2]) {
                currentPrice += GameControl.gc.trackPrices[2];
                tracksEquipped[0] = false;
                tracksEquipped[1] = false;
                tracksEquipped[2] = true;
            } else if(tracksDD.value == 1) {
                tracksEquipped[0] = false;
                tracksEquipped[1] = true;
                tracksEquipped[2] = false;
            } else if(tracksDD.value == 2) {
                tracksEquipped[0] = false;
                tracksEquipped[1] = false;
                tracksEquipped[2] = true;
            }
            if(girdersDD.value == 0) {
                girdersEquipped[0] = true;
                girdersEquipped[1] = false;
                girdersEquipped[2] = false;
                girdersEquipped[3] = false;
            } else if(girdersDD.value == 1 && !save.girdersUnlocked[1]) {
                currentPrice += GameControl.gc.girderPrices[1];
                girdersEquipped[0] = false;
                girdersEquipped[1] = true;
                girdersEquipped[2] = false;
                girdersEquipped[3] = false;
            } else if(girdersDD.value == 2 && !save.girdersUnlocked[2]) {
                currentPrice += GameControl.gc.girderPrices[2];
                girdersEquipped[0] = false;
                girdersEquipped[1] = false;
                girdersEquipped[2] = true;
                girdersEquipped[3] = false;
            } else if(girdersDD.value == 3 && !save.girdersUnlocked[3]) {
                currentPrice += GameControl.gc.girderPrices[3];
                girdersEquipped[0] = false;
                girdersEquipped[1] = false;
                girdersEquipped[2] = false;
                girdersEquipped[3] = true;
            } else if(girdersDD.value == 1) {
                girdersEquipped[0] = false;
                girdersEquipped[1] = true;
                girdersEquipped[2] = false;
                girdersEquipped[3] = false;
            } else if(girdersDD.value == 2) {
                girdersEquipped[0] = false;
                girdersEquipped[1] = false;
                girdersEquipped[2] = true;
                girdersEquipped[3] = false;
            } else if(girdersDD.value == 3) {
                girdersEquipped[0] = false;
                girdersEquipped[1] = false;
                girdersEquipped[2] = false;
                girdersEquipped[3] = true;
            }
        } else {
            // Reloads the working lists, discarding any earlier unsaved selection, before the
            // dropdowns are synced to the save.
            LoadLoadout();
            // Each match overwrites the dropdown value, so if several flags were true the highest
            // true index would be selected.
            for(int i = 0; i < save.tracksEquipped.ToArray().Length; i++) {
                if(save.tracksEquipped[i]) {
                    tracksDD.value = i;
                }
            }
            for(int i = 0; i < save.girdersEquipped.ToArray().Length; i++) {
                if(save.girdersEquipped[i]) {
                    girdersDD.value = i;
                }
            }
            for(int i = 0; i < save.armorEquipped.ToArray().Length; i++) {
                if(save.armorEquipped[i]) {
                    armorDD.value = i;
                }
            }
            for(int i = 0; i < save.turretsEquipped.ToArray().Length; i++) {
                if(save.turretsEquipped[i]) {
                    turretDD.value = i;
                }
            }
            for(int i = 0; i < save.barrelsEquipped.ToArray().Length; i++) {
                if(save.barrelsEquipped[i]) {
                    barrelDD.value = i;
                }
            }

            // Cleared only here, so later calls without initialStart read the dropdowns instead of
            // the save.
            loading = false;
        }

        // The casts rely on each option's position in its dropdown equalling the part's enum
        // value.
        GameControl.TrackParts t = (GameControl.TrackParts)tracksDD.value;
        GameControl.GirderParts g = (GameControl.GirderParts)girdersDD.value;
        GameControl.ArmorParts a = (GameControl.ArmorParts)armorDD.value;
        GameControl.TurretParts ti = (GameControl.TurretParts)turretDD.value;
        GameControl.BarrelParts ba = (GameControl.BarrelParts)barrelDD.value;

        GameControl.SetLoadout(displayTank, t, g, a, ti, ba);
        // The same selections are copied onto the display tank's Initialization so SetStats works
        // from them.
        Initialization init = displayTank.GetComponent<Initialization>();
        init.tracks = t;
        init.girders = g;
        init.armorLevel = a;
        init.turret = ti;
        init.barrel = ba;
        GameControl.SetStats(init);

        // Baseline for the stat differences below, taken from the prefab and not from the display
        // tank.
        Initialization defInit = GameControl.gc.tankPrefab.GetComponent<Initialization>();

        // Percent change in max health to one decimal: 120 against 100 gives 20/100*1000 = 200,
        // rounded to 200, divided by 10 is 20, shown as +20%.
        float lHP = Mathf.RoundToInt((init.healthMax - defInit.healthMax) / (float)defInit.healthMax * 1000) / 10f;
        // Spread difference rounded to whole degrees; for example, 2.6 more than the prefab shows
        // as +3°.
        float cSpread = Mathf.RoundToInt((init.spread - defInit.spread));
        // Armor block is not compared with the prefab; an armorBlock of 0.25 shows as +25%.
        float aBlock = Mathf.RoundToInt(init.armorBlock * 100);
        // Damage modifier difference as a percent to one decimal: 1.15 against 1.0 gives 0.15*1000
        // = 150, then 15, shown as +15%.
        float cDMG = Mathf.RoundToInt((init.damageMod - defInit.damageMod) * 1000) / 10f;
        // Speed and reload use the raw difference rounded to one decimal: 0.34 gives 3.4, rounded
        // to 3, then 0.3.
        float rSpeed = Mathf.RoundToInt((init.maxSpeed - defInit.maxSpeed) * 10) / 10f;
        float itTime = Mathf.RoundToInt((init.reloadSpeed - defInit.reloadSpeed) * 10) / 10f;

        string healthSTR, spreadSTR, armorSTR, dmgSTR, speedSTR, timeSTR;
        // TextMeshPro rich-text color tags. An increase shows green for health, armor, damage and
        // speed, while spread and reload reverse the colors so an increase shows red.
        if(lHP > 0) healthSTR = "<color=green>+" + lHP + "%</color>";
        else if(lHP < 0) healthSTR = "<color=red>" + lHP + "%</color>";
        else healthSTR = "0%";

        if(cSpread > 0) spreadSTR = "<color=red>+" + cSpread + "°</color>";
        else if(cSpread < 0) spreadSTR = "<color=green>" + cSpread + "°</color>";
        else spreadSTR = "0°";

        // The zero case for armor prints "0" without a percent sign.
        if(aBlock > 0) armorSTR = "<color=green>+" + aBlock + "%</color>";
        else if(aBlock < 0) armorSTR = "<color=red>" + aBlock + "%</color>";
        else armorSTR = "0";

        if(cDMG > 0) dmgSTR = "<color=green>+" + cDMG + "%</color>";
        else if(cDMG < 0) dmgSTR = "<color=red>" + cDMG + "%</color>";
        else dmgSTR = "0%";

        if(rSpeed > 0) speedSTR = "<color=green>+" + rSpeed + "tm/s</color>";
        else if(rSpeed < 0) speedSTR = "<color=red>" + rSpeed + "tm/s</color>";
        else speedSTR = "0tm/s";

        if(itTime > 0) timeSTR = "<color=red>+" + itTime + "s</color>";
        else if(itTime < 0) timeSTR = "<color=green>" + itTime + "s</color>";
        else timeSTR = "0s";

        // Each text box holds two stats on separate lines.
        leftText.text = "Health: " + healthSTR + "\nSpread: " + spreadSTR;
        centerText.text = "ArmorB: " + armorSTR + "\nDmg: " + dmgSTR;
        rightText.text = "Speed: " + speedSTR + "\nReload: " + timeSTR;

        // The purchase button is the parent object of purchaseText. It is shown whenever any
        // locked part is selected.
        if(currentPrice > 0) {
            purchaseText.transform.parent.gameObject.SetActive(true);
            purchaseText.text = "Purchase: " + currentPrice + "§";
            // When the total exceeds save.sines, the button stays visible but cannot be clicked.
            if(currentPrice > save.sines) {
                purchaseText.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = false;
            } else {
                purchaseText.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        } else {
            // With nothing to buy, a non-initial call hides the button and saves the selection at
            // once, so choosing an owned part is persisted right away. The initial call neither
            // hides the button nor saves.
            if(!initialStart) {
                purchaseText.transform.parent.gameObject.SetActive(false);
                SaveLoadout();
                save.SaveStats();
            }
        }
    }

    /// <summary>
    /// Caches SaveInfo and then makes the initial pass. LoadLoadout runs here and again inside the
    /// restore branch, and both times it copies from save.
    /// </summary>
    void Start() {
        save = GameControl.gc.GetComponent<SaveInfo>();
        LoadLoadout();
        UpdatePrices(true);
    }

    /// <summary>
    /// Called from the purchase button. It unlocks every selected part that is still locked, spends
    /// currentPrice and saves. It then reruns UpdatePrices, which now finds no locked selection, so
    /// it drops the labels' prices, hides the button and saves again.
    /// </summary>
    public void PurchaseLoadout() {
        if(save.sines >= currentPrice) {

            // Each loop is bounded by the unlocked list's length and uses the same index into the
            // equipped list, so the paired lists must be the same length.
            for(int i = 0; i < tracksUnlocked.ToArray().Length; i++) {
                if(tracksEquipped[i] && !tracksUnlocked[i])
                    tracksUnlocked[i] = true;
            }
            for(int i = 0; i < girdersUnlocked.ToArray().Length; i++) {
                if(girdersEquipped[i] && !girdersUnlocked[i])
                    girdersUnlocked[i] = true;
            }
            for(int i = 0; i < armorUnlocked.ToArray().Length; i++) {
                if(armorEquipped[i] && !armorUnlocked[i])
                    armorUnlocked[i] = true;
            }
            for(int i = 0; i < turretsUnlocked.ToArray().Length; i++) {
                if(turretsEquipped[i] && !turretsUnlocked[i])
                    turretsUnlocked[i] = true;
            }
            for(int i = 0; i < barrelsUnlocked.ToArray().Length; i++) {
                if(barrelsEquipped[i] && !barrelsUnlocked[i])
                    barrelsUnlocked[i] = true;
            }
            // Deducts the total worked out by the most recent UpdatePrices call.
            save.sines -= currentPrice;

            SaveLoadout();

            save.SaveStats();
            UpdatePrices();
        } else {
            // Only logs; in this case nothing is unlocked, spent or saved.
            Debug.LogError("Somehow purchased without being able to.");
        }
    }


    /// <summary>
    /// Builds new lists, so editing the working flags leaves save's lists untouched until
    /// SaveLoadout.
    /// </summary>
    void LoadLoadout() {
        tracksUnlocked = new List<bool>(save.tracksUnlocked);
        tracksEquipped = new List<bool>(save.tracksEquipped);
        girdersUnlocked = new List<bool>(save.girdersUnlocked);
        girdersEquipped = new List<bool>(save.girdersEquipped);
        armorUnlocked = new List<bool>(save.armorUnlocked);
        armorEquipped = new List<bool>(save.armorEquipped);
        turretsUnlocked = new List<bool>(save.turretsUnlocked);
        turretsEquipped = new List<bool>(save.turretsEquipped);
        barrelsUnlocked = new List<bool>(save.barrelsUnlocked);
        barrelsEquipped = new List<bool>(save.barrelsEquipped);
    }
    /// <summary>
    /// Also copies into new lists, so later edits to the working flags do not reach the save before
    /// the next SaveLoadout.
    /// </summary>
    void SaveLoadout() {
        save.tracksUnlocked = new List<bool>(tracksUnlocked);
        save.tracksEquipped = new List<bool>(tracksEquipped);
        save.girdersUnlocked = new List<bool>(girdersUnlocked);
        save.girdersEquipped = new List<bool>(girdersEquipped);
        save.armorUnlocked = new List<bool>(armorUnlocked);
        save.armorEquipped = new List<bool>(armorEquipped);
        save.turretsUnlocked = new List<bool>(turretsUnlocked);
        save.turretsEquipped = new List<bool>(turretsEquipped);
        save.barrelsUnlocked = new List<bool>(barrelsUnlocked);
        save.barrelsEquipped = new List<bool>(barrelsEquipped);
    }

    void Update() {
        if(forceUpdate) {
            forceUpdate = false;
            UpdatePrices();
        }

        // Spins the preview about the Y axis at 15 degrees per second, scaled by frame time; X and
        // Z rotation are set to zero every frame.
        displayTank.transform.rotation = Quaternion.Euler(0, displayTank.transform.eulerAngles.y + 15 * Time.deltaTime, 0);
    }
}

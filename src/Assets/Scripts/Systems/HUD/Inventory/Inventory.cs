/*
 * Tracks how many of each weapon a tank holds and drives the weapon-picker screen. Counts live in
 * WeaponCount, indexed by weapon number in GameControl's WeaponList. Start sizes the array and
 * gives non-AI tanks their starting supply, while ResupplyWeapons and SupplyWeapons refill it by
 * game mode and by weighted random tier rolls. UpdateInventory rebuilds the screen from the counts
 * in rows of ten, sorted by tier. Update opens and closes the screen in either of two key styles,
 * scrolls it with three rows visible, writes the chosen weapon into Shooting, and handles the
 * resupply counter and the ReloadInventory and giveWeapons flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Setting this makes the next Update rebuild the screen once; the flag is cleared before the
    /// rebuild.
    /// </summary>
    public bool ReloadInventory = false;
    /// <summary>
    /// Indexed by weapon number; a count of 0 hides a weapon from the screen, and AI tanks hold -1
    /// in every entry after a resupply.
    /// </summary>
    public int[] WeaponCount;
    public bool open = false;
    /// <summary>
    /// A value of -1 means no pick; Update consumes a pick into Shooting and sets the value back to
    /// -1.
    /// </summary>
    public int hoverSelection = -1;
    public int clickSelection = -1;

    public GameObject inventoryScreen;
    public Transform inventoryList;

    /// <summary>
    /// scrollPos is the index of the top visible row. UpdateInventory sets scrollLimit to the row
    /// count minus 3, so with 5 rows scrollPos runs from 0 to 2, and with fewer than 4 rows the
    /// list cannot scroll.
    /// </summary>
    public int scrollPos = 0;
    public int scrollLimit;
    public int rows;
    [SerializeField]
    private List<GameObject> inventoryRows;

    [SerializeField]
    private GameObject inventoryWeaponPrefab;
    [SerializeField]
    private GameObject inventoryDividerPrefab;

    [Header("Give Weapons")]
    public bool giveWeapons = false;
    public int numberOfWeapons;
    public bool needResearch;

    [Header("Read Only")]
    public GameObject weaponInfo;

    //Private
    private int lastWepNum;
    private int lastWepTier;
    /// <summary>
    /// The Initialization on the same object, cached in Start; every method here reads it.
    /// </summary>
    private Initialization tank;

    /// <summary>
    /// Also zeroes the charged power in Shooting, so opening the screen mid-charge discards it; the
    /// cursor is freed for clicking slots.
    /// </summary>
    public void OpenInventory()
    {
        open = true;
        tank.inventoryOpen = true;
        inventoryScreen.SetActive(true);

        // Set cursor to unlocked and visable
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Remove any power that is added
        GetComponent<Shooting>().power = 0;

        // Update the inventory slots
        UpdateInventory();
    }

    /// <summary>
    /// Leaves the cursor as it is; each caller in Update locks and hides it again itself.
    /// </summary>
    public void CloseInventory()
    {
        open = false;
        tank.inventoryOpen = false;
        inventoryScreen.SetActive(false);
        weaponInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the screen from WeaponCount; every call destroys and recreates all slots and
    /// dividers.
    /// </summary>
    public void UpdateInventory()
    {
        //Scroll
        GameObject inventory = inventoryScreen.transform.Find("Background").Find("Item List").gameObject; //Get scrollRect's content
        // scrollLimit starts at -3 and gains 1 per row below, ending at the row count minus 3.
        inventoryRows.Clear();
        scrollLimit = -3;


        // Destroy is deferred to the end of the frame, so the old children still exist while the
        // new ones are created.
        foreach (Transform child in inventory.transform) //Destory every child
        {
            Destroy(child.gameObject);
        }


        List<GameObject> rowList = new List<GameObject>();

        // The loop runs over WeaponList's length, so WeaponCount must have at least that many
        // entries; any nonzero count, including -1, gets a slot.
        for (int i = 0; i < GameControl.gc.WeaponList.GetLength(0); i++)
        {
            if (WeaponCount[i] != 0)
            {
                GameObject obj = Instantiate(inventoryWeaponPrefab, inventory.transform);
                InventoryWeapon inv = obj.GetComponent<InventoryWeapon>();

                inv.weaponNumber = i;
                inv.weaponCount = WeaponCount[i];
                inv.weaponImage = GameControl.gc.WeaponList[i].GetComponent<WeaponBasic>().image;
                inv.weaponName = GameControl.gc.WeaponList[i].GetComponent<WeaponBasic>().weaponName;

                rowList.Add(obj);
            }
        }

        // Sorts highest tier first; OrderByDescending is stable, so weapons of the same tier keep
        // weapon-number order.
        rowList = rowList.OrderByDescending(w => GameControl.FindWeaponTier(w.GetComponent<InventoryWeapon>().weaponNumber)).ToList();

        // Each pass makes one divider row holding up to ten slots, so 23 weapons give rows of 10,
        // 10 and 3.
        for (int i = 0; i < rowList.Count; i = i + 10)
        {
            GameObject obj = Instantiate(inventoryDividerPrefab, inventory.transform);

            for (int j = 0; j < 10; j++)
            {
                if (i + j < rowList.Count)
                {
                    // Slots are spaced 75 apart from x -335.7, so the tenth sits at 339.3.
                    // SetParent keeps world position, so slots stay where placed and then move
                    // with the divider when it is positioned below.
                    rowList[i + j].transform.localPosition = new Vector3(-335.7f + 75 * j, 46f, 0);
                    rowList[i + j].transform.SetParent(obj.transform);
                }
            }

            // Row k sits at y -92.5 × (k + 1), the same 92.5 step the scroll code in Update moves
            // by; i / 10 is integer division.
            obj.transform.localPosition = new Vector3(0f, -92.5f * ((i / 10) + 1), 0f);
            inventoryRows.Add(obj);
            scrollLimit += 1;
        }
    }

    /// <summary>
    /// AI tanks get -1 in every entry and return. In the firing range every weapon is set to
    /// startingWeapons and both arguments are ignored. In Tower of Turrets the shot counter is
    /// reset and amuontResupplied random weapons are added; other modes change nothing.
    /// </summary>
    public void ResupplyWeapons(int amuontResupplied, int specificResupply = -1)
    {
        if (GetComponent<AIHandler>() != null && GetComponent<AIHandler>().isAI)
        {
            for (int i = 0; i < WeaponCount.GetLength(0); i++)
            {
                WeaponCount[i] = -1;
            }
            return;
        }

        if (GameControl.gc.gameMode == GameControl.GameModes.FiringRange)
        {
            for (int i = 0; i < WeaponCount.GetLength(0); i++)
            {
                WeaponCount[i] = GameControl.gc.startingWeapons;
            }
        }
        else if (GameControl.gc.gameMode == GameControl.GameModes.TowerOfTurrets) //Stat apply for TOT
        {
            tank.shotsUntilResupply = GameControl.gc.shotsPerResupply;
            SupplyWeapons(amuontResupplied);
        }
    }

    /// <summary>
    /// Adds weaponCount random weapons one at a time. Random.Range(0, 100) yields 0–99, so tiers 1
    /// to 5 come up with chances of 46, 25, 15, 10 and 4 percent, and a weapon is then chosen
    /// uniformly from that tier's list. The sound plays on every call, even when weaponCount is 0
    /// or less and nothing is added.
    /// </summary>
    public void SupplyWeapons(int weaponCount, bool haveToResearch = true, bool emitName = false)
    {
        tank.audioController.PlaySound("resupply", true);
        // A pick of an unresearched weapon is thrown away without lowering weaponCount, so the
        // loop ends only after weaponCount researched picks.
        if (haveToResearch)
        {
            while (weaponCount > 0)
            {
                int rand = Random.Range(0, 100);

                // The bounds are inclusive, so a roll of 45 still lands in tier 1 and 46 lands in
                // tier 2.
                if (rand <= 45)
                {
                    lastWepTier = 1;

                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier1.ToArray().Length);
                    if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(GameControl.gc.WeaponTier1[rand2])])
                    {
                        lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier1[rand2]);

                        weaponCount -= 1;
                        WeaponCount[lastWepNum] += 1;
                    }
                }
                else if (rand <= 70)
                {
                    lastWepTier = 2;

                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier2.ToArray().Length);
                    if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(GameControl.gc.WeaponTier2[rand2])])
                    {
                        lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier2[rand2]);

                        weaponCount -= 1;
                        WeaponCount[lastWepNum] += 1;
                    }
                }
                else if (rand <= 85)
                {
                    lastWepTier = 3;

                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier3.ToArray().Length);
                    if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(GameControl.gc.WeaponTier3[rand2])])
                    {
                        lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier3[rand2]);

                        weaponCount -= 1;
                        WeaponCount[lastWepNum] += 1;
                    }
                }
                else if (rand <= 95)
                {
                    lastWepTier = 4;

                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier4.ToArray().Length);
                    if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(GameControl.gc.WeaponTier4[rand2])])
                    {
                        lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier4[rand2]);

                        weaponCount -= 1;
                        WeaponCount[lastWepNum] += 1;
                    }
                }
                else
                {
                    lastWepTier = 5;
                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier5.ToArray().Length);
                    if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(GameControl.gc.WeaponTier5[rand2])])
                    {
                        lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier5[rand2]);

                        weaponCount -= 1;
                        WeaponCount[lastWepNum] += 1;
                    }
                }
            }
        }
        else
        {
            // Every roll counts here, so the loop runs exactly weaponCount times.
            while (weaponCount > 0)
            {
                int rand = Random.Range(0, 100);

                if (rand <= 45)
                {
                    lastWepTier = 1;
                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier1.ToArray().Length);
                    lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier1[rand2]);

                    weaponCount -= 1;
                    WeaponCount[lastWepNum] += 1;
                }
                else if (rand <= 70)
                {
                    lastWepTier = 2;
                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier2.ToArray().Length);
                    lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier2[rand2]);

                    weaponCount -= 1;
                    WeaponCount[lastWepNum] += 1;
                }
                else if (rand <= 85)
                {
                    lastWepTier = 3;
                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier3.ToArray().Length);
                    lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier3[rand2]);

                    weaponCount -= 1;
                    WeaponCount[lastWepNum] += 1;
                }
                else if (rand <= 95)
                {
                    lastWepTier = 4;
                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier4.ToArray().Length);
                    lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier4[rand2]);

                    weaponCount -= 1;
                    WeaponCount[lastWepNum] += 1;
                }
                else
                {
                    lastWepTier = 5;
                    int rand2 = Random.Range(0, GameControl.gc.WeaponTier5.ToArray().Length);
                    lastWepNum = GameControl.FindWeaponNumber(GameControl.gc.WeaponTier5[rand2]);

                    weaponCount -= 1;
                    WeaponCount[lastWepNum] += 1;
                }
            }
        }

        // Only the last pick is shown, so supplying several weapons names just one. The text
        // colour follows the tier, from grey for tier 1 to yellow with a point light for tier 5.
        if (emitName)
        {
            GameObject gameobject = Instantiate(tank.GetComponent<Deaths>().damageNumber);
            if (lastWepTier == 1)
                gameobject.GetComponent<TextMeshPro>().color = Color.HSVToRGB(0, 0, 0.75f);
            else if (lastWepTier == 2)
                gameobject.GetComponent<TextMeshPro>().color = Color.HSVToRGB(0.28f, 0.68f, 0.40f);
            else if (lastWepTier == 3)
                gameobject.GetComponent<TextMeshPro>().color = Color.HSVToRGB(0.58f, 1, 0.71f);
            else if (lastWepTier == 4)
                gameobject.GetComponent<TextMeshPro>().color = Color.HSVToRGB(0.78f, 0.74f, 0.54f);
            else
            {
                gameobject.GetComponent<TextMeshPro>().color = Color.HSVToRGB(0.15f, 1, 1);

                Light light = gameobject.AddComponent<Light>();
                light.type = LightType.Point;
                light.color = Color.HSVToRGB(0.15f, 1, 1);
                light.intensity = 3;
                light.shadows = LightShadows.Hard;
                light.range = 10;
            }

            // The name spawns two units above this tank.
            gameobject.transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
            gameobject.SetActive(true);
            gameobject.GetComponent<DamageNumber>().notDamage = true;
            // The damage field holds the tier here, with notDamage set, instead of an actual
            // damage value.
            gameobject.GetComponent<DamageNumber>().damage = lastWepTier;
            gameobject.GetComponent<DamageNumber>().timeScale = 4.5f;
            gameobject.GetComponent<TextMeshPro>().text = "+" + GameControl.gc.WeaponList[lastWepNum].GetComponent<WeaponBasic>().weaponName;
            // Random.Range(-6, 2) + 2 gives -4 to 3 on x and z, and the upward push is 2 or 3;
            // VelocityChange ignores mass.
            gameobject.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(Random.Range(-6, 2) + 2, Random.Range(2, 4), Random.Range(-6, 2) + 2), ForceMode.VelocityChange);
            gameobject.GetComponent<Rigidbody>().drag = 1f;
        }
    }

    /// <summary>
    /// AI tanks get only a zero-filled array sized to AIWeaponList and no starting supply. Non-AI
    /// tanks get one entry per WeaponList weapon and an initial resupply.
    /// </summary>
    void Start()
    {
        tank = GetComponent<Initialization>();

        if (GetComponent<AIHandler>() != null && GetComponent<AIHandler>().isAI)
        {
            WeaponCount = new int[GameControl.gc.AIWeaponList.Length];
            return;
        }

        WeaponCount = new int[GameControl.gc.WeaponList.Length];
        ResupplyWeapons(GameControl.gc.startingWeapons);
    }

    /// <summary>
    /// In "Press and Click" mode the key toggles the screen and a click picks a weapon. In any
    /// other mode the key is held, and releasing it picks the hovered weapon.
    /// </summary>
    void Update()
    {
        //Inventory open and close is handled here
        if (PlayerPrefs.GetString("Inventory Preference") == "Press and Click" && tank.isPlayer)
        {
            // Closing is always allowed; opening is blocked while paused or shooting, and the
            // scope is exited first.
            if (Input.GetKeyDown(GameControl.gc.inventory))
            {
                if (open)
                {
                    CloseInventory();

                    // Set cursor to locked and hidden
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                }
                else if (!tank.paused && !tank.isCurrentlyShooting)
                {
                    GetComponent<CameraControl>().ScopeOut();
                    OpenInventory();
                }
            }
            // A pending click becomes the Shooting weapon and closes the screen in the same frame.
            if (clickSelection != -1 && open)
            {
                GetComponent<Shooting>().weapon = clickSelection;
                clickSelection = -1;

                CloseInventory();
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
        else if (!tank.paused && tank.isPlayer)
        {
            // In this mode both the press and the release need the game unpaused and no shot in
            // progress.
            if (Input.GetKeyDown(GameControl.gc.inventory) && !tank.isCurrentlyShooting)
            {
                GetComponent<CameraControl>().ScopeOut();
                OpenInventory();
            }
            if (Input.GetKeyUp(GameControl.gc.inventory) && !tank.isCurrentlyShooting)
            {
                // Releasing over no slot closes the screen without changing the weapon.
                if (hoverSelection != -1)
                {
                    GetComponent<Shooting>().weapon = hoverSelection;
                    hoverSelection = -1;
                }
                CloseInventory();

                // Set cursor to locked and hidden
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }

        if (open)
        {
            // Scrolling the wheel down moves one row down by lifting the list 92.5 units, and
            // scrolling up reverses it, kept within 0 and scrollLimit.
            if (Input.mouseScrollDelta.y < 0)
            {
                if (scrollPos < scrollLimit)
                {
                    scrollPos += 1;
                    inventoryList.localPosition = new Vector3(inventoryList.localPosition.x, inventoryList.localPosition.y + 92.5f, inventoryList.localPosition.z);
                }
            }
            else if (Input.mouseScrollDelta.y > 0)
            {
                if (scrollPos > 0)
                {
                    scrollPos -= 1;
                    inventoryList.localPosition = new Vector3(inventoryList.localPosition.x, inventoryList.localPosition.y - 92.5f, inventoryList.localPosition.z);
                }
            }

            // Only rows scrollPos, scrollPos + 1 and scrollPos + 2 stay active, so three rows show
            // at a time.
            for (int i = 0; i < inventoryRows.ToArray().Length; i++)
            {
                if (i == scrollPos || i == scrollPos + 1 || i == scrollPos + 2)
                    inventoryRows[i].SetActive(true);
                else
                    inventoryRows[i].SetActive(false);
            }
        }

        if (ReloadInventory)
        {
            ReloadInventory = false;
            UpdateInventory();
        }

        // Runs for every tank with this component once the counter is exactly 0. The counter is
        // reset before resupplying, and ResupplyWeapons resets it again in Tower of Turrets.
        if (tank.shotsUntilResupply == 0)
        {
            tank.shotsUntilResupply = GameControl.gc.shotsPerResupply;
            ResupplyWeapons(GameControl.gc.shotsPerResupply);
        }

        // The flag is cleared first, so the grant happens once per request.
        if (giveWeapons)
        {
            giveWeapons = false;
            SupplyWeapons(numberOfWeapons, needResearch);
        }
    }
}

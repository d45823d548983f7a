/*
 * Loads the player's progress from PlayerPrefs in Awake and writes it back in SaveStats. Each
 * single stat uses one key, and every research and loadout list is kept as a comma-separated
 * string of numbers, with the bool lists stored as 1 and 0. The level is never stored; it is
 * recomputed from totalXP on both load and save.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaveInfo : MonoBehaviour
{
    public string username = "Player";
    public int level = 1;
    public int totalXP;
    public int xpEarned;
    public int sines;
    public int sinesEarned;
    public int ascension;

    [Header("Research")]
    public List<int> treeXP = new List<int>();
    public List<bool> weaponResearch = new List<bool>();

    [Header("Loadout")]
    public List<bool> tracksUnlocked = new List<bool>();
    public List<bool> tracksEquipped = new List<bool>();
    public List<bool> girdersUnlocked = new List<bool>();
    public List<bool> girdersEquipped = new List<bool>();
    public List<bool> armorUnlocked = new List<bool>();
    public List<bool> armorEquipped = new List<bool>();
    public List<bool> turretsUnlocked = new List<bool>();
    public List<bool> turretsEquipped = new List<bool>();
    public List<bool> barrelsUnlocked = new List<bool>();
    public List<bool> barrelsEquipped = new List<bool>();

    [Header("Tower Of Turrets")]
    public int towerOfTurretsKills;
    public int towerOfTurretsFloorsCleared;
    public int towerOfTurretsHighscore;

    private void Awake()
    {
        // The length of treeXP is the highest number read from characters 1 to 3 of any WeaponList
        // entry's name. A shorter name, or non-digits there, makes Substring or int.Parse throw,
        // and GameControl.gc must already be set when this Awake runs.
        int trees = 0;
        foreach (GameObject w in GameControl.gc.WeaponList)
        {
            trees = Mathf.Max(trees, int.Parse(w.name.Substring(1, 3)));
        }

        username = PlayerPrefs.GetString("username", username);
        totalXP = PlayerPrefs.GetInt("totalXP");
        sines = PlayerPrefs.GetInt("sines");
        ascension = PlayerPrefs.GetInt("ascension");
        towerOfTurretsKills = PlayerPrefs.GetInt("towerOfTurretsKills");
        towerOfTurretsFloorsCleared = PlayerPrefs.GetInt("towerOfTurretsFloorsCleared");
        towerOfTurretsHighscore = PlayerPrefs.GetInt("towerOfTurretsHighscore");

        treeXP = LoadList("treeXP", trees, 0);
        weaponResearch = LoadBools("weaponResearch", GameControl.gc.WeaponList.Length, 0);
        // A first value of 1 means a fresh save starts with the first track, girder, armor, turret
        // and barrel both unlocked and equipped.
        tracksUnlocked = LoadBools("tracksUnlocked", 3, 1);
        tracksEquipped = LoadBools("tracksEquipped", 3, 1);
        girdersUnlocked = LoadBools("girdersUnlocked", 4, 1);
        girdersEquipped = LoadBools("girdersEquipped", 4, 1);
        armorUnlocked = LoadBools("armorUnlocked", 4, 1);
        armorEquipped = LoadBools("armorEquipped", 4, 1);
        turretsUnlocked = LoadBools("turretsUnlocked", 4, 1);
        turretsEquipped = LoadBools("turretsEquipped", 4, 1);
        barrelsUnlocked = LoadBools("barrelsUnlocked", 5, 1);
        barrelsEquipped = LoadBools("barrelsEquipped", 5, 1);

        level = FindLevel(totalXP);
    }

    // A saved list of numbers, as long as count; firstValue is what its first entry starts at
    List<int> LoadList(string key, int count, int firstValue)
    {
        // An empty or missing key splits to one empty string, which the filter drops, so the list
        // starts empty; an entry that is not an integer makes int.Parse throw.
        List<int> list = PlayerPrefs.GetString(key).Split(',').Where(x => x != "").Select(int.Parse).ToList();
        if (list.Count == 0 && count > 0)
        {
            list.Add(firstValue);
        }
        while (list.Count < count)
        {
            list.Add(0);
        }
        // Padding and then trimming fixes the length at count. With count 4 and firstValue 1, a
        // missing key gives 1,0,0,0; a stored "1,0" with count 3 gives 1,0,0; a longer stored list
        // is cut to its first count entries.
        return list.Take(count).ToList();
    }

    List<bool> LoadBools(string key, int count, int firstValue)
    {
        // Only a stored 1 becomes true; any other number reads as false.
        return LoadList(key, count, firstValue).Select(x => x == 1).ToList();
    }

    public void SaveStats()
    {
        level = FindLevel(totalXP);

        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetInt("totalXP", totalXP);
        PlayerPrefs.SetInt("sines", sines);
        PlayerPrefs.SetInt("ascension", ascension);
        PlayerPrefs.SetInt("towerOfTurretsKills", towerOfTurretsKills);
        PlayerPrefs.SetInt("towerOfTurretsFloorsCleared", towerOfTurretsFloorsCleared);
        PlayerPrefs.SetInt("towerOfTurretsHighscore", towerOfTurretsHighscore);

        PlayerPrefs.SetString("treeXP", string.Join(",", treeXP));
        PlayerPrefs.SetString("weaponResearch", SaveBools(weaponResearch));
        PlayerPrefs.SetString("tracksUnlocked", SaveBools(tracksUnlocked));
        PlayerPrefs.SetString("tracksEquipped", SaveBools(tracksEquipped));
        PlayerPrefs.SetString("girdersUnlocked", SaveBools(girdersUnlocked));
        PlayerPrefs.SetString("girdersEquipped", SaveBools(girdersEquipped));
        PlayerPrefs.SetString("armorUnlocked", SaveBools(armorUnlocked));
        PlayerPrefs.SetString("armorEquipped", SaveBools(armorEquipped));
        PlayerPrefs.SetString("turretsUnlocked", SaveBools(turretsUnlocked));
        PlayerPrefs.SetString("turretsEquipped", SaveBools(turretsEquipped));
        PlayerPrefs.SetString("barrelsUnlocked", SaveBools(barrelsUnlocked));
        PlayerPrefs.SetString("barrelsEquipped", SaveBools(barrelsEquipped));
    }

    string SaveBools(List<bool> list)
    {
        return string.Join(",", list.Select(b => b ? 1 : 0));
    }

    // The total xp it takes to reach a level: level 1 at no xp, each level 100xp more than the one before
    public int FindXPAtLevel(int level)
    {
        // Level 2 needs 100, level 3 needs 300 and level 4 needs 600.
        return 50 * (level - 1) * level;
    }

    int FindLevel(int xp)
    {
        int l = 1;
        // Climbs while the next level's threshold is within xp, capped at 100: 350 xp passes 100
        // and 300 but not 600, giving level 3, and level 100 needs 495,000.
        while (l < 100 && FindXPAtLevel(l + 1) <= xp)
        {
            l++;
        }
        return l;
    }
}

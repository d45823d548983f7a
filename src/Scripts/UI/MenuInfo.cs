/*
 * Each frame, writes one of two read-outs into this object's TextMeshPro label from the SaveInfo
 * component on GameControl.gc: the sines balance, or a multi-line player stats block. Start caches
 * the label and SaveInfo, so Update depends on it having run first.
 */
using UnityEngine;
using TMPro;

public class MenuInfo : MonoBehaviour {
    public enum ButtonType { sines, stats }
    public ButtonType buttonType;
    TextMeshProUGUI tmpro;
    TextMeshProUGUI userName;
    SaveInfo saveInfo;
    /// <summary>
    /// Latches to 1 once the research count matches the weapon total shown; nothing here sets it
    /// back to 0.
    /// </summary>
    int coolness = 0;

    void Start() {
        tmpro = GetComponent<TextMeshProUGUI>();
        saveInfo = GameControl.gc.GetComponent<SaveInfo>();
        if(buttonType == ButtonType.stats) {
            // Only the stats variant looks up the sibling Username label; for sines it stays null
            // and is never touched.
            userName = transform.parent.Find("Username").GetComponent<TextMeshProUGUI>();
        }
    }

    public void Update() {
        switch(buttonType) {
            case ButtonType.sines:
                tmpro.text = saveInfo.sines + "§";
                return;
            case ButtonType.stats:
                // r counts the true entries; e.g. five entries with four true give 4 / 4 on the
                // Weapons line.
                int r = 0; foreach(bool b in saveInfo.weaponResearch) { if(b) { r++; } }
                if(r == saveInfo.weaponResearch.ToArray().Length - 1) {
                    coolness = 1;
                }
                userName.text = saveInfo.username;
                // Below level 100 the XP line shows progress within the current level against that
                // level's span; from 100 on it shows only XP past the level's threshold.
                if(saveInfo.level < 100) {
                    tmpro.text = "Level " + saveInfo.level + " (" + saveInfo.totalXP + "xp)" +
                        "\nXP: " + (saveInfo.totalXP - saveInfo.FindXPAtLevel(saveInfo.level)) + " / " + (saveInfo.FindXPAtLevel(saveInfo.level + 1) - saveInfo.FindXPAtLevel(saveInfo.level)) + " xp" +
                        "\nAscension: " + saveInfo.ascension + "" +
                        "\n" +
                        "\nWeapons: " + (r) + " / " + (saveInfo.weaponResearch.ToArray().Length - 1) +
                        "\nTOT Highest: " + saveInfo.towerOfTurretsHighscore +
                        "\nTOT Cleared: " + saveInfo.towerOfTurretsFloorsCleared +
                        "\nTOT Kills: " + saveInfo.towerOfTurretsKills +
                        "\ncoolness factor: " + coolness;
                } else {
                    tmpro.text = "Level " + saveInfo.level + " (" + saveInfo.totalXP + "xp)" +
                        "\nXP: " + (saveInfo.totalXP - saveInfo.FindXPAtLevel(saveInfo.level)) + " xp" +
                        "\nAscension: " + saveInfo.ascension + "" +
                        "\n" +
                        "\nWeapons: " + (r) + " / " + (saveInfo.weaponResearch.ToArray().Length - 1) +
                        "\nTOT Highest: " + saveInfo.towerOfTurretsHighscore +
                        "\nTOT Cleared: " + saveInfo.towerOfTurretsFloorsCleared +
                        "\nTOT Kills: " + saveInfo.towerOfTurretsKills +
                        "\ncoolness factor: " + coolness;
                }
                return;
        }
    }
}

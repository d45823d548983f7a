/*
 * Checks the main menu as a player uses it. Covered are settings kept across a restart, the
 * difficulty label, key rebinding, the menu camera, weapon research, part purchases, the profile
 * and starting the two modes. Each test gets a fresh prefs file and a started game from Play. It
 * types commands through Do and reads results from scene objects, PlayerPrefs and the SaveInfo on
 * GameControl.gc.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TankMania.Tests
{
    public class MenuTests : Play
    {
        public MenuTests() { Start(); }

        [Fact]
        public void SettingsAreKeptForTheNextStart()
        {
            // Every setting is changed before the restart below, so the second half can check what
            // was kept.
            Do("set FOV 95", "set Sensitivity 3", "set \"Scoped Sensitivity\" 5", "set Volume 0.5", "set Graphics High", "set Resolution 0", "click \"Hold and Release\"");
            // The scoped sensitivity is expected to be stored as 3 although 5 was typed, and its
            // slider shows 3 after the restart too.
            Assert.Equal(3, PlayerPrefs.GetFloat("sensitivityScoped"));
            // The expected −6.02 equals 20 × log10(0.5), so the 0.5 slider value is expected to
            // reach the mixer in decibels.
            Assert.True(Find<UIControl>().audioMixer.GetFloat("MasterVolume", out float volume) && Mathf.Abs(volume + 6.02f) < 0.01f);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.Equal(1280, Screen.width);
            Assert.Equal("1", Text("Difficulty Value"));

            // Starting again reloads from the same prefs file, which Play keeps until Dispose.
            Start();
            Assert.Equal(95, Find<Slider>("FOV").value);
            Assert.Equal(3, Find<Slider>("Sensitivity").value);
            Assert.Equal(3, Find<Slider>("Scoped Sensitivity").value);
            Assert.Equal(0.5f, Find<Slider>("Volume").value);
            Assert.Equal("High", Find<TMP_Dropdown>("Graphics").captionText);
            Assert.Equal("Hold and Release", PlayerPrefs.GetString("Inventory Preference"));
        }

        [Fact]
        public void DifficultyLabelFollowsItsBandAndReachesTheTower()
        {
            // Each value falls in a different band with its own colour and wording. For example,
            // 0.4 shows as 40% and 3 as 300%.
            Do("set Difficulty 0.4");
            Assert.Equal("Difficulty: <color=#99FFA4>40%</color> (low rewards)", Text("Difficulty Number"));
            Do("set Difficulty 3");
            Assert.Equal("Difficulty: <color=#DD3229>300%</color> (high difficulty)", Text("Difficulty Number"));
            Do("set Difficulty 3.8");
            Assert.EndsWith("(<color=#600500>death wish</color>)", Text("Difficulty Number"));
            // The value is kept on GameControl.gc and is expected to carry into the Tower Of
            // Turrets controller when that mode starts.
            Assert.Equal(3.8f, GameControl.gc.difficultyModifier);

            Do("click \"Play Tower Of Turrets\"", "wait 0.1");
            Assert.Equal(3.8f, Find<TowerOfTurretsControl>().difficultyModifier);
        }

        [Fact]
        public void RebindingRefusesBoundKeysAndAcceptsAFreeOne()
        {
            // While the button waits for a key, S and the left mouse button are refused and W
            // stays bound. Back stays disabled until the wait ends.
            Do("click Forward", "press S", "mouse 0");
            Assert.Equal(KeyCode.W, GameControl.gc.forward);
            Assert.False(Find<Button>("Controls Back").interactable);
            // Escape ends the wait, leaving no selected button and enabling Back again.
            Do("press Escape");
            Assert.Null(Find<UserControls>().selectedButton);
            Assert.True(Find<Button>("Controls Back").interactable);

            // A free key is taken at once and shows up in three places: GameControl.gc, the
            // forwardKey pref and the button's label.
            Do("click Forward", "press UpArrow");
            Assert.Equal(KeyCode.UpArrow, GameControl.gc.forward);
            Assert.Equal("UpArrow", PlayerPrefs.GetString("forwardKey"));
            Assert.Equal("UpArrow", Find<Button>("Forward").transform.Find("Button Name").GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void TheMenuCameraMovesToANamedPositionOnly()
        {
            var ui = Find<UIControl>();
            // The camera is given 1.5 seconds to finish moving before its position is compared.
            Do("click Settings", "wait 1.5");
            Assert.Equal(UIControl.MenuPosition.settings, ui.menuPosition);
            Assert.Equal(ui.cameraPositions[(int)UIControl.MenuPosition.settings].position, ui.transform.position);

            // An unknown position name is expected to change neither the recorded position nor the
            // camera.
            ui.SetMenuPosition("nowhere");
            Do("wait 0.2");
            Assert.Equal(UIControl.MenuPosition.settings, ui.menuPosition);
            Assert.Equal(ui.cameraPositions[(int)UIControl.MenuPosition.settings].position, ui.transform.position);
        }

        [Fact]
        public void ResearchSpendsTreeXPWhenThereIsEnoughAndInOrder()
        {
            // 130 XP covers the first research. A 2 second hold takes 100, leaving 30.
            Save.treeXP[0] = 130;
            Do("wait 0.1", "click [001-2-] 2");
            Assert.True(Save.weaponResearch[GameControl.FindWeaponNumber("[001-2-]")]);
            Assert.Equal(30, Save.treeXP[0]);
            Assert.Equal("30 xp", Find<WeaponTree>().treeXP.text);

            // Cluster costs 250 (its info panel shows 250xp), so with 30 XP nothing is bought or
            // spent.
            Do("click Cluster 2");
            Assert.False(Save.weaponResearch[GameControl.FindWeaponNumber("[001-3-]")]);
            Assert.Equal(30, Save.treeXP[0]);

            Save.treeXP[0] = 1000;
            // Even with 1000 XP, Sticky Bomb stays locked while Cluster, before it in the tree, is
            // not researched.
            Do("click \"Sticky Bomb\" 2");
            Assert.False(Save.weaponResearch[GameControl.FindWeaponNumber("[001-4-]")]);

            // A 0.3 second hold is too short and spends nothing. The 2 second hold then succeeds,
            // and 1000 − 250 leaves 750.
            Do("click Cluster 0.3");
            Assert.False(Save.weaponResearch[GameControl.FindWeaponNumber("[001-3-]")]);
            Assert.Equal(1000, Save.treeXP[0]);
            Do("click Cluster 2");
            Assert.True(Save.weaponResearch[GameControl.FindWeaponNumber("[001-3-]")]);
            Assert.Equal(750, Save.treeXP[0]);
        }

        [Fact]
        public void ALockedTreeStaysLockedBelowItsLevelAndTheTreesScroll()
        {
            Do("wait 0.1");
            // In tree 2 the lock panel, two parents above its label, is active and asks for level
            // 3, and the tree's first weapon is not researched.
            WeaponTree special = Object.FindObjectsOfType<WeaponTree>().Single(t => t.tree == 2);
            Assert.True(special.lockLevel.transform.parent.parent.gameObject.activeSelf);
            Assert.Equal("LVL 3", special.lockLevel.text);
            Assert.False(Save.weaponResearch[GameControl.FindWeaponNumber("[002-1-]")]);

            Transform trees = Find<WeaponScrolling>().treeParent.transform;
            // Half a second on Scroll Right moves the trees to negative x. The later wait checks
            // that they stay put once the button is let go.
            Do("click \"Scroll Right\" 0.5");
            float scrolled = trees.localPosition.x;
            Assert.True(scrolled < 0);
            Do("wait 0.5");
            Assert.Equal(scrolled, trees.localPosition.x);
        }

        [Fact]
        public void RightClickShowsWeaponInfoUntilReleased()
        {
            // The panel is read right after the right click, and is expected to be closed a tenth
            // of a second later.
            Do("wait 0.1", "rclick Cluster");
            WeaponInfo info = Find<WeaponInfo>();
            Assert.Equal("Cluster", info.weaponName.text);
            Assert.Equal("Damage Range:\n40-40 + <color=#CCCCCC>40-40</color>\nTotal Projectiles: 5", info.weaponStats.text);
            Assert.Equal("250xp", info.xpCost.text);
            // Show() is expected to list the open panel as a [Name] line.
            Assert.Contains("[Name] Cluster", Show());

            Do("wait 0.1");
            Assert.False(info.gameObject.activeSelf);

            // The same panel is reused for the next weapon.
            Do("rclick Bouncer");
            Assert.StartsWith("Damage Range:\n90-90", info.weaponStats.text);
        }

        [Fact]
        public void ALockedPartCostsSinesAndAFreeOneIsSavedAtOnce()
        {
            // With no sines, Open shows its 10§ price and a disabled purchase button, and its
            // health penalty shows in red.
            Do("set Turret Open");
            Assert.Equal("Purchase: 10§", Text("Purchase Text"));
            Assert.False(Find<Button>("Purchase").interactable);
            Assert.StartsWith("Health: <color=red>-10%</color>", Text("Left Stats"));

            Save.sines = 30;
            // Selecting another part and back refreshes the button after sines changed. The
            // purchase then takes 10 of 30, and unlocks, equips and saves turret 1.
            Do("set Turret Closed", "set Turret Open", "click Purchase");
            Assert.Equal(20, Save.sines);
            Assert.True(Save.turretsUnlocked[1] && Save.turretsEquipped[1]);
            Assert.Equal("1,1,0,0", PlayerPrefs.GetString("turretsUnlocked"));
            // Destroyer is not unlocked, so choosing it leaves turret 1 equipped.
            Do("set Turret Destroyer");
            Assert.True(Save.turretsEquipped[1] && !Save.turretsEquipped[2]);

            // Closed is already owned, so choosing it saves the loadout at once and hides the
            // purchase panel.
            Do("set Turret Closed");
            Assert.Equal("1,0,0,0", PlayerPrefs.GetString("turretsEquipped"));
            Assert.False(Find<LoadoutHandler>().purchaseText.transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void ProfileShowsProgress()
        {
            // Every number in the profile text is set on the save here before the menu refreshes.
            Save.sines = 12;
            Save.totalXP = 150;
            Save.level = 2;
            Save.weaponResearch[4] = true;
            Save.towerOfTurretsHighscore = 3;
            Save.towerOfTurretsFloorsCleared = 5;
            Save.towerOfTurretsKills = 9;
            Do("wait 0.1");
            Assert.Equal("12§", Text("Sines"));
            Assert.Equal("Level 2 (150xp)\nXP: 50 / 200 xp\nAscension: 0\n\nWeapons: 2 / 9\nTOT Highest: 3\nTOT Cleared: 5\nTOT Kills: 9\ncoolness factor: 0", Text("Stats"));
        }

        [Fact]
        public void StartingAModeLoadsItWithItsRulesAndExitEndsTheGame()
        {
            Do("click \"Play Firing Range\"", "wait 0.1");
            Assert.Equal("Firing Range", SceneManager.GetActiveScene().name);
            // Firing Range is expected to use −1 for starting weapons and shots per resupply, and
            // Tower Of Turrets 15 and 10.
            Assert.Equal((GameControl.GameModes.FiringRange, -1, -1), (GameControl.gc.gameMode, GameControl.gc.startingWeapons, GameControl.gc.shotsPerResupply));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            Do("press Escape", "click \"Main Menu\"", "click \"Play Tower Of Turrets\"", "wait 0.1");
            Assert.Equal("Tower Of Turrets", SceneManager.GetActiveScene().name);
            Assert.Equal((GameControl.GameModes.TowerOfTurrets, 15, 10), (GameControl.gc.gameMode, GameControl.gc.startingWeapons, GameControl.gc.shotsPerResupply));

            Do("press Escape", "click \"Main Menu\"", "wait 0.1");
            // Run's return value is checked directly, and Exit Game is expected to make it return
            // false.
            Assert.False(commands.Run("click \"Exit Game\""));
        }
    }
}

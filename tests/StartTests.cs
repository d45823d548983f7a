/*
 * Checks boot and save behaviour through the Play harness. After Start boots the game, the first
 * test reads the weapon tier lists, the AI weapon list and the key bindings from GameControl.gc,
 * then visits the firing range and returns to the Main Menu. The second test edits the loaded
 * SaveInfo, writes it with SaveStats, boots again and checks that every edited field, the level
 * derived from XP and the shown level text come back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace TankMania.Tests
{
    public class StartTests : Play
    {
        [Fact]
        public void BootSortsWeaponsIntoTiersAndReadsTheSavedBindings()
        {
            // The binding is stored before Start so that boot reads it; backward has no value set
            // here, and the test expects S for it.
            PlayerPrefs.SetString("forwardKey", "UpArrow");
            Start();

            GameControl gc = GameControl.gc;
            // Sorting makes the check independent of the order in which boot adds names to a tier.
            Assert.Equal(new[] { "[001-1-] Shell", "[002-1-] Seeker" }, gc.WeaponTier1.OrderBy(n => n));
            Assert.Equal(new[] { "[001-5-] Artillery Flare", "[002-5-] Skyfall" }, gc.WeaponTier5.OrderBy(n => n));
            // Ten weapons across the five tiers, the same count as the weaponResearch flags
            // checked in the save test.
            Assert.Equal(10, gc.WeaponTier1.Count + gc.WeaponTier2.Count + gc.WeaponTier3.Count + gc.WeaponTier4.Count + gc.WeaponTier5.Count);
            Assert.Single(gc.AIWeaponList);
            Assert.Equal(KeyCode.UpArrow, gc.forward);
            Assert.Equal(KeyCode.S, gc.backward);

            // Leaving the firing range for the Main Menu loads the menu scene again, so the next
            // assert checks that exactly one GameControl exists and that it is still the instance
            // from boot.
            Do("click \"Play Firing Range\"", "wait 0.2", "press Escape", "click \"Main Menu\"", "wait 0.2");
            Assert.Equal("Main Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Same(gc, Assert.Single(Object.FindObjectsOfType<GameControl>()));
        }

        [Fact]
        public void ProgressIsSavedAndReadBackWithTheLevelFollowingXP()
        {
            Start();
            // Save is read again after each Start, so the later asserts check what was reloaded,
            // not the edited reference.
            SaveInfo save = Save;
            Assert.Equal(1, save.level);
            Assert.Equal(2, save.treeXP.Count);
            Assert.Equal(10, save.weaponResearch.Count);
            Assert.True(save.turretsUnlocked[0] && save.turretsEquipped[0] && !save.turretsUnlocked[1]);
            // Expected sizes of the track, girder, armor, turret and barrel unlock lists.
            Assert.Equal(new[] { 3, 4, 4, 4, 5 }, new[] { save.tracksUnlocked.Count, save.girdersUnlocked.Count, save.armorUnlocked.Count, save.turretsUnlocked.Count, save.barrelsUnlocked.Count });

            save.totalXP = 350;
            save.sines = 42;
            save.treeXP[1] = 75;
            save.weaponResearch[3] = true;
            save.barrelsUnlocked[4] = true;
            save.barrelsEquipped[0] = false;
            save.barrelsEquipped[4] = true;
            save.towerOfTurretsKills = 7;
            save.towerOfTurretsFloorsCleared = 3;
            save.towerOfTurretsHighscore = 4;
            save.SaveStats();

            Start();
            save = Save;
            Assert.Equal(350, save.totalXP);
            Assert.Equal(3, save.level);
            Assert.True(save.FindXPAtLevel(3) <= 350 && 350 < save.FindXPAtLevel(4));
            Assert.Equal(42, save.sines);
            Assert.Equal(75, save.treeXP[1]);
            Assert.True(save.weaponResearch[3]);
            Assert.True(save.barrelsUnlocked[4] && save.barrelsEquipped[4] && !save.barrelsEquipped[0]);
            Assert.Equal((7, 3, 4), (save.towerOfTurretsKills, save.towerOfTurretsFloorsCleared, save.towerOfTurretsHighscore));
            // The same level and XP must also appear in the text Show returns.
            Assert.Contains("Level 3 (350xp)", Show());
        }
    }
}

/*
 * Sets component fields through the typed edit command, the way a designer would in the Inspector,
 * and checks what each component then did. Each test builds on Play, so it starts with a fresh
 * prefs file and a started game. Edit turns each field setting into one edit line, and the tests
 * read the results back through Unity lookups and the static GameControl.gc. Assertions follow
 * edits with no wait, so each edit line is expected to take effect as soon as it runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TankMania.Tests
{
    /// <summary>The toggles and spawners a designer sets in the Inspector, through the edit command.</summary>
    public class EditorTests : Play
    {
        public EditorTests() { Start(); }

        /// <summary>
        /// Sends one edit line per field. The target is quoted because names such as "Editor
        /// Spawner" contain spaces, so "health 80" becomes edit "X" Component health 80.
        /// </summary>
        void Edit(string target, string component, params string[] fields)
        {
            foreach (string f in fields) Do("edit \"" + target + "\" " + component + " " + f);
        }

        [Fact]
        public void TheEditorSpawnerPutsEachUnitInWithItsValuesAndDealDamageDealsIt()
        {
            // The spawner belongs to the Firing Range scene, so that scene is loaded and given a
            // tenth of a second first.
            Do("click \"Play Firing Range\"", "wait 0.1");
            // Within each spawner, the spawn flag is set last, after every value it should use.
            Edit("Editor Spawner", "EditorSpawner",
                "tankSpawner.position 20,0,20", "tankSpawner.layout 33135", "tankSpawner.spawnTank true",
                "turretSpawner.position 40,0,40", "turretSpawner.turretType Sniper", "turretSpawner.difficultyModifier 2", "turretSpawner.spawnTurret true",
                "healthDispenserSpawner.position -20,0,20", "healthDispenserSpawner.health 80", "healthDispenserSpawner.fluid 300", "healthDispenserSpawner.friendly true",
                "healthDispenserSpawner.refillTime 30", "healthDispenserSpawner.dispenseRate 0.2", "healthDispenserSpawner.range 15", "healthDispenserSpawner.spawnHealthDispenser true",
                "supplyCrateSpawner.position 10,0,10", "supplyCrateSpawner.crateType Enchanted", "supplyCrateSpawner.spawnSupplyCrate true",
                "rangeTargetSpawner.position 0,3,50", "rangeTargetSpawner.health 250", "rangeTargetSpawner.armor 20", "rangeTargetSpawner.armorP 0.3",
                "rangeTargetSpawner.respawnDelay 1", "rangeTargetSpawner.spawnRangeTarget true");
            Do("wait 1.2");

            // Single fails if more than one non-player tank exists, so this also checks that only
            // one tank was spawned.
            Initialization tank = Object.FindObjectsOfType<Initialization>().Single(u => u.name == "Tank" && !u.isPlayer);
            // Layout 33135 is expected to give wheels, no girders and 350 maximum health, as in
            // the first layout row of RangeTests.
            Assert.Equal((GameControl.TrackParts.wheels, GameControl.GirderParts.none, 350), (tank.tracks, tank.girders, tank.healthMax));
            AIHandler sniper = Find<AIHandler>();
            Assert.Equal((AIHandler.TurretType.Sniper, 400f), (sniper.turretType, sniper.range));
            DispenserHandler dispenser = GameControl.gc.healthDispenserList.Last();
            // The dispenser's difficulty modifier is expected to be 1, although the turret spawner
            // was given 2.
            Assert.Equal((80, 300f, 30f, 0.2f, 15f, 1f, true), (dispenser.healthMax, dispenser.maxHealthPool, dispenser.refillTime, dispenser.dispenseRate, dispenser.rangeLimit, dispenser.difficultyModifier, dispenser.isFriendly));
            Assert.Equal(CrateHandler.CrateType.Enchanted, Find<CrateHandler>("Enchanted Crate").crateType);
            // The target is found by the exact position it was given, because the range has other
            // targets too.
            Initialization target = Object.FindObjectsOfType<RangeTarget>().Single(t => t.transform.position == new Vector3(0, 3, 50)).GetComponent<Initialization>();
            Assert.Equal((250, 20, 0.3f), (target.healthCurrent, target.armor, target.armorBlock));

            // Renamed so the edit command can address this one target by name.
            target.name = "Spawned Target";
            Edit("Spawned Target", "Deaths", "damageToDeal 50", "dealDamage true");
            // The expected values fit health losing damage × (1 − armorBlock) and armor losing the
            // full damage, stopping at zero. Health goes 250 − 50 × 0.7 = 215, and armor goes from
            // 20 to 0.
            Assert.Equal((215, 0), (target.healthCurrent, target.armor));
            Edit("Spawned Target", "RangeTarget", "health 400", "updateStats true");
            Assert.Equal((400, 400), (target.healthCurrent, target.healthMax));
        }

        [Fact]
        public void TheOtherInspectorTogglesDoWhatTheirScriptsSay()
        {
            // Weapon Info is reached through its parent, because Transform.Find also finds
            // inactive children. It is switched on before the edit command looks it up by name.
            WeaponInfo info = GameObject.Find("Research").transform.Find("Weapon Info").GetComponent<WeaponInfo>();
            info.gameObject.SetActive(true);
            Edit("Weapon Info", "WeaponInfo", "newWeapon 5", "updateStats true");
            Assert.Equal("Seeker", info.weaponName.text);
            // Each test has its own new prefs file, so no loadout key exists until forceUpdate
            // writes one.
            Assert.False(PlayerPrefs.HasKey("turretsEquipped"));
            Edit("Loadout Panel", "LoadoutHandler", "forceUpdate true");
            Assert.Equal("1,0,0,0", PlayerPrefs.GetString("turretsEquipped"));

            // The scene change happens after a delay, which the 5.1 second wait covers.
            Edit("GameControl", "GameControl", "goToTowerOfTurrets true");
            Do("wait 5.1");
            Assert.Equal("Tower Of Turrets", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Initialization player = Find<Initialization>("Tank");
            // The check compares sums, so it holds whichever weapons giveWeapons picks.
            int count = player.GetComponent<Inventory>().WeaponCount.Sum();
            Edit("Tank", "Inventory", "numberOfWeapons 3", "needResearch false", "giveWeapons true");
            Assert.Equal(count + 3, player.GetComponent<Inventory>().WeaponCount.Sum());

            var log = new List<string>();
            // Log output is collected into the list so it can be asserted. Play's constructor had
            // set it to discard everything.
            Engine.Log = log.Add;
            Edit("Tank", "ModifierHandler", "debuff Blindness", "debuffStrength 2", "debuffDuration 1", "applyDebuff true");
            Assert.Contains("[log] Applied Blindness at 2 strength for 1 seconds.", log);

            Edit("Tank", "TankColorSwap", "friendly false", "setColor true");
            Assert.Equal(GameControl.gc.redDark, player.turretObject.GetComponent<Renderer>().sharedMaterials[0]);

            Edit("Tank", "Initialization", "SpawnStuff false");
            Do("wait 0.1");
            Edit(Find<PresetHandler>().transform.GetChild(0).GetChild(0).name, "TurretSpawnPoint", "spawnTurret true");
            int turrets = GameControl.gc.turretList.Count;
            Assert.True(turrets >= 3);
            // A null entry is added, and cleanLists is expected to drop it, bring the count back
            // and log a message.
            GameControl.gc.turretList.Add(null);
            Edit("GameControl", "GameControl", "cleanLists true");
            Assert.Equal(turrets, GameControl.gc.turretList.Count);
            Assert.Contains("[log] Cleaned lists!", log);
        }
    }
}

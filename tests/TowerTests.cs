/*
 * Drives the Tower of Turrets mode through the Play harness. The constructor boots, clicks into
 * the mode and keeps the player's tank and the TowerOfTurretsControl for the test that follows.
 * Tests move the player by setting its transform, let time pass with wait steps, and read results
 * from GameControl.gc lists, the save and on-screen text. Turret Initialization components are
 * told apart from tanks by their object name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace TankMania.Tests
{
    /// <summary>The Tower of Turrets: floors, turrets, dispensers and crates.</summary>
    public class TowerTests : Play
    {
        /// <summary>
        /// The player's tank, found by the object name "Tank".
        /// </summary>
        readonly Initialization player;
        readonly TowerOfTurretsControl tower;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a fresh boot and a
        /// freshly entered tower.
        /// </summary>
        public TowerTests()
        {
            Start();
            Do("click \"Play Tower Of Turrets\"", "wait 0.1");
            player = Find<Initialization>("Tank");
            tower = Find<TowerOfTurretsControl>();
        }

        static Initialization[] Turrets() => Object.FindObjectsOfType<Initialization>().Where(u => u.name == "Turret").ToArray();

        [Fact]
        public void ClearingAFloorOpensTheExitAndDrivingOutStartsTheNext()
        {
            Assert.Empty(Turrets());
            // Two dispensers and a door timeModifier of 0.7 are set before the first wait. After 5
            // seconds one enemy turret and both enemy dispensers should exist, with only the
            // entrance door open.
            Do("edit \"Tower Of Turrets Control\" TowerOfTurretsControl dispensers 2", "edit \"Entrance Door L\" ElevatorDoor timeModifier 0.7", "wait 5");
            Assert.Equal(1, Turrets().Count(t => !t.isFriendly));
            Assert.Equal(2, GameControl.gc.healthDispenserList.Count(d => !d.isFriendly));
            Assert.True(tower.entranceDoorL.open && !tower.exitDoorL.open);
            Assert.True(tower.roomPreset.turretSpawns.Single(s => s.hasSpawned).healthDispenser.hasSpawned);
            Assert.Equal(new Vector3(-10, 0.8f, 120), GameControl.gc.healthDispenserList.Last().transform.position);
            Assert.True(tower.roomPreset.gameObject.activeSelf);
            Do("wait 1.5");
            // After 1.5 more seconds the left entrance door should sit at x = -7.5, to four
            // decimal places.
            Assert.Equal(-7.5f, tower.entranceDoorL.transform.position.x, 4);

            // 1000 damage is dealt to each turret so that all of them die at once; the single kill
            // is counted in the save.
            foreach (Initialization t in Turrets()) t.GetComponent<Deaths>().DamageTank(1000);
            Assert.Equal(1, Save.towerOfTurretsKills);
            // Placing the player at z = -80 lets the tower notice that the floor is clear:
            // fighting stops and the exit opens.
            player.transform.position = new Vector3(0, 1.3f, -80);
            Do("wait 0.5");
            Assert.True(tower.exitDoorL.open && !tower.isFighting);

            float difficulty = tower.difficultyModifier;
            // Moving to z = 146, past the exit, starts floor 2 and credits one cleared floor,
            // highscore 1, one sine and 50 to 150 XP.
            player.transform.position = new Vector3(0, 1.3f, 146);
            Do("wait 0.1");
            Assert.Equal(2, tower.floor);
            Assert.Equal((1, 1, 1), (Save.towerOfTurretsFloorsCleared, Save.towerOfTurretsHighscore, Save.sinesEarned));
            Assert.InRange(Save.xpEarned, 50, 150);
            // Three seconds later the difficulty has risen and the player is back near the
            // entrance (z < -100), but turrets only appear after another 5.1 seconds, in the
            // number set by tower.turrets.
            Do("wait 3");
            Assert.True(tower.difficultyModifier > difficulty);
            Assert.True(player.transform.position.z < -100);
            Assert.Empty(Turrets());
            Do("wait 5.1");
            Assert.Equal(tower.turrets, Turrets().Count(t => !t.isFriendly));
            Assert.Contains("Floor: 2", EscapeStats());
        }

        /// <summary>
        /// Opens the pause menu with Escape and returns the text of the element named "Stats".
        /// </summary>
        string EscapeStats()
        {
            Do("press Escape");
            return Text("Stats");
        }

        [Fact]
        public void AmmunitionRunsOutThenTheNextWeaponIsChosenAndShotsBringResupplies()
        {
            Inventory inventory = player.GetComponent<Inventory>();
            Shooting shooting = player.GetComponent<Shooting>();
            int shell = GameControl.FindWeaponNumber("[001-1-]"), seeker = GameControl.FindWeaponNumber("[002-1-]");
            // The tank starts with 15 shells. Below, shell is left with one round, so a single
            // shot empties it and forces a switch to seeker.
            Assert.Equal(15, inventory.WeaponCount[shell]);
            inventory.WeaponCount[shell] = 1;
            inventory.WeaponCount[seeker] = 2;
            inventory.WeaponCount[GameControl.FindWeaponNumber("[002-5-]")] = 1;
            shooting.weapon = shell;
            // With one shot left before a resupply, that same shot triggers the resupply, which
            // resets the counter to 10.
            player.shotsUntilResupply = 1;
            Do("wait 5", "look 0 -300", "mouse 0 0.5", "wait 0.1");
            Assert.Equal(seeker, shooting.weapon);
            // The sum covers every slot, including weapons not set here and whatever the resupply
            // added, so it shifts if starting stock or resupply size changes.
            Assert.Equal(13, inventory.WeaponCount.Sum());
            Assert.Equal(10, player.shotsUntilResupply);
            Assert.Contains("[Ammunition] x" + inventory.WeaponCount[seeker], Show());
        }

        [Fact]
        public void EachTurretTypeGetsItsStatsScaledByTheDifficulty()
        {
            // A collider on the Ceiling layer is placed near the spawn points; both turret types
            // get 2 as their last argument, and each spawns ten units further along z per enum
            // value, so the two never overlap.
            var ceiling = new GameObject("Ceiling Light") { layer = LayerMask.NameToLayer("Ceiling") };
            ceiling.transform.position = new Vector3(100, 10, 110);
            ceiling.AddComponent<SphereCollider>();
            foreach (AIHandler.TurretType type in new[] { AIHandler.TurretType.Sniper, AIHandler.TurretType.Heavy })
                GameControl.gc.SpawnTurret(new Vector3(100, 0, 100 + 10 * (int)type), Vector3.zero, type, 2);
            Do("wait 0.1");
            AIHandler sniper = Object.FindObjectsOfType<AIHandler>().Single(a => a.turretType == AIHandler.TurretType.Sniper);
            AIHandler heavy = Object.FindObjectsOfType<AIHandler>().Single(a => a.turretType == AIHandler.TurretType.Heavy);
            Initialization s = sniper.GetComponent<Initialization>(), h = heavy.GetComponent<Initialization>();
            // One tuple compares the sniper's range, reload, power, damage modifier and maximum
            // health together.
            Assert.Equal((400f, 4f, 3f, 4f, 50), (sniper.range, sniper.reloadSpeed, sniper.power, s.damageMod, s.healthMax));
            Assert.Equal(1, sniper.transform.position.y, 1);
            Assert.Equal((200, 0.5f, 35f), (h.armor, h.armorBlock, heavy.barrelRotation));
            Assert.Equal("Sniper", s.usernameDisplay.GetComponent<TMPro.TextMeshPro>().text);
        }

        [Fact]
        public void ATurretAimsAtThePlayerFirstAndFiresWhenLinedUp()
        {
            // A friendly tank spawns closer to the turret than the player, so the test can check
            // whether the turret prefers the player.
            GameControl.gc.SpawnTank(new Vector3(-15, 0, -90), Vector3.zero, true, 11111);
            GameControl.gc.SpawnTurret(new Vector3(0, 0, -60), Vector3.zero, AIHandler.TurretType.Basic);
            Do("wait 0.2");
            AIHandler ai = Find<AIHandler>();
            Assert.Same(player.gameObject, ai.targetTank);
            // targetType is 3 while the player is the target; once the player is out of reach it
            // switches to the friendly tank with type 2.
            Assert.Equal(3, ai.targetType);
            // 18 seconds gives the turret time to aim and land a hit.
            Do("wait 18");
            Assert.True(player.healthCurrent < player.healthMax);

            player.transform.position = new Vector3(300, 1.3f, -60);
            Do("wait 0.2");
            Assert.Equal(2, ai.targetType);
            Assert.Equal("Tank", ai.targetTank.name);
            Assert.False(ai.targetTank.GetComponent<Initialization>().isPlayer);

            // The friendly tank at z = -85 is now closer to the turret at z = -60 than the player
            // at z = -110, so the turret stays on the tank.
            player.transform.position = new Vector3(0, 1.3f, -110);
            ai.targetTank.transform.position = new Vector3(0, 1.3f, -85);
            Do("wait 0.2");
            Assert.Equal(2, ai.targetType);
        }

        [Fact]
        public void AFriendlyDispenserHealsFromItsPoolAndRefillsButAnEnemyOneDoesNot()
        {
            // After 5.1 seconds the floor's spawns exist; the first DispenserHandler found is the
            // friendly one.
            Do("wait 5.1");
            DispenserHandler friendly = Find<DispenserHandler>();
            player.transform.position = friendly.transform.position + new Vector3(5, 0.5f, 0);
            player.healthCurrent = 400;
            float pool = friendly.healthPool;
            Do("wait 2.5");
            Assert.True(player.healthCurrent > 400);
            Assert.True(friendly.healthPool < pool);

            // A refill time of 1 lets the pool fill back to its maximum within the 1.5 seconds the
            // player spends away from it.
            friendly.refillTime = 1;
            player.transform.position = new Vector3(0, 1.3f, -110);
            Do("wait 1.5");
            Assert.Equal(friendly.maxHealthPool, friendly.healthPool);

            // An enemy tank near the friendly dispenser stops it from healing, so the player's
            // health stays at 400.
            GameControl.gc.SpawnTank(friendly.transform.position + new Vector3(5, 0, 0), Vector3.zero, false, 11111);
            player.transform.position = friendly.transform.position + new Vector3(10, 0.5f, 0);
            player.healthCurrent = 400;
            Do("wait 1.5");
            Assert.Equal(400, player.healthCurrent);

            // An enemy dispenser with a pool of 200 must neither heal the player nor spend that
            // pool.
            GameControl.gc.SpawnHealthDispenser(new Vector3(0, 0, -100), Vector3.zero, 50, 200, false);
            Do("wait 0.1");
            DispenserHandler enemy = GameControl.gc.healthDispenserList.Last();
            player.healthCurrent = 300;
            Do("wait 2.5");
            Assert.Equal(300, player.healthCurrent);
            Assert.Equal(200, enemy.healthPool);

            // 60 damage kills it, and its Range Circle child is removed on death.
            enemy.GetComponent<Deaths>().DamageTank(60);
            Do("wait 0.1");
            Assert.True(enemy.isDead);
            Assert.Null(enemy.transform.Find("Range Circle"));
        }

        [Fact]
        public void RammingACrateFastBreaksItForSuppliesAndSlowlyDoesNot()
        {
            Do("wait 5");
            GameControl.gc.SpawnSupplyCrate(new Vector3(0, 0, -106), Vector3.zero, CrateHandler.CrateType.Wooden);
            GameControl.gc.SpawnSupplyCrate(new Vector3(8, 0, -70), Vector3.zero, CrateHandler.CrateType.Reinforced);
            Do("wait 0.1");
            // The two most recently spawned crates, in spawn order: the wooden one and then the
            // reinforced one.
            CrateHandler slow = GameControl.gc.supplyCrateList[^2], fast = GameControl.gc.supplyCrateList[^1];
            // Ammunition plus armor counts as total supplies, so a later rise shows that the
            // broken crate gave something.
            int before = player.GetComponent<Inventory>().WeaponCount.Sum() + player.armor;
            // Driving forward for 0.6 seconds only pushes the wooden crate along z; its Rigidbody
            // remains, so it did not break.
            Do("press W 0.6", "wait 1");
            Assert.True(slow.transform.position.z > -106);
            Assert.NotNull(slow.GetComponent<Rigidbody>());

            // Starting 40 units behind the reinforced crate, 3 seconds of acceleration make a hit
            // fast enough to break it. Its Rigidbody goes, 50 particles are emitted and supplies
            // rise.
            player.transform.position = new Vector3(8, 1.3f, -110);
            Do("press W 3", "wait 0.1");
            Assert.Null(fast.GetComponent<Rigidbody>());
            Assert.Equal(50, fast.GetComponent<ParticleSystem>().emitted);
            Assert.True(player.GetComponent<Inventory>().WeaponCount.Sum() + player.armor > before);
            Do("wait 3");
            // Unity's overloaded equality makes a destroyed object compare equal to null, so this
            // checks that the crate is gone 3 seconds after breaking.
            Assert.True(fast == null);
        }
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

namespace TankMania.Tests
{
    /// <summary>The player's tank in the Firing Range.</summary>
    public class RangeTests : Play
    {
        readonly Initialization tank;

        public RangeTests()
        {
            Start();
            Do("click \"Play Firing Range\"", "wait 0.1");
            tank = Find<Initialization>("Tank");
        }

        Initialization Spawned(string name) => Object.FindObjectsOfType<Initialization>().Last(u => u.name == name);

        // A target straight ahead of the player, after its appearing delay
        Initialization TargetAhead(float z, int health = 1000, int armor = 0, float armorBlock = 0, RangeTarget.DeathType death = RangeTarget.DeathType.TurnDead, float respawn = 5)
        {
            GameControl.gc.StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(0, 3, z), Quaternion.identity, death, health, armor, armorBlock, respawn, 0, 0, 0));
            Do("wait " + (respawn + 0.1f));
            return Object.FindObjectsOfType<RangeTarget>().Single(t => t.transform.position.z == z).GetComponent<Initialization>();
        }

        void Fire(string weapon, float seconds = 1)
        {
            tank.GetComponent<Shooting>().weapon = GameControl.FindWeaponNumber(weapon);
            Do("mouse 0 " + seconds);
        }

        [Fact]
        public void EachLayoutDigitGivesItsPartsAndStats()
        {
            GameControl.gc.SpawnTank(new Vector3(20, 0, 20), Vector3.zero, false, 33135);
            Do("wait 0.1");
            Initialization enemy = Spawned("Tank");
            Assert.Equal((GameControl.TrackParts.wheels, GameControl.GirderParts.none, GameControl.ArmorParts.light, GameControl.TurretParts.destroyer, GameControl.BarrelParts.autoCannon),
                (enemy.tracks, enemy.girders, enemy.armorLevel, enemy.turret, enemy.barrel));
            Assert.True(enemy.trackObjects[1].activeSelf && !enemy.trackObjects[0].activeSelf);
            Assert.True(enemy.turretObjects[2].activeSelf && enemy.barrelObjects[3].activeSelf && !enemy.girderObjects[0].activeSelf);
            Assert.Equal(350, enemy.healthMax);
            Assert.Equal(0.55f, enemy.damageMod, 3);
            Assert.Equal(Assets(enemy).redDark, enemy.turretObject.GetComponent<Renderer>().sharedMaterials[0]);

            Assert.Equal((GameControl.TurretParts.closed, GameControl.BarrelParts.rifled), (tank.turret, tank.barrel));
            Assert.Equal(500, tank.healthMax);
            Assert.Equal(GameControl.gc.blueDark, tank.turretObject.GetComponent<Renderer>().sharedMaterials[0]);
        }

        static GameControl Assets(Initialization _) => GameControl.gc;

        [Fact]
        public void TheSavedLoadoutIsShownWhenItsPartsAreUnlocked()
        {
            Do("press Escape", "click \"Main Menu\"");
            Save.turretsEquipped[0] = false;
            Save.turretsEquipped[2] = true;
            Save.barrelsEquipped[0] = false;
            Save.barrelsEquipped[1] = true;
            Save.barrelsUnlocked[1] = true;
            Do("click \"Play Firing Range\"", "wait 0.1");
            Initialization player = Find<Initialization>("Tank");
            Assert.Equal((GameControl.TurretParts.closed, GameControl.BarrelParts.smooth), (player.turret, player.barrel));
            Assert.Equal(1.1f, player.damageMod, 3);
        }

        [Fact]
        public void DrivingMovesTurnsBrakesAndKeepsToTheSpeedLimit()
        {
            var rb = tank.GetComponent<Rigidbody>();
            Do("press W 2");
            Assert.True(tank.transform.position.z > 10);
            Do("wait 2");
            Assert.Equal(Movement.DrivingState.Autobrake, tank.GetComponent<Movement>().drivingState);
            Assert.True(rb.velocity.magnitude < 0.1f);

            Input.SetKey(KeyCode.W, true);
            Input.SetKey(KeyCode.Space, true);
            Do("wait 1");
            Assert.Equal(Movement.DrivingState.Handbrake, tank.GetComponent<Movement>().drivingState);
            Assert.True(rb.velocity.magnitude < 0.1f);
            Input.SetKey(KeyCode.W, false);
            Input.SetKey(KeyCode.Space, false);

            Do("press A 1");
            float yaw = tank.transform.eulerAngles.y;
            Assert.True(yaw > 270 && yaw < 359);

            Do("press W 8");
            Assert.True(tank.velocity <= tank.maxSpeed + 1 && tank.velocity > tank.maxSpeed - 2);
        }

        [Fact]
        public void AFlippedTankRightsItselfAndAFallenOneIsPutBack()
        {
            tank.transform.rotation = Quaternion.Euler(0, 0, 180);
            Do("wait 6");
            Assert.False(tank.GetComponent<Movement>().isFlipped);
            Assert.True(tank.transform.up.y > 0.99f);

            tank.transform.position = new Vector3(50, -150, 50);
            Do("wait 0.1");
            Assert.True(tank.transform.position.x == 0 && tank.transform.position.z == 0 && tank.transform.position.y < 2);
        }

        [Fact]
        public void RammingAtSpeedDamagesBothTanks()
        {
            GameControl.gc.SpawnTank(new Vector3(0, 0, 40), new Vector3(0, 180, 0), false, 22222);
            Do("wait 0.1");
            Initialization other = Spawned("Tank");
            tank.maxSpeed = 20;
            Do("press W 4");
            Assert.True(tank.healthCurrent < tank.healthMax);
            Assert.True(other.healthCurrent < other.healthMax);
        }

        [Fact]
        public void MouseLookTurnsTurretAndBarrelWithinTheClamps()
        {
            Do("look 450 0", "wait 1.5");
            Assert.Equal(45, tank.turretObject.transform.localEulerAngles.y, 0);
            Do("look 0 -600", "wait 1.5");
            float pitch = tank.barrelObject.transform.localEulerAngles.x;
            Assert.Equal(10, pitch, 0);

            Do("press Escape", "click \"Main Menu\"");
            Save.turretsEquipped[0] = false;
            Save.turretsEquipped[2] = true;
            Save.turretsUnlocked[2] = true;
            Do("click \"Play Firing Range\"", "wait 0.1", "look 450 0", "wait 1.5");
            Initialization destroyer = Find<Initialization>("Tank");
            Assert.Equal(0, destroyer.turretObject.transform.localEulerAngles.y, 0);
            Assert.Equal(30, destroyer.barrelObject.transform.localEulerAngles.y, 0);
        }

        [Fact]
        public void TheScopeZoomsWithTheWheelAndSlowsTheAim()
        {
            var cam = tank.GetComponent<CameraControl>();
            Do("mouse 1");
            Assert.True(cam.isAiming && tank.cameraAim.activeSelf && !tank.cameraThirdPerson.activeSelf);
            Assert.True(tank.aimDot.activeSelf && !tank.healthText.activeSelf);
            float fov = tank.cameraAim.GetComponent<Camera>().fieldOfView;
            Do("scroll 1");
            Assert.Equal(fov - 15 * fov / 90, tank.cameraAim.GetComponent<Camera>().fieldOfView, 3);
            Assert.Equal(2, cam.zoomLevel);
            Assert.Equal(tank.sensitivity - (tank.sensitivity - tank.sensitivityScoped) * 0.4f, tank.sensitivityCurrent, 4);
            Do("mouse 1");
            Assert.False(cam.isAiming);
            Assert.Equal(tank.sensitivity, tank.sensitivityCurrent);
        }

        [Fact]
        public void HoldingChargesAndReleasingFiresWithRecoilThenReloads()
        {
            tank.GetComponent<Shooting>().weapon = 0;
            Do("wait 5", "mouse 0 0.5");
            Assert.True(tank.reloadTime > 4.5f);
            Assert.True(tank.GetComponent<Rigidbody>().velocity.z < 0);
            Assert.Equal(20, tank.smokeBurst.emitted);
            WeaponBasic shell = Find<WeaponBasic>();
            Assert.Equal(0.5f, shell.power, 1);
            Assert.Equal(-1, tank.GetComponent<Inventory>().WeaponCount[tank.GetComponent<Shooting>().weapon]);

            Do("mouse 0 1");
            Assert.Single(Object.FindObjectsOfType<WeaponBasic>());

            Do("press F");
            Assert.True(tank.flashlight.activeSelf && tank.headlights.activeSelf);
            Do("press F");
            Assert.False(tank.flashlight.activeSelf);
        }

        [Fact]
        public void ExplosionsFollowTheTeamAndFriendlyFireRules()
        {
            GameControl.gc.SpawnTank(new Vector3(0, 0, 4.5f), Vector3.zero, true, 11111);
            Do("wait 0.1");
            Initialization friend = Spawned("Tank");
            void ShellBetween()
            {
                var shell = Object.Instantiate(GameControl.gc.WeaponList[0], new Vector3(0, 0.2f, 2.25f), Quaternion.identity).GetComponent<WeaponBasic>();
                shell.parentTank = tank.gameObject;
                shell.parentInit = tank;
                shell.explosionSize = 6;
                Do("wait 1");
            }

            ShellBetween();
            Assert.True(tank.healthCurrent < tank.healthMax);
            Assert.Equal(friend.healthMax, friend.healthCurrent);

            GameControl.gc.friendlyFire = true;
            ShellBetween();
            Assert.True(friend.healthCurrent < friend.healthMax);
        }

        [Theory]
        [InlineData("[001-1-]")]
        [InlineData("[001-3-]")]
        [InlineData("[001-4-]")]
        [InlineData("[001-5-]")]
        [InlineData("[002-1-]")]
        [InlineData("[002-2-]")]
        [InlineData("[002-4-]")]
        [InlineData("[002-5-]")]
        public void EachWeaponDamagesATargetAhead(string weapon)
        {
            Initialization target = TargetAhead(40);
            Do("wait 5");
            Fire(weapon);
            Do("wait 8");
            Assert.True(target.healthCurrent < 1000);
            Assert.Empty(Engine.Errors);
            Assert.Empty(Object.FindObjectsOfType<WeaponBasic>());
        }
    }
}

/*
 * Plays the Firing Range as the player's tank, covering driving, aiming, firing each weapon,
 * damage and armor, deaths, range targets, the inventory, the HUD, pausing and sound. The
 * constructor starts the game, enters the range and keeps the player's tank. TargetAhead places a
 * target in front, Fire picks a weapon and holds the trigger, and Shot places a shell owned by the
 * player. Most checks wait a set time through Do, then read fields on Initialization and its
 * sibling components.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace TankMania.Tests
{
    /// <summary>The player's tank in the Firing Range.</summary>
    public class RangeTests : Play
    {
        /// <summary>
        /// Found by name right after the range loads, before any other unit named "Tank" is
        /// spawned.
        /// </summary>
        readonly Initialization tank;

        public RangeTests()
        {
            Start();
            Do("click \"Play Firing Range\"", "wait 0.1");
            tank = Find<Initialization>("Tank");
        }

        /// <summary>
        /// Takes the last unit with the given name. Tests call it right after spawning, to reach
        /// the new unit instead of the player.
        /// </summary>
        Initialization Spawned(string name) => Object.FindObjectsOfType<Initialization>().Last(u => u.name == name);

        // A target straight ahead of the player, after its appearing delay
        Initialization TargetAhead(float z, int health = 1000, int armor = 0, float armorBlock = 0, RangeTarget.DeathType death = RangeTarget.DeathType.TurnDead, float respawn = 5)
        {
            // GameControl's ReplaceTarget coroutine is given no target to replace, so the wait
            // covers the respawn delay plus a tenth of a second. Single then finds the target by
            // its z and fails if two targets share it.
            GameControl.gc.StartCoroutine(GameControl.gc.ReplaceTarget(null, new Vector3(0, 3, z), Quaternion.identity, death, health, armor, armorBlock, respawn, 0, 0, 0));
            Do("wait " + (respawn + 0.1f));
            return Object.FindObjectsOfType<RangeTarget>().Single(t => t.transform.position.z == z).GetComponent<Initialization>();
        }

        void Fire(string weapon, float seconds = 1)
        {
            // The weapon is chosen by its id, then the left mouse button is held for the given
            // seconds.
            tank.GetComponent<Shooting>().weapon = GameControl.FindWeaponNumber(weapon);
            Do("mouse 0 " + seconds);
        }

        /// <summary>
        /// Each row pairs a five-digit layout with the five parts, maximum health and damage
        /// modifier it should give.
        /// </summary>
        [Theory]
        [InlineData(33135, GameControl.TrackParts.wheels, GameControl.GirderParts.none, GameControl.ArmorParts.light, GameControl.TurretParts.destroyer, GameControl.BarrelParts.autoCannon, 350, 0.55f)]
        [InlineData(24443, GameControl.TrackParts.rubber, GameControl.GirderParts.spaced, GameControl.ArmorParts.spaced, GameControl.TurretParts.spaced, GameControl.BarrelParts.suppressed, 425, 0.9f)]
        [InlineData(12322, GameControl.TrackParts.metal, GameControl.GirderParts.sideSkirts, GameControl.ArmorParts.heavy, GameControl.TurretParts.open, GameControl.BarrelParts.smooth, 600, 1.1f)]
        public void EachLayoutDigitGivesItsPartsAndStats(int layout, GameControl.TrackParts tracks, GameControl.GirderParts girders, GameControl.ArmorParts armor, GameControl.TurretParts turret, GameControl.BarrelParts barrel, int health, float damage)
        {
            // false spawns an enemy, which is why its turret is expected in redDark.
            GameControl.gc.SpawnTank(new Vector3(20, 0, 20), Vector3.zero, false, layout);
            Do("wait 0.1");
            Initialization enemy = Spawned("Tank");
            Assert.Equal((tracks, girders, armor, turret, barrel), (enemy.tracks, enemy.girders, enemy.armorLevel, enemy.turret, enemy.barrel));
            // Wheels show track object 1 and hide object 0, and no other track type may give that
            // pair.
            Assert.Equal(tracks == GameControl.TrackParts.wheels, enemy.trackObjects[1].activeSelf && !enemy.trackObjects[0].activeSelf);
            Assert.True(enemy.turretObjects[(int)turret].activeSelf && enemy.turretObject.activeSelf && enemy.barrelObject.activeSelf);
            Assert.Equal(health, enemy.healthMax);
            Assert.Equal(damage, enemy.damageMod, 3);
            Assert.Equal(GameControl.gc.redDark, enemy.turretObject.GetComponent<Renderer>().sharedMaterials[0]);

            // With the default save, the player's own tank is expected to have a closed turret, a
            // rifled barrel, 500 health and blueDark.
            Assert.Equal((GameControl.TurretParts.closed, GameControl.BarrelParts.rifled), (tank.turret, tank.barrel));
            Assert.Equal(500, tank.healthMax);
            Assert.Equal(GameControl.gc.blueDark, tank.turretObject.GetComponent<Renderer>().sharedMaterials[0]);
        }

        [Fact]
        public void TheSavedLoadoutIsShownWhenItsPartsAreUnlocked()
        {
            // The loadout is edited from the main menu, then the range is entered again so the
            // tank is rebuilt from it.
            Do("press Escape", "click \"Main Menu\"");
            // Turret 2 is equipped but not unlocked, so the closed turret is expected to stay.
            // Barrel 1 is both, so it shows smooth with a 1.1 damage modifier.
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
            // Two seconds of W is expected to cover more than 10 units forward.
            Do("press W 2");
            Assert.True(tank.transform.position.z > 10);
            // With no key held, the tank is expected to enter Autobrake and come to rest.
            Do("wait 2");
            Assert.Equal(Movement.DrivingState.Autobrake, tank.GetComponent<Movement>().drivingState);
            Assert.True(rb.velocity.magnitude < 0.1f);

            // W and Space are held directly through Input so they stay down together, and the
            // handbrake is expected to keep the tank still. Both are let go afterwards so later
            // presses start clean.
            Input.SetKey(KeyCode.W, true);
            Input.SetKey(KeyCode.Space, true);
            Do("wait 1");
            Assert.Equal(Movement.DrivingState.Handbrake, tank.GetComponent<Movement>().drivingState);
            Assert.True(rb.velocity.magnitude < 0.1f);
            Input.SetKey(KeyCode.W, false);
            Input.SetKey(KeyCode.Space, false);

            Do("press A 1");
            // Turning with A lowers the yaw, which Unity reports wrapped into 0 to 360. One second
            // lands between 270 and 359.
            float yaw = tank.transform.eulerAngles.y;
            Assert.True(yaw > 270 && yaw < 359);

            Do("press W 8");
            // After eight seconds the speed may exceed maxSpeed by at most 1 and must be within 2
            // below it.
            Assert.True(tank.velocity <= tank.maxSpeed + 1 && tank.velocity > tank.maxSpeed - 2);
        }

        [Fact]
        public void AFlippedTankRightsItselfAndAFallenOneIsPutBack()
        {
            // Rolled upside down, the tank is expected to right itself within six seconds, with
            // its up axis nearly vertical.
            tank.transform.rotation = Quaternion.Euler(0, 0, 180);
            Do("wait 6");
            Assert.False(tank.GetComponent<Movement>().isFlipped);
            Assert.True(tank.transform.up.y > 0.99f);

            // Dropped far below the ground, the tank is expected back at the origin near ground
            // level a tenth of a second later.
            tank.transform.position = new Vector3(50, -150, 50);
            Do("wait 0.1");
            Assert.True(tank.transform.position.x == 0 && tank.transform.position.z == 0 && tank.transform.position.y < 2);
        }

        [Fact]
        public void RammingAtSpeedDamagesBothTanks()
        {
            // The other tank faces the player head on, 40 units ahead.
            GameControl.gc.SpawnTank(new Vector3(0, 0, 40), new Vector3(0, 180, 0), false, 22222);
            Do("wait 0.1");
            Initialization other = Spawned("Tank");
            // Raising maxSpeed to 20 lets four seconds of driving reach a speed at which the
            // collision hurts both tanks.
            tank.maxSpeed = 20;
            Do("press W 4");
            Assert.True(tank.healthCurrent < tank.healthMax);
            Assert.True(other.healthCurrent < other.healthMax);
        }

        [Fact]
        public void MouseLookTurnsTurretAndBarrelWithinTheClamps()
        {
            // A friendly tank three units behind the player stands in the third-person camera's
            // way, so the camera is expected closer than −4.
            GameControl.gc.SpawnTank(new Vector3(0, 0, -3), Vector3.up, true);
            Do("wait 0.5");
            Assert.True(tank.cameraThirdPerson.transform.localPosition.z > -4);
            // A 450 sideways look turns the turret 45 degrees. A −600 vertical look leaves the
            // barrel pitch clamped at 10.
            Do("look 450 0", "wait 1.5");
            Assert.Equal(45, tank.turretObject.transform.localEulerAngles.y, 0);
            Do("look 0 -600", "wait 1.5");
            float pitch = tank.barrelObject.transform.localEulerAngles.x;
            Assert.Equal(10, pitch, 0);

            Do("press Escape", "click \"Main Menu\"");
            // With the destroyer turret equipped and unlocked, the same look keeps the turret
            // still and turns the barrel instead, stopping at 30 degrees.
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
            // Aiming switches from the third-person camera to the scope camera, and shows the aim
            // dot in place of the health text.
            Do("mouse 1");
            Assert.True(cam.isAiming && tank.cameraAim.activeSelf && !tank.cameraThirdPerson.activeSelf);
            Assert.True(tank.aimDot.activeSelf && !tank.healthText.activeSelf);
            float fov = tank.cameraAim.GetComponent<Camera>().fieldOfView;
            Do("scroll 1");
            // One scroll step narrows the view by 15 × fov / 90, so 90 becomes 75. Zoom level 2
            // moves sensitivity 40% toward the scoped value: with 3 and 1 it becomes 3 − 2 × 0.4 =
            // 2.2.
            Assert.Equal(fov - 15 * fov / 90, tank.cameraAim.GetComponent<Camera>().fieldOfView, 3);
            Assert.Equal(2, cam.zoomLevel);
            Assert.Equal(tank.sensitivity - (tank.sensitivity - tank.sensitivityScoped) * 0.4f, tank.sensitivityCurrent, 4);
            // Leaving aim mode restores the normal sensitivity exactly.
            Do("mouse 1");
            Assert.False(cam.isAiming);
            Assert.Equal(tank.sensitivity, tank.sensitivityCurrent);
        }

        [Fact]
        public void HoldingChargesAndReleasingFiresWithRecoilThenReloads()
        {
            tank.GetComponent<Shooting>().weapon = 0;
            GameControl.gc.WeaponList[0].GetComponent<WeaponBasic>().volleyDelay = 1;
            // A half-second charge is expected to release a shell of power about 0.5, push the
            // tank backwards and emit 20 smoke particles. The reload then has more than 4.5
            // seconds left.
            Do("wait 5", "mouse 0 0.5");
            Assert.False(tank.isCurrentlyShooting);
            Assert.True(tank.reloadTime > 4.5f);
            Assert.True(tank.GetComponent<Rigidbody>().velocity.z < 0);
            Assert.Equal(20, tank.smokeBurst.emitted);
            WeaponBasic shell = Find<WeaponBasic>();
            Assert.Equal(0.5f, shell.power, 1);
            Assert.Equal(-1, tank.GetComponent<Inventory>().WeaponCount[tank.GetComponent<Shooting>().weapon]);

            // A second hold during the reload fires nothing, so only the first shell exists.
            Do("mouse 0 1");
            Assert.Single(Object.FindObjectsOfType<WeaponBasic>());

            // F toggles the flashlight and the headlights together.
            Do("press F");
            Assert.True(tank.flashlight.activeSelf && tank.headlights.activeSelf);
            Do("press F");
            Assert.False(tank.flashlight.activeSelf);
        }

        [Fact]
        public void ExplosionsFollowTheTeamAndFriendlyFireRules()
        {
            // true spawns a friendly tank 4.5 units ahead. The shell goes halfway, at 2.25, with
            // its blast enlarged to 6 so it reaches both tanks.
            GameControl.gc.SpawnTank(new Vector3(0, 0, 4.5f), Vector3.zero, true, 11111);
            Do("wait 0.1");
            Initialization friend = Spawned("Tank");
            void ShellBetween()
            {
                WeaponBasic shell = Shot("[001-1-]", new Vector3(0, 0.2f, 2.25f));
                shell.explosionSize = 6;
                Do("wait 1");
            }

            // Without friendly fire, the player's own shell hurts the player but not the ally.
            ShellBetween();
            Assert.True(tank.healthCurrent < tank.healthMax);
            Assert.Equal(friend.healthMax, friend.healthCurrent);

            GameControl.gc.friendlyFire = true;
            ShellBetween();
            Assert.True(friend.healthCurrent < friend.healthMax);
        }

        /// <summary>
        /// Each weapon id is fired at a fresh target 40 units ahead. Eight seconds later the target
        /// must have lost health, Engine.Errors must be empty and no shell may remain.
        /// </summary>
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
    
        [Fact]
        public void XPGoesToTheWeaponsTreeOutsideTheFiringRangeOnly()
        {
            // Hits inside the Firing Range give no tree XP.
            Initialization target = TargetAhead(30);
            Do("wait 5");
            Fire("[002-1-]");
            Do("wait 3");
            Assert.True(target.healthCurrent < 1000);
            Assert.Equal(new[] { 0, 0 }, Save.treeXP);

            // Changing gameMode in place is enough for the next hit to pay XP, and this weapon's
            // XP goes only to the second tree entry.
            GameControl.gc.gameMode = GameControl.GameModes.TowerOfTurrets;
            Do("wait 2");
            Fire("[002-1-]");
            Do("wait 3");
            Assert.Equal(0, Save.treeXP[0]);
            Assert.True(Save.treeXP[1] > 0);
        }

        [Fact]
        public void BouncesStickingTeleportsAndDebuffsEachDoTheirPart()
        {
            Initialization target = TargetAhead(25);
            Do("wait 5");
            Fire("[001-2-]");
            WeaponBasic bouncer = Find<WeaponBasic>();
            // Polls every hundredth of a second, up to 0.6 seconds, until bounceNumber changes
            // from 2. The bounced shell's damage is then expected above 25.
            for (int i = 0; i < 60 && bouncer.bounceNumber == 2; i++) Do("wait 0.01");
            Assert.True(bouncer.damage > 25 && target.healthCurrent < 1000);
            Do("wait 8");

            // The sticky shell is expected to attach under a "Sticky Parent" object inside the
            // target, lose its Rigidbody and keep hurting the target over the next two seconds.
            Fire("[001-4-]");
            Do("wait 0.8");
            WeaponBasic sticky = Find<WeaponBasic>();
            Assert.Equal("Sticky Parent", sticky.transform.parent.name);
            Assert.Same(target.transform, sticky.transform.parent.parent);
            Assert.Null(sticky.GetComponent<Rigidbody>());
            int health = target.healthCurrent;
            Do("wait 2");
            Assert.True(target.healthCurrent < health);

            Do("wait 4");
            // The [002-3-] shot is expected to move the target away from where it was placed.
            Fire("[002-3-]");
            Do("wait 2");
            Assert.NotEqual(new Vector3(0, 3, 25), target.transform.position);
        }

        /// <summary>
        /// Instantiates the weapon prefab at a position and sets the player's tank as its parent,
        /// so team checks treat it as the player's shot.
        /// </summary>
        WeaponBasic Shot(string weapon, Vector3 position)
        {
            var shot = Object.Instantiate(GameControl.gc.WeaponList[GameControl.FindWeaponNumber(weapon)], position, Quaternion.identity).GetComponent<WeaponBasic>();
            shot.parentTank = tank.gameObject;
            shot.parentInit = tank;
            return shot;
        }

        [Fact]
        public void ShotsFindTheirTargetsAndExplodeOnceNearOne()
        {
            GameControl.gc.SpawnTank(new Vector3(10, 0, 40), Vector3.zero, false, 11111);
            Initialization target = TargetAhead(25);
            Fire("[002-1-]", 0.5f);
            WeaponBasic seeker = Find<WeaponBasic>();
            Do("wait 0.1");
            // The seeker is expected to track the enemy tank, with targetType 3, rather than the
            // target ahead.
            Assert.Equal((Spawned("Tank").gameObject, 3), (seeker.trackingTarget, seeker.targetType));

            // Dropped from ten units up, this shell is expected to have cleared canHitWithoutY
            // within 0.07 seconds.
            WeaponBasic skyfall = Shot("[002-5-]", new Vector3(0, 10, 25));
            Do("wait 0.07");
            Assert.False(skyfall.canHitWithoutY);

            // The mine sits beside the enemy tank with canExplode off, yet exactly one explosion
            // is expected near it. The loop polls for up to 0.3 seconds for an explosion within
            // 0.1 units.
            WeaponBasic mine = Shot("[002-2-]", new Vector3(10, 2.5f, 38));
            mine.canExplode = false;
            Explosion[] AtMine() => Object.FindObjectsOfType<Explosion>().Where(e => Vector3.Distance(e.transform.position, mine.transform.position) < 0.1f).ToArray();
            for (int i = 0; i < 30 && AtMine().Length == 0; i++) Do("wait 0.01");
            Assert.Single(AtMine());
            Do("wait 0.05");
            Assert.Equal(new[] { 2, 3 }, mine.splitObjectCounts);
        }

        [Fact]
        public void ArmorBlocksAndWearsAndDamageNumbersRise()
        {
            // With 100 armor and block 0.5, 40 damage takes 20 health (980) and 40 armor (60).
            // Another 100 takes 50 health (930) and the remaining armor, and with both flags the
            // full 100 reaches health (830). Damage numbers appear, two after the first hit, and
            // are gone after three seconds.
            Initialization target = TargetAhead(30, 1000, 100, 0.5f);
            target.GetComponent<Deaths>().DamageTank(40);
            Assert.Equal((980, 60), (target.healthCurrent, target.armor));
            Assert.Equal(2, Object.FindObjectsOfType<DamageNumber>().Length);
            target.GetComponent<Deaths>().DamageTank(100);
            Assert.Equal((930, 0), (target.healthCurrent, target.armor));
            target.GetComponent<Deaths>().DamageTank(100, true, true);
            Assert.Equal(830, target.healthCurrent);
            Do("wait 3");
            Assert.Empty(Object.FindObjectsOfType<DamageNumber>());

            // RepairArmor adds 30 to the player's 100 armor, giving 130.
            tank.GetComponent<Deaths>().RepairArmor(30);
            Assert.Equal(130, tank.armor);
        }

        [Fact]
        public void LowHealthSmokesBurnsAndWarns()
        {
            // Traced from 500 health: 200 damage leaves 300 with warning_25, and 100 more leaves
            // 200 with warning_50 but no smoke. Then 90 more leaves 110 with engine smoke, and 70
            // more leaves 40 with warning_75, engine fire and fire_burn.
            var deaths = tank.GetComponent<Deaths>();
            deaths.DamageTank(200);
            Do("wait 0.1");
            Assert.True(tank.audioController.IsPlaying("warning_25"));
            deaths.DamageTank(100);
            Do("wait 0.1");
            Assert.True(tank.audioController.IsPlaying("warning_50") && !tank.smokeEngine.isPlaying);
            deaths.DamageTank(90);
            Do("wait 0.1");
            Assert.True(tank.smokeEngine.isPlaying && !tank.fireEngine.isPlaying);
            deaths.DamageTank(70);
            Do("wait 0.1");
            Assert.True(tank.audioController.IsPlaying("warning_75") && tank.fireEngine.isPlaying && tank.audioController.IsPlaying("fire_burn"));
            // Negative damage with both flags heals 400, to 440, and every effect is expected to
            // stop.
            deaths.DamageTank(-400, true, true);
            Do("wait 0.1");
            Assert.False(tank.smokeEngine.isPlaying || tank.fireEngine.isPlaying || tank.audioController.IsPlaying("fire_burn"));
        }

        [Fact]
        public void ASmallFinalHitKillsNormallyAndABigOneBlowsTheTankApart()
        {
            GameControl.gc.SpawnTank(new Vector3(30, 0, 30), Vector3.zero, false, 12211);
            GameControl.gc.SpawnTank(new Vector3(-30, 0, 30), Vector3.zero, false, 12211);
            Do("wait 0.1");
            Initialization[] enemies = Object.FindObjectsOfType<Initialization>().Where(u => u.name == "Tank" && !u.isPlayer).ToArray();
            // 20 damage on 10 health is a small final hit. The turret gets a Rigidbody but the
            // armor plate does not, the dead material is applied and 50 fireball particles are
            // emitted.
            enemies[0].healthCurrent = 10;
            enemies[0].GetComponent<Deaths>().DamageTank(20);
            Assert.True(enemies[0].isDead && !enemies[0].GetComponent<Shooting>().enabled);
            Assert.NotNull(enemies[0].turretObject.GetComponent<Rigidbody>());
            Assert.Null(enemies[0].armorObjects[0].transform.GetChild(0).GetComponent<Rigidbody>());
            Assert.Equal(GameControl.gc.dead, enemies[0].GetComponent<Renderer>().sharedMaterials[0]);
            Assert.Equal(50, enemies[0].fireball.emitted);

            GameObject plate = enemies[1].armorObjects[0].transform.GetChild(0).gameObject;
            // A hit of healthMax + 400 leaves the plate parented to the tank. It gets a Rigidbody,
            // the Projectile tag and an enabled MeshCollider, and death_extreme plays.
            enemies[1].GetComponent<Deaths>().DamageTank(enemies[1].healthMax + 400);
            Assert.True(enemies[1].isDead);
            Assert.Same(enemies[1].transform, plate.transform.parent);
            Assert.NotNull(plate.GetComponent<Rigidbody>());
            Assert.Equal("Projectile", plate.tag);
            Assert.True(plate.GetComponent<MeshCollider>().enabled);
            Assert.True(enemies[1].audioController.IsPlaying("death_extreme"));
        }

        [Fact]
        public void TargetsAppearMoveDieByTheirTypeAndComeBack()
        {
            // After 5.2 seconds the range's seven targets exist, and each is recorded in
            // rangeTargetList.
            Do("wait 5.2");
            RangeTarget[] targets = Object.FindObjectsOfType<RangeTarget>();
            Assert.Equal(7, targets.Length);
            Assert.Equal(7, GameControl.gc.rangeTargetList.Count);
            // The target with horizontalDistance 25 moves, so its x changes within half a second.
            RangeTarget mover = targets.Single(t => t.horizontalDistance == 25);
            float x = mover.transform.position.x;
            Do("wait 0.5");
            Assert.NotEqual(x, mover.transform.position.x);
            Assert.EndsWith("tm", mover.GetComponent<Initialization>().usernameDisplay.GetComponent<TMPro.TextMeshPro>().text);

            // The still TurnDead target with 100 health is expected to turn the dead material. The
            // moving one loses its constraints and falls below 9 within a second.
            RangeTarget still = targets.First(t => t.deathType == RangeTarget.DeathType.TurnDead && t.health == 100);
            still.GetComponent<Deaths>().DamageTank(500);
            Assert.Equal(GameControl.gc.dead, still.transform.Find("Target Outer").GetComponent<Renderer>().material);
            mover.GetComponent<Deaths>().DamageTank(500);
            Assert.Equal(RigidbodyConstraints.None, mover.GetComponent<Rigidbody>().constraints);
            Do("wait 1");
            Assert.True(mover.transform.position.y < 9);

            // The ZeroG target loses gravity as soon as it dies. The Delete target, with no
            // respawn delay, is destroyed within a tenth of a second, which Unity reports as ==
            // null.
            Initialization zeroG = TargetAhead(30, 10, 0, 0, RangeTarget.DeathType.ZeroG, 1);
            Initialization deleted = TargetAhead(40, 10, 0, 0, RangeTarget.DeathType.Delete, 0);
            zeroG.GetComponent<Deaths>().DamageTank(50);
            deleted.GetComponent<Deaths>().DamageTank(50);
            Assert.False(zeroG.GetComponent<Rigidbody>().useGravity);
            Do("wait 0.1");
            Assert.True(deleted == null);

            // Five seconds on, the count is seven plus one and the killed still target's object is
            // gone. A target at (−100, 3, −100) is back alive with 100 health.
            Do("wait 5");
            Assert.Equal(7 + 1, Object.FindObjectsOfType<RangeTarget>().Length);
            Assert.True(still == null);
            Initialization back = Object.FindObjectsOfType<RangeTarget>().Single(t => t.transform.position == new Vector3(-100, 3, -100)).GetComponent<Initialization>();
            Assert.Equal((100, false), (back.healthCurrent, back.isDead));
        }

        [Fact]
        public void TheInventoryOpensInBothModesAndChoosesAWeapon()
        {
            Shooting shooting = tank.GetComponent<Shooting>();
            Inventory inventory = tank.GetComponent<Inventory>();
            Do("hold I", "hover Cluster");
            Assert.True(inventory.open && tank.inventoryOpen && inventory.inventoryScreen.activeSelf);
            Assert.Equal(10, Object.FindObjectsOfType<InventoryWeapon>().Length);
            // The first list holds ten weapons, two per tier, ordered from tier 5 down to 1.
            Assert.Equal(new[] { 5, 5, 4, 4, 3, 3, 2, 2, 1, 1 }, inventory.inventoryList.GetChild(0).GetComponentsInChildren<InventoryWeapon>().Select(w => GameControl.FindWeaponTier(w.weaponNumber)));
            Do("wait 0.1");
            Assert.False(inventory.open || inventory.inventoryScreen.activeSelf);
            Assert.Equal(GameControl.FindWeaponNumber("[001-3-]"), shooting.weapon);
            // Opening and releasing without hovering leaves the weapon unchanged.
            Do("hold I", "wait 0.2");
            Assert.Equal(GameControl.FindWeaponNumber("[001-3-]"), shooting.weapon);

            PlayerPrefs.SetString("Inventory Preference", "Press and Click");
            Do("press I", "wait 0.1");
            Assert.True(inventory.open);
            // In this mode a right click shows the info panel. A left click picks the weapon,
            // closes the inventory and locks the cursor again.
            Do("rclick Seeker");
            Assert.Equal("Seeker", inventory.weaponInfo.GetComponent<WeaponInfo>().weaponName.text);
            Assert.True(inventory.weaponInfo.activeSelf);
            Do("click Seeker");
            Assert.False(inventory.open);
            Assert.Equal(GameControl.FindWeaponNumber("[002-1-]"), shooting.weapon);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void TheHudShowsTheTanksStateAndOtherUnitsShowTheirsOverhead()
        {
            // The enemy's overhead health shows in the same screen dump, as 575/575.
            GameControl.gc.SpawnTank(new Vector3(20, 0, 20), Vector3.zero, false, 12211);
            tank.GetComponent<Shooting>().weapon = GameControl.FindWeaponNumber("[001-5-]");
            tank.GetComponent<Deaths>().DamageTank(50);
            Do("wait 5", "press W 1");
            // After 50 damage the HUD shows 450/500, 100 armor, Artillery Flare and a non-zero
            // speed out of 30. The weapon frame is HSV(0.15, 1, 1) and the reload bar is full.
            string screen = Show();
            Assert.Contains("[Health] 450/500", screen);
            Assert.Contains("[Armor] 100 ~ 0%", screen);
            Assert.Contains("[Weapon] Artillery Flare", screen);
            Assert.Matches(@"\[Speed\] [1-9]\d* / 30tm", screen);
            Assert.Equal(Color.HSVToRGB(0.15f, 1, 1), tank.weaponFrame.GetComponent<UnityEngine.UI.Image>().color);
            Assert.Equal(1, tank.reloadBar.GetComponent<UnityEngine.UI.Image>().fillAmount);
            Assert.Contains("[Health] 575/575", screen);

            // Mouse0 is held directly for half a second, so the power bar reads about half. A
            // second after release, the reload bar reads between 0.1 and 0.3.
            Input.SetKey(KeyCode.Mouse0, true);
            Do("wait 0.5");
            Assert.Equal(0.5f, tank.powerBar.GetComponent<UnityEngine.UI.Image>().fillAmount, 1);
            Input.SetKey(KeyCode.Mouse0, false);
            Do("wait 1");
            Assert.InRange(tank.reloadBar.GetComponent<UnityEngine.UI.Image>().fillAmount, 0.1f, 0.3f);

            Do("mouse 1", "look 450 0", "wait 0.1");
            Assert.NotEqual(0, tank.aimTurretDirection.transform.eulerAngles.z);
        }

        [Fact]
        public void PausingStopsTheGameAndTheMenuBanksWhatWasEarned()
        {
            // Escape pauses and frees the cursor, and looking while paused must not turn the
            // turret.
            Do("press Escape");
            Assert.True(tank.paused);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Do("look 450 0", "wait 1");
            Assert.Equal(0, tank.turretObject.transform.localEulerAngles.y, 1);
            Do("click Resume");
            Assert.False(tank.paused);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            // Returning to the menu banks the earnings. 120 XP and 3 sines move to the totals, the
            // earned fields reset to 0, the level reads 2 and totalXP is written to prefs.
            Save.xpEarned = 120;
            Save.sinesEarned = 3;
            Do("press Escape", "click \"Main Menu\"", "wait 0.1");
            Assert.Equal("Main Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal((120, 3, 0, 0, 2), (Save.totalXP, Save.sines, Save.xpEarned, Save.sinesEarned, Save.level));
            Assert.Equal(120, PlayerPrefs.GetInt("totalXP"));
        }

        [Fact]
        public void SoundsPlayStopAndChangePitch()
        {
            // The ambience plays forest, and the new tank's engine_start gives way to engine_idle
            // within two seconds.
            AudioController ambience = GameObject.Find("Ambience").GetComponentInChildren<AudioController>();
            Assert.True(ambience.IsPlaying("forest"));
            Assert.True(tank.audioController.IsPlaying("engine_start"));
            Do("wait 2");
            Assert.False(tank.audioController.IsPlaying("engine_start"));
            Assert.True(tank.audioController.IsPlaying("engine_idle"));

            // Play, pitch and stop are checked on the sound's own AudioSource. tot_ding is
            // expected to finish within 0.6 seconds.
            ambience.PlaySound("tot_ding", false);
            Sound ding = ambience.sounds.Single(x => x.name == "tot_ding");
            Assert.True(ding.source.isPlaying);
            ambience.ChangePitch("tot_ding", 2);
            Assert.Equal(2, ding.source.pitch);
            Do("wait 0.6");
            Assert.False(ambience.IsPlaying("tot_ding"));
            ambience.StopSound("forest");
            Assert.False(ambience.IsPlaying("forest"));

            // Each of the three calls with an unknown name is expected to log one warning.
            var log = new System.Collections.Generic.List<string>();
            Engine.Log = log.Add;
            ambience.PlaySound("no_such_sound");
            ambience.ChangePitch("no_such_sound", 2);
            ambience.StopSound("no_such_sound");
            Assert.Equal(3, log.Count(l => l.StartsWith("[warning] Sound name 'no_such_sound' not found")));
        }
    }
}

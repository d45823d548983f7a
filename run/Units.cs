// The unit prefabs GameControl spawns: tank, turret, range target, health dispenser and supply crates.
// Plain sizes; blank art: every mesh is a MeshRenderer with the team materials and a sphere collider.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TankMania.Run.Build;

namespace TankMania.Run
{
    /// <summary>
    /// Builds the inventory entries and the unit prefabs through Engine.BuildPrefab and stores them
    /// in Assets' static fields. It needs Assets.Create to have run, because every unit reads
    /// Assets' materials or its damage number, smoke trail or audio controller prefab. Each unit is
    /// put together by creating child GameObjects and assigning them to public fields of
    /// Initialization and the other components, while Set writes private serialized fields by
    /// reflection. Tank and Turret use both the Displays and Explosions helpers, Target uses only
    /// Displays, and the dispenser fills its own DispenserHandler fields in the same pattern.
    /// </summary>
    static class Units
    {
        public static void Create()
        {
            Assets.inventoryWeapon = Engine.BuildPrefab(() =>
            {
                GameObject g = Go("Inventory Weapon");
                var inv = g.AddComponent<InventoryWeapon>();
                // The button carries both the click and the hover handler of InventoryWeapon;
                // since its parent holds the InventoryWeapon, Labels in Commands can find it by
                // the weapon's name.
                GameObject button = Go("Button", g);
                button.AddComponent<Button>().onClick.AddListener(inv.ClickOn);
                button.AddComponent<PointerEvents>().enter.AddListener(inv.HoverOver);
                // Set looks fields up by name, so a misspelled name makes GetField return null and
                // the SetValue call throw.
                Set(inv, "weaponNameObject", Text("Name", button));
                Set(inv, "weaponImageObject", Image("Image", g));
                Set(inv, "weaponCountObject", Text("Count", g));
                Image("Frame", g);
                return g;
            });
            // The divider prefab is an empty object named Inventory Row.
            Assets.inventoryDivider = Engine.BuildPrefab(() => Go("Inventory Row"));
            Assets.tank = Engine.BuildPrefab(Tank);
            Assets.turret = Engine.BuildPrefab(Turret);
            Assets.target = Engine.BuildPrefab(Target);
            Assets.healthDispenser = Engine.BuildPrefab(Dispenser);
            // The three crates differ only in name and CrateType.
            Assets.woodenCrate = Engine.BuildPrefab(() => Crate("Wooden Crate", CrateHandler.CrateType.Wooden));
            Assets.reinforcedCrate = Engine.BuildPrefab(() => Crate("Reinforced Crate", CrateHandler.CrateType.Reinforced));
            Assets.enchantedCrate = Engine.BuildPrefab(() => Crate("Enchanted Crate", CrateHandler.CrateType.Enchanted));
        }

        // A [SerializeField] private field, set as the Inspector would
        public static void Set(object component, string field, object value) =>
            component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(component, value);

        /// <summary>
        /// Adds the physics body and a collider of the given radius; frozen locks both position and
        /// rotation, and is used for the turret, the target and the dispenser, while the tank stays
        /// free.
        /// </summary>
        static Rigidbody Body(GameObject g, float mass, float radius, bool frozen)
        {
            var rb = g.AddComponent<Rigidbody>();
            rb.mass = mass;
            if (frozen) rb.constraints = RigidbodyConstraints.FreezeAll;
            g.AddComponent<MeshCollider>().radius = radius;
            return rb;
        }

        // The overhead health and armor displays of a unit that isn't the player
        static void Displays(Initialization t, GameObject root, float height)
        {
            // Every display part hangs under one Display child raised by height: 3 for the tank,
            // 3.5 for the turret and 2.5 for the target. The armor text sits 0.5 below and the
            // username 0.5 above the health text.
            GameObject d = Go("Display", root, 0, height);
            t.displayParent = d;
            t.healthDisplayBorder = Go("Health Border", d);
            t.healthDisplayBackground = Go("Health Background", d);
            t.healthDisplayBar = Go("Health Bar", d);
            // Only the two bars get SpriteRenderers; the borders, the backgrounds and the loss bar
            // are empty objects.
            t.healthDisplayBar.AddComponent<SpriteRenderer>();
            t.healthDisplayBarLoss = Go("Health Bar Loss", d);
            t.healthDisplayText = Text3D("Health", d).gameObject;
            t.armorDisplayBorder = Go("Armor Border", d);
            t.armorDisplayBackground = Go("Armor Background", d);
            t.armorDisplayBar = Go("Armor Bar", d);
            t.armorDisplayBar.AddComponent<SpriteRenderer>();
            t.armorDisplayText = Text3D("Armor", d, -0.5f).gameObject;
            t.usernameDisplay = Text3D("Username", d, 0.5f).gameObject;
        }

        static void Explosions(Initialization t, GameObject root)
        {
            GameObject p = Go("Particles", root);
            t.smokeEngine = Particles("Smoke Engine", p);
            t.fireEngine = Particles("Fire Engine", p);
            t.smokeBurst = Particles("Smoke Burst", p);
            t.smokePlume = Particles("Smoke Plume", p);
            t.fireball = Particles("Fireball", p);
            t.explosionShrapnel = Particles("Explosion Shrapnel", p);
            t.shrapnel = Particles("Shrapnel", p);
            t.smokeTrail = Assets.smokeTrail;
        }

        static GameObject Tank()
        {
            GameObject g = Go("Tank");
            g.layer = LayerMask.NameToLayer("Tank");
            var t = g.AddComponent<Initialization>();
            g.AddComponent<MeshRenderer>().sharedMaterials = new[] { Assets.neutralDark, Assets.neutralMid, Assets.neutralLight };
            // The tank's body is the only one here built unfrozen: mass 200 with a collider radius
            // of 1.2.
            t.rb = Body(g, 200, 1.2f, false);
            t.acceleration = 100;

            // Tracks and wheels: the meshes, and the wheel colliders that drive
            var movement = g.AddComponent<Movement>();
            // Both lists start empty and receive one WheelInfos per axle in the loop below, the
            // track lists when i is 0 and the wheel lists when i is 1.
            movement.trackInfos = new List<WheelInfos>();
            movement.wheelInfos = new List<WheelInfos>();
            t.trackObjects = new List<GameObject> { Go("Tracks", g), Go("Wheels", g) };
            // Runs twice: i 0 builds under Tracks, adds the two track meshes and fills trackInfos,
            // and i 1 builds under Wheels and fills wheelInfos. Each pass makes a steering front
            // axle at z 1.2 and a non-steering rear axle at z -1.2, giving eight wheel parts and
            // eight wheel colliders in all.
            for (int i = 0; i < 2; i++)
            {
                GameObject parent = t.trackObjects[i], colliders = Go("WheelColliders", parent);
                if (i == 0) { Part("Track L", parent, -1, -0.4f, 0); Part("Track R", parent, 1, -0.4f, 0); }
                for (int axle = 0; axle < 2; axle++)
                {
                    float z = axle == 0 ? 1.2f : -1.2f;
                    var info = new WheelInfos { steering = axle == 0 };
                    string where = axle == 0 ? "Front" : "Rear";
                    info.leftWheelTransform = Part(where + " Wheel L", parent, -1, -0.4f, z).transform;
                    info.rightWheelTransform = Part(where + " Wheel R", parent, 1, -0.4f, z).transform;
                    info.leftWheelCollider = Wheel(where + " Collider L", colliders, -1, z);
                    info.rightWheelCollider = Wheel(where + " Collider R", colliders, 1, z);
                    (i == 0 ? movement.trackInfos : movement.wheelInfos).Add(info);
                    // Only the front axle of the tracks pass gets an anti-roll bar, so the tank
                    // has one AntiRollBar tied to the front track colliders.
                    if (i == 0 && axle == 0)
                    {
                        var bar = g.AddComponent<AntiRollBar>();
                        bar.tank = t;
                        bar.WheelL = info.leftWheelCollider;
                        bar.WheelR = info.rightWheelCollider;
                    }
                }
            }

            // Each girder group gets a left and a right piece at x ±1.1, and each armor list entry
            // is a parent whose plates are its children.
            t.girderObjects = new List<GameObject> { Go("Girders", g), Go("Side Skirts", g), Go("Spaced Girders", g) };
            foreach (GameObject girder in t.girderObjects) { Part(girder.name + " L", girder, -1.1f, 0, 0); Part(girder.name + " R", girder, 1.1f, 0, 0); }
            t.armorObjects = new List<GameObject> { Go("Medium Armor", g), Go("Heavy Armor", g), Go("Spaced Armor", g) };
            Part("Front Plate", t.armorObjects[0], 0, 0, 1.5f); Part("Rear Plate", t.armorObjects[0], 0, 0, -1.5f);
            Part("Top Full", t.armorObjects[1], 0, 0.6f, 0); Part("Top Front", t.armorObjects[1], 0, 0.6f, 1); Part("Top Rear", t.armorObjects[1], 0, 0.6f, -1); Part("Side Plates", t.armorObjects[1], 0, 0, 0);
            Part("Spaced Plate L", t.armorObjects[2], -1.3f, 0, 0); Part("Spaced Plate R", t.armorObjects[2], 1.3f, 0, 0);
            t.turretObjects = new List<GameObject>();
            // Turret variants sit at height 0.8 with radius 0.8, and only the Destroyer Turret is
            // moved forward to z 1; the spaced plates below go under index 3, the Spaced Turret.
            foreach (string name in new[] { "Closed Turret", "Open Turret", "Destroyer Turret", "Spaced Turret" })
                t.turretObjects.Add(Part(name, g, 0, 0.8f, name == "Destroyer Turret" ? 1 : 0, 0.8f));
            Part("Spaced Turret Plate L", t.turretObjects[3], -0.9f, 0, 0); Part("Spaced Turret Plate R", t.turretObjects[3], 0.9f, 0, 0);
            t.barrelObjects = new List<GameObject>();
            // All four barrel variants share one spot, 0.8 up and 0.4 forward, with radius 0.3.
            foreach (string name in new[] { "Barrel", "Suppressed Barrel", "Muzzle Brake", "Autocannon" })
                t.barrelObjects.Add(Part(name, g, 0, 0.8f, 0.4f, 0.3f));
            // The muzzle and the flashes sit at the tank's origin, whereas the turret's muzzle is
            // 3.3 along its barrel.
            t.muzzle = Go("Muzzle", g);
            t.muzzleFlashes = new List<GameObject> { Go("Muzzle Flash", g), Go("Brake Flash L", g), Go("Brake Flash R", g), Go("Brake Flash T", g) };

            // The third-person camera hangs off the phantom camera pivot, which is 0.8 up, so it
            // ends 3.4 above and 8 behind the tank origin; both cameras are tagged MainCamera.
            GameObject phantomCamera = Go("Phantom Camera", g, 0, 0.8f);
            t.phantomCamera = phantomCamera;
            t.cameraThirdPerson = Go("Third Person Camera", phantomCamera, 0, 2.6f, -8);
            t.cameraThirdPerson.tag = "MainCamera";
            t.cameraThirdPerson.AddComponent<Camera>();
            t.cameraAim = Go("Aim Camera", g);
            t.cameraAim.tag = "MainCamera";
            t.cameraAim.AddComponent<Camera>();
            t.phantomTarget = Go("Phantom Target", g);
            t.phantomAim = Go("Phantom Aim", g);
            // The flashlight and the headlights start inactive, and each carries a spot light.
            t.flashlight = Go("Flashlight", g, 0, 1, 1).Inactive();
            t.flashlight.AddComponent<Light>().type = LightType.Spot;
            t.headlights = Go("Headlights", g, 0, 0, 1.6f).Inactive();
            t.headlights.AddComponent<Light>().type = LightType.Spot;
            // AddAudio gives the tank its own copy of the audio controller prefab.
            t.audioController = Assets.AddAudio(g);
            Explosions(t, g);
            Displays(t, g, 3);
            // Only the tank gets Hud; the turret and target prefabs have no player screen.
            Hud(t, g);

            g.AddComponent<Shooting>();
            g.AddComponent<CameraControl>();
            g.AddComponent<Deaths>().damageNumber = Assets.damageNumber;
            // Only the tank's TankColorSwap is marked friendly here; the turret's is left unset.
            g.AddComponent<TankColorSwap>().friendly = true;
            g.AddComponent<ModifierHandler>();
            return g;
        }

        static WheelCollider Wheel(string name, GameObject parent, float x, float z)
        {
            var w = Go(name, parent, x, -0.4f, z).AddComponent<WheelCollider>();
            w.radius = 0.5f;
            w.suspensionDistance = 0.4f;
            return w;
        }

        // The player's screen: HUD, aim overlay, pause menus and the inventory
        static void Hud(Initialization t, GameObject g)
        {
            GameObject hud = Go("HUD", g);
            GameObject H(string name) => Go(name, hud);
            GameObject I(string name) => Image(name, hud).gameObject;
            GameObject T(string name) => Text(name, hud).gameObject;
            t.healthHUD = H("Health HUD"); t.healthBar = I("Health Bar"); t.healthBarLoss = I("Health Bar Loss"); t.healthText = T("Health");
            t.armorHUD = H("Armor HUD"); t.armorBar = I("Armor Bar"); t.armorText = T("Armor");
            t.powerHUD = H("Power HUD"); t.powerBar = I("Power Bar");
            t.weaponName = T("Weapon"); t.weaponImage = I("Weapon Image"); t.weaponFrame = I("Weapon Frame"); t.weaponAmount = T("Ammunition");
            t.speedHUD = H("Speed HUD"); t.speedText = T("Speed"); t.speedometerHUD = H("Speedometer"); t.speedometerBar = I("Speedometer Bar"); t.speedometerLimit = I("Speedometer Limit");
            t.reloadHUD = H("Reload HUD"); t.reloadBar = I("Reload Bar");
            t.aimCornerTL = H("Aim Corner TL"); t.aimCornerTR = H("Aim Corner TR"); t.aimCornerBL = H("Aim Corner BL"); t.aimCornerBR = H("Aim Corner BR");
            t.aimWallT = H("Aim Wall T"); t.aimWallB = H("Aim Wall B"); t.aimWallL = H("Aim Wall L"); t.aimWallR = H("Aim Wall R");
            t.aimGuidelineL = H("Aim Guideline L"); t.aimGuidelineR = H("Aim Guideline R");
            t.aimPowerHUD = H("Aim Power HUD"); t.aimPowerBar = I("Aim Power Bar"); t.aimReloadHUD = H("Aim Reload HUD"); t.aimReloadBar = I("Aim Reload Bar");
            t.aimDot = H("Aim Dot"); t.aimTankParent = H("Aim Tank");
            // The four aim direction objects hang under Aim Tank rather than directly under HUD.
            t.aimChasseDirection = Go("Chasse Direction", t.aimTankParent); t.aimTurretDirection = Go("Turret Direction", t.aimTankParent);
            t.aimForwardDirection = Go("Forward Direction", t.aimTankParent); t.aimCameraDirection = Go("Camera Direction", t.aimTankParent);

            var ui = g.AddComponent<UIController>();
            ui.tank = t;
            t.escapeMenu = H("Escape Menu");
            // Makes one inactive pause menu per mode, both under Escape Menu, each with Resume and
            // Main Menu buttons wired to the UIController and to Initialization; only the Tower Of
            // Turrets menu adds a Stats text.
            foreach (string mode in new[] { "Firing Range", "Tower Of Turrets" })
            {
                GameObject menu = Go("Pause Menu (" + mode + ")", t.escapeMenu).Inactive();
                Button("Resume", menu, ui.ResumeGame);
                Button("Main Menu", menu, t.MainMenu);
                if (mode == "Tower Of Turrets") Text("Stats", menu);
            }

            var inventory = g.AddComponent<Inventory>();
            inventory.inventoryScreen = H("Inventory").Inactive();
            // Rows go under Background/Item List, and that transform is stored as inventoryList.
            inventory.inventoryList = Go("Item List", Go("Background", inventory.inventoryScreen)).transform;
            inventory.weaponInfo = WeaponInfoPanel(inventory.inventoryScreen);
            // Assets.inventoryWeapon and Assets.inventoryDivider are read here, so they have to be
            // built before Tank runs, as Create does.
            Set(inventory, "inventoryRows", new List<GameObject>());
            Set(inventory, "inventoryWeaponPrefab", Assets.inventoryWeapon);
            Set(inventory, "inventoryDividerPrefab", Assets.inventoryDivider);
        }

        // "Weapon Info": what a right click on a weapon shows
        public static GameObject WeaponInfoPanel(GameObject parent)
        {
            // The panel is built inactive under parent and returned so the caller can store it, as
            // Hud does for inventory.weaponInfo.
            GameObject g = Go("Weapon Info", parent).Inactive();
            var w = g.AddComponent<WeaponInfo>();
            w.weaponImage = Image("Image", g);
            w.weaponName = Text("Name", g);
            w.weaponStats = Text("Stats", g);
            w.weaponDescription = Text("Description", g);
            w.xpCost = Text("Cost", g);
            w.weaponFrame = Image("Frame", g);
            w.border = Image("Border", g);
            return g;
        }

        static GameObject Turret()
        {
            GameObject g = Go("Turret");
            var t = g.AddComponent<Initialization>();
            // The turret is flagged as neither the player nor friendly.
            t.isPlayer = false;
            t.isFriendly = false;
            g.AddComponent<MeshRenderer>().sharedMaterials = new[] { Assets.neutralDark, Assets.neutralMid, Assets.neutralLight };
            // A frozen body of mass 500 with radius 1.5.
            t.rb = Body(g, 500, 1.5f, true);
            GameObject barrel = Part("Turret Barrel", g, 0, 1, 0, 0.5f);
            // partList holds the root, the cap and the barrel; the muzzle and its flash sit 3.3
            // along the barrel's local z.
            t.partList = new List<GameObject> { g, Part("Turret Cap", g, 0, 1.2f, 0, 0.8f), barrel };
            t.muzzle = Go("Muzzle", barrel, 0, 0, 3.3f);
            t.muzzleFlashes = new List<GameObject> { Go("Muzzle Flash", barrel, 0, 0, 3.3f) };
            t.audioController = Assets.AddAudio(g);
            Explosions(t, g);
            Displays(t, g, 3.5f);

            // The AI gets a Target Rotation child 1 unit up and the username display object that
            // Displays created above, so Displays has to run before these lines.
            var ai = g.AddComponent<AIHandler>();
            ai.targetRotation = Go("Target Rotation", g, 0, 1);
            ai.username = t.usernameDisplay;
            g.AddComponent<Shooting>();
            var inventory = g.AddComponent<Inventory>();
            // The turret's Inventory gets only the empty row list, while the tank's also gets a
            // screen and the prefabs.
            Set(inventory, "inventoryRows", new List<GameObject>());
            g.AddComponent<Deaths>().damageNumber = Assets.damageNumber;
            g.AddComponent<TankColorSwap>();
            g.AddComponent<UIController>().tank = t;
            g.AddComponent<TurretExtras>();
            g.AddComponent<ModifierHandler>();
            return g;
        }

        static GameObject Target()
        {
            GameObject g = Go("Target");
            var t = g.AddComponent<Initialization>();
            t.isPlayer = false;
            t.isFriendly = false;
            t.rb = Body(g, 100, 1.5f, true);
            t.rb.useGravity = true;
            // The rings use the single mid material, through materials 1, and radius 1.5.
            foreach (string ring in new[] { "Target Outer", "Target Mid", "Target Inner" })
                Part(ring, g, 0, 0, 0, 1.5f, 1);
            // The target gets overhead displays but no particles, audio or AI.
            Displays(t, g, 2.5f);
            g.AddComponent<Deaths>().damageNumber = Assets.damageNumber;
            g.AddComponent<RangeTarget>();
            g.AddComponent<ModifierHandler>();
            return g;
        }

        static GameObject Dispenser()
        {
            GameObject g = Go("Health Dispenser");
            // Six material slots: dark, light, then mid four times.
            g.AddComponent<MeshRenderer>().sharedMaterials = new[] { Assets.neutralDark, Assets.neutralLight, Assets.neutralMid, Assets.neutralMid, Assets.neutralMid, Assets.neutralMid };
            // The Rigidbody from Body is not stored, and the dispenser has no Initialization.
            Body(g, 300, 1, true);
            var d = g.AddComponent<DispenserHandler>();
            d.healthLiquid = Go("Health Liquid", g);
            d.healthLiquid.AddComponent<MeshRenderer>().sharedMaterials = new[] { Assets.highlight };
            d.targetRotatation = Go("Target Rotation", g);
            Go("Range Circle", g);
            // The same layout as Displays, but assigned to DispenserHandler, with Liquid parts
            // where the others have Armor parts and no username text.
            GameObject disp = Go("Display", g, 0, 2.5f);
            d.displayParent = disp;
            d.healthDisplayBorder = Go("Health Border", disp);
            d.healthDisplayBackground = Go("Health Background", disp);
            d.healthDisplayBar = Go("Health Bar", disp);
            d.healthDisplayBarLoss = Go("Health Bar Loss", disp);
            d.healthDisplayText = Text3D("Health", disp).gameObject;
            d.liquidDisplayBorder = Go("Liquid Border", disp);
            d.liquidDisplayBackground = Go("Liquid Background", disp);
            d.liquidDisplayBar = Go("Liquid Bar", disp);
            d.liquidDisplayText = Text3D("Liquid", disp, -0.5f).gameObject;
            // The heal spray sits 1 up on the root, outside the Particles child; unlike
            // Explosions, there is no smoke burst or plume.
            d.healSpray = Particles("Heal Spray", g, 1);
            GameObject p = Go("Particles", g);
            d.smokeEngine = Particles("Smoke Engine", p);
            d.fireEngine = Particles("Fire Engine", p);
            d.fireball = Particles("Fireball", p);
            d.explosionShrapnel = Particles("Explosion Shrapnel", p);
            d.shrapnel = Particles("Shrapnel", p);
            d.smokeTrail = Assets.smokeTrail;
            d.audioController = Assets.AddAudio(g);
            g.AddComponent<Deaths>().damageNumber = Assets.damageNumber;
            return g;
        }

        static GameObject Crate(string name, CrateHandler.CrateType type)
        {
            GameObject g = Go(name);
            // Crates get a box collider of 1.5 per side, a free Rigidbody of mass 20 and a
            // ParticleSystem on the root; the AudioController from AddAudio is not stored in any
            // field.
            g.AddComponent<MeshRenderer>().sharedMaterials = new[] { Assets.neutralMid };
            g.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
            g.AddComponent<Rigidbody>().mass = 20;
            g.AddComponent<ParticleSystem>();
            g.AddComponent<CrateHandler>().crateType = type;
            Assets.AddAudio(g);
            return g;
        }
    }
}

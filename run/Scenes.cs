// The game's three scenes, built as Unity would load them: "Main Menu", "Firing Range" and
// "Tower Of Turrets". Only what the scripts look up by field, name or path; the Inspector's event
// wiring is done here with AddListener.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static TankMania.Run.Build;
using Object = UnityEngine.Object;

namespace TankMania.Run
{
    /// <summary>
    /// Builds each scene's objects in code. Every builder is parameterless so Engine can run it by
    /// name, and each one reads Assets fields that Game.Start fills before Register runs.
    /// </summary>
    static class Scenes
    {
        /// <summary>
        /// Game.Start calls this before Engine.LoadScene("Main Menu"), and each string is the name
        /// its scene is loaded by. Renaming a scene means changing it here and at every LoadScene
        /// call together.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Main Menu", MainMenu);
            Engine.RegisterScene("Firing Range", FiringRange);
            Engine.RegisterScene("Tower Of Turrets", TowerOfTurrets);
        }

        /// <summary>
        /// FiringRange and TowerOfTurrets both call this. The terrain's layer is looked up by the
        /// name "Terrain" rather than by a fixed index, and the terrain gets a TerrainCollider for
        /// the ground.
        /// </summary>
        static void Ground()
        {
            GameObject terrain = Go("Terrain");
            terrain.layer = LayerMask.NameToLayer("Terrain");
            terrain.AddComponent<TerrainCollider>();
            Go("Sun").AddComponent<Light>().type = LightType.Directional;
        }

        /// <summary>
        /// Clones the tank prefab with no rotation, then renames the clone to exactly "Tank" in
        /// place of its default clone name. TowerOfTurrets keeps the returned object as its player
        /// tank.
        /// </summary>
        static GameObject PlayerTank(float x, float y, float z)
        {
            GameObject tank = Object.Instantiate(Assets.tank, new Vector3(x, y, z), Quaternion.identity);
            tank.name = "Tank";
            return tank;
        }

        /// <summary>
        /// Builds the menu in two steps. First a GameControl object takes every shared material,
        /// prefab and price list. Then each menu page gets its own panel, whose controls are wired
        /// with AddListener to UIControl, UserControls, WeaponScrolling or LoadoutHandler.
        /// </summary>
        static void MainMenu()
        {
            GameObject control = Go("GameControl");
            var gc = control.AddComponent<GameControl>();
            control.AddComponent<SaveInfo>();
            gc.blueLight = Assets.blueLight; gc.blueMid = Assets.blueMid; gc.blueDark = Assets.blueDark;
            gc.redLight = Assets.redLight; gc.redMid = Assets.redMid; gc.redDark = Assets.redDark;
            gc.neutralLight = Assets.neutralLight; gc.neutralMid = Assets.neutralMid; gc.neutralDark = Assets.neutralDark;
            gc.highlight = Assets.highlight; gc.dead = Assets.dead;
            gc.tankPrefab = Assets.tank; gc.turretPrefab = Assets.turret; gc.targetPrefab = Assets.target;
            gc.healthDispenser = Assets.healthDispenser; gc.audioController = Assets.audioController;
            gc.woodenCrate = Assets.woodenCrate; gc.reinforcedCrate = Assets.reinforcedCrate; gc.enchantedCrate = Assets.enchantedCrate;
            // Each part's price list has as many entries as that part's loadout dropdown has
            // options (tracks 3, girders 4, armor 4, turret 4, barrel 5), and every list starts
            // with 0. chassePrices has one entry and no dropdown in this scene.
            gc.chassePrices = new List<int> { 0 };
            gc.trackPrices = new List<int> { 0, 10, 15 };
            gc.girderPrices = new List<int> { 0, 5, 5, 10 };
            gc.armorPrices = new List<int> { 0, 5, 15, 10 };
            gc.turretPrices = new List<int> { 0, 10, 20, 15 };
            gc.barrelPrices = new List<int> { 0, 5, 5, 10, 25 };

            GameObject menu = Go("Menu");
            // Menu sounds are tagged scene 0, while the Firing Range ambience uses 1.
            Assets.AddAudio(menu).gameObject.AddComponent<SceneSounds>().scene = 0;

            // The menu camera and where it goes for each MenuPosition
            GameObject camera = Go("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var ui = camera.AddComponent<UIControl>();
            GameObject positions = Go("Camera Positions");
            // Makes one child per MenuPosition value, in Enum.GetValues order (ascending by
            // value), and appends each to cameraPositions in that order. Each child is given 20 *
            // value, 2 and -10, plus a yaw of 30 * value degrees. For example, value 3 gives 60,
            // 2, -10 and a 90° turn.
            foreach (UIControl.MenuPosition p in Enum.GetValues(typeof(UIControl.MenuPosition)))
            {
                GameObject at = Go(p.ToString(), positions, 20 * (int)p, 2, -10);
                at.transform.rotation = Quaternion.Euler(0, 30 * (int)p, 0);
                ui.cameraPositions.Add(at.transform);
            }
            ui.audioMixer = new AudioMixer { name = "Master" };

            // Navigation
            GameObject nav = Go("Navigation", menu);
            // The second string of each pair is what SetMenuPosition receives, so "Exit" leads to
            // "exiting" and "Back" to "mainMenu". Each lambda captures the position deconstructed
            // for its own iteration, so every button keeps its own target.
            foreach (var (button, position) in new[] { ("Singleplayer", "singleplayer"), ("Multiplayer", "multiplayer"), ("Settings", "settings"), ("Inventory Menu", "inventory"), ("Loadout", "loadout"), ("Weapons", "weapons"), ("Exit", "exiting"), ("Back", "mainMenu"), ("Firing Range", "firingRange"), ("Tower Of Turrets", "towerOfTurrets") })
                Button(button, nav, () => ui.SetMenuPosition(position));
            // These three call UIControl methods directly rather than going through a menu
            // position.
            Button("Play Firing Range", nav, ui.FiringRange);
            Button("Play Tower Of Turrets", nav, ui.TowerOfTurrets);
            Button("Exit Game", nav, ui.ExitGame);

            // Settings
            GameObject settings = Go("Settings Panel", menu);
            // Each slider is stored on UIControl before its listener is added. The listeners
            // discard the value they are passed and have UIControl read the stored controls
            // instead, so every field must be set before any change can fire. Each number text is
            // placed under its slider's own object.
            ui.volumeSlider = Slider("Volume", settings, 0.0001f, 1, 1);
            ui.volumeNumber = Text("Volume Number", ui.volumeSlider.gameObject);
            ui.volumeSlider.onValueChanged.AddListener(_ => ui.SetVolume());
            ui.sensitivitySlider = Slider("Sensitivity", settings, 0.1f, 10, 1);
            ui.sensitivityNumber = Text("Sensitivity Number", ui.sensitivitySlider.gameObject);
            ui.sensitivitySlider.onValueChanged.AddListener(_ => ui.SetSensitivity(ui.sensitivitySlider));
            ui.sensitivityScopedSlider = Slider("Scoped Sensitivity", settings, 0.1f, 10, 1);
            ui.sensitivityScopedNumber = Text("Scoped Sensitivity Number", ui.sensitivityScopedSlider.gameObject);
            ui.sensitivityScopedSlider.onValueChanged.AddListener(_ => ui.SetSensitivityScoped(ui.sensitivityScopedSlider));
            ui.fovSlider = Slider("FOV", settings, 60, 110, 90);
            ui.fovNumber = Text("FOV Number", ui.fovSlider.gameObject);
            ui.fovSlider.onValueChanged.AddListener(_ => ui.SetFOV(ui.fovSlider));
            ui.resolutionDropdown = Dropdown("Resolution", settings);
            ui.resolutionDropdown.onValueChanged.AddListener(_ => ui.SetResolution());
            // The graphics options come from QualitySettings.names, while the resolution dropdown
            // is made without any option list here.
            ui.graphicsDropdown = Dropdown("Graphics", settings, QualitySettings.names);
            ui.graphicsDropdown.onValueChanged.AddListener(_ => ui.SetQuality());
            Button("Press and Click", settings, ui.PressAndClick);
            Button("Hold and Release", settings, ui.HoldAndRelease);

            // Difficulty, beside the Tower of Turrets
            GameObject tower = Go("Tower Of Turrets Panel", menu);
            ui.difficultySlider = Slider("Difficulty", tower, 0.1f, 4, 1);
            ui.difficultyNumber = Text("Difficulty Number", ui.difficultySlider.gameObject);
            // Besides difficultyNumber, a second text under the same slider carries a
            // SliderNumberAssign.
            Text("Difficulty Value", ui.difficultySlider.gameObject).gameObject.AddComponent<SliderNumberAssign>();
            ui.difficultySlider.onValueChanged.AddListener(_ => ui.SetDifficulty());

            // Key bindings
            GameObject controls = Go("Controls Panel", menu);
            var keys = controls.AddComponent<UserControls>();
            keys.mainMenu = true;
            // Makes one key-binding button with a "Button Name" text under it. Because b is a
            // fresh local on every call, each click passes that button's own transform to
            // ToggleButtons.
            Transform Key(string name)
            {
                Button b = Button(name, controls);
                Text("Button Name", b.gameObject);
                b.onClick.AddListener(() => keys.ToggleButtons(b.transform));
                return b.transform;
            }
            keys.forwardButton = Key("Forward"); keys.backwardButton = Key("Backward"); keys.leftButton = Key("Left"); keys.rightButton = Key("Right");
            keys.inventoryButton = Key("Inventory"); keys.handBrakeButton = Key("Hand Brake"); keys.toggleFlashlightButton = Key("Toggle Flashlight");
            // The controls page's back button returns to the "settings" position, not to
            // "mainMenu".
            keys.backButton = Button("Controls Back", controls, () => ui.SetMenuPosition("settings"));

            // Research trees
            GameObject research = Go("Research", menu);
            GameObject panel = Go("Research Panel", research);
            GameObject trees = Go("Trees", panel);
            // Game.Start builds Assets.weaponTree from WeaponTree before Register runs, so the
            // finished tree prefab exists by the time this scene is built. The same Trees object
            // is the tree parent for both UIControl and WeaponScrolling.
            ui.weaponTree = Assets.weaponTree;
            ui.treeParent = trees;
            var scrolling = panel.AddComponent<WeaponScrolling>();
            scrolling.treeParent = trees;
            // PointerEvents.Add returns the object it was given, so the arrow fields hold the
            // arrow objects themselves. A press starts scrolling one way and a release calls
            // StopScrolling; no pointer-enter handler is attached.
            scrolling.leftArrow = PointerEvents.Add(Go("Scroll Left", panel), scrolling.ScrollLeft, scrolling.StopScrolling);
            scrolling.rightArrow = PointerEvents.Add(Go("Scroll Right", panel), scrolling.ScrollRight, scrolling.StopScrolling);
            Units.WeaponInfoPanel(research);

            // Loadout shop with its display tank
            GameObject loadout = Go("Loadout Panel", menu);
            var shop = loadout.AddComponent<LoadoutHandler>();
            // Fills a part dropdown with the given option names. Whenever any part's selection
            // changes, the shop recomputes its prices.
            TMP_Dropdown Part(string name, params string[] options)
            {
                TMP_Dropdown d = Dropdown(name, loadout, options);
                d.onValueChanged.AddListener(_ => shop.UpdatePrices());
                return d;
            }
            shop.turretDD = Part("Turret", "Closed", "Open", "Destroyer", "Spaced");
            shop.barrelDD = Part("Barrel", "Rifled", "Smooth", "Suppressed", "Braked", "Autocannon");
            shop.armorDD = Part("Armor", "Medium", "Light", "Heavy", "Spaced");
            shop.tracksDD = Part("Tracks", "Rubber", "Metal", "Wheels");
            shop.girdersDD = Part("Girders", "Girder", "Side Skirts", "None", "Spaced");
            Button purchase = Button("Purchase", loadout, shop.PurchaseLoadout);
            // The purchase label sits under the purchase button's own object.
            shop.purchaseText = Text("Purchase Text", purchase.gameObject);
            shop.leftText = Text("Left Stats", loadout);
            shop.centerText = Text("Center Stats", loadout);
            shop.rightText = Text("Right Stats", loadout);
            shop.displayTank = DisplayTank(loadout);

            // Profile
            GameObject profile = Go("Profile", menu);
            // Only Sines and Stats get a MenuInfo, each with its own button type; the Username
            // text gets none.
            Text("Sines", profile).gameObject.AddComponent<MenuInfo>().buttonType = MenuInfo.ButtonType.sines;
            Text("Username", profile);
            Text("Stats", profile).gameObject.AddComponent<MenuInfo>().buttonType = MenuInfo.ButtonType.stats;
        }

        // The research tree UIControl puts up once per tree: a slot "[###-N-]" for each tier
        public static GameObject WeaponTree()
        {
            GameObject g = Go("Weapon Tree");
            var tree = g.AddComponent<WeaponTree>();
            tree.treeName = Text("Tree Name", g);
            tree.treeXP = Text("Tree XP", g);
            tree.lockLevel = Text("Lock Level", Go("Lock Inner", Go("Lock Panel", g)));
            Units.Set(tree, "weapons", new List<GameObject>());
            tree.weaponButtons = new List<GameObject>();
            // Makes five slots, one per tier, matching the five tiers in each tree in Weapons.
            // Slot names follow the weapons' "[001-3-]" pattern with "###" in place of the tree
            // digits. weaponButtons holds the slots in tier order, so tier 3 is index 2, named
            // "[###-3-]", with sprite "Tier 3" and -180 as its last Go argument.
            for (int tier = 1; tier <= 5; tier++)
            {
                GameObject slot = Go("[###-" + tier + "-]", g, 0, -60 * tier);
                Image("Frame", slot);
                Text("xp", slot);
                Image("Image", slot).sprite = new Sprite { name = "Tier " + tier };
                Go("Button", slot).AddComponent<WeaponButtons>();
                tree.weaponButtons.Add(slot);
            }
            return g;
        }

        // The loadout's model: the tank prefab with only its parts and colours at work
        static GameObject DisplayTank(GameObject parent)
        {
            GameObject tank = Object.Instantiate(Assets.tank, parent.transform);
            tank.name = "Display Tank";
            // Passing true to GetComponentsInChildren also reaches behaviours on inactive
            // children. Every behaviour except Initialization, TankColorSwap and AudioController
            // is disabled, so only those three keep running on the model.
            foreach (MonoBehaviour m in tank.GetComponentsInChildren<MonoBehaviour>(true))
                if (!(m is Initialization || m is TankColorSwap || m is AudioController)) m.enabled = false;
            // Transform.Find with a plain name searches only direct children and returns null when
            // there is no match. Each of these four must therefore be an immediate child of the
            // tank prefab, or SetActive throws here.
            foreach (string child in new[] { "HUD", "Display", "Phantom Camera", "Aim Camera" })
                tank.transform.Find(child).gameObject.SetActive(false);
            // Making the body kinematic stops physics from moving the model away from where it was
            // placed.
            tank.GetComponent<Rigidbody>().isKinematic = true;
            return tank;
        }

        static void FiringRange()
        {
            Ground();
            Go("Firing Range Control").AddComponent<FiringRangeControl>();
            // Each of the spawner's five settings fields gets a new object, and only the tank
            // spawner sets a layout.
            var spawner = Go("Editor Spawner").AddComponent<EditorSpawner>();
            spawner.tankSpawner = new EditorSpawner.TankSpawner { layout = 11111 };
            spawner.turretSpawner = new EditorSpawner.TurretSpawner();
            spawner.healthDispenserSpawner = new EditorSpawner.HealthDispenserSpawner();
            spawner.supplyCrateSpawner = new EditorSpawner.SupplyCrateSpawner();
            spawner.rangeTargetSpawner = new EditorSpawner.RangeTargetSpawner();
            Assets.AddAudio(Go("Ambience")).gameObject.AddComponent<SceneSounds>().scene = 1;
            // The player tank is created last, after the range control, spawner and ambience
            // objects.
            PlayerTank(0, 1.3f, 0);
        }

        static void TowerOfTurrets()
        {
            Ground();
            GameObject control = Go("Tower Of Turrets Control");
            var tot = control.AddComponent<TowerOfTurretsControl>();
            Assets.AddAudio(control);
            // The player tank starts at z = -110. The three door pairs below are given z values of
            // -100, 100 and 140.
            tot.playerTank = PlayerTank(0, 1.3f, -110);
            // Each door gets moveAxis (side, 0, 0) and travelDistance 5. In each pair, the left
            // door (side -1) gets (-1, 0, 0) and the right door (1, 0, 0), so the two halves have
            // opposite axes along x.
            ElevatorDoor Door(string name, float x, float z, float side)
            {
                var d = Go(name, control, x, 5, z).AddComponent<ElevatorDoor>();
                d.moveAxis = new Vector3(side, 0, 0);
                d.travelDistance = 5;
                return d;
            }
            tot.entranceDoorL = Door("Entrance Door L", -2.5f, -100, -1); tot.entranceDoorR = Door("Entrance Door R", 2.5f, -100, 1);
            tot.exitDoorL = Door("Exit Door L", -2.5f, 100, -1); tot.exitDoorR = Door("Exit Door R", 2.5f, 100, 1);
            tot.exitElevatorDoorL = Door("Exit Elevator Door L", -2.5f, 140, -1); tot.exitElevatorDoorR = Door("Exit Elevator Door R", 2.5f, 140, 1);
            tot.brightLights = Go("Bright Lights", control, 0, 20);
            // Bright (intensity 2) and dim (0.5) lights are two separate objects, and only the dim
            // one goes through Inactive().
            tot.brightLights.AddComponent<Light>().intensity = 2;
            tot.dimLights = Go("Dim Lights", control, 0, 20).Inactive();
            tot.dimLights.AddComponent<Light>().intensity = 0.5f;
            tot.healthDispensers = new List<GameObject>();
            tot.supplyCrates = new List<GameObject>();
            tot.weaponCaches = new List<GameObject>();
            tot.roomPresets = new List<PresetHandler>();
            tot.roomList = Go("Rooms", control);
            // Open Hall passes side 1 and Crossfire passes -1, so Crossfire's friendly and crate
            // spawn points take the x values with their signs flipped.
            Room(tot.roomList, "Open Hall", new[] { (-20f, 40f), (20f, 60f), (0f, 80f) }, 1);
            Room(tot.roomList, "Crossfire", new[] { (-30f, 20f), (30f, 20f), (-15f, 70f), (15f, 70f) }, -1);
        }

        // A room preset with its spawn points; side mirrors the friendly spots
        static void Room(GameObject rooms, string name, (float x, float z)[] turrets, float side)
        {
            GameObject room = Go(name, rooms);
            var preset = room.AddComponent<PresetHandler>();
            preset.turretSpawns = new List<TurretSpawnPoint>();
            preset.turretDispenserSpawns = new List<HealthDispenserSpawnPoint>();
            preset.friendlyTurretSpawns = new List<TurretSpawnPoint>();
            preset.healthDispenserSpawns = new List<HealthDispenserSpawnPoint>();
            preset.supplyCrateSpawns = new List<SupplyCrateSpawnPoint>();
            GameObject enemies = Go("Turret Spawnpoints", room);
            // Names each enemy point "Turret Spawnpoint N", counting from 1. Each point gets its
            // own Health Dispenser Spawnpoint child with 4, 0, 0, left without isFriendly. The
            // enemy x values come straight from the table and are not multiplied by side.
            for (int i = 0; i < turrets.Length; i++)
            {
                var point = Go("Turret Spawnpoint " + (i + 1), enemies, turrets[i].x, 0, turrets[i].z).AddComponent<TurretSpawnPoint>();
                Go("Health Dispenser Spawnpoint", point.gameObject, 4, 0, 0).AddComponent<HealthDispenserSpawnPoint>();
            }
            // With side 1, the friendly turret gets x 25, the two dispensers -25 and 10, and the
            // crates 15 and -15. With side -1 every sign flips, while z stays -60, -70, 0, -40 and
            // 30. Only the turret and the two room-level dispensers set isFriendly; the crates get
            // no flag.
            Go("Friendly Turret Spawnpoint", Go("Friendly Turret Spawnpoints", room), 25 * side, 0, -60).AddComponent<TurretSpawnPoint>().isFriendly = true;
            GameObject dispensers = Go("Health Dispenser Spawnpoints", room);
            Go("Health Dispenser Spawnpoint 1", dispensers, -25 * side, 0, -70).AddComponent<HealthDispenserSpawnPoint>().isFriendly = true;
            Go("Health Dispenser Spawnpoint 2", dispensers, 10 * side, 0, 0).AddComponent<HealthDispenserSpawnPoint>().isFriendly = true;
            GameObject crates = Go("Supply Crate Spawnpoints", room);
            Go("Supply Crate Spawnpoint 1", crates, 15 * side, 0, -40).AddComponent<SupplyCrateSpawnPoint>();
            Go("Supply Crate Spawnpoint 2", crates, -15 * side, 0, 30).AddComponent<SupplyCrateSpawnPoint>();
        }
    }
}

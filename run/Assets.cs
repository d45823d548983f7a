// The game's assets, put together in code: materials, sounds (blank clips), weapons and the prefabs
// GameControl and the scenes hand on. Unity would load them from the project's asset files.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TankMania.Run.Build;

namespace TankMania.Run
{
    /// <summary>
    /// Builds the shared materials and the audio controller, damage number and smoke trail prefabs
    /// into static fields, then runs Weapons.Create. Create has to run before anything reads these
    /// fields. Build.Part reads the neutral materials, and Units reads damageNumber, smokeTrail and
    /// audioController, which is why Game.Start calls Assets.Create before Units.Create. Sound
    /// groups are written as compact spec strings and parsed into Sound entries. AddAudio clones
    /// the audio controller prefab under a given object, so each caller gets its own
    /// AudioController.
    /// </summary>
    static class Assets
    {
        /// <summary>
        /// Each of these is assigned once, by Create here, by Units.Create or by Game.Start, and
        /// read by the prefab builders in Build and Units; each stays null until its builder has
        /// run.
        /// </summary>
        public static Material blueLight, blueMid, blueDark, redLight, redMid, redDark, neutralLight, neutralMid, neutralDark, highlight, dead, explosion;
        public static GameObject audioController, damageNumber, smokeTrail, tank, turret, target, healthDispenser, woodenCrate, reinforcedCrate, enchantedCrate, weaponTree, inventoryWeapon, inventoryDivider;

        public static void Create()
        {
            // A local helper, so each material is made from its display name in one short call.
            Material M(string n) => new Material(n);
            blueLight = M("Blue Light"); blueMid = M("Blue Mid"); blueDark = M("Blue Dark");
            redLight = M("Red Light"); redMid = M("Red Mid"); redDark = M("Red Dark");
            neutralLight = M("Neutral Light"); neutralMid = M("Neutral Mid"); neutralDark = M("Neutral Dark");
            highlight = M("Highlight"); dead = M("Dead"); explosion = M("Explosion");

            audioController = Engine.BuildPrefab(AudioControllerPrefab);
            damageNumber = Engine.BuildPrefab(() =>
            {
                GameObject g = Go("Damage Number");
                g.AddComponent<TextMeshPro>();
                g.AddComponent<DamageNumber>();
                // The collider starts disabled, so a freshly made number takes part in no
                // collisions until something enables it.
                g.AddComponent<Rigidbody>().mass = 0.1f;
                var c = g.AddComponent<SphereCollider>();
                c.radius = 0.2f;
                c.enabled = false;
                return g;
            });
            smokeTrail = Engine.BuildPrefab(() => Go("Smoke Trail").AddComponent<ParticleSystem>().gameObject);
            // Weapons.Create comes only after every material and shared prefab above has been
            // assigned.
            Weapons.Create();
        }

        /// <summary>
        /// The AudioController gets empty lists for sounds and playing sounds, and each sound group
        /// is filled from a spec string; music is left with an empty list.
        /// </summary>
        static GameObject AudioControllerPrefab()
        {
            GameObject g = Go("AudioController");
            var a = g.AddComponent<AudioController>();
            a.sounds = new List<Sound>();
            a.playingSounds = new List<Sound>();
            // For example "healthDispenser_loop:1:loop" becomes a one-second looping Sound named
            // healthDispenser_loop, while "tot_ding:1" gives a non-looping one.
            a.objectSounds = new ObjectSounds { sounds = Sounds("crate_enchanted_hum:2:loop crate_enchanted_open:1 crate_reinforced_open:1 crate_wooden_open:1 healthDispenser_start:0.5 healthDispenser_loop:1:loop healthDispenser_stop:0.5 scrap_impact:0.5 tot_ding:1 tot_doors:2 tot_elevator:5:loop") };
            a.shellSounds = new ShellSounds { sounds = Sounds("explosion_small:0.5 explosion_medium:1 explosion_large:1.5 explosion_huge:2 explosion_gargantuan:3 shoot_small:0.3 shoot_medium:0.5 shoot_large:0.8 shoot_huge:1 shoot_suppressed:0.3") };
            a.tankSounds = new TankSounds { sounds = Sounds("engine_start:1.5 engine_idle:2:loop engine_stop:1 death_collision:1 death_standard:1.5 death_extreme:2 explode_fireball:1 fire_burn:3:loop turret_turn:1:loop resupply:0.5 warning_25:1 warning_50:1 warning_75:1") };
            a.music = new Music { sounds = new List<Sound>() };
            a.uISounds = new UISounds { sounds = Sounds("researchTree_unlocking:1:loop researchTree_unlocked:1 zoom_in:0.2 zoom_out:0.2") };
            a.environmentSounds = new EnvironmentSounds { sounds = Sounds("forest:30:loop") };
            return g;
        }

        // "name:seconds[:loop]" each, a blank clip of that length
        static List<Sound> Sounds(string list)
        {
            // Entries are split on single spaces, so a doubled or trailing space yields an empty
            // entry whose p[1] access throws.
            var sounds = new List<Sound>();
            foreach (string entry in list.Split(' '))
            {
                string[] p = entry.Split(':');
                // Seconds are parsed with the invariant culture, so "0.5" means half a second on
                // any locale; any third field, not only "loop", sets loop to true.
                sounds.Add(new Sound { name = p[0], clip = AudioClip.Blank(p[0], float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)), loop = p.Length > 2 });
            }
            return sounds;
        }

        /// <summary>
        /// Instantiates the shared prefab under parent and renames the copy to drop the "(Clone)"
        /// suffix that Instantiate adds, then returns its component.
        /// </summary>
        public static AudioController AddAudio(GameObject parent)
        {
            GameObject a = Object.Instantiate(audioController, parent.transform);
            a.name = "AudioController";
            return a.GetComponent<AudioController>();
        }
    }
}

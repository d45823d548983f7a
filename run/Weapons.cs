// The game's weapons: two research trees of five tiers under Resources "Weapons", the turrets' shell
// under "AIWeapons", and the child projectiles they split into or call in.
using System;
using System.Collections.Generic;
using UnityEngine;
using static TankMania.Run.Build;

namespace TankMania.Run
{
    /// <summary>
    /// Builds every weapon prefab through Weapon and registers them under two resource names. The
    /// three child projectiles are built first because the parents' split and strike lists hold
    /// references to them.
    /// </summary>
    static class Weapons
    {
        /// <summary>
        /// Sets shared defaults first and calls set last, so anything set assigns overrides them.
        /// For example, the Bomblet's damage 10 replaces the default 40, and a weapon that leaves
        /// damage alone keeps 40, explosion size 3 and levelRequired 1. The SphereCollider already
        /// exists when set runs, so set can reach it with GetComponent.
        /// </summary>
        static GameObject Weapon(string name, string weaponName, Action<WeaponBasic> set)
        {
            return Engine.BuildPrefab(() =>
            {
                GameObject g = Go(name);
                g.tag = "Projectile";
                g.AddComponent<MeshRenderer>().sharedMaterials = new[] { Assets.neutralMid };
                g.AddComponent<SphereCollider>().radius = 0.25f;
                g.AddComponent<Rigidbody>().mass = 1;
                var w = g.AddComponent<WeaponBasic>();
                w.weaponName = weaponName;
                w.image = new Sprite { name = weaponName };
                w.explosionColor = Assets.explosion;
                w.explosionSize = 3;
                w.safetyFuseDuration = 0.05f;
                w.damage = 40;
                w.levelRequired = 1;
                w.hitList = new List<int>();
                set(w);
                return g;
            });
        }

        public static void Create()
        {
            // These three are never registered as resources and are marked isChild; they exist
            // only in other weapons' lists.
            GameObject bomblet = Weapon("Bomblet", "Bomblet", w => { w.isChild = true; w.damage = 10; w.explosionSize = 2; w.speed = 30; w.spread = 30; });
            GameObject pellet = Weapon("Pellet", "Pellet", w => { w.isChild = true; w.damage = 5; w.explosionSize = 1; w.speed = 40; w.spread = 20; });
            GameObject strikeShell = Weapon("Strike Shell", "Strike Shell", w => { w.isChild = true; w.damage = 30; w.explosionSize = 4; w.speed = 50; w.lookAtVelocity = true; });

            // Registers a player weapon under "Weapons". The N in each "[001-N-]" or "[002-N-]"
            // name is the same tier number used by the "[###-N-]" slots in Scenes.WeaponTree.
            void Player(GameObject g) => Engine.RegisterResource("Weapons", g);
            // In both trees, xpRequired rises 100, 250, 500, 1000 from tier 2 to tier 5, and tier
            // 5 also sets sinesRequired 5. The second tree sets levelRequired 3 on every weapon,
            // while the first keeps the default 1.
            Player(Weapon("[001-1-] Shell", "Cannon", w => { w.description = "A plain shell."; w.damageRange = 10; }));
            Player(Weapon("[001-2-] Bouncer", "Bouncer", w => { w.description = "Explodes where it hits, bounces and explodes again, twice."; w.xpRequired = 100; w.damage = 25; w.onHitBounce = true; w.explodeOnBounce = true; w.bounceNumber = 2; w.bounceDamageBoost = 5; w.GetComponent<Collider>().sharedMaterial = new PhysicMaterial { name = "Bouncy", bounciness = 0.7f }; }));
            Player(Weapon("[001-3-] Cluster", "Cluster", w => { w.description = "Splits into four bomblets."; w.xpRequired = 250; w.onExplodeSplit = true; w.splitNumber = 4; w.splitObjects = new List<GameObject> { bomblet }; }));
            Player(Weapon("[001-4-] Sticky Bomb", "Sticky Bomb", w => { w.description = "Sticks, then goes off two seconds later."; w.xpRequired = 500; w.damage = 80; w.canExplode = false; w.onHitStick = true; w.lifeTime = 2; w.startLifeTimeOnStick = true; }));
            Player(Weapon("[001-5-] Artillery Flare", "Artillery Flare", w =>
            {
                w.description = "Marks a spot for an artillery strike.";
                w.xpRequired = 1000; w.sinesRequired = 5; w.damage = 5; w.canExplode = false; w.onHitStick = true; w.lifeTime = 4; w.startLifeTimeOnStick = true; w.explodeOnExpire = false;
                var s = w.gameObject.AddComponent<CallWeaponStrike>();
                s.calledProjectiles = new List<GameObject> { strikeShell };
                s.startDelay = 1; s.projectiles = 3; s.volleys = 2; s.volleyDelay = 0.5f; s.dispersion = 1;
            }));
            Player(Weapon("[002-1-] Seeker", "Seeker", w => { w.description = "Turns towards the nearest enemy."; w.levelRequired = 3; w.damage = 30; w.tracking = true; w.trackingRange = 80; w.trackingInaccuracy = 2; }));
            // splitObjects and splitObjectCounts are index-matched, which pairs the bomblet with 2
            // and the pellet with 3. This weapon uses specificSplits with those counts instead of
            // the splitNumber that Cluster sets to 4.
            Player(Weapon("[002-2-] Shrapnel Mine", "Shrapnel Mine", w => { w.description = "Goes off near an enemy, throwing bomblets and pellets."; w.levelRequired = 3; w.xpRequired = 100; w.damage = 20; w.proximityExplode = true; w.explosionSize = 6; w.onExplodeSplit = true; w.specificSplits = true; w.splitObjects = new List<GameObject> { bomblet, pellet }; w.splitObjectCounts = new List<int> { 2, 3 }; }));
            Player(Weapon("[002-3-] Warp Shell", "Warp Shell", w => { w.description = "Throws what it hits somewhere else, stunned."; w.levelRequired = 3; w.xpRequired = 250; w.damage = 30; w.teleportHit = true; w.teleportDistance = 5; w.inflictDebuff = true; w.debuff = GameControl.Debuffs.Stun; w.debuffStrength = 1; w.debuffDuration = 3; }));
            Player(Weapon("[002-4-] Acid", "Acid", w => { w.description = "Keeps burning after the hit."; w.levelRequired = 3; w.xpRequired = 500; w.damage = 20; w.damageOverTime = true; w.DOTHits = 3; w.DOTDamage = 5; w.DOTRange = 2; w.DOTDelay = 0.5f; }));
            Player(Weapon("[002-5-] Skyfall", "Skyfall", w =>
            {
                w.description = "Drops straight onto what it passes over, or rains bomblets at its apex.";
                w.levelRequired = 3; w.xpRequired = 1000; w.sinesRequired = 5; w.damage = 60;
                w.hitWithoutYAxis = true; w.hitWithoutYSpeed = 50; w.onApex = true; w.apexSplit = true;
                w.apexShootSplitObjects = new List<GameObject> { bomblet }; w.apexShootSplitCount = 3;
            }));
            // The turret shell is registered under "AIWeapons", not "Weapons", with speed 80 and
            // gravityModifier 0.
            Engine.RegisterResource("AIWeapons", Weapon("[AI-1-] Turret Shell", "Turret Shell", w => { w.damage = 15; w.explosionSize = 2; w.speed = 80; w.gravityModifier = 0; }));
        }
    }
}

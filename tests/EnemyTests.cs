// The enemies, spawners, door and props of scene 3's rooftops (example/Enemies.cs), resumed at
// their waypoints: Rooftop 1 (an Angry, then four Slimmies and a Fatty; the props and the door),
// Rooftop 2 (two dragonflies, two lava bugs), Rooftop 3 (the vent feeding lava bugs; a RandomSpawn).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests {

    public class EnemyTests {
        internal static GameRun Resume(string waypoint, int power, params string[] options) {
            GameRun g = new GameRun(null, options);
            // The level, waypoint and power are saved before the menu, scene 0, is loaded; after 6
            // s a tap on the menu leads into the level at that waypoint.
            PlayerPrefs.SetInt("level", 3);
            PlayerPrefs.SetString("waypoint", waypoint);
            PlayerPrefs.SetInt("power", power);
            EngineHost.LoadLevelNow(0);
            g.Do("wait 6", "tap 392 678", "wait 1");
            // Returns only once the player can shoot.
            Until(g, () => Player.GetComponent<WeaponController>().canShoot);
            return g;
        }
        internal static void Until(GameRun g, Func<bool> done, float seconds = 30) {
            // Counts time in 0.05 s steps instead of reading Time.time, then calls done once more
            // and asserts it; with 30 s that is at most 600 waits. Unlike the boss tests' Until,
            // done runs one extra time after the loop, which matters for callbacks with side
            // effects.
            for (float t = 0; t < seconds && !done(); t += 0.05f) g.Do("wait 0.05");
            Assert.True(done());
        }
        internal static Transform Player { get { return GameObject.FindWithTag("Player").transform; } }
        /// <summary>
        /// Gives null when nothing is found at the path.
        /// </summary>
        static Enemy Find(string path) { GameObject go = GameObject.Find(path); return go == null ? null : go.GetComponent<Enemy>(); }
        /// <summary>
        /// Throws if nothing is found at the path, since GameObject.Find then gives null.
        /// </summary>
        static Enemy[] In(string path) { return GameObject.Find(path).GetComponentsInChildren<Enemy>(); }
        static float Away(Component c) { return Vector3.Distance(c.transform.position, Player.position); }
        static bool Plays(Component c, string clip) { return c.animation.IsPlaying(clip); }
        // A player's shuriken thrown from the face at the object.
        static void Strike(GameObject target) {
            WeaponController weapons = Player.GetComponent<WeaponController>();
            // The shuriken is the first weapon prefab. It is made 1.2 above and 0.5 along world z
            // from the player's position, aimed one unit above the target's position, and linked
            // back to the player's WeaponController.
            Projectile star = ((GameObject)UnityEngine.Object.Instantiate(weapons.weaponPrefabs[0], Player.position + new Vector3(0, 1.2f, 0.5f), Quaternion.identity)).GetComponent<Projectile>();
            star.targetPoint = target.transform.position + Vector3.up;
            star.weaponControllerReference = weapons;
        }

        // The enemy is removed in the frame in which it takes its damage from the player's power.
        static void SlashesAndGoes(GameRun g, Enemy enemy, int damage = 5) {
            int power = 0;
            // Each poll records power while the enemy still exists. Once it is gone, that last
            // reading must be exactly damage above the current power: 30 last seen and a 5 slash
            // leave 25. A drop a frame earlier would already be in the reading and fail.
            Until(g, () => { if (enemy) power = PersistentGameData.powerLevel; return !enemy; });
            Assert.Equal(power - damage, PersistentGameData.powerLevel);
        }

        [Fact]
        public void ShootersShootWalkHopCrouchRunSlashAndDieWithTheirDeathClip() {
            using (GameRun g = Resume("Rooftop 1", 30)) {
                // The Angry spawns under Spawn Group 3, fires its shot, and walks; one hit takes
                // power from 30 to 29.
                Until(g, () => Find("Spawn Group 3/Angry(Clone)") != null);
                Enemy angry = Find("Spawn Group 3/Angry(Clone)");
                Until(g, () => GameObject.Find("Slimmy Shot(Clone)") != null);
                float away = Away(angry);
                Until(g, () => Plays(angry, "walk"));
                Until(g, () => PersistentGameData.powerLevel == 29);
                // It must close by more than a unit from where it stood when the shot appeared,
                // then slash from under 2 units away.
                Until(g, () => Away(angry) < away - 1);
                Until(g, () => Plays(angry, "slash"));
                Assert.True(Away(angry) < 2);
                SlashesAndGoes(g, angry);

                Until(g, () => In("Spawn Group 4").Length == 5);
                // Sorting by name fixes the order of the five spawned kinds, so each index below
                // always picks the same kind.
                Enemy[] e = In("Spawn Group 4").OrderBy(x => x.name).ToArray();
                Enemy fatty = e[0], crouch = e[1], hopper = e[2], runner = e[3], shooter = e[4];
                Vector3 hopperAt = hopper.transform.position, fattyAt = fatty.transform.position;
                SlashesAndGoes(g, runner);
                Until(g, () => Plays(shooter, "shoot"));
                Until(g, () => Plays(fatty, "shoot"));
                // The fatty shoots without moving from where it spawned.
                Assert.Equal(fattyAt, fatty.transform.position);
                Until(g, () => Plays(hopper, "jump") && hopper.transform.position != hopperAt);
                // Its collider is off while it crouches, and standing turns it back on before it
                // shoots.
                Until(g, () => !crouch.collider.enabled);
                Until(g, () => Plays(crouch, "stand"));
                Assert.True(crouch.collider.enabled);
                Until(g, () => Plays(crouch, "shoot"));

                // Two 1-damage hits send the shooter running at the player; 0.1 s later it is
                // closer.
                shooter.HitDamage(1);
                shooter.HitDamage(1);
                away = Away(shooter);
                g.Do("wait 0.1");
                Assert.True(Plays(shooter, "run") && Away(shooter) < away);
                // Killed in its slash's wind-up, the shooter stays for its death clip.
                Until(g, () => Plays(shooter, "slash"));
                // 9 damage kills each of the four. 0.6 s later all play their dead clips, and 3 s
                // after that the group is empty.
                foreach (Enemy x in new[] { shooter, hopper, crouch, fatty }) x.HitDamage(9);
                g.Do("wait 0.6");
                Assert.True(Plays(shooter, "dead") && Plays(hopper, "dead") && Plays(crouch, "dead") && Plays(fatty, "dead"));
                g.Do("wait 3");
                Assert.Empty(In("Spawn Group 4"));
            }
        }

        [Fact]
        public void DragonfliesWanderThenFlyAtTheFaceLavaBugsCrawlTheKilledOnesHurtNobodyAndAUseOnceSpawnerSpawnsAll() {
            using (GameRun g = Resume("Rooftop 2", 30)) {
                Until(g, () => Find("Spawn Group 5/Dragonfly(Clone)") != null);
                Enemy fly = Find("Spawn Group 5/Dragonfly(Clone)"), bug = null;
                Vector3 start = fly.transform.position;
                float away = 0;
                // Checks the dragonfly every 0.1 s for 3.5 s: it stays within 2 units of its start
                // on x and z and within 1 on y.
                for (int i = 0; i < 35; i++) {
                    g.Do("wait 0.1");
                    Vector3 d = fly.transform.position - start;
                    Assert.True(Mathf.Abs(d.x) <= 2 && Mathf.Abs(d.y) <= 1 && Mathf.Abs(d.z) <= 2);
                    // At the 21st check, 2.1 s in, the group holds four enemies.
                    if (i != 20) continue;
                    Enemy[] e = In("Spawn Group 5");
                    Assert.Equal(4, e.Length);
                    bug = e.First(x => x.name == "Lava Bug(Clone)");
                    away = Away(bug);
                    // Killing the other two with 1 damage each raises power from 30 to 32 and
                    // removes them within 0.1 s.
                    foreach (Enemy x in e.Where(x => x != fly && x != bug)) x.HitDamage(1);
                    g.Do("wait 0.1");
                    Assert.Equal(2, In("Spawn Group 5").Length);
                    Assert.Equal(32, PersistentGameData.powerLevel);
                }
                // By the end of the loop the bug has crawled more than 2 units nearer.
                Assert.True(Away(bug) < away - 2);
                SlashesAndGoes(g, bug, 3);
                SlashesAndGoes(g, fly);
                // 32, less 3 for the bug's slash and 5 for the dragonfly's, leaves 24.
                Assert.Equal(24, PersistentGameData.powerLevel);

                // A use-once spawner spawns all it is given at once, then removes itself.
                GameObject grunt = Example.Scenes.Grunt("Once Grunt", 3, Example.Scenes.Shot("Once Shot", ProjectileSource.EnemyProjectile, 12));
                // The spawner is made 12 units along z from the player, with 2, the grunt and
                // three offset points, and marked use-once.
                Example.Scenes.RandomSpawner("Use Once", Player.position + new Vector3(0, 0, 12), 2, new[] { grunt },
                    new Vector3(-2, 0, 0), new Vector3(0, 0, 2), new Vector3(2, 0, 0)).useOnce = true;
                // After 2 s the spawner object is gone and Enemy Parent holds exactly 2 children.
                g.Do("wait 2");
                Assert.Null(GameObject.Find("Use Once"));
                Assert.Equal(2, GameObject.Find("Enemy Parent/Once Grunt(Clone)").transform.parent.childCount);
            }
        }

        [Fact]
        public void TheVentFeedsABugEachSecondUntilShutAndARandomSpawnFillsDistinctPointsThenFinishes() {
            using (GameRun g = Resume("Rooftop 3", 30)) {
                Func<int> bugs = () => GameObject.Find("Vents").GetComponentsInChildren<LavaBugBehaviour>().Length;
                RandomSpawn random = GameObject.Find("Random Spawn").GetComponent<RandomSpawn>();
                // Skip(1) drops the Random Spawn's own transform, which GetComponentsInChildren
                // returns ahead of its children; the rest are the spawn points.
                Vector3[] points = random.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
                // Spawn is called directly here.
                random.Spawn();
                var at = new System.Collections.Generic.Dictionary<Enemy, int>();
                foreach (int n in new[] { 1, 2, 3 }) {
                    // Ten 0.05 s steps, then twenty, then twenty: one vent bug after 0.5 s, two
                    // after 1.5 s and three after 2.5 s, so one a second.
                    for (int i = 0; i < (n == 1 ? 10 : 20); i++) {
                        g.Do("wait 0.05");
                        // Each enemy is placed once, when first seen, by the index of the spawn
                        // point within 0.2 units of it, or -1 if there is none.
                        foreach (Enemy x in In("Enemy Parent").Where(x => !at.ContainsKey(x)))
                            at[x] = Array.FindIndex(points, p => Vector3.Distance(p, x.transform.position) < 0.2f);
                    }
                    Assert.Equal(n, bugs());
                }
                // The -1 entries are dropped, and three distinct points must have been filled.
                Assert.Equal(3, at.Values.Where(i => i >= 0).Distinct().Count());
                Assert.False(random.finished);
                // Killing every enemy seen so far lets the RandomSpawn finish, after which the Bug
                // Vent is removed.
                foreach (Enemy x in at.Keys) x.HitDamage(1);
                Until(g, () => random.finished);
                Until(g, () => GameObject.Find("Vents/Bug Vent") == null);
                int fed = bugs();
                g.Do("wait 2");
                Assert.Equal(4, fed);
                // Four bugs were fed before the vent shut, and none come after it.
                Assert.Equal(fed, bugs());
                // The level is still scene 3 at the end.
                Assert.Equal(3, Application.loadedLevel);
            }
        }

        [Fact]
        public void TheDoorSwingsOffTheTowerFallsOnceArmedAndThePropsGlowFadeSpinFaceTheCameraAndTakeOff() {
            using (GameRun g = Resume("Rooftop 1", 30)) {
                Func<string, GameObject> prop = name => GameObject.Find("Rooftop Props/" + name);
                GameObject tower = prop("Water Tower"), sign = prop("Warning Sign"), chopper = prop("Chopper");
                Transform door = prop("Door Frame/Door").transform, spinner = prop("Shuriken Pickup").transform, lantern = prop("Lantern").transform;
                // The door's and the spinner's starting yaw and the chopper's position, kept to
                // compare against later.
                float turn = door.eulerAngles.y, spin = spinner.eulerAngles.y;
                Vector3 chopperAt = chopper.transform.position;
                Strike(tower);
                Strike(door.gameObject);
                g.Do("wait 0.5");
                // Half a second after the shurikens, the door is at 0 health.
                Assert.Equal(0, door.GetComponent<Enemy>().health);
                Assert.True(g.Logged("sound: door knock on Door") && g.Logged("sound: explosion on Sound FX") && g.Logged("sound: rotor on Chopper"));
                // The props animate: the scroll's blue and the sign's alpha are part way, the
                // pickup has turned 170 to 190 degrees, and the lantern faces the camera within a
                // degree.
                Assert.InRange(prop("Scroll Pickup").renderer.material.color.b, 0.3f, 0.7f);
                Assert.InRange(sign.renderer.material.color.a, 0.6f, 0.9f);
                Assert.InRange(Mathf.DeltaAngle(spin, spinner.eulerAngles.y), 170f, 190f);
                Assert.True(Vector3.Angle(lantern.forward, Camera.main.transform.position - lantern.position) < 1);
                Assert.True(prop("Banner").animation.IsPlaying("wave"));
                Assert.True(prop("Ragdoll").transform.position.y > 0.5f);
                g.Do("wait 1");
                // A second later the door is off its frame with a null parent, turned 95 to 101
                // degrees the negative way.
                Assert.Null(door.parent);
                Assert.InRange(Mathf.DeltaAngle(turn, door.eulerAngles.y), -101f, -95f);
                // The explosion object is gone but the tower still stands, so the first strike did
                // not bring it down.
                Assert.Null(prop("Explosion"));
                Assert.True(tower && g.Logged("sound: smash on Sound FX"));
                // The tower's DestroyAfterCollision and the rotor's spin only start a second
                // later, and the chopper has not moved yet.
                Assert.False(tower.GetComponent<DestroyAfterCollision>().enabled || prop("Chopper/Rotor").animation.IsPlaying("spin"));
                g.Do("wait 1");
                Assert.True(tower.GetComponent<DestroyAfterCollision>().enabled && prop("Chopper/Rotor").animation.IsPlaying("spin"));
                Assert.Equal(chopperAt, chopper.transform.position);
                // Struck again once armed, the tower and the warning sign are both gone 1.5 s
                // later, and the chopper has left its place.
                Strike(tower);
                g.Do("wait 1.5");
                Assert.False(tower || sign);
                Assert.NotEqual(chopperAt, chopper.transform.position);
                g.Do("wait 3");
                // 3 s on, the chopper hovers within 0.05 of its targetHoverPosition.
                Assert.True(Vector3.Distance(chopper.transform.position, chopper.GetComponent<RooftopChopperTakeOff>().targetHoverPosition) < 0.05f);
            }
        }
    }
}

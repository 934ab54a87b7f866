// Scene 3, the first level, as the example builds it, resumed from the main menu (1024x768: the shoot
// button centred at 939, 683, the block button at 939, 533, the score/pause button at 896, 48).
using System;
using UnityEngine;
using Xunit;

namespace Tests {

    /// <summary>
    /// Drives the first level, scene 3, through GameRun: each test resumes a saved game from the
    /// main menu's Play button with chosen PlayerPrefs, steps game time in short waits, and checks
    /// positions, PersistentGameData counters, drawn GUI calls and the log. Every test starts with
    /// Resume, which seeds level, waypoint and power and reloads scene 0 so the menu reads them.
    /// Until polls a condition every 0.05 s of game time up to a limit and fails the test if it is
    /// still false. Player, Weapons, Grunt and EnemyShot look objects up by tag or scene path on
    /// each read, so they see objects spawned or destroyed since the last read.
    /// </summary>
    public class LevelTests {
        /// <summary>
        /// These coordinates fit the 1024x768 layout in the file's header, so they assume GameRun
        /// is given no size option.
        /// </summary>
        const string Shoot = "tap 939 683", Block = "tap 939 533", Pause = "tap 896 48";

        // Resumes a game saved in level 3 (at the waypoint given, with the power given) and runs until the player can shoot.
        static GameRun Resume(string waypoint, int power = 0) {
            // Each call makes a fresh GameRun with its own temporary prefs file, so the values
            // written below never reach another test.
            GameRun g = new GameRun();
            // The saved level, waypoint and power are written before scene 0 is reloaded, so the
            // menu starts with them already in place.
            PlayerPrefs.SetInt("level", 3);
            PlayerPrefs.SetString("waypoint", waypoint);
            PlayerPrefs.SetInt("power", power);
            // Restarting the main menu here makes it read the prefs just written instead of the
            // ones it saw when GameRun started.
            EngineHost.LoadLevelNow(0);
            // Six seconds covers the intro, since the menu is fully shown only after about 5.5 s.
            // The tap is Play at 392, 678, and the extra second lets scene 3 load.
            g.Do("wait 6", "tap 392 678", "wait 1");
            // Stops at once if Play did not resume into level 3.
            Assert.Equal(3, Application.loadedLevel);
            // An empty waypoint starts the level from its beginning, and callers passing it step
            // through the opening themselves. Otherwise this waits up to 30 s until the
            // WeaponController reports canShoot.
            if (waypoint != "") Until(g, () => Weapons.canShoot);
            return g;
        }
        /// <summary>
        /// Advances time 0.05 s a step and checks done before each step, for at most seconds of
        /// game time (about 600 steps at the default 30). It then asserts done once more, so a
        /// condition that never held fails the test. done may run commands itself, as the shooting
        /// loops do, so each check can also advance time.
        /// </summary>
        static void Until(GameRun g, Func<bool> done, float seconds = 30) {
            for (float t = 0; t < seconds && !done(); t += 0.05f) g.Do("wait 0.05");
            Assert.True(done());
        }
        static Transform Player { get { return GameObject.FindWithTag("Player").transform; } }
        static WeaponController Weapons { get { return Player.GetComponent<WeaponController>(); } }
        /// <summary>
        /// For example, Grunt(2) looks up 'Spawn Group 2/Grunt(Clone)'. It returns null when
        /// nothing is found at that path, so callers poll it until the group has spawned.
        /// </summary>
        static Enemy Grunt(int group) { GameObject go = GameObject.Find("Spawn Group " + group + "/Grunt(Clone)"); return go == null ? null : go.GetComponent<Enemy>(); }
        /// <summary>
        /// Returns the first enemy projectile clone present, or null; the blocking test polls it to
        /// see a shot appear and then vanish.
        /// </summary>
        static GameObject EnemyShot { get { return GameObject.Find("Enemy Shot(Clone)"); } }
        // A tap on the icon button above a label.
        static string Above(GameRun g, string label) {
            Rect r = g.Drawn(label).rect;
            return FormattableString.Invariant($"tap {r.x + r.width / 2} {r.y - 10}");
        }

        [Fact]
        public void TheLevelRunsThroughSpeechSpawnGroupsAndLanesSavingEachWaypointToTheComic() {
            // An empty waypoint starts the player at the origin, here with power 40.
            using (GameRun g = Resume("", 40)) {
                Transform player = Player;
                g.Do("wait 3");
                Assert.True(g.Shows("The Dojo Rooftops"));
                Until(g, () => g.Shows("ready"));
                Until(g, () => g.Shows("fight"));
                Until(g, () => g.Shows("shoot button"));
                // The shoot button is still fading in when it is first drawn, and the player sets
                // off only after it appears.
                Assert.True(g.Drawn("shoot button").alpha < 1);
                Assert.Equal(Vector3.zero, player.position);
                Until(g, () => player.position.z > 0);

                // Reaching z 24 both opens a speech and saves 'Waypoint 2' as the resume point.
                Until(g, () => g.Shows("speech background"));
                Assert.Equal(new Vector3(0, 0, 24), player.position);
                Assert.Equal("Waypoint 2", PlayerPrefs.GetString("waypoint"));
                g.Do("wait 1");
                const string line = "The rooftops are watched tonight. Keep your eyes on the centre.";
                // While the speech is up, the shoot button is hidden and the first line is not
                // drawn yet; each tap at 562, 643 moves the speech on.
                Assert.False(g.Shows("shoot button") || g.Shows(line));
                g.Do("tap 562 643");
                Assert.True(g.Shows(line));
                g.Do("tap 562 643", "wait 0.1");
                // The second line is checked only by its start, found as the label drawn at x 282.
                Assert.StartsWith("Throw", g.Screen.Find(d => d.kind == "label" && d.rect.x == 282).text);
                // Two more taps end the speech, and the player moves on past z 24.
                g.Do("tap 562 643", "tap 562 643", "wait 1");
                Assert.True(player.position.z > 24);

                // The next stop is z 48, saved as 'Waypoint 3'. The player stays there until its
                // enemies are cleared, which the loop does with a shot every 0.3 s for up to 60 s.
                Until(g, () => player.position.z == 48);
                Assert.Equal("Waypoint 3", PlayerPrefs.GetString("waypoint"));
                g.Do("wait 1");
                Assert.Equal(48, player.position.z);
                Until(g, () => { g.Do(Shoot, "wait 0.3"); return player.position.z > 48; }, 60);
                Assert.True(PersistentGameData.score > 0);

                Until(g, () => player.position.z > 72);
                Assert.Equal("Waypoint 4", PlayerPrefs.GetString("waypoint"));
                // A tilt of 0.5 steers within the lane: after 1.5 s the player sits near x -0.73
                // and the camera about 1.95 high.
                g.Do("tilt 0 0.5", "wait 1.5");
                Assert.InRange(player.position.x, -0.76f, -0.7f);
                Assert.InRange(Camera.main.transform.position.y, 1.9f, 2f);
                // Shooting continues until scene 1 loads, which ends the chapter and leaves the
                // comic at 1; the loop allows up to 120 s.
                Until(g, () => { g.Do(Shoot, "wait 0.3"); return g.Logged("scene 1 loaded"); }, 120);
                Assert.Equal(1, PersistentGameData.comic);
            }
        }

        [Fact]
        public void ASpeechDuringTheHudsFirstFadeInFadesItOutAndThePlayerSetsOffAfterIt() {
            using (GameRun g = Resume("")) {
                WeaponsInterface hud = GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>();
                // The HUD turning on marks its first fade-in. Enabling the sensei speech 0.1 s
                // into it must switch the HUD off again, and the player must still leave z 0 once
                // the speech is closed.
                Until(g, () => hud.enabled);
                g.Do("wait 0.1");
                GameObject.Find("Speech sensei").GetComponent<SpeechBubble>().enabled = true;
                g.Do("wait 1");
                Assert.False(hud.enabled);
                g.Do("tap 562 643", "tap 562 643", "wait 0.1", "tap 562 643", "tap 562 643", "wait 1");
                Until(g, () => Player.position.z > 0);
            }
        }

        // The last waypoint's spawn groups, with the player stopped for them or not, leave the player at the end.
        [Fact]
        public void SpawnGroupsAtThePathsEndLeaveThePlayerThereAsTheChapterEnds() {
            // Both values of stopPlayerHere are run, each in its own GameRun, so statics and prefs
            // start fresh each time.
            foreach (bool stop in new[] { true, false })
                using (GameRun g = Resume("Rooftop 3", 30)) {
                    Waypoint end = GameObject.Find("Waypoint 5").GetComponent<Waypoint>();
                    end.stopPlayerHere = stop;
                    // The last waypoint's spawn groups are replaced with a single group named 'End
                    // Group'.
                    end.spawnGroupsToEnableOnPass = new[] { Example.Scenes.Group("End Group", null, 4) };
                    // The chapter end must still load scene 1 within 60 s with no log line
                    // containing 'exception'.
                    Until(g, () => g.Logged("scene 1 loaded"), 60);
                    Assert.False(g.Logged("exception"));
                }
        }

        [Fact]
        public void AimedShurikensHitScoreAndComboSlashesReachAndAShotAtNothingMisses() {
            // Starting at power 49, three hits raise power one each to 52 and the first kill
            // scores 5200. The later slash kill adds 5300 without adding to hits.
            using (GameRun g = Resume("Waypoint 3", 49)) {
                Transform player = Player, cam = Camera.main.transform;
                Assert.Equal(new Vector3(0, 0, 48), player.position);
                // The first group's Grunt is hit by three aimed shurikens thrown 0.3 s apart until
                // its health drops below 1.
                Enemy runner = Grunt(1);
                g.Do(Shoot, "wait 0.3", Shoot, "wait 0.3", Shoot);
                Until(g, () => runner.health < 1);
                g.Do("wait 0.1");
                Assert.Equal(0, runner.health);
                Assert.Equal(3, PersistentGameData.hits);
                Assert.Equal(52, PersistentGameData.powerLevel);
                Assert.Equal(5200, PersistentGameData.score);
                Assert.Equal(10, PersistentGameData.comboScore);
                Assert.True(g.Shows("3 HITS") && g.Shows("5200") && g.Shows("x52") && g.Shows("thunder shuriken"));
                Vector3 at = runner.transform.position;
                g.Do("wait 0.5");
                // A dead Grunt stops moving: its position is unchanged 0.5 s later.
                Assert.Equal(at, runner.transform.position);
                Until(g, () => g.Shows("great"));

                // The second Grunt is awaited at 0.6, 0, 49.8, which is 1.8 ahead of the player
                // and close enough that Shoot becomes a slash instead of a throw.
                Until(g, () => Grunt(2) != null && Grunt(2).transform.position == new Vector3(0.6f, 0, 49.8f));
                Enemy rusher = Grunt(2);
                g.Do(Shoot, "wait 0.3");
                Assert.True(g.Logged("sound: slash on Player") && Player.animation.IsPlaying("slash"));
                Assert.True(rusher.health < 1);
                Assert.Equal(5200 + 5300, PersistentGameData.score);
                Assert.Equal(3, PersistentGameData.hits);

                // A wall within slash distance is no enemy to cut: the shuriken is thrown at it, and misses.
                GameObject wall = new GameObject("Wall");
                // The collider gives the throw something to strike. The wall is placed 2 units in
                // front of the camera only after a second has passed, and is removed after the
                // miss is counted.
                wall.AddComponent<BoxCollider>();
                g.Do("wait 1");
                wall.transform.position = cam.position + cam.forward * 2;
                g.Do(Shoot, "wait 1");
                Assert.Equal(1, PersistentGameData.misses);
                UnityEngine.Object.Destroy(wall);

                Until(g, () => player.position.z > 48);
                // A 400-unit horizontal drag turns the camera 30 to 40 degrees away from the
                // player's facing.
                g.Do("drag 300 300 700 300");
                float yaw = Mathf.DeltaAngle(player.eulerAngles.y, cam.eulerAngles.y);
                Assert.InRange(yaw, 30f, 40.01f);
                // Shooting turns the player toward the camera by at least half that angle. A throw
                // at nothing counts as a miss only after about 2.5 s more, not at once.
                g.Do(Shoot, "wait 1");
                Assert.InRange(Mathf.DeltaAngle(player.eulerAngles.y, cam.eulerAngles.y), 0f, yaw / 2);
                Assert.Equal(1, PersistentGameData.misses);
                g.Do("wait 2.5");
                Assert.Equal(2, PersistentGameData.misses);
                Assert.Equal(3, PersistentGameData.hits);
            }
        }

        [Fact]
        public void AShurikenThatShootsDownAnEnemyShotCountsAHitAndNoMiss() {
            using (GameRun g = Resume("Waypoint 3")) {
                WeaponController weapons = Weapons;
                // A shuriken starts at x -3 and an enemy shot at x 3, both at height 1.5 and z 52,
                // each aimed at the other's start, so they meet halfway.
                Projectile star = ((GameObject)UnityEngine.Object.Instantiate(weapons.weaponPrefabs[0], new Vector3(-3, 1.5f, 52), Quaternion.identity)).GetComponent<Projectile>();
                star.targetPoint = new Vector3(3, 1.5f, 52);
                // The shuriken is linked to the player's WeaponController, which keeps the hit and
                // miss counts.
                star.weaponControllerReference = weapons;
                // The enemy shot prefab is taken from the first Grunt's FattyBehaviour.
                GameObject shot = Grunt(1).GetComponent<FattyBehaviour>().weaponPrefab;
                Projectile enemyShot = ((GameObject)UnityEngine.Object.Instantiate(shot, new Vector3(3, 1.5f, 52), Quaternion.identity)).GetComponent<Projectile>();
                enemyShot.targetPoint = new Vector3(-3, 1.5f, 52);
                g.Do("wait 3.5");
                // Unity's bool conversion of a destroyed object is false, so this checks that both
                // projectiles are gone after 3.5 s.
                Assert.False(star || enemyShot);
                Assert.Equal(1, PersistentGameData.hits);
                Assert.Equal(0, PersistentGameData.misses);
            }
        }

        [Fact]
        public void BlockingShieldsUnblockedHitsCostPowerThenKillAndContinueRestarts() {
            // Power 2 allows exactly two unblocked hits: the first takes power to 1 and the second
            // to 0, which kills the player.
            using (GameRun g = Resume("Waypoint 3", 2)) {
                WeaponController weapons = Weapons;
                Until(g, () => EnemyShot != null);
                // Block is tapped while an enemy shot is in flight. The shot vanishing during the
                // block shows the shield effect, counts one blocked hit and leaves power at 2, and
                // the block ends within half a second.
                g.Do(Block);
                Assert.True(weapons.blocking);
                Until(g, () => EnemyShot == null);
                Assert.True(g.Shows("shield effect"));
                Assert.Equal(1, weapons.blockedHits);
                Assert.Equal(2, PersistentGameData.powerLevel);
                g.Do("wait 0.5");
                Assert.False(weapons.blocking);

                Until(g, () => PersistentGameData.powerLevel == 1);
                Assert.True(g.Shows("hit effect"));
                Until(g, () => PersistentGameData.playerDead);
                Assert.Equal(0, PersistentGameData.powerLevel);
                Assert.False(GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>().enabled);
                Assert.False(Camera.main.GetComponent<CameraControl>().enabled);
                // After the death, the failure is queued for analytics with level 3 and the
                // waypoint. The '|' separator is URL-encoded as %7C and the space as '+'.
                Until(g, () => g.Shows("Continue"));
                Assert.True(g.Shows("round failed"));
                Assert.Contains("analytics.php?type=1&val=3%7CWaypoint+3", PlayerPrefs.GetString("requestQueue"));
                // Continue loads scene 3 a second time and puts the player back at the saved
                // waypoint, z 48.
                g.Do(Above(g, "Continue"), "wait 1");
                Assert.Equal(2, g.log.FindAll(l => l.StartsWith("scene 3 loaded")).Count);
                Assert.Equal(new Vector3(0, 0, 48), Player.position);
            }
        }

        [Fact]
        public void PauseStopsTimeSoundCameraAndHudResumeRestoresThemMainMenuLeaves() {
            using (GameRun g = Resume("Waypoint 3")) {
                AudioSource music = GameObject.Find("Audio/Music Track").audio, sfx = GameObject.Find("Audio/Sound FX").audio;
                CameraControl cam = Camera.main.GetComponent<CameraControl>();
                WeaponsInterface hud = GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>();
                Transform runner = Grunt(1).transform;
                // Pausing sets timeScale to 0, mutes both audio sources and disables camera
                // rotation and the HUD, so the Grunt stays in place through a second of waiting.
                g.Do(Pause);
                Assert.True(PersistentGameData.paused);
                Assert.Equal(0f, Time.timeScale);
                Assert.Equal(0f, music.volume);
                Assert.Equal(0f, sfx.volume);
                Assert.False(cam.canRotateCamera || hud.enabled);
                Vector3 at = runner.position;
                g.Do("wait 1");
                Assert.Equal(at, runner.position);
                Assert.True(g.Shows("game paused"));
                // Resume restores music to 0.5 and sound effects to 1, and the Grunt moves again.
                g.Do(Above(g, "Resume"), "wait 0.1");
                Assert.False(PersistentGameData.paused);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(0.5f, music.volume);
                Assert.Equal(1f, sfx.volume);
                Assert.True(cam.canRotateCamera && hud.enabled);
                Assert.NotEqual(at, runner.position);
                // Pausing again and choosing Main Menu loads scene 0.
                g.Do("wait 1", Pause, "wait 0.1");
                g.Do(Above(g, "Main Menu"), "wait 1");
                Assert.Equal(0, Application.loadedLevel);
            }
        }
    }
}

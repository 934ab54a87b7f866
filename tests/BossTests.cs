// The boss levels (scenes 4 to 7) and the closing scene (8) as the example builds them (1024x768: the
// shoot button at 939, 683, block at 939, 533). The player stands facing the boss down the line of aim.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests {

    public class BossTests {
        const string Shoot = "tap 939 683", Block = "tap 939 533";

        // Loads a boss level with the power given and runs until the HUD's fade-in has started the boss
        // (its behaviours' Start runs in the frame after they are enabled).
        static GameRun Fight(int scene, int power = 30) {
            GameRun g = new GameRun();
            // The power is set after the GameRun is made and before the scene loads. The first
            // boss test relies on it still being 30 until an unblocked cycle.
            PersistentGameData.powerLevel = power;
            EngineHost.LoadLevelNow(scene);
            Until(g, () => Boss.enabled);
            g.Do("wait 0.02");
            return g;
        }
        static void Until(GameRun g, Func<bool> done, float seconds = 40) {
            // Polls every 0.05 s of game time and checks done before each wait, so a condition
            // that is already true costs no time. Past the deadline, the next false poll fails the
            // Assert instead of returning. With the default 40 s that is up to about 800 waits.
            for (float end = Time.time + seconds; !done(); g.Do("wait 0.05")) Assert.True(Time.time < end);
        }
        /// <summary>
        /// Looked up by tag on every access, so it reads whatever object carries the Boss tag at
        /// that moment.
        /// </summary>
        static Enemy Boss { get { return GameObject.FindWithTag("Boss").GetComponent<Enemy>(); } }
        static WeaponController Weapons { get { return GameObject.FindWithTag("Player").GetComponent<WeaponController>(); } }
        static bool Playing(string clip) { return Boss.animation.IsPlaying(clip); }

        // Shoots down the line of aim until the boss has no health, the bar's width following it; then the
        // GUI goes off, the death plays (if it has one), the bar fades out and the stat screen comes.
        static void ShootDown(GameRun g, int maxHealth, string death = "death") {
            // Kept in a local so that each poll reads the same Enemy instead of searching by tag
            // again.
            Enemy boss = Boss;
            Until(g, () => {
                // The bar is drawn before the frame's end updates it: it may show one more health.
                Assert.InRange(g.Drawn("boss health").rect.width * maxHealth / 400f, boss.health - 0.01f, boss.health + 1.01f);
                // Stops shooting once health is below one, which also covers health driven below
                // zero.
                if (boss.health < 1) return true;
                g.Do(Shoot);
                return false;
            }, 120);
            // Checked 0.3 s after the last hit: late enough for the GUI to be gone and the death
            // clip to be playing, and early enough that the bar is still part way through its
            // fade, hence an alpha strictly between 0.01 and 0.99.
            g.Do("wait 0.3");
            Assert.Null(GameObject.Find("GUI"));
            // A null death skips the clip check; the second boss passes null.
            Assert.True(death == null || Playing(death));
            Assert.InRange(g.Drawn("boss health").alpha, 0.01f, 0.99f);
            Until(g, () => !g.Shows("boss health"));
            // The stat screen's component must become enabled within 10 s of the bar going.
            Until(g, () => GameObject.Find("Stat Screen").GetComponent<StatScreen>().enabled, 10);
        }

        [Fact]
        public void BossOneStrikesTwiceACycleFromItsBlockStanceAndBlocksShieldBoth() {
            using (GameRun g = Fight(4)) {
                // At the start the boss stands in its block pose and the guard sound has been
                // logged.
                Assert.True(Playing("idle_block") && g.Logged("sound: guardian guard"));
                // The bar starts full, 400 px wide, compared to one decimal place.
                Assert.Equal(400, g.Drawn("boss health").rect.width, 1);
                Until(g, () => Playing("attack_to_Pose"));
                // A single tap during the wind-up covers the whole cycle: by back_to_block both
                // strikes count as blocked and power is untouched.
                g.Do(Block);
                Until(g, () => Playing("back_to_block"));
                Assert.Equal(2, Weapons.blockedHits);
                Assert.Equal(30, PersistentGameData.powerLevel);
                // The next cycle is left unblocked, and power falls from 30 to 10: 20 for the two
                // strikes, so 10 each.
                Until(g, () => Playing("attack_successfull"));
                Until(g, () => Playing("back_to_block"));
                Assert.Equal(10, PersistentGameData.powerLevel);
                ShootDown(g, 15);
                Assert.True(g.Logged("sound: guardian explosion"));
            }
        }

        [Fact]
        public void BossTwoRisesFiresAtTheFaceFliesOverAndPassesWithAVolleyAndMinions() {
            using (GameRun g = Fight(5)) {
                Transform boss = Boss.transform;
                Until(g, () => GameObject.Find("Rocket(Clone)") != null);
                // The first rocket is looked for while the boss is still near ground height, with
                // y within half a unit of zero.
                Assert.InRange(boss.position.y, -0.5f, 0.5f);
                // One more step lets the rocket turn before its facing is checked; its forward
                // must be within one degree of the direction to the player's face.
                g.Do("wait 0.05");
                Transform rocket = GameObject.Find("Rocket(Clone)").transform, face = GameObject.FindWithTag("Player Face").transform;
                Assert.True(Vector3.Angle(rocket.forward, face.position - rocket.position) < 1);
                // A rocket reaching the player lowers power below the 30 given to Fight.
                Until(g, () => PersistentGameData.powerLevel < 30);
                Until(g, () => boss.position.y > 7);
                // The first volley logs four launches, and the later count of eight includes
                // these, so the second volley is four more.
                Assert.Equal(4, g.log.Count(l => l.StartsWith("sound: rocket launch")));
                // Compared exactly, so this waits for x to be 10 itself rather than near it.
                Until(g, () => boss.position.x == 10);
                g.Do("wait 2");
                // Two seconds after the flyover the boss is 13 to 14 units along z on either side,
                // and a drone minion has spawned under Enemy Parent.
                Assert.InRange(Mathf.Abs(boss.position.z), 13, 14);
                Assert.NotNull(GameObject.Find("Enemy Parent/Drone(Clone)"));
                Assert.Equal(8, g.log.Count(l => l.StartsWith("sound: rocket launch")));
                // It then holds still: the position three seconds later must equal this one.
                Vector3 at = boss.position;
                g.Do("wait 3");
                Assert.Equal(at, boss.position);
                // No death clip is checked here. The explosion sound and an end position within
                // one unit of (40, -20, 30) are checked once the stat screen is up.
                ShootDown(g, 15, null);
                Assert.True(g.Logged("sound: gunship explosion"));
                Assert.True(Vector3.Distance(boss.position, new Vector3(40, -20, 30)) < 1);
            }
        }

        [Fact]
        public void BossThreeHidesSlidesSpawningMinionsWaitsForThemThenReappearsAndStrikesTwice() {
            using (GameRun g = Fight(6)) {
                Enemy boss = Boss;
                // The player's slash is unavailable at the start of this fight.
                Assert.False(Weapons.canSlash);
                Until(g, () => Playing("slide"));
                // The boss's Enemy component is disabled while it slides.
                Assert.False(boss.enabled);
                float from = boss.transform.position.z;
                // The slide starts 7 to 8 units away along z, on one side.
                Assert.InRange(Mathf.Abs(from), 7, 8);
                Until(g, () => GameObject.Find("Enemy Parent/Shadow(Clone)") != null);
                Until(g, () => Playing("hide_static"));
                // The product of the two z values is negative only when the hide spot is on the
                // other side. For example, a start of 7.5 and a hide spot at -8.2 give -61.5,
                // inside -64 to -60.
                Assert.InRange(boss.transform.position.z * from, -64, -60);
                g.Do("wait 2");
                // Two seconds on, it still hides while Enemy Parent has children, which are the
                // spawned minions.
                Assert.True(Playing("hide_static") && GameObject.Find("Enemy Parent").transform.childCount > 0);
                // Shoots and waits 0.3 s on each poll until the appear clip plays. The boss comes
                // back enabled, with its appear sound, at exactly (10, 0, 0).
                Until(g, () => { g.Do(Shoot, "wait 0.3"); return Playing("appear"); });
                Assert.True(boss.enabled && g.Logged("sound: shadow appear"));
                Assert.Equal(new Vector3(10, 0, 0), boss.transform.position);
                Until(g, () => Playing("attack_common"));
                // One block tap before the hide covers both strikes, matching the two strike
                // sounds.
                g.Do(Block);
                Until(g, () => Playing("hide"));
                Assert.Equal(2, Weapons.blockedHits);
                Assert.Equal(2, g.log.Count(l => l.StartsWith("sound: shadow strike")));
                // This boss's bar is scaled for 12 health.
                ShootDown(g, 12);
            }
        }

        [Fact]
        public void BossFourFiresRaisesCrittersRegainsHealthWhileAnArmIsWholeAndReactsToEachLostArm() {
            using (GameRun g = Fight(7, 150)) {
                // The arms are read from the behaviour; each becomes null once destroyed, which
                // ends the loops below.
                BossFourBehaviour four = Boss.GetComponent<BossFourBehaviour>();
                Enemy boss = Boss;
                // With power 150 the fight opens with the boss charging a shot.
                Assert.True(Playing("charge_shot"));
                // Shoots until health is below 14, which is two or more hits off 15. Within 2 s,
                // health is back to exactly 15 while an arm is whole.
                Until(g, () => { g.Do(Shoot); return boss.health < 14; });
                Until(g, () => boss.health == 15, 2);
                // A fireball is blocked with one tap, and its removal counts one blocked hit.
                Until(g, () => GameObject.Find("Fireball(Clone)") != null);
                g.Do(Block);
                Until(g, () => GameObject.Find("Fireball(Clone)") == null);
                Assert.Equal(1, Weapons.blockedHits);
                // The arms stand either side of the line of aim: a drag turns it, then the camera springs back.
                Until(g, () => { g.Do("drag 500 300 475 300", Shoot, "wait 1.5"); return four.rightArm == null; });
                Until(g, () => Playing("lost_left_pipe"));
                // The critter called after the arm loss appears exactly at Spawn Point 1 of Random
                // Spawn.
                Assert.Equal(GameObject.Find("Random Spawn/Spawn Point 1").transform.position, GameObject.Find("Enemy Parent/Critter(Clone)").transform.position);
                Assert.True(g.Logged("sound: critter call"));
                Until(g, () => { g.Do("drag 500 300 525 300", Shoot, "wait 1.5"); return four.leftArm == null; });
                Until(g, () => Playing("lost_right_pipe"));
                ShootDown(g, 15);
                // After the fight, Enemy Parent itself is gone.
                Assert.Null(GameObject.Find("Enemy Parent"));
            }
        }

        // The alpha of the white flash: the last blank full-screen texture drawn.
        static float Flash(GameRun g) { return g.Screen.Last(d => d.texture == "" && d.rect.width == 1024).alpha; }
        // The value drawn on a stat line's row.
        static string Value(GameRun g, string line) {
            Rect row = g.Drawn(line).rect;
            // The value is the last label drawn with exactly the row's rect and with text other
            // than the line's name; Last throws if there is none.
            return g.Screen.Last(d => d.kind == "label" && d.rect == row && d.text != line).text;
        }

        [Fact]
        public void TheStatScreenFlashesCrossFadesCountsUpSkipsOnATapAndTheNextTapGoesToTheComic() {
            using (GameRun g = Fight(4)) {
                // Dragging up turns the aim away from the boss, so the shot misses; the 3.5 s lets
                // it be counted as a miss.
                g.Do("drag 500 400 500 200", Shoot, "wait 3.5");
                Assert.Equal(1, PersistentGameData.misses);
                // Health is set to 1 so that one hit ends the fight.
                Boss.health = 1;
                Until(g, () => { g.Do(Shoot); return Boss.health < 1; });
                // A perfect round: its accuracy bonus is taken as over one miss.
                PersistentGameData.misses = 0;
                // Expected figures are read after misses is reset. With no misses the accuracy
                // bonus is hits * 1000 (2 hits give 2000), and the total is the sum of the three.
                int score = PersistentGameData.score, combo = PersistentGameData.comboScore, accuracy = PersistentGameData.hits * 1000;
                Assert.True(score > 0);
                Until(g, () => GameObject.Find("Stat Screen").GetComponent<StatScreen>().enabled, 5);
                // The white flash reaches full alpha; then background A shows at full alpha while
                // the flash falls below half.
                Until(g, () => Flash(g) >= 1);
                Until(g, () => g.Shows("stats background A") && Flash(g) < 0.5f);
                Assert.Equal(1, g.Drawn("stats background A").alpha);
                // No main camera remains while the stat screen shows; Camera.main converts to
                // false when it is null.
                Assert.False(Camera.main);
                Until(g, () => g.Drawn("stats background B").alpha > 0.4f);
                // During the cross-fade the alphas of A and B add to 1, to two decimal places.
                Assert.Equal(1, g.Drawn("stats background A").alpha + g.Drawn("stats background B").alpha, 2);
                Until(g, () => g.Drawn("round clear").alpha == 1 && Flash(g) <= 0);
                // The score counts up from 0. Mid-count it lies strictly between 0 and the final
                // score, while the total still reads 0.
                Until(g, () => Value(g, "Score") != "0");
                Assert.InRange(int.Parse(Value(g, "Score")), 1, score - 1);
                Assert.Equal("0", Value(g, "Total"));
                // A tap at the centre skips the count: 0.05 s later all four rows show their final
                // values.
                g.Do("tap 512 384", "wait 0.05");
                Assert.Equal(new[] { score, combo, accuracy, score + combo + accuracy }.Select(v => v.ToString()),
                    new[] { "Score", "Combo Bonus", "Accuracy Bonus", "Total" }.Select(l => Value(g, l)));
                // The skip does not leave the scene. Only the next tap goes to the comic, scene 1,
                // with comic 2 set.
                g.Do("wait 0.5");
                Assert.Equal(4, Application.loadedLevel);
                g.Do("tap 512 384");
                Until(g, () => Application.loadedLevel == 1, 2);
                Assert.Equal(2, PersistentGameData.comic);
            }
        }

        [Fact]
        public void TheClosingSceneFlashesShowsItsBarAndLinesThenIconsOpenPagesAndATapElsewhereGoesToTheMenu() {
            using (GameRun g = new GameRun()) {
                EngineHost.LoadLevelNow(8);
                g.Do("wait 0.2");
                // 0.2 s after scene 8 opens, the white flash is part way through its fade.
                Assert.InRange(Flash(g), 0.3f, 0.99f);
                g.Do("wait 1");
                Assert.True(g.Shows("closing background") && g.Shows("adventure continues"));
                float x = g.Drawn("in the next free update").rect.x;
                g.Do("wait 0.5");
                // The line moves left between the two reads, taken 0.5 s apart.
                Assert.True(g.Drawn("in the next free update").rect.x < x);
                Until(g, () => g.Shows("thanks for playing"));
                // The thanks line has replaced the adventure line.
                Assert.False(g.Shows("adventure continues"));
                Until(g, () => g.Drawn("twitter icon") != null && g.Drawn("twitter icon").alpha == 1);
                Assert.True(g.Shows("we appreciate your support") && g.Shows("follow us on"));
                // Tapping each icon logs its page being opened but does not change the scene.
                g.Do(g.Tap("facebook icon"), g.Tap("twitter icon"), "wait 1");
                Assert.True(g.Logged("open url: http://www.facebook.com/") && g.Logged("open url: http://twitter.com/"));
                Assert.Equal(8, Application.loadedLevel);
                // A tap away from the icons returns to the main menu, scene 0.
                g.Do("tap 100 100", "wait 1");
                Assert.Equal(0, Application.loadedLevel);
            }
        }
    }
}

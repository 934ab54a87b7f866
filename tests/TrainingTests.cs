// Scene 2, the training, as the example builds it, from New Game (1024x768: a speech bubble is tapped at
// 562, 643, the shoot button at 939, 683, the block button at 939, 533).
using System;
using UnityEngine;
using Xunit;

namespace Tests {

    public class TrainingTests {
        const string Tap = "tap 562 643", Shoot = "tap 939 683", Block = "tap 939 533";

        static void Until(GameRun g, Func<bool> done, float seconds = 30) {
            for (float t = 0; t < seconds && !done(); t += 0.05f) g.Do("wait 0.05");
            Assert.True(done());
        }
        static string Said(GameRun g) { GUIDrawCall d = g.Screen.Find(c => c.kind == "label" && c.rect.x == 282); return d == null ? null : d.text; }
        // Taps a speech through to its full text and returns it.
        static string Hear(GameRun g) {
            Until(g, () => g.Shows("speech background") && g.Drawn("sensei").alpha == 1);
            g.Do(Tap);
            return Said(g);
        }
        static GameObject Target(int i) { return GameObject.Find("Target " + i); }

        [Fact]
        public void TrainingLooksAroundShootsTargetsBlocksMelonsAndGoesToTheFirstComic() {
            using (GameRun g = new GameRun()) {
                g.Do("wait 6", "tap 392 678", "wait 0.2", "type Kuro");
                g.Do(g.Tap("Continue"), "wait 1");
                Assert.Equal(2, Application.loadedLevel);
                Assert.Equal("Welcome to the dojo. Your training starts now.", Hear(g));
                g.Do(Tap, "wait 0.1", Tap, Tap, "wait 3");
                Assert.False(g.Shows("speech background"));
                g.Do("tap 500 300", "wait 1.9");
                Assert.False(g.Shows("speech background"));
                Assert.StartsWith("Good.", Hear(g));
                g.Do(Tap, "wait 0.1", Tap, Tap);

                Transform player = GameObject.FindWithTag("Player").transform;
                Until(g, () => player.position == new Vector3(0, 0, 20));
                Assert.StartsWith("Targets will rise", Hear(g));
                g.Do(Tap, "wait 0.1", Tap, Tap);
                Enemy first = Target(1).GetComponent<Enemy>();
                Transform mover = Target(2).transform;
                Vector3 at = mover.position;
                Assert.Equal(-3.4f, Target(3).transform.position.x, 3);
                GameObject melon = GameObject.Find("Target 4/Watermelon");
                Assert.False(first.enabled || first.collider.enabled);
                Until(g, () => first.collider.enabled);
                Assert.True(first.enabled && !Target(2).GetComponent<Enemy>().enabled);
                Until(g, () => mover.position != at);
                Until(g, () => melon.transform.parent == null);
                Assert.Equal(GameObject.FindWithTag("Player Face").transform.position, melon.GetComponent<Projectile>().targetPoint);
                Func<int, bool> down = i => !Target(i) || Target(i).GetComponent<Enemy>().health < 1;
                Until(g, () => { g.Do(Shoot, "wait 0.3"); return down(1) && down(2) && down(3) && down(4); }, 60);
                Assert.Equal(0.6f, Target(3).transform.position.x, 3);
                Assert.False(g.Shows("speech background"));
                Assert.Equal("Every target down. Now, defence.", Hear(g));
                Assert.False(Target(1) || Target(2) || Target(3) || Target(4));

                // The melon drill at the end of the path: a miss, a miss and a taunt, a block and an encouragement.
                g.Do(Tap);
                Assert.StartsWith("Last drill", Hear(g));
                int power = PersistentGameData.powerLevel;
                g.Do(Tap);
                Assert.Equal("Again. Block just before it reaches you.", Hear(g));
                Assert.Equal(power - 1, PersistentGameData.powerLevel);
                g.Do(Tap);
                Until(g, () => PersistentGameData.powerLevel == power - 2);
                g.Do("wait 0.3");
                // Drawn over the two taunts, after no other speech, the taunt is always the second; with this seed
                // a draw over the three encouragements (the slip) would pick a third taunt, which does not exist.
                UnityEngine.Random.seed = 2;
                Assert.Equal("Are you hungry? Block it, don't eat it!", Hear(g));
                g.Do(Tap);
                Until(g, () => GameObject.Find("Watermelon") && !GameObject.Find("Watermelon").transform.parent);
                g.Do(Block);
                Until(g, () => g.Shows("shield effect"));
                Assert.Contains(Hear(g), new[] { "Well blocked!", "Nothing gets past you." });
                Assert.Equal(power - 2, PersistentGameData.powerLevel);
                g.Do(Tap);
                Assert.StartsWith("Your training is over.", Hear(g));
                g.Do(Tap);
                Until(g, () => g.Logged("scene 1 loaded"));
                Assert.Equal(0, PersistentGameData.comic);
            }
            // Left before its melons are thrown, the training ends quietly.
            using (GameRun g = new GameRun()) {
                EngineHost.LoadLevelNow(2);
                g.Do("wait 1");
                EngineHost.LoadLevelNow(0);
                Assert.False(g.Logged("exception"));
            }
        }
    }
}

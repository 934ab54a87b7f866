// Scene 0, the main menu, as the example builds it (1024x768: Play, Chapter and Settings buttons
// centred at 392, 512 and 632 across, 678 down; the high-scores button at 964, 668).
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests {

    /// <summary>
    /// Tests the main menu, scene 0, through GameRun: each test starts a fresh run, and some seed
    /// PlayerPrefs first and reload scene 0 with EngineHost.LoadLevelNow so the menu reads them.
    /// Most tests wait out the six-second intro, then tap buttons at fixed coordinates or at the
    /// centre of a drawn label. Results are checked in PersistentGameData, PlayerPrefs, the drawn
    /// GUI and the log. Where a level switch is expected, a log line saying that level couldn't be
    /// loaded is accepted instead.
    /// </summary>
    public class MainMenuTests {
        /// <summary>
        /// The three main buttons share row 678 of the 1024x768 layout, so these taps assume no
        /// size option is given.
        /// </summary>
        const string Play = "tap 392 678", Chapter = "tap 512 678", Settings = "tap 632 678";

        [Fact]
        public void IntroFadesInPansTiltsAndIsSkippedOnASecondVisit() {
            using (GameRun g = new GameRun()) {
                Transform cam = Camera.main.transform;
                g.Do("wait 0.5");
                // At 0.5 s the full-screen 1024x768 texture is partway through its fade, with an
                // alpha between 0.4 and 0.9.
                Assert.InRange(g.Screen.Single(d => d.kind == "texture" && d.rect.width == 1024 && d.rect.height == 768).alpha, 0.4f, 0.9f);
                // The camera starts at 0, 30, -60 and pans down toward y 2 over the intro.
                Assert.Equal(new Vector3(0, 30, -60), cam.position);
                g.Do("wait 2");
                Assert.True(cam.position.y < 30 && cam.position.y > 2);
                g.Do("wait 3");
                Assert.Equal(1f, g.Drawn("New Game").alpha);
                float x = cam.position.x;
                // A tilt of 0.5 moves the camera more than 3 to the left in x within 2 s.
                g.Do("tilt 0 0.5", "wait 2");
                Assert.True(cam.position.x < x - 3);
                // The tilt offsets the pan's end (y 2) by at most 2.5 down.
                Assert.InRange(cam.position.y, -0.6f, -0.4f);

                // Reloading scene 0 in the same run counts as a second visit: the menu is fully
                // shown within 2 s and the camera gets no QuickPan.
                EngineHost.LoadLevelNow(0);
                g.Do("wait 2");
                Assert.Equal(1f, g.Drawn("New Game").alpha);
                Assert.Null(Camera.main.GetComponent<QuickPan>());
            }
        }

        [Fact]
        public void SettingsSlidersMoveAndBackSavesAndAppliesThem() {
            using (GameRun g = new GameRun()) {
                // The default sensitivity depends on screen size: 4.5 at 1024x768 and 2 at
                // 960x640, as the second run below checks.
                Assert.Equal(4.5f, PlayerPrefs.GetFloat("sensitivity"));
                // After Settings opens, one tap and two drags move the three sliders, leaving
                // sensitivity at 1, music at 0 and sfx between 0.2 and 0.6.
                g.Do("wait 6", Settings, "wait 0.2", "tap 314 280", "drag 400 387 480 387", "drag 600 494 314 494");
                Assert.Equal(1f, PersistentGameData.controlSensitivity, 2);
                Assert.Equal(0f, PersistentGameData.musicVolume, 2);
                Assert.Equal(0f, GameObject.FindWithTag("Music").audio.volume, 2);
                float sfx = PersistentGameData.sfxVolume;
                Assert.InRange(sfx, 0.2f, 0.6f);
                // Music volume follows its slider at once, but the menu's own audio stays at 1
                // until Back applies the sfx value.
                Assert.Equal(1f, GameObject.Find("Main Menu").audio.volume);
                g.Do(g.Tap("Back"), "wait 0.2");
                Assert.True(g.Shows("New Game"));
                Assert.Equal(sfx, GameObject.Find("Main Menu").audio.volume);
                // Quit writes the prefs file as key, tab, value entries. sfx is formatted with the
                // invariant culture so its decimal point matches the file.
                g.player.Quit();
                string prefs = File.ReadAllText(g.prefsPath);
                Assert.Contains("sensitivity\t1", prefs);
                Assert.Contains("music\t0", prefs);
                Assert.Contains("sfx\t" + sfx.ToString(System.Globalization.CultureInfo.InvariantCulture), prefs);
            }
            using (GameRun g = new GameRun(null, "--width", "960", "--height", "640"))
                Assert.Equal(2f, PlayerPrefs.GetFloat("sensitivity"));
        }

        [Fact]
        public void NewGameAsksForAValidNameThenFadesOutToTraining() {
            using (GameRun g = new GameRun()) {
                // Play on a fresh save asks for a leaderboard name.
                g.Do("wait 6", Play, "wait 0.2");
                Assert.True(g.Shows("ENTER YOUR NAME FOR THE LEADERBOARD"));
                foreach (string bad in new[] { "ab", "N!nja" }) {
                    while (PersistentGameData.playerName.Length > 0) g.Do("key Backspace");
                    g.Do("type " + bad, g.Tap("Continue"), "wait 0.2");
                    // Each rejected name leaves 'Ninja' followed by digits as the player name, and
                    // the prompt stays open.
                    Assert.Matches("^Ninja [0-9]+$", PersistentGameData.playerName);
                    Assert.True(g.Shows("ENTER YOUR NAME FOR THE LEADERBOARD"));
                }
                while (PersistentGameData.playerName.Length > 0) g.Do("key Backspace");
                // A valid name is saved to PlayerPrefs, and the saved level becomes 2 before the
                // fade-out.
                g.Do("type Kuro", g.Tap("Continue"), "wait 0.2");
                Assert.True(g.Shows("Loading..."));
                Assert.Equal("Kuro", PlayerPrefs.GetString("playerName"));
                Assert.Equal(2, PlayerPrefs.GetInt("level"));
                g.Do("wait 1");
                Assert.True(Application.loadedLevel == 2 || g.Logged("Level 2 couldn't be loaded"));
            }
        }

        [Fact]
        public void PlayResumesASavedGameOrOffersTrainingAfterCompletion() {
            using (GameRun g = new GameRun()) {
                // A saved level 4 makes the menu offer Resume, and Play then loads scene 4.
                PlayerPrefs.SetInt("level", 4);
                EngineHost.LoadLevelNow(0);
                g.Do("wait 6");
                Assert.True(g.Shows("Resume"));
                g.Do(Play, "wait 1");
                Assert.True(Application.loadedLevel == 4 || g.Logged("Level 4 couldn't be loaded"));
            }
            // After completion (level 0, completed 1), Play asks about training. Yes saves level 2
            // and No saves level 1, each in a fresh run.
            foreach (string answer in new[] { "Yes", "No" })
                using (GameRun g = new GameRun()) {
                    PlayerPrefs.SetInt("level", 0);
                    PlayerPrefs.SetInt("completed", 1);
                    EngineHost.LoadLevelNow(0);
                    g.Do("wait 6", Play, "wait 0.2");
                    Assert.True(g.Shows("PLAY TRAINING LEVEL?"));
                    Rect r = g.Drawn(answer).rect;
                    // The answer buttons are icons above their labels, so the tap goes 10 units
                    // above the label's top.
                    g.Do(FormattableString($"tap {r.x + r.width / 2} {r.y - 10}"), "wait 1");
                    int level = answer == "Yes" ? 2 : 1;
                    Assert.Equal(level, PlayerPrefs.GetInt("level"));
                    Assert.True(Application.loadedLevel == level || g.Logged("Level " + level + " couldn't be loaded"));
                }
        }

        [Fact]
        public void ChapterSelectLocksSlidesAndStartsChapterPlay() {
            using (GameRun g = new GameRun()) {
                // With level 2 and highlevel 5 saved, chapter 2 can be reached and the slide after
                // it shows 'Level 3 Locked'.
                PlayerPrefs.SetInt("level", 2);
                PlayerPrefs.SetInt("highlevel", 5);
                EngineHost.LoadLevelNow(0);
                g.Do("wait 6", Chapter, "wait 0.2");
                Assert.True(g.Shows("chapter 1"));
                Rect right = g.Drawn("chapter right").rect;
                // The arrows are tapped 5 units inside their top-left corner.
                string next = FormattableString($"tap {right.x + 5} {right.y + 5}");
                g.Do(next, "wait 0.5");
                // Half a second into the slide either chapter label may be drawn; only after 2 s
                // is chapter 2 certain.
                Assert.True(g.Drawn("chapter 1") != null || g.Drawn("chapter 2") != null);
                g.Do("wait 1.5");
                Assert.True(g.Shows("chapter 2"));
                g.Do(next, "wait 2");
                Assert.True(g.Shows("Level 3 Locked"));
                Rect left = g.Drawn("chapter left").rect;
                g.Do(FormattableString($"tap {left.x + 5} {left.y + 5}"), "wait 2", g.Tap("Back"), "wait 0.2");
                Assert.True(g.Shows("Settings"));
                g.Do(Chapter, "wait 0.2");
                // Choosing chapter 2 sets chapterPlay and level 4 in PersistentGameData, leaves
                // the saved level at 2, and loads scene 4.
                g.Do(g.Tap("chapter 2"), "wait 1");
                Assert.True(PersistentGameData.chapterPlay);
                Assert.Equal(4, PersistentGameData.level);
                Assert.Equal(2, PlayerPrefs.GetInt("level"));
                Assert.True(Application.loadedLevel == 4 || g.Logged("Level 4 couldn't be loaded"));
            }
        }

        [Fact]
        public void FrameCounterCountsAndTheDebugButtonFadesToTheComic() {
            using (GameRun g = new GameRun()) {
                g.Do("wait 2.5");
                // After 2.5 s the counter reads 60 or 61 frames a second.
                Assert.True(g.Shows("FPS: 60") || g.Shows("FPS: 61"));
                // The tap at 32, 32 in the top-left corner fades to scene 1, the comic.
                g.Do("tap 32 32", "wait 1");
                Assert.True(Application.loadedLevel == 1 || g.Logged("Level 1 couldn't be loaded"));
            }
        }

        /// <summary>
        /// Formats with the invariant culture so tap coordinates always use a dot for decimals. The
        /// method's name shadows System.FormattableString, so the parameter type is fully
        /// qualified.
        /// </summary>
        static string FormattableString(System.FormattableString s) { return System.FormattableString.Invariant(s); }
    }
}

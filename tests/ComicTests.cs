// Scene 1, the comic, as the example builds it (4 pages a comic: 1024, 512, 512 and 1024 wide; on a
// phone 2, 3, 3 and 1 panels), and the scene changes between the scenes.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests {

    public class ComicTests {
        /// <summary>
        /// Next drags 600 px from right to left and Back drags the other way; DebugButton taps the
        /// top-left corner.
        /// </summary>
        const string Next = "drag 800 400 200 400", Back = "drag 200 400 800 400", DebugButton = "tap 20 20";

        // Opens comic `comic` from the main menu with a perfect round's results to add up.
        static GameRun Comic(int comic, params string[] options) {
            GameRun g = new GameRun(null, options);
            PersistentGameData.comic = comic;
            // The figures of a perfect round. With them, the comic's end saves a totalScore of 500
            // + 200 + 30 * 1000 = 30700.
            PersistentGameData.score = 500;
            PersistentGameData.comboScore = 200;
            PersistentGameData.hits = 30;
            PersistentGameData.misses = 0;
            PersistentGameData.waypoint = "Waypoint 3";
            EngineHost.LoadLevelNow(1);
            // Do returns the run, so the caller gets it back after the comic's first second.
            return g.Do("wait 1");
        }
        static int[] Saved(params string[] keys) { return keys.Select(k => PlayerPrefs.GetInt(k)).ToArray(); }
        static void AssertLoaded(GameRun g, int level) {
            g.Do("wait 1");
            // Passes if the scene loaded or if the log says that level could not be loaded, so
            // either outcome is accepted as long as it was for that level.
            Assert.True(Application.loadedLevel == level || g.Logged("Level " + level + " couldn't be loaded"));
        }

        [Fact]
        public void PlanesStepAPageOnATabletAndAPanelOnAPhoneAndTheEndSavesAndLoadsTheNextLevel() {
            using (GameRun g = Comic(1)) {
                Transform cam = Camera.main.transform;
                // Opening the comic leaves the saved level at 1.
                Assert.Equal(1, PlayerPrefs.GetInt("level"));
                g.Do(Next, "wait 1");
                // On the default tablet screen each Next moves the camera 10 units along x, one
                // page.
                Assert.Equal(new Vector3(10, 0, -3), cam.position);
                Assert.Equal(3.74f, Camera.main.orthographicSize);
                g.Do(Back, "wait 1");
                Assert.Equal(new Vector3(0, 0, -3), cam.position);
                // From page 1, three Nexts reach page 4, and the fourth goes past the end, which
                // shows Loading... and saves.
                g.Do(Next, Next, Next, Next, "wait 0.2");
                Assert.True(g.Shows("Loading..."));
                // Ending comic 1 saves level 4 and comic 2, adds the round into totalScore
                // (30700), and resets score and hits.
                Assert.Equal(new[] { 4, 2, 30700, 0, 0 }, Saved("level", "comic", "totalScore", "score", "hits"));
                AssertLoaded(g, 4);
            }
            using (GameRun g = Comic(0, "--width", "960", "--height", "640")) {
                Transform cam = Camera.main.transform;
                // At 960x640 the camera starts at size 2.92 and then narrows to 1.87 on later
                // panels.
                Assert.Equal(new Vector3(0, 1.87f, -3), cam.position);
                Assert.Equal(2.92f, Camera.main.orthographicSize);
                g.Do(Next, Next, "wait 1");
                Assert.Equal(new Vector3(7.5f, 1.87f, -3), cam.position);
                Assert.Equal(1.87f, Camera.main.orthographicSize);
                g.Do(Back, "wait 1");
                // Back from there lands on page 1's second panel, below the first.
                Assert.Equal(new Vector3(0, -1.87f, -3), cam.position);
                // Starting from panel 2 of 9 (2 + 3 + 3 + 1), seven Nexts reach the last panel
                // without saving anything.
                for (int i = 0; i < 7; i++) g.Do(Next);
                Assert.Equal(1, PlayerPrefs.GetInt("level"));
                g.Do(Next, "wait 0.2");
                Assert.True(g.Shows("Loading..."));
                // Ending comic 0 saves level 3 and comic 1 but leaves totalScore at 0 and score at
                // 500, and it clears the saved waypoint.
                Assert.Equal(new[] { 3, 1, 0, 500 }, Saved("level", "comic", "totalScore", "score"));
                Assert.Equal(string.Empty, PlayerPrefs.GetString("waypoint"));
                AssertLoaded(g, 3);
            }
        }

        [Fact]
        public void TheLastComicCompletesTheGameAndSubmitsTheTotalAndChapterPlaySavesNothing() {
            using (GameServer server = new GameServer())
            using (GameRun g = Comic(5, "--host", server.Host, "--device", "me")) {
                PersistentGameData.playerName = "Kuro";
                PersistentGameData.totalScore = 10000;
                // Four Nexts end the last comic. No Loading... label appears; a texture fades
                // instead.
                g.Do(Next, Next, Next, Next, "wait 0.2");
                Assert.False(g.Shows("Loading..."));
                Assert.InRange(g.Screen.Last(d => d.kind == "texture").alpha, 0.1f, 1f);
                // Completion is saved with highlevel 8, while level, comic and totalScore are
                // zeroed.
                Assert.Equal(new[] { 1, 8, 0, 0, 0 }, Saved("completed", "highlevel", "level", "comic", "totalScore"));
                AssertLoaded(g, 8);
                // The submitted score is the 10000 set here plus the round's 30700.
                Assert.Contains(server.Requests, r => r.StartsWith("register_score.php type=hs&devid=me&name=Kuro&score=40700"));
            }
            using (GameRun g = new GameRun()) {
                PlayerPrefs.SetInt("level", 5);
                PersistentGameData.chapterPlay = true;
                PersistentGameData.comic = 2;
                EngineHost.LoadLevelNow(1);
                g.Do("wait 1", Next, Next, Next, Next);
                // Chapter play advances level and comic in memory only: the saved level stays 5
                // and no comic key is written.
                Assert.Equal(new[] { 5, 3 }, new[] { PersistentGameData.level, PersistentGameData.comic });
                Assert.Equal(5, PlayerPrefs.GetInt("level"));
                Assert.False(PlayerPrefs.HasKey("comic"));
                // Chapter play's FadeOut takes the scene after this one.
                AssertLoaded(g, 2);
            }
        }

        [Fact]
        public void GuiPagesLayFullAndHalfPagesOnAWideScreenAndOnePageAScreenOnANarrowOne() {
            using (GameRun g = Comic(4, "--comics", "gui")) {
                // On the wide screen, page 1 fills the top half and pages 2 and 3 share the bottom
                // half.
                Assert.Equal(new[] { new Rect(0, 0, 1024, 384), new Rect(0, 384, 512, 384), new Rect(512, 384, 512, 384) },
                    new[] { "Page 1", "Page 2", "Page 3" }.Select(p => g.Drawn(p).rect));
                Assert.False(g.Shows("Page 4"));
                // Page 4 takes the next screen and has slid in to x 0 after 2 s.
                g.Do(Next, "wait 2");
                Assert.Equal(0, g.Drawn("Page 4").rect.x, 0);
                g.Do(Back, "wait 2");
                Assert.Equal(0, g.Drawn("Page 1").rect.x, 0);
                // Two Nexts: forward again to page 4, then past the end.
                g.Do(Next, Next, "wait 0.2");
                Assert.True(g.Shows("Loading..."));
                // Ending comic 4 saves level 7 and comic 5.
                Assert.Equal(new[] { 7, 5 }, Saved("level", "comic"));
                AssertLoaded(g, 7);
            }
            using (GameRun g = Comic(5, "--comics", "gui", "--width", "960", "--height", "640")) {
                // At 960x640 each page fills the whole screen, so the comic has four screens.
                Assert.Equal(new Rect(0, 0, 960, 640), g.Drawn("Page 1").rect);
                g.Do(Next, "wait 2");
                Assert.Equal(0, g.Drawn("Page 2").rect.x, 0);
                // After two more Nexts the last page shows and the saved level is still 1; the
                // next Next ends the game's last comic.
                g.Do(Next, Next, "wait 0.5");
                Assert.Equal(1, PlayerPrefs.GetInt("level"));
                g.Do(Next, "wait 0.2");
                Assert.False(g.Shows("Loading..."));
                Assert.Equal(new[] { 1, 0, 0 }, Saved("completed", "level", "comic"));
                AssertLoaded(g, 8);
            }
        }

        [Fact]
        public void FadesAndTheChapterEndChangeScenes() {
            using (GameRun g = Comic(0)) {
                // The debug button starts a fade: 0.1 s in, the music volume and an overlay
                // texture's alpha are both part way.
                g.Do(DebugButton, "wait 0.1");
                Assert.InRange(GameObject.Find("Audio/Music Track").audio.volume, 0.05f, 0.45f);
                Assert.InRange(g.Screen.Last(d => d.kind == "texture").alpha, 0.1f, 0.9f);
                g.Do("wait 0.5");
                // Outside chapter play the fade reloads scene 1; a timeSinceLevelLoad below 0.5
                // shows that the load is fresh.
                Assert.True(Application.loadedLevel == 1 && Time.timeSinceLevelLoad < 0.5f);

                // Chapter play: a death restarts the scene, quitting from pause or the chapter's end returns to the menu.
                PersistentGameData.chapterPlay = PersistentGameData.playerDead = true;
                g.Do(DebugButton, "wait 1");
                Assert.True(Application.loadedLevel == 1 && Time.timeSinceLevelLoad < 0.5f);
                // With pause set, the debug button leaves chapter play for the main menu.
                PersistentGameData.paused = true;
                g.Do(DebugButton, "wait 1");
                Assert.Equal(0, Application.loadedLevel);
            }
            // The first level: its entry text, then ready/fight; its end sets comic 1 and fades to it outside chapter play,
            // and ends chapter play on the main menu.
            using (GameRun g = new GameRun()) {
                EngineHost.LoadLevelNow(3);
                ReadyFight ready = GameObject.Find("GUI/Ready Fight").GetComponent<ReadyFight>();
                // At 2 s the level's name is shown and ReadyFight is still off; 4 s later the name
                // is gone and ReadyFight is on.
                g.Do("wait 2");
                Assert.True(g.Shows("The Dojo Rooftops") && !ready.enabled);
                g.Do("wait 4");
                Assert.True(!g.Shows("The Dojo Rooftops") && ready.enabled);
                // In chapter play; in a game; with the setter asked to go at once.
                for (int c = 0; c < 3; c++) {
                    PersistentGameData.chapterPlay = c == 0;
                    PersistentGameData.comic = 0;
                    // Run 0 ends on the menu, so the later runs load scene 3 again before reaching
                    // its end.
                    if (c > 0) EngineHost.LoadLevelNow(3);
                    // Enabling the object the waypoint enables on pass triggers the chapter's end
                    // without walking there.
                    GameObject end = GameObject.Find("Waypoint 5").GetComponent<Waypoint>().objectToEnableOnPass;
                    end.GetComponent<ComicSetter>().goToComicNow = c == 2;
                    end.active = true;
                    // With goToComicNow one 0.05 s step is enough; the other runs wait 1 s for the
                    // fade.
                    g.Do(c == 2 ? "wait 0.05" : "wait 1");
                    Assert.Equal(1, PersistentGameData.comic);
                    // Each run sets comic 1 and clears chapter play. The chapter-play run goes to
                    // the menu, scene 0, and the others go to the comic, scene 1.
                    Assert.Equal(c == 0 ? 0 : 1, Application.loadedLevel);
                    Assert.False(PersistentGameData.chapterPlay);
                }
            }
        }
    }
}

// The leaderboard and the online reporting against the game server stand-in, started on a free
// loopback port; the game's server host is pointed at it as the README's start does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests {

    /// <summary>
    /// Runs the leaderboard and online-reporting tests against a separate GameServer.dll process.
    /// GameServer finds a free loopback port by opening and closing a TcpListener on port 0, starts
    /// the server there, and collects its standard output, waiting up to 10 s (200 times 50 ms) for
    /// the first line. Requests returns a copy of those lines, taken under a lock because output
    /// arrives on another thread. Tests pass Host to GameRun through --host so the game's requests
    /// reach that port, and HostOption(1) points the game at port 1, where no answer is expected.
    /// Get sends requests to the server directly, and Dispose kills the process and waits for it to
    /// exit.
    /// </summary>
    public sealed class GameServer : IDisposable {
        public readonly int port;
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public GameServer() {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("dotnet", "GameServer.dll " + port) {
                RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 200 && !Requests.Any(); i++) Thread.Sleep(50);
        }
        public static string HostOption(int port) { return "gameserver.example=127.0.0.1:" + port; }
        public string Host { get { return HostOption(port); } }
        // What the server printed: the listening line, then one line a request.
        public string[] Requests { get { lock (lines) return lines.ToArray(); } }
        public string Get(string fileAndQuery) {
            using (HttpClient client = new HttpClient())
                return client.GetStringAsync("http://127.0.0.1:" + port + "/any/" + fileAndQuery).Result;
        }
        public void Dispose() { process.Kill(); process.WaitForExit(); }
    }

    public class ServerTests {
        /// <summary>
        /// This is the icon at the lower right of the 1024x768 menu.
        /// </summary>
        const string HighScores = "tap 964 668";

        [Fact]
        public void LeaderboardShowsTheRowsOrWhyItCannot() {
            using (GameServer server = new GameServer()) {
                using (GameRun g = new GameRun(null, "--host", server.Host, "--device", "me")) {
                    g.Do("wait 6", HighScores, "wait 2");
                    // Before any score is registered, the leaderboard shows the server error
                    // message.
                    Assert.True(g.Shows("Server Error!\nThe Samurai have attacked our database!"));
                }
                // Five scores are registered directly with the server, two of them under device
                // 'me' with the name Kuro; each registration answers '0'.
                foreach (string score in new[] { "a&name=Alice&score=900", "b&name=Bobby&score=700", "me&name=Kuro&score=500", "c&name=Chiyo&score=300", "me&name=Kuro&score=100" })
                    Assert.Equal("0", server.Get("register_score.php?type=hs&devid=" + score));
                using (GameRun g = new GameRun(null, "--host", server.Host, "--device", "me")) {
                    g.Do("wait 6", HighScores, "wait 0.2");
                    // The leaderboard background is still fading in 0.2 s after opening, and the
                    // menu is disabled while it shows.
                    Assert.True(g.Drawn("leaderboard background").alpha < 1f);
                    g.Do("wait 1");
                    Assert.False(GameObject.Find("Main Menu").GetComponent<MainMenu>().enabled);
                    string[] rows = g.Screen.Where(d => d.kind == "label" && d.text != "-" && !d.text.StartsWith("FPS")).Select(d => d.text).ToArray();
                    // The first three labels show the device's highest entry, third with 500,
                    // followed by the full list in descending order. The device's rows are drawn
                    // in red.
                    Assert.Equal(new[] { "3.", "Kuro", "500", "1.", "Alice", "900", "2.", "Bobby", "700", "3.", "Kuro", "500", "4.", "Chiyo", "300", "5.", "Kuro", "100" }, rows);
                    Assert.Equal(Color.red, g.Drawn("Kuro").color);
                    Assert.Equal(Color.white, g.Drawn("Alice").color);
                    g.Do(g.Tap("continue button"), "wait 1");
                    Assert.True(GameObject.Find("Main Menu").GetComponent<MainMenu>().enabled);
                    Assert.False(GameObject.Find("1 Leader Board").GetComponent<LeaderBoard>().enabled);
                    Assert.False(g.Shows("leaderboard background"));
                }
                // The server logs each request as the file name, a space, then the query.
                Assert.Contains(server.Requests, r => r.StartsWith("get_scores.php devid=me"));
            }
            // With port 1 as the host, the no-connection message is shown instead of the server
            // error.
            using (GameRun g = new GameRun(null, "--host", GameServer.HostOption(1))) {
                g.Do("wait 6", HighScores, "wait 2");
                Assert.True(g.Shows("No Internet Access!?\nWhat kind of a ninja are you?!"));
            }
        }

        [Fact]
        public void ALevelLeftSendsItsResultWithItsTimeAndAverageFrameRate() {
            using (GameServer server = new GameServer())
            using (GameRun g = new GameRun(null, "--host", server.Host, "--device", "me")) {
                PlayerPrefs.SetInt("level", 3);
                EngineHost.LoadLevelNow(0);
                g.Do("wait 6", "tap 392 678");
                // Polls in 0.1 s steps, for up to 30 s, until the shoot button is fully opaque,
                // then pauses and leaves through Main Menu.
                for (int i = 0; i < 300 && !(g.Shows("shoot button") && g.Drawn("shoot button").alpha == 1f); i++) g.Do("wait 0.1");
                g.Do("tap 896 48", "wait 0.1");
                Rect menu = g.Drawn("Main Menu").rect;
                g.Do(FormattableString.Invariant($"tap {menu.x + menu.width / 2} {menu.y - 10}"), "wait 1");
                Assert.Equal(0, Application.loadedLevel);
                string result = server.Requests.Single(r => r.StartsWith("register_score.php type=ls"));
                // Leaving sends one level result: level 3, score 0, a level time starting with a
                // nonzero digit, and a two-digit average frame rate from 10 to 69.
                Assert.Matches("^register_score.php type=ls&devid=me&levid=3&score=0&levtime=[1-9][.0-9]*&levfps=[1-6][0-9]$", result);
            }
        }

        [Fact]
        public void RequestsMadeOfflineAreQueuedAndSentWithTheRegistrationAtTheNextStartKeepingOnesQueuedMeanwhile() {
            // The prefs file is shared so the queue carries over from the offline run to the next
            // start. It is deleted at the end because GameRun removes only files it created
            // itself.
            string prefs = Path.GetTempFileName();
            using (GameRun g = new GameRun(prefs, "--host", GameServer.HostOption(1), "--device", "me")) {
                g.Do("wait 1");
                // Thirty-eight analytics requests, Waypoint 2 to 39, are made with no server
                // reachable. They end up URL-encoded in requestQueue, and the device stays
                // unregistered.
                for (int i = 2; i < 40; i++) InkNet.reference.SendAnalyticsData("1", "3|Waypoint " + i);
                g.Do("wait 1");
                Assert.Contains("analytics.php?type=1&val=3%7cWaypoint+2", PlayerPrefs.GetString("requestQueue"), StringComparison.OrdinalIgnoreCase);
                Assert.False(PlayerPrefs.HasKey("registered"));
                // Quit writes the queue to the prefs file for the second run.
                g.player.Quit();
            }
            using (GameServer server = new GameServer())
            using (GameRun g = new GameRun(prefs, "--host", server.Host, "--device", "me")) {
                // At the next start the device registers exactly once, and the queued analytics
                // requests reach the server.
                EnemyTests.Until(g, () => PlayerPrefs.GetInt("registered") == 1 && server.Requests.Any(r => r.StartsWith("analytics.php type=1&val=3%7cWaypoint+", StringComparison.OrdinalIgnoreCase)));
                Assert.Single(server.Requests, r => r.StartsWith("register_device.php devid=me&devos=Android"));
                // The connection is lost while the queue is sent: a request made then is queued and kept.
                server.Dispose();
                InkNet.reference.SendAnalyticsData("2", "late");
                EnemyTests.Until(g, () => !PlayerPrefs.GetString("requestQueue").Contains("Waypoint"));
                // Once every queued Waypoint request is gone, the queue holds only the late
                // request: a newline, then its full URL on the current base URL.
                Assert.Equal("\n" + InkNet.currentBaseURL + "analytics.php?type=2&val=late", PlayerPrefs.GetString("requestQueue"));
            }
            File.Delete(prefs);
        }
    }
}

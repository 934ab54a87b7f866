// Stand-in for the game's web server: answers the game's requests by file name, keeps all data in
// memory and listens on 127.0.0.1 only. Start it with the port as the first argument.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

public static class Program {
	class Device {
		public string devid, devos, devmod, devlang;
	}

	class HighScore {
		public string devid, name;
		public int score;
	}

	class LevelResult {
		public string devid, levid, levtime, levfps;
		public int score;
	}

	static Dictionary<string, Device> devices = new Dictionary<string, Device>();
	static List<HighScore> highScores = new List<HighScore>();
	static List<LevelResult> levelResults = new List<LevelResult>();
	static List<KeyValuePair<string, string>> analytics = new List<KeyValuePair<string, string>>();

	public static int Main(string[] args) {
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port)) {
			Console.Error.WriteLine("usage: GameServer PORT");
			return 1;
		}
		Console.SetOut(new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("game server stand-in listening on 127.0.0.1:" + port);

		while (true) {
			HttpListenerContext context = listener.GetContext();
			string raw = context.Request.RawUrl ?? "/";
			int q = raw.IndexOf('?');
			string path = q < 0 ? raw : raw.Substring(0, q);
			string query = q < 0 ? "" : raw.Substring(q + 1);
			string file = path.Substring(path.LastIndexOf('/') + 1);
			Console.WriteLine(query.Length > 0 ? file + " " + query : file);

			int status = 200;
			string reply = Answer(file, ParseQuery(query), ref status);
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	static Dictionary<string, string> ParseQuery(string query) {
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string pair in query.Split('&')) {
			if (pair.Length == 0) {
				continue;
			}
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string val = eq < 0 ? "" : pair.Substring(eq + 1);
			values[Unescape(key)] = Unescape(val);
		}
		return values;
	}

	static string Unescape(string s) {
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	// A field counts as missing when it is absent or empty.
	static string Get(Dictionary<string, string> values, string key) {
		string val;
		return values.TryGetValue(key, out val) && val.Length > 0 ? val : null;
	}

	static string Answer(string file, Dictionary<string, string> v, ref int status) {
		switch (file) {
			case "NetworkTest.txt":
				return "OK";
			case "register_device.php": {
				string devid = Get(v, "devid");
				if (devid == null) {
					return "ER";
				}
				devices[devid] = new Device { devid = devid, devos = Get(v, "devos"), devmod = Get(v, "devmod"), devlang = Get(v, "devlang") };
				return "0";
			}
			case "register_score.php":
				return RegisterScore(v);
			case "analytics.php":
				analytics.Add(new KeyValuePair<string, string>(Get(v, "type"), Get(v, "val")));
				return "0";
			case "get_scores.php":
				return GetScores(Get(v, "devid"));
			default:
				status = 404;
				return "ER";
		}
	}

	static string RegisterScore(Dictionary<string, string> v) {
		string type = Get(v, "type"), devid = Get(v, "devid"), scoreText = Get(v, "score");
		int score;
		if (devid == null || scoreText == null || !int.TryParse(scoreText, NumberStyles.Integer, CultureInfo.InvariantCulture, out score)) {
			return "ER";
		}
		if (type == "hs") {
			string name = Get(v, "name");
			if (name == null) {
				return "ER";
			}
			highScores.Add(new HighScore { devid = devid, name = name, score = score });
			return "0";
		}
		if (type == "ls") {
			string levid = Get(v, "levid"), levtime = Get(v, "levtime"), levfps = Get(v, "levfps");
			if (levid == null || levtime == null || levfps == null) {
				return "ER";
			}
			levelResults.Add(new LevelResult { devid = devid, levid = levid, score = score, levtime = levtime, levfps = levfps });
			return "0";
		}
		return "ER";
	}

	static string GetScores(string devid) {
		if (devid == null) {
			return "ER";
		}
		// OrderByDescending is stable, so equal scores keep the earlier submission first.
		List<HighScore> ranked = highScores.OrderByDescending(h => h.score).ToList();
		List<string> lines = new List<string>();
		int own = ranked.FindIndex(h => h.devid == devid);
		if (own < 0) {
			lines.Add((ranked.Count + 1) + "\r\r");
		} else {
			lines.Add((own + 1) + "\r" + ranked[own].name + "\r" + ranked[own].score);
		}
		for (int i = 0; i < ranked.Count && i < 10; i++) {
			lines.Add((i + 1) + "\r" + ranked[i].name + "\r" + ranked[i].score);
		}
		return string.Join("\n", lines);
	}
}

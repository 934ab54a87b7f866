// Starts the example's player in this process as a fresh start of the game would: the engine
// stand-in and the game's static fields reset, a PlayerPrefs file of its own, everything printed kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {

    public sealed class GameRun : IDisposable {
        private static Dictionary<FieldInfo, object> initialStatics;
        public readonly List<string> log = new List<string>();
        public readonly string prefsPath;
        private readonly bool ownPrefs;
        public EnginePlayer player;

        // Options as the start takes them; a second run given the same prefs file sees the first one's save.
        public GameRun(string prefs = null, params string[] options) {
            Type[] gameTypes = typeof(MainMenu).Assembly.GetTypes();
            if (initialStatics == null)
                initialStatics = gameTypes.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
            foreach (KeyValuePair<FieldInfo, object> f in initialStatics) f.Key.SetValue(null, f.Value);
            EngineHost.Reset();
            ownPrefs = prefs == null;
            prefsPath = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
            EngineHost.Log = log.Add;
            player = new EnginePlayer(new[] { "--prefs", prefsPath }.Concat(options).ToArray());
        }

        public GameRun Do(params string[] commands) {
            foreach (string c in commands) player.Execute(c);
            return this;
        }

        public List<GUIDrawCall> Screen { get { return GUI.drawn; } }
        public GUIDrawCall Drawn(string text) { return Screen.FirstOrDefault(d => d.text == text || d.texture == text); }
        public bool Shows(string text) { return Drawn(text) != null; }
        // The centre of a drawn control, as `tap` takes it.
        public string Tap(string text) {
            Rect r = Drawn(text).rect;
            return FormattableString.Invariant($"tap {r.x + r.width / 2} {r.y + r.height / 2}");
        }
        public bool Logged(string part) { return log.Any(l => l.Contains(part)); }

        public void Dispose() {
            EngineHost.Log = Console.WriteLine;
            if (ownPrefs && File.Exists(prefsPath)) File.Delete(prefsPath);
        }
    }
}

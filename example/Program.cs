// The start: plays the engine stand-in's player for this game. It sets the screen and platform from
// its options, builds the scenes in code, loads scene 0, runs frames and reads one command a line.
using System;
using System.Globalization;
using UnityEngine;

namespace Example {

    public class EnginePlayer {
        public const string Usage = "options: --width W --height H --platform NAME --prefs FILE --host NAME=ADDRESS:PORT --device ID --comics planes|gui\n"
            + "commands: wait S | tap X Y | drag X1 Y1 X2 Y2 | hold X Y S | type TEXT | key NAME | mouse DX DY | click | rclick | tilt X Y | screen | quit";

        /// <summary>
        /// Feeds standard input to Execute one line at a time until the input ends or Execute
        /// returns false, then saves the preferences. An unknown option thrown from the constructor
        /// is not caught here, so it ends the program before any line is read.
        /// </summary>
        public static int Main(string[] args) {
            EnginePlayer player = new EnginePlayer(args);
            string line;
            while ((line = Console.ReadLine()) != null && player.Execute(line)) { }
            player.Quit();
            return 0;
        }

        public EnginePlayer(string[] args) {
            bool guiComics = false;
            // Options are read as name and value pairs. A trailing name without a value fails the
            // loop test and is skipped, so "--width 800 --height" sets only the width.
            for (int i = 0; i + 1 < args.Length; i += 2) {
                string value = args[i + 1];
                switch (args[i]) {
                    case "--width": EngineHost.screenWidth = int.Parse(value); break;
                    case "--height": EngineHost.screenHeight = int.Parse(value); break;
                    // This Enum.Parse call ignores case, so "iphoneplayer" and "IPhonePlayer" give
                    // the same platform. The platform decides Touchscreen below and with it
                    // whether presses become touches or mouse input.
                    case "--platform": EngineHost.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value, true); break;
                    case "--prefs": EngineHost.prefsPath = value; break;
                    case "--device": EngineHost.deviceId = value; break;
                    // Only the exact value gui turns GUI comics on; planes or any other value
                    // leaves them off.
                    case "--comics": guiComics = value == "gui"; break;
                    case "--host":
                        string[] pair = value.Split('=');
                        EngineHost.hostMap[pair[0]] = pair[1];
                        break;
                    default: throw new ArgumentException("unknown option " + args[i] + "\n" + Usage);
                }
            }
            // The scenes must be registered before scene 0 is loaded, because LoadLevelNow only
            // logs an error for an index it does not know.
            Scenes.Register(guiComics);
            EngineHost.LoadLevelNow(0);
        }

        // Runs one command; false when the player should stop.
        public bool Execute(string line) {
            // Only spaces separate words, and a run of spaces counts as one.
            string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return true;
            try {
                switch (a[0]) {
                    case "wait": EngineHost.RunSeconds(F(a[1])); break;
                    // A tap is a drag of zero length and zero seconds, which still takes three
                    // frames: the press, one stationary frame and the release.
                    case "tap": Drag(F(a[1]), F(a[2]), F(a[1]), F(a[2]), 0f); break;
                    case "hold": Drag(F(a[1]), F(a[2]), F(a[1]), F(a[2]), F(a[3])); break;
                    // A quarter second gives 15 moving frames between the press and the release.
                    case "drag": Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4]), 0.25f); break;
                    // The text is everything after the first five characters of the trimmed line,
                    // so inner spaces survive. A bare "type" throws ArgumentOutOfRangeException,
                    // which the filter below catches as an ArgumentException.
                    case "type": Input.Type(line.Trim().Substring(5)); EngineHost.RunFrame(); break;
                    case "key":
                        KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                        Input.PressKey(key);
                        // Backspace is also sent as the backspace character, so typed text sees
                        // the deletion as well as the key press.
                        if (key == KeyCode.Backspace) Input.Type("\b");
                        EngineHost.RunFrame();
                        break;
                    case "mouse": Input.MoveMouse(F(a[1]), F(a[2])); EngineHost.RunFrame(); break;
                    case "click": Click(0); break;
                    case "rclick": Click(1); break;
                    case "tilt": Input.Tilt(new Vector3(F(a[1]), F(a[2]), -1f)); EngineHost.RunFrame(); break;
                    case "screen":
                        EngineHost.Log("screen:");
                        // Lists what GUI holds as drawn without running a frame, so it shows the
                        // state left by the last command.
                        foreach (GUIDrawCall call in GUI.drawn) EngineHost.Log("  " + call);
                        break;
                    case "quit": return false;
                    default: EngineHost.Log("unknown command: " + line + "\n" + Usage); break;
                }
            } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
                EngineHost.Log("bad command: " + line + "\n" + Usage);
            }
            // A quit asked for by the game through Application.Quit also stops the read loop.
            return !EngineHost.quitRequested;
        }

        public void Quit() { PlayerPrefs.Save(); }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal point whatever the machine's locale is.
        /// </summary>
        private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        /// <summary>
        /// Every platform except the editors and the web players counts as a touchscreen, desktop
        /// standalone players included.
        /// </summary>
        private static bool Touchscreen { get { return !Application.isEditor && !Application.isWebPlayer; } }

        // A press at the first point, moved to the second over the given seconds, then released;
        // a touch on a phone, the left mouse button on a desktop. Points are pixels from the top left.
        private void Drag(float x1, float y1, float x2, float y2, float seconds) {
            // At 60 frames a second, 0.5 s gives 30 moving frames, and 0 s still gives one.
            int frames = Math.Max(1, (int)Math.Round(seconds * 60f));
            // Commands measure y down from the top and the engine measures it up from the bottom:
            // with a height of 768, y 100 becomes 668.
            Vector2 from = new Vector2(x1, Screen.height - y1), to = new Vector2(x2, Screen.height - y2), last = from;
            Press(TouchPhase.Began, from, Vector2.zero);
            EngineHost.RunFrame();
            for (int i = 1; i <= frames; i++) {
                Vector2 at = Vector2.Lerp(from, to, (float)i / frames);
                // A step that did not move, as in every step of a tap or hold, is Stationary
                // instead of Moved and has a zero delta.
                Press(at == last ? TouchPhase.Stationary : TouchPhase.Moved, at, at - last);
                last = at;
                EngineHost.RunFrame();
            }
            Press(TouchPhase.Ended, to, Vector2.zero);
            EngineHost.RunFrame();
        }
        private void Press(TouchPhase phase, Vector2 at, Vector2 delta) {
            if (Touchscreen) {
                Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = at, deltaPosition = delta, deltaTime = 1f / 60f, tapCount = 1 });
            } else {
                // Without touch the mouse is used: button 0 is given on the press and release
                // frames and -1 between them, and the button counts as held until the Ended phase.
                Input.SetMouse(at, phase == TouchPhase.Began ? 0 : phase == TouchPhase.Ended ? 0 : -1, phase != TouchPhase.Ended);
            }
        }
        private void Click(int button) {
            // A locked cursor clicks at the screen centre, halved with integer division: 1024 by
            // 768 gives 512, 384.
            Vector2 at = Screen.lockCursor ? new Vector2(Screen.width / 2, Screen.height / 2) : (Vector2)Input.mousePosition;
            Input.SetMouse(at, button, true);
            EngineHost.RunFrame();
            // Press and release fall in separate frames, so the game sees one frame with the
            // button down and then one with it up.
            Input.SetMouse(at, button, false);
            EngineHost.RunFrame();
        }
    }
}

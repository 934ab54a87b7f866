// The scenes, built in code as the engine's inspector would have wired them: each builder makes the
// GameObjects, adds the game's components and sets their public fields. Textures, sounds and
// animation clips are blank placeholders with a name and a size or length.
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        /// <summary>
        /// Level scenes are numbered from FirstLevel: the five of them take 3 to 7, so ClosingScene
        /// follows at 8.
        /// </summary>
        public const int MainMenuScene = 0, ComicScene = 1, TrainingScene = 2, FirstLevel = 3, ClosingScene = 8;

        /// <summary>
        /// Only stores builders; each one runs when its scene is loaded. The comic lambda captures
        /// guiComics, so the value given here holds for every later load of that scene.
        /// </summary>
        public static void Register(bool guiComics) {
            EngineHost.RegisterScene(MainMenuScene, "Main Menu", BuildMainMenu);
            EngineHost.RegisterScene(ComicScene, "Comic", () => BuildComic(guiComics));
            EngineHost.RegisterScene(TrainingScene, "Training", BuildTraining);
            EngineHost.RegisterScene(FirstLevel, "Rooftops", BuildFirstLevel);
            EngineHost.RegisterScene(FirstLevel + 1, "Boss One", BuildBossOne);
            EngineHost.RegisterScene(FirstLevel + 2, "Boss Two", BuildBossTwo);
            EngineHost.RegisterScene(FirstLevel + 3, "Boss Three", BuildBossThree);
            EngineHost.RegisterScene(FirstLevel + 4, "Boss Four", BuildBossFour);
            EngineHost.RegisterScene(ClosingScene, "Thanks For Playing", BuildClosing);
        }

        // Placeholders.
        public static Texture2D Tex(string name, int width, int height) {
            // A blank texture of the given size, named because Object.ToString returns the name.
            return new Texture2D(width, height) { name = name };
        }
        public static AudioClip Sound(string name, float seconds) {
            // A mono clip at 44100 Hz whose sample count is seconds times the rate, truncated: 90
            // s gives 3969000 samples.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false);
        }
        public static GameObject Obj(string name, GameObject parent = null, Vector3 position = default(Vector3)) {
            GameObject go = new GameObject(name);
            // The parent is set before the position, so the position given is in world space, not
            // relative to the parent.
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.position = position;
            return go;
        }
        public static AudioSource Source(GameObject go, AudioClip clip = null, bool loop = false) {
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = loop;
            // Looping sources play on awake; one-shot sources stay silent until something plays
            // them.
            source.playOnAwake = loop;
            return source;
        }

        // "Main Camera": tagged MainCamera, with a Camera.
        public static GameObject MainCamera(Vector3 position = default(Vector3)) {
            GameObject cam = Obj("Main Camera", null, position);
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            return cam;
        }
        // "Audio" with AudioSetup, "Audio/Music Track" playing the music and "Audio/Sound FX", which it returns.
        public static GameObject Audio(AudioClip music) {
            GameObject audio = Obj("Audio");
            audio.AddComponent<AudioSetup>();
            Source(Obj("Music Track", audio), music, true);
            GameObject sfx = Obj("Sound FX", audio);
            Source(sfx);
            return sfx;
        }

        /// <summary>
        /// Builds the opening scene: the music, the menu with its chapters, a camera whose scripts
        /// enable one another in a chain, a hidden leaderboard and three tool objects.
        /// </summary>
        private static void BuildMainMenu() {
            GameObject music = Obj("Music");
            music.tag = "Music";
            Source(music, Sound("menu music", 90f), true);

            GameObject menuObject = Obj("Main Menu");
            MainMenu menu = menuObject.AddComponent<MainMenu>();
            menu.logoImage = Tex("logo", 600, 300);
            menu.shurikenButtonImage = Tex("shuriken button", 100, 100);
            menu.chapterLeftButtonImage = Tex("chapter left", 64, 128);
            menu.chapterRightButtonImage = Tex("chapter right", 64, 128);
            menu.chapterLockedImage = Tex("chapter locked", 400, 250);
            menu.horizontalSliderImage = Tex("slider", 397, 42);
            menu.horizontalSliderThumb = Tex("slider thumb", 42, 42);
            menu.highScoresButtonImage = Tex("high scores button", 120, 120);
            string[] names = { "The Dojo Rooftops", "The First Guardian", "The Sky Fortress", "The Shadow Halls", "The Lava Works" };
            menu.chapters = new levelOption[names.Length];
            for (int i = 0; i < names.Length; i++)
                menu.chapters[i] = new levelOption { name = names[i], levelSelectionImage = Tex("chapter " + (i + 1), 400, 250), sceneIdentifier = FirstLevel + i, comicIdentifier = i + 1 };
            SoundRandomiser menuSounds = menuObject.AddComponent<SoundRandomiser>();
            menuSounds.soundSelection = new[] { Sound("menu click 1", 0.3f), Sound("menu click 2", 0.3f), Sound("menu click 3", 0.3f) };
            menuSounds.playOneRandomSoundOnly = false;
            // The menu object's own source has no clip and does not loop, so it does not play on
            // awake.
            Source(menuObject);

            // The camera starts where the pan begins, so nothing jumps when the pan is enabled.
            GameObject cameraObject = MainCamera(new Vector3(0, 30, -60));
            FadeIn fadeIn = cameraObject.AddComponent<FadeIn>();
            QuickPan pan = cameraObject.AddComponent<QuickPan>();
            // The pan, tilt and menu fade start disabled and run as a chain: FadeIn enables the
            // pan once its fade ends, and the pan then enables the tilt and the menu fade.
            pan.enabled = false;
            pan.startPosition = new Vector3(0, 30, -60);
            pan.endPosition = new Vector3(0, 2, -10);
            // Keys at times 0 and 2 take the curve from 0 to 1 across two time units.
            pan.panningCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 1));
            AccelerometerTilt tilt = cameraObject.AddComponent<AccelerometerTilt>();
            tilt.enabled = false;
            ActivateMainMenuFade menuFade = cameraObject.AddComponent<ActivateMainMenuFade>();
            menuFade.enabled = false;
            menuFade.mainMenuScript = menu;
            // The chain is wired after all three behaviours exist, since each list refers to ones
            // added later.
            fadeIn.behavioursToEnableAfterFadeIn = new MonoBehaviour[] { pan };
            pan.scriptsToActivateWhenDone = new MonoBehaviour[] { tilt, menuFade };

            LeaderBoard board = Obj("1 Leader Board").AddComponent<LeaderBoard>();
            // The leaderboard starts disabled and is not shown until something enables it.
            board.enabled = false;
            board.backgroundImage = Tex("leaderboard background", 1024, 768);
            board.leaderboardTitleImage = Tex("leaderboard title", 500, 100);
            board.continueButtonImage = Tex("continue button", 200, 60);
            board.scores = new ScoreBoardItem[11];
            for (int i = 0; i < board.scores.Length; i++) board.scores[i] = new ScoreBoardItem();

            Obj("InkNet").AddComponent<InkNet>();
            Obj("Frame Rate Counter").AddComponent<FrameRateCounter>();
            Obj("Debug Interface").AddComponent<DebugInterface>().debugButtonImage = Tex("debug button", 64, 64);
        }
    }
}

// Scene 3: the first level after training, and the level rig the other levels reuse: the player,
// the camera, the GUI and the audio, waypoint paths, speech, spawn groups, enemies and projectiles.
using System.Globalization;
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        // An Animation with clips given as "name:seconds", a trailing "~" for a looping clip.
        public static Animation Clips(GameObject go, string clips) {
            Animation animation = go.AddComponent<Animation>();
            foreach (string c in clips.Split(' ')) {
                string[] f = c.Split(':');
                float length = float.Parse(f[1].TrimEnd('~'), CultureInfo.InvariantCulture);
                animation.AddClip(new AnimationClip { name = f[0], length = length, wrapMode = f[1].EndsWith("~") ? WrapMode.Loop : WrapMode.Once }, f[0]);
            }
            return animation;
        }

        // A projectile prefab flying straight at its target.
        public static GameObject Shot(string name, ProjectileSource source, float speed, int layer = 0) {
            GameObject go = Obj(name);
            go.layer = layer;
            Projectile projectile = go.AddComponent<Projectile>();
            projectile.source = source;
            projectile.travelSpeed = speed;
            go.rigidbody.useGravity = false;
            go.AddComponent<SphereCollider>().radius = 0.1f;
            return EngineHost.MakeAsset(go);
        }

        // An enemy prefab that stands and shoots at the player's face.
        public static GameObject Grunt(string name, int health, GameObject shot) {
            GameObject go = Obj(name);
            Enemy enemy = go.AddComponent<Enemy>();
            enemy.health = health;
            enemy.rendererToFlash = go.AddComponent<SkinnedMeshRenderer>();
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(1, 2, 1);
            Clips(go, "idle:1~ run:0.8~ walk:1~ shoot:0.6 slash:0.6 dead:1.5");
            FattyBehaviour fatty = go.AddComponent<FattyBehaviour>();
            fatty.weaponPrefab = shot;
            fatty.positionToFireFrom = new Vector3(-0.8f, 1.2f, 0.5f);
            return EngineHost.MakeAsset(go);
        }

        // The player (tag Player, layer 9) with its movement, weapons, sounds, clips, mixing transforms and face.
        public static GameObject BuildPlayer(Vector3 at) {
            GameObject player = Obj("Player", null, at);
            player.tag = "Player";
            player.layer = 9;
            BoxCollider body = player.AddComponent<BoxCollider>();
            body.center = new Vector3(0, 1, 0);
            body.size = new Vector3(0.8f, 2, 0.8f);
            Source(player);
            SoundRandomiser sounds = player.AddComponent<SoundRandomiser>();
            sounds.soundSelection = new[] { Sound("footsteps", 2f), Sound("slash", 0.4f), Sound("throw", 0.3f), Sound("block", 0.4f) };
            sounds.playOneRandomSoundOnly = false;
            Clips(player, "idle:2~ run:0.8~ shoot:0.5 dodge:0.6 damage:0.4 block:3 slash:0.6 enter:1 dead:2 slide:1~ slide_shoot:0.5");
            GameObject root = Obj("root", player, at);
            root.AddComponent<SkinnedMeshRenderer>();
            GameObject upper = Obj("upper body", Obj("spine", root, at + new Vector3(0, 1, 0)), at + new Vector3(0, 1.2f, 0));
            MovementController movement = player.AddComponent<MovementController>();
            movement.enabled = false;
            movement.upperBodyMixingTransform = upper.transform;
            movement.slashMixingTransform = Obj("right arm", upper, at + new Vector3(0.3f, 1.4f, 0)).transform;
            movement.blockMixingTransform = Obj("left arm", upper, at + new Vector3(-0.3f, 1.4f, 0)).transform;
            Obj("face", player, at + new Vector3(0, 1.6f, 0.1f)).tag = "Player Face";
            player.AddComponent<WeaponController>().weaponPrefabs = new[] {
                Shot("Metal Shuriken", ProjectileSource.PlayerProjectile, 20, 9),
                Shot("Thunder Shuriken", ProjectileSource.PlayerProjectile, 25, 9),
                Shot("Fire Shuriken", ProjectileSource.PlayerProjectile, 30, 9) };
            return player;
        }

        // "Main Camera", "GUI" (HUD, pause, round failed, screen effects, ready/fight after the entry text's fade in), "Audio"
        // and "Web Interface" (mouse and keys on a desktop platform; on a phone it removes itself).
        public static GameObject BuildCameraGuiAndAudio(string entryText, AudioClip music) {
            GameObject cam = MainCamera();
            cam.AddComponent<CameraControl>();

            GameObject gui = Obj("GUI");
            WeaponsInterface hud = Obj("Weapons Interface", gui).AddComponent<WeaponsInterface>();
            hud.enabled = false;
            hud.pauseAndScoreButtonImage = Tex("score button", 256, 96);
            hud.crossHairImage = Tex("crosshair", 64, 64);
            hud.shootButtonImageUp = Tex("shoot button", 150, 150);
            hud.shootButtonImageDown = Tex("shoot button down", 150, 150);
            hud.blockButtonImageUp = Tex("block button", 150, 150);
            hud.blockButtonImageDown = Tex("block button down", 150, 150);
            hud.powerBarHolderImage = Tex("power bar", 300, 32);
            hud.powerBarMetalImage = Tex("metal power", 300, 32);
            hud.powerBarThunderImage = Tex("thunder power", 300, 32);
            hud.powerBarFireImage = Tex("fire power", 300, 32);
            hud.metalShurikenImage = Tex("metal shuriken", 80, 80);
            hud.thunderShurikenImage = Tex("thunder shuriken", 80, 80);
            hud.fireShurikenImage = Tex("fire shuriken", 80, 80);
            hud.comboGreatImage = Tex("great", 256, 96);
            hud.comboAmazingImage = Tex("amazing", 256, 96);
            hud.comboScalingCurve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(0.3f, 1.2f), new Keyframe(1.5f, 1));

            PauseMenu pause = Obj("Pause Menu", gui).AddComponent<PauseMenu>();
            pause.gamePausedTextImage = Tex("game paused", 400, 100);
            pause.shurikenIconImage = Tex("shuriken icon", 100, 100);
            GameObject failedObject = Obj("Round Failed", gui);
            RoundFailed failed = failedObject.AddComponent<RoundFailed>();
            failed.roundFailedImage = Tex("round failed", 500, 200);
            failed.shurikenIconImage = pause.shurikenIconImage;
            Source(failedObject, Sound("round failed jingle", 2f));
            FullscreenEffects effects = gui.AddComponent<FullscreenEffects>();
            effects.hitEffectImage = Tex("hit effect", 64, 64);
            effects.shieldEffectImage = Tex("shield effect", 64, 64);
            ReadyFight readyFight = Obj("Ready Fight", gui).AddComponent<ReadyFight>();
            readyFight.enabled = false;
            readyFight.readyImage = Tex("ready", 400, 150);
            readyFight.fightImage = Tex("fight", 400, 150);
            readyFight.readyScalingCurve = readyFight.fightScalingCurve = new AnimationCurve(new Keyframe(0, 2), new Keyframe(0.5f, 1));
            FadeIn fadeIn = gui.AddComponent<FadeIn>();
            fadeIn.levelEntryText = entryText;
            fadeIn.behavioursToEnableAfterFadeIn = new MonoBehaviour[] { readyFight };

            Audio(music).AddComponent<SoundEffectPlayerSource>().sounds = new[] { Sound("explosion", 1f), Sound("smash", 0.5f), Sound("whoosh", 0.4f),
                Sound("hit", 0.3f), Sound("splash", 0.5f), Sound("chop", 0.4f), Sound("enemy slash", 0.4f), Sound("throw", 0.3f) };
            Obj("Web Interface").AddComponent<WebInterface>();
            return gui;
        }

        // A chain of waypoints named "<name> 1", "<name> 2", ... through the points, each facing the next.
        public static Waypoint[] Path(string name, params Vector3[] points) {
            Waypoint[] path = new Waypoint[points.Length];
            for (int i = 0; i < points.Length; i++) {
                path[i] = Obj(name + " " + (i + 1), null, points[i]).AddComponent<Waypoint>();
                path[i].transform.rotation = Quaternion.LookRotation(i + 1 < points.Length ? points[i + 1] - points[i] : points[i] - points[i - 1]);
                if (i > 0) path[i - 1].nextWaypoint = path[i];
            }
            return path;
        }

        // A spawn group with one spawn point for each enemy path, at its start.
        public static SpawnGroup Group(string name, GameObject enemy, float runSpeed, params Waypoint[] paths) {
            GameObject group = Obj(name);
            foreach (Waypoint path in paths) {
                SpawnPoint point = Obj("Spawn Point", group, path.transform.position).AddComponent<SpawnPoint>();
                point.enemyToSpawn = enemy;
                point.waypointToFollow = path;
                point.initialWaypointRunningSpeed = runSpeed;
            }
            return group.AddComponent<SpawnGroup>();
        }

        // A chain of speech bubbles, one a line; the first is returned.
        public static SpeechBubble Speech(string speaker, params string[] lines) {
            GameObject go = Obj("Speech " + speaker);
            Texture2D background = Tex("speech background", 800, 200), face = Tex(speaker, 200, 250);
            SpeechBubble first = null, last = null;
            foreach (string line in lines) {
                SpeechBubble bubble = go.AddComponent<SpeechBubble>();
                bubble.speechText = line;
                bubble.speechBackgroundImage = background;
                bubble.speakerImage = face;
                bubble.behavioursToEnableAfterSpeech = new MonoBehaviour[0];
                if (last == null) first = bubble; else last.nextSpeechBubble = bubble;
                last = bubble;
            }
            return first;
        }

        // The hidden object that the last waypoint (or a boss's stat screen) shows: it sets the next comic and
        // fades to the comic scene. A chapter's end fades with endOfChapter set, so chapter play returns to the menu.
        public static GameObject EndOfChapter(int comic, int levelAfterComic, bool chapterEnd = true) {
            GameObject end = Obj("End Of Chapter");
            ComicSetter setter = end.AddComponent<ComicSetter>();
            setter.comicToShow = comic;
            setter.levelAfterComic = levelAfterComic;
            if (chapterEnd) {
                FadeOut fade = end.AddComponent<FadeOut>();
                fade.levelNumberToSwitchTo = ComicScene;
                fade.endOfChapter = true;
            }
            else end.AddComponent<EndOfChapterController>();
            end.active = false;
            return end;
        }

        // Along +z: a speech stop, a stop with two spawn groups (a far shooter that runs in along the
        // line of aim, then one that comes within reach), a stretch with lanes and a camera delta, the
        // rooftops with the other enemies and the props (example/Enemies.cs), the end.
        private static void BuildFirstLevel() {
            Waypoint[] path = Path("Waypoint", new Vector3(0, 0, 0), new Vector3(0, 0, 24), new Vector3(0, 0, 48), new Vector3(0, 0, 72), new Vector3(0, 0, 230));
            path[0].tag = "First Waypoint";
            BuildPlayer(path[0].transform.position);
            BuildCameraGuiAndAudio("The Dojo Rooftops", Sound("rooftops music", 120f));
            path[1].speechToEnableBeforeOptions = Speech("sensei", "The rooftops are watched tonight. Keep your eyes on the centre.", "Throw true, and block what comes back.");
            GameObject grunt = Grunt("Grunt", 3, Shot("Enemy Shot", ProjectileSource.EnemyProjectile, 12));
            path[2].stopPlayerHere = path[2].allowShootingWhileMoving = true;
            path[2].spawnGroupsToEnableOnPass = new[] {
                Group("Spawn Group 1", grunt, 4, Path("Runner", new Vector3(0.6f, 0, 98), new Vector3(0.6f, 0, 62))[0]),
                Group("Spawn Group 2", grunt, 6, Path("Rusher", new Vector3(3, 0, 54), new Vector3(0.6f, 0, 49.8f))[0]) };
            path[3].lanesEnabled = true;
            path[3].laneWidth = 1.5f;
            path[3].newCameraDelta = new Vector3(0, 0.5f, -1);
            Waypoint[] rooftops = BuildRooftops(new Vector3(0, 0, 120));
            path[3].nextWaypoint = rooftops[0];
            rooftops[rooftops.Length - 1].nextWaypoint = path[4];
            path[4].objectToEnableOnPass = EndOfChapter(1, 4);
        }
    }
}

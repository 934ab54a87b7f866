// Scene 2: the training level. Along +z: a look-around at the first waypoint, a stop where targets
// pop up down the line of aim (one moving, one sliding in, one throwing a watermelon), and at the end
// of the path the melon-blocking drill, then the first comic. The speeches inside a drill keep the
// player standing; the target drill's last one moves him on through the stop's empty spawn group (a
// stop holds the player until its spawn groups are done), the melon drill's last one ends the path.
using System.Collections.Generic;
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        // A sensei speech chain whose last bubble enables the behaviours given and moves the player on or not.
        static SpeechBubble Say(bool moveOn, MonoBehaviour[] then, params string[] lines) {
            SpeechBubble first = Speech("sensei", lines), last = first;
            while (last.nextSpeechBubble != null) last = last.nextSpeechBubble;
            last.enableMovementAfterSpeech = moveOn;
            if (then != null) last.behavioursToEnableAfterSpeech = then;
            return first;
        }

        // Single lines that can be shown again and again, the player kept standing.
        static SpeechBubble[] Lines(params string[] lines) {
            List<SpeechBubble> bubbles = new List<SpeechBubble>();
            foreach (string line in lines) {
                SpeechBubble b = Say(false, null, line);
                b.reusable = true;
                bubbles.Add(b);
            }
            return bubbles.ToArray();
        }

        // A target facing the player, lying flat (its collider off) until launched; with a watermelon on it to throw.
        static DojoTargetBehaviour Target(string name, Vector3 at, bool melon) {
            GameObject go = Obj(name, null, at);
            go.transform.rotation = Quaternion.Euler(0, 180, 0);
            go.AddComponent<Enemy>().health = 1;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(1, 2, 0.2f);
            box.enabled = false;
            Clips(go, "idle:1~ popup:1.5 hit:1 flat:1~");
            DojoTargetBehaviour target = go.AddComponent<DojoTargetBehaviour>();
            if (melon) {
                GameObject m = Obj("Watermelon", go, at + new Vector3(0, 1.2f, 0));
                m.AddComponent<SphereCollider>().radius = 0.2f;
                m.collider.enabled = false;
                m.AddComponent<ObjectSpin>().enabled = false;
                Projectile throwing = m.AddComponent<Projectile>();
                throwing.source = ProjectileSource.EnemyProjectile;
                throwing.enabled = false;
                throwing.arced = true;
                throwing.travelSpeed = 1;
                m.rigidbody.useGravity = false;
                target.watermelonToThrow = m;
            }
            return target;
        }

        private static void BuildTraining() {
            Waypoint[] path = Path("Waypoint", new Vector3(0, 0, 0), new Vector3(0, 0, 20), new Vector3(0, 0, 40));
            path[0].tag = "First Waypoint";
            BuildPlayer(path[0].transform.position);
            BuildCameraGuiAndAudio("The Dojo", Sound("dojo music", 90f));

            LookCheck look = Obj("Look Check").AddComponent<LookCheck>();
            look.speechBubbleAfterLook = Say(true, null, "Good. A ninja sees everything around him.", "Now run to the targets.");
            path[0].speechToEnableBeforeOptions = Say(false, new MonoBehaviour[] { look },
                "Welcome to the dojo. Your training starts now.", "First, look around you: touch the screen and drag.");

            // Targets down the line of aim (the camera sits 0.6 right of the player), launched one by one.
            GameObject drill = Obj("Target Drill");
            TargetLauncher[] launchers = new TargetLauncher[4];
            for (int i = 0; i < launchers.Length; i++) {
                DojoTargetBehaviour target = Target("Target " + (i + 1), new Vector3(0.6f, 0, 28 + 3 * i), i == 3);
                target.enabled = false;
                launchers[i] = drill.AddComponent<TargetLauncher>();
                launchers[i].targetToLauch = target;
                launchers[i].minTimeBeforeLaunch = 0.5f + 1.5f * i;
                launchers[i].maxTimeBeforeLaunch = 1.5f + 1.5f * i;
            }
            DojoTargetBehaviour mover = launchers[1].targetToLauch, slider = launchers[2].targetToLauch;
            mover.move = true;
            mover.movementDirection = new Vector3(2, 0, 0);
            mover.movementSpeed = 0.5f;
            slider.preFireMovement = true;
            slider.preFireVector = new Vector3(4, 0, 0);
            launchers[1].speechBubbleAfterLaunch = Say(false, null, "That one moves. Throw as it crosses your aim.");
            drill.AddComponent<TargetChecker>().speechBubbleToEnableAfter = Say(true, null, "Every target down. Now, defence.");
            path[1].stopPlayerHere = true;
            path[1].spawnGroupsToEnableOnPass = new[] { Obj("Move On").AddComponent<SpawnGroup>() };
            path[1].speechToEnableBeforeOptions = Say(false, launchers,
                "Targets will rise ahead. Tap the shuriken button to throw.", "Watch out: one of them throws a watermelon. Tap the shield to block it.");

            MelonTargetLauncher melons = Obj("Melon Drill").AddComponent<MelonTargetLauncher>();
            GameObject melonTarget = Target("Melon Target", Vector3.zero, true).gameObject;
            melonTarget.AddComponent<DelayedDestroy>().timeToLiveInSeconds = 4;
            melons.melonTargetPrefab = EngineHost.MakeAsset(melonTarget);
            melons.launchLocation = new Vector3(-2, 0, 46);
            melons.speechToLaunchAfterFirstBlocked = Say(false, null, "Again. Block just before it reaches you.");
            melons.speechToLaunchAfterLastBlocked = Say(true, null, "Your training is over. Go, the rooftops are waiting.");
            melons.encouragementSpeechesWhenHit = Lines("Well blocked!", "Good, like a wall.", "Nothing gets past you.");
            melons.tauntSpeechesWhenMissed = Lines("Too slow! Melon in the face.", "Are you hungry? Block it, don't eat it!");
            path[2].speechToEnableBeforeOptions = Say(false, new MonoBehaviour[] { melons }, "Last drill: melons will fly at your face. Tap the shield as they come.");
            path[2].objectToEnableOnPass = EndOfChapter(0, FirstLevel, false);
        }
    }
}

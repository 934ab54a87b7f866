// The enemies of every kind, the spawners and the level helpers, as prefabs and props the level
// scenes place: scene 3 puts them on the rooftops after its lanes (see BuildRooftops).
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        // An enemy prefab's body (not yet an asset): Enemy with its health, a renderer to flash,
        // a box collider of the size given standing on the ground, and its clips.
        public static GameObject Foe(string name, int health, Vector3 size, string clips) {
            GameObject go = Obj(name);
            Enemy enemy = go.AddComponent<Enemy>();
            enemy.health = health;
            enemy.rendererToFlash = go.AddComponent<SkinnedMeshRenderer>();
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, size.y / 2, 0);
            box.size = size;
            Clips(go, clips);
            return go;
        }

        // Shoots, walks at the player between shots and slashes when close.
        public static GameObject Angry(GameObject shot) {
            GameObject go = Foe("Angry", 4, new Vector3(1, 2, 1), "idle:1~ run:0.8~ walk:1~ shoot:0.6 slash:0.6 dead:1.5");
            AngryBehaviour angry = go.AddComponent<AngryBehaviour>();
            angry.weaponPrefab = shot;
            angry.positionToFireFrom = new Vector3(0.4f, 1.2f, 0.5f);
            angry.walkSpeed = 2;
            return EngineHost.MakeAsset(go);
        }

        // Shoots (with a shot), hops about (annoying), shoots only when stood up (crouching) or runs at the player (no shot).
        public static GameObject Slimmy(string name, GameObject shot, bool annoying = false, bool crouching = false) {
            GameObject go = Foe(name, 3, new Vector3(0.8f, 1.6f, 0.8f), "idle:1~ run:0.8~ shoot:0.5 slash:0.5 jump:0.5~ dead:1.5 stand:0.4 sit:0.4 sit_idle:1~");
            SlimmyBehaviour slimmy = go.AddComponent<SlimmyBehaviour>();
            slimmy.weaponPrefab = shot;
            slimmy.beAnnoying = annoying;
            slimmy.crouching = crouching;
            slimmy.moveRadius = 0.8f;
            slimmy.positionToFireFrom = new Vector3(0.3f, 1, 0.4f);
            return EngineHost.MakeAsset(go);
        }

        // Wanders around its start, then flies at the player's face.
        public static GameObject Dragonfly() {
            GameObject go = Foe("Dragonfly", 1, new Vector3(0.8f, 0.4f, 0.8f), "Fly:0.5~");
            go.GetComponent<BoxCollider>().center = Vector3.zero;
            DragonflyBehaviour fly = go.AddComponent<DragonflyBehaviour>();
            fly.flyingSpeed = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1.5f, 1));
            fly.flyingVariation = new Vector3(2, 1, 2);
            fly.pauseBetweenFlyingCycles = 0.5f;
            fly.flyTowardPlayerSpeed = 4;
            return EngineHost.MakeAsset(go);
        }

        // Crawls at the player.
        public static GameObject LavaBug() {
            GameObject go = Foe("Lava Bug", 1, new Vector3(0.6f, 0.4f, 0.8f), "walk:0.6~");
            go.AddComponent<LavaBugBehaviour>().damageWhenHittingPlayer = 3;
            return EngineHost.MakeAsset(go);
        }

        // A spawn group whose points stand the enemies given (in turn) at the places given.
        public static SpawnGroup Squad(string name, GameObject[] enemies, params Vector3[] at) {
            GameObject group = Obj(name);
            for (int i = 0; i < at.Length; i++)
                Obj("Spawn Point", group, at[i]).AddComponent<SpawnPoint>().enemyToSpawn = enemies[i % enemies.Length];
            return group.AddComponent<SpawnGroup>();
        }

        // A RandomSpawn that puts the prefabs at some of its child points when Spawn() is called (the bosses call it).
        public static RandomSpawn RandomSpawner(string name, Vector3 at, int amount, GameObject[] prefabs, params Vector3[] points) {
            GameObject go = Obj(name, null, at);
            foreach (Vector3 p in points) Obj("Point", go, at + p);
            RandomSpawn spawn = go.AddComponent<RandomSpawn>();
            spawn.prefabsForRandomSpawning = prefabs;
            spawn.amountToSpawn = amount;
            return spawn;
        }

        // A prop with a renderer, under the parent given.
        static GameObject Prop(string name, GameObject parent, Vector3 at) {
            GameObject go = Obj(name, parent, at);
            go.AddComponent<MeshRenderer>();
            return go;
        }
        static void Sfx(GameObject go, bool onHit, params int[] sounds) {
            SoundEffectPlayer player = go.AddComponent<SoundEffectPlayer>();
            player.soundIdentifiers = sounds;
            player.playOneRandomSoundOnly = !onHit;
            player.playRandomSoundWhenHit = onHit;
        }

        // Waypoints "Rooftop 1".."Rooftop 4" along +z from `at`: a stop where an Angry comes, then four
        // Slimmies and a Fatty (in the line of aim but the runner), with the props and the door beside it; a stop
        // with two dragonflies and two lava bugs, under a RandomSpawn that waits for a Spawn() call (as the
        // bosses make); a stretch where a vent feeds lava bugs until the next waypoint shuts it.
        private static Waypoint[] BuildRooftops(Vector3 at) {
            GameObject shot = Shot("Slimmy Shot", ProjectileSource.EnemyProjectile, 12), bug = LavaBug(), fly = Dragonfly();
            Waypoint[] path = Path("Rooftop", at, at + new Vector3(0, 0, 20), at + new Vector3(0, 0, 40), at + new Vector3(0, 0, 80));
            path[0].stopPlayerHere = path[1].stopPlayerHere = path[2].allowShootingWhileMoving = true;
            path[0].spawnGroupsToEnableOnPass = new[] {
                Group("Spawn Group 3", Angry(shot), 6, Path("Angry Run", at + new Vector3(4, 0, 12), at + new Vector3(0.3f, 0, 6))[0]),
                Squad("Spawn Group 4", new[] { Slimmy("Slimmy Shooter", shot), Slimmy("Slimmy Hopper", shot, true), Slimmy("Slimmy Crouch", shot, false, true), Slimmy("Slimmy Runner", null), Grunt("Fatty", 3, shot) },
                    at + new Vector3(0.25f, 0, 10), at + new Vector3(0.25f, 0, 14), at + new Vector3(0.25f, 0, 18), at + new Vector3(3, 0, 16), at + new Vector3(0.3f, 0, 22)) };
            path[1].spawnGroupsToEnableOnPass = new[] { Squad("Spawn Group 5", new[] { fly, bug },
                at + new Vector3(2, 1.5f, 30), at + new Vector3(1.5f, 0, 30), at + new Vector3(-2, 1.5f, 32), at + new Vector3(-1.5f, 0, 32)) };
            RandomSpawner("Random Spawn", at + new Vector3(0, 0, 30), 3, new[] { bug, fly }, new Vector3(-3, 0, 0), new Vector3(-1, 0, 2), new Vector3(1, 0, 2), new Vector3(3, 0, 0));

            GameObject vent = Obj("Bug Vent", Obj("Vents"), at + new Vector3(4, 0, 36));
            ContinuousSpawner spawner = vent.AddComponent<ContinuousSpawner>();
            spawner.enemyToSpawn = bug;
            spawner.spawnFrequency = 1;
            vent.active = false;
            path[2].objectToEnableOnPass = vent;
            path[3].objectToDisableOnPass = vent;

            GameObject props = Obj("Rooftop Props", null, at);
            path[0].objectToEnableOnPass = props;
            GameObject door = Prop("Door", Obj("Door Frame", props, at + new Vector3(-3, 0, 6)), at + new Vector3(-3, 0, 6));
            Enemy doorEnemy = door.AddComponent<Enemy>();
            doorEnemy.health = 1;
            doorEnemy.rendererToFlash = door.renderer;
            BoxCollider doorBox = door.AddComponent<BoxCollider>();
            doorBox.center = new Vector3(0, 1, 0);
            doorBox.size = new Vector3(1, 2, 0.2f);
            DoorBehaviour swing = door.AddComponent<DoorBehaviour>();
            swing.yMovementCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -100));
            swing.zMovementCurve = new AnimationCurve();
            Source(door);
            SoundRandomiser knock = door.AddComponent<SoundRandomiser>();
            knock.soundSelection = new[] { Sound("door knock", 0.3f) };
            knock.playOneRandomSoundOnly = false;
            knock.playRandomSoundWhenHit = true;

            GameObject tower = Prop("Water Tower", props, at + new Vector3(-7, 0, 18));
            BoxCollider towerBox = tower.AddComponent<BoxCollider>();
            towerBox.center = new Vector3(0, 2, 0);
            towerBox.size = new Vector3(2, 4, 2);
            tower.AddComponent<DestroyAfterCollision>();
            Sfx(tower, true, 1);
            AllBehaviourEnabler enabler = tower.AddComponent<AllBehaviourEnabler>();
            enabler.targetToEnableBehavioursOn = tower;
            DelayedActivation delayed = tower.AddComponent<DelayedActivation>();
            delayed.behaviourToActivate = enabler;
            delayed.timeBeforeActivation = 2;

            GlowRenderer glow = Prop("Scroll Pickup", props, at + new Vector3(3, 1, 4)).AddComponent<GlowRenderer>();
            glow.glowColour = Color.yellow;
            Prop("Shuriken Pickup", props, at + new Vector3(3, 1, 6)).AddComponent<ObjectSpin>().spinRate = 360;
            Prop("Lantern", props, at + new Vector3(3, 2, 10)).AddComponent<FaceCamera>();
            GameObject sign = Prop("Warning Sign", props, at + new Vector3(-3, 1.5f, 2));
            TextureFader fader = sign.AddComponent<TextureFader>();
            fader.rendererToFade = sign.renderer;
            fader.fadingSpeed = 0.5f;
            DelayedDestroy signGone = sign.AddComponent<DelayedDestroy>();
            signGone.enabled = false;
            fader.behavioursToEnableAfterFade = new MonoBehaviour[] { signGone };
            GameObject banner = Prop("Banner", props, at + new Vector3(-4, 2, 10));
            Clips(banner, "wave:1~");
            banner.AddComponent<PlayAnimation>().animationName = "wave";

            GameObject ragdoll = Prop("Ragdoll", props, at + new Vector3(5, 0, 13));
            ragdoll.AddComponent<Rigidbody>();
            ragdoll.AddComponent<DelayedDestroy>().timeToLiveInSeconds = 4;
            GameObject blast = Obj("Explosion", props, at + new Vector3(5, 0, 12));
            AddExplosiveForce force = blast.AddComponent<AddExplosiveForce>();
            force.objectToExplode = ragdoll;
            force.explosionIntensity = 8;
            blast.AddComponent<DelayedDestroy>();
            Sfx(blast, false, 0);

            GameObject chopper = Prop("Chopper", props, at + new Vector3(8, 3, 16));
            Clips(chopper, "idle:1~");
            GameObject rotor = Prop("Rotor", chopper, at + new Vector3(8, 4.5f, 16));
            Clips(rotor, "spin:0.2~");
            PlayAnimation spin = rotor.AddComponent<PlayAnimation>();
            spin.animationName = "spin";
            spin.enabled = false;
            RooftopChopperTakeOff takeOff = chopper.AddComponent<RooftopChopperTakeOff>();
            takeOff.rotorBladesToEnable = spin;
            takeOff.targetHoverPosition = at + new Vector3(8, 9, 20);
            Source(chopper);
            SoundRandomiser rotorSound = chopper.AddComponent<SoundRandomiser>();
            rotorSound.soundSelection = new[] { Sound("rotor", 4f) };
            rotorSound.playOneRandomSoundOnly = false;
            rotorSound.loopFirstSoundAsSoundEffect = true;
            props.SetActiveRecursively(false);
            return path;
        }
    }
}

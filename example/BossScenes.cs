// Scenes 4 to 7: the four boss levels; scene 8: the closing scene. In an arena the player stands
// still (no waypoints) at z 0.6 facing +x, so the camera's line of aim runs along the x axis at
// height 1.5 and z 0; world z is left and right. The boss and its minions stand in that line; boss
// four's arms need the aim turned (a drag).
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        static readonly Quaternion FacingPlayer = Quaternion.Euler(0, -90, 0);

        // A named list of placeholder sounds, "name name ...".
        static AudioClip[] Sounds(string names) {
            return System.Array.ConvertAll(names.Split(' '), n => Sound(n.Replace('_', ' '), 0.5f));
        }

        // An Enemy whose hits land on a hit box (centred 1.5 up) under its model, passed on by a BossTarget part.
        static Enemy TargetEnemy(GameObject go, int health, Vector3 size) {
            Enemy enemy = go.AddComponent<Enemy>();
            enemy.health = health;
            GameObject model = Obj("Model", go, go.transform.position);
            enemy.rendererToFlash = model.AddComponent<SkinnedMeshRenderer>();
            GameObject part = Obj("Hit Box", model, go.transform.position);
            part.tag = "Enemy";
            BoxCollider box = part.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1.5f, 0);
            box.size = size;
            part.AddComponent<BossTarget>().enemyReference = enemy;
            return enemy;
        }

        // A death effect: an explosion sound that plays when it appears.
        static GameObject Explosion(string name) {
            GameObject go = Obj(name);
            Source(go, Sound(name, 1.5f)).playOnAwake = true;
            go.AddComponent<DelayedDestroy>().timeToLiveInSeconds = 2;
            return go;
        }

        // Minions on spawn points in the line of aim, facing the player.
        static RandomSpawn Spawner(string minion, int health, int amount, params float[] distances) {
            GameObject go = Obj("Random Spawn");
            for (int i = 0; i < distances.Length; i++) Obj("Spawn Point " + (i + 1), go, new Vector3(distances[i], 0, i % 2 == 0 ? 0.3f : -0.3f)).transform.rotation = FacingPlayer;
            RandomSpawn spawn = go.AddComponent<RandomSpawn>();
            spawn.prefabsForRandomSpawning = new[] { Grunt(minion, health, Shot(minion + " Shot", ProjectileSource.EnemyProjectile, 12)) };
            spawn.amountToSpawn = amount;
            return spawn;
        }

        // The arena: player rig, the boss (tag Boss; its behaviours disabled until the HUD's fade-in
        // enables them) with its sounds, clips, hit box and health bar, and the stat screen whose end
        // object sets the next comic and fades to it (to the menu at the end of chapter play).
        static T Arena<T>(int boss, string place, int health, Vector3 at, Vector3 box, string sounds, string clips, out StatScreen stats) where T : MonoBehaviour {
            BuildPlayer(new Vector3(0, 0, 0.6f)).transform.rotation = Quaternion.Euler(0, 90, 0);
            BuildCameraGuiAndAudio(place, Sound(place + " music", 120f));
            string name = "Boss " + new[] { "One", "Two", "Three", "Four" }[boss - 1];
            GameObject go = Obj(name, null, at);
            go.tag = "Boss";
            Enemy enemy = TargetEnemy(go, health, box);
            go.transform.rotation = FacingPlayer;
            enemy.scoreAmount = 1000;
            enemy.deletionTimeAfterDeath = 600;
            T behaviour = go.AddComponent<T>();
            SoundRandomiser sfx = go.AddComponent<SoundRandomiser>();
            sfx.soundSelection = Sounds(sounds);
            sfx.playOneRandomSoundOnly = false;
            Source(go);
            Clips(go, clips);
            BossHealthBar bar = go.AddComponent<BossHealthBar>();
            bar.bossEnemyScript = enemy;
            bar.bossPortraitImage = Tex(name + " portrait", 256, 256);
            bar.bossHealthBarImage = Tex("boss health", 400, 32);
            bar.bossHealthBarHolderImage = Tex("boss health holder", 400, 32);

            GameObject screen = Obj("Stat Screen");
            stats = screen.AddComponent<StatScreen>();
            stats.enabled = false;
            stats.backgroundImageA = Tex("stats background A", 1024, 768);
            stats.backgroundImageB = Tex("stats background B", 1024, 768);
            stats.roundClearImage = Tex("round clear", 512, 128);
            Source(screen, Sound("round clear music", 30f));
            stats.endObjectToEnable = EndOfChapter(boss + 1, FirstLevel + boss + 1);
            return behaviour;
        }
        // The HUD's first fade-in enables every behaviour on the boss: until then they wait disabled.
        static void Disable(MonoBehaviour boss) {
            foreach (MonoBehaviour b in boss.GetComponentsInChildren<MonoBehaviour>()) b.enabled = false;
        }

        private static void BuildBossOne() {
            StatScreen stats;
            BossOneBehaviour boss = Arena<BossOneBehaviour>(1, "The First Guardian", 15, new Vector3(8, 0, 0), new Vector3(1.6f, 2.4f, 1.6f), "guardian_swing guardian_guard",
                "idle_open:1~ idle_block:1~ open_block:0.5 attack_to_Pose:0.4 attack_successfull:0.3 attack_unsuccessfull:0.3 back_to_block:0.6 death:2", out stats);
            boss.statScreenToEnableAfterDeath = stats;
            boss.deathEffect = EngineHost.MakeAsset(Explosion("guardian explosion"));
            Disable(boss);
        }

        // Rises from below the roof's edge in front, hovers, flies over the player and passes across in front of it.
        private static void BuildBossTwo() {
            StatScreen stats;
            BossTwoBehaviour boss = Arena<BossTwoBehaviour>(2, "The Sky Fortress", 15, new Vector3(24, -6, 0), new Vector3(3, 2, 3), "rocket_launch", "idle:1~", out stats);
            boss.statScreenToEnableAfterDeath = stats;
            GameObject effect = Explosion("gunship explosion");
            effect.transform.parent = boss.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.active = false;
            boss.deathEffect = effect;
            boss.rocketWeaponPrefab = Shot("Rocket", ProjectileSource.EnemyProjectile, 10);
            boss.initialPosition = new Vector3(24, -6, 0);
            boss.hoverHeight = 6;
            boss.hoverLeftRightLimit = 1.2f;
            boss.flyoverPosition = new Vector3(-6, 10, 0);
            boss.flybySpeed = 0.5f;
            boss.flybyLeftPosition = new Vector3(10, 0.5f, 14);
            boss.flybyRightPosition = new Vector3(10, 0.5f, -14);
            boss.rocketFiringPositionA = new Vector3(-1.5f, 1, 1);
            boss.rocketFiringPositionB = new Vector3(1.5f, 1, 1);
            boss.deathPosition = new Vector3(40, -20, 30);
            boss.randomSpawner = Spawner("Drone", 2, 2, 7, 9, 11);
            Disable(boss);
        }

        // Hides, slides along five points across the far side, then reappears in the middle.
        private static void BuildBossThree() {
            StatScreen stats;
            BossThreeBehaviour boss = Arena<BossThreeBehaviour>(3, "The Shadow Halls", 12, new Vector3(10, 0, 0), new Vector3(1.6f, 2.4f, 1.6f), "shadow_strike shadow_slide shadow_appear",
                "idle:1~ hide:0.8 slide:0.9 hide_static:1~ appear:0.8 attack_common:0.5 attack_success:0.4 attack_bad:0.4 death:2", out stats);
            boss.statScreenToEnableAfterDeath = stats;
            boss.deathEffect = EngineHost.MakeAsset(Explosion("shadow explosion"));
            boss.positionA = new Vector3(10, 0, 8);
            boss.positionB = new Vector3(10, 0, 4);
            boss.positionC = new Vector3(10, 0, 0);
            boss.positionD = new Vector3(10, 0, -4);
            boss.positionE = new Vector3(10, 0, -8);
            boss.randomSpawner = Spawner("Shadow", 2, 1, 6, 7.5f, 9);
            Disable(boss);
        }

        // A furnace with two pipe arms (Enemies of their own) on either side of the line of aim.
        private static void BuildBossFour() {
            StatScreen stats;
            BossFourBehaviour boss = Arena<BossFourBehaviour>(4, "The Lava Works", 15, new Vector3(12, 0, 0), new Vector3(3, 3, 2), "critter_call",
                "idle:1~ charge_shot:3 generate_critter:5 lost_right_pipe:1.5 lost_left_pipe:1.5 death:2.5", out stats);
            boss.statScreenToEnableAfterDeath = stats;
            boss.deathEffect = EngineHost.MakeAsset(Explosion("furnace explosion"));
            Enemy[] arms = new Enemy[2];
            for (int i = 0; i < 2; i++) {
                GameObject arm = Obj(i == 0 ? "Right Arm" : "Left Arm", boss.gameObject, boss.transform.TransformPoint(new Vector3(i == 0 ? 2.4f : -2.4f, 0, 0.5f)));
                arms[i] = TargetEnemy(arm, 4, new Vector3(1.4f, 1.4f, 1.4f));
                arms[i].scoreAmount = 200;
            }
            boss.rightArm = arms[0];
            boss.leftArm = arms[1];
            GameObject fireball = Shot("Fireball", ProjectileSource.EnemyProjectile, 8);
            fireball.GetComponent<Projectile>().damageAmount = 3;
            boss.fireballPrefab = fireball;
            boss.fireballShootingPoint = new Vector3(0, 2, 1.5f);
            boss.randomSpawner = Spawner("Critter", 1, 3, 7, 8.5f, 10);
            Disable(boss);
        }

        // The closing sequence; a tap on an icon opens its page, a tap elsewhere fades to the menu.
        private static void BuildClosing() {
            GameObject cam = MainCamera();
            ThanksForPlaying thanks = cam.AddComponent<ThanksForPlaying>();
            thanks.backgroundImage = Tex("closing background", 1024, 768);
            thanks.adventureContinuesImage = Tex("adventure continues", 700, 120);
            thanks.inNextFreeUpdateImage = Tex("in the next free update", 500, 60);
            thanks.thanksForPlayingImage = Tex("thanks for playing", 600, 100);
            thanks.appreciateYourSupportImage = Tex("we appreciate your support", 700, 60);
            thanks.followUsOnImage = Tex("follow us on", 300, 60);
            thanks.facebookIconImage = Tex("facebook icon", 96, 96);
            thanks.twitterIconImage = Tex("twitter icon", 96, 96);
            Audio(Sound("closing music", 90f));
        }
    }
}

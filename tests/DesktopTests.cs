// Mouse and keyboard play through the WebInterface on a desktop platform (the web player), in
// scene 3 resumed at its first fight and in the comic after it; on a phone it is gone before it runs.
using UnityEngine;
using Xunit;

namespace Tests {

    public class DesktopTests {
        [Fact]
        public void MouseTurnsClickShootsRightClickBlocksKeysPauseHideLeaveAndReleaseAndAClickEndsTheComic() {
            // Resumes through the menu with the web player platform option.
            using (GameRun g = EnemyTests.Resume("Waypoint 3", 30, "--platform", "WindowsWebPlayer")) {
                Transform player = EnemyTests.Player, cam = Camera.main.transform;
                WeaponController weapons = player.GetComponent<WeaponController>();
                WeaponsInterface hud = GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>();
                // On this platform the cursor is locked and hidden from the start.
                Assert.True(Screen.lockCursor && !Screen.showCursor);
                g.Do("mouse 2 0");
                // DeltaAngle gives the camera's signed yaw against the player in -180 to 180, so
                // wrapping past 360 does not matter. A mouse move of 2 turns the camera 5 to 7
                // degrees.
                float yaw = Mathf.DeltaAngle(player.eulerAngles.y, cam.eulerAngles.y);
                Assert.InRange(yaw, 5f, 7f);
                g.Do("wait 1");
                // A second later the yaw is unchanged to three places, so the camera does not
                // spring back. The touch set-up checked at the end of this test has its elastic
                // reset on.
                Assert.Equal(yaw, Mathf.DeltaAngle(player.eulerAngles.y, cam.eulerAngles.y), 3);
                g.Do("mouse 0 -2");
                Assert.True(cam.eulerAngles.x > 5);

                g.Do("click");
                Assert.NotNull(GameObject.Find("Metal Shuriken(Clone)"));
                g.Do("wait 0.5", "rclick");
                Assert.True(weapons.blocking);
                g.Do("key P");
                // P pauses by setting timeScale to 0 and a second P restores 1; U hides and shows
                // the HUD the same way.
                Assert.Equal(0f, Time.timeScale);
                g.Do("key P");
                Assert.Equal(1f, Time.timeScale);
                g.Do("key U");
                Assert.False(hud.enabled);
                g.Do("key U");
                Assert.True(hud.enabled);

                PersistentGameData.comic = 1;
                // With comic 1 set, Space and X release the cursor and remove the WebInterface
                // component, and the level ends into the comic, scene 1.
                g.Do("key Space", "key X");
                Assert.True(!Screen.lockCursor && Screen.showCursor);
                Assert.Null(GameObject.Find("Web Interface").GetComponent<WebInterface>());
                EnemyTests.Until(g, () => Application.loadedLevel == 1);
                // Clicks advance the comic. Its end saves level 4 and comic 2 and loads scene 4.
                g.Do("wait 0.5", "click", "wait 0.1", "click");
                Assert.Equal(new[] { 4, 2 }, new[] { PlayerPrefs.GetInt("level"), PlayerPrefs.GetInt("comic") });
                EnemyTests.Until(g, () => Application.loadedLevel == 4);
            }
            using (GameRun g = new GameRun()) {
                EngineHost.LoadLevelNow(3);
                g.Do("wait 0.1");
                // Without the platform option there is no Web Interface and no cursor lock, and
                // the camera's elastic reset is on.
                Assert.True(GameObject.Find("Web Interface") == null && !Screen.lockCursor && Camera.main.GetComponent<CameraControl>().elasticResetEffect);
            }
        }
    }
}

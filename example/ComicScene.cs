// Scene 1: the comic between levels. Comic 0 follows training and leads to the first level; comics
// 1 to 4 close a chapter and lead to the next level; comic 5 closes the last one and ends the game.
// Each comic reads the blank pages Resources/Comics/Comic N/Page 1..4 (1024 or 512 wide). The page
// planes are 10 x 7.5 units: the tablet frames a whole page, a phone a quarter or a half of it.
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        public const int ComicCount = 6;
        static readonly PlaneComicType[][] panels = {
            new[] { PlaneComicType.WideScreen1, PlaneComicType.WideScreen2 },
            new[] { PlaneComicType.HalfScreen1, PlaneComicType.HalfScreen2, PlaneComicType.WideScreen2 },
            new[] { PlaneComicType.WideScreen1, PlaneComicType.HalfScreen3, PlaneComicType.HalfScreen4 },
            new[] { PlaneComicType.WideScreen1 } };
        static readonly string[] panelPoints = { "Tablet", "Phone 1", "Phone 2", "Phone 3", "Phone 4", "Phone Wide 1", "Phone Wide 2" };
        static readonly Vector3[] panelPositions = { Vector3.zero, new Vector3(-2.5f, 1.87f, 0), new Vector3(2.5f, 1.87f, 0),
            new Vector3(-2.5f, -1.87f, 0), new Vector3(2.5f, -1.87f, 0), new Vector3(0, 1.87f, 0), new Vector3(0, -1.87f, 0) };

        private static void BuildComic(bool guiComics) {
            GameObject cameraObject = MainCamera(new Vector3(0, 0, -3));
            Camera cam = cameraObject.camera;
            cam.orthographic = true;
            cam.orthographicSize = 3.74f;

            PlaneComic[] planeComics = new PlaneComic[ComicCount];
            Comic[] comics = new Comic[ComicCount];
            for (int i = 0; i < ComicCount; i++) {
                string folder = "Comic " + i;
                int level = i < ComicCount - 1 ? FirstLevel + i : ClosingScene;
                planeComics[i] = new PlaneComic { name = folder, baseFolder = folder, levelAfterComic = level, newChapter = i > 0, pages = new PlaneComicPage[panels.Length] };
                comics[i] = new Comic { name = folder, baseFolder = folder, levelAfterComic = level, newChapter = i > 0, imageNames = new string[panels.Length] };
                for (int p = 0; p < panels.Length; p++) {
                    comics[i].imageNames[p] = "Page " + (p + 1);
                    planeComics[i].pages[p] = new PlaneComicPage { pageResourceImageName = "Page " + (p + 1), comicTypes = panels[p] };
                }
            }
            if (guiComics) {
                ComicBrowser browser = cameraObject.AddComponent<ComicBrowser>();
                browser.comics = comics;
                browser.onePagePerTouch = true;
                browser.bigBorder = Tex("big border", 1024, 384);
                browser.smallBorder = Tex("small border", 512, 384);
            } else {
                GameObject page = Obj("Comic Page");
                page.AddComponent<MeshRenderer>();
                for (int i = 0; i < panelPoints.Length; i++) Obj(panelPoints[i], page, panelPositions[i]);
                ComicBrowserPlane browser = cameraObject.AddComponent<ComicBrowserPlane>();
                browser.comicPlanePrefab = EngineHost.MakeAsset(page);
                browser.comics = planeComics;
                // A click skips the comic on a desktop (it reads ComicBrowserPlane); on a phone it removes itself.
                Obj("Web Interface").AddComponent<WebInterface>();
            }

            Audio(Sound("comic music", 60f));
        }
    }
}

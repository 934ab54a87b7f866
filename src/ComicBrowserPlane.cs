/*
 * Presents a comic as textured planes in the scene and steers the orthographic camera this
 * component sits on from one panel to the next. Initialise spawns one plane per page along the x
 * axis and assigns its texture. Update turns a one-finger horizontal swipe into a page or panel
 * index change and restarts DoReposition, which glides and zooms the camera to a named anchor
 * child of that page. Screens wider than 1000 pixels move a page at a time, and others move a
 * panel at a time using each page's comicTypes list. Stepping past the last page calls
 * SwitchLevels, which updates PersistentGameData and adds a FadeOut.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One comic page: the texture name loaded from Resources and, for phones, its panel types in
/// reading order, whose count sets how many panels the page has.
/// </summary>
[System.Serializable]
public class PlaneComicPage {
    public string pageResourceImageName;
    public PlaneComicType[] comicTypes;
}

/// <summary>
/// One comic: its pages, the Resources subfolder holding their images, the level loaded afterwards
/// and whether finishing it ends a chapter.
/// </summary>
[System.Serializable]
public class PlaneComic {
    public string name;
    public string baseFolder;
    public PlaneComicPage[] pages;
    public int levelAfterComic;
    public bool newChapter;
}

public class ComicBrowserPlane : MonoBehaviour {
    public float comicMoveSpeed = 2.0f;
    public float pageSwitchThreshold = 100.0f;

    /// <summary>
    /// The prefab for one page; it must contain children named Tablet, Phone 1 to Phone 4, Phone
    /// Wide 1 and Phone Wide 2 to serve as camera anchors.
    /// </summary>
    public GameObject comicPlanePrefab;
    public PlaneComic[] comics;

    /// <summary>
    /// Set in Initialise when Screen.width exceeds 1000; it selects page-level over panel-level
    /// navigation.
    /// </summary>
    private bool tablet;

    /// <summary>
    /// pageSwitched allows one step per touch until it ends, movingPositions is true while
    /// DoReposition runs, and levelSwitchInitiated limits SwitchLevels to one run.
    /// </summary>
    private bool pageSwitched;
    private bool movingPositions;
    private bool levelSwitchInitiated;

    /// <summary>
    /// currentPage indexes comicPages; currentBlock indexes the current page's comicTypes and is
    /// used only on phones.
    /// </summary>
    private int currentPage;
    private int currentBlock;

    private float sourceProjectionSize;
    private float destinationProjectionSize;
    private float timeCount;

    private Touch t;
    private Vector2 initialPosition;

    private GameObject[] comicPages;

    private Vector3 sourcePosition;
    private Vector3 destinationPosition;

    private ComicBlock[] comicBlocks;

    private void Start() {
        Initialise();
        // Starts the camera moving to the first page or panel.
        StartCoroutine("DoReposition");

        // Outside chapter play, entering the comic stores level 1 and saves.
        if (!PersistentGameData.chapterPlay) {
            PersistentGameData.level = 1;
            PersistentGameData.SaveGameData();
        }
    }

    private void Update() {
        //Handle the comic touch movements.
        if (Input.touchCount == 1) {
            t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began) {
                initialPosition = t.position;
            }
            else if (t.phase == TouchPhase.Moved) {
                if (!pageSwitched) {   
                    // Only horizontal travel from the touch start counts toward the threshold; the
                    // direction comes from this frame's delta.
                    if (Mathf.Abs(initialPosition.x - t.position.x) > pageSwitchThreshold) {
                        if (t.deltaPosition.x > 0) {
                            // A right swipe goes back. On tablets it moves one page and stops at
                            // page 0.
                            if (tablet) {
                                currentPage--;
                                if (currentPage < 0) {
                                    currentPage = 0;
                                }
                            }
                            else {
                                // On phones, a step back before the first panel moves to the
                                // previous page's last panel, or stays at panel 0 of page 0.
                                currentBlock--;
                                if (currentBlock < 0) {
                                    if (currentPage == 0) {
                                        currentBlock = 0;
                                    }
                                    else {
                                        currentPage--;
                                        currentBlock = comics[PersistentGameData.comic].pages[currentPage].comicTypes.Length - 1;
                                    }
                                }
                            }
                        }
                        else {
                            if (tablet) {
                                // Going forward past the last page starts the level switch and
                                // then resets the index to page 0.
                                currentPage++;
                                if (currentPage > comics[PersistentGameData.comic].pages.Length - 1) {
                                    currentPage = comics[PersistentGameData.comic].pages.Length - 1;
                                    SwitchLevels();
                                    currentPage = 0;
                                }
                            }
                            else {
                                // On phones, stepping past the page's last panel goes to panel 0
                                // of the next page; past the last page's last panel, levels switch
                                // and the indices reset to page 0, panel 0. With pages of 3 and 2
                                // panels, (0,2) goes to (1,0), and a forward swipe from (1,1)
                                // triggers the switch.
                                currentBlock++;
                                if (currentBlock > comics[PersistentGameData.comic].pages[currentPage].comicTypes.Length - 1) {
                                    currentPage++;
                                    if (currentPage > comics[PersistentGameData.comic].pages.Length - 1) {
                                        currentPage = comics[PersistentGameData.comic].pages.Length - 1;
                                        currentBlock = comics[PersistentGameData.comic].pages[currentPage].comicTypes.Length - 1;
                                        SwitchLevels();
                                        currentPage = 0;
                                        currentBlock = 0;
                                    }
                                    else {
                                        currentBlock = 0;
                                    }
                                }
                            }
                        }

                        // Restarting makes the new move begin from wherever the camera is now,
                        // because DoReposition reads its start position and size when it begins.
                        if (movingPositions) {
                            // Stopping by name works only for coroutines started by name, as every
                            // one here is.
                            StopCoroutine("DoReposition");
                            StartCoroutine("DoReposition");
                        }
                        else {
                            StartCoroutine("DoReposition");
                        }

                        // Every accepted swipe locks paging until the touch ends, so one swipe
                        // makes one step.
                        pageSwitched = true;
                    }
                }
            }
            else if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended) {
                pageSwitched = false;
            }
        }
    }

    private void SwitchLevels() {
        // The body runs only once; later calls do nothing.
        if (!levelSwitchInitiated) {
            // Chapter play advances level and comic in memory only.
            if (PersistentGameData.chapterPlay) {
                PersistentGameData.level = comics[PersistentGameData.comic].levelAfterComic;
                PersistentGameData.comic++;
            }
            else {//Not chapter play.
                // Outside chapter play, progress is saved. Finishing a newChapter comic folds this
                // level's score into totalScore, and the last comic also completes the game.
                if (comics[PersistentGameData.comic].newChapter) {
                    if (PersistentGameData.comic == comics.Length - 1) {
                        PersistentGameData.gameCompleted = true;
                        // hits / misses (at least one) is float division. For example, 30 hits and
                        // 10 misses add 3000.
                        PersistentGameData.totalScore += PersistentGameData.score + PersistentGameData.comboScore +
                            (int)(((float)PersistentGameData.hits / (float)Mathf.Max(1, PersistentGameData.misses)) * 1000.0f);
                        PersistentGameData.comboScore = 0;
                        PersistentGameData.hits = 0;
                        PersistentGameData.misses = 0;
                        PersistentGameData.score = 0;
                        // Every level before the last comic's is completed, so the last comic's level,
                        // the one reached after completion, is the highest completed level.
                        PersistentGameData.highestCompletedLevel = comics[comics.Length - 1].levelAfterComic;
                        // Completion is saved and the score submitted before ResetSaveData clears
                        // the save.
                        PersistentGameData.SaveGameData();
                        if (InkNet.reference != null) {
                            InkNet.reference.SubmitHS(PersistentGameData.totalScore);
                        }
                        PersistentGameData.ResetSaveData();
                        PersistentGameData.level = comics[comics.Length - 1].levelAfterComic;
                        PersistentGameData.comic = 0;
                    }
                    else {
                        PersistentGameData.totalScore += PersistentGameData.score + PersistentGameData.comboScore + (int)((float)PersistentGameData.hits / (float)Mathf.Max(1, PersistentGameData.misses) * 1000.0f);
                        // NewLevelSave receives the next level and the next comic index.
                        PersistentGameData.NewLevelSave(comics[PersistentGameData.comic].levelAfterComic, PersistentGameData.comic + 1);
                    }
                }
                else {
                    // A plain comic clears the waypoint, moves to the next level and comic, and
                    // saves.
                    PersistentGameData.waypoint = string.Empty;
                    PersistentGameData.level = comics[PersistentGameData.comic].levelAfterComic;
                    PersistentGameData.comic++;
                    PersistentGameData.SaveGameData();
                }
            }

            FadeOut fadeOutInstance = gameObject.AddComponent<FadeOut>();//Initiate a scene switch.
            fadeOutInstance.levelNumberToSwitchTo = PersistentGameData.level;
            // No loading text is shown when going to the last comic's follow-up level.
            if (PersistentGameData.level == comics[comics.Length - 1].levelAfterComic) {
                fadeOutInstance.showLoading = false;
            }
            // This also blocks further swipes for the rest of the touch.
            pageSwitched = true;
            levelSwitchInitiated = true;
        }

    }

    private void Initialise() {
        comicPages = new GameObject[comics[PersistentGameData.comic].pages.Length];

        float nextPosition = 0;
        for (int i = 0; i < comics[PersistentGameData.comic].pages.Length; i++) {
            // Pages are spaced 10 units apart on x, starting at 0, in page order.
            comicPages[i] = Instantiate(comicPlanePrefab, new Vector3(nextPosition, 0, 0), Quaternion.identity) as GameObject;
            // The texture goes onto the first Renderer found in the spawned page, loaded from
            // Resources under Comics, the comic's baseFolder and the page image name.
            comicPages[i].GetComponentInChildren<Renderer>().material.mainTexture = Resources.Load("Comics/" + comics[PersistentGameData.comic].baseFolder + "/" + comics[PersistentGameData.comic].pages[i].pageResourceImageName, typeof(Texture2D)) as Texture2D;
            nextPosition += 10;
        }

        if (Screen.width > 1000) {
            tablet = true;
        }
        else {
            tablet = false;
        }
    }

    private IEnumerator DoReposition() {
        movingPositions = true;

        sourcePosition = transform.position;
        // Start values are read now, so a restarted move blends from the camera's current state.
        sourceProjectionSize = camera.orthographicSize;
        if (tablet) {
            // A tablet zoom of 3.74 frames the whole page; phone panels use 1.87 for half-screen
            // and 2.92 for wide ones.
            destinationProjectionSize = 3.74f;
            destinationPosition = FindObjectChild(comicPages[currentPage], "Tablet").transform.position;
        }
        else {
            // A comicType outside these cases leaves the previous destination in place.
            switch (comics[PersistentGameData.comic].pages[currentPage].comicTypes[currentBlock]) {
                case PlaneComicType.HalfScreen1:
                    destinationProjectionSize = 1.87f;
                    destinationPosition = FindObjectChild(comicPages[currentPage], "Phone 1").transform.position;
                    break;

                case PlaneComicType.HalfScreen2:
                    destinationProjectionSize = 1.87f;
                    destinationPosition = FindObjectChild(comicPages[currentPage], "Phone 2").transform.position;
                    break;

                case PlaneComicType.HalfScreen3:
                    destinationProjectionSize = 1.87f;
                    destinationPosition = FindObjectChild(comicPages[currentPage], "Phone 3").transform.position;
                    break;

                case PlaneComicType.HalfScreen4:
                    destinationProjectionSize = 1.87f;
                    destinationPosition = FindObjectChild(comicPages[currentPage], "Phone 4").transform.position;
                    break;

                case PlaneComicType.WideScreen1:
                    destinationProjectionSize = 2.92f;
                    destinationPosition = FindObjectChild(comicPages[currentPage], "Phone Wide 1").transform.position;
                    break;

                case PlaneComicType.WideScreen2:
                    destinationProjectionSize = 2.92f;
                    destinationPosition = FindObjectChild(comicPages[currentPage], "Phone Wide 2").transform.position;
                    break;
            }
        }
        // Camera depth is fixed at -3 whatever the anchor's z, so only the anchor's x and y
        // matter.
        destinationPosition.z = -3;

        timeCount = 0;
        // timeCount runs from 0 to 1, rising by Time.deltaTime * comicMoveSpeed per frame, so at
        // speed 2 a move takes about half a second; the exact end state is set afterwards.
        while (timeCount < 1) {
            transform.position = Vector3.Lerp(sourcePosition, destinationPosition, timeCount);
            camera.orthographicSize = Mathf.Lerp(sourceProjectionSize, destinationProjectionSize, timeCount);
            timeCount += Time.deltaTime * comicMoveSpeed;
            yield return new WaitForEndOfFrame();
        }
        transform.position = destinationPosition;
        camera.orthographicSize = destinationProjectionSize;

        movingPositions = false;
        yield return null;
    }

    private GameObject FindObjectChild(GameObject go, string childName) {
        // GetComponentsInChildren includes go itself and, with no argument, only active objects.
        // The first name match in that order wins; if none matches, null is returned and callers
        // then fail on .transform.
        Transform[] pageTransforms = go.GetComponentsInChildren<Transform>();
        for (int i = 0; i < pageTransforms.Length; i++) {
            if (pageTransforms[i].gameObject.name == childName) {
                return pageTransforms[i].gameObject;
            }
        }
        return null;
    }
}

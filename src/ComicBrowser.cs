/*
 * Shows a comic as a strip of image blocks drawn with the immediate-mode GUI and turns swipes into
 * page moves. Initialise loads each block's texture from Resources for the comic index held in
 * PersistentGameData, lays the blocks out and counts pages. Update turns a one-finger swipe into a
 * target offset, eases the shown offset toward it and repositions the blocks, and OnGUI draws
 * whatever overlaps the screen. Screens narrower than 1000 pixels show one block per screen; wider
 * ones show a grid of half-height rows. Swiping past the last page advances the saved progress and
 * adds a FadeOut to change scene.
 */
using UnityEngine;

public class ComicBrowser : MonoBehaviour {
    public float comicMoveSpeed = 5.0f;
    public float pageSwitchThreshold = 100.0f;

    public Texture2D bigBorder;
    public Texture2D smallBorder;

    public Comic[] comics;
    public bool onePagePerTouch;

    private Rect screenRect;
    private bool initialised;

    /// <summary>
    /// Set after a page flip when onePagePerTouch is on, so the rest of that touch is ignored;
    /// cleared when the touch ends or is canceled.
    /// </summary>
    private bool pageSwitched;
    /// <summary>
    /// Keeps the end-of-comic progress update and FadeOut from running more than once.
    /// </summary>
    private bool switchInitiated;
    private Vector2 initialPosition;
    /// <summary>
    /// pageOffset is the target horizontal shift in pixels, a multiple of Screen.width between
    /// -Screen.width * pageCount and 0; actualPageOffset trails it each frame for smooth motion.
    /// </summary>
    private float actualPageOffset;
    private float pageOffset;
    /// <summary>
    /// On narrow screens this is counted up once per block in Initialise; on wide screens it is the
    /// number of grid pages.
    /// </summary>
    public int pageCount;
    private Touch t;

    private Texture2D blackPixel;

    private ComicBlock[] comicBlocks;

    private void Start() {
        Initialise();

        // Outside chapter play, entering the comic stores level 1 and saves before any swipe
        // changes it.
        if (!PersistentGameData.chapterPlay) {
            PersistentGameData.level = 1;
            PersistentGameData.SaveGameData();
        }
    }

    private void Update() {
        //Handle the comic touch movements.
        if (Input.touchCount == 1) {
            // Only a single touch drives paging; frames with two or more fingers are ignored.
            t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began) {
                initialPosition = t.position;
            }
            else if (t.phase == TouchPhase.Moved) {
                if (!pageSwitched) {
                    // The finger must travel pageSwitchThreshold pixels from initialPosition in
                    // any direction, but the direction of the flip comes from this frame's
                    // horizontal delta only.
                    if (Vector2.Distance(initialPosition, t.position) > pageSwitchThreshold) {
                        if (t.deltaPosition.x > 0) {
                            // A rightward move shows the previous page, and the offset stops at 0,
                            // the first page.
                            pageOffset += Screen.width;
                            if (pageOffset > 0) {
                                pageOffset = 0;
                            }
                        }
                        else {
                            // A leftward move shows the next page. Page k sits at offset -k *
                            // Screen.width, so with width 800 and pageCount 3 the offsets run 0,
                            // -800, -1600, and the clamp at -2400 lies one screen past the last
                            // laid-out page.
                            pageOffset -= Screen.width;
                            if (pageOffset < -Screen.width * pageCount) {
                                pageOffset = -Screen.width * pageCount;
                            }
                            if (!switchInitiated) {
                                // Reaching that clamp ends the comic: progress moves to the level
                                // after this comic before the scene switch starts.
                                if (pageOffset == -Screen.width * pageCount) {
                                    if (!PersistentGameData.chapterPlay) {
                                        // Outside chapter play, progress is saved. A newChapter
                                        // comic that is also the last one completes the game,
                                        // resets the save and sets comic back to 0. Other
                                        // newChapter comics go through NewLevelSave with the next
                                        // comic index, and plain comics advance level and comic
                                        // and then save.
                                        if (comics[PersistentGameData.comic].newChapter) {
                                            if (PersistentGameData.comic == comics.Length - 1) {
                                                PersistentGameData.gameCompleted = true;
                                                PersistentGameData.ResetSaveData();
                                                PersistentGameData.level = comics[comics.Length - 1].levelAfterComic;
                                                PersistentGameData.comic = 0;
                                            }
                                            else {
                                                PersistentGameData.NewLevelSave(comics[PersistentGameData.comic].levelAfterComic, PersistentGameData.comic + 1);
                                            }
                                        }
                                        else {
                                            PersistentGameData.level = comics[PersistentGameData.comic].levelAfterComic;
                                            PersistentGameData.comic++;
                                            PersistentGameData.SaveGameData();
                                        }
                                    }
                                    else {
                                        // In chapter play, the same advance happens in memory with
                                        // no save.
                                        PersistentGameData.level = comics[PersistentGameData.comic].levelAfterComic;
                                        PersistentGameData.comic++;
                                    }

                                    FadeOut fadeoutInstance = gameObject.AddComponent<FadeOut>();//Initiate a scene switch.
                                    fadeoutInstance.levelNumberToSwitchTo = PersistentGameData.level;
                                    // No loading text is shown when heading for the last comic's
                                    // follow-up level.
                                    if (PersistentGameData.level == comics[comics.Length - 1].levelAfterComic) {
                                        fadeoutInstance.showLoading = false;
                                    }
                                    switchInitiated = true;
                                }
                            }
                        }

                        // With onePagePerTouch, one touch flips one page. Otherwise the start
                        // point moves here, so a long drag flips another page for each further
                        // threshold distance.
                        if (onePagePerTouch) {
                            pageSwitched = true;
                        }
                        else {
                            initialPosition = t.position;
                        }
                    }
                }
            }
            else if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended) {
                pageSwitched = false;
            }
        }

        // Eases toward the target by closing Time.deltaTime * comicMoveSpeed of the gap each
        // frame; at 60 fps and speed 5 that is about 8% of the remaining distance, and Mathf.Lerp
        // clamps the fraction at 1 on long frames.
        actualPageOffset = Mathf.Lerp(actualPageOffset, pageOffset, Time.deltaTime * comicMoveSpeed);

        //Move page blocks appropriately.
        if (Screen.width < 1000) {
            // Narrow screens: blocks sit one screen width apart, starting at the eased offset.
            comicBlocks[0].drawingRect.x = actualPageOffset;
            for (int i = 0; i < comicBlocks.Length; i++) {
                comicBlocks[i].drawingRect.x = comicBlocks[0].drawingRect.x + i * Screen.width;
            }
        }
        else {
            // Wide screens: the grid is rebuilt every frame from the current Screen size and then
            // shifted by the eased offset. Rows are Screen.height / 2 high; half-page blocks fill
            // the left half and then the right, and full blocks take a whole row.
            int currentPage = 0;
            float nextBlockX = currentPage * Screen.width;//For keeping track of which side of the page is being filled by comic pages.
            float nextBlockY = 0;
            bool halfPagePlaced = false; //For keeping track of which half of the page the half page block should be placed in. (left or right)

            for (int i = 0; i < comicBlocks.Length; i++) {
                if (comicBlocks[i].halfPage) {
                    comicBlocks[i].drawingRect = new Rect(nextBlockX, nextBlockY, Screen.width / 2, Screen.height / 2);
                    if (halfPagePlaced) {
                        nextBlockY += Screen.height / 2;
                        nextBlockX = currentPage * Screen.width;
                        halfPagePlaced = false;
                    }
                    else {
                        nextBlockX = currentPage * Screen.width + (Screen.width / 2);
                        halfPagePlaced = true;
                    }
                }
                else {
                    comicBlocks[i].drawingRect = new Rect(nextBlockX, nextBlockY, Screen.width, Screen.height / 2);
                    nextBlockY += Screen.height / 2;
                    halfPagePlaced = false;
                }

                //Increase current page.
                if (nextBlockY + 5 >= Screen.height) {
                    // The 5-pixel slack absorbs integer division. With height 769, two rows end at
                    // 768, and 768 + 5 >= 769 still starts a new page.
                    currentPage++;
                    nextBlockX = currentPage * Screen.width;
                    nextBlockY = 0;
                }

                // The offset is added after layout, so the page arithmetic above stays in
                // unshifted coordinates.
                comicBlocks[i].drawingRect.x += actualPageOffset;
            }
        }

    }

    private void OnGUI() {
        // Depth 1 draws behind GUI at depth 0, such as the FadeIn and FadeOut overlays.
        GUI.depth = 1;
        if (initialised) {
            // An opaque black backdrop fills any gaps between blocks.
            GUI.DrawTexture(screenRect, blackPixel);
            if (Screen.width < 1000) {
                for (int i = 0; i < comicBlocks.Length; i++) {
                    ComicBlock block = comicBlocks [i];
                    // Blocks lying entirely beyond either screen edge are skipped.
                    if (block.drawingRect.x < Screen.width && block.drawingRect.x + block.drawingRect.width > 0) {
                        GUI.DrawTexture(comicBlocks[i].drawingRect, comicBlocks[i].image, ScaleMode.StretchToFill);
                    }
                }
            }
            else {
                for (int i = 0; i < comicBlocks.Length; i++) {
                    ComicBlock block = comicBlocks [i];
                    if (block.drawingRect.x < Screen.width && block.drawingRect.x + block.drawingRect.width > 0) {
                        GUI.DrawTexture(comicBlocks[i].drawingRect, comicBlocks[i].image);
                        // The border choice follows the same halfPage flag that decided the
                        // block's layout.
                        if (block.halfPage) {
                            GUI.DrawTexture(comicBlocks[i].drawingRect, smallBorder);
                        }
                        else {
                            GUI.DrawTexture(comicBlocks[i].drawingRect, bigBorder);
                        }
                    }
                }
            }
        }
    }


    private void Initialise() {
        blackPixel = new Texture2D(1, 1);
        blackPixel.SetPixel(0, 0, Color.black);
        // Apply(false, true) uploads the texture without mipmaps and frees its CPU copy, so it
        // can't be read or written again.
        blackPixel.Apply(false, true);

        if (comics[PersistentGameData.comic].imageNames.Length < 0) {
            Debug.LogError("Assign images to comic first!");
            return;
        }

        screenRect = new Rect(0, 0, Screen.width, Screen.height);

        if (comicBlocks != null) {
            comicBlocks = null;
        }
        // There is one block per listed image name, in list order, which is also the reading
        // order.
        comicBlocks = new ComicBlock[comics[PersistentGameData.comic].imageNames.Length];

        float nextBlockX = 0; //For keeping track of which side of the page is being filled by comic pages.
        float nextBlockY = 0;
        int currentPage = 0;
        bool halfPagePlaced = false; //For keeping track of which half of the page the half page block should be placed in. (left or right)

        for (int i = 0; i < comics[PersistentGameData.comic].imageNames.Length; i++) {
            ComicBlock block = new ComicBlock();
            // The path is Comics, then the comic's baseFolder, then the image name, looked up
            // under Resources.
            block.image = Resources.Load("Comics/" + comics[PersistentGameData.comic].baseFolder + "/" + comics[PersistentGameData.comic].imageNames[i], typeof(Texture2D)) as Texture2D;
            // A failed load only logs an error; the null image stays in the block.
            if (block.image == null) {
                Debug.LogError("Comic image load failed!");
            }
            else if (block.image.width < 1024) {
                block.halfPage = true;
            }
            else {
                block.halfPage = false;
            }

            //Calculate rectangle for block.
            //For devices with screen width smaller than 1000 horizontal pages are used.
            if (Screen.width < 1000) {
                // Narrow screens: each block fills the whole screen, the next block starts one
                // width to the right, and pageCount counts blocks.
                block.drawingRect = screenRect;
                block.drawingRect.x = nextBlockX;
                pageCount++;
                nextBlockX += block.drawingRect.width;
            }
            else {
                // Overflow is checked before placing, so a block that exactly fills the last row
                // does not open an empty trailing page. Five half-page blocks fill both rows of
                // page 0, and the fifth starts page 1, giving pageCount 2.
                if (nextBlockY + 5 >= Screen.height) {
                    currentPage++;
                    nextBlockX = currentPage * Screen.width;
                    nextBlockY = 0;
                }
                if (block.halfPage) {
                    block.drawingRect = new Rect(nextBlockX, nextBlockY, Screen.width / 2, Screen.height / 2);
                    if (halfPagePlaced) {
                        nextBlockY += Screen.height / 2;
                        nextBlockX = currentPage * Screen.width;
                        halfPagePlaced = false;
                    }
                    else {
                        nextBlockX = currentPage * Screen.width + (Screen.width / 2);
                        halfPagePlaced = true;
                    }
                }
                else {
                    block.drawingRect = new Rect(nextBlockX, nextBlockY, Screen.width, Screen.height / 2);
                    nextBlockY += Screen.height / 2;
                    halfPagePlaced = false;
                }
            }
            comicBlocks[i] = block;
        }

        //Calculate number of page.
        if (Screen.width >= 1000) {
            // Both branches give currentPage + 1.
            if (currentPage == 0) {
                pageCount = 1;
            }
            else {
                pageCount = currentPage + 1;
            }
        }

        //Initialise comics.
        initialised = true;
    }
}

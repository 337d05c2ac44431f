/*
 * Runs a picture-book matching puzzle: dialogue entries from the TextDatabase are split into six
 * menu options and a run of book pages, the page pictures are shuffled into a scrolling gallery,
 * and the player assigns a gallery picture to each page. FeedInterfaceMessages fills the menu,
 * shuffles through ReorganizeIllustrations, builds the PictureScrollList and loads page 0.
 * SetChosenIndex turns pages or scrolls the gallery, and SetAsSelected records the focused picture
 * as the current page's answer. LoadPage and Update share pageState and the two display indexes to
 * fade the text and picture out and back in. When every answer matches, the victory branch is
 * chosen and the interface closes, after the victory sound if one plays.
 */
using UnityEngine;

public class MiniGameControllerPictureBook : MiniGameController
{
    /// <summary>
    /// Page state values are compared with pageState in Update; PAGE_STATE_INVALID also marks
    /// unassigned entries in the index maps and the -1 "nothing shown yet" display indexes.
    /// </summary>
    public const int PAGE_STATE_INVALID         = -1;
    public const int SMALLEST_PAGE_STATE        = 0;
    public const int PAGE_STATE_FADING_IN       = 0;
    public const int PAGE_STATE_SHOWN           = 1;
    public const int PAGE_STATE_FADING_OUT      = 2;
    public const int BIGGEST_PAGE_STATE         = 2;
    /// <summary>
    /// Number of leading dialogue entries taken as menu options; every later entry becomes a book
    /// page. SetChosenIndex acts on option indexes 0 to 3 only.
    /// </summary>
    public const int INTERFACE_OPTIONS          = 6;

    /// <summary>
    /// Alpha change per second while fading: a full fade from 0 to 1 takes about 1 / 1.4 ≈ 0.71 s,
    /// or about 0.023 per frame at 60 frames per second.
    /// </summary>
    public const float PAGE_FADE_SPEED      = 1.4f;

    public GameObject picturePanel;
    public GameObject textPanel;
    public GameObject thumbnailPanelOrigin;
    /// <summary>
    /// The middle panel of this array, at index Length / 2 rounded down, supplies the
    /// SelectionController that Awake appends to selectionControllers.
    /// </summary>
    public GameObject[] thumbnailPanelsGallery;
    public GameObject thumbnailPanelSink;

    /// <summary>
    /// Indexes into branchingIds: the failure branch is set as soon as the pages load, and is
    /// replaced by the victory branch once all answers match.
    /// </summary>
    public int branchingIndexFailure;
    public int branchingIndexVictory;

    public AudioClip soundVictory;

    /// <summary>
    /// Page currently drawn and page waiting to be drawn after a fade-out; both start at -1, and a
    /// current index of -1 makes the next LoadPage draw at once and fade in.
    /// </summary>
    private int pageIndexDisplayCurrent;
    private int pageIndexDisplayTarget;

    /// <summary>
    /// Indexed by shuffled picture position; holds the page that picture belongs to. Passed to
    /// PictureScrollList.
    /// </summary>
    private int[] pictureToPage;

    /// <summary>
    /// Both indexed by page: the picture position that belongs on it, and the picture the player
    /// picked (-1 until chosen). The game is won when the two match entry by entry.
    /// </summary>
    private int[] pageToPictureCorrect;
    private int[] pageToPictureAnswer;

    private int pageState;

    /// <summary>
    /// Menu texts, sounds and illustrations for the first INTERFACE_OPTIONS entries, fed to the
    /// interface as menu items.
    /// </summary>
    private string[][] optionLineSets;

    private Texture2D[] optionIllustrations;
    private AudioClip[] optionSounds;

    /// <summary>
    /// Page texts, sounds and pictures; after ReorganizeIllustrations all three are indexed by
    /// shuffled picture position, not by page.
    /// </summary>
    private string[][] pageLineSets;

    private Texture2D[] pageIllustrations;
    private AudioClip[] pageSounds;

    private int galleryHalfIndex;

    private PictureScrollList list;

    private Renderer pictureRenderer;
    private TextMesh textComponent;

    /// <summary>
    /// True while the victory sound plays; it blocks further input, and Update closes the game when
    /// the audio source stops.
    /// </summary>
    private bool showingVictory;


    // --- SELECTION ---

    protected override void Awake()
    {
        GameObject thumbPanel = null;
        int thumbnailCount = 0;

        int i = 0;
        int j = 0;

        SelectionController sc = null;
        SelectionController[] scArray = null;

        base.Awake();

        pageIndexDisplayCurrent = -1;
        pageIndexDisplayTarget  = -1;

        pictureToPage = null;

        pageToPictureCorrect = null;
        pageToPictureAnswer  = null;

        pageState = -1;

        optionLineSets = null;

        optionIllustrations = null;
        optionSounds        = null;

        pageLineSets = null;

        pageIllustrations = null;
        pageSounds        = null;

        galleryHalfIndex = -1;

        list = null;

        pictureRenderer = null;
        textComponent   = null;

        showingVictory = false;

        if (picturePanel != null)
        {
            pictureRenderer = picturePanel.GetComponent<Renderer>();
            picturePanel.SetActive(false);
        }

        if (textPanel != null)
        {
            textComponent = textPanel.GetComponent<TextMesh>();
            textPanel.SetActive(false);
        }

        if (thumbnailPanelOrigin != null)
        {
            thumbnailPanelOrigin.SetActive(false);
        }

        if (thumbnailPanelsGallery != null)
        {
            thumbnailCount = thumbnailPanelsGallery.Length;

            if (thumbnailCount > 0)
            {
                // Integer division already floors: 5 panels give index 2, 4 panels give index 2, 1
                // panel gives 0.
                galleryHalfIndex = Mathf.FloorToInt(thumbnailPanelsGallery.Length/2);
                thumbPanel = thumbnailPanelsGallery[galleryHalfIndex];

                if (thumbPanel != null)
                {
                    sc = thumbPanel.GetComponent<SelectionController>();

                    if (sc != null)
                    {
                        // Append the centre panel's controller at the end, so its index equals
                        // selectionControllers.Length - 1, which SetAsSelected checks to recognise
                        // a picture pick. Existing controllers keep their indexes; for example 4
                        // controllers become 5, with the new one at index 4.
                        if (selectionControllers != null)
                        {
                            j = selectionControllers.Length;
                            scArray = new SelectionController[j+1];

                            for (i = 0; i < j; i++)
                            {
                                scArray[i] = selectionControllers[i];
                            }

                            scArray[j] = sc;

                            selectionControllers = scArray;
                        }

                        else
                        {
                            selectionControllers = new SelectionController[1];
                            selectionControllers[0] = sc;
                        }
                    }
                }
            }

            // All panels stay hidden until StartInteractions shows them.
            for (i = 0; i < thumbnailPanelsGallery.Length; i++)
            {
                thumbPanel = thumbnailPanelsGallery[i];

                if (thumbPanel != null)
                {
                    thumbPanel.SetActive(false);
                }
            }
        }

        if (thumbnailPanelSink != null)
        {
            thumbnailPanelSink.SetActive(false);
        }
    }

    /// <summary>
    /// Shows every panel, then starts the base interactions with both material locks forced to
    /// true, whatever the caller passed.
    /// </summary>
    protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
    {
        GameObject thumbPanel = null;

        int i = 0;

        if (picturePanel != null)
        {
            picturePanel.SetActive(true);
        }

        if (textPanel != null)
        {
            textPanel.SetActive(true);
        }

        if (thumbnailPanelOrigin != null)
        {
            thumbnailPanelOrigin.SetActive(true);
        }

        if (thumbnailPanelsGallery != null)
        {
            for (i = 0; i < thumbnailPanelsGallery.Length; i++)
            {
                thumbPanel = thumbnailPanelsGallery[i];

                if (thumbPanel != null)
                {
                    thumbPanel.SetActive(true);
                }
            }
        }

        if (thumbnailPanelSink != null)
        {
            thumbnailPanelSink.SetActive(true);
        }

        base.StartInteractions(true, true);
    }

    public override void CeaseInteractions()
    {
        GameObject thumbPanel = null;

        int i = 0;

        base.CeaseInteractions();

        // Panels are hidden only when the base call has left the game stopped; otherwise they stay
        // visible.
        if (stopped == true)
        {
            if (picturePanel != null)
            {
                picturePanel.SetActive(false);
            }

            if (textPanel != null)
            {
                textPanel.SetActive(false);
            }

            if (thumbnailPanelOrigin != null)
            {
                thumbnailPanelOrigin.SetActive(false);
            }

            if (thumbnailPanelsGallery != null)
            {
                for (i = 0; i < thumbnailPanelsGallery.Length; i++)
                {
                    thumbPanel = thumbnailPanelsGallery[i];

                    if (thumbPanel != null)
                    {
                        thumbPanel.SetActive(false);
                    }
                }
            }

            if (thumbnailPanelSink != null)
            {
                thumbnailPanelSink.SetActive(false);
            }
        }
    }


    // --- OVERRIDING METHODS

    protected override MiniGameInterface GetInterfaceComponent()
    {
        // The interface object must carry a MiniGameInterfaceMenu; returns null when the object is
        // unset.
        if (miniGameInterfaceObject != null)
        {
            return miniGameInterfaceObject.GetComponent<MiniGameInterfaceMenu>();
        }

        return null;
    }

    protected override void GetMessagesFromSource()
    {
        TextDatabase textDatabase = null;
        string[][] messageSet = null;
        AudioClip[] audioClips = null;
        Texture2D[] imageSet = null;

        int messageCount = 0;
        int partitionIndex = 0;
        int subsetCount = 0;

        base.GetMessagesFromSource();

        textDatabase = TextDatabase.GetInstance();

        if (textDatabase != null)
        {
            messageSet = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
            audioClips = textDatabase.GetSounds(TextDatabase.ELEMENT_DIALOGUE);
            imageSet   = textDatabase.GetIllustrations();
        }

        // Entries are split only when there are more than INTERFACE_OPTIONS of them; with six or
        // fewer, no options or pages are built and the page arrays stay null, so LoadPage later
        // does nothing. Example: 10 entries give options from entries 0 to 5 and pages 0 to 3 from
        // entries 6 to 9.
        if (messageSet != null)
        {
            messageCount = messageSet.Length;

            if (messageCount > INTERFACE_OPTIONS)
            {
                subsetCount = INTERFACE_OPTIONS;

                optionLineSets = new string[subsetCount][];
                optionSounds   = new AudioClip[subsetCount];
                optionIllustrations = new Texture2D[subsetCount];

                for (int i = 0; i < subsetCount; i++)
                {
                    optionLineSets[i] = messageSet[i];
                    // Sounds and illustrations are read at the same index as the message, so the
                    // three database arrays are expected to line up entry for entry.
                    optionSounds[i]   = audioClips[i];
                    optionIllustrations[i] = imageSet[i];
                }

                partitionIndex = messageCount - INTERFACE_OPTIONS;

                pageLineSets = new string[partitionIndex][];
                pageSounds   = new AudioClip[partitionIndex];
                pageIllustrations = new Texture2D[partitionIndex];

                for (int i = subsetCount; i < messageCount; i++)
                {
                    pageLineSets[i-subsetCount] = messageSet[i];
                    pageSounds[i-subsetCount] = audioClips[i];
                    pageIllustrations[i-subsetCount] = imageSet[i];
                }
            }
        }
    }

    protected override void FeedInterfaceMessages()
    {
        string[] messageSet = null;
        AudioClip audioClip = null;
        Texture2D illustration = null;
        bool overridingColor = true;

        int textCount = 0;

        base.FeedInterfaceMessages();

        if (miniGameInterface != null)
        {
            if (optionLineSets != null)
            {
                textCount = optionLineSets.Length;

                for (int i = 0; i < textCount; i++)
                {
                    messageSet = optionLineSets[i];

                    audioClip = null;
                    if (optionSounds != null && optionSounds.Length > i)
                    {
                        audioClip = optionSounds[i];
                    }

                    illustration = null;
                    if (optionIllustrations != null && optionIllustrations.Length > i)
                    {
                        illustration = optionIllustrations[i];
                    }

                    // Color.black is applied only to items that have an illustration.
                    overridingColor = (illustration != null);

                    miniGameInterface.AddMenuItem(messageSet, audioClip, illustration, Color.black, overridingColor);
                }
            }

            miniGameInterface.SetClosureWithChoice(false);
        }

        // Shuffle the pages
        ReorganizeIllustrations();

        Debug.Log("Debug : MiniGameControllerPictureBook : pictureToPage = " + UsefulFunctions.ArrayToStringInt(", ", pictureToPage) + ".");
        Debug.Log("Debug : MiniGameControllerPictureBook : pageToPictureCorrect = " + UsefulFunctions.ArrayToStringInt(", ", pageToPictureCorrect) + ".");
        Debug.Log("Debug : MiniGameControllerPictureBook : pageToPictureAnswer = "  + UsefulFunctions.ArrayToStringInt(", ", pageToPictureAnswer)  + ".");
        
        // The gallery receives the shuffled pictures and their page map, and is rebuilt on every
        // call.
        list = new PictureScrollList(thumbnailPanelOrigin, thumbnailPanelsGallery, thumbnailPanelSink, pageIllustrations, pictureToPage);
        
        // With no page shown yet, page 0 is drawn at once and fades in from alpha 0; its picture
        // is empty because no answer is set.
        LoadPage(0);

        // The failure branch is the default outcome until SetAsSelected detects a full match.
        if (branchingIds != null && branchingIndexFailure > -1 && branchingIndexFailure < branchingIds.Length)
        {
            chosenBranchingId = branchingIds[branchingIndexFailure];
            branchingIdSet    = true;
        }

        showingVictory = false;
    }

    /// <summary>
    /// Shuffles the page pictures and builds the index maps. Pages keep the order of the non-null
    /// pictures, while the pictures, with their texts and sounds moved along, are stored in random
    /// order. Entries whose picture is null are dropped together with their text and sound.
    /// </summary>
    private void ReorganizeIllustrations()
    {
        Texture2D[] illustrations = null;
        string[][] lineSets = null;
        AudioClip[] audioClips = null;

        int totalPictures = 0;

        int randomAmount = -1;
        Texture2D scratch = null;

        string[] scratch2 = null;
        AudioClip scratch3 = null;

        int pictureIndex = -1;
        int[] pictureOrder = null;

        int shiftVar = -1;

        pictureToPage = null;

        pageToPictureCorrect = null;
        pageToPictureAnswer  = null;

        if (pageIllustrations != null)
        {
            // Count only non-null pictures; this count sizes every new array.
            for (int i = 0; i < pageIllustrations.Length; i++)
            {
                scratch = pageIllustrations[i];

                if (scratch != null)
                {
                    totalPictures++;
                }
            }

            Debug.Log("Debug : MiniGameControllerPictureBook : available pictures to shuffle = " + totalPictures + ".");

            if (totalPictures > 0)
            {
                illustrations = new Texture2D[totalPictures];
                lineSets      = new string[totalPictures][];
                audioClips    = new AudioClip[totalPictures];
                pictureOrder  = new int[totalPictures];

                // pictureOrder holds the page numbers not yet taken, in ascending order.
                for (int i = 0; i < totalPictures; i++)
                {
                    pictureOrder[i] = i;
                }

                pictureToPage = new int[totalPictures];
                pageToPictureCorrect = new int[totalPictures];
                pageToPictureAnswer  = new int[totalPictures];

                for (int i = 0; i < totalPictures; i++)
                {
                    pictureToPage[i] = PAGE_STATE_INVALID;
                    pageToPictureCorrect[i] = PAGE_STATE_INVALID;
                    pageToPictureAnswer[i]  = PAGE_STATE_INVALID;
                }

                pictureIndex = 0;
                // Each pass draws r in [1, remaining], takes the r-th remaining page number from
                // pictureOrder and the r-th remaining non-null picture from pageIllustrations.
                // Both lists keep ascending order, so the page number equals the picture's
                // original position, while the picture lands at the next free slot pictureIndex.
                while (totalPictures > 0)
                {
                    randomAmount = Random.Range(0, totalPictures); // int Random.Range(int minimumInclusive, int maximumExclusive)

                    randomAmount++; // 0 (inclusive), totalPictures (exclusive) --> [1, totalPictures]

                    // Remove the drawn page number by shifting later entries left; the last slot
                    // keeps a stale copy, which is never read because draws only reach the first
                    // remaining-count entries.
                    shiftVar = pictureOrder[randomAmount-1];

                    for (int i = randomAmount-1; i < pictureOrder.Length-1; i++)
                    {
                        pictureOrder[i] = pictureOrder[i+1];
                    }

                    // Walk the source arrays counting non-null pictures until the r-th; pictures
                    // already taken were set to null, so they are skipped on later passes.
                    while (randomAmount > 0)
                    {
                        for (int i = 0; i < pageIllustrations.Length; i++)
                        {
                            scratch = pageIllustrations[i];

                            if (scratch != null)
                            {
                                randomAmount--;

                                if (randomAmount <= 0)
                                {
                                    illustrations[pictureIndex] = scratch;
                                    pageIllustrations[i] = null;

                                    if (pageLineSets != null && pageLineSets.Length > i)
                                    {
                                        scratch2 = pageLineSets[i];
                                        lineSets[pictureIndex] = scratch2;
                                        pageLineSets[i] = null;
                                    }

                                    if (pageSounds != null && pageSounds.Length > i)
                                    {
                                        scratch3 = pageSounds[i];
                                        audioClips[pictureIndex] = scratch3;
                                        pageSounds[i] = null;
                                    }

                                    // Example with pictures A, B, C: draws r = 2, 2, 1 put B in
                                    // slot 0 for page 1, C in slot 1 for page 2 and A in slot 2
                                    // for page 0, giving pictureToPage {1, 2, 0} and
                                    // pageToPictureCorrect {2, 0, 1}.
                                    pictureToPage[pictureIndex] = shiftVar;
                                    pageToPictureCorrect[shiftVar] = pictureIndex;

                                    pictureIndex++;
                                    totalPictures--;
                                    break;
                                }
                            }
                        }
                    }
                }

                // From here all three page arrays are indexed by shuffled picture position.
                pageIllustrations = illustrations;
                pageLineSets = lineSets;
                pageSounds   = audioClips;
            }
        }
    }

    /// <summary>
    /// Shows a page, either at once or through a fade. Returns false and changes nothing unless all
    /// page arrays, both maps, the renderer and the text mesh exist. With immediately set, the page
    /// is drawn and made fully visible in one step; otherwise Update later runs the fade that
    /// pageState selects.
    /// </summary>
    private bool LoadPage(int pageIndex, bool immediately = false)
    {
        bool setImmediately = false;
        bool swapImmediately = false;

        int pictureIndex = PAGE_STATE_INVALID;
        int lineSetIndex = PAGE_STATE_INVALID;

        Texture2D pageIllus = null;
        string[] lineSet = null;
        AudioClip audioClip = null;

        Color col = Color.black;

        int lineCount = 0;
        string scratch = string.Empty;

        if (pageToPictureCorrect != null && pageToPictureAnswer != null && 
            pageIllustrations != null && pageLineSets != null && pageSounds != null && 
            pictureRenderer != null && textComponent != null)
        {
            Debug.Log("Debug : MiniGameControllerPictureBook : trying to load page " + pageIndex + ".");

            if (immediately == true)
            {
                setImmediately = true;
                swapImmediately = true;
            }

            else if (pageIndexDisplayCurrent == PAGE_STATE_INVALID)
            {
                setImmediately = true;
            }

            else if (pageIndexDisplayCurrent != pageIndex)
            {
                // Switching pages while the old one is still visible (the picture's alpha if it
                // has a texture, else the text's) only records the target, so Update fades out and
                // calls back here; if it is already invisible, the new page is drawn now.
                if (pictureRenderer.material.GetTexture("_MainTex") != null)
                {
                    col = pictureRenderer.material.color;
                }

                else
                {
                    col = textComponent.color;
                }

                if (col.a > 0)
                {
                    pageIndexDisplayTarget = pageIndex;

                    setImmediately = false;
                }

                else
                {
                    setImmediately = true;
                }
            }

            if (setImmediately == true)
            {
                pageIndexDisplayCurrent = pageIndex;

                // The picture follows the player's answer for this page, while the text and sound
                // follow the correct picture, so a page always shows its own text, even with a
                // wrong or missing picture.
                if (pageIndex > PAGE_STATE_INVALID)
                {
                    if (pageIndex < pageToPictureAnswer.Length)
                    {
                        pictureIndex = pageToPictureAnswer[pageIndex];

                        if (pictureIndex > PAGE_STATE_INVALID)
                        {
                            if (pictureIndex < pageIllustrations.Length)
                            {
                                pageIllus = pageIllustrations[pictureIndex];
                            }
                        }
                    }

                    if (pageIndex < pageToPictureCorrect.Length)
                    {
                        lineSetIndex = pageToPictureCorrect[pageIndex];

                        if (lineSetIndex > PAGE_STATE_INVALID)
                        {
                            if (lineSetIndex < pageLineSets.Length)
                            {
                                lineSet = pageLineSets[lineSetIndex];

                                if (lineSet != null)
                                {
                                    lineCount = lineSet.Length;

                                    // Lines are joined with newlines and none after the last:
                                    // {"a", "b"} becomes "a\nb".
                                    for (int i = 0; i < (lineCount-1); i++)
                                    {
                                        scratch = scratch + lineSet[i] + '\n';
                                    }

                                    scratch = scratch + lineSet[lineCount-1];
                                }
                            }

                            if (lineSetIndex < pageSounds.Length)
                            {
                                audioClip = pageSounds[lineSetIndex];
                            }
                        }
                    }
                }

                // A null texture clears the picture when the page has no answer yet.
                pictureRenderer.material.SetTexture("_MainTex", pageIllus);
                textComponent.text = scratch;

                PlayAudioClip(audioClip);
            }

            if (swapImmediately == false)
            {
                // With target -1 (no navigation yet) the freshly drawn page is made transparent
                // and fades in; any other differing target means the old page must fade out first.
                // When current and target match, the page just drawn through Update's callback
                // fades in.
                if (pageIndexDisplayCurrent != pageIndexDisplayTarget)
                {
                    if (pageIndexDisplayTarget == PAGE_STATE_INVALID)
                    {
                        col = pictureRenderer.material.color;
                        col.a = 0;
                        pictureRenderer.material.color = col;

                        col = textComponent.color;
                        col.a = 0;
                        textComponent.color = col;

                        pageState = PAGE_STATE_FADING_IN;
                    }

                    else
                    {
                        pageState = PAGE_STATE_FADING_OUT;
                    }
                }

                else
                {
                    pageState = PAGE_STATE_FADING_IN;
                }
            }

            else
            {
                // Immediate display: text fully opaque, picture opaque unless it has no texture,
                // then transparent. The target index is left as it was.
                col = pictureRenderer.material.color;

                if (setImmediately == true && pageIllus == null)
                {
                    col.a = 0;
                }

                else
                {
                    col.a = 1;
                }

                pictureRenderer.material.color = col;

                col = textComponent.color;
                col.a = 1;
                textComponent.color = col;

                pageState = PAGE_STATE_SHOWN;
            }

            return true;
        }

        return false;
    }

    public override void SetAsSelected(bool selected, int controllerIndex)
    {
        int pictureIndex = PAGE_STATE_INVALID;

        if (showingVictory == false && selectionControllers != null && list != null && pageToPictureAnswer != null)
        {
            // Only the last selection controller, the gallery centre appended in Awake, records
            // answers; other indexes are ignored.
            if (controllerIndex == selectionControllers.Length-1 && list != null) // focused element selection
            {
                // The focused picture becomes the answer for the page on display, which is then
                // redrawn at once with that picture.
                pictureIndex = list.GetFocusedPictureIndex();

                if (pageIndexDisplayCurrent > PAGE_STATE_INVALID && pageToPictureAnswer.Length > pageIndexDisplayCurrent)
                {
                    pageToPictureAnswer[pageIndexDisplayCurrent] = pictureIndex;

                    Debug.Log("Debug : MiniGameControllerPictureBook : pageToPictureAnswer = " + UsefulFunctions.ArrayToStringInt(", ", pageToPictureAnswer) + ".");

                    LoadPage(pageIndexDisplayCurrent, true);

                    // On victory the victory branch is set. If the sound starts, closing waits for
                    // Update to see the audio stop; if not, the game closes now.
                    if (EvaluateCompletion() == true)
                    {
                        if (branchingIds != null && branchingIndexVictory > -1 && branchingIndexVictory < branchingIds.Length)
                        {
                            chosenBranchingId = branchingIds[branchingIndexVictory];
                            branchingIdSet    = true;
                        }

                        if (PlayAudioClip(soundVictory) == true)
                        {
                            Debug.Log("Debug : MiniGameControllerPictureBook : playing victory sound.");

                            showingVictory = true;
                        }

                        else
                        {
                            Debug.Log("Debug : MiniGameControllerPictureBook : silent victory.");

                            CeaseInteractions();
                            CloseInterface(false); // playerControlsResume = false
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when every page's answer equals its correct picture; result marks that a
    /// mismatch was found. Pages beyond the answer array's length are not checked, and missing maps
    /// return false.
    /// </summary>
    public override bool EvaluateCompletion()
    {
        bool result = false;

        if (pageToPictureCorrect != null && pageToPictureAnswer != null)
        {
            for (int i = 0; i < pageToPictureCorrect.Length; i++)
            {
                if (i < pageToPictureAnswer.Length)
                {
                    if (pageToPictureCorrect[i] != pageToPictureAnswer[i])
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        else
        {
            return false;
        }

        return !result;
    }

    public override void SetChosenIndex(int menuItemIndex)
    {
        // Ignored while the victory sound plays. Menu indexes 0 and 1 turn pages within 0 to page
        // count minus 1, 2 and 3 scroll the gallery, and any other index does nothing.
        if (showingVictory == false)
        {
            switch (menuItemIndex)
            {
                case 0: // Previous book page

                    if (pageIndexDisplayCurrent > 0)
                    {
                        LoadPage(pageIndexDisplayCurrent-1);
                    }

                    break;

                case 1: // Next book page

                    if (pageToPictureCorrect != null && pageIndexDisplayCurrent < pageToPictureCorrect.Length-1)
                    {
                        LoadPage(pageIndexDisplayCurrent+1);
                    }

                    break;

                case 2: // Shift gallery to previous

                    if (list != null)
                    {
                        list.ShiftPrevious();
                    }

                    break;

                case 3: // Shift gallery to next

                    if (list != null)
                    {
                        list.ShiftNext();
                    }

                    break;

                default:
                    
                    break;
            }
        }
    }

    protected override void Update()
    {
        Color col = Color.black;
        float scratchFloat = 0;

        bool swapped = false;

        // The gallery and the page fades advance only while initialized and open; the base update
        // always runs.
        if (initialized == true && closed == false)
        {
            if (list != null)
            {
                list.UpdateState();
            }

            switch (pageState)
            {
                case PAGE_STATE_FADING_IN: // PAGE_STATE_FADING_IN

                    if (pictureRenderer != null)
                    {
                        // With a picture shown, its alpha drives the fade and the text copies it;
                        // with no texture, only the text fades.
                        if (pictureRenderer.material.GetTexture("_MainTex") != null)
                        {
                            col = pictureRenderer.material.color;

                            // Example: from alpha 0.5 at 60 fps, 0.5 + 1.4 × 0.0167 ≈ 0.523;
                            // reaching 1 clamps and marks the page shown.
                            scratchFloat = col.a + PAGE_FADE_SPEED * Time.deltaTime;
                            if (scratchFloat >= 1)
                            {
                                scratchFloat = 1;
                                pageState = PAGE_STATE_SHOWN;
                            }

                            col.a = scratchFloat;
                            pictureRenderer.material.color = col;

                            if (textComponent != null)
                            {
                                col = textComponent.color;
                                col.a = scratchFloat;
                                textComponent.color = col;
                            }
                        }

                        else if (textComponent != null)
                        {
                            col = textComponent.color;

                            scratchFloat = col.a + PAGE_FADE_SPEED * Time.deltaTime;
                            if (scratchFloat >= 1)
                            {
                                scratchFloat = 1;
                                pageState = PAGE_STATE_SHOWN;
                            }

                            col.a = scratchFloat;
                            textComponent.color = col;
                        }
                    }

                    break;

                case PAGE_STATE_FADING_OUT: // PAGE_STATE_FADING_OUT

                    if (pictureRenderer != null)
                    {
                        if (pictureRenderer.material.GetTexture("_MainTex") != null)
                        {
                            col = pictureRenderer.material.color;

                            scratchFloat = col.a - PAGE_FADE_SPEED * Time.deltaTime;
                            if (scratchFloat <= 0)
                            {
                                scratchFloat = 0;
                                swapped = true;
                            }

                            col.a = scratchFloat;
                            pictureRenderer.material.color = col;

                            if (textComponent != null)
                            {
                                col = textComponent.color;
                                col.a = scratchFloat;
                                textComponent.color = col;
                            }
                        }

                        else if (textComponent != null)
                        {
                            col = textComponent.color;

                            scratchFloat = col.a - PAGE_FADE_SPEED * Time.deltaTime;
                            if (scratchFloat <= 0)
                            {
                                scratchFloat = 0;
                                swapped = true;
                            }

                            col.a = scratchFloat;
                            textComponent.color = col;
                        }

                        // At alpha 0 the target page is loaded; since the visible alpha is now 0,
                        // LoadPage draws it at once and switches to fading in.
                        if (swapped == true)
                        {
                            LoadPage(pageIndexDisplayTarget);
                        }
                    }

                    break;

                default: // PAGE_STATE_INVALID or PAGE_STATE_SHOWN

                    break;
            }

            // Close once the victory sound has finished playing.
            if (showingVictory == true)
            {
                if (audioSource != null && audioSource.isPlaying == false)
                {
                    showingVictory = false;

                    CeaseInteractions();
                    CloseInterface(false);
                }
            }
        }

        base.Update();
    }
}

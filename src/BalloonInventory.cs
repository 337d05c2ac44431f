/*
 * Draws a clickable inventory strip as Unity GUITexture overlays on an expandable balloon, plus a
 * second balloon centred on screen that shows a grid of collection items when one of two
 * configured strip slots is chosen. SetBalloonProperties must run first: it lays out the strip and
 * the grid in screen rates and pixels, clones and rescales every symbol texture, and builds the
 * closed-state symbol. In the strip, slot 0 toggles the balloon, slot 1 holds the separator, and
 * each later slot shows one itemCodeHash entry. FillBalloon creates and textures the separator,
 * item and cursor objects from ItemInventory.HasItem, and EmptyBalloon destroys them again.
 * ReactToLeftClick hit-tests the mouse against the stored pixel rectangles and moves the cursor
 * frames, while Update pulses an alert copy of the closed symbol and fills the grid once the
 * collection balloon reports open.
 */
using UnityEngine;

/// <summary>
/// Several entry points are gated by inherited state flags. Layout, copying, hit-testing and
/// Hide/Show need balloonSet to be true, while SetScreenProportionMode only works before it is
/// true.
/// </summary>
public class BalloonInventory : BalloonExpansible {
    /// <summary>
    /// All three suggestion codes are 0, so GetAnchorRatesSuggestion sends every one of them to the
    /// upper-left case, which is also the default.
    /// </summary>
    public const int SMALLEST_AREA_SUGGESTION = 0;
    public const int AREA_SUGGESTION_UPPER_LEFT = 0;
    public const int BIGGEST_AREA_SUGGESTION = 0;

    /// <summary>
    /// Anchor rates are fractions of the screen measured from the bottom-left. The y rate marks the
    /// top edge of the strip, which is then laid out downward from it.
    /// </summary>
    public const float UPPER_LEFT_X_RATE = 0.08f;
    public const float UPPER_LEFT_Y_RATE = 0.92f;
    /// <summary>
    /// Each pair of rates is picked by screenProportionMode: the SN pair for mode 0 and any unknown
    /// mode, the TT pair for mode 1 and the PM pair for mode 2, in GetAreaRatesSuggestion.
    /// </summary>
    public const float UPPER_LEFT_WIDTH_RATE_SN = 0.06f;
    public const float UPPER_LEFT_HEIGHT_RATE_SN = 0.105f;
    public const float UPPER_LEFT_WIDTH_RATE_TT = 0.070f;
    public const float UPPER_LEFT_HEIGHT_RATE_TT = 0.11f;
    public const float UPPER_LEFT_WIDTH_RATE_PM = 0.07f;
    public const float UPPER_LEFT_HEIGHT_RATE_PM = 0.10f;

    public const float DEFAULT_BALLOON_COLOR_R = 0.0f;
    public const float DEFAULT_BALLOON_COLOR_G = 0.5f;
    public const float DEFAULT_BALLOON_COLOR_B = 0.0f;
    public const float DEFAULT_BALLOON_COLOR_A = 1.0f;

    public const float DEFAULT_CURSOR_COLOR_R = 1.0f;
    public const float DEFAULT_CURSOR_COLOR_G = 1.0f;
    public const float DEFAULT_CURSOR_COLOR_B = 1.0f;
    public const float DEFAULT_CURSOR_COLOR_A = 1.0f;

    public const float MIN_SYMBOL_WIDTH_RATE = 0.020f;
    public const float MIN_SYMBOL_HEIGHT_RATE = 0.030f;
    /// <summary>
    /// Size of the box that the eight cursor pieces frame, as screen fractions. The mode-specific
    /// pair is chosen in SetScreenProportionMode.
    /// </summary>
    public const float CURSOR_WIDTH_RATE_SN = 0.050f;
    public const float CURSOR_HEIGHT_RATE_SN = 0.090f;
    public const float CURSOR_WIDTH_RATE_TT = 0.050f;
    public const float CURSOR_HEIGHT_RATE_TT = 0.090f;
    public const float CURSOR_WIDTH_RATE_PM = 0.050f;
    public const float CURSOR_HEIGHT_RATE_PM = 0.090f;

    /// <summary>
    /// Update takes ALERT_ALPHA_SPEED off the alert's alpha each frame and adds speed times
    /// ALERT_ALPHA_TO_SIZE_FACTOR to its extra size. With 0.02 and 1.0, one pulse lasts about fifty
    /// frames and ends near double size.
    /// </summary>
    public const float ALERT_ALPHA_SPEED = 0.020f;
    public const float ALERT_ALPHA_TO_SIZE_FACTOR = 1.0f;

    /// <summary>
    /// Inner margin on each side of a slot, as a screen fraction. SetBalloonProperties lowers it
    /// when twice its value would not fit inside the slot width or height.
    /// </summary>
    public float slotToContentRate;

    public Texture2D closedInventorySymbol;
    public Texture2D openInventorySymbol;
    public Texture2D separatorSymbol;

    /// <summary>
    /// These three arrays run in parallel: entry i of each belongs to itemCodeHash[i], which is
    /// drawn in strip slot i + 2. A missing or null texture entry leaves that slot blank.
    /// </summary>
    public Texture2D[] itemAbsenceSymbols;
    public Texture2D[] itemPresenceSymbols;
    public int[] itemCodeHash;

    /// <summary>
    /// The prefab must carry a BalloonGeneric component. Without one, the grid still gets laid out
    /// but no collection balloon opens or closes.
    /// </summary>
    public GameObject collectionBalloonModel;

    /// <summary>
    /// Read only once, in Awake, where values below 1 become 1. Changing them later does not resize
    /// the grid.
    /// </summary>
    public int collectionPageRows;
    public int collectionPageColumns;

    /// <summary>
    /// Multiplies the strip slot size to get a grid cell size. Awake replaces zero or negative
    /// values with 1.
    /// </summary>
    public float collSlotDimensionFactor;

    /// <summary>
    /// A strip slot number compared against chosenSlot, counting the toggle and separator. For
    /// example, 3 means the slot that shows itemCodeHash[1]. The A arrays are parallel and indexed
    /// by grid cell, row by row.
    /// </summary>
    public int collectionASlotIndex;
    public int[] collectionAItemCodes;
    public Texture2D[] collectionAAbsence;
    public Texture2D[] collectionAPresence;

    /// <summary>
    /// Same scheme as collection A. When both indices are equal, collection A wins every
    /// comparison, because A is always tested first.
    /// </summary>
    public int collectionBSlotIndex;
    public int[] collectionBItemCodes;
    public Texture2D[] collectionBAbsence;
    public Texture2D[] collectionBPresence;

    /// <summary>
    /// Slot and symbol sizes, held both as screen rates and in pixels. The symbol pixel sizes are
    /// the target that FormatSymbol scales every texture copy to.
    /// </summary>
    private float slotWidthRate;
    private float slotHeightRate;
    private float slotWidth;
    private float slotHeight;

    private int symbolWidth;
    private int symbolHeight;
    private float symbolWidthRate;
    private float symbolHeightRate;

    private GameObject inventorySymbolObject;
    private GUITexture inventorySymbolComponent;

    private GameObject separatorSymbolObject;
    private GUITexture separatorSymbolComponent;

    private GameObject[] itemSymbolObjects;
    private GUITexture[] itemSymbolComponents;

    private GameObject alertSymbolObject;
    private GUITexture alertSymbolComponent;

    /// <summary>
    /// Per-slot geometry. slotAreas are pixel rectangles whose y is the top edge, used for
    /// hit-testing. slotCenters and the anchors are viewport positions for placing GUITexture
    /// objects, each anchor being the top-left corner of the symbol or cursor box.
    /// </summary>
    private Rect[] slotAreas;
    private Vector3[] slotCenters;
    private Vector3[] symbolAnchors;

    /// <summary>
    /// Cloned and rescaled textures built by InitializeAllSymbolCopies. The assigned assets are
    /// never scaled themselves.
    /// </summary>
    private Texture2D closedInventoryCopy;
    private Texture2D openInventoryCopy;
    private Texture2D separatorCopy;
    private Texture2D[] itemAbsenceCopies;
    private Texture2D[] itemPresenceCopies;

    private ItemInventory itemInventory;
    /// <summary>
    /// chosenSlot is a strip index, or -1 for none. chosenItem is the item code of that slot, but
    /// only while the inventory holds the item; otherwise it is -1.
    /// </summary>
    private int chosenSlot;
    private int chosenItem;

    /// <summary>
    /// Eight cursor pieces form a frame in this order: top-left corner, top edge, top-right corner,
    /// left edge, right edge, bottom-left corner, bottom edge, bottom-right corner. The texture
    /// array and the pixelInset switch both follow this order.
    /// </summary>
    private GameObject[] cursorObjects;
    private GUITexture[] cursorComponents;
    private Texture2D[] cursorTextures;
    private float cursorWidthRate;
    private float cursorHeightRate;
    private float cursorWidth;
    private float cursorHeight;
    private Color cursorColor;
    private Vector3[] cursorAnchors;

    /// <summary>
    /// Two fixed slots (toggle and separator) plus one per itemCodeHash entry.
    /// </summary>
    private int totalSlots;

    /// <summary>
    /// alertAlpha cycles from 1 down to below 0 and back to 1. alertAdditionalSize grows in step
    /// with it and is reset at the same time.
    /// </summary>
    private bool alert;
    private Vector3 alertAnchor;
    private float alertSpeed;
    private float alertAlpha;
    private float alertAdditionalSize;
    
    private int screenProportionMode;

    private GameObject collectionBalloonObject;
    private BalloonGeneric collectionBalloonComponent;

    private int collectionRows;
    private int collectionColumns;
    private int collectionTotalSlots;
    /// <summary>
    /// False means the grid objects still need creating and texturing. Update does that once the
    /// collection balloon is open, then sets this flag.
    /// </summary>
    private bool collectionContentLoaded;

    private float collectionSlotFactor;
    private float collectionSlotWidthRate;
    private float collectionSlotHeightRate;
    private float collectionSlotWidth;
    private float collectionSlotHeight;

    private Rect[] collectionSlotAreas;
    private Vector3[] collectionSlotCenters;
    private Vector3[] collectionSymbolAnchors;
    private Vector3[] collectionCursorAnchors;

    private GameObject[] collectionSymbolObjects;
    private GUITexture[] collectionSymbolComponents;
    private GameObject[] collectionCursorObjects;
    private GUITexture[] collectionCursorComponents;

    private Texture2D[] collAAbsenceCopies;
    private Texture2D[] collAPresenceCopies;
    private Texture2D[] collBAbsenceCopies;
    private Texture2D[] collBPresenceCopies;
    private Texture2D[] collectionCursorTextures;
    private float collCursorWidthRate;
    private float collCursorHeightRate;
    private float collCursorWidth;
    private float collCursorHeight;
    private Color collCursorColor;
    /// <summary>
    /// The chosen grid cell, or -1 for none. Choosing a strip slot resets it, and nothing in this
    /// class reads collChosenItem.
    /// </summary>
    private int collChosenSlot;
    private int collChosenItem;

	/// <summary>
	/// Resets every cached reference and derives the collection settings from the inspector values
	/// before base.Awake runs. Cursor pixel sizes use the mode-0 rates until
	/// SetScreenProportionMode changes them.
	/// </summary>
	protected override void Awake () {
        slotWidthRate = 0.0f;
        slotHeightRate = 0.0f;
        slotWidth = 0.0f;
        slotHeight = 0.0f;
        symbolWidth = 0;
        symbolHeight = 0;
        symbolWidthRate = 0.0f;
        symbolHeightRate = 0.0f;

        inventorySymbolObject = null;
        inventorySymbolComponent = null;

        separatorSymbolObject = null;
        separatorSymbolComponent = null;

        itemSymbolObjects = null;
        itemSymbolComponents = null;

        alertSymbolObject = null;
        alertSymbolComponent = null;

        slotAreas = null;
        slotCenters = null;
        symbolAnchors = null;

        closedInventoryCopy = null;
        openInventoryCopy = null;
        separatorCopy = null;
        itemAbsenceCopies = null;
        itemPresenceCopies = null;

        itemInventory = null;
        chosenSlot = -1;
        chosenItem = -1;

        cursorObjects = null;
        cursorComponents = null;
        cursorTextures = null;
        cursorWidthRate = CURSOR_WIDTH_RATE_SN;
        cursorHeightRate = CURSOR_HEIGHT_RATE_SN;
        cursorWidth = cursorWidthRate*Screen.width;
        cursorHeight = cursorHeightRate*Screen.height;
        cursorColor = new Color(DEFAULT_CURSOR_COLOR_R, DEFAULT_CURSOR_COLOR_G, DEFAULT_CURSOR_COLOR_B, DEFAULT_CURSOR_COLOR_A);
        cursorAnchors = null;

        totalSlots = 0;

        alert = false;
        alertAnchor = Vector3.zero;
        alertSpeed = ALERT_ALPHA_SPEED;
        alertAlpha = 1.0f;
        alertAdditionalSize = 0.0f;

        screenProportionMode = 0;

        collectionBalloonObject = null;
        collectionBalloonComponent = null;

        // Clamping keeps collectionTotalSlots at least 1. For example, 0 rows and 4 columns gives
        // a 1 by 4 grid.
        collectionRows = collectionPageRows;
        if(collectionRows<1) {
            collectionRows = 1;
        }
        collectionColumns = collectionPageColumns;
        if(collectionColumns<1) {
            collectionColumns = 1;
        }
        collectionTotalSlots = collectionRows*collectionColumns;
        collectionContentLoaded = false;

        // A zero or negative factor would give empty or inverted collection cells, so it falls
        // back to 1, the strip slot size.
        collectionSlotFactor = collSlotDimensionFactor;
        if(collectionSlotFactor<=0.0f) {
            collectionSlotFactor = 1.0f;
        }
        collectionSlotWidthRate = 0.0f;
        collectionSlotHeightRate = 0.0f;
        collectionSlotWidth = 0.0f;
        collectionSlotHeight = 0.0f;

        collectionSlotAreas = null;
        collectionSlotCenters = null;
        collectionSymbolAnchors = null;
        collectionCursorAnchors = null;

        collectionSymbolObjects = null;
        collectionSymbolComponents = null;
        collectionCursorObjects = null;
        collectionCursorComponents = null;
        collAAbsenceCopies = null;
        collAPresenceCopies = null;
        collBAbsenceCopies = null;
        collBPresenceCopies = null;
        collectionCursorTextures = null;
        // Collection cursors are the strip cursor size scaled by the cell factor. With factor 2 on
        // a 1920 by 1080 screen, that is 0.1 × 1920 = 192 by 0.18 × 1080 = 194.4 pixels.
        collCursorWidthRate = CURSOR_WIDTH_RATE_SN*collectionSlotFactor;
        collCursorHeightRate = CURSOR_HEIGHT_RATE_SN*collectionSlotFactor;
        collCursorWidth = collCursorWidthRate*Screen.width;
        collCursorHeight = collCursorHeightRate*Screen.height;
        collCursorColor = new Color(DEFAULT_CURSOR_COLOR_R, DEFAULT_CURSOR_COLOR_G, DEFAULT_CURSOR_COLOR_B, DEFAULT_CURSOR_COLOR_A);
        collChosenSlot = -1;
        collChosenItem = -1;

        base.Awake();
    }

    /// <summary>
    /// Only has an effect before balloonSet is true, because the anchors built in
    /// SetBalloonProperties already use the cursor rates. Mode 1 picks the TT rates, mode 2 the PM
    /// rates, and anything else the SN rates.
    /// </summary>
    public void SetScreenProportionMode(int newProportionMode) {
        if(!balloonSet) {
            this.screenProportionMode = newProportionMode;
            switch(this.screenProportionMode) {
            case 0: default:
                cursorWidthRate = CURSOR_WIDTH_RATE_SN;
                cursorHeightRate = CURSOR_HEIGHT_RATE_SN;
                collCursorWidthRate = CURSOR_WIDTH_RATE_SN*collectionSlotFactor;
                collCursorHeightRate = CURSOR_HEIGHT_RATE_SN*collectionSlotFactor;
                break;
            case 1:
                cursorWidthRate = CURSOR_WIDTH_RATE_TT;
                cursorHeightRate = CURSOR_HEIGHT_RATE_TT;
                collCursorWidthRate = CURSOR_WIDTH_RATE_TT*collectionSlotFactor;
                collCursorHeightRate = CURSOR_HEIGHT_RATE_TT*collectionSlotFactor;
                break;
            case 2:
                cursorWidthRate = CURSOR_WIDTH_RATE_PM;
                cursorHeightRate = CURSOR_HEIGHT_RATE_PM;
                collCursorWidthRate = CURSOR_WIDTH_RATE_PM*collectionSlotFactor;
                collCursorHeightRate = CURSOR_HEIGHT_RATE_PM*collectionSlotFactor;
                break;
            }
            // Pixel sizes follow the current screen size. At 1920 by 1080, a 0.05 by 0.09 rate
            // gives 96 by 97.2 pixels.
            cursorWidth = cursorWidthRate*Screen.width;
            cursorHeight = cursorHeightRate*Screen.height;
            collCursorWidth = collCursorWidthRate*Screen.width;
            collCursorHeight = collCursorHeightRate*Screen.height;
        }
    }

    public override void SetExpandedRates(float expandedWidthRate, float expandedHeightRate) {
        // This class does not expand beyond the configured size, so this method should not be used.
    }

    /// <summary>
    /// Lays out the strip and the grid and then prepares the textures. The given width and height
    /// rates describe one strip slot, not the whole balloon, which is totalSlots slots wide.
    /// </summary>
    public override void SetBalloonProperties(Vector3 anchorRates, float widthRate, float heightRate, Color newColor, int newDecorationStyle = 0) {
        float balloonAnchorZ;
        float symbolCenterX;
        float symbolCenterY;
        float pixelX;
        float pixelY;
        float symbolAnchorZ;
        Vector3 collectionAnchorRates;
        float collectionWidthRate;
        float collectionHeightRate;
        int slotIndex;

        this.slotWidthRate = widthRate;
        this.slotHeightRate = heightRate;
        // Worked case: a slot width of 0.06 with a margin of 0.04 fails, because 0.08 exceeds
        // 0.06. The margin becomes 0.03 − 0.01 = 0.02, leaving a symbol width of 0.06 − 0.04 =
        // 0.02. The height check then uses the inherited BALLOON_TO_MARKER_RATE instead of 0.01.
        if(this.slotToContentRate*2.0f > this.slotWidthRate) {
            this.slotToContentRate = (this.slotWidthRate/2.0f) - 0.01f;
        }
        if(this.slotToContentRate*2.0f > this.slotHeightRate) {
            this.slotToContentRate = (this.slotHeightRate/2.0f) - BALLOON_TO_MARKER_RATE;
        }
        this.symbolWidthRate = this.slotWidthRate - 2.0f*this.slotToContentRate;
        this.symbolHeightRate = this.slotHeightRate - 2.0f*this.slotToContentRate;

        // For example, three item codes give 5 slots. With a slot width rate of 0.06, the large
        // balloon is 0.30 of the screen wide.
        totalSlots = 2;
        if(itemCodeHash!=null && itemCodeHash.Length>0) {
            totalSlots += itemCodeHash.Length;
        }
        balloonWidthRateLarge = totalSlots*widthRate;
        balloonHeightRateLarge = heightRate;

        // The large rates are written before this call, so the base class already holds the full
        // strip size. slotWidth, slotHeight and the symbol pixel sizes used below come from
        // SetPixelDimensions.
        base.SetBalloonProperties(anchorRates, widthRate, heightRate, newColor, newDecorationStyle);

        // Worked case: with slot rates of 0.06 by 0.105, factor 2, 2 rows and 3 columns, each cell
        // is 0.12 by 0.21. The grid is then 0.36 by 0.42, and its anchor is (0.5 − 0.18, 0.5 +
        // 0.21) = (0.32, 0.71), which centres it on screen.
        collectionSlotWidthRate = slotWidthRate*collectionSlotFactor;
        collectionSlotHeightRate = slotHeightRate*collectionSlotFactor;
        collectionWidthRate = collectionColumns*collectionSlotWidthRate;
        collectionHeightRate = collectionRows*collectionSlotHeightRate;
        collectionAnchorRates.x = 0.5f - (collectionWidthRate/2.0f);
        collectionAnchorRates.y = 0.5f + (collectionHeightRate/2.0f);
        collectionAnchorRates.z = anchorRates.z;
        // The collection balloon is created only once. Later calls reuse it and just pass it the
        // new properties.
        if(collectionBalloonModel!=null) {
            if(collectionBalloonObject==null) {
                collectionBalloonObject = Instantiate(collectionBalloonModel, Vector3.zero, Quaternion.identity) as GameObject;
            }
            if(collectionBalloonObject!=null && collectionBalloonComponent==null) {
                collectionBalloonComponent = collectionBalloonObject.GetComponent<BalloonGeneric>();
            }
            if(collectionBalloonComponent!=null) {
                collectionBalloonComponent.SetBalloonProperties(collectionAnchorRates, collectionWidthRate, collectionHeightRate, newColor, newDecorationStyle);
            }
        }

        // Every strip slot shares the same top pixel row and centre height, and the symbols sit
        // 0.05 in front of the balloon's z.
        pixelY = anchorRates.y*Screen.height;
        symbolCenterY = anchorRates.y - 0.5f*slotHeightRate;
        symbolAnchorZ = anchorRates.z + 0.05f;
        this.slotAreas = new Rect[totalSlots];
        this.slotCenters = new Vector3[totalSlots];
        this.symbolAnchors = new Vector3[totalSlots];
        this.cursorAnchors = new Vector3[totalSlots];
        // Worked case at 1920 by 1080 with anchor (0.08, 0.92) and slot rates of 0.06 by 0.105,
        // for slot 2. The left edge is (0.08 + 0.12) × 1920 = 384 pixels and the top is 993.6
        // pixels. The centre is (0.08 + 2.5 × 0.06, 0.92 − 0.0525) = (0.23, 0.8675).
        for(int slot = 0; slot<totalSlots; slot++) {
            pixelX = (anchorRates.x + slot*slotWidthRate)*Screen.width;
            this.slotAreas[slot] = new Rect(pixelX, pixelY, slotWidth, slotHeight);
            symbolCenterX = anchorRates.x + (slot + 0.5f)*slotWidthRate;
            this.slotCenters[slot] = new Vector3(symbolCenterX, symbolCenterY, symbolAnchorZ);
            this.symbolAnchors[slot] = new Vector3(symbolCenterX - symbolWidthRate/2.0f, symbolCenterY + symbolHeightRate/2.0f, symbolAnchorZ);
            // Cursor anchors sit a further 0.05 in front, so the frame layers over the symbol. The
            // offsets are half the cursor box, which centres that box on the slot.
            this.cursorAnchors[slot] = new Vector3(symbolCenterX - cursorWidthRate/2.0f, symbolCenterY + cursorHeightRate/2.0f, symbolAnchorZ + 0.05f);
        }

        collectionSlotWidth = collectionSlotWidthRate*Screen.width;
        collectionSlotHeight = collectionSlotHeightRate*Screen.height;
        if(collectionTotalSlots>0) {
            collectionSlotAreas = new Rect[collectionTotalSlots];
            collectionSlotCenters = new Vector3[collectionTotalSlots];
            collectionSymbolAnchors = new Vector3[collectionTotalSlots];
            collectionCursorAnchors = new Vector3[collectionTotalSlots];
            // Cells are stored row by row, so row 1, column 2 of a 3-column grid is index 5. In
            // the example above, its top-left pixel is (0.56 × width, 0.5 × height) and its centre
            // is (0.62, 0.395).
            for(int row = 0; row<collectionRows; row++) {
                pixelY = (collectionAnchorRates.y - row*collectionSlotHeightRate)*Screen.height;
                symbolCenterY = collectionAnchorRates.y - (row + 0.5f)*collectionSlotHeightRate;
                for(int column = 0; column<collectionColumns; column++) {
                    pixelX = (collectionAnchorRates.x + column*collectionSlotWidthRate)*Screen.width;
                    slotIndex = row*collectionColumns + column;
                    collectionSlotAreas[slotIndex] = new Rect(pixelX, pixelY, collectionSlotWidth, collectionSlotHeight);
                    symbolCenterX = collectionAnchorRates.x + (column + 0.5f)*collectionSlotWidthRate;
                    collectionSlotCenters[slotIndex] = new Vector3(symbolCenterX, symbolCenterY, symbolAnchorZ);
                    // Collection symbols are anchored with the strip symbol size, not the cell
                    // size, because FormatSymbol scales the collection copies to that same size.
                    // Each symbol therefore sits centred in a larger cell.
                    collectionSymbolAnchors[slotIndex] = new Vector3(symbolCenterX - symbolWidthRate/2.0f, symbolCenterY + symbolHeightRate/2.0f, symbolAnchorZ);
                    collectionCursorAnchors[slotIndex] = new Vector3(symbolCenterX - collCursorWidthRate/2.0f, symbolCenterY + collCursorHeightRate/2.0f, symbolAnchorZ + 0.05f);
                }
            }
        }

        // Copies must exist before the closed symbol is textured, and that symbol's object must
        // exist before SetClosedInventoryTextures can reach its component.
        InitializeAllSymbolCopies();
        CreateClosedInventoryObjects();
        SetClosedInventoryTextures();
    }

    /// <summary>
    /// Pixel sizes are truncated to whole pixels. For example, a 0.02 symbol rate on a
    /// 1920-pixel-wide screen gives 38.4, which becomes 38.
    /// </summary>
    protected override void SetPixelDimensions() {
        base.SetPixelDimensions();
        slotWidth = minBalloonRect.width;
        slotHeight = minBalloonRect.height;
        symbolWidth = (int)(Screen.width*symbolWidthRate);
        symbolHeight = (int)(Screen.height*symbolHeightRate);
    }

    /// <summary>
    /// Clones each assigned texture and scales the clone to the symbol pixel size, so that every
    /// GUITexture shows a symbol of the same size. Single textures and cursor sets are built only
    /// while their copy is null. Item and collection copies are cloned again into the existing
    /// arrays on every call.
    /// </summary>
    private void InitializeAllSymbolCopies() {
        Texture2D originalSymbol;
        Texture2D symbolCopy;
        int itemCodeCount;

        if(balloonSet) {
            if(closedInventoryCopy==null && closedInventorySymbol!=null) {
                closedInventoryCopy = Instantiate<Texture2D>(closedInventorySymbol);
                FormatSymbol(closedInventoryCopy);
            }

            if(openInventoryCopy==null && openInventorySymbol!=null) {
                openInventoryCopy = Instantiate<Texture2D>(openInventorySymbol);
                FormatSymbol(openInventoryCopy);
            }

            if(separatorCopy==null && separatorSymbol!=null) {
                separatorCopy = Instantiate<Texture2D>(separatorSymbol);
                FormatSymbol(separatorCopy);
            }

            // Runs only when all three arrays exist. The copy arrays take itemCodeHash's length,
            // so shorter texture arrays leave null entries at the end.
            if(itemCodeHash!=null && itemAbsenceSymbols!=null && itemPresenceSymbols!=null) {
                itemCodeCount = itemCodeHash.Length;
                if(itemCodeCount>0) {
                    if(itemAbsenceCopies==null) {
                        itemAbsenceCopies = new Texture2D[itemCodeCount];
                    }
                    if(itemPresenceCopies==null)  {
                        itemPresenceCopies = new Texture2D[itemCodeCount];
                    }
                }

                for(int codeIndex = 0; codeIndex<itemCodeCount; codeIndex++) {
                    itemAbsenceCopies[codeIndex] = null;
                    if(itemAbsenceSymbols.Length>codeIndex) {
                        originalSymbol = itemAbsenceSymbols[codeIndex];
                        if(originalSymbol!=null) {
                            symbolCopy = Instantiate<Texture2D>(originalSymbol);
                            FormatSymbol(symbolCopy);
                            itemAbsenceCopies[codeIndex] = symbolCopy;
                        }
                    }

                    itemPresenceCopies[codeIndex] = null;
                    if(itemPresenceSymbols.Length>codeIndex) {
                        originalSymbol = itemPresenceSymbols[codeIndex];
                        if(originalSymbol!=null) {
                            symbolCopy = Instantiate<Texture2D>(originalSymbol);
                            FormatSymbol(symbolCopy);
                            itemPresenceCopies[codeIndex] = symbolCopy;
                        }
                    }
                }
            }

            // The eight cursor textures are created in the frame order used by the pixelInset
            // switch, so the corner and margin pieces alternate as listed.
            if(cursorTextures==null) {
                cursorTextures = new Texture2D[8];
                cursorTextures[0] = BalloonDecorator.CreateCornerCursor(0, cursorColor);
                cursorTextures[1] = BalloonDecorator.CreateMarginCursor(0, cursorColor);
                cursorTextures[2] = BalloonDecorator.CreateCornerCursor(1, cursorColor);
                cursorTextures[3] = BalloonDecorator.CreateMarginCursor(1, cursorColor);
                cursorTextures[4] = BalloonDecorator.CreateMarginCursor(2, cursorColor);
                cursorTextures[5] = BalloonDecorator.CreateCornerCursor(2, cursorColor);
                cursorTextures[6] = BalloonDecorator.CreateMarginCursor(3, cursorColor);
                cursorTextures[7] = BalloonDecorator.CreateCornerCursor(3, cursorColor);
            }

            // Collection A and B follow the same rules as the strip items. The item-code array
            // sets the copy length, and a missing texture gives a null entry.
            if(collectionAItemCodes!=null && collectionAAbsence!=null && collectionAPresence!=null) {
                itemCodeCount = collectionAItemCodes.Length;
                if(itemCodeCount>0) {
                    if(collAAbsenceCopies==null) {
                        collAAbsenceCopies = new Texture2D[itemCodeCount];
                    }
                    if(collAPresenceCopies==null)  {
                        collAPresenceCopies = new Texture2D[itemCodeCount];
                    }
                }

                for(int codeIndex = 0; codeIndex<itemCodeCount; codeIndex++) {
                    collAAbsenceCopies[codeIndex] = null;
                    if(collectionAAbsence.Length>codeIndex) {
                        originalSymbol = collectionAAbsence[codeIndex];
                        if(originalSymbol!=null) {
                            symbolCopy = Instantiate<Texture2D>(originalSymbol);
                            FormatSymbol(symbolCopy);
                            collAAbsenceCopies[codeIndex] = symbolCopy;
                        }
                    }

                    collAPresenceCopies[codeIndex] = null;
                    if(collectionAPresence.Length>codeIndex) {
                        originalSymbol = collectionAPresence[codeIndex];
                        if(originalSymbol!=null) {
                            symbolCopy = Instantiate<Texture2D>(originalSymbol);
                            FormatSymbol(symbolCopy);
                            collAPresenceCopies[codeIndex] = symbolCopy;
                        }
                    }
                }
            }

            if(collectionBItemCodes!=null && collectionBAbsence!=null && collectionBPresence!=null) {
                itemCodeCount = collectionBItemCodes.Length;
                if(itemCodeCount>0) {
                    if(collBAbsenceCopies==null) {
                        collBAbsenceCopies = new Texture2D[itemCodeCount];
                    }
                    if(collBPresenceCopies==null)  {
                        collBPresenceCopies = new Texture2D[itemCodeCount];
                    }
                }

                for(int codeIndex = 0; codeIndex<itemCodeCount; codeIndex++) {
                    collBAbsenceCopies[codeIndex] = null;
                    if(collectionBAbsence.Length>codeIndex) {
                        originalSymbol = collectionBAbsence[codeIndex];
                        if(originalSymbol!=null) {
                            symbolCopy = Instantiate<Texture2D>(originalSymbol);
                            FormatSymbol(symbolCopy);
                            collBAbsenceCopies[codeIndex] = symbolCopy;
                        }
                    }

                    collBPresenceCopies[codeIndex] = null;
                    if(collectionBPresence.Length>codeIndex) {
                        originalSymbol = collectionBPresence[codeIndex];
                        if(originalSymbol!=null) {
                            symbolCopy = Instantiate<Texture2D>(originalSymbol);
                            FormatSymbol(symbolCopy);
                            collBPresenceCopies[codeIndex] = symbolCopy;
                        }
                    }
                }
            }

            // A separate cursor set, built from collCursorColor, is kept for the grid. That colour
            // currently equals the strip cursor colour.
            if(collectionCursorTextures==null) {
                collectionCursorTextures = new Texture2D[8];
                collectionCursorTextures[0] = BalloonDecorator.CreateCornerCursor(0, collCursorColor);
                collectionCursorTextures[1] = BalloonDecorator.CreateMarginCursor(0, collCursorColor);
                collectionCursorTextures[2] = BalloonDecorator.CreateCornerCursor(1, collCursorColor);
                collectionCursorTextures[3] = BalloonDecorator.CreateMarginCursor(1, collCursorColor);
                collectionCursorTextures[4] = BalloonDecorator.CreateMarginCursor(2, collCursorColor);
                collectionCursorTextures[5] = BalloonDecorator.CreateCornerCursor(2, collCursorColor);
                collectionCursorTextures[6] = BalloonDecorator.CreateMarginCursor(3, collCursorColor);
                collectionCursorTextures[7] = BalloonDecorator.CreateCornerCursor(3, collCursorColor);
            }
        }
    }

    /// <summary>
    /// Created once and kept across opening and closing, because this symbol shows in both states.
    /// It is placed at anchor 0, or at the origin when no anchors exist yet.
    /// </summary>
    private void CreateClosedInventoryObjects() {
        Vector3 anchor;

        anchor = default(Vector3);
        if(inventorySymbolObject==null && textureObjectModel!=null) {
            if(symbolAnchors!=null && symbolAnchors.Length>0) {
                anchor = symbolAnchors[0];
            }
            inventorySymbolObject = Instantiate(textureObjectModel, anchor, Quaternion.identity) as GameObject;
            inventorySymbolComponent = inventorySymbolObject.GetComponent<GUITexture>();
        }
    }

    /// <summary>
    /// Builds the objects that only exist while the balloon is open: the separator in slot 1, one
    /// symbol per item code in slots 2 and up, and eight cursor pieces. Each group is created only
    /// while its array is null, so repeated calls do not duplicate them.
    /// </summary>
    private void CreateOpenInventoryObjects() {
        Vector3 anchor;

        anchor = default(Vector3);
        GameObject symbolObject = null;
        GUITexture symbolComponent = null;
        GameObject cursorObject = null;
        GUITexture cursorComponent = null;
        Texture2D cursorTexture = null;
        // Makes sure the toggle symbol exists even if SetBalloonProperties could not create it.
        CreateClosedInventoryObjects();
        if(separatorSymbolObject==null && textureObjectModel!=null) {
            if(symbolAnchors!=null && symbolAnchors.Length>1) {
                anchor = symbolAnchors[1];
            }
            separatorSymbolObject = Instantiate(textureObjectModel, anchor, Quaternion.identity) as GameObject;
            separatorSymbolComponent = separatorSymbolObject.GetComponent<GUITexture>();            
        }

        if(textureObjectModel!=null && itemCodeHash!=null && itemCodeHash.Length>0) {
            if(itemSymbolObjects==null) {
                itemSymbolObjects = new GameObject[itemCodeHash.Length];
            }
            if(itemSymbolComponents==null) {
                itemSymbolComponents = new GUITexture[itemCodeHash.Length];
            }

            for(int codeIndex = 0; codeIndex<itemCodeHash.Length; codeIndex++) {
                // If the anchor array is too short, the previous anchor is reused, so extra
                // symbols stack on the last known position.
                if(symbolAnchors!=null && symbolAnchors.Length>codeIndex + 2) {
                    anchor = symbolAnchors[codeIndex + 2];
                }
                symbolObject = Instantiate(textureObjectModel, anchor, Quaternion.identity) as GameObject;
                itemSymbolObjects[codeIndex] = symbolObject;
                symbolComponent = symbolObject.GetComponent<GUITexture>();
                itemSymbolComponents[codeIndex] = symbolComponent;
            }
        }

        // The cursor pieces are created at the origin with only a pixelInset. They get their
        // position and texture on the first ChooseSlot, so no frame is visible until a slot is
        // chosen.
        if(textureObjectModel!=null && cursorObjects==null && cursorTextures!=null) {
            cursorObjects = new GameObject[8];
            cursorComponents = new GUITexture[8];
            for(int cursorIndex = 0; cursorIndex<8; cursorIndex++) {
                cursorObject = Instantiate(textureObjectModel, Vector3.zero, Quaternion.identity) as GameObject;
                cursorObjects[cursorIndex] = cursorObject;
                cursorComponent = cursorObject.GetComponent<GUITexture>();
                cursorComponents[cursorIndex] = cursorComponent;
            }

            if(cursorComponents.Length>=cursorTextures.Length) {
                for(int cursorIndex = 0; cursorIndex<cursorTextures.Length; cursorIndex++) {
                    cursorComponent = cursorComponents[cursorIndex];
                    cursorTexture = cursorTextures[cursorIndex];
                    if(cursorComponent!=null && cursorTexture!=null) {
                        // Insets are relative to the cursor anchor, with y up. Row 0 sits above
                        // the box (y 0 upward), row 3 and 4 span the box height downward, and rows
                        // 5 to 7 sit below it. Corner pieces sit left of x 0 or right of
                        // cursorWidth.
                        switch(cursorIndex) {
                        case 0:
                            cursorComponent.pixelInset = new Rect(-cursorTexture.width, 0.0f, cursorTexture.width, cursorTexture.height);
                            break;
                        case 1:
                            cursorComponent.pixelInset = new Rect(0.0f, 0.0f, cursorWidth, cursorTexture.height);
                            break;
                        case 2:
                            cursorComponent.pixelInset = new Rect(cursorWidth, 0.0f, cursorTexture.width, cursorTexture.height);
                            break;
                        case 3:
                            cursorComponent.pixelInset = new Rect(-cursorTexture.width, -cursorHeight, cursorTexture.width, cursorHeight);
                            break;
                        case 4:
                            cursorComponent.pixelInset = new Rect(cursorWidth, -cursorHeight, cursorTexture.width, cursorHeight);
                            break;
                        case 5:
                            cursorComponent.pixelInset = new Rect(-cursorTexture.width, -1.0f*(cursorHeight + cursorTexture.height), cursorTexture.width, cursorTexture.height);
                            break;
                        case 6:
                            cursorComponent.pixelInset = new Rect(0.0f, -1.0f*(cursorHeight + cursorTexture.height), cursorWidth, cursorTexture.height);
                            break;
                        case 7:
                            cursorComponent.pixelInset = new Rect(cursorWidth, -1.0f*(cursorHeight + cursorTexture.height), cursorTexture.width, cursorTexture.height);
                            break;
                        default:
                            cursorComponent.pixelInset = new Rect(0.0f, 0.0f, cursorTexture.width, cursorTexture.height);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Detaches textures and destroys every object created by CreateOpenInventoryObjects, then
    /// nulls the arrays so that the next opening rebuilds them. The inventory symbol and all
    /// texture copies are kept.
    /// </summary>
    private void DestroyOpenInventoryObjects() {
        GUITexture symbolComponent;
        GameObject symbolObject;

        symbolComponent = null;
        symbolObject = null;
        // Each texture reference is cleared before its object is destroyed, and each slot is
        // nulled, so no stale component is used afterwards.
        if(separatorSymbolComponent!=null) {
            separatorSymbolComponent.texture = null;
            separatorSymbolComponent = null;
        }
        if(separatorSymbolObject!=null) {
            Destroy(separatorSymbolObject);
            separatorSymbolObject = null;
        }

        if(itemSymbolComponents!=null) {
            for(int i = 0; i<itemSymbolComponents.Length; i++) {
                symbolComponent = itemSymbolComponents[i];
                if(symbolComponent!=null) {
                    symbolComponent.texture = null;
                    itemSymbolComponents[i] = null;
                }
            }
            itemSymbolComponents = null;
        }
        if(itemSymbolObjects!=null) {
            for(int i = 0; i<itemSymbolObjects.Length; i++) {
                symbolObject = itemSymbolObjects[i];
                if(symbolObject!=null) {
                    Destroy(symbolObject);
                    itemSymbolObjects[i] = null;
                }
            }
            itemSymbolObjects = null;
        }

        if(cursorComponents!=null) {
            for(int cursorIndex = 0; cursorIndex<cursorComponents.Length; cursorIndex++) {
                symbolComponent = cursorComponents[cursorIndex];
                if(symbolComponent!=null) {
                    symbolComponent.texture = null;
                    cursorComponents[cursorIndex] = null;
                }
            }
            cursorComponents = null;
        }
        if(cursorObjects!=null) {
            for(int cursorIndex = 0; cursorIndex<cursorObjects.Length; cursorIndex++) {
                symbolObject = cursorObjects[cursorIndex];
                if(symbolObject!=null) {
                    Destroy(symbolObject);
                    cursorObjects[cursorIndex] = null;
                }
            }
            cursorObjects = null;
        }
}

    /// <summary>
    /// The inset (0, −h, w, h) hangs the texture below and to the right of the object's position,
    /// matching how symbolAnchors store the top-left corner of each symbol.
    /// </summary>
    private void SetClosedInventoryTextures() {
        if(inventorySymbolComponent!=null && closedInventoryCopy!=null) {
            inventorySymbolComponent.pixelInset = new Rect(0.0f, -1.0f*closedInventoryCopy.height, closedInventoryCopy.width, closedInventoryCopy.height);
            inventorySymbolComponent.texture = closedInventoryCopy;
        }
    }

    /// <summary>
    /// Textures the open strip. Each item slot gets its presence copy when ItemInventory.HasItem
    /// reports the code, and its absence copy otherwise. A slot with no copy has its texture
    /// removed.
    /// </summary>
    private void SetOpenInventoryTextures() {
        GUITexture symbolComponent;
        Texture2D symbolCopy;
        bool itemPresent;
        int itemCode;

        symbolComponent = null;
        symbolCopy = null;
        itemPresent = false;
        itemCode = -1;

        if(inventorySymbolComponent!=null && openInventoryCopy!=null) {
            inventorySymbolComponent.pixelInset = new Rect(0.0f, -1.0f*openInventoryCopy.height, openInventoryCopy.width, openInventoryCopy.height);
            inventorySymbolComponent.texture = openInventoryCopy;
        }
        if(separatorSymbolComponent!=null && separatorCopy!=null) {
            separatorSymbolComponent.pixelInset = new Rect(0.0f, -1.0f*separatorCopy.height, separatorCopy.width, separatorCopy.height);
            separatorSymbolComponent.texture = separatorCopy;
        }
        if(itemSymbolComponents!=null) {
            for(int i = 0; i<itemSymbolComponents.Length; i++) {
                symbolComponent = itemSymbolComponents[i];
                if(symbolComponent!=null) {
                    symbolCopy = null;
                    itemPresent = false;
                    // With no inventory attached, every item counts as absent and shows its
                    // absence symbol.
                    if(itemInventory!=null && itemCodeHash!=null) {
                        itemCode = itemCodeHash[i];
                        itemPresent = itemInventory.HasItem(itemCode);
                    }
                    if(!itemPresent && itemAbsenceCopies!=null) {
                        if(itemAbsenceCopies.Length>i) {
                            symbolCopy = itemAbsenceCopies[i];
                        }
                    } else if(itemPresent && itemPresenceCopies!=null) {
                        if(itemPresenceCopies.Length>i) {
                            symbolCopy = itemPresenceCopies[i];
                        }
                    }

                    // Removing the texture keeps a slot blank when its copy is missing, instead of
                    // leaving an earlier image.
                    if(symbolCopy==null) {
                        symbolComponent.texture = null;
                    } else {
                        symbolComponent.pixelInset = new Rect(0.0f, -1.0f*symbolCopy.height, symbolCopy.width, symbolCopy.height);
                        symbolComponent.texture = symbolCopy;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scales the texture to symbolWidth by symbolHeight only when either side differs, and passes
    /// it to TextureScaleNoMutex.Bilinear. A null texture is ignored. Callers pass only clones, so
    /// the assigned assets stay as they were.
    /// </summary>
    private void FormatSymbol(Texture2D unformattedSymbol) {
        int scaledWidth;
        int scaledHeight;
        bool mustScale;

        scaledWidth = 1;
        scaledHeight = 1;
        mustScale = false;

        if(unformattedSymbol!=null) {
            scaledWidth = unformattedSymbol.width;
            if(scaledWidth!=this.symbolWidth) {
                scaledWidth= this.symbolWidth;
                mustScale = true;
            }
            scaledHeight = unformattedSymbol.height;
            if(scaledHeight!=this.symbolHeight) {
                scaledHeight = this.symbolHeight;
                mustScale = true;
            }
            if(mustScale) {
                TextureScaleNoMutex.Bilinear(unformattedSymbol, scaledWidth, scaledHeight);
            }
        }
    }

    /// <summary>
    /// Opening order: the objects must exist before SetOpenInventoryTextures can find their
    /// components. The base fill runs last.
    /// </summary>
    protected override void FillBalloon() {
        CreateOpenInventoryObjects();
        SetOpenInventoryTextures();
        base.FillBalloon();
    }

    /// <summary>
    /// Clears the choice first, so that UpdateCollectionDisplay closes the collection. Only then
    /// are the open-state objects destroyed and the closed symbol restored. The base is always
    /// passed true, whatever the caller asked for.
    /// </summary>
    protected override void EmptyBalloon(bool immediately = false) {
        chosenSlot = -1;
        chosenItem = -1;
        UpdateCollectionDisplay();
        DestroyOpenInventoryObjects();
        SetClosedInventoryTextures();
        base.EmptyBalloon(true);
    }

    /// <summary>
    /// Disables every GUITexture this class owns, including the alert and the collection grid, and
    /// hides the collection balloon before the base. The balloonHidden check makes a second call do
    /// nothing.
    /// </summary>
    public override void Hide() {
        GUITexture symbolComponent;

        symbolComponent = null;
        if(balloonSet && !balloonHidden) {
            if(inventorySymbolComponent!=null) {
                inventorySymbolComponent.enabled = false;
            }
            if(separatorSymbolComponent!=null) {
                separatorSymbolComponent.enabled = false;
            }
            if(alertSymbolComponent!=null) {
                alertSymbolComponent.enabled = false;
            }
            if(itemSymbolComponents!=null) {
                for(int i = 0; i<itemSymbolComponents.Length; i++) {
                    symbolComponent = itemSymbolComponents[i];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = false;
                    }
                }
            }
            if(cursorComponents!=null) {
                for(int cursorIndex = 0; cursorIndex<cursorComponents.Length; cursorIndex++) {
                    symbolComponent = cursorComponents[cursorIndex];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = false;
                    }
                }
            }

            if(collectionBalloonComponent!=null) {
                collectionBalloonComponent.Hide();
            }
            if(collectionSymbolComponents!=null) {
                for(int objectIndex = 0; objectIndex<collectionSymbolComponents.Length; objectIndex++) {
                    symbolComponent = collectionSymbolComponents[objectIndex];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = false;
                    }
                }
            }
            if(collectionCursorComponents!=null) {
                for(int objectIndex = 0; objectIndex<collectionCursorComponents.Length; objectIndex++) {
                    symbolComponent = collectionCursorComponents[objectIndex];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = false;
                    }
                }
            }

            base.Hide();
        }
    }

    /// <summary>
    /// The mirror of Hide. It re-enables the same components and shows the collection balloon, but
    /// only when the balloon is set and currently hidden.
    /// </summary>
    public override void Show() {
        GUITexture symbolComponent;

        symbolComponent = null;
        if(balloonSet && balloonHidden) {
            if(inventorySymbolComponent!=null) {
                inventorySymbolComponent.enabled = true;
            }
            if(separatorSymbolComponent!=null) {
                separatorSymbolComponent.enabled = true;
            }
            if(alertSymbolComponent!=null) {
                alertSymbolComponent.enabled = true;
            }
            if(itemSymbolComponents!=null) {
                for(int i = 0; i<itemSymbolComponents.Length; i++) {
                    symbolComponent = itemSymbolComponents[i];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = true;
                    }
                }
            }
            if(cursorComponents!=null) {
                for(int cursorIndex = 0; cursorIndex<cursorComponents.Length; cursorIndex++) {
                    symbolComponent = cursorComponents[cursorIndex];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = true;
                    }
                }
            }

            if(collectionBalloonComponent!=null) {
                collectionBalloonComponent.Show();
            }
            if(collectionSymbolComponents!=null) {
                for(int objectIndex = 0; objectIndex<collectionSymbolComponents.Length; objectIndex++) {
                    symbolComponent = collectionSymbolComponents[objectIndex];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = true;
                    }
                }
            }
            if(collectionCursorComponents!=null) {
                for(int objectIndex = 0; objectIndex<collectionCursorComponents.Length; objectIndex++) {
                    symbolComponent = collectionCursorComponents[objectIndex];
                    if(symbolComponent!=null) {
                        symbolComponent.enabled = true;
                    }
                }
            }

            base.Show();
        }
    }

    /// <summary>
    /// Marks the base frame pieces, the inventory symbol, the alert and the collection balloon with
    /// DontDestroyOnLoad. The separator, item, cursor and collection grid objects are not marked,
    /// so a scene load removes them like other scene objects.
    /// </summary>
    public void PreserveInnerObjects() {
        if(textureObject!=null) {
            DontDestroyOnLoad(textureObject);
        }
        if(cornerTopLeftObject!=null) {
            DontDestroyOnLoad(cornerTopLeftObject);
        }
        if(cornerTopRightObject!=null) {
            DontDestroyOnLoad(cornerTopRightObject);
        }
        if(cornerBottomLeftObject!=null) {
            DontDestroyOnLoad(cornerBottomLeftObject);
        }
        if(cornerBottomRightObject!=null) {
            DontDestroyOnLoad(cornerBottomRightObject);
        }
        if(marginTopObject!=null) {
            DontDestroyOnLoad(marginTopObject);
        }
        if(marginBottomObject!=null) {
            DontDestroyOnLoad(marginBottomObject);
        }
        if(marginLeftObject!=null) {
            DontDestroyOnLoad(marginLeftObject);
        }
        if(marginRightObject!=null) {
            DontDestroyOnLoad(marginRightObject);
        }
        if(inventorySymbolObject!=null) {
            DontDestroyOnLoad(inventorySymbolObject);
        }
        if(alertSymbolObject!=null) {
            DontDestroyOnLoad(alertSymbolObject);
        }
        if(collectionBalloonObject!=null) {
            DontDestroyOnLoad(collectionBalloonObject);
        }
    }

    /// <summary>
    /// Every code, known or not, returns the upper-left anchor (0.08, 0.92).
    /// </summary>
    public static Vector2 GetAnchorRatesSuggestion(int areaSuggestionCode) {
        Vector2 anchorRates = Vector2.zero;

        switch(areaSuggestionCode) {
        case AREA_SUGGESTION_UPPER_LEFT: default:
            anchorRates.x = UPPER_LEFT_X_RATE;
            anchorRates.y = UPPER_LEFT_Y_RATE;
            break;
        }

        return anchorRates;
    }

    /// <summary>
    /// Depends on the current screenProportionMode, so call it after SetScreenProportionMode to get
    /// the matching slot size.
    /// </summary>
    public Vector2 GetAreaRatesSuggestion() {
        Vector2 rates = Vector2.zero;

        switch(screenProportionMode) {
        case 0: default:
            rates.x = UPPER_LEFT_WIDTH_RATE_SN;
            rates.y = UPPER_LEFT_HEIGHT_RATE_SN;
            break;
        case 1:
            rates.x = UPPER_LEFT_WIDTH_RATE_TT;
            rates.y = UPPER_LEFT_HEIGHT_RATE_TT;
            break;
        case 2:
            rates.x = UPPER_LEFT_WIDTH_RATE_PM;
            rates.y = UPPER_LEFT_HEIGHT_RATE_PM;
            break;
        }

        return rates;
    }

    /// <summary>
    /// Returns opaque half-intensity green, built from the DEFAULT_BALLOON_COLOR constants.
    /// </summary>
    public static Color GetColorSuggestion() {
        Color color = new Color();
        color = new Color(DEFAULT_BALLOON_COLOR_R, DEFAULT_BALLOON_COLOR_G, DEFAULT_BALLOON_COLOR_B, DEFAULT_BALLOON_COLOR_A);
        return color;
    }

    /// <summary>
    /// Returns true whenever the click lands inside the strip balloon or the collection balloon,
    /// even when it misses every slot, so the caller can treat the click as used. The strip is
    /// tested before the collection.
    /// </summary>
    public bool ReactToLeftClick() {
        int clickedSlot;

        clickedSlot = -1;
        if(!balloonHidden) {
            if(ContainsMouse()) {
                clickedSlot = this.GetMouseCurrentSlot();
                // Slot 0 toggles opening and closing. Slot 1, the separator, is ignored. Any
                // higher slot becomes the chosen item slot.
                if(clickedSlot>-1 && clickedSlot!=1) {
                    Debug.Log(("Debug : BalloonInventory : clicked at slot " + clickedSlot + " of inventory."));
                    if(clickedSlot==0) {
                        ActivateTrigger();
                    } else {
                        ChooseSlot(clickedSlot);
                    }
                }
                return true;
            } else if(collectionBalloonComponent!=null && collectionBalloonComponent.ContainsMouse()) {
                clickedSlot = this.GetMouseCurrentCollectionSlot();
                if(clickedSlot>-1) {
                    Debug.Log(("Debug : BalloonInventory : clicked at collection slot " + clickedSlot + " of inventory."));
                    ChooseCollectionSlot(clickedSlot);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first strip slot whose pixel rectangle holds the mouse, or -1 when none does.
    /// Returns -1 before layout. Each rectangle's y is its top edge, so a hit lies between y −
    /// height and y.
    /// </summary>
    public int GetMouseCurrentSlot() {
        float mouseX;
        float mouseY;
        Rect slotArea;

        mouseX = 0.0f;
        mouseY = 0.0f;
        slotArea = default(Rect);

        if(balloonSet && slotAreas!=null) {
            mouseX = Input.mousePosition.x;
            mouseY = Input.mousePosition.y;
            for(int slot = 0; slot<slotAreas.Length; slot++) {
                slotArea = slotAreas[slot];
                // Worked case: for a slot at x 150 and top 990 that is 115 by 113 pixels, the
                // mouse at (200, 950) hits, since 150 ≤ 200 ≤ 265 and 877 ≤ 950 ≤ 990.
                if(mouseX>=slotArea.x && mouseX<=slotArea.x + slotArea.width && mouseY<=slotArea.y && mouseY>=slotArea.y - slotArea.height) {
                    return slot;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Same test as GetMouseCurrentSlot, run over the grid cells. The result is a row-major cell
    /// index.
    /// </summary>
    public int GetMouseCurrentCollectionSlot() {
        float mouseX;
        float mouseY;
        Rect slotArea;

        mouseX = 0.0f;
        mouseY = 0.0f;
        slotArea = default(Rect);

        if(balloonSet && collectionSlotAreas!=null) {
            mouseX = Input.mousePosition.x;
            mouseY = Input.mousePosition.y;
            for(int slot = 0; slot<collectionSlotAreas.Length; slot++) {
                slotArea = collectionSlotAreas[slot];
                if(mouseX>=slotArea.x && mouseX<=slotArea.x + slotArea.width && mouseY<=slotArea.y && mouseY>=slotArea.y - slotArea.height) {
                    return slot;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// While the balloon is open or opening, a toggle click shrinks it. Otherwise the click clears
    /// any alert and then expands the balloon.
    /// </summary>
    private void ActivateTrigger() {
        if(balloonOpen || balloonOpening) {
            StartBalloonShrinking();
        } else {
            DeactivateAlert();
            StartBalloonExpansion();
        }
    }

    /// <summary>
    /// Records the chosen strip slot and, when the inventory holds that slot's item, its item code.
    /// It then moves all eight cursor pieces to the slot and opens or closes the collection to
    /// match. Out-of-range slots change nothing.
    /// </summary>
    private void ChooseSlot(int newChosenSlot) {
        int chosenSlotIndex;
        int chosenItemIndex;
        Vector3 anchor;
        GameObject cursorObject;
        GUITexture cursorComponent;

        chosenSlotIndex = -1;
        chosenItemIndex = -1;
        anchor = default(Vector3);
        cursorObject = null;
        cursorComponent = null;

        if(newChosenSlot>-1 && newChosenSlot<totalSlots) {
            chosenSlot = newChosenSlot;
            chosenItem = -1;
            if(itemCodeHash!=null) {
                // Strip slots are offset by the toggle and the separator. For example, slot 4 maps
                // to itemCodeHash[2]. Slots 0 and 1 give a negative index, so chosenItem stays -1.
                chosenSlotIndex = chosenSlot - 2;
                if(chosenSlotIndex>-1 && chosenSlotIndex<itemCodeHash.Length) {
                    chosenItemIndex = itemCodeHash[chosenSlotIndex];
                    if(itemInventory!=null && itemInventory.HasItem(chosenItemIndex)) {
                        chosenItem = chosenItemIndex; 
                    }
                }
            }

            // Each piece's pixelInset is already relative to this anchor, so a single position
            // moves the whole frame. Textures are set again on every choice because the pieces
            // start without them.
            if(cursorAnchors!=null && cursorAnchors.Length>chosenSlot) {
                anchor = cursorAnchors[chosenSlot];
            }
            if(cursorObjects!=null && cursorComponents!=null && cursorTextures!=null) {
                for(int cursorIndex = 0; cursorIndex<cursorObjects.Length; cursorIndex++) {
                    cursorObject = cursorObjects[cursorIndex];
                    if(cursorObject!=null) {
                        cursorObject.transform.position = anchor;
                    }
                    if(cursorComponents.Length>cursorIndex && cursorTextures.Length>cursorIndex) {
                        cursorComponent = cursorComponents[cursorIndex];
                        if(cursorComponent!=null) {
                            cursorComponent.texture = cursorTextures[cursorIndex];
                        }
                    }
                }
            }

            // A new strip choice resets the grid choice and removes its cursor, so that a frame
            // from the previous collection page does not linger.
            collChosenSlot = -1;
            collChosenItem = -1;
            DestroyCollectionCursorObjects();
            UpdateCollectionDisplay();
        }
    }

    /// <summary>
    /// Moves the eight collection cursor pieces to the cell's anchor and textures them. Cells
    /// outside 0 to collectionTotalSlots − 1 are ignored, and nothing moves while the cursor
    /// objects do not exist.
    /// </summary>
    private void ChooseCollectionSlot(int newCollChosenSlot) {
        Vector3 anchor;
        GameObject cursorObject;
        GUITexture cursorComponent;

        anchor = default(Vector3);
        cursorObject = null;
        cursorComponent = null;

        if(newCollChosenSlot>-1 && newCollChosenSlot<collectionTotalSlots) {
            collChosenSlot = newCollChosenSlot;

            if(collectionCursorAnchors!=null && collectionCursorAnchors.Length>this.collChosenSlot) {
                anchor = collectionCursorAnchors[this.collChosenSlot];
            }
            if(collectionCursorObjects!=null && collectionCursorComponents!=null && collectionCursorTextures!=null) {
                for(int cursorIndex = 0; cursorIndex<collectionCursorObjects.Length; cursorIndex++) {
                    cursorObject = collectionCursorObjects[cursorIndex];
                    if(cursorObject!=null) {
                        cursorObject.transform.position = anchor;
                    }
                    if(collectionCursorComponents.Length>cursorIndex && collectionCursorTextures.Length>cursorIndex) {
                        cursorComponent = collectionCursorComponents[cursorIndex];
                        if(cursorComponent!=null) {
                            cursorComponent.texture = collectionCursorTextures[cursorIndex];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used by SetOpenInventoryTextures, ChooseSlot and the collection textures. Until it is set,
    /// every item counts as absent.
    /// </summary>
    public void SetItemInventory(ItemInventory newItemInventory) {
        this.itemInventory = newItemInventory;
    }

    /// <summary>
    /// When the balloon is open, the symbols are refreshed in place. When it is closed, one new
    /// item code is taken from the inventory, and the alert starts if that code appears in the
    /// strip list or in either collection list.
    /// </summary>
    public void UpdateInventoryDisplay() {
        int newItemCode;

        newItemCode = -1;

        if(itemInventory!=null) {
            if(balloonOpen) {
                SetOpenInventoryTextures();
            } else {
                // -1 means no new item. The code is taken even when no list contains it, in which
                // case no alert follows.
                newItemCode = this.itemInventory.DropNewItemCode();

                if(newItemCode!=-1) {
                    if(itemCodeHash!=null) {
                        for(int i = 0; i<itemCodeHash.Length; i++) {
                            if(newItemCode==itemCodeHash[i]) {
                                ActivateAlert();
                                return;
                            }
                        }
                    }
                    if(collectionAItemCodes!=null) {
                        for(int i = 0; i<collectionAItemCodes.Length; i++) {
                            if(newItemCode==collectionAItemCodes[i]) {
                                ActivateAlert();
                                return;
                            }
                        }
                    }
                    if(collectionBItemCodes!=null) {
                        for(int i = 0; i<collectionBItemCodes.Length; i++) {
                            if(newItemCode==collectionBItemCodes[i]) {
                                ActivateAlert();
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A chosen slot equal to either collection index starts opening the collection balloon and
    /// marks the grid content as stale, so Update reloads it once the balloon is open. That also
    /// covers switching from A to B while open. Any other state closes the collection.
    /// </summary>
    public void UpdateCollectionDisplay() {
        if(chosenSlot!=-1) {
            if(chosenSlot==collectionASlotIndex) {
                collectionContentLoaded = false;
                if(collectionBalloonComponent!=null) {
                    collectionBalloonComponent.StartBalloonOpening();
                }
            } else if(chosenSlot==collectionBSlotIndex) {
                collectionContentLoaded = false;
                if(collectionBalloonComponent!=null) {
                    collectionBalloonComponent.StartBalloonOpening();
                }
            } else {
                CloseCollection();
            }
        } else {
            CloseCollection();
        }
    }

    /// <summary>
    /// Returns -1 when no slot is chosen, when a toggle or separator slot is chosen, or when the
    /// inventory lacks the chosen item.
    /// </summary>
    public int GetChosenItemCode() {
        return this.chosenItem;
    }

    /// <summary>
    /// Starts the pulse only when no alert is running and the balloon is neither open nor opening.
    /// It creates one extra GUITexture showing the closed symbol over the toggle.
    /// </summary>
    private void ActivateAlert() {
        Vector3 initialAnchor;

        initialAnchor = default(Vector3);
        if(!alert && !balloonOpen && !balloonOpening) {
            alert = true;
            if(alertSymbolObject==null && textureObjectModel!=null) {
                if(symbolAnchors!=null && symbolAnchors.Length>0) {
                    initialAnchor = symbolAnchors[0];
                }
                // Moves the alert 0.10 along z from the toggle symbol's anchor, so the pulsing
                // copy sits in front of it.
                initialAnchor.z += UPPER_LEFT_HEIGHT_RATE_PM;
                alertSymbolObject = Instantiate(textureObjectModel, initialAnchor, Quaternion.identity) as GameObject;
                alertSymbolComponent = alertSymbolObject.GetComponent<GUITexture>();
                if(alertSymbolComponent!=null && closedInventoryCopy!=null) {
                    alertSymbolComponent.pixelInset = new Rect(0.0f, -1.0f*closedInventoryCopy.height, closedInventoryCopy.width, closedInventoryCopy.height);
                    alertSymbolComponent.texture = closedInventoryCopy;
                    alertAlpha = 1.0f;
                    alertAdditionalSize = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Removes the alert object and clears the flag, so the next ActivateAlert builds a new one. It
    /// does nothing when no alert is running.
    /// </summary>
    private void DeactivateAlert() {
        if(alert) { 
            if(alertSymbolComponent!=null) {
                alertSymbolComponent.texture = null;
                alertSymbolComponent = null;
            }
            if(alertSymbolObject!=null) {
                Destroy(alertSymbolObject);
                alertSymbolObject = null;
            }
            alert = false;
        }
    } 

    /// <summary>
    /// After the base update, this steps the alert pulse and, when the collection balloon has
    /// finished opening with stale content, builds and textures the grid exactly once.
    /// </summary>
    protected override void Update() {
        Color alertColor;
        int size_x;
        int size_y;

        alertColor = Color.black;
        size_x = 0;
        size_y = 0;

        base.Update();

        if(alert && alertSymbolComponent!=null) {
            // The alpha falls by 0.02 per frame while the size grows by 0.02. After about fifty
            // frames the alpha drops below zero and both reset, which starts the next pulse.
            alertAlpha -= this.alertSpeed;
            if(alertAlpha>=0.0f) { 
                alertAdditionalSize += this.alertSpeed*ALERT_ALPHA_TO_SIZE_FACTOR;
            } else {
                alertAlpha = 1.0f;
                alertAdditionalSize = 0.0f;
            }
            alertColor = alertSymbolComponent.color;
            alertColor.a = alertAlpha;
            alertSymbolComponent.color = alertColor;
            // Worked case: for a 38 by 36 symbol at an extra size of 0.5, size_x is 19 and size_y
            // is 18. The inset is (−9, −45, 57, 54), where −19/2 truncates to −9. That spreads the
            // growth on both sides of the normal symbol area.
            size_x = (int)(alertAdditionalSize*closedInventoryCopy.width);
            size_y = (int)(alertAdditionalSize*closedInventoryCopy.height);
            alertSymbolComponent.pixelInset = new Rect((float)(-size_x/2), (float)(-(closedInventoryCopy.height + size_y/2)), (float)(closedInventoryCopy.width + size_x), (float)(closedInventoryCopy.height + size_y));
        }

        // The flag makes this run once per open or page change. UpdateCollectionDisplay and
        // CloseCollection clear it again.
        if(collectionBalloonComponent!=null && collectionBalloonComponent.IsOpen() && !collectionContentLoaded) {
            CreateCollectionObjects();
            SetCollectionTextures();
            collectionContentLoaded = true;
        }
    }

    /// <summary>
    /// Creates one GUITexture per grid cell and the eight collection cursor pieces. Existing arrays
    /// are reused, so switching collections only re-textures the cells.
    /// </summary>
    private void CreateCollectionObjects() {
        Vector3 anchor;
        GameObject symbolObject;
        GUITexture symbolComponent;
        GameObject cursorObject;
        GUITexture cursorComponent;
        Texture2D cursorTexture;

        anchor = Vector3.zero;
        symbolObject = null;
        symbolComponent = null;
        cursorObject = null;
        cursorComponent = null;
        cursorTexture = null;

        // Requires the grid anchors built by SetBalloonProperties. Without them, no cell objects
        // are made and SetCollectionTextures finds nothing to texture.
        if(textureObjectModel!=null && collectionTotalSlots>0 && collectionSymbolAnchors!=null && collectionSymbolObjects==null) {
            collectionSymbolObjects = new GameObject[collectionTotalSlots];
            if(collectionSymbolComponents==null) {
                collectionSymbolComponents = new GUITexture[collectionTotalSlots];
            }

            for(int slot = 0; slot<collectionTotalSlots; slot++) {
                if(collectionSymbolAnchors.Length>slot) {
                    anchor = collectionSymbolAnchors[slot];
                }
                symbolObject = Instantiate(textureObjectModel, anchor, Quaternion.identity) as GameObject;
                symbolComponent = symbolObject.GetComponent<GUITexture>();
                collectionSymbolObjects[slot] = symbolObject;
                collectionSymbolComponents[slot] = symbolComponent;
            }
        }

        // Uses the same frame order and inset rules as the strip cursor, with the collection
        // cursor size. The pieces get textures only in ChooseCollectionSlot.
        if(textureObjectModel!=null && collectionCursorObjects==null && collectionCursorTextures!=null) {
            collectionCursorObjects = new GameObject[8];
            collectionCursorComponents = new GUITexture[8];
            for(int cursorIndex = 0; cursorIndex<8; cursorIndex++) {
                cursorObject = Instantiate(textureObjectModel, Vector3.zero, Quaternion.identity) as GameObject;
                collectionCursorObjects[cursorIndex] = cursorObject;
                cursorComponent = cursorObject.GetComponent<GUITexture>();
                collectionCursorComponents[cursorIndex] = cursorComponent;
            }

            if(collectionCursorComponents.Length>=collectionCursorTextures.Length) {
                for(int cursorIndex = 0; cursorIndex<collectionCursorTextures.Length; cursorIndex++) {
                    cursorComponent = collectionCursorComponents[cursorIndex];
                    cursorTexture = collectionCursorTextures[cursorIndex];
                    if(cursorComponent!=null && cursorTexture!=null) {
                        switch(cursorIndex) {
                        case 0:
                            cursorComponent.pixelInset = new Rect(-cursorTexture.width, 0.0f, cursorTexture.width, cursorTexture.height);
                            break;
                        case 1:
                            cursorComponent.pixelInset = new Rect(0.0f, 0.0f, collCursorWidth, cursorTexture.height);
                            break;
                        case 2:
                            cursorComponent.pixelInset = new Rect(collCursorWidth, 0.0f, cursorTexture.width, cursorTexture.height);
                            break;
                        case 3:
                            cursorComponent.pixelInset = new Rect(-cursorTexture.width, -collCursorHeight, cursorTexture.width, collCursorHeight);
                            break;
                        case 4:
                            cursorComponent.pixelInset = new Rect(collCursorWidth, -collCursorHeight, cursorTexture.width, collCursorHeight);
                            break;
                        case 5:
                            cursorComponent.pixelInset = new Rect(-cursorTexture.width, -1.0f*(collCursorHeight + cursorTexture.height), cursorTexture.width, cursorTexture.height);
                            break;
                        case 6:
                            cursorComponent.pixelInset = new Rect(0.0f, -1.0f*(collCursorHeight + cursorTexture.height), collCursorWidth, cursorTexture.height);
                            break;
                        case 7:
                            cursorComponent.pixelInset = new Rect(collCursorWidth, -1.0f*(collCursorHeight + cursorTexture.height), cursorTexture.width, cursorTexture.height);
                            break;
                        default:
                            cursorComponent.pixelInset = new Rect(0.0f, 0.0f, cursorTexture.width, cursorTexture.height);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each grid cell, this looks up the chosen collection's item code and then picks the
    /// presence or absence copy from the inventory state. A cell without a matching copy is
    /// cleared.
    /// </summary>
    private void SetCollectionTextures() {
        GUITexture symbolComponent;
        Texture2D symbolCopy;
        bool itemPresent;
        int itemCode;

        symbolComponent = null;
        symbolCopy = null;
        itemPresent = false;
        itemCode = -1;
        if(collectionSymbolComponents!=null) {
            for(int slot = 0; slot<collectionSymbolComponents.Length; slot++) {
                symbolComponent = collectionSymbolComponents[slot];
                if(symbolComponent!=null) {
                    symbolCopy = null;
                    itemPresent = false;
                    if(itemInventory!=null) {
                        // When the cell index exceeds the collection's code list, the code is -1,
                        // and HasItem is asked about -1.
                        itemCode = GetCollectionItemCode(slot);
                        itemPresent = itemInventory.HasItem(itemCode);
                    }
                    symbolCopy = GetCollectionTextureCopy(slot, itemPresent);

                    if(symbolCopy==null) {
                        symbolComponent.texture = null;
                    } else {
                        Debug.Log("Debug : BalloonInventory : loading collection texture " + symbolCopy.width + ", " + symbolCopy.height + ".");
                        symbolComponent.pixelInset = new Rect(0.0f, -1.0f*symbolCopy.height, symbolCopy.width, symbolCopy.height);
                        symbolComponent.texture = symbolCopy;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Detaches and destroys all grid cell and collection cursor objects, then nulls their arrays,
    /// so CreateCollectionObjects builds them fresh on the next open.
    /// </summary>
    private void DestroyCollectionObjects() {
        GUITexture symbolComponent;
        GameObject symbolObject;
        GUITexture cursorComponent;
        GameObject cursorObject;

        symbolComponent = null;
        symbolObject = null;
        cursorComponent = null;
        cursorObject = null;

        if(collectionSymbolComponents!=null) {
            for(int i = 0; i<collectionSymbolComponents.Length; i++) {
                symbolComponent = collectionSymbolComponents[i];
                if(symbolComponent!=null) {
                    symbolComponent.texture = null;
                    collectionSymbolComponents[i] = null;
                }
            }
            collectionSymbolComponents = null;
        }
        if(collectionSymbolObjects!=null) {
            for(int i = 0; i<collectionSymbolObjects.Length; i++) {
                symbolObject = collectionSymbolObjects[i];
                if(symbolObject!=null) {
                    Destroy(symbolObject);
                    collectionSymbolObjects[i] = null;
                }
            }
            collectionSymbolObjects = null;
        }

        if(collectionCursorComponents!=null) {
            for(int i = 0; i<collectionCursorComponents.Length; i++) {
                cursorComponent = collectionCursorComponents[i];
                if(cursorComponent!=null) {
                    cursorComponent.texture = null;
                    collectionCursorComponents[i] = null;
                }
            }
            collectionCursorComponents = null;
        }
        if(collectionCursorObjects!=null) {
            for(int i = 0; i<collectionCursorObjects.Length; i++) {
                cursorObject = collectionCursorObjects[i];
                if(cursorObject!=null) {
                    Destroy(cursorObject);
                    collectionCursorObjects[i] = null;
                }
            }
            collectionCursorObjects = null;
        }
    }

    /// <summary>
    /// Removes only the collection cursor, so a new choice can rebuild it at its default position
    /// while the cell symbols stay in place.
    /// </summary>
    private void DestroyCollectionCursorObjects() {
        GameObject cursorObject;
        GUITexture cursorComponent;

        cursorObject = null;
        cursorComponent = null;

        if(collectionCursorComponents!=null) {
            for(int i = 0; i<collectionCursorComponents.Length; i++) {
                cursorComponent = collectionCursorComponents[i];
                if(cursorComponent!=null) {
                    cursorComponent.texture = null;
                    collectionCursorComponents[i] = null;
                }
            }
            collectionCursorComponents = null;
        }
        if(collectionCursorObjects!=null) {
            for(int i = 0; i<collectionCursorObjects.Length; i++) {
                cursorObject = collectionCursorObjects[i];
                if(cursorObject!=null) {
                    Destroy(cursorObject);
                    collectionCursorObjects[i] = null;
                }
            }
            collectionCursorObjects = null;
        }
    }

    /// <summary>
    /// Maps a grid cell to an item code of whichever collection the chosen strip slot selects. It
    /// returns -1 when no collection slot is chosen or the cell lies beyond that collection's list.
    /// </summary>
    private int GetCollectionItemCode(int itemCodeIndex) {
        int itemCode;

        itemCode = -1;
        if(chosenSlot==collectionASlotIndex && collectionAItemCodes!=null) {
            if(collectionAItemCodes.Length>itemCodeIndex) {
                itemCode = collectionAItemCodes[itemCodeIndex];
            }
        } else if(chosenSlot==collectionBSlotIndex && collectionBItemCodes!=null) {
            if(collectionBItemCodes.Length>itemCodeIndex) {
                itemCode = collectionBItemCodes[itemCodeIndex];
            }
        }
        return itemCode;
    }

    /// <summary>
    /// Selects the presence or absence copy for a cell, checking collection A before B. It returns
    /// null when the chosen slot is neither collection or the copy array is too short.
    /// </summary>
    private Texture2D GetCollectionTextureCopy(int textureIndex, bool itemPresent) {
        Texture2D symbolCopy;

        symbolCopy = null;
        if(itemPresent) {
            if(chosenSlot==collectionASlotIndex && collAPresenceCopies!=null) {
                if(collAPresenceCopies.Length>textureIndex) {
                    symbolCopy = collAPresenceCopies[textureIndex];
                }
            } else if(chosenSlot==collectionBSlotIndex && collBPresenceCopies!=null) {
                if(collBPresenceCopies.Length>textureIndex) {
                    symbolCopy = collBPresenceCopies[textureIndex];
                }
            }
        } else {
            if(chosenSlot==collectionASlotIndex && collAAbsenceCopies!=null) {
                if(collAAbsenceCopies.Length>textureIndex) {
                    symbolCopy = collAAbsenceCopies[textureIndex];
                }
            } else if(chosenSlot==collectionBSlotIndex && collBAbsenceCopies!=null) {
                if(collBAbsenceCopies.Length>textureIndex) {
                    symbolCopy = collBAbsenceCopies[textureIndex];
                }
            }
        }
        return symbolCopy;
    }

    /// <summary>
    /// Destroys the grid objects before asking the collection balloon to close, and marks the
    /// content stale so a later opening reloads it.
    /// </summary>
    public void CloseCollection() {
        DestroyCollectionObjects();
        if(collectionBalloonComponent!=null) {
            collectionBalloonComponent.StartBalloonClosure();
        }
        collectionContentLoaded = false;
    }
}

using UnityEngine;

/// <summary>
/// Adds a grid of selectable menu balloons to the base text balloons. The grid is built on the
/// first Open from the items added before that call.
/// </summary>
public class MiniGameInterfaceMenu : MiniGameInterface
{

    // constant difference in font size to apply in low screen resolution devices
    public const int ITEM_FONT_SIZE_CORRECTION = 3;

    /*
        MODELS AND EDITOR-SET MEMBERS
    */

    // custom object model for menu balloon
    public GameObject balloonMenuModel;

    // menu overall geometry, in relation to screen size
    public float areaXRate;
    /// <summary>
    /// The menu area position and size are screen rates, passed to
    /// UsefulFunctions.DistributeAnchorRates.
    /// </summary>
    public float areaYRate;
    public float areaWidthRate;
    public float areaHeightRate;

    // base size for item balloons, in number of rectangles in which the menu window should be divided

    // number of columns for the underlying menu grid
    public int totalColumns;

    // separation for added balloon items, in relation to the maximum from width and height
    public float separationRate;

    // inner text size
    public int itemFontSize;

    // inner content texture size ratio
    public float contentTextureWidthRate;
    public float contentTextureHeightRate;

    // placement mode for content texture
    public bool contentHorizontalAlignment;

    // balloon rendering color(s) spacified in editor
    public Color[] itemSpecificColors;


    /*
        STATE MEMBERS
    */

    // items setup state
    private int totalItems;
    private string[][] itemCaptions;
    private AudioClip[] itemAudios;

    // internal menu balloon item distribution state
    private float itemWidthRate;
    private float itemHeightRate;

    // menu state information
    private GameObject balloonMenuObject;
    private BalloonMenu balloonMenu;

    // state for item-related external adjustable members

    private Texture2D[] innerTextures;

    private Color[] innerTexColors;

    private bool[] showInnerTextures;

    private bool closeWithChoice;


    /*
        INITIALIZE CI-RELATED MENU BALLOON MEMBERS
    */

    protected override void Awake()
    {
        // Menu state is reset before base.Awake, because base.Awake runs SetScheme.
        totalItems = 0;

        itemCaptions = null;
        itemAudios = null;

        itemWidthRate = 0.0f;
        itemHeightRate = 0.0f;

        balloonMenuObject = null;
        balloonMenu = null;

        innerTextures = null;
        innerTexColors = null;
        showInnerTextures = null;

        closeWithChoice = false;

        base.Awake();
    }


    /*
        PROVIDE GENERIC CI-RELATED ADJUSTABLE MEMBERS
    */

    // add a new item to the list of items set
    public override void AddMenuItem( string[] caption, AudioClip audio, Texture2D innerTexture, Color innerTexColor, bool showInnerTexture = true)
    {
        // Despite the "old" prefix, these locals hold the new arrays, which are one slot longer.
        string[][] oldCaptions = null;
        AudioClip[] oldAudios = null;
        Texture2D[] oldTextures = null;
        Color[] oldTexColors = null;
        bool[] oldShows = null;

        // grow items up by one
        totalItems++;
        // Every add copies all the arrays, so adding n items costs O(n^2) copies in total.
        oldCaptions = new string[ totalItems][];
        oldAudios = new AudioClip[ totalItems];
        oldTextures = new Texture2D[ totalItems];
        oldTexColors = new Color[ totalItems];
        oldShows = new bool[ totalItems];

        // copy old items, if required and if available
        for( int i = 0; i < totalItems - 1; i++)
        {
            // The length checks allow for arrays that are null or shorter than the item count.
            if( (itemCaptions != null) && (itemCaptions.Length > i))
            {
                oldCaptions[ i] = itemCaptions[ i];
            }

            if( (itemAudios != null) && (itemAudios.Length > i))
            {
                oldAudios[ i] = itemAudios[ i];
            }

            if( (innerTextures != null) && (innerTextures.Length > i))
            {
                oldTextures[ i] = innerTextures[ i];
            }

            if( (innerTexColors != null) && (innerTexColors.Length > i))
            {
                oldTexColors[ i] = innerTexColors[ i];
            }

            if( (showInnerTextures != null) && (showInnerTextures.Length > i))
            {
                oldShows[ i] = showInnerTextures[ i];
            }
        }

        // place new items in the last position
        oldCaptions[ totalItems - 1] = caption;
        oldAudios[ totalItems - 1] = audio;
        oldTextures[ totalItems - 1] = innerTexture;
        oldTexColors[ totalItems - 1] = innerTexColor;
        // Items added after the menu has been built are not shown, because Open only builds the
        // menu while balloonMenu is null.
        oldShows[ totalItems - 1] = showInnerTexture;

        // link old lists with grown lists
        itemCaptions = oldCaptions;
        itemAudios = oldAudios;

        innerTextures = oldTextures;
        innerTexColors = oldTexColors;
        showInnerTextures = oldShows;
    }


    /*
        MENU MAKING METHODS
    */

    // actual openning of the interface
    public override void Open()
    {
        Vector3[] itemAnchors = null;
        Vector3 itemAnchor = new Vector3(); ;

        string[] currentCaptions = null;
        string caption = null;
        bool sensibleCaption = false;
        AudioClip currentAudio = null;
        Texture2D currentTexture = null;
        Color currentColor = Color.black;
        bool currentDraw = true;

        Color color = Color.black;

        BalloonMenuItemInfo item = null;

        int fontSize = 0;


        // open generic interface components
        base.Open();

        // check if already open
        if( balloonMenu == null)
        {
            // distribute menu area depending on total items;
            // also get pertinent widths and heights for menu balloon items;
            // stop the balloon interface from trying to make the menu;
            // out parameters are mandatory initialized, even in negligible return cases
            itemAnchors = UsefulFunctions.DistributeAnchorRates( totalColumns, totalItems, areaXRate, areaYRate,
              areaWidthRate, areaHeightRate, separationRate, out itemWidthRate, out itemHeightRate);
            // A null anchor array leaves the menu unbuilt, so the next Open tries again.
            if( itemAnchors != null)
            {
                // instantiate model game objects for balloons from existing model
                if( (balloonMenuObject == null) && ( balloonMenuModel != null))
                {
                    balloonMenuObject = Instantiate( balloonMenuModel, new Vector3( 0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                }

                if( (balloonMenu == null) && ( balloonMenuObject != null))
                {
                    balloonMenu = balloonMenuObject.GetComponent<BalloonMenu>();
                }

                if( balloonMenu != null)
                {
                    // set specific balloon list, in whatever the distribution is available
                    for( int i = 0; i < itemAnchors.Length; i++)
                    {
                        // validate asserts
                        // for each item, some content grants the openning for its balloon
                        // read all from the list
                        currentCaptions = null;
                        sensibleCaption = false;
                        if( (itemCaptions != null) && ( itemCaptions.Length > i))
                        {
                            currentCaptions = itemCaptions[ i];
                            // test caption not to be null { audio, illustration, premonitory color or other show asserts fully enable openning forcedly }
                            if( currentCaptions != null)
                            {
                                // One non-null line is enough to count the caption as showable.
                                for( int j = 0; j < currentCaptions.Length; j++)
                                {
                                    caption = currentCaptions[ j];
                                    if( caption != null)
                                    {
                                        sensibleCaption = true;
                                        break;
                                    }
                                }
                            }
                        }

                        currentAudio = null;
                        if( (itemAudios != null) && ( itemAudios.Length > i))
                        {
                            currentAudio = itemAudios[ i];
                        }

                        currentTexture = null;
                        if( (innerTextures != null) && ( innerTextures.Length > i))
                        {
                            currentTexture = innerTextures[ i];
                        }

                        currentColor = Color.black;
                        if( (innerTexColors != null) && ( innerTexColors.Length > i))
                        {
                            currentColor = innerTexColors[ i];
                        }

                        currentDraw = true;
                        if( (showInnerTextures != null) && ( showInnerTextures.Length > i))
                        {
                            currentDraw = showInnerTextures[ i];
                        }

                        // currentDraw defaults to true, so an item with no stored draw flag is
                        // always shown. A skipped item leaves its grid cell empty, because anchors
                        // are indexed by item position.
                        if( ( sensibleCaption) || ( currentAudio != null) || ( currentTexture != null) || currentDraw)
                        {
                            // get menu balloon information

                            itemAnchor = itemAnchors[ i];
                            // The depth from DistributeAnchorRates is replaced by the shared
                            // display depth.
                            itemAnchor.z = DisplayDepthManager.GetElementDepth( 4);

                            color = balloonsColor; // unspecific
                            // Items with no matching entry in itemSpecificColors fall back to the
                            // shared balloon color.
                            if( (itemSpecificColors != null) && (itemSpecificColors.Length > i))
                            {
                                color = itemSpecificColors[ i]; // specific
                            }

                            fontSize = itemFontSize;
                            // In proportion mode 2 the font shrinks by the correction, for example
                            // 20 becomes 17.
                            if( screenProportionMode == 2)
                            {
                                fontSize -= ITEM_FONT_SIZE_CORRECTION;
                            }

                            item = new BalloonMenuItemInfo(
                                itemAnchor,
                                itemWidthRate,
                                itemHeightRate,
                                color,
                                currentTexture,
                                contentTextureWidthRate,
                                contentTextureHeightRate,
                                contentHorizontalAlignment,
                                currentColor,
                                currentDraw,
                                currentCaptions,
                                fontSize,
                                currentAudio);

                            // add item to balloon menu
                            balloonMenu.AddItem( item);
                        }
                    }

                    // closeWithChoice is only passed on here, so setting it after the menu is
                    // built has no effect.
                    balloonMenu.SetClosureWithChoice( closeWithChoice);
                    balloonMenu.StartMenuOpening();
                }
                else
                {
                    if( balloonMenuObject != null)
                    {
                        // An object without a BalloonMenu component is destroyed, so a later Open
                        // can instantiate it again.
                        Destroy( balloonMenuObject);
                        balloonMenuObject = null;
                    }
                }
            }
        }
    }


    /*
        GRAPHIC INTERFACE DISMISSING METHODS
    */

    // actual closing of the interface
    public override void Close()
    {
        base.Close();

        if( balloonMenu != null)
        {
            // The menu reference is kept, so a later Open does not rebuild the items; only Clear
            // drops the reference.
            balloonMenu.CloseItems( false);
        }
    }


    // overall interface termination
    // cease from being available across different mini games of existing in the current one
    public override void Clear()
    {
        base.Clear();

        // terminate menu structure too

        if( balloonMenu != null)
        {
            // The menu reference is dropped so that a following Open builds a new menu from the
            // stored items.
            balloonMenu.CloseItems( true);
            balloonMenu = null;
        }

        if( balloonMenuObject != null)
        {
            Destroy( balloonMenuObject);
            balloonMenuObject = null;
        }
    }


    // show or hide all items after their creation

    public override void HideMenuItems()
    {
        if( balloonMenu != null)
        {
            balloonMenu.HideItems();
        }
    }
    
    public override void ShowMenuItems()
    {
        if( balloonMenu != null)
        {
            balloonMenu.ShowItems();
        }
    }


    // status access

    // overriden to modify with menu processing
    public override bool GetClosed()
    {
        if( base.GetClosed())
        {
            // The interface reports closed only when both the text balloons and the menu have
            // finished.
            if( ( balloonMenu != null) && !balloonMenu.CurrentlyFinished())
            {
                return false;
            }

            // call may thus sustain MiniGameInterfaceMenu to wait Interface closure completion
            return true;
        }

        return false;
    }


    /*
        CHOICE DETECTION METHODS
    */

    // overriden to receive menu reactions

    public override bool ReactToSingleClick()
    {
        AudioClip choiceAudio = null;
        AudioClip[] audios = null;

        // select all possible called children member collider(s) prior to the parent class
        // rationale: when the player clicks over the last added dynamic user interface component,
        // it's being detected first by unity engine system

        // after this if entering, chosen balloon will have been already playing it's audio clip

        if( !base.ReactToSingleClick())
        {
            if( balloonMenu != null)
            {
                // test colliders on menu items and their contents for one active, in the positive case audio will have been played in background

                if( balloonMenu.ReactToSingleClick())
                {
                    // retrieve potential choice audio clip to reedit
                    choiceAudio = balloonMenu.GetExposedAudioClip();
                    // The choice audio is passed on only when a controller is set; otherwise it is
                    // dropped.
                    if( ( choiceAudio != null) && ( controller != null))
                    {
                        // audio options
                        // inside a clue, close the mini game
                        audios = new AudioClip[ 1];
                        audios[ 0] = choiceAudio;
                        controller.UseAssistanceAudio( audios);
                    }
                    
                    // retrieve chosen index if available and share it with the parent controller

                    if( balloonMenu.HasChosenIndex() && ( controller != null))
                    {
                        // DropChosenIndex consumes the choice, so the controller receives each
                        // choice only once.
                        controller.SetChosenIndex( balloonMenu.DropChosenIndex());
                    }
                    return true;
                }
                
                // if not, super-children return false
                return false;
            }
            
            // if there even is no menu item to check, return false
            return false;
        }
        
        // if we enter en sub-clase, return true with no further processing
        return true;
    }
    
    /// <summary>
    /// Unlike the single click, a double click forwards no choice audio to the controller.
    /// </summary>
    public override bool ReactToDoubleClick()
    {
        // select all possible called children member collider(s) prior to the parent class
        // rationale: when the player clicks over the last added dynamic user interface component,
        // it's being detected first by unity engine system

        // after this if entering, chosen balloon will have been already playing it's audio clip

        if( !base.ReactToDoubleClick())
        {
            if( balloonMenu != null)
            {
                // test colliders on menu items and their contents for one active, in the positive case audio will have been played in background

                if( balloonMenu.ReactToDoubleClick())
                {
                    // retrieve chosen index if available and share it with the parent controller

                    if( balloonMenu.HasChosenIndex() && ( controller != null))
                    {
                        controller.SetChosenIndex( balloonMenu.DropChosenIndex());
                    }
                    return true;
                }
                
                // if not, super-children return false
                return false;
            }
            
            // if there even is no menu item to check, return false
            return false;
        }
        
        // if we enter en sub-clase, return true with no further processing
        return true;
    }


    // resolve direction commands

    // returns wether directions had an effect or not

    public override bool ReactToDirections( bool pressedUp, bool pressedDown, bool pressedRight)
    {
        // super-class directions have no underlying response

        if( balloonMenu != null)
        {
            // may change something on the Interface
            if( balloonMenu.ReactToDirections( pressedUp, pressedDown, pressedRight))
            {
                // retrieve chosen index if available and share it with the parent controller

                if( balloonMenu.HasChosenIndex() && ( controller != null))
                {
                    // Navigating with directions can also produce a choice, which is forwarded
                    // here.
                    controller.SetChosenIndex( balloonMenu.DropChosenIndex());
                }
                return true;
            }

            // if not, call on directions did not apply to the menu
            return false;
        }

        // if there even is no menu item to check, return false
        return false;
    }


    // generically selected drop of a numeric selection within the current mini game

    public bool HasChosenIndex()
    {
        if( balloonMenu != null)
        {
            return balloonMenu.HasChosenIndex();
        }
        else
        {
            return false; // balloon menu not set yet
        }
    }
    
    /// <summary>
    /// Returns -1 when no menu has been built.
    /// </summary>
    public int DropChosenIndex()
    {
        if( balloonMenu != null)
        {
            return balloonMenu.DropChosenIndex();
        }
        else
        {
            return -1; // balloon menu not set yet
        }
    }


    /*
        VISIBILE MENU LOOK MODIFYING METHODS
    */

    // add a sprite member that overlays on the item, flagged per item

    public override void AddSelectionMarker( int itemIndex)
    {
        if( balloonMenu != null)
        {
            balloonMenu.AddSelectionMarker( itemIndex);
        }
    }


    // remove the matching selection sprite

    public override void RemoveSelectionMarker( int itemIndex)
    {
        if( balloonMenu != null)
        {
            balloonMenu.RemoveSelectionMarker( itemIndex);
        }
    }


    // set wether drop in menu items triggers interface closure on its linked controller

    public override void SetClosureWithChoice( bool newClosure)
    {
        // The value is only stored here and is applied the next time the menu is built in Open.
        closeWithChoice = newClosure;
    }
    
}

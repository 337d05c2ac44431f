/*
 * Shows one slide: illustration textures and one text block from the TextDatabase singleton for
 * this slide's id, each placed on screen, faded in, then drifting and zooming until a timed or
 * external end. Create builds the on-screen objects once and sets the created flag; Play and Pause
 * toggle the started flag; Update moves all pieces and the text through the fade-in, hold and
 * fade-out phases each frame while started and not finished. Reset rewinds a created slide to its
 * initial sizes and alphas; RedefineDepthRates moves it to new depths; Destroy releases everything
 * so Create can run again. The screen proportion mode picked in Create chooses which of three sets
 * of layout arrays all later steps read.
 */
using UnityEngine;


public class GUISlide : MonoBehaviour {
    /// <summary>
    /// Passed as-is to GUIText.lineSpacing for the text object.
    /// </summary>
    public const float LINE_SPACING =  1.5F;
    /// <summary>
    /// Alpha change per second for the text in both directions, so a full text fade from 0 to 1, or
    /// back, takes 1 / 0.04 = 25 seconds regardless of fadeInSpeed or fadeOutSpeed.
    /// </summary>
    public const float TEXT_FADE_SPEED =  0.04F;
    /// <summary>
    /// Prefab cloned once per illustration texture; it must carry a GUITexture for the texture to
    /// be shown, and if null no pieces are built.
    /// </summary>
    public GameObject textureObjectModel;
    /// <summary>
    /// Prefab cloned for the text; it must carry a GUIText, and if null neither text nor the sound
    /// clip is loaded.
    /// </summary>
    public GameObject textObjectModel;
    public int id;                                              // must be set in the prefab where this component is utilized
    /// <summary>
    /// Indexed by texture position; an entry multiplies the texture's width and height for the
    /// starting inset, and a texture with no entry starts at its natural pixel size.
    /// </summary>
    public Vector2[] pieceInitialScalingSN;
    /// <summary>
    /// The x and y values are multiplied by Screen.width and Screen.height in Create, and z by half
    /// the texture width and height, so x = 0.02 on a 1024-pixel-wide screen moves the piece 20.48
    /// pixels per second.
    /// </summary>
    public Vector3[] pieceSpeedRatesSN;                         // x and y refer to pixels/second, z is a rate between 0.0 and 1.0 indicating on each of these pixels/second, the image is expanding (+z) and shrinking (-z)
    /// <summary>
    /// Used directly as the x and y of the piece object's position, with depth in z.
    /// </summary>
    public Vector2[] pieceOffsetRatesSN;                        // each dimension should be a rate (between 0.0 and 1.0) of the width or height of the screen
    public Vector2 textOffsetRatesSN;                           // each dimension should be a rate (between 0.0 and 1.0) of the width or height of the screen
    public Vector2[] pieceInitialScalingTT;
    public Vector3[] pieceSpeedRatesTT;
    public Vector2[] pieceOffsetRatesTT;
    public Vector2 textOffsetRatesTT;
    public Vector2[] pieceInitialScalingPM;
    public Vector3[] pieceSpeedRatesPM;
    public Vector2[] pieceOffsetRatesPM;                       
    public Vector2 textOffsetRatesPM;                          
    public float fadeInSpeed;                                   // 0 = instant
    /// <summary>
    /// Awake stores the absolute value, so a negative inspector value behaves like its positive
    /// counterpart.
    /// </summary>
    public float fadeOutSpeed;                                  // 0 = instant (cannot be negative)
    public float duration;                                      // a negative value implies controlling the exit of this scene by other means (and forbids the usage of fadeOutSpeed)

    private int screenProportionMode;                           // 0 = 4:3 (iPad); 1 = 16:10 (Galaxy Tab 10"); 2 = 16:9 (most smartphones) 
    private Texture2D[] pieceTextures;
    private GameObject[] pieceObjects;
    private GUITexture[] pieceComponents;
    /// <summary>
    /// Filled from the x and y of the selected speed rates array times the screen size; stays zero
    /// for pieces without an entry.
    /// </summary>
    private Vector2[] pieceSpeeds;                              // speed per second in each direction of screen, for reduce/zoom, x and y ar corrections of left-bottom corner and width/height to keep in place the center
    /// <summary>
    /// Per-piece pixels per second added to each side of the inset; Update subtracts it from the
    /// corner and adds twice it to the size so the centre stays fixed.
    /// </summary>
    private Vector2[] pieceZoomHalfs;
    /// <summary>
    /// Last position given to each piece object: offset rates in x and y, depth in z.
    /// </summary>
    private Vector3[] pieceAnchorRates;
    private bool piecesFadingIn;
    private bool piecesFadingOut;
    private float piecesFadeInSpeed;
    private float piecesFadeOutSpeed;
    private string[] textLineSet;
    private GameObject textObject;
    private GUIText textComponent;
    private Vector3 textAnchorRates;
    private bool textFadingIn;
    private bool textFadingOut;
    private float textFadeSpeed;
    private float lineSpacing;
    /// <summary>
    /// True only after Create produced at least one piece array or the text object; Play, Pause,
    /// Reset and RedefineDepthRates do nothing until then.
    /// </summary>
    private bool created;
    private bool started;
    private bool finished;
    /// <summary>
    /// Seconds the slide holds between the end of all fade-ins and the start of the fade-outs,
    /// copied from duration in Awake.
    /// </summary>
    private float noFadeDuration;
    private float noFadeElapsed;
    private AudioClip audioClip;
    private AudioSource audioSource;




    //-------------- MONO-BEHAVIOUR METHODS ------------------------

    //-- Awake --
    private void Awake() {
        // Copies the inspector values into working fields; anything built later is left null here
        // so the guards in Create can tell it has not been built.
        screenProportionMode = 0;
        pieceTextures = null;
        pieceObjects = null;
        pieceComponents = null;
        pieceSpeeds = null;
        pieceZoomHalfs = null;
        pieceAnchorRates = null;
        piecesFadingIn = false;
        piecesFadingOut = false;
        piecesFadeInSpeed = fadeInSpeed;
        piecesFadeOutSpeed = fadeOutSpeed;
        // A negative speed is turned positive so the subtraction in Update always lowers alpha.
        if (piecesFadeOutSpeed < 0.0F)
            piecesFadeOutSpeed = -1.0F * piecesFadeOutSpeed;
        textLineSet = null;
        textObject = null;
        textComponent = null;
        textAnchorRates = Vector3.zero;
        textFadingIn = false;
        textFadingOut = false;
        textFadeSpeed = TEXT_FADE_SPEED;
        lineSpacing = LINE_SPACING;
        created = false;
        started = false;
        finished = false;
        noFadeDuration = duration;
        noFadeElapsed = 0.0F;
        audioClip = null;
        // May be null when the GameObject has no AudioSource; every audio call checks it first.
        audioSource = GetComponent< AudioSource >();
    }




    //-------------- PUBLIC SIMPLE METHODS -------------------------

    //-- Create --
    public void Create(float depthRateForPieces, float depthRateForText, int chosenScreenProportionMode) {
        // Builds the slide at most once: while created is false the call may be repeated, and it
        // is a no-op after success until Destroy clears the flag.
        TextDatabase tDB = null;
        int i;
        Texture2D pieceTexture = null;
        GameObject pieceObject = null;
        GUITexture pieceComponent = null;
        Vector3 pieceAnchorRate = Vector3.zero;
        Vector3 pieceSpeedRate = Vector3.zero;
        Vector2 pieceSpeed = Vector2.zero;
        Vector2 pieceZoomHalf = Vector2.zero;
        Color pieceColor = Color.black;
        string[][] lines;
        int lineSetLength;
        string textLineSetConcatenated = null;
        float pieceDepthSeparation;
        AudioClip[] sounds;
        float iniXScaleRate;
        float iniYScaleRate;
        Vector2[] currentPieceInitialScaling = null;
        Vector3[] currentPieceSpeedRates = null;
        Vector2[] currentPieceOffsetRates = null;
        Vector2 currentTextOffsetRates = Vector2.zero;

        if (!created) {

            //- select the appropriate one if out-of-bounds values are given as input parameters -
            screenProportionMode = chosenScreenProportionMode;
            // Any value below 0 becomes 0 and any value above 2 becomes 2, so the switch always
            // finds a case; default shares case 0 as a further guard.
            if (screenProportionMode < 0)
                screenProportionMode = 0;
            if (screenProportionMode > 2)
                screenProportionMode = 2;

            switch (screenProportionMode) {
                default:
                case 0:
                    currentPieceInitialScaling = pieceInitialScalingSN;
                    currentPieceSpeedRates = pieceSpeedRatesSN;
                    currentPieceOffsetRates = pieceOffsetRatesSN;
                    currentTextOffsetRates = textOffsetRatesSN;
                    break;
                case 1:
                    currentPieceInitialScaling = pieceInitialScalingTT;
                    currentPieceSpeedRates = pieceSpeedRatesTT;
                    currentPieceOffsetRates = pieceOffsetRatesTT;
                    currentTextOffsetRates = textOffsetRatesTT;
                    break;
                case 2:
                    currentPieceInitialScaling = pieceInitialScalingPM;
                    currentPieceSpeedRates = pieceSpeedRatesPM;
                    currentPieceOffsetRates = pieceOffsetRatesPM;
                    currentTextOffsetRates = textOffsetRatesPM;
                    break;
            }


            // With no database instance nothing is built and created stays false.
            tDB = TextDatabase.GetInstance();
            if (tDB != null) {

                // Loads the entries for this slide's id so the following GetIllustrations,
                // GetMessageCopy and GetSounds calls return this slide's content.
                tDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, id);


                //--------------- GET ILLUSTRATION TEXTURES ----------------

                //- instantiate containers -
                if (textureObjectModel != null && pieceTextures == null && pieceObjects == null && pieceComponents == null) {
                    pieceTextures = tDB.GetIllustrations();
                    if (pieceTextures != null) {
                        lineSetLength = pieceTextures.Length;
                        // An empty texture array leaves pieceObjects null, so the slide counts as
                        // created only if the text object exists.
                        if (lineSetLength > 0) {

                            pieceObjects = new GameObject[lineSetLength];
                            pieceComponents = new GUITexture[lineSetLength];
                            pieceSpeeds = new Vector2[lineSetLength];
                            pieceZoomHalfs = new Vector2[lineSetLength];
                            pieceAnchorRates = new Vector3[lineSetLength];
                            // Spreads all pieces over a total depth band of 0.1 above
                            // depthRateForPieces; with 4 textures and a depth rate of 0.5 the
                            // pieces sit at z = 0.5, 0.525, 0.55 and 0.575, so later textures draw
                            // above earlier ones.
                            pieceDepthSeparation = 0.1F / (float) lineSetLength;

                            //- fill containers -
                            for (i=0; i < lineSetLength; i++) {

                                //- get optional offset rates for X / Y and depth for Z -
                                pieceAnchorRate = Vector3.zero;
                                // Pieces without an offset entry are anchored at x = 0, y = 0.
                                if (currentPieceOffsetRates != null && currentPieceOffsetRates.Length > i) {
                                    pieceAnchorRate.x += currentPieceOffsetRates[i].x;
                                    pieceAnchorRate.y += currentPieceOffsetRates[i].y;
                                }
                                pieceAnchorRate.z = depthRateForPieces + i * pieceDepthSeparation;
                                pieceAnchorRates[i] = pieceAnchorRate;

                                //- create a 3D object for each received texture (if the number of textures is one, one 3D object to wrap the artwork piece) -
                                pieceObject = (GameObject) Instantiate(textureObjectModel, pieceAnchorRate, Quaternion.identity);
                                pieceObjects[i] = pieceObject;

                                //- get its main component -
                                pieceComponent = pieceObject.GetComponent< GUITexture >();
                                pieceComponents[i] = pieceComponent;
                                // Zero entries mean pieces without a speed entry, or without a
                                // texture or component, neither move nor zoom in Update.
                                pieceSpeeds[i] = Vector2.zero;
                                pieceZoomHalfs[i] = Vector2.zero;

                                //- set the artwork -and speed, if specified-
                                if (pieceComponent != null) {
                                    pieceTexture = pieceTextures[i];
                                    pieceComponent.texture = pieceTexture;
                                    if (pieceTexture != null) {

                                        //- get optional initial scaling for X / Y-
                                        if (currentPieceInitialScaling != null) {
                                            if (currentPieceInitialScaling.Length > i) {
                                                // Example: an 800x600 texture with scaling (0.5,
                                                // 0.5) gets the inset (0, -300, 400, 300); the
                                                // negative y puts the anchor at the image's top-left
                                                // corner.
                                                iniXScaleRate = ((float) pieceTexture.width) * currentPieceInitialScaling[i].x;
                                                iniYScaleRate = ((float) pieceTexture.height) * currentPieceInitialScaling[i].y;
                                                pieceComponent.pixelInset = new Rect(0, -iniYScaleRate, iniXScaleRate, iniYScaleRate);
                                            }
                                            else
                                                pieceComponent.pixelInset = new Rect(0, -pieceTexture.height, pieceTexture.width, pieceTexture.height);
                                        }
                                        else
                                            pieceComponent.pixelInset = new Rect(0, -pieceTexture.height, pieceTexture.width, pieceTexture.height);

                                        //- get requested speed, if specified -
                                        if (currentPieceSpeedRates != null && currentPieceSpeedRates.Length > i) {
                                            pieceSpeedRate = currentPieceSpeedRates[i];
                                            // Turns the screen-relative rates into pixels per
                                            // second for the current screen size at creation time;
                                            // later changes of screen size are not reflected.
                                            pieceSpeed = new Vector2(pieceSpeedRate.x * Screen.width, pieceSpeedRate.y * Screen.height);
                                            pieceSpeeds[i] = pieceSpeed;

                                            // Uses the original texture size, so the growth per
                                            // second is constant: z = 0.1 on an 800-pixel-wide
                                            // texture adds 40 pixels per second to each side.
                                            pieceZoomHalf = new Vector2(pieceSpeedRate.z * pieceTexture.width / 2.0F, pieceSpeedRate.z * pieceTexture.height / 2.0F);
                                            pieceZoomHalfs[i] = pieceZoomHalf;
                                        }
                                    }
                                    else {
                                        // A missing texture gets an empty inset so nothing is
                                        // drawn for that piece.
                                        pieceComponent.pixelInset = new Rect(0, 0, 0, 0);
                                    }

                                    pieceColor = pieceComponent.color;
                                    // A positive fade-in speed starts every piece transparent and
                                    // arms the fade-in in Update; zero or negative shows the
                                    // pieces fully opaque at once.
                                    if (piecesFadeInSpeed > 0.0F) {
                                        pieceColor.a = 0.0F;
                                        piecesFadingIn = true;
                                    }
                                    else
                                        pieceColor.a = 1.0F;           
                                    pieceComponent.color = pieceColor;
                                }
                            }
                        }
                    }
                }


                //--------------- GET TEXT ---------------------------------
                if (textObjectModel != null && textLineSet == null && textObject == null && textComponent == null) {
                    // Only the first line set of the dialogue message is shown; any further sets
                    // are ignored.
                    lines = tDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
                    if (lines != null && lines.Length > 0) {
                        textLineSet = lines[0];
                        if (textLineSet != null) {

                            textAnchorRates = Vector3.zero;
                            textAnchorRates.x += currentTextOffsetRates.x;
                            textAnchorRates.y += currentTextOffsetRates.y;
                            textAnchorRates.z = depthRateForText;
                            textObject = (GameObject) Instantiate(textObjectModel, textAnchorRates, Quaternion.identity);
                            textComponent = textObject.GetComponent< GUIText >();
                            if (textComponent != null) {
                                textComponent.lineSpacing = lineSpacing;

                                //- concatenate the lines building the text utterance in one string -
                                lineSetLength = textLineSet.Length;
                                // Joins the lines with newlines and no trailing newline;
                                // concatenating onto the initial null string starts from an empty
                                // string.
                                for (i=0; i < lineSetLength - 1; i++)
                                    textLineSetConcatenated += textLineSet[i] + "\n";
                                textLineSetConcatenated += textLineSet[lineSetLength - 1];
                                textComponent.text = textLineSetConcatenated;

                                pieceColor = textComponent.color;
                                // Text always starts transparent and always fades in at
                                // TEXT_FADE_SPEED, independent of the pieces' fade-in speed.
                                pieceColor.a = 0.0F;
                                textComponent.color = pieceColor;
                                textFadingIn = true;
                            }
                        }
                    }

                    //- set sound clip -
                    sounds = tDB.GetSounds(TextDatabase.ELEMENT_DIALOGUE);
                    if (sounds != null && sounds.Length > 0)
                        audioClip = sounds[0];
                }
            }

            // If neither pieces nor text were built, created stays false and Create can be called
            // again.
            if (textObject != null || pieceObjects != null) {
                created = true;
            }
        }
    }


    //-- Destroy --
    public void Destroy() {
        GUITexture pieceComponent = null;
        GameObject pieceObject = null;

        //- array of animated components and other helpers -
        pieceAnchorRates = null;
        pieceZoomHalfs = null;
        pieceSpeeds = null;


        //- destroy artwork components or components list, but not the container of that componentes nor the related resources (they are shared!) -
        if (pieceComponents != null) {
            for (int i=0; i < pieceComponents.Length; i++) {
                pieceComponent = pieceComponents[i];
                if (pieceComponent != null) {
                    // Only the reference to the texture is dropped; per the existing note the
                    // textures are shared and are not destroyed here.
                    pieceComponent.texture = null;
                    pieceComponents[i] = null;
                }
            }
            pieceComponents = null;
        }

        //- array of artworks -
        if (pieceTextures != null) {
            for (int i=0; i < pieceTextures.Length; i++)
                pieceTextures[i] = null;
            pieceTextures = null;
        }

        //- destroy 3D objects -
        if (pieceObjects != null) {
            for (int i=0; i < pieceObjects.Length; i++) {
                pieceObject = pieceObjects[i];
                if (pieceObject != null) {
                    // With an argument this resolves to Object.Destroy, not to this parameterless
                    // method, so it removes the cloned GameObject.
                    Destroy(pieceObject);
                    pieceObjects[i] = null;
                }
            }
            pieceObjects = null;
        }

        piecesFadingIn = false;
        piecesFadingOut = false;


        //- array of text lines -
        textLineSet = null;
        textComponent = null;

        //- destroy text object -
        if (textObject != null) {
            Destroy(textObject);
            textObject = null;
        }

        textFadingIn = false;
        textFadingOut = false;
        // Clearing created, started and finished together means Play and Pause are ignored until
        // Create runs again.
        created = false;
        started = false;
        finished = false;
        noFadeElapsed = 0.0F;


        //- stop audio -
        if (audioSource != null)
            audioSource.Stop();
        // The AudioSource itself belongs to this GameObject and is kept; only the stored clip is
        // dropped.
        audioClip = null;
    }


    //-- Play --
    public void Play() {
        // Only sets the flag that lets Update advance; a finished slide must be Reset before it
        // can be played again.
        if (created && !finished)
            started = true;
    }


    //-- Pause --
    public void Pause() {
        // Freezes fades, movement and the hold timer where they are, since Update does nothing
        // while started is false; audio already playing is not stopped.
        if (created && !finished)
            started = false;
    }


    //-- Reset --
    public void Reset() {
        // Rewinds a created slide to its state right after Create without rebuilding objects;
        // started is left unchanged, so a playing slide restarts its fades immediately.
        Texture2D pieceTexture = null;
        GUITexture pieceComponent = null;
        Color pieceColor = Color.black;
        float iniXScaleRate = 0.0F;
        float iniYScaleRate = 0.0F;
        Vector2[] pieceInitialScaling = null;

        if (created) {

            // Only the scaling arrays are needed here, because speeds and zooms were stored per
            // piece in Create and are not reset.
            switch (screenProportionMode) {
                default:
                case 0:
                    pieceInitialScaling = pieceInitialScalingSN;
                    break;
                case 1:
                    pieceInitialScaling = pieceInitialScalingTT;
                    break;
                case 2:
                    pieceInitialScaling = pieceInitialScalingPM;
                    break;
            }

            //- components -
            if (pieceComponents != null) {
                for (int i=0; i < pieceComponents.Length; i++) {
                    pieceComponent = pieceComponents[i];
                    if (pieceComponent != null) {
                        // Reads back the texture assigned in Create, so the starting inset is
                        // computed from the same texture size as before.
                        pieceTexture = pieceComponent.texture as Texture2D;
                        if (pieceTexture != null) {
                            if (pieceInitialScaling != null) {
                                if (pieceInitialScaling.Length > i) {
                                    iniXScaleRate = ((float) pieceTexture.width) * pieceInitialScaling[i].x;
                                    iniYScaleRate = ((float) pieceTexture.height) * pieceInitialScaling[i].y;
                                    pieceComponent.pixelInset = new Rect(0, -iniYScaleRate, iniXScaleRate, iniYScaleRate);
                                }
                                else
                                    pieceComponent.pixelInset = new Rect(0, -pieceTexture.height, pieceTexture.width, pieceTexture.height);
                            }
                            else
                                pieceComponent.pixelInset = new Rect(0, -pieceTexture.height, pieceTexture.width, pieceTexture.height);
                        }
                        else {
                            pieceComponent.pixelInset = new Rect(0, 0, 0, 0);
                        }

                        pieceColor = pieceComponent.color;
                        // Same rule as in Create, but the fade-in flag is also cleared explicitly
                        // because a previous run may have left it set.
                        if (piecesFadeInSpeed > 0.0F) {                           
                            pieceColor.a = 0.0F;
                            piecesFadingIn = true;
                        }
                        else {
                            pieceColor.a = 1.0F;
                            piecesFadingIn = false;
                        }
                        pieceComponent.color = pieceColor;
                        piecesFadingOut = false;
                    }
                }
            }


            //- text component -
            if (textComponent != null) {
                pieceColor = textComponent.color;
                pieceColor.a = 0.0F;
                textComponent.color = pieceColor;
                // The text fade-in is rearmed, so the dialogue sound plays again once it
                // completes.
                textFadingIn = true;
                textFadingOut = false;
            }

            //- cancel audio if playing -
            if (audioSource != null)
                audioSource.Stop();

            // Restarts the hold timer and clears finished so Update runs again.
            noFadeElapsed = 0.0F;
            finished = false;
        }
    }




    //-------------- PRIVATE METHODS -------------------------------

    //-- Update: fade in / fade out, check exit option --
    private void Update() {
        GUITexture pieceComponent = null;
        // Set when at least one piece still changed alpha with a positive speed this frame; when
        // no piece did, the current piece fade is over.
        bool acted = false;
        Color pieceColor = Color.black;
        Vector2 pieceSpeed = Vector2.zero;
        Vector2 pieceZoomHalf = Vector2.zero;
        Rect pieceRect = new Rect(0, 0, 0, 0);
        float pieceZoomHalfX = 0.0F;
        float pieceZoomHalfY = 0.0F;
        
        if (started && !finished) {


            //- update insets applying the speed registered in previous received parameters -
            if (pieceComponents != null) {
                for (int i=0; i < pieceComponents.Length; i++) {
                    pieceComponent = pieceComponents[i];
                    if (pieceComponent != null) {


                        //- fade -
                        if (piecesFadingIn) {
                            pieceColor = pieceComponent.color;
                            if (pieceColor.a < 1.0F) {
                                // With a zero speed the alpha snaps to 1 without setting acted, so
                                // the fade-in flag clears on this same frame.
                                if (piecesFadeInSpeed > 0.0F) {
                                    acted = true;
                                    pieceColor.a += piecesFadeInSpeed * Time.deltaTime;
                                    if (pieceColor.a > 1.0F)
                                        pieceColor.a = 1.0F;
                                }
                                else
                                    pieceColor.a = 1.0F;
                                pieceComponent.color = pieceColor;
                            }
                        }
                        else if (piecesFadingOut) {
                            pieceColor = pieceComponent.color;
                            if (pieceColor.a > 0.0F) {
                                // With a zero fade-out speed the alpha snaps to 0 in a single
                                // frame.
                                if (piecesFadeOutSpeed > 0.0F) {
                                    acted = true;
                                    pieceColor.a -= piecesFadeOutSpeed * Time.deltaTime;
                                    if (pieceColor.a < 0.0F)
                                        pieceColor.a = 0.0F;
                                }
                                else
                                    pieceColor.a = 0.0F;
                                pieceComponent.color = pieceColor;
                            }
                        }


                        //- move -
                        if (pieceSpeeds != null && pieceSpeeds.Length > i) {
                            pieceSpeed = pieceSpeeds[i];
                            pieceRect = pieceComponent.pixelInset;
                            // Movement never stops on its own; a piece keeps drifting at its fixed
                            // speed for as long as the slide runs.
                            pieceRect.x += pieceSpeed.x * Time.deltaTime;    //- left-bottom corner -
                            pieceRect.y += pieceSpeed.y * Time.deltaTime;
                            pieceComponent.pixelInset = pieceRect;
                        }


                        //- zoom (apart from changing the left-bottom corner, size of the frame needs to be recalculated to adjust the center) -
                        if (pieceZoomHalfs != null && pieceZoomHalfs.Length > i) {
                            pieceZoomHalf = pieceZoomHalfs[i];
                            pieceRect = pieceComponent.pixelInset;
                            // Example: 40 pixels per second at a frame time of 0.02 seconds moves
                            // the corner by -0.8 and grows the width by 1.6, keeping the centre in
                            // place; a negative z shrinks the piece the same way.
                            pieceZoomHalfX = pieceZoomHalf.x * Time.deltaTime;
                            pieceZoomHalfY = pieceZoomHalf.y * Time.deltaTime;
                            pieceRect.x -= pieceZoomHalfX;                  //- left-bottom corner -
                            pieceRect.y -= pieceZoomHalfY;
                            pieceRect.width += 2.0F * pieceZoomHalfX;         //- dimensions of the rectangle -
                            pieceRect.height += 2.0F * pieceZoomHalfY;
                            pieceComponent.pixelInset = pieceRect;
                        }
                    }
                }
                // A fade that ended on a frame where some piece reached its target still sets
                // acted, so the flag is cleared one frame later, when no alpha changes any more.
                if (!acted) {
                    if (piecesFadingIn)
                        piecesFadingIn = false;
                    if (piecesFadingOut)
                        piecesFadingOut = false;
                }
            }




            //- text -
            if (textComponent != null) {
                if (textFadingIn) {
                    pieceColor = textComponent.color;
                    if (pieceColor.a < 1.0F) {
                        // Once alpha reaches 1, the next frame takes the else branch, which ends
                        // the fade-in and starts the dialogue sound.
                        pieceColor.a += textFadeSpeed * Time.deltaTime;
                        if (pieceColor.a > 1.0F)
                            pieceColor.a = 1.0F;
                        textComponent.color = pieceColor;
                    }
                    else {
                        textFadingIn = false;
                        PlayAudioClip();
                    }
                }
                else if (textFadingOut) {
                    pieceColor = textComponent.color;
                    if (pieceColor.a > 0.0F) {
                        pieceColor.a -= textFadeSpeed * Time.deltaTime;
                        if (pieceColor.a < 0.0F)
                            pieceColor.a = 0.0F;
                        textComponent.color = pieceColor;
                    }
                    else {
                        // The text fade-out ends one frame after alpha reaches 0, matching the
                        // pieces' one-frame delay.
                        textFadingOut = false; 
                    }
                }
            }




            //- if no fading is in course (be it in or out), evaluate if is time to start time-out-based fade out in piece and text (text has to be considered outside the pieceComponents != null condition) -
            if (!piecesFadingIn && !textFadingIn && !piecesFadingOut && !textFadingOut) {

                // A negative duration fails this test from the start and also fails the check
                // below, so the slide never fades out or finishes on its own and must be ended
                // from outside.
                if (noFadeElapsed < noFadeDuration) {

                    noFadeElapsed += Time.deltaTime;
                    if (noFadeElapsed >= noFadeDuration) {
                        // The piece fade-out is armed even when fadeOutSpeed is zero; Update then
                        // drops every piece to alpha 0 in one frame.
                        if (pieceComponents != null)
                            piecesFadingOut = true;
                        if (textComponent != null)
                            textFadingOut = true;
                    }
                }

                else if (noFadeDuration >= 0.0F) {
                    finished = true;
                }
            }          
        }
    }


    //-- CurrentlyCreated --
    public bool CurrentlyCreated() {
        return created;
    }


    //-- CurrentlyStarted --
    public bool CurrentlyStarted() {
        return started;
    }


    //-- CurrentlyFinished --
    public bool CurrentlyFinished() {
        return finished;
    }


    //-- CurrentlyFadingIn --
    public bool CurrentlyFadingIn() {
        // Reports only the pieces' fade-in; the text may still be fading in when this returns
        // false.
        return piecesFadingIn;
    }


    //-- RedefineDepthRates --
    public void RedefineDepthRates(float depthRateForPieces, float depthRateForText) {
        GameObject pieceObject = null;
        Vector3 pieceAnchorRate = Vector3.zero;
        int lineSetLength;
        float pieceDepthSeparation = 0.0F;
        Vector2[] currentPieceOffsetRates = null;
        Vector2 currentTextOffsetRates = Vector2.zero;


        if (created) {
            switch (screenProportionMode) {
                default:
                case 0:
                    currentPieceOffsetRates = pieceOffsetRatesSN;
                    currentTextOffsetRates = textOffsetRatesSN;
                    break;
                case 1:
                    currentPieceOffsetRates = pieceOffsetRatesTT;
                    currentTextOffsetRates = textOffsetRatesTT;
                    break;
                case 2:
                    currentPieceOffsetRates = pieceOffsetRatesPM;
                    currentTextOffsetRates = textOffsetRatesPM;
                    break;
            }
            if (pieceObjects != null) {
                lineSetLength = pieceObjects.Length;
                // With no pieces the separation stays 0 and the loop below does not run.
                if (lineSetLength > 0)
                    pieceDepthSeparation = 0.1F / (float) lineSetLength;
                for (int i=0; i < lineSetLength; i++) {
                    pieceObject = pieceObjects[i];
                    if (pieceObject != null) {
                        //- get optional offset rates for X / Y and depth for Z -
                        pieceAnchorRate = Vector3.zero;
                        if (currentPieceOffsetRates != null && currentPieceOffsetRates.Length > i) {
                            pieceAnchorRate.x += currentPieceOffsetRates[i].x;
                            pieceAnchorRate.y += currentPieceOffsetRates[i].y;
                        }
                        pieceAnchorRate.z = depthRateForPieces + i * pieceDepthSeparation;
                        // Keeps the stored anchors in step with the moved objects when the array
                        // still matches in length.
                        if (pieceAnchorRates != null && pieceAnchorRates.Length > i)
                            pieceAnchorRates[i] = pieceAnchorRate;
                        pieceObject.transform.position = pieceAnchorRate;
                    }
                }
            }




            if (textObject != null) {

                textAnchorRates = Vector3.zero;
                textAnchorRates.x += currentTextOffsetRates.x;
                textAnchorRates.y += currentTextOffsetRates.y;
                textAnchorRates.z = depthRateForText;
                // The text keeps its x and y offsets; only its depth changes.
                textObject.transform.position = textAnchorRates;
            }
        }
    }


    //-- PlayAudioClip --
    public void PlayAudioClip() {
        if (audioSource != null && audioClip != null)
        {
            if (audioSource.isPlaying)
                audioSource.Stop();
            audioSource.clip = audioClip;
            audioSource.Play();
        }
    }
}

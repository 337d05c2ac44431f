/*
 * Grows a rectangular speech balloon, built from GUITexture objects, from a small box to a
 * configured size over successive frames. Once full size is reached, it shows an optional inner
 * texture and the joined text lines inside it, and on request it shrinks the balloon and destroys
 * its pieces. SetBalloonProperties must run before StartBalloonOpening does anything, and
 * SetInnerTextureProperties should follow it, because it reads the height rate and content anchor
 * set there. Update advances whichever phase the flags select. interactionLocked stays true from
 * the start of opening until the content is placed, and again from the start of closure until it
 * ends.
 */
using UnityEngine;

public class BalloonMenuItemBackup : MonoBehaviour {

	/// <summary>
	/// Each frame adds this fraction of the min-to-max size difference, so with 0.05 the balloon
	/// reaches full size after about 20 frames.
	/// </summary>
	public const float BALLOON_GROWTH_SPEED = 0.05f; // the inverse of the number of frames
													// during the speech balloon should develop
	public const float BALLOON_TO_CONTENT_RATE = 0.03f;	// computed proportionally to screen width and height
	/// <summary>
	/// Added to the z of the content anchor so text and inner texture sit at a different depth from
	/// the balloon pieces, which all share the balloon anchor's z.
	/// </summary>
	public const float BALLOON_TO_CONTENT_DEPTH = 0.5f; // proportional to arbitraty GUI space of 1
	/// <summary>
	/// Copied into lineSpacing in Awake and applied to the GUIText each time the balloon is filled.
	/// </summary>
	public const float LINE_SPACING = 0.8f; // text lines

	/// <summary>
	/// Prefab instantiated at textAnchorRates when the balloon fills. Without a GUIText on it the
	/// text is never set, so FillBalloon retries every frame and the balloon stays locked.
	/// </summary>
	public GameObject textObjectModel;      // for content texts
	/// <summary>
	/// Prefab instantiated for every GUITexture piece: the body, corners, margins and inner
	/// texture. Each piece is placed by its pixelInset rather than by its position.
	/// </summary>
	public GameObject textureObjectModel;   // for balloon textures and content textures

	/// <summary>
	/// Private copy of the caller's array, set only by SetLines. It stays null until then, and
	/// FillBalloon treats null as no text.
	/// </summary>
	private string[] lines; 	            // content texts
	private float lineSpacing;

	/// <summary>
	/// Phases run opening, then contentAppearing, then open, or closing, then finished. Update
	/// checks opening and contentAppearing first, so closure only advances once StartBalloonClosure
	/// has cleared both.
	/// </summary>
	private bool balloonSet;		        // balloon properties defined
	private bool balloonOpen;		        // balloon is already open
	private bool balloonOpening;	        // balloon is developing
	private bool balloonClosing;	        // balloon is closing
	private bool balloonFinished;	        // balloon is closed again and not playing
	private bool contentAppearing;	        // balloon has developed and content is appearing
	private bool interactionLocked;	        // balloon is preventing function access

    // balloon attributes and components
	private GameObject textObject;
	private GUIText textComponent;
	private GameObject textureObject;
	private GUITexture textureComponent;
	private GameObject innerTextureObject;
	private GUITexture innerTextureComponent;

	/// <summary>
	/// Fractions of screen width and height, turned into pixels by SetPixelDimensions.
	/// </summary>
	private float balloonWidthRate;	        // balloon dimensions (proportional to screen size 1)
	private float balloonHeightRate;

	private float balloonToContentRate;	    // balloon distance to content components (proportional to screen size 1)
	private float balloonToContentDepth;	// inner GUI space for balloon components (proportional to inner GUI space 1)

	/// <summary>
	/// Viewport-style positions from 0 to 1, used directly as instantiation positions for the GUI
	/// objects; pixel offsets come from pixelInset.
	/// </summary>
	private Vector3 balloonAnchorRates;	    // anchor positions relative to screen dimensions (proportional to screen size 1)
	private Vector3 contentAnchorRates;
	private Vector3 textureAnchorRates;
	private Vector3 textAnchorRates;

    // balloon area sizes, inner texture and color values
	private Rect minBalloonRect;		    // balloon area model sizes (proportional to screen size 1)
	private Rect maxBalloonRect;
	/// <summary>
	/// Starts as a copy of minBalloonRect when opening begins; after that, only width and height
	/// change.
	/// </summary>
	private Rect currentBalloonRect;

	/// <summary>
	/// Per-frame pixel increments derived in SetPixelDimensions; closing subtracts the same
	/// amounts.
	/// </summary>
	private float balloonGrowthSpeed;		// speed within which the balloon grows from min to max (proportional to screen size 1)
	private float balloonWidthSpeed;
	private float balloonHeightSpeed;

	private Texture2D balloonTexture;		// shared balloon texture
	private Color balloonTextureColor;

	/// <summary>
	/// Either supplied by the caller or generated. It is kept across openings, so the next fill
	/// reuses it.
	/// </summary>
	private Texture2D innerTexture;	        // texture behind the content (usually overlaid by it)
	private Color innerTextureColor;	    // inner texture color
	private int innerTextureWidth;	        // texture width (pixels on the screen)
	private int innerTextureHeight;		    // texture height (pixels on the screen)

    // balloon decoration styles, margins and corners
	private int decorationStyle;		    // style applied to decorate the balloon borders

	private Texture2D cornerTopLeftTexture;
	private Texture2D cornerTopRightTexture;
	private Texture2D cornerBottomLeftTexture;
	private Texture2D cornerBottomRightTexture;

	private GameObject cornerTopLeftObject;
	private GameObject cornerTopRightObject;
	private GameObject cornerBottomLeftObject;
	private GameObject cornerBottomRightObject;

	private GUITexture cornerTopLeftComponent;
	private GUITexture cornerTopRightComponent;
	private GUITexture cornerBottomLeftComponent;
	private GUITexture cornerBottomRightComponent;

	private Texture2D marginTopTexture;
	private Texture2D marginBottomTexture;
	private Texture2D marginLeftTexture;
	private Texture2D marginRightTexture;

	private GameObject marginTopObject;
	private GameObject marginBottomObject;
	private GameObject marginLeftObject;
	private GameObject marginRightObject;

	private GUITexture marginTopComponent;
	private GUITexture marginBottomComponent;
	private GUITexture marginLeftComponent;
	private GUITexture marginRightComponent;

	private AudioClip audioClip;           // audio clip played with the balloon appearance
	private AudioSource audioSource;	   // audio source component for above audio clip

	/// <summary>
	/// Resets every field so the component starts unconfigured. The AudioSource is looked up on the
	/// same GameObject; if there is none, PlayAudioClip does nothing.
	/// </summary>
	void Awake (){
		lines = null;
		lineSpacing = LINE_SPACING;
		balloonSet = false;
		balloonOpen = false;
		balloonOpening = false;
		balloonClosing = false;
		balloonFinished = false;
		contentAppearing = false;
		interactionLocked = false;

		textObject = null;
		textComponent = null;
		textureObject = null;
		textureComponent = null;
		innerTextureObject = null;
		innerTextureComponent = null;

		cornerTopLeftObject = null;
		cornerTopRightObject = null;
		cornerBottomLeftObject = null;
		cornerBottomRightObject = null;

		cornerTopLeftComponent = null;
		cornerTopRightComponent = null;
		cornerBottomLeftComponent = null;
		cornerBottomRightComponent = null;

		marginTopObject = null;
		marginBottomObject = null;
		marginLeftObject = null;
		marginRightObject = null;

		marginTopComponent = null;
		marginBottomComponent = null;
		marginLeftComponent = null;
		marginRightComponent = null;

		balloonWidthRate = 0f;
		balloonHeightRate = 0f;

		balloonToContentRate = BALLOON_TO_CONTENT_RATE;
		balloonToContentDepth = BALLOON_TO_CONTENT_DEPTH;

		balloonAnchorRates = new Vector3 (0f, 0f, 0f);
		contentAnchorRates = new Vector3 (0f, 0f, 0f);
		textureAnchorRates = new Vector3 (0f, 0f, 0f);
		textAnchorRates = new Vector3 (0f, 0f, 0f);

		minBalloonRect = new Rect (0f, 0f, 0f, 0f);
		maxBalloonRect = new Rect (0f, 0f, 0f, 0f);
		currentBalloonRect = new Rect (0f, 0f, 0f, 0f);

		balloonGrowthSpeed = BALLOON_GROWTH_SPEED;
		balloonWidthSpeed = 0f;
		balloonHeightSpeed = 0f;

		balloonTexture = null;
		balloonTextureColor = Color.black;

		innerTexture = null;
		innerTextureColor = Color.black;
		innerTextureWidth = 0;
		innerTextureHeight = 0;

		decorationStyle = -1;

		cornerTopLeftTexture = null;
		cornerTopRightTexture = null;
		cornerBottomLeftTexture = null;
		cornerBottomRightTexture = null;

		marginTopTexture = null;
		marginBottomTexture = null;
		marginLeftTexture = null;
		marginRightTexture = null;

		audioClip = null;
		audioSource = GetComponent<AudioSource> ();
	}

    // set the balloon properties:
    // screen anchor rates and size rates to screen pixels
    // balloon texture color and decoration style
	public void SetBalloonProperties(Vector3 anchorRates, float widthRate, float heightRate, Color newColor, int newDecorationStyle = 0){
		// Stores the anchor and size rates, converts them to pixels, builds the 1x1 body texture
		// and, for style 0, the decorations. Setting balloonSet is what lets StartBalloonOpening
		// proceed.
		balloonAnchorRates = anchorRates;

		// Offsets content inward and forward: anchor (0.1, 0.9, 0) gives content (0.13, 0.87,
		// 0.5). This also resets the text anchor, overwriting any value set earlier by
		// SetInnerTextureProperties.
		contentAnchorRates = new Vector3 (balloonAnchorRates.x + balloonToContentRate, balloonAnchorRates.y - balloonToContentRate, balloonAnchorRates.z + balloonToContentDepth);
		textAnchorRates = contentAnchorRates;

		balloonWidthRate = widthRate;
		balloonHeightRate = heightRate;
		SetPixelDimensions ();

		balloonSet = true;

		// A single pixel with Repeat wrap can be stretched by pixelInset to any balloon size with
		// one solid color.
		balloonTexture = new Texture2D (1, 1);
		balloonTextureColor = newColor;
		balloonTexture.SetPixel(0, 0, balloonTextureColor);
		balloonTexture.wrapMode = TextureWrapMode.Repeat;
		balloonTexture.Apply ();

		decorationStyle = newDecorationStyle;

		// Only style 0 fills the decoration fields. Other values leave them as they were, which is
		// null after Awake, so the balloon is drawn as a plain body.
		switch (decorationStyle) {
		case 0:
            // create new texture for each decoration component
			cornerTopLeftTexture = BalloonDecorator.CreateCornerFF(0, balloonTextureColor);
			cornerTopRightTexture = BalloonDecorator.CreateCornerFF(1, balloonTextureColor);
			cornerBottomLeftTexture = BalloonDecorator.CreateCornerFF(2, balloonTextureColor);
			cornerBottomRightTexture = BalloonDecorator.CreateCornerFF(3, balloonTextureColor);

			marginTopTexture = BalloonDecorator.CreateMarginFF(0, balloonTextureColor);
			marginBottomTexture = BalloonDecorator.CreateMarginFF(3, balloonTextureColor);
			marginLeftTexture = BalloonDecorator.CreateMarginFF(1, balloonTextureColor);
			marginRightTexture = BalloonDecorator.CreateMarginFF(2, balloonTextureColor);

            break;
		}
	}

	/// <summary>
	/// Example with a 1000x800 screen, anchor (0.1, 0.9), width rate 0.5 and height rate 0.3: min
	/// is (100, 720, 50, 40) and max is (100, 720, 500, 240). The speeds are then 0.05*450 = 22.5
	/// px and 0.05*200 = 10 px per frame. Screen size is read only here, at configuration time.
	/// </summary>
	private void SetPixelDimensions(){
        // the above rates of balloon dimensions and anchors are proportional to screen size 1
        // convert them to pixel sizes and anchors
		minBalloonRect = new Rect(balloonAnchorRates.x * Screen.width, balloonAnchorRates.y * Screen.height, Screen.width / 20f, Screen.height / 20f);
		maxBalloonRect = new Rect(balloonAnchorRates.x * Screen.width, balloonAnchorRates.y * Screen.height, balloonWidthRate * Screen.width, balloonHeightRate * Screen.height);

		balloonWidthSpeed = balloonGrowthSpeed * (maxBalloonRect.width - minBalloonRect.width);    // pixel growth speed calculated from min to max balloon area
		balloonHeightSpeed = balloonGrowthSpeed * (maxBalloonRect.height - minBalloonRect.height);
	}

    // set the inner texture properties:
    // either an externally supplied texture or a generated one with given pixel size and color
	public void SetInnerTextureProperties(Texture2D newTexture, float widthRate, Color newColor){
		// With no texture and a width rate of 0 or less, nothing changes. Height is the balloon
		// height rate minus two gaps: (0.3 - 0.06) * 800 = 192 px. Both sizes are clamped to at
		// least 1 px, so a supplied texture with a zero width rate is drawn 1 px wide.
		float innerTextureWidthRate = 0f;

		if (newTexture != null) {
			innerTexture = newTexture;
		} else if (widthRate > 0f) {
			innerTexture = new Texture2D (1, 1);
			innerTextureColor = newColor;
			innerTexture.SetPixel (0, 0, innerTextureColor);
			innerTexture.wrapMode = TextureWrapMode.Repeat;
			innerTexture.Apply ();
		}

		if(innerTexture != null){
			innerTextureWidth = (int) (widthRate * Screen.width);

			if (innerTextureWidth < 1) {
				innerTextureWidth = 1;
			}

			innerTextureWidthRate =  balloonHeightRate - 2f * balloonToContentRate;
			innerTextureHeight = (int) (innerTextureWidthRate * Screen.height);

			if (innerTextureHeight < 1) {
				innerTextureHeight = 1;
			}

			textureAnchorRates = contentAnchorRates;
			// Text is moved right past the inner texture plus one gap: content x 0.13 with width
			// rate 0.2 gives 0.13 + 0.2 + 0.03 = 0.36.
			textAnchorRates = new Vector3 (contentAnchorRates.x + widthRate +  balloonToContentRate, contentAnchorRates.y, contentAnchorRates.z);
		}
	}

    // set speech text and accompanying audio clip
	public void SetLines(string[] newLines, AudioClip newAudioClip){
		// A null or empty array is ignored entirely, including the audio clip, so the previous
		// lines and clip stay. Only the array is copied; the strings are shared.
		int index = 0;

		if (newLines != null) {
			index = newLines.Length;
			if (index > 0) {
				lines = new string[index];
				for (int i = 0; i<index; i++) {
					lines[i] = newLines[i];
				}
				audioClip = newAudioClip;
			}
		}
	}

    // balloon opening may be externally triggered if properties are set and balloon is closed/not playing
    // updates within while are triggered from Update
	public void StartBalloonOpening(){
		// Does nothing until properties are set or while already open. Pieces are created and the
		// size reset only from rest; if called mid-closure, growth resumes from the current size,
		// reusing the existing pieces.
		if (!balloonOpen && balloonSet) {
			if (!balloonOpening && !balloonClosing) {
				InitializeBalloonComponents ();
				currentBalloonRect = minBalloonRect;
			}
			balloonFinished = false;	
			balloonClosing = false;	
			balloonOpening = true;
			interactionLocked = true;
		}
	}

    // balloon closure may be externally triggered if balloon is open
    // updates within are triggered from Update
	public void StartBalloonClosure(){
		// Runs without any guard. Content is removed at once and the shrinking is left to Update.
		// If nothing was ever opened, the current size is already at or below the minimum, so the
		// next frame finishes immediately.
		if (balloonOpen) {
			EmptyBalloon ();
		}
		balloonOpen = false;
		balloonOpening = false;
		balloonClosing = true;
		contentAppearing = false;
		interactionLocked = true;
	}

	/// <summary>
	/// Width and height grow independently, and each is clamped at its maximum, so one may stop
	/// earlier than the other. The balloon counts as open only when both have stopped. In that same
	/// call FillBalloon runs, and it runs again every later frame until it succeeds.
	/// </summary>
	private void AdvanceBalloonOpening(){
		bool widthMaxReached = false;
		bool heightMaxReached = false;

		if (!balloonOpen) {
			currentBalloonRect.width += balloonWidthSpeed;
			if(currentBalloonRect.width >= maxBalloonRect.width){
				currentBalloonRect.width = maxBalloonRect.width;
				widthMaxReached = true;
			}
			currentBalloonRect.height += balloonHeightSpeed;
			if(currentBalloonRect.height >= maxBalloonRect.height){
				currentBalloonRect.height = maxBalloonRect.height;	
				heightMaxReached = true;
			}
			UpdateBalloonComponents ();

			if(widthMaxReached && heightMaxReached){
				balloonOpen = true;
				balloonOpening = false;
				contentAppearing = true;
			}

		}
		if (balloonOpen && contentAppearing) {
			FillBalloon ();
		}
	}

	/// <summary>
	/// Mirrors the growth, clamping each dimension at the minimum. Pieces are destroyed only once
	/// both dimensions are at the minimum; the text and inner texture were already removed when
	/// closure started.
	/// </summary>
	private void AdvanceBalloonClosure(){
		bool widthMinReached = false;
		bool heightMinReached = false;

		currentBalloonRect.width -= balloonWidthSpeed;
		if (currentBalloonRect.width <= minBalloonRect.width) {
			currentBalloonRect.width = minBalloonRect.width;
			widthMinReached = true;
		}
		currentBalloonRect.height -= balloonHeightSpeed;
		if (currentBalloonRect.height <= minBalloonRect.height) {
			currentBalloonRect.height = minBalloonRect.height;
			heightMinReached = true;
		}
		UpdateBalloonComponents ();

		if (widthMinReached && heightMinReached) {
			balloonClosing = false;
			interactionLocked = false;
			FinalizeBalloonComponents ();
			balloonFinished = true;
		}
	}

	/// <summary>
	/// Objects are created only if absent, and EmptyBalloon nulls them, so each opening
	/// instantiates them once. A missing inner texture or missing lines counts as done, so a
	/// balloon with neither unlocks immediately.
	/// </summary>
	private void FillBalloon(){
		bool innerTextureSet = false;
		bool linesSet = false;
		string wholeText = string.Empty;
		int maxTextLine = 0;

		if (innerTexture != null) {
			if (innerTextureObject == null) {
				innerTextureObject = (GameObject)Instantiate (textureObjectModel, textureAnchorRates, Quaternion.identity);
			}
			if (innerTextureComponent == null) {
				innerTextureComponent = innerTextureObject.GetComponent<GUITexture> ();
			}
			if (innerTextureComponent != null) {
				innerTextureComponent.texture = innerTexture;
				// Hangs the texture downward from its anchor, the same way as the body, with its
				// top edge at the anchor.
				innerTextureComponent.pixelInset = new Rect (0, -innerTextureHeight, innerTextureWidth, innerTextureHeight);
				innerTextureSet = true;
			}
		} else {
			innerTextureSet = true;
		}

		if (lines != null) {
			if (textObject == null) {
				textObject = (GameObject)Instantiate (textObjectModel, textAnchorRates, Quaternion.identity);
			}
			if (textComponent == null) {
				textComponent = textObject.GetComponent<GUIText> ();
			}
			if (textComponent != null) {
				textComponent.lineSpacing = lineSpacing;
				// SetLines never stores an empty array, so lines has at least one entry here. For
				// example, ["Yes", "No"] becomes "Yes\nNo".
				maxTextLine = lines.Length;
                // arrange content text lines
				for (int i = 0; i < maxTextLine - 1; i++) { // all non-last lines are followed by newlines
					wholeText = wholeText + lines [i] + "\n";
				} // last line does not need one
				wholeText += lines [maxTextLine - 1];
				textComponent.text = wholeText;
				linesSet = true;
			}
		} else {
			linesSet = true;
		}

		// Unlocks only when both parts are placed; otherwise contentAppearing stays true and
		// Update calls this again next frame.
		if (linesSet && innerTextureSet) {
			contentAppearing = false;	    // opening balloon triggers Update actions without further delay
			interactionLocked = false;      // potential of user access to option choices
		}
	}

	/// <summary>
	/// Removes only the content objects. innerTexture and lines are kept for the next fill.
	/// </summary>
	private void EmptyBalloon(){
		if (innerTextureComponent != null) {
			innerTextureComponent.texture = null;
			innerTextureComponent = null;
		}
		if (innerTextureObject != null) {
			Destroy (innerTextureObject);
			innerTextureObject = null;
		}
		if (textComponent != null) {
			textComponent.text = string.Empty;
			textComponent = null;
		}
		if (textObject != null) {
			Destroy (textObject);
			textObject = null;
		}
	}

	/// <summary>
	/// Called every frame. Growth and filling take precedence over closure in the flag check.
	/// </summary>
	void Update () {
		if (balloonOpening || contentAppearing) {
			AdvanceBalloonOpening ();
		} else if (balloonClosing) {
			AdvanceBalloonClosure ();
		}
	}

    // potential of user access to option choices is available after opening balloon
	public bool InteractionLocked(){
		// Always the inverse of ReactToChoice.
		return interactionLocked;
	}

    // instantiate all separate balloon textures (margins and corners) from their models
	private void InitializeBalloonComponents(){
		// Each piece is created only when its texture exists and its object is absent, so repeated
		// calls add no duplicates. All pieces share balloonAnchorRates; the first
		// UpdateBalloonComponents call gives them their layout.
		if (textureObject == null && balloonTexture != null) {
			textureObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (textureComponent == null && textureObject != null) {
			textureComponent = textureObject.GetComponent<GUITexture> ();
			if (textureComponent != null) {
				textureComponent.texture = balloonTexture;
			}
		}
		if (cornerTopLeftObject == null && cornerTopLeftTexture != null) {
			cornerTopLeftObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (cornerTopLeftComponent == null && cornerTopLeftObject != null) {
			cornerTopLeftComponent = cornerTopLeftObject.GetComponent<GUITexture> ();
			if (cornerTopLeftComponent != null) {
				cornerTopLeftComponent.texture = cornerTopLeftTexture;
			}
		}
		if (cornerTopRightObject == null && cornerTopRightTexture != null) {
			cornerTopRightObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (cornerTopRightComponent == null && cornerTopRightObject != null) {
			cornerTopRightComponent = cornerTopRightObject.GetComponent<GUITexture> ();
			if (cornerTopRightComponent != null) {
				cornerTopRightComponent.texture = cornerTopRightTexture;
			}
		}
		if (cornerBottomLeftObject == null && cornerBottomLeftTexture != null) {
			cornerBottomLeftObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (cornerBottomLeftComponent == null && cornerBottomLeftObject != null) {
			cornerBottomLeftComponent = cornerBottomLeftObject.GetComponent<GUITexture> ();
			if (cornerBottomLeftComponent != null) {
				cornerBottomLeftComponent.texture = cornerBottomLeftTexture;
			}
		}
		if (cornerBottomRightObject == null && cornerBottomRightTexture != null) {
			cornerBottomRightObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (cornerBottomRightComponent == null && cornerBottomRightObject != null) {
			cornerBottomRightComponent = cornerBottomRightObject.GetComponent<GUITexture> ();
			if (cornerBottomRightComponent != null) {
				cornerBottomRightComponent.texture = cornerBottomRightTexture;
			}
		}
		if (marginTopObject == null && marginTopTexture != null) {
			marginTopObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (marginTopComponent == null && marginTopObject != null) {
			marginTopComponent = marginTopObject.GetComponent<GUITexture> ();
			if (marginTopComponent != null) {
				marginTopComponent.texture = marginTopTexture;
			}
		}
		if (marginBottomObject == null && marginBottomTexture != null) {
			marginBottomObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (marginBottomComponent == null && marginBottomObject != null) {
			marginBottomComponent = marginBottomObject.GetComponent<GUITexture> ();
			if (marginBottomComponent != null) {
				marginBottomComponent.texture = marginBottomTexture;
			}
		}
		if (marginLeftObject == null && marginLeftTexture != null) {
			marginLeftObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (marginLeftComponent == null && marginLeftObject != null) {
			marginLeftComponent = marginLeftObject.GetComponent<GUITexture> ();
			if (marginLeftComponent != null) {
				marginLeftComponent.texture = marginLeftTexture;
			}
		}
		if (marginRightObject == null && marginRightTexture != null) {
			marginRightObject = (GameObject)Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity);
		}
		if (marginRightComponent == null && marginRightObject != null) {
			marginRightComponent = marginRightObject.GetComponent<GUITexture> ();
			if (marginRightComponent != null) {
				marginRightComponent.texture = marginRightTexture;
			}
		}
	}

    // change balloon textures while balloon opens or closes
    // positions depend on size
	private void UpdateBalloonComponents(){
		// The anchor is the body's top-left corner, with the body extending downward. Corners and
		// margins sit outside it. With a 500x240 body and 8x8 corners, top-right is at (500, 0)
		// and bottom-left at (-8, -248). Top and bottom margins stretch to the body width, and
		// left and right margins stretch to its height.
		if (textureComponent != null) {
			textureComponent.pixelInset = new Rect (0, -currentBalloonRect.height, currentBalloonRect.width, currentBalloonRect.height);
		}
		if (cornerTopLeftComponent != null) {
			cornerTopLeftComponent.pixelInset = new Rect (-cornerTopLeftTexture.width, 0, cornerTopLeftTexture.width, cornerTopLeftTexture.height);
		}
		if (cornerTopRightComponent != null) {
			cornerTopRightComponent.pixelInset = new Rect (currentBalloonRect.width, 0, cornerTopRightTexture.width, cornerTopRightTexture.height);
		}
		if (cornerBottomLeftComponent != null) {
			cornerBottomLeftComponent.pixelInset = new Rect (-cornerBottomLeftTexture.width, -1f * (currentBalloonRect.height + cornerBottomLeftTexture.height), cornerBottomLeftTexture.width, cornerBottomLeftTexture.height);
		}
		if (cornerBottomRightComponent != null) {
			cornerBottomRightComponent.pixelInset = new Rect (currentBalloonRect.width, -1f * (currentBalloonRect.height + cornerBottomRightTexture.height), cornerBottomRightTexture.width, cornerBottomRightTexture.height);
		}
		if (marginTopComponent != null) {
			marginTopComponent.pixelInset = new Rect (0, 0, currentBalloonRect.width, marginTopTexture.height);
		}
		if (marginBottomComponent != null) {
			marginBottomComponent.pixelInset = new Rect (0, -1f * (currentBalloonRect.height + marginBottomTexture.height), currentBalloonRect.width, marginBottomTexture.height);
		}
		if (marginLeftComponent != null) {
			marginLeftComponent.pixelInset = new Rect (-marginLeftTexture.width, -currentBalloonRect.height, marginLeftTexture.width, currentBalloonRect.height);
		}
		if (marginRightComponent != null) {
			marginRightComponent.pixelInset = new Rect (currentBalloonRect.width, -currentBalloonRect.height, marginRightTexture.width, currentBalloonRect.height);
		}
	}

    // upon closing balloon, delete all balloon texture objects and components
	private void FinalizeBalloonComponents(){
		// Destroys the body and the eight decoration objects but keeps their textures, so the next
		// opening can rebuild the pieces from them.
		if (textureComponent != null) {
			textureComponent.texture = null;
			textureComponent = null;
		}
		if (textureObject != null) {
			Destroy (textureObject);
			textureObject = null;
		}

		if (cornerTopLeftComponent != null) {
			cornerTopLeftComponent.texture = null;
			cornerTopLeftComponent = null;
		}
		if (cornerTopLeftObject != null) {
			Destroy (cornerTopLeftObject);
			cornerTopLeftObject = null;
		}

		if (cornerTopRightComponent != null) {
			cornerTopRightComponent.texture = null;
			cornerTopRightComponent = null;
		}
		if (cornerTopRightObject != null) {
			Destroy (cornerTopRightObject);
			cornerTopRightObject = null;
		}

		if (cornerBottomLeftComponent != null) {
			cornerBottomLeftComponent.texture = null;
			cornerBottomLeftComponent = null;
		}
		if (cornerBottomLeftObject != null) {
			Destroy (cornerBottomLeftObject);
			cornerBottomLeftObject = null;
		}

		if (cornerBottomRightComponent != null) {
			cornerBottomRightComponent.texture = null;
			cornerBottomRightComponent = null;
		}
		if (cornerBottomRightObject != null) {
			Destroy (cornerBottomRightObject);
			cornerBottomRightObject = null;
		}

		if (marginTopComponent != null) {
			marginTopComponent.texture = null;
			marginTopComponent = null;
		}
		if (marginTopObject != null) {
			Destroy (marginTopObject);
			marginTopObject = null;
		}

		if (marginBottomComponent != null) {
			marginBottomComponent.texture = null;
			marginBottomComponent = null;
		}
		if (marginBottomObject != null) {
			Destroy (marginBottomObject);
			marginBottomObject = null;
		}

		if (marginLeftComponent != null) {
			marginLeftComponent.texture = null;
			marginLeftComponent = null;
		}
		if (marginLeftObject != null) {
			Destroy (marginLeftObject);
			marginLeftObject = null;
		}

		if (marginRightComponent != null) {
			marginRightComponent.texture = null;
			marginRightComponent = null;
		}
		if (marginRightObject != null) {
			Destroy (marginRightObject);
			marginRightObject = null;
		}
	}

	/// <summary>
	/// Restarts the clip from the beginning if the source is already playing. Without an
	/// AudioSource or a clip it does nothing.
	/// </summary>
	public void PlayAudioClip(){

		if (audioSource != null && audioClip != null) {
			if(audioSource.isPlaying){
				audioSource.Stop();
			}
			audioSource.clip = audioClip;
			audioSource.Play();
		}
	}

    // logical expression tells if mouse cursor is within current balloon area
	public bool ContainsMouse(){
		// Input.mousePosition counts pixels from the bottom-left, and rect y is the top edge. With
		// a rect of (100, 720, 500, 240), a mouse at (300, 600) is inside, while (300, 450) is
		// outside because 450 < 480. Decorations lie outside the tested area, and the test always
		// returns false while the balloon is at rest.
		float mouseX = 0f;
		float mouseY = 0f;

		if (balloonOpen || balloonOpening || balloonClosing) {
			mouseX = Input.mousePosition.x;
			mouseY = Input.mousePosition.y;

			if (mouseX >= currentBalloonRect.x 
			    && mouseX <= currentBalloonRect.x + currentBalloonRect.width 
			    && mouseY <= currentBalloonRect.y 
			    && mouseY >= currentBalloonRect.y - currentBalloonRect.height) {
				
				return true;
			}
		}
		return false;
	}

    // logical expression tells if choice can be accessed
	public bool ReactToChoice(){
		// True only when neither opening, filling nor closing holds the lock.
		if (!interactionLocked) {
			return true;
		}
		return false;
	}

    // logical expression tells if balloon is completely closed
	public bool CurrentlyFinished(){
		// False from Awake until a closure completes, and reset by the next StartBalloonOpening.
		return balloonFinished;
	}
}

using UnityEngine;

/*
 * BalloonGeneric is the most restrictive class among all balloon types.
 * It defines generic balloons which are simply background textures with no text inside.
 * BalloonStatic inherits from BalloonGeneric and appends a text object with static text.
 * BalloonDynamic finally inherits from BalloonStatic and can contain dynamically changing text.
 */
public class BalloonGeneric : MonoBehaviour {
	
	// public constants
	public const float BALLOON_GROWTH_SPEED = 2f;
	public const float BALLOON_TO_MARKER_RATE = 0.015f;
	public const int GRADIENT_RESOLUTION = 10;
	public const float GRADIENT_MIN_COLOR = 0.3f;

	// public variables
	public GameObject textureObjectModel;

	// protected variables
	protected bool balloonSet;       	// has been initialized by StartBalloonOpening()
	protected bool balloonOpen;      	// is fully open
	protected bool balloonOpening;   	// is currently being opened
	protected bool balloonClosing;   	// is currently being closed
	protected bool balloonFinished;     // has been fully opened or closed
	protected bool balloonHidden;    	// has been temporarily hidden by Hide()
	protected bool contentAppearing; 	// has not yet appeared completely
	protected bool contentDisappearing; // has not yet disappeared completely
	protected bool interactionLocked;   // cannot be opened or closed until unlocked
	protected GameObject textureObject;
	private GUITexture textureComponent;
	protected float balloonWidthRate;
	protected float balloonHeightRate;
	protected Vector3 balloonAnchorRates; // defines position of this balloon's anchor corner
	protected Rect minBalloonRect;		  // defines ultimate pixel dimensions: bottom left at anchor, will be very small
	protected Rect maxBalloonRect;        // defines ultimate pixel dimensions: bottom left at anchor, top right not too far offscreen
	protected Rect currentBalloonRect;    // defines current pixel dimensions for actively moving corner
	protected float balloonGrowthSpeed;
	protected float balloonWidthSpeed;
	protected float balloonHeightSpeed;

	// private variables
	private Texture2D balloonTexture;
	private Color balloonTextureColor;
	private int decorationStyle; 
	// currently, there is only one decoration style (0) 
	// but in the future there could be alternative styles (border is lined etc.)
	private Texture2D cornerTopLeftTexture;
	private Texture2D cornerTopRightTexture;
	private Texture2D cornerBottomLeftTexture;
	private Texture2D cornerBottomRightTexture;
	protected GameObject cornerTopLeftObject;
	protected GameObject cornerTopRightObject;
	protected GameObject cornerBottomLeftObject;
	protected GameObject cornerBottomRightObject;
	private GUITexture cornerTopLeftComponent;
	private GUITexture cornerTopRightComponent;
	private GUITexture cornerBottomLeftComponent;
	private GUITexture cornerBottomRightComponent;
	private Texture2D marginTopTexture;
	private Texture2D marginBottomTexture;
	private Texture2D marginLeftTexture;
	private Texture2D marginRightTexture;
	protected GameObject marginTopObject;
	protected GameObject marginBottomObject;
	protected GameObject marginLeftObject;
	protected GameObject marginRightObject;
	protected GUITexture marginTopComponent;
	protected GUITexture marginBottomComponent;
	protected GUITexture marginLeftComponent;
	protected GUITexture marginRightComponent;
	private int gradientResolution;
	private float gradientMinColor;
	private int gradientTotalSteps;
	private float gradientColorStep;

	private GameObject[] markerObjects;
	private GUITexture[] markerComponents;
	private Texture2D[] markerTextures;
	private float markerWidthRate;
	private float markerHeightRate;
	private float markerWidth;
	private float markerHeight;
	private Color markerColor;
	private Vector3 markerAnchorRates;

	// local functions
	protected virtual void Awake () {
		// initialize flags
		balloonSet = false;
		balloonOpen = false;
		balloonOpening = false;
		balloonClosing = false;
		balloonFinished = false;
		balloonHidden = false;
		contentAppearing = false;      
		contentDisappearing = false;
		interactionLocked = false;
		// initialize game objects
		textureObject = null;
		textureComponent = null;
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
		markerObjects = null;
		markerComponents = null;
		// initialize ints and floats
		balloonWidthRate = 0f;
		balloonHeightRate = 0f;
		balloonAnchorRates = new Vector3 (0f, 0f, 0f);
		minBalloonRect = new Rect (0f, 0f, 0f, 0f);
		maxBalloonRect = new Rect (0f, 0f, 0f, 0f);
		currentBalloonRect = new Rect (0f, 0f, 0f, 0f);
		markerWidthRate = 0f;
		markerHeightRate = 0f;
		markerAnchorRates = new Vector3 (0f, 0f, 0f);
		markerWidth = 0f;
		markerHeight = 0f;
		markerColor = Color.white;
		// speed is in percentage of full rect per second (so group speed is in percent of pixels per second)
		balloonGrowthSpeed = BALLOON_GROWTH_SPEED;
		balloonWidthSpeed = 0f;
		balloonHeightSpeed = 0f;
		// set gradient parameters
		gradientResolution = GRADIENT_RESOLUTION; // must be at least 1
		if (gradientResolution < 1) {
			gradientResolution = 1;
		}
		gradientMinColor = GRADIENT_MIN_COLOR; // must not be negative
		if (gradientMinColor < 0f) {
			gradientMinColor = 0f;
		}
		// Two diagonals per resolution step, minus the corner, cover every pixel except (0,
		// res-1). Resolution 10 gives 18 steps. Resolution 1 gives 0 steps and a one-pixel texture
		// holding only the corner colour.
		gradientTotalSteps = (gradientResolution-1)*2;
		if (gradientTotalSteps > 0) {
			// Spreads the shade from 1.0 down to gradientMinColor across all diagonals, so the
			// darkest diagonal lands exactly on gradientMinColor.
			gradientColorStep = (1f-gradientMinColor)/(float)gradientTotalSteps; // represents a color shade decrement
		} else {
			gradientColorStep = 0f;
		}
		// initialize textures
		balloonTexture = null;
		balloonTextureColor = Color.black; 
		decorationStyle = -1;
		// lined frame decoration
		cornerTopLeftTexture = null;
		cornerTopRightTexture = null;
		cornerBottomLeftTexture = null;
		cornerBottomRightTexture = null;
		marginTopTexture = null;
		marginBottomTexture = null;
		marginLeftTexture = null;
		marginRightTexture = null;
		// static marker decoration
		markerTextures = null;
	}

	public virtual void SetBalloonProperties (Vector3 anchorRates, float widthRate, float heightRate,
	                                          Color newColor, int newDecorationStyle = 0) {
		// for compatibility with future calls in subclasses
		
		// make sure balloon is not open at the moment (easy closure)
		AbortBalloon ();

		// set new balloon's properties
		balloonAnchorRates = anchorRates;
		balloonWidthRate = widthRate;
		balloonHeightRate = heightRate;

		// position anchor of markers based on anchor of balloon
		float markerRateX = balloonAnchorRates.x + BALLOON_TO_MARKER_RATE;
		// The marker anchor sits 0.015 of the screen right of and below the balloon anchor. The
		// larger z places the markers in front of the balloon layers.
		float markerRateY = balloonAnchorRates.y - BALLOON_TO_MARKER_RATE;
		float markerRateZ = balloonAnchorRates.z + 0.05f;
		markerAnchorRates = new Vector3 (markerRateX, markerRateY, markerRateZ);
		
		// retain given marker dimensions
		markerWidthRate = balloonWidthRate - 0.03f;
		markerHeightRate = balloonHeightRate - 0.03f;

		// indicate that the balloon is ready to open up
		SetPixelDimensions ();
		balloonSet = true;

		// write new balloon properties
		balloonTexture = new Texture2D (gradientResolution, gradientResolution);
		// Pixel (0, res-1) is the top-left corner. The gradient loop below never writes it, so it
		// keeps the full, unshaded colour.
		balloonTextureColor = newColor;

		// we need the corner of the balloon to be solid colored
		balloonTexture.SetPixel (0, gradientResolution - 1, balloonTextureColor);

		// the color that we will descend downwards on our gradient fill
		float r = balloonTextureColor.r;
		float g = balloonTextureColor.g;
		float b = balloonTextureColor.b;

		// draw a 2D shade pyramid, where each pixel should represent a shaded version of the given color
		Color newPixelColor = Color.black;
		float colorLooper = 1.0f;
		// Each pass fills one diagonal where x - y equals loop - (res - 2), walking down-left.
		// Shade gets darker toward the bottom-right pixel (res-1, 0). With resolution 10 there are
		// 18 passes, and the step is (1 - 0.3) / 18 ≈ 0.0389. So the first diagonal uses 0.961 of
		// the colour and the last single pixel uses exactly 0.3.
		for (int loop = 0; loop < gradientTotalSteps; loop++) {
			colorLooper -= gradientColorStep;
			newPixelColor = new Color (colorLooper*r, colorLooper*g, colorLooper*b, 1.0f);
			int tempX = loop + 1; // increase by one
			int tempY = gradientResolution - 1; // reset back to top upon x exceeding limit
			// A start x beyond the last column is pulled back along the same diagonal, so the walk
			// begins at the texture's right edge instead of outside it.
			while (tempX > (gradientResolution - 1)) {
				tempX--;
				tempY--;
			}
			// go vertically downwards while y is still positive
			for (; ((tempX > -1) && (tempY > -1)); tempX--, tempY--) {
				balloonTexture.SetPixel (tempX, tempY, newPixelColor);
			}
		}

		// polish up the balloon texture colors that we have written
		balloonTexture.Apply ();

		// now, draw all corners and margins
		decorationStyle = newDecorationStyle;
		switch (decorationStyle) {
		case 0:
			// do this by appending transparent small squares
			cornerTopLeftTexture = BalloonDecorator.CreateCornerFF (0, balloonTextureColor);
			cornerTopRightTexture = BalloonDecorator.CreateCornerFF (1, balloonTextureColor);
			cornerBottomLeftTexture = BalloonDecorator.CreateCornerFF (2, balloonTextureColor);
			cornerBottomRightTexture = BalloonDecorator.CreateCornerFF (3, balloonTextureColor);
			marginTopTexture = BalloonDecorator.CreateMarginFF (0, balloonTextureColor);
			marginBottomTexture = BalloonDecorator.CreateMarginFF (3, balloonTextureColor);
			marginLeftTexture = BalloonDecorator.CreateMarginFF (1, balloonTextureColor);
			marginRightTexture = BalloonDecorator.CreateMarginFF (2, balloonTextureColor);
			break;
		}

		// draw marker corners and margins (if/when applicable)
		// 0 1 2
		// 3   4
		// 5 6 7 
		markerTextures = new Texture2D[8] {
			BalloonDecorator.CreateCornerCursor (0, markerColor),
			BalloonDecorator.CreateMarginCursor (0, markerColor),
			BalloonDecorator.CreateCornerCursor (1, markerColor),
			BalloonDecorator.CreateMarginCursor (1, markerColor),
			BalloonDecorator.CreateMarginCursor (2, markerColor),
			BalloonDecorator.CreateCornerCursor (2, markerColor),
			BalloonDecorator.CreateMarginCursor (3, markerColor),
			BalloonDecorator.CreateCornerCursor (3, markerColor)
		};
	}

	protected virtual void SetPixelDimensions () {
		// after setting relative wdith and height rates, transform them to pixel dimensions
		minBalloonRect = new Rect (balloonAnchorRates.x*Screen.width, balloonAnchorRates.y*Screen.height, 
		                           Screen.width/20f, Screen.height/20f);
		maxBalloonRect = new Rect (balloonAnchorRates.x*Screen.width, balloonAnchorRates.y*Screen.height, 
		                           balloonWidthRate*Screen.width, balloonHeightRate*Screen.height);
		
		// find pixels per second speed for our current screen
		balloonWidthSpeed = balloonGrowthSpeed*(maxBalloonRect.width-minBalloonRect.width);
		balloonHeightSpeed = balloonGrowthSpeed*(maxBalloonRect.height-minBalloonRect.height);
		
		// secondly, get pixel dimensions for the markers
		markerWidth = markerWidthRate*Screen.width;
		markerHeight = markerHeightRate*Screen.height;
	}

	public virtual void StartBalloonOpening () {
		// this will open the balloon gently, then force buttons to appear
		if (balloonSet) { // somebody has already set this balloon, allow sending new balloon
			if (!balloonOpen) { // balloon is not open

				// there is(not) something wrong with the balloon
				if ((!balloonOpening)&&(!balloonClosing)) {
					// only if the balloon is not moving at the moment, 
					// should we instantiate and take our balloon to the initial pixel dimensions
					InitializeBalloonComponents ();
					// we need to set the "current" dimensions to minimum so that we are able to grow it
					currentBalloonRect = minBalloonRect;
					// apply changes to current (actual) balloon rect onto balloon components
					UpdateBalloonComponents ();
				}

				// balloon cannot have finished something that had not completely begun
				balloonFinished = false; 

				// balloon should not be closing if not open (or about to open)
				balloonClosing = false; 
				
				// wait for balloon to completely open, then let buttons appear
				balloonOpening = true; 

				// content should not appear until balloon is open
				contentAppearing = false;  

			} else { // balloon is already open, display content
				// Already open: only the content is redrawn. The rect is not touched.
				contentAppearing = true;
			}

			// balloon should not disappear at the same time with opening up
			interactionLocked = true;
			// content should not be disappearing when balloon is opening
			contentDisappearing = false;
		}
	}

	public virtual void StartBalloonClosure () {
		// put the balloon closing lock in place
		// closes immediately if balloon is completely opened, else waits until balloon is closed
		if (balloonSet) { // somebody has already set this balloon, allow sending new balloon
			// content should not appear if closure process has started
			contentAppearing = false;
			// balloon should not close while closing already
			interactionLocked = true;
			// start closing the balloon
			balloonClosing = true;
			// close currently opening balloon (if opening in progress)
			balloonOpening = false;
			
			// if balloon is completely open, content should start disappearing
			// balloon should be closed after content disappears
			if (balloonOpen) {
				contentDisappearing = true;
			}
			else {
				contentDisappearing = false;
			}
		}
	}

	private void AdvanceBalloonOpening () {
		// widen the balloon until pixel dimensions match the intented dimensions
		bool widthFull = false;
		bool heightFull = false;
		
		// as long as balloon dimensions are not completely reached, continue on balloon draw
		if (!balloonOpen) {
			// expand the width of the balloon
			currentBalloonRect.width += balloonWidthSpeed*Time.deltaTime;
			// The sign of the speed decides whether the max is reached from below or from above.
			// With a negative speed the rect shrinks toward a max that is smaller than min.
			if (balloonWidthSpeed >= 0f) {
				if (currentBalloonRect.width >= maxBalloonRect.width) {
					currentBalloonRect.width = maxBalloonRect.width;
					widthFull = true;
				}
			}
			else {
				if (currentBalloonRect.width <= maxBalloonRect.width) {
					currentBalloonRect.width = maxBalloonRect.width;
					widthFull = true;
				}
			}

			// expand the height of the balloon
			currentBalloonRect.height += balloonHeightSpeed*Time.deltaTime;

			if (balloonHeightSpeed >= 0f) {
				if (currentBalloonRect.height >= maxBalloonRect.height) {
					currentBalloonRect.height = maxBalloonRect.height;
					heightFull = true;
				}
			}
			else {
				if (currentBalloonRect.height <= maxBalloonRect.height) {
					currentBalloonRect.height = maxBalloonRect.height;
					heightFull = true;
				}
			}

			// update balloon components to reflect our changed balloon dimensions
			UpdateBalloonComponents ();
			
			// if balloon is completely drawn by now, bring buttons forth
			if (widthFull && heightFull) {
				balloonOpen = true;
				balloonOpening = false;
				contentAppearing = true;
			} 
		}

		// if balloon is already drawn, make sure content is drawn too
		if ((balloonOpen)&&(contentAppearing)) {
			FillBalloon();
			// The lock is released only once FillBalloon has cleared contentAppearing. An override
			// that keeps it set holds the lock over later frames.
			if (!contentAppearing) {
				interactionLocked = false;
			}
		}
	}
	
	/// <summary>
	/// With immediately set, components are destroyed after one step whatever their size. This
	/// happens only when the content is already gone after EmptyBalloon, because an override that
	/// keeps contentDisappearing set skips the shrink step entirely.
	/// </summary>
	protected virtual void AdvanceBalloonClosure (bool immediately = false) {
		// shorten the balloon until pixel dimensions match the minimum balloon dimensions
		bool widthEmpty = false;
		bool heightEmpty = false;
		
		// if a pop is desired (i.e. difficult case)
		if (contentDisappearing) {
			EmptyBalloon(immediately);
		} 
		
		// if content is gone at the moment (or after screen switch), close the balloon
		if ((!contentDisappearing)&&(balloonClosing)) {
			// Counts as not open from the first shrinking frame, which stops ContainsMouse and
			// AddSelectionMarker from treating it as fully open.
			balloonOpen = false;
			
			// shorten the width of the balloon
			currentBalloonRect.width -= balloonWidthSpeed*Time.deltaTime;
			if (balloonWidthSpeed >= 0f) {
				if (currentBalloonRect.width <= minBalloonRect.width) {
					currentBalloonRect.width = minBalloonRect.width;
					widthEmpty = true;
				}
			}
			else {
				if (currentBalloonRect.width >= minBalloonRect.width) {
					currentBalloonRect.width = minBalloonRect.width;
					widthEmpty = true;
				}
			}
			
			// shorten the height of the balloon
			currentBalloonRect.height -= balloonHeightSpeed*Time.deltaTime;
			if (balloonHeightSpeed >= 0f) {
				if (currentBalloonRect.height <= minBalloonRect.height) {
					currentBalloonRect.height = minBalloonRect.height;
					heightEmpty = true;
				}
			}
			else {
				if (currentBalloonRect.height >= minBalloonRect.height) {
					currentBalloonRect.height = minBalloonRect.height;
					heightEmpty = true;
				}
			}
			
			// update balloon components to reflect our changed balloon dimensions
			UpdateBalloonComponents ();
			
			// if balloon is completely closed by now, release the balloon components
			if ((widthEmpty && heightEmpty)||(immediately)) {
				balloonClosing = false;
				interactionLocked = false;
				// Components are destroyed, but the textures are kept, so StartBalloonOpening can
				// rebuild them without new properties.
				FinalizeBalloonComponents();
				// do(not) destroy the balloon
				balloonFinished = true;
			}
		}
	}

	protected virtual void FillBalloon () {
		// refreshes the content part of the balloon
		contentAppearing = false;
	}
	
	protected virtual void EmptyBalloon (bool immediately = false) {
		// empties the content part of the balloon
		RemoveSelectionMarker();
		contentDisappearing = false;
	}

	/// <summary>
	/// Closure with immediately set removes the components within this call instead of over later
	/// frames.
	/// </summary>
	public virtual void AbortBalloon () {
		// leave and never come back
		StartBalloonClosure ();
		AdvanceBalloonClosure (true);
	}

	// update is called by unity engine every frame
	protected virtual void Update () {
		// Opening takes priority. When both flags are set in the same frame, closing waits.
		if ((balloonOpening)||(contentAppearing)) {
			// there is a change inside balloon looks
			AdvanceBalloonOpening ();
		} else if ((balloonClosing)||(contentDisappearing)) {
			// there is a change inside balloon looks
			AdvanceBalloonClosure ();
		}
	}
	
	// accessors for the balloon state
	public bool InteractionLocked () {
		return interactionLocked;
	}

	/// <summary>
	/// Idle means closed and not moving. A hidden balloon can still be idle or open.
	/// </summary>
	public bool IsIdle () {
		// so that balloon is not to disappear/appear at the moment
		if (!balloonOpen && !balloonOpening && !balloonClosing) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Open and not moving. A balloon that is open but still showing content still counts as open.
	/// </summary>
	public bool IsOpen () {
		// so that balloon is not to disappear/appear at the moment
		if (balloonOpen && !balloonOpening && !balloonClosing) {
			return true;
		} else {
			return false;
		}
	}

	public virtual void Hide () {
		// turn off visibility of the balloon (i.e. textureComponent) 
		// also, do not allow other functions to open/close the balloon at this time
		if (!balloonHidden && (textureComponent != null)) {
			textureComponent.enabled = false;
			if (cornerTopLeftComponent != null) {
				cornerTopLeftComponent.enabled = false;
			}
			if (cornerTopRightComponent != null) {
				cornerTopRightComponent.enabled = false;
			}
			if (cornerBottomLeftComponent != null) {
				cornerBottomLeftComponent.enabled = false;
			}
			if (cornerBottomRightComponent != null) {
				cornerBottomRightComponent.enabled = false;
			}
			if (marginTopComponent != null) {
				marginTopComponent.enabled = false;
			}
			if (marginLeftComponent != null) {
				marginLeftComponent.enabled = false;
			}
			if (marginRightComponent != null) {
				marginRightComponent.enabled = false;
			}
			if (marginBottomComponent != null) {
				marginBottomComponent.enabled = false;
			}
			balloonHidden = true;
		}
	}

	public virtual void Show () {
		// turn on visibility of the balloon (i.e. textureComponent)
		// also, again allow other functions to open/close the balloon
		if ((balloonHidden) && (textureComponent != null)) {
			textureComponent.enabled = true;
			if (cornerTopLeftComponent != null) {
				cornerTopLeftComponent.enabled = true;
			}
			if (cornerTopRightComponent != null) {
				cornerTopRightComponent.enabled = true;
			}
			if (cornerBottomLeftComponent != null) {
				cornerBottomLeftComponent.enabled = true;
			}
			if (cornerBottomRightComponent != null) {
				cornerBottomRightComponent.enabled = true;
			}
			if (marginTopComponent != null) {
				marginTopComponent.enabled = true;
			}
			if (marginLeftComponent != null) {
				marginLeftComponent.enabled = true;
			}
			if (marginRightComponent != null) {
				marginRightComponent.enabled = true;
			}
			if (marginBottomComponent != null) {
				marginBottomComponent.enabled = true;
			}
			balloonHidden = false;
		}
	}

	/// <summary>
	/// Creates only the pieces that are missing and have a texture. Calling it again never
	/// duplicates objects, and a balloon with no decoration textures gets only the background.
	/// </summary>
	protected void InitializeBalloonComponents () {
		// writes corner objects and property values attached to them

		// append texture object
		if ((textureObject == null)&&(balloonTexture != null)) {
			// All layers share the one anchor. Each layer is then shifted by its own pixelInset in
			// UpdateBalloonComponents.
			textureObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((textureComponent == null) && (textureObject != null)) {
			textureComponent = textureObject.GetComponent<GUITexture>();
			if (textureComponent != null) {
				textureComponent.texture = balloonTexture;
			}
		}
		
		// render corners
		if ((cornerTopLeftObject == null)&&(cornerTopLeftTexture != null)) {
			cornerTopLeftObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((cornerTopLeftComponent == null) && (cornerTopLeftObject != null)) {
			cornerTopLeftComponent = cornerTopLeftObject.GetComponent<GUITexture>();
			if (cornerTopLeftComponent != null) {
				cornerTopLeftComponent.texture = cornerTopLeftTexture;
			}
		}
		// top right corner object
		if ((cornerTopRightObject == null)&&(cornerTopRightTexture != null)) {
			cornerTopRightObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((cornerTopRightComponent == null) && (cornerTopRightObject != null)) {
			cornerTopRightComponent = cornerTopRightObject.GetComponent<GUITexture>();
			if (cornerTopRightComponent != null) {
				cornerTopRightComponent.texture = cornerTopRightTexture;
			}
		}
		// bottom left corner object
		if ((cornerBottomLeftObject == null)&&(cornerBottomLeftTexture != null)) {
			cornerBottomLeftObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((cornerBottomLeftComponent == null) && (cornerBottomLeftObject != null)) {
			cornerBottomLeftComponent = cornerBottomLeftObject.GetComponent<GUITexture>();
			if (cornerBottomLeftComponent != null) {
				cornerBottomLeftComponent.texture = cornerBottomLeftTexture;
			}
		}
		// bottom right corner object
		if ((cornerBottomRightObject == null)&&(cornerBottomRightTexture != null)) {
			cornerBottomRightObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((cornerBottomRightComponent == null) && (cornerBottomRightObject != null)) {
			cornerBottomRightComponent = cornerBottomRightObject.GetComponent<GUITexture>();
			if (cornerBottomRightComponent != null) {
				cornerBottomRightComponent.texture = cornerBottomRightTexture;
			}
		}
		
		// render margins
		if ((marginTopObject == null)&&(marginTopTexture != null)) {
			marginTopObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((marginTopComponent == null) && (marginTopObject != null)) {
			marginTopComponent = marginTopObject.GetComponent<GUITexture>();
			if (marginTopComponent != null) {
				marginTopComponent.texture = marginTopTexture;
			}
		}
		// bottom margin
		if ((marginBottomObject == null)&&(marginBottomTexture != null)) {
			marginBottomObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((marginBottomComponent == null) && (marginBottomObject != null)) {
			marginBottomComponent = marginBottomObject.GetComponent<GUITexture>();
			if (marginBottomComponent != null) {
				marginBottomComponent.texture = marginBottomTexture;
			}
		}
		// left margin
		if ((marginLeftObject == null)&&(marginLeftTexture != null)) {
			marginLeftObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((marginLeftComponent == null) && (marginLeftObject != null)) {
			marginLeftComponent = marginLeftObject.GetComponent<GUITexture>();
			if (marginLeftComponent != null) {
				marginLeftComponent.texture = marginLeftTexture;
			}
		}
		// right margin
		if ((marginRightObject == null)&&(marginRightTexture != null)) {
			marginRightObject = Instantiate (textureObjectModel, balloonAnchorRates, Quaternion.identity) as GameObject;
		}
		if ((marginRightComponent == null) && (marginRightObject != null)) {
			marginRightComponent = marginRightObject.GetComponent<GUITexture>();
			if (marginRightComponent != null) {
				marginRightComponent.texture = marginRightTexture;
			}
		}
		
	}

	protected void UpdateBalloonComponents () {
		// update balloon components to reflect width or height changes
		if (textureComponent != null) {
			// Insets grow downward and rightward from the anchor: y = -height puts the balloon
			// below the anchor point. Corners and margins sit outside this rect on all sides.
			textureComponent.pixelInset = new Rect (0f, -currentBalloonRect.height, currentBalloonRect.width, currentBalloonRect.height);
		}
		if (cornerTopLeftComponent != null) {
			// Corners keep their texture size and only move with the current width and height.
			// Margins stretch along one side.
			cornerTopLeftComponent.pixelInset = new Rect (-cornerTopLeftTexture.width, 0f, cornerTopLeftTexture.width, cornerTopLeftTexture.height);
		}
		if (cornerTopRightComponent != null) {
			cornerTopRightComponent.pixelInset = new Rect (currentBalloonRect.width, 0f, cornerTopRightTexture.width, cornerTopRightTexture.height);
		}
		if (cornerBottomLeftComponent != null) {
			cornerBottomLeftComponent.pixelInset = new Rect (-cornerBottomLeftTexture.width, -1*(currentBalloonRect.height+cornerBottomLeftTexture.height), cornerBottomLeftTexture.width, cornerBottomLeftTexture.height);
		}
		if (cornerBottomRightComponent != null) {
			cornerBottomRightComponent.pixelInset = new Rect (currentBalloonRect.width, -1*(currentBalloonRect.height+cornerBottomRightTexture.height), cornerBottomRightTexture.width, cornerBottomRightTexture.height);
		}
		if (marginTopComponent != null) {
			marginTopComponent.pixelInset = new Rect (0f, 0f, currentBalloonRect.width, marginTopTexture.height);
		}
		if (marginBottomComponent != null) {
			marginBottomComponent.pixelInset = new Rect (0f, -1*(currentBalloonRect.height+marginBottomTexture.height), currentBalloonRect.width, marginBottomTexture.height);
		}
		if (marginLeftComponent != null) {
			marginLeftComponent.pixelInset = new Rect (-marginLeftTexture.width, -currentBalloonRect.height, marginLeftTexture.width, currentBalloonRect.height);
		}
		if (marginRightComponent != null) {
			marginRightComponent.pixelInset = new Rect (currentBalloonRect.width, -currentBalloonRect.height, marginRightTexture.width, currentBalloonRect.height);
		}
	}

	protected virtual void FinalizeBalloonComponents() {
		// balloon disappeared, empty balloon component variables
		if (textureComponent != null) {
			// The texture is cleared before the object is destroyed. Destroy takes effect later in
			// the frame, so the layer is not drawn with a stale texture meanwhile.
			textureComponent.texture = null;
			textureComponent = null;
		}
		if (textureObject != null) {
			Destroy(textureObject);
			textureObject = null;
		}
		
		// empty decoration component variables
		if (cornerTopLeftComponent != null) {
			cornerTopLeftComponent.texture = null;
			cornerTopLeftComponent = null;
		}
		if (cornerTopLeftObject != null) {
			Destroy(cornerTopLeftObject);
			cornerTopLeftObject = null;
		}
		if (cornerTopRightComponent != null) {
			cornerTopRightComponent.texture = null;
			cornerTopRightComponent = null;
		}
		if (cornerTopRightObject != null) {
			Destroy(cornerTopRightObject);
			cornerTopRightObject = null;
		}
		if (cornerBottomLeftComponent != null) {
			cornerBottomLeftComponent.texture = null;
			cornerBottomLeftComponent = null;
		}
		if (cornerBottomLeftObject != null) {
			Destroy(cornerBottomLeftObject);
			cornerBottomLeftObject = null;
		}
		if (cornerBottomRightComponent != null) {
			cornerBottomRightComponent.texture = null;
			cornerBottomRightComponent = null;
		}
		if (cornerBottomRightObject != null) {
			Destroy(cornerBottomRightObject);
			cornerBottomRightObject = null;
		}
		if (marginTopComponent != null) {
			marginTopComponent.texture = null;
			marginTopComponent = null;
		}
		if (marginTopObject != null) {
			Destroy(marginTopObject);
			marginTopObject = null;
		}
		if (marginBottomComponent != null) {
			marginBottomComponent.texture = null;
			marginBottomComponent = null;
		}
		if (marginBottomObject != null) {
			Destroy(marginBottomObject);
			marginBottomObject = null;
		}
		if (marginLeftComponent != null) {
			marginLeftComponent.texture = null;
			marginLeftComponent = null;
		}
		if (marginLeftObject != null) {
			Destroy(marginLeftObject);
			marginLeftObject = null;
		}
		if (marginRightComponent != null) {
			marginRightComponent.texture = null;
			marginRightComponent = null;
		}
		if (marginRightObject != null) {
			Destroy(marginRightObject);
			marginRightObject = null;
		}

		// make sure that balloon is visible (not hidden) when opened again
		balloonHidden = false;
	}

	public virtual bool ContainsMouse () {
		// in case of multiple monitors, the system should be able to infer the current monitor
		float mouseX = Input.mousePosition.x;
		float mouseY = Input.mousePosition.y;

		// local variables for modularity
		Rect boundRect = currentBalloonRect;
		Texture2D decorationTexture = null;
		// get rect variable sizes for each balloon decoration
		if (balloonOpen || balloonOpening || balloonClosing) { // in case balloon is not fully opened, current rect is the natural rect
			if (marginTopComponent != null) {
				decorationTexture = (Texture2D)marginTopComponent.texture; // shortcut: grab variables from the actual balloon
				if (decorationTexture != null) {
					// The rect's y is the top edge, since the balloon hangs below it. Moving y up
					// by the top margin height and adding that height covers the margin above the
					// anchor.
					boundRect.y += decorationTexture.height;
					boundRect.height += decorationTexture.height;
				}
			}
			if (marginLeftComponent != null) {
				decorationTexture = (Texture2D)marginLeftComponent.texture; // shortcut: grab variables from the actual balloon
				if (decorationTexture != null) {
					// The left margin widens the rect leftward, so x moves back by the same width.
					boundRect.x -= decorationTexture.width;
					boundRect.width += decorationTexture.width;
				}
			}
			if (marginRightComponent != null) {
				decorationTexture = (Texture2D)marginRightComponent.texture; // shortcut: grab variables from the actual balloon
				if (decorationTexture != null) {
					boundRect.width += decorationTexture.width;
				}
			}
			if (marginBottomComponent != null) {
				decorationTexture = (Texture2D)marginBottomComponent.texture; // shortcut: grab variables from the actual balloon
				if (decorationTexture != null) {
					boundRect.height += decorationTexture.height;
				}
			}

			// The vertical test runs downward from y because the balloon hangs below its anchor.
			// The edges themselves count as inside.
			if (mouseX >= boundRect.x &&
			    mouseX <= boundRect.x + boundRect.width &&
			    mouseY <= boundRect.y &&
			    mouseY >= boundRect.y - boundRect.height) {
				// balloon is visible and mouse is inside balloon
				return true;
			}
		}
		// balloon is closed or mouse is outside balloon
		return false;
	}
	
	/// <summary>
	/// Set when a closure completes, and cleared again by the next StartBalloonOpening.
	/// </summary>
	public bool CurrentlyFinished () {
		return balloonFinished;
	}
	
	public void AddSelectionMarker () {
		// it will create a cursor around the symbol (to indicate that the balloon is still visible but selected)
		GameObject newObject;
		GUITexture newLineComponent;
		Texture2D newLineTexture;
		
		// Markers appear only on a fully open balloon, and only once. Calling again while they
		// exist does nothing until RemoveSelectionMarker clears both arrays.
		if ((balloonOpen) && (textureObjectModel != null)) {
			if ((markerObjects == null) && (markerComponents == null) && (markerTextures != null)) {
				markerObjects = new GameObject[8];
				markerComponents = new GUITexture[8];
				for (int looper = 0; looper < 8; looper++) {
					newObject = Instantiate (textureObjectModel, markerAnchorRates, Quaternion.identity) as GameObject;
					markerObjects[looper] = newObject;
					if (newObject != null) {
						newLineComponent = newObject.GetComponent<GUITexture>();
						markerComponents[looper] = newLineComponent;
						if ((newLineComponent != null) && (looper < markerTextures.Length)) {
							newLineTexture = markerTextures[looper];
							if (newLineTexture != null) {
								newLineComponent.texture = newLineTexture;
								int w = newLineTexture.width;
								int h = newLineTexture.height;
								float mw = markerWidth;
								float mh = markerHeight;
								// Index layout follows the 3x3 grid in SetBalloonProperties, with
								// 4 being the right side and the centre empty. Corners keep their
								// texture size. Indices 1 and 6 stretch to the marker width, and 3
								// and 4 to the marker height.
								switch (looper) {
								case 0:
									newLineComponent.pixelInset = new Rect (-w, 0f, w, h);
									break;
								case 1:
									newLineComponent.pixelInset = new Rect (0f, 0f, mw, h);
									break;
								case 2:
									newLineComponent.pixelInset = new Rect (markerWidth, 0f, w, h);
									break;
								case 3:
									newLineComponent.pixelInset = new Rect (-w, -mh, w, mh);
									break;
								case 4:
									newLineComponent.pixelInset = new Rect (markerWidth, -mh, w, mh);
									break;
								case 5:
									newLineComponent.pixelInset = new Rect (-w, -mh-h, w, h);
									break;
								case 6:
									newLineComponent.pixelInset = new Rect (0f, -mh-h, mw, h);
									break;
								case 7:
									newLineComponent.pixelInset = new Rect (markerWidth, -mh-h, w, h);
									break;
								}
							}
						}
					} else {
						// A failed instantiation leaves both slots null. RemoveSelectionMarker
						// skips null entries.
						markerComponents[looper] = null;
					}
				}
			}
		}
	}
	
	public void RemoveSelectionMarker () {
		GUITexture newLineComponent;
		GameObject newObject;
		
		// Safe to call with no markers. Each array is cleared only after its own elements are
		// released.
		if (markerComponents != null) {
			for (int looper = 0; looper < markerComponents.Length; looper++) {
				newLineComponent = markerComponents[looper];
				if (newLineComponent != null) {
					newLineComponent.texture = null;
					markerComponents[looper] = null;
				}
			}
			markerComponents = null;
		}
		
		if (markerObjects != null) {
			for (int looper = 0; looper < markerObjects.Length; looper++) {
				newObject = markerObjects[looper];
				if (newObject != null) {
					Destroy(newObject);
					markerObjects[looper] = null;
				}
			}
			markerObjects = null;
		}
	}

}

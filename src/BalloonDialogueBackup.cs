/*
 * Drives a dialogue balloon drawn with legacy GUITexture and GUIText objects. A caller sets slot,
 * colour and decoration with SetBalloonProperties while the balloon is idle, then queues line sets
 * with AddLineSet, each with an optional audio clip. Each ShowNextLineSet call, made directly or
 * through ReactToLeftClick or ReactToDirections, either opens the balloon, shows the next set, or
 * starts closing once the sets run out. Update animates the growing and shrinking frame by frame
 * according to the opening, text and closing flags. advanceLocked blocks further advancing until
 * the current step has finished.
 */
using UnityEngine;

public class BalloonDialogueBackup : MonoBehaviour
{
	/// <summary>
	/// Prefab cloned by FillBalloon at textAnchorRates. Its GUIText receives the joined lines; the
	/// text stays blank if the prefab has no GUIText.
	/// </summary>
	public GameObject textObjectModel;
	/// <summary>
	/// Prefab cloned for the background and for each decoration piece. Each clone's GUITexture gets
	/// its own texture and pixelInset.
	/// </summary>
	public GameObject textureObjectModel;
	
	/// <summary>
	/// One inner array per queued line set, joined with newlines when shown. Null means nothing is
	/// queued. EmptyBalloon resets it to null after the last set has passed or on abort.
	/// </summary>
	private string[][] lines;
	/// <summary>
	/// Starts at -1, so the first ShowNextLineSet moves to set 0. Reaching lines.Length starts the
	/// closing.
	/// </summary>
	private int currentSetIndex;
	
	/// <summary>
	/// Only SetBalloonProperties makes this true and nothing sets it back, so later openings reuse
	/// the last properties.
	/// </summary>
	private bool balloonSet;
	/// <summary>
	/// Opening, open and closing are the balloon's phases; textAppearing marks text still waiting
	/// to be written.
	/// </summary>
	private bool balloonOpen;
	private bool balloonOpening;
	private bool balloonClosing;
	private bool textAppearing;
	
	/// <summary>
	/// Set by ShowNextLineSet and cleared once FillBalloon writes the text or the closing finishes.
	/// Clicks made mid-animation therefore do nothing.
	/// </summary>
	private bool advanceLocked;
	
	private GameObject textObject;
	private GUIText textComponent;
	private GameObject textureObject;
	private GUITexture textureComponent;
	
	//Balloon position/size variables
		private float screenToBalloonBorderRate;
		/// <summary>
		/// All rates are fractions of the screen size. Anchor x and y are viewport positions with
		/// the origin at bottom-left; z is the GUI draw depth.
		/// </summary>
		private float balloonHeightRate;
		private float balloonDepth;
		private float balloonToTextBorderRate;
		private float balloonToTextDepth;
		private Vector3 balloonAnchorRates;
		private Vector3 textAnchorRates;
		
		//Min and max sizes of balloon
		private Rect minBalloonRect;
		/// <summary>
		/// Pixel rectangles whose y is the balloon's top edge; the height extends downward from it.
		/// currentBalloonRect animates between min and max.
		/// </summary>
		private Rect maxBalloonRect;
		private Rect currentBalloonRect;
		
		//Rate at which balloon grows/shrinks, allowing things to anticipate the balloon
		private float balloonGrowthSpeed;
		/// <summary>
		/// Pixels added or removed per frame, which is 0.05 of the min-to-max gap. The full
		/// animation therefore takes about 20 frames at any resolution.
		/// </summary>
		private float balloonWidthSpeed;
		private float balloonHeightSpeed;
		
		//Color, texture & screen slot of the balloon and text
		private Texture2D balloonTexture;
		private Color balloonColor;
		/// <summary>
		/// Stays -1 until SetBalloonProperties picks a slot.
		/// </summary>
		private int currentBalloonSlot;
		
		//Decoration style & changes
		private int decorationStyle;
		
		/// <summary>
		/// Decoration pieces are created on opening only for textures that are non-null; each
		/// object, component and texture triple stays together.
		/// </summary>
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
		
		//Audio components
		private AudioClip[] clips;
		/// <summary>
		/// Played as the balloon starts closing after the last set.
		/// </summary>
		private AudioClip extraClip;
		private AudioSource audioSource;
		/// <summary>
		/// Keeps a set's clip from replaying while FillBalloon runs on several frames.
		/// ShowNextLineSet resets it for each new set.
		/// </summary>
		private bool currentClipPlayed;
	
	//Constants
		//Balloon slot identifiers
		public const int SMALLEST_BALLOON_SLOT = 1;
		public const int BALLOON_SLOT_LOW = 1;
		public const int BALLOON_SLOT_MEDIUM = 2;
		public const int BALLOON_SLOT_HIGH = 3;
		public const int BIGGEST_BALLOON_SLOT = 3;
		
		/// <summary>
		/// Gap kept on each side of the screen, so the full balloon is 1 - 2 * 0.05 = 0.9 of the
		/// screen width.
		/// </summary>
		public const float SCREEN_TO_BALLOON_BORDER = 0.05f;
		//Height of the balloon
		public const float BALLOON_HEIGHT = 0.29f;
		//How quickly the balloon grows/shrinks
		public const float BALLOON_GROWTH_SPEED = 0.05f;
		//Depth of balloon
		public const float BALLOON_DEPTH = 1.00f;
		
		/// <summary>
		/// Inset of the text anchor from the balloon's top-left anchor, as a viewport fraction.
		/// </summary>
		public const float BALLOON_TO_TEXT_BORDER = 0.03f;
		//Depth of the text on top of the balloon
		public const float BALLOON_TO_TEXT_DEPTH = 0.50f;
		
	/// <summary>
	/// Puts every field into the idle, empty state. The AudioSource is looked up on this
	/// GameObject; if there is none, PlayCurrentClip does nothing.
	/// </summary>
	void Awake() {
		lines = null;
		currentSetIndex = -1;
		
		balloonSet = false;
		balloonOpen = false;
		balloonOpening = false;
		balloonClosing = false;
		textAppearing = false;
		
		advanceLocked = false;
		
		textObject = null;
		textComponent = null;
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
		
		screenToBalloonBorderRate = SCREEN_TO_BALLOON_BORDER;
		balloonHeightRate = BALLOON_HEIGHT;
		balloonDepth = BALLOON_DEPTH;
		balloonToTextBorderRate = BALLOON_TO_TEXT_BORDER;
		balloonToTextDepth = BALLOON_TO_TEXT_DEPTH;
		currentBalloonSlot = -1;
		
		balloonAnchorRates = new Vector3(0, 0, 0);
		textAnchorRates = new Vector3(0, 0, 0);
		
		minBalloonRect = new Rect(0, 0, 0, 0);
		maxBalloonRect = new Rect(0, 0, 0, 0);
		currentBalloonRect = new Rect(0, 0, 0, 0);
		
		balloonGrowthSpeed = BALLOON_GROWTH_SPEED;
		balloonWidthSpeed = 0;
		balloonHeightSpeed = 0;
		
		balloonTexture = null;
		balloonColor = Color.black;
		
		decorationStyle = -1;
		
		cornerTopLeftTexture = null;
		cornerTopRightTexture = null;
		cornerBottomLeftTexture = null;
		cornerBottomRightTexture = null;
		
		marginTopTexture = null;
		marginBottomTexture = null;
		marginLeftTexture = null;
		marginRightTexture = null;
		
		clips = null;
		extraClip = null;
		audioSource = GetComponent<AudioSource>();
		currentClipPlayed = false;
	}
	
	/// <summary>
	/// Ignored unless IsIdle, so a showing balloon cannot be moved or recoloured. The anchor y is
	/// the balloon's top edge. Low gives 0.05 + 0.29 = 0.34, so the bottom sits 0.05 above the
	/// screen bottom. Medium gives 0.5 + 0.145 = 0.645, which centres the balloon vertically. High
	/// gives 0.95.
	/// </summary>
	public void SetBalloonProperties(int newSlot, Color newColor, int newDecorationStyle = 0)
	{
		if(IsIdle()) {
			switch(newSlot) {
				//Low
				case BALLOON_SLOT_LOW:
					currentBalloonSlot = BALLOON_SLOT_LOW;
					balloonAnchorRates = new Vector3(screenToBalloonBorderRate, screenToBalloonBorderRate + balloonHeightRate, balloonDepth);
					break;
				//Medium
				case BALLOON_SLOT_MEDIUM:
					currentBalloonSlot = BALLOON_SLOT_MEDIUM;
					balloonAnchorRates = new Vector3(screenToBalloonBorderRate, 0.5f + (balloonHeightRate/2.0f), balloonDepth);
					break;
				case BALLOON_SLOT_HIGH:
				//High
				default:
					currentBalloonSlot = BALLOON_SLOT_HIGH;
					balloonAnchorRates = new Vector3(screenToBalloonBorderRate, 1 - screenToBalloonBorderRate, balloonDepth);
					break;
			}
			
			
			// The text starts 0.03 right of and below the balloon's corner. Its z is 1.0 + 0.5 =
			// 1.5, so it draws in front of the balloon at depth 1.0.
			textAnchorRates = new Vector3(balloonAnchorRates.x + balloonToTextBorderRate, balloonAnchorRates.y - balloonToTextBorderRate, balloonDepth + balloonToTextDepth);
			// Must follow the anchor assignment, because the pixel rects are built from
			// balloonAnchorRates. Screen size is read here, so the sizes stay fixed until the next
			// call.
			SetPixelDimensions();
			
			// A single pixel of the chosen colour. The GUITexture stretches it over whatever
			// pixelInset UpdateBalloonComponents gives.
			balloonTexture = new Texture2D(1, 1);
			balloonColor = newColor;
			balloonTexture.SetPixel(0, 0, balloonColor);
			balloonTexture.wrapMode = TextureWrapMode.Repeat;
			balloonTexture.Apply();
			
			decorationStyle = newDecorationStyle;
			
			// Style 0 asks BalloonDecorator for corners 0..3 (top-left, top-right, bottom-left,
			// bottom-right) and margins top 0, left 1, right 2, bottom 3. Other styles leave the
			// decoration texture fields as they already are.
			switch(decorationStyle) {
				//Fear & Fighting
				case 0:
					cornerTopLeftTexture = BalloonDecorator.CreateCornerFF(0, balloonColor);
					cornerTopRightTexture = BalloonDecorator.CreateCornerFF(1, balloonColor);
					cornerBottomLeftTexture = BalloonDecorator.CreateCornerFF(2, balloonColor);
					cornerBottomRightTexture = BalloonDecorator.CreateCornerFF(3, balloonColor);
					
					marginTopTexture = BalloonDecorator.CreateMarginFF(0, balloonColor);
					marginBottomTexture = BalloonDecorator.CreateMarginFF(3, balloonColor);
					marginLeftTexture = BalloonDecorator.CreateMarginFF(1, balloonColor);
					marginRightTexture = BalloonDecorator.CreateMarginFF(2, balloonColor);
					break;
				default:
					break;
			}
			
			balloonSet = true;
		}
	}
	
	/// <summary>
	/// textAppearing is not checked; it is only true while the balloon is opening or open.
	/// </summary>
	public bool IsIdle() {
		return (!balloonOpen && !balloonOpening && !balloonClosing);
	}
	
	private void SetPixelDimensions() {
		// Example at 1280x720 in the low slot: min is (64, 244.8, 64, 36) and max is (64, 244.8,
		// 1152, 208.8). Width speed is 0.05 * 1088 = 54.4 px and height speed is 0.05 * 172.8 =
		// 8.64 px per frame.
		minBalloonRect = new Rect(balloonAnchorRates.x * Screen.width, balloonAnchorRates.y * Screen.height, Screen.width/20.0f, Screen.height/20.0f);
		maxBalloonRect = new Rect(minBalloonRect.x, minBalloonRect.y, (1-2 * screenToBalloonBorderRate) * Screen.width, balloonHeightRate * Screen.height);
		balloonWidthSpeed = balloonGrowthSpeed * (maxBalloonRect.width - minBalloonRect.width);
		balloonHeightSpeed = balloonGrowthSpeed * (maxBalloonRect.height - minBalloonRect.height);
	}
	
	/// <summary>
	/// Appends by building arrays one slot longer and copying the old ones over, so lines and clips
	/// always keep equal lengths. The clip is stored at the same index as its set and may be null.
	/// The new set's strings are copied too, so later changes to the caller's array do not reach
	/// the queue.
	/// </summary>
	public void AddLineSet(string[] newLineSet, AudioClip newAudioClip) {
		
		string[][] tempLines = null;
		string[] currentLineSet = null;
		int currentSubLinesLength = 0, tempLength = 0;
		
		AudioClip[] tempClips = null;
		
		// Null or empty sets are ignored, so each stored set has at least one line, which
		// FillBalloon relies on.
		if(newLineSet == null)
			return;
		
		if(newLineSet.Length < 1)
			return;
		
		if(lines == null) 
			tempLength = 1;
		else
			tempLength = lines.Length + 1;
		
		tempLines = new string[tempLength][];
		tempClips = new AudioClip[tempLength];
		
		// When lines is null, tempLength is 1 and this loop is skipped.
		for(int i = 0; i < tempLength-1; i++) {
			
			currentLineSet = lines[i];
			
			if(currentLineSet == null)
				tempLines[i] = null;
			else {
				currentSubLinesLength = currentLineSet.Length;
				
				tempLines[i] = new string[currentSubLinesLength];
				for(int j = 0; j < currentSubLinesLength; j++) {
					tempLines[i][j] = lines[i][j];
				}
			}
			
			tempClips[i] = clips[i];
		}
		
		
		currentSubLinesLength = newLineSet.Length;
		tempLines[tempLength-1] = new string[currentSubLinesLength];
		for(int k = 0; k < currentSubLinesLength; k++) {
			tempLines[tempLength-1][k] = newLineSet[k];
		}
		
		lines = tempLines;
		tempLines = null;
		
		tempClips[tempLength-1] = newAudioClip;
		clips = tempClips;
		tempClips = null;
	}
	
	public void SetExtraClip(AudioClip newAudioClip) {
		extraClip = newAudioClip;
	}
	
	/// <summary>
	/// True before any set is queued, and again once the last set has passed or the balloon was
	/// aborted.
	/// </summary>
	public bool EmptyLineSets() {
		return (lines == null);
	}
	
	/// <summary>
	/// Needs SetBalloonProperties to have run and at least one set queued. The first call opens the
	/// balloon, later calls show the next set, and the call past the last set starts closing. While
	/// locked, the call is ignored.
	/// </summary>
	public void ShowNextLineSet() {
		
		if(advanceLocked)
			return;
		
		if (lines == null || !balloonSet)
			return;
		
		advanceLocked = true;
		currentSetIndex++;
		currentClipPlayed = false;
		
		if(currentSetIndex >= lines.Length) {
			
			// Runs before EmptyBalloon, which nulls extraClip and clips; PlayCurrentClip also
			// needs clips to be non-null.
			PlayCurrentClip(true);
			
			EmptyBalloon();
			
			balloonOpen = false;
			balloonOpening = false;
			balloonClosing = true;
		}
		else if(!balloonOpen) {
			
			balloonClosing = false;
			balloonOpening = true;
			// Rect is a struct, so growing currentBalloonRect leaves minBalloonRect unchanged.
			currentBalloonRect = minBalloonRect;
			
			InitializeBalloonComponents();
			UpdateBalloonComponents();
		}
		else {
			textAppearing = true;
		}
	}
	
	/// <summary>
	/// Runs from Update each frame while opening or while text is pending. Width and height clamp
	/// separately, and the opening only ends once both reach the max. The text is then filled in
	/// the same frame. For a set shown while already open, only the FillBalloon branch runs.
	/// </summary>
	private void AdvanceBalloonOpening() {
		
		bool widthReady = false, heightReady = false;
		
		if(!balloonOpen) {
			
			currentBalloonRect.width += balloonWidthSpeed;
			if(currentBalloonRect.width >= maxBalloonRect.width) {
				currentBalloonRect.width = maxBalloonRect.width;
				widthReady = true;
			}
			
			currentBalloonRect.height += balloonHeightSpeed;
			if(currentBalloonRect.height >= maxBalloonRect.height) {
				currentBalloonRect.height = maxBalloonRect.height;
				heightReady = true;
			}
			UpdateBalloonComponents();
			
			if(widthReady && heightReady) {
				balloonOpen = true;
				balloonOpening = false;
				textAppearing = true;
			}
		}
		
		if(balloonOpen && textAppearing) {
			FillBalloon();
		}
	}
	
	/// <summary>
	/// Shrinks by one step per frame and clamps each side to the min. When both sides are at the
	/// min, or immediately is true, advancing is unlocked and every balloon object is destroyed,
	/// which leaves the balloon idle.
	/// </summary>
	private void AdvanceBalloonClosure(bool immediately = false) {
		
		bool widthReady = false, heightReady = false;
		
		if(balloonClosing) {
			
			currentBalloonRect.width -= balloonWidthSpeed;
			if(currentBalloonRect.width <= minBalloonRect.width) {
				currentBalloonRect.width = minBalloonRect.width;
				widthReady = true;
			}
			currentBalloonRect.height -= balloonHeightSpeed;
			if(currentBalloonRect.height <= minBalloonRect.height) {
				currentBalloonRect.height = minBalloonRect.height;
				heightReady = true;
			}
			UpdateBalloonComponents();
		}
		
		if((widthReady && heightReady) || immediately) {
			balloonClosing = false;
			advanceLocked = false;
			FinalizeBalloonComponents();
		}
	}
	
	/// <summary>
	/// The text object is created on first use and kept across sets until EmptyBalloon. The set's
	/// lines are joined with "\n" and no trailing newline, so {"Hi","There"} becomes "Hi\nThere".
	/// </summary>
	private void FillBalloon() {
		string balloonText = string.Empty;
		string[] currentSubLines = null;
		int currentSubLinesLength = 0;
		bool finished = false;
		
		if(textObject == null)
			textObject = (GameObject)Instantiate(textObjectModel, textAnchorRates, Quaternion.identity);
		if(textComponent == null)
			textComponent = textObject.GetComponent<GUIText>();
		
		if(textComponent != null) {
			
			currentSubLines = lines[currentSetIndex];
			if(currentSubLines != null) {
				currentSubLinesLength = currentSubLines.Length;
				for(int i = 0; i < currentSubLinesLength - 1; i++) {
					balloonText += currentSubLines[i] + "\n";
				}
					
				balloonText += currentSubLines[currentSubLinesLength - 1];
			}
			
			textComponent.text = balloonText;
			
			finished = true;
		}
		
		// Advancing unlocks only after the text is written. Without a GUIText, textAppearing stays
		// true and Update keeps calling this method.
		if(finished) {
			textAppearing = false;
			advanceLocked = false;
		}
		
		// The set's clip starts after its text appears, once per set.
		if(!currentClipPlayed) {
			PlayCurrentClip();
			currentClipPlayed = true;
		}
	}
	
	/// <summary>
	/// Clears only the text and the queue. The background and decoration stay until the closing
	/// finishes in FinalizeBalloonComponents.
	/// </summary>
	private void EmptyBalloon() {
		if(textComponent != null) {
			textComponent.text = string.Empty;
			textComponent = null;
		}
		if(textObject != null) {
			Destroy(textObject);
			textObject = null;
		}
		
		lines = null;
		currentSetIndex = -1;
		
		clips = null;
		extraClip = null;
	}
	
	/// <summary>
	/// Empties the queue and skips the shrinking animation: the one closure call below finalises at
	/// once. No extra clip is played.
	/// </summary>
	public void AbortBalloon() {
		EmptyBalloon();
		textAppearing = false;
		balloonOpen = false;
		balloonOpening = false;
		balloonClosing = true;
		advanceLocked = true;
		AdvanceBalloonClosure(true);
	}
	
	/// <summary>
	/// The opening and text work takes precedence, so closing runs only when neither is pending.
	/// </summary>
	void Update() {
		
		if(balloonOpening || textAppearing) {
			AdvanceBalloonOpening();
		}
		else if(balloonClosing) {
			AdvanceBalloonClosure();
		}
		
	}
	
	/// <summary>
	/// Returns true for any click inside the balloon while it is not idle, even when
	/// ShowNextLineSet ignores it. Mouse y grows upward and the rect's y is its top edge, so the
	/// test runs from top - height to top. At the example max rect, that is x 64..1216 and y
	/// 36..244.8.
	/// </summary>
	public bool ReactToLeftClick() {
		
		float mouseX = 0, mouseY = 0;
		
		if(balloonOpen || balloonOpening || balloonClosing) {	
			mouseX = Input.mousePosition.x;
			mouseY = Input.mousePosition.y;
			if(mouseX >= currentBalloonRect.x && mouseX <= currentBalloonRect.x + currentBalloonRect.width) {
				if(mouseY <= currentBalloonRect.y && mouseY >= currentBalloonRect.y - currentBalloonRect.height) {
					ShowNextLineSet();
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the right direction advances, and only while the balloon is open with its text shown.
	/// Up and down are accepted but unused.
	/// </summary>
	public bool ReactToDirections(bool pressedUp, bool pressedDown, bool pressedRight) {
		
		if(balloonOpen && !textAppearing && pressedRight) {
			ShowNextLineSet();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Stops any clip already playing before starting the new one. The length check skips a missing
	/// clip for the current set; extra plays extraClip instead.
	/// </summary>
	private void PlayCurrentClip(bool extra = false) {
		if(audioSource != null && clips != null) {
			if(audioSource.isPlaying) {
				audioSource.Stop();
			}
			
			if(!extra) {
				if(clips.Length > currentSetIndex && clips[currentSetIndex] != null) {
					audioSource.clip = clips[currentSetIndex];
					audioSource.Play();
				}
			}
			else {
				if(extraClip != null) {
					audioSource.clip = extraClip;
					audioSource.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Returns -1 until properties have been set.
	/// </summary>
	public int GetBalloonScreenSlot() {
		return currentBalloonSlot;
	}
	
	//Balloon on-screen components
	private void InitializeBalloonComponents() {
		
		//General background texture
		if(textureObject == null && balloonTexture != null)
			textureObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		// Every piece is created only if missing and only when its texture exists. All pieces
		// share the balloon anchor and are placed apart by pixelInset in UpdateBalloonComponents.
		if(textureComponent == null && textureObject != null) {
			textureComponent = textureObject.GetComponent<GUITexture>();
			if(textureComponent != null) {
				textureComponent.texture = balloonTexture;
			}
		}
		
		//Corner textures
		if(cornerTopLeftObject == null && cornerTopLeftTexture != null)
			cornerTopLeftObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		// The same create-then-assign pattern repeats for each corner.
		if(cornerTopLeftComponent == null && cornerTopLeftObject != null) {
			cornerTopLeftComponent = cornerTopLeftObject.GetComponent<GUITexture>();
			if(cornerTopLeftComponent != null) {
				cornerTopLeftComponent.texture = cornerTopLeftTexture;
			}
		}
		if(cornerTopRightObject == null && cornerTopRightTexture != null)
			cornerTopRightObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		if(cornerTopRightComponent == null && cornerTopRightObject != null) {
			cornerTopRightComponent = cornerTopRightObject.GetComponent<GUITexture>();
			if(cornerTopRightComponent != null) {
				cornerTopRightComponent.texture = cornerTopRightTexture;
			}
		}
		if(cornerBottomLeftObject == null && cornerBottomLeftTexture != null)
			cornerBottomLeftObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		if(cornerBottomLeftComponent == null && cornerBottomLeftObject != null) {
			cornerBottomLeftComponent = cornerBottomLeftObject.GetComponent<GUITexture>();
			if(cornerBottomLeftComponent != null) {
				cornerBottomLeftComponent.texture = cornerBottomLeftTexture;
			}
		}
		if(cornerBottomRightObject == null && cornerBottomRightTexture != null)
			cornerBottomRightObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		if(cornerBottomRightComponent == null && cornerBottomRightObject != null) {
			cornerBottomRightComponent = cornerBottomRightObject.GetComponent<GUITexture>();
			if(cornerBottomRightComponent != null) {
				cornerBottomRightComponent.texture = cornerBottomRightTexture;
			}
		}
		
		//Border textures
		if(marginTopObject == null && marginTopTexture != null)
			marginTopObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		// The same pattern repeats for the four margins.
		if(marginTopComponent == null && marginTopObject != null) {
			marginTopComponent = marginTopObject.GetComponent<GUITexture>();
			if(marginTopComponent != null) {
				marginTopComponent.texture = marginTopTexture;
			}
		}
		if(marginBottomObject == null && marginBottomTexture != null)
			marginBottomObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		if(marginBottomComponent == null && marginBottomObject != null) {
			marginBottomComponent = marginBottomObject.GetComponent<GUITexture>();
			if(marginBottomComponent != null) {
				marginBottomComponent.texture = marginBottomTexture;
			}
		}
		if(marginLeftObject == null && marginLeftTexture != null)
			marginLeftObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		if(marginLeftComponent == null && marginLeftObject != null) {
			marginLeftComponent = marginLeftObject.GetComponent<GUITexture>();
			if(marginLeftComponent != null) {
				marginLeftComponent.texture = marginLeftTexture;
			}
		}
		if(marginRightObject == null && marginRightTexture != null)
			marginRightObject = (GameObject)Instantiate(textureObjectModel, balloonAnchorRates, Quaternion.identity);
		if(marginRightComponent == null && marginRightObject != null) {
			marginRightComponent = marginRightObject.GetComponent<GUITexture>();
			if(marginRightComponent != null) {
				marginRightComponent.texture = marginRightTexture;
			}
		}
		
	}
	
	
	/// <summary>
	/// pixelInset is a pixel rect relative to the anchor whose y is its bottom edge. The background
	/// uses y = -height to hang below the anchor. Corners keep their texture size outside the four
	/// rect corners. The top and bottom margins stretch along the width, and the left and right
	/// margins stretch along the height. A texture is only read when its component exists, and a
	/// component only exists when its texture does.
	/// </summary>
	private void UpdateBalloonComponents() {
		
		//General
		if(textureComponent != null) {
			textureComponent.pixelInset = new Rect(0, -currentBalloonRect.height, currentBalloonRect.width, currentBalloonRect.height);
		}
		
		//Corners
		if(cornerTopLeftComponent != null) {
			cornerTopLeftComponent.pixelInset = new Rect(-cornerTopLeftTexture.width, 0,
				cornerTopLeftTexture.width, cornerTopLeftTexture.height);
		}
		if(cornerTopRightComponent != null) {
			cornerTopRightComponent.pixelInset = new Rect(currentBalloonRect.width, 0,
				cornerTopRightTexture.width, cornerTopRightTexture.height);
		}
		if(cornerBottomLeftComponent != null) {
			cornerBottomLeftComponent.pixelInset = new Rect(-cornerBottomLeftTexture.width, -1*(currentBalloonRect.height + cornerBottomLeftTexture.height),
				cornerBottomLeftTexture.width, cornerBottomLeftTexture.height);
		}
		if(cornerBottomRightComponent != null) {
			cornerBottomRightComponent.pixelInset = new Rect(currentBalloonRect.width, -1*(currentBalloonRect.height + cornerBottomRightTexture.height),
				cornerBottomRightTexture.width, cornerBottomRightTexture.height);
		}
		
		//Margins
		if(marginTopComponent != null) {
			marginTopComponent.pixelInset = new Rect(0, 0,
				currentBalloonRect.width, marginTopTexture.height);
		}
		
		if(marginBottomComponent != null) {
			marginBottomComponent.pixelInset = new Rect(0, -1*(currentBalloonRect.height + marginBottomTexture.height),
				currentBalloonRect.width, marginBottomTexture.height);
		}
		
		if(marginLeftComponent != null) {
			marginLeftComponent.pixelInset = new Rect(-marginLeftTexture.width, -currentBalloonRect.height,
				marginLeftTexture.width, currentBalloonRect.height);
		}
		
		if(marginRightComponent != null) {
			marginRightComponent.pixelInset = new Rect(currentBalloonRect.width, -currentBalloonRect.height,
				marginRightTexture.width, currentBalloonRect.height);
		}
	}
	
	/// <summary>
	/// Drops each component's texture and then destroys its object. The fields return to null so
	/// InitializeBalloonComponents recreates the pieces on the next opening. The textures
	/// themselves are kept for reuse.
	/// </summary>
	private void FinalizeBalloonComponents() {
		if(textureComponent != null) {
			textureComponent.texture = null;
			textureComponent = null;
		}
		if(textureObject != null) {
			Destroy(textureObject);
			textureObject = null;
		}
		
		if(cornerTopLeftComponent != null) {
			cornerTopLeftComponent.texture = null;
			cornerTopLeftComponent = null;
		}
		if(cornerTopLeftObject != null) {
			Destroy(cornerTopLeftObject);
			cornerTopLeftObject = null;
		}
		
		if(cornerTopRightComponent != null) {
			cornerTopRightComponent.texture = null;
			cornerTopRightComponent = null;
		}
		if(cornerTopRightObject != null) {
			Destroy(cornerTopRightObject);
			cornerTopRightObject = null;
		}
		
		if(cornerBottomLeftComponent != null) {
			cornerBottomLeftComponent.texture = null;
			cornerBottomLeftComponent = null;
		}
		if(cornerBottomLeftObject != null) {
			Destroy(cornerBottomLeftObject);
			cornerBottomLeftObject = null;
		}
		
		if(cornerBottomRightComponent != null) {
			cornerBottomRightComponent.texture = null;
			cornerBottomRightComponent = null;
		}
		if(cornerBottomRightObject != null) {
			Destroy(cornerBottomRightObject);
			cornerBottomRightObject = null;
		}
		
		
		if(marginTopComponent != null) {
			marginTopComponent.texture = null;
			marginTopComponent = null;
		}
		if(marginTopObject != null) {
			Destroy(marginTopObject);
			marginTopObject = null;
		}
		
		if(marginBottomComponent != null) {
			marginBottomComponent.texture = null;
			marginBottomComponent = null;
		}
		if(marginBottomObject != null) {
			Destroy(marginBottomObject);
			marginBottomObject = null;
		}
		
		if(marginLeftComponent != null) {
			marginLeftComponent.texture = null;
			marginLeftComponent = null;
		}
		if(marginLeftObject != null) {
			Destroy(marginLeftObject);
			marginLeftObject = null;
		}
		
		if(marginRightComponent != null) {
			marginRightComponent.texture = null;
			marginRightComponent = null;
		}
		if(marginRightObject != null) {
			Destroy(marginRightObject);
			marginRightObject = null;
		}
	}
	
	//Debug
	private void ChangeLine(int lineSetIndex, int lineIndex, string newLine) {
		// Indices outside the queued sets or lines are ignored without error.
		if(lines == null)
			return;
		if(lineSetIndex < 0 || lineSetIndex >= lines.Length)
			return;
		
		if(lineIndex < 0 || lineIndex >= lines[lineSetIndex].Length)
			return;
		
		lines[lineSetIndex][lineIndex] = newLine;
	}
	
	/// <summary>
	/// Logs each set's index followed by its lines, or notes that the set is null.
	/// </summary>
	private void PrintLines() {
		if(lines != null) {
			for(int setI = 0; setI < lines.Length; setI++) {
				if(lines[setI] != null) {
					Debug.Log("Debug : BalloonManager : line set " + setI + ":");
					for(int lineI = 0; lineI < lines[setI].Length; lineI++) {
						Debug.Log("Debug : BalloonManager : " + lines[setI][lineI]);
					}
				}
				else {
					Debug.Log("Debug : BalloonManager : line set " + setI + " is null.");
				}
			}
		}
	}
}

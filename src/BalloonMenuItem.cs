/*
 * A balloon that shows an optional picture and text lines inside the frame handled by
 * BalloonGeneric, plus an audio clip that can play at once or after a delay. The setters are
 * expected in the order SetBalloonProperties, SetInnerTextureProperties, SetLines: the first fixes
 * a padded content anchor, the second sizes the picture in pixels and shifts the text anchor
 * beside or below it, and the third stores the text. FillBalloon later instantiates GUITexture and
 * GUIText objects at those anchors, and EmptyBalloon destroys them. Hide, Show and ReactToChoice
 * respect the base class's hidden and locked flags.
 */
using UnityEngine;



public class BalloonMenuItem : BalloonGeneric {
	// CLASS CONSTANTS.
	public const float BALLOON_TO_CONTENT_RATE = 0.02f;

	/// <summary>
	/// Passed to GUIText.lineSpacing when the text is filled.
	/// </summary>
	public const float LINE_SPACING = 0.8f;



	// MEMBERS.
	public GameObject textObjectModel;

	private string[] lines;
	private float lineSpacing;
	private GameObject textObject;
	private GUIText textComponent;	
	private GameObject innerTextureObject;
	private GUITexture innerTextureComponent;
	private float balloonToContentRate;
	/// <summary>
	/// Added to the balloon's z to form the content anchors' z.
	/// </summary>
	private float balloonToContentDepth;
	private Vector3 contentAnchorRates;
	private Vector3 textAnchorRates;
	private Vector3 innerTextureAnchorRates;
	private Texture2D innerTexture;
	private Color innerTextureColor;
	private int innerTextureWidth;
	private int innerTextureHeight;
	private bool innerHorizontalAlignment;
	/// <summary>
	/// -1 means the GUIText model's own font size is kept.
	/// </summary>
	private int fontSize;
	private AudioClip audioClip;
	private AudioSource audioSource;
	/// <summary>
	/// Pending delayed-playback state, advanced by Update.
	/// </summary>
	private bool playRequested;
	private float playDelayDuration;
	private float playDelayElapsed;



	// METHODS.
	// Resetting values of this balloon message.
	protected override void Awake()
	{
		base.Awake();

		lines = null;
		lineSpacing = LINE_SPACING;
		textObject = null;
		textComponent = null;
		innerTextureObject = null;
		innerTextureComponent = null;
		balloonToContentRate = BALLOON_TO_CONTENT_RATE;
		balloonToContentDepth = 0.1f;
		contentAnchorRates = new Vector3(0.0f, 0.0f, 0.0f);
		textAnchorRates = new Vector3(0.0f, 0.0f, 0.0f);
		innerTextureAnchorRates = new Vector3(0.0f, 0.0f, 0.0f);
		innerTexture = null;
		innerTextureColor = Color.black;
		innerTextureWidth = 0;
		innerTextureHeight = 0;
		innerHorizontalAlignment = false;
		fontSize = -1;
		audioClip = null;
		// May be null if the object has no AudioSource; PlayAudioClip then plays nothing.
		audioSource = GetComponent<AudioSource>();
		playRequested = false;
		playDelayDuration = 0.0f;
		playDelayElapsed = 0.0f;
	}



	// SETTERS.
	public override void SetBalloonProperties(Vector3 anchorRates, float widthRate, float heightRate, Color newColor, int newDecorationStyle = 0)
	{
		base.SetBalloonProperties(anchorRates, widthRate, heightRate, newColor, newDecorationStyle);

		// Insets the content by the padding: an anchor of (0.1, 0.9, 0) becomes (0.12, 0.88, 0.1),
		// to the right of and below the balloon anchor.
		contentAnchorRates = new Vector3(balloonAnchorRates.x + balloonToContentRate, balloonAnchorRates.y - balloonToContentRate, balloonAnchorRates.z + balloonToContentDepth);
		// Text starts at the content anchor; SetInnerTextureProperties may move it, so calling
		// this setter again afterwards resets the text placement.
		textAnchorRates = contentAnchorRates;
	}

	public void SetInnerTextureProperties(Texture2D newTexture, float widthRate, float heightRate, bool contentHorizontalAlignment, Color newColor, bool show)
	{
		// NOTE. Eventual width is a ratio relative to width and eventual given height. In vertical alignment this height covers both the inner texture and the following text.

		innerHorizontalAlignment = contentHorizontalAlignment;
		// With show false, only the alignment is stored and no picture is set up.
		if(show)
		{
			if(newTexture != null)
			{
				innerTexture = newTexture;
			}
			else if(widthRate > 0.0f)
			{
				// Without a texture but with a positive width, a one-pixel texture in newColor is
				// made to serve as a solid block; with neither, no picture is set.
				innerTexture = new Texture2D(1, 1);
				innerTextureColor = newColor;
				innerTexture.SetPixel(0, 0, innerTextureColor);
				innerTexture.wrapMode = TextureWrapMode.Repeat;
				innerTexture.Apply();
			}
			if(innerTexture != null)
			{
				// Setting width.
				innerTextureWidth = (int)(widthRate * Screen.width);
				// Width in pixels comes from the screen fraction: 0.1 on a 1920-wide screen gives
				// 192; the minimum is 1.
				if(innerTextureWidth < 1)
				{
					innerTextureWidth = 1;
				}
				// Setting height.
				if(innerHorizontalAlignment)
				{
					// NOTE. Eventual height is a ratio relative to height calculated with balloon height and padding for each side.
					if(heightRate <= 0.0f)
					{
						// By default the picture fills the balloon height minus top and bottom
						// padding: a balloon height of 0.2 gives 0.16, or 172 pixels on a
						// 1080-high screen.
						heightRate = balloonHeightRate - 2 * balloonToContentRate;
					}
					innerTextureHeight = (int)(heightRate * Screen.height);
					if(innerTextureHeight < 1)
					{
						innerTextureHeight = 1;
					}
					// Setting anchors.
					innerTextureAnchorRates = contentAnchorRates;
					// Text goes to the right of the picture after half a padding: a content x of
					// 0.12 and a width of 0.1 give a text x of 0.23.
					textAnchorRates = new Vector3(contentAnchorRates.x + widthRate + balloonToContentRate/2, contentAnchorRates.y, contentAnchorRates.z);
				}
				else
				{
					// NOTE. Eventual height is taken into consideration with following text.
					if(heightRate <= 0.0f)
					{
						// The default height is the texture's own pixel height, converted back to
						// a screen fraction for the text offset below.
						heightRate = (float)innerTexture.height / Screen.height;
						innerTextureHeight = innerTexture.height;
					}
					else
					{
						innerTextureHeight = (int)(heightRate * Screen.height);
					}
					// Setting anchors.
					innerTextureAnchorRates = contentAnchorRates;
					// Text goes below the picture plus one padding: a content y of 0.88 with a
					// height of 0.1 gives 0.76.
					textAnchorRates = new Vector3(contentAnchorRates.x, contentAnchorRates.y - heightRate - balloonToContentRate, contentAnchorRates.z);
				}
			}
		}
	}

	public void SetLines(string[] newLines, int newFontSize, AudioClip newAudioClip)
	{
		int tmpCount = 0;
		int i = 0;

		if(newLines != null)
		{
			tmpCount = newLines.Length;
			// An empty array leaves earlier lines and clip untouched, though the font size is
			// still taken.
			if(tmpCount > 0)
			{
				lines = new string[tmpCount];
				for(i=0;i<tmpCount;i++)
				{
					lines[i] = newLines[i];
				}
				audioClip = newAudioClip;
			}
			fontSize = newFontSize;
		}
	}



	// Filling balloon with balloon items content.
	protected override void FillBalloon()
	{
		bool imageFilled = false;
		bool textFilled = false;
		string tmpText = string.Empty;
		int tmpCount = 0;
		int i = 0;

		if(innerTexture != null)
		{
			if(innerTextureObject == null)
			{
				// textureObjectModel comes from the base class, and the anchor rates serve as the
				// GUI element's position.
				innerTextureObject = Instantiate(textureObjectModel, innerTextureAnchorRates, Quaternion.identity) as GameObject;
			}
			if(innerTextureComponent == null)
			{
				innerTextureComponent = innerTextureObject.GetComponent<GUITexture>();
			}
			if(innerTextureComponent != null)
			{
				innerTextureComponent.texture = innerTexture;
				innerTextureComponent.enabled = !balloonHidden;
				// The negative y offset hangs the picture downward from its anchor, making the
				// anchor its top-left corner.
				innerTextureComponent.pixelInset = new Rect(0, -innerTextureHeight, innerTextureWidth, innerTextureHeight);
				imageFilled = true;
			}
		}
		else
		{
			// An item without a picture counts as filled for that part.
			imageFilled = true;
		}

		if(lines != null)
		{
			if(textObject == null)
			{
				textObject = Instantiate(textObjectModel, textAnchorRates, Quaternion.identity) as GameObject;
			}
			if(textObject != null)
			{
				if(textComponent == null)
				{
					textComponent = textObject.GetComponent<GUIText>();
				}
			}
			if(textComponent != null)
			{
				if(fontSize > 0)
				{
					textComponent.fontSize = fontSize;
				}
				textComponent.lineSpacing = lineSpacing;
				tmpCount = lines.Length;
				for(i=0;i<tmpCount-1;i++)
				{
					tmpText = tmpText + lines[i] + "\n";
				}
				// Lines are joined by newlines, so ["Yes", "No"] becomes "Yes\nNo".
				tmpText = tmpText + lines[tmpCount-1];
				textComponent.text = tmpText;
				// Content created while hidden stays disabled until Show.
				textComponent.enabled = !balloonHidden;
				textFilled = true;
			}				
		}
		else
		{
			textFilled = true;
		}

		// The base fill runs only when every present part found its component; if a model lacks
		// one, the base fill is skipped.
		if(textFilled && imageFilled)
		{
			// Terminating filling balloon items by literal balloon.
			base.FillBalloon();
		}
	}



	// Emptying balloon of any previously filled balloon items.
	protected override void EmptyBalloon(bool immediately = false)
	{
		if(innerTextureComponent != null)
		{
			innerTextureComponent.texture = null;
			innerTextureComponent = null;
		}
		if(innerTextureObject != null)
		{
			Destroy(innerTextureObject);
			innerTextureObject = null;
		}	

		if(textComponent != null)
		{
			textComponent.text = string.Empty;
			textComponent = null;
		}
		if(textObject != null)
		{
			Destroy(textObject);
			textObject = null;
		}

		// Clearing playRequested cancels any delayed sound for a balloon being emptied.
		playRequested = false;
		base.EmptyBalloon(true);
	}



	// AUDIO.
	public void PlayAudioClip(float delayDuration)
	{
		// A zero or negative delay plays at once, restarting the source if it is already playing;
		// a positive delay schedules playback for Update.
		if(delayDuration <= 0.0f)
		{
			if(audioSource != null && audioClip != null)
			{
				if(audioSource.isPlaying)
				{
					audioSource.Stop();
				}
				audioSource.clip = audioClip;
				audioSource.Play();
			}
			playRequested = false;
		}
		else
		{
			playRequested = true;
			playDelayDuration = delayDuration;
			playDelayElapsed = 0.0f;
		}
	}

	public AudioClip GetAudioClip()
	{
		return audioClip;
	}



	// UPDATE.
	protected override void Update()
	{
		if(playRequested)
		{
			playDelayElapsed = playDelayElapsed + Time.deltaTime;
			// Plays on the first frame where the accumulated time exceeds the delay; the immediate
			// call also clears playRequested.
			if(playDelayElapsed > playDelayDuration)
			{
				PlayAudioClip(0.0f);
			}
		}
		base.Update();
	}


	// INTERACTIONS.
	public bool ReactToChoice()
	{
		// A choice is refused while the balloon is locked or hidden; acceptance cancels any
		// pending delayed sound.
		if(!interactionLocked && !balloonHidden)
		{
			playRequested = false;
			return true;
		}
		return false;
	}



	// MODIFIERS.
	public override void Hide()
	{
		base.Hide();

		// Content is disabled only if the base class actually marked the balloon hidden; Show
		// mirrors this.
		if(balloonHidden)
		{
			if(innerTextureComponent != null)
			{
				innerTextureComponent.enabled = false;
			}
			if(textComponent != null)
			{
				textComponent.enabled = false;
			}
		}
	}

	public override void Show()
	{
		base.Show();

		if(!balloonHidden)
		{
			if(innerTextureComponent != null)
			{
				innerTextureComponent.enabled = true;
			}
			if(textComponent != null)
			{
				textComponent.enabled = true;
			}
		}
	}
}

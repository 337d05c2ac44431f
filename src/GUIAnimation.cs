/*
 * Plays a frame-by-frame texture animation through a GUITexture on an object cloned from a
 * template. Awake copies the frame textures and works out the per-frame time and an optional
 * screen-relative size, but nothing is drawn until the first SetAnchor call creates the clone and
 * shows frame 0. After that, Update advances the frame whenever enough time has passed, and raises
 * the finished flag once the sequence runs out. Clear removes the clone, OnDestroy frees the
 * copies, and FadeIn and FadeOut step the alpha.
 */
using UnityEngine;

public class GUIAnimation : MonoBehaviour
{	
	// asset for texture to be used for animation; must have component GUITexture;
	public GameObject textureObjectModel;
	// array of textures to feed the frame texture animation;
	public Texture2D[] frameTextures;
	
	public float framesPerSecond;
	public bool loop = false;
	
	//  rendering control for animation
	public bool fixedDimensionRates = false;
	public float frameWidthRate = 0.0f;
	public float frameHeightRate = 0.0f;
	
	
//	 init frame info for rendering
	private GameObject textureObject = null;
	private GUITexture textureComponent = null;
	private Texture2D[] textures = null;
	private int totalFrames = 0;
	private int currentFrameIndex;
	private float frameDuration = 0.0f;
	private float frameElapsed = 0.0f;
	
	
	
//	 position anchor for animation placement
	private Vector3 animationAnchor = Vector3.zero;
	
//	 rendering control for animation
	private float frameWidth = 0.0f;
	private float frameHeight = 0.0f;
	
//	 status:	is this an one-time animation and it is done?
	private bool finished = false;
	
//	 Use this for initialization
	void Awake () 
	{
		Texture2D frameTexture = null;
		Texture2D textureInstance = null;
		
		textureObject = null;
		textureComponent = null;
		
		textures = null;
		
		totalFrames = 0;
		// An index of -1 means no frame has been shown yet; SetAnchor sets it to 0.
		currentFrameIndex = -1;
		
		frameDuration = 0.0f;
		frameElapsed = 0.0f;

		if (frameTextures != null)
		{
			totalFrames = frameTextures.Length;
			if (totalFrames > 0)
			{
				textures = new Texture2D[ totalFrames ];
				for (int i = 0; i < totalFrames; i++)
				{
					frameTexture = frameTextures[ i ];
					
					textureInstance = null;
					
					if (frameTexture != null)
					{
						// Each non-null frame is cloned so this instance owns the copies that
						// OnDestroy frees; null entries stay null and later blank the texture.
						textureInstance = Instantiate( frameTexture ) as Texture2D;
					}
					
					textures[ i ] = textureInstance;
				}
				
				if (framesPerSecond > 0.0f)
				{
					// For example, 12 fps gives about 0.0833 s per frame; a zero or negative rate
					// leaves the duration at 0, so Update advances one frame on every call.
					frameDuration = 1.0f / framesPerSecond;
				}
			}
		}
		
		animationAnchor = Vector3.zero;
		
		frameWidth = 0.0f;
		frameHeight = 0.0f;
		
		if (fixedDimensionRates && frameWidthRate > 0.0f && frameHeightRate > 0.0f)
		{
			// The rates are fractions of the screen, read once here: 0.25 of an 800-pixel width
			// gives 200. Both rates must be positive, or each frame's own pixel size is used
			// instead.
			frameWidth = frameWidthRate * Screen.width;
			frameHeight = frameHeightRate * Screen.height;
		}
		
		finished = false;
	}
	
//	 exernal interface to set animation anchor
	public void SetAnchor( Vector3 newAnchor )
	{
		Texture2D currentFrameTexture = null;
		Rect textureInset;
		
		animationAnchor = newAnchor;
		
		if (textureObject != null)
		{
			textureObject.transform.position = animationAnchor;
		}
		else if (textureObjectModel != null && textureComponent == null 
			&& textures != null)
		{
			// The clone is created only on the first call, and only when a template and frame
			// copies exist; later calls just move it.
			textureObject = Instantiate(textureObjectModel, animationAnchor, Quaternion.identity) as GameObject;
			
			// Zero scale leaves the pixel inset alone to set the drawn size.
			textureObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f); 
			
			if (textureObject != null)
			{
				textureComponent = textureObject.GetComponent< GUITexture >();
				
				if (textureComponent != null)
				{
					currentFrameIndex = 0;
					currentFrameTexture = textures[ 0 ];
					textureComponent.texture = currentFrameTexture;
					
					if (frameWidth > 0 && frameHeight > 0)
					{
						// The negative y offset puts the frame's top edge at the anchor, so the
						// frame extends downward.
						textureInset = new Rect(0, -frameHeight, frameWidth, frameHeight);
						textureComponent.pixelInset = textureInset;
					}
					else if (currentFrameTexture != null)
					{
						textureInset = new Rect(0, -currentFrameTexture.height, currentFrameTexture.width, currentFrameTexture.height);
						textureComponent.pixelInset = textureInset;
					}
					
					frameElapsed = 0.0f;
				}
			}
		}
		
		// A template without a GUITexture leaves a clone that is of no use, so it is destroyed and
		// the animation is marked finished for callers polling Finished.
		if (textureComponent == null && textureObject != null)
		{
			Destroy(textureObject);
			
			textureObject = null;
		}
		
		if (textureObject == null)
		{
			finished = true;
		}
	}
	
//	 update animation texture accordingly 
	void Update ()
	{
		Texture2D currentFrameTexture = null;

		if (textureComponent != null)
		{
			frameElapsed += Time.deltaTime;

			// The counter resets to zero instead of carrying over leftover time, so at most one
			// frame advances per call.
			if (frameElapsed >= frameDuration)
			{
				currentFrameIndex++;
			
				if (currentFrameIndex >= totalFrames)
				{
					if (loop)
					{
						currentFrameIndex = 0;
					}
					else
					{
						currentFrameIndex = totalFrames - 1;
					}
				
					// This is set even when looping, so it means one full pass has played.
					finished = true;
				}
	
				if (textures != null && currentFrameIndex > -1 && currentFrameIndex < textures.Length)
				{
					currentFrameTexture = textures[ currentFrameIndex ];
				}

				textureComponent.texture = currentFrameTexture;
		
				frameElapsed = 0.0f;
			}
		}		
	}

	/// <summary>
	/// Finished and the frame index are left as they are; a later SetAnchor builds a new clone
	/// starting at frame 0.
	/// </summary>
	public void Clear()
	{
		if (textureComponent != null)
		{
			textureComponent.texture = null;
			textureComponent = null;
		}

		if (textureObject != null)
		{
			Destroy(textureObject);
			textureObject = null;
		}
	}
	
//	 release the copied frame textures on teardown
	void OnDestroy()
	{
		if (textures != null)
		{
			for (int i = 0; i < textures.Length; i++)
			{
				if (textures[ i ] != null)
				{
					Destroy( textures[ i ] );
				}
			}
			textures = null;
		}
	}
	
//	 query interface
	public bool Finished()
	{
		return finished;
	}
	
	public void Hide()
	{
		if (textureComponent != null)
		{
			textureComponent.enabled = false;
		}
	}
	
	public void Show()
	{
		if (textureComponent != null)
		{
			textureComponent.enabled = true;
		}              
	}
	
	/// <summary>
	/// Returns true once alpha reaches 1; with a step of 0.25 from 0, the fourth call returns true.
	/// A negative step is clamped at 0.
	/// </summary>
	public bool FadeIn( float alphaStep )
	{
	    Color currentColor = Color.black;
	    float currentAlpha = 0.0f;
       	// This local shadows the field, so a fade's result never changes Finished().
       	bool finished = false;

		if (textureComponent != null)
		{
			currentColor = textureComponent.color;
			currentAlpha = currentColor.a;
			currentAlpha += alphaStep;
			
			if (currentAlpha >= 1.0f)
			{
				currentAlpha = 1.0f;
				
				finished = true;
			}
			else if (currentAlpha < 0.0f)
			{
				currentAlpha = 0.0f;
			}
			
			currentColor.a = currentAlpha;
			textureComponent.color = currentColor;
		}
		
		return finished;
	}

	/// <summary>
	/// The mirror of FadeIn: it returns true once alpha reaches 0, and a negative step is clamped
	/// at 1.
	/// </summary>
	public bool FadeOut( float alphaStep )
	{
	    Color currentColor = Color.black;
	    float currentAlpha = 0.0f;
       	bool finished = false;

		if (textureComponent != null)
		{
			currentColor = textureComponent.color;
			currentAlpha = currentColor.a;
			currentAlpha -= alphaStep;
			
			if (currentAlpha <= 0.0f)
			{
				currentAlpha = 0.0f;
				
				finished = true;
			}
			else if (currentAlpha > 1.0f)
			{
				currentAlpha = 1.0f;
			}
			
			currentColor.a = currentAlpha;
			textureComponent.color = currentColor;
		}
		
		return finished;
	}
}

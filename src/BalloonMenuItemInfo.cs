/*
 * Holds the settings for one balloon menu entry: the balloon's normalized anchor, size rates and
 * color, an optional inner texture with its own size rates, color and visibility flag, the text
 * lines with their font size, and an audio clip. The constructor sets every value once, and the
 * getters only read them back; nothing here changes them afterwards.
 */
using UnityEngine;

public class BalloonMenuItemInfo {
	
	private Vector3 mBalloonAnchorRates;
	private float mBalloonWidthRate;
	private float mBalloonHeightRate;
	private Color mBalloonColor;

	private Texture2D mInnerTexture;
	private float mInnerTextureWidthRate;
	private float mInnerTextureHeightRate;
	private Color mInnerTextureColor;
	private bool mContentHorizontalAlignment;
	private bool mShowInnerTexture;

	private string[] mTextLines;
	private int mTextFontSize;
	private AudioClip mAudioClip;
	
	/// <summary>
	/// Parameter order differs from field order: contentHorizontalAlignment comes before
	/// innerTextureColor, so positional calls must follow this signature rather than the field
	/// layout.
	/// </summary>
	public BalloonMenuItemInfo (Vector3 balloonAnchorRates, float balloonWidthRate, float balloonHeightRate, Color balloonColor,
	                            Texture2D innerTexture, float innerTextureWidthRate, float innerTextureHeightRate, 
	                            bool contentHorizontalAlignment, Color innerTextureColor, bool showInnerTexture,
	                            string[] textLines, int textFontSize, AudioClip audioClip) {
		
		mBalloonAnchorRates = balloonAnchorRates;
		mBalloonWidthRate = balloonWidthRate;
		mBalloonHeightRate = balloonHeightRate;
		mBalloonColor = balloonColor;

		mInnerTexture = innerTexture;
		mInnerTextureWidthRate = innerTextureWidthRate;
		mInnerTextureHeightRate = innerTextureHeightRate;
		mInnerTextureColor = innerTextureColor;
		mContentHorizontalAlignment = contentHorizontalAlignment;
		mShowInnerTexture = showInnerTexture;

		// The array reference is stored as given, so later changes the caller makes to its
		// elements show through GetTextLines.
		mTextLines = textLines;
		mTextFontSize = textFontSize;
		mAudioClip = audioClip;
	}

	public Vector3 GetBalloonAnchorRates() {
		return mBalloonAnchorRates;
	}

	public float GetBalloonWidthRate() {
		return mBalloonWidthRate;
	}

	public float GetBalloonHeightRate() {
		return mBalloonHeightRate;
	}

	public Color GetBalloonColor() {
		return mBalloonColor;
	}

	public Texture2D GetInnerTexture() {
		return mInnerTexture;
	}

	public float GetInnerTextureWidthRate() {
		return mInnerTextureWidthRate;
	}

	public float GetInnerTextureHeightRate() {
		return mInnerTextureHeightRate;
	}

	public Color GetInnerTextureColor() {
		return mInnerTextureColor;
	}

	public bool GetContentHorizontalAlignment() {
		return mContentHorizontalAlignment;
	}

	public bool GetShowInnerTexture() {
		return mShowInnerTexture;
	}

	public string[] GetTextLines() {
		return mTextLines;
	}

	public int GetTextFontSize() {
		return mTextFontSize;
	}

	public AudioClip GetAudioClip() {
		return mAudioClip;
	}
}

/*
 * Shows a block of text lines in a balloon and can play a list of audio clips with it, on top of
 * BalloonGeneric's open and close flow. FillBalloon clones a text object and writes the joined
 * lines into its GUIText, and EmptyBalloon destroys it. PlayAudioClips starts at the first
 * non-null clip, either now or after a delay that Update counts, and Update then steps to the next
 * non-null clip whenever the source stops.
 */
using UnityEngine;

public class BalloonText : BalloonGeneric {
	
	/// <summary>
	/// Cloned in FillBalloon; it needs a GUIText component, otherwise the text is never shown and
	/// the base fill step is skipped.
	/// </summary>
	public GameObject textObjectModel;
	
	private string [] lines;
	private float lineSpacing;
	private GameObject textObject;
	private GUIText textComponent;
	
	public const float BALLOON_TO_CONTENT_RATE = 0.03f;
	public const float LINE_SPACING = 1.5f;
	
	// Scales the Balloon's 2D dimensions down to the ones of its inner content.
	private float balloonToContentRate;
	
	// Drawing depth at which the inner balloon content gets drawn within the normalized
	// coordinate system.
	private float balloonToContentDepth;
	
	// The normalized coordinates of the Balloon's inner content
	private Vector3 contentAnchorRates;
	
	// The normalized screen coordinates of the text
	private Vector3 textAnchorRates;
	
	private AudioClip [] audioClips;
	private AudioSource audioSource;
	private int audioClipIndex;
	private bool autoPlayAudios;
	private bool playRequested;
	private float playDelayDuration;
	private float playDelayElapsed;
	
	protected override void Awake() {
		
		// Run generic aspects of Awake first.
		base.Awake();
		
		lines = null;
		lineSpacing = LINE_SPACING;
		textObject = null;
		textComponent = null;
		balloonToContentRate = BALLOON_TO_CONTENT_RATE;
		balloonToContentDepth = 0.1f;
		contentAnchorRates = new Vector3(0.0f, 0.0f, 0.0f);
		textAnchorRates = new Vector3(0.0f, 0.0f, 0.0f);
		audioClips = null;
		audioSource = GetComponent<AudioSource>();
		audioClipIndex = -1;
		autoPlayAudios = false;
		playRequested = false;
		playDelayDuration = 0;
		playDelayElapsed = 0;
	}
	
	public override void SetBalloonProperties(Vector3 anchorRates, float widthRate, float heightRate, Color newColor, int newDecorationStyle = 0) {
		
		base.SetBalloonProperties(anchorRates, widthRate, heightRate, newColor, newDecorationStyle);
		
		// Insets the content by the same rate on x and y and pushes it forward in depth; with an
		// anchor of (0.2, 0.8, 0) the content sits at (0.23, 0.77, 0.1).
		contentAnchorRates = new Vector3(balloonAnchorRates.x + balloonToContentRate,
		                                 balloonAnchorRates.y - balloonToContentRate,
		                                 balloonAnchorRates.z + balloonToContentDepth);
		textAnchorRates = contentAnchorRates;
	}
	
	public void SetLines(string [] newLines, AudioClip [] newAudioClips, bool newAutoPlay = false) {
		
		int numLines;
		
		// Null or empty input is ignored entirely, so the previous lines, clips and auto-play flag
		// stay in place.
		if (newLines != null) {
			numLines = newLines.Length;
			
			if (numLines > 0) {
				
				lines = new string[numLines];
				
				for (int i = 0; i < numLines; i++) {
					lines[i] = newLines[i];
				}
				
				audioClips = newAudioClips;
				autoPlayAudios = newAutoPlay;
				
				if (balloonOpen) {
					FillBalloon();
				}
			}
		}
	}
	
	// Open the balloon.
	protected override void FillBalloon() {
		
		bool success = false;
		string displayText = string.Empty;
		int numLines = 0;
		
		if (lines != null) {
			
			if (textObject == null) {
				textObject = Instantiate(textObjectModel, textAnchorRates, Quaternion.identity) as GameObject;
			}
			
			if (textObject != null && textComponent == null) {
				textComponent = textObject.GetComponent<GUIText>();
			}
			
			if (textComponent != null) {
				
				textComponent.lineSpacing = lineSpacing;
				
				numLines = lines.Length;
				
				// Joins with newlines but adds no trailing one: {"A", "B"} becomes "A\nB".
				for (int i = 0; i < numLines - 1; i++) {
					displayText += lines[i] + "\n";
				}
				
				displayText += lines[numLines - 1];
				
				textComponent.text = displayText;
				
				success = true;
			}
		}
		else {
			success = true;
		}
		
		// Auto-play is one-shot: it fires on the first successful fill and is then cleared.
		if (success) {
			
			if (autoPlayAudios) {
				PlayAudioClips(0);
				autoPlayAudios = false;
			}
			
			base.FillBalloon();
		}
	}
	
	// Close the balloon.
	protected override void EmptyBalloon(bool immediately = false) {
		
		if (textComponent != null) {
			textComponent.text = string.Empty;
			textComponent = null;
		}
		
		if (textObject != null) {
			Destroy(textObject);
			textObject = null;
		}
		
		playRequested = false;
		
		// The immediately argument is not forwarded; the base always receives true. Only a pending
		// delayed start is cancelled, not a clip already playing.
		base.EmptyBalloon(true);
	}
	
	public void PlayAudioClips(float delayDuration) {
		
		AudioClip clip = null;
		int numClips = 0;
		
		if (delayDuration <= 0) {
			
			if (audioSource != null && audioClips != null) {
				
				numClips = audioClips.Length;
				
				if (numClips > 0) {
					
					if (audioSource.isPlaying) {
						audioSource.Stop();
					}
					
					// Playback restarts from the first non-null clip; if every clip is null the
					// index stays -1 and nothing plays.
					audioClipIndex = -1;
					
					for (int i = 0; i < numClips; i++) {
						
						clip = audioClips[i];
						
						if (clip != null) {
							audioClipIndex = i;
							break;
						}
					}
					
					if (audioClipIndex > -1) {
						audioSource.clip = clip;
						audioSource.Play();
					}
				}
			}
			
			playRequested = false;
		}
		else {
			playRequested = true;
			playDelayDuration = delayDuration;
			playDelayElapsed = 0;
		}
	}
	
	protected override void Update() {
		
		AudioClip clip = null;
		int numClips = 0;
		int newIndex = -1;
		// Set when the delayed start fires this frame, so the just-started first clip is not
		// checked for completion until the next frame.
		bool hasPlayedDelayed = false;
		
		if (audioSource != null && audioClips != null) {
			
			if (playRequested) {
				
				playDelayElapsed += Time.deltaTime;
				
				if (playDelayElapsed > playDelayDuration) {
					PlayAudioClips(0);
					hasPlayedDelayed = true;
				}
			}
			
			// Check if an audio clip is done playing, and if so
			// try to play the next one
			if (audioClipIndex > -1 && !(audioSource.isPlaying) && !hasPlayedDelayed) {
				
				numClips = audioClips.Length;
				
				if (numClips > 0) {
					
					// Steps past the finished clip and skips nulls: with clips {a, null, c} and a
					// done, index 1 is skipped and c plays at index 2; after c ends nothing is
					// found and the index resets to -1.
					audioClipIndex++;
					
					for (int i = audioClipIndex; i < numClips; i++) {
						
						clip = audioClips[i];
						
						if (clip != null) {
							newIndex = i;
							break;
						}
					}
					
					if (newIndex != -1) {
						audioClipIndex = newIndex;
						audioSource.clip = clip;
						audioSource.Play();
					}
					else {
						audioClipIndex = -1;
					}
				}
				else {
					audioClipIndex = -1;
				}
			}
		}
		
		base.Update();
	}
	
	public bool ReactToChoice() {
		
		// Only an unlocked balloon accepts the choice; it then cancels a pending delayed start but
		// leaves a clip that is already playing running.
		if (!interactionLocked) {
			playRequested = false;
			return true;
		}
		
		return false;
	}
	
	public AudioClip [] GetAudioClips() {
		return audioClips;
	}
}

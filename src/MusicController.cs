using UnityEngine;

// Controls music playback (Fade in and out included).
// Volume is controlled within the AudioSource  component attached to the object, but managed here.
public class MusicController : MonoBehaviour
{
	private AudioSource audioSource;
	private AudioClip audioClip;

	private float fadeInSpeed;
	private float fadeOutSpeed;

	private bool configured;
	private bool started;
	private bool finished;

	private float noFadeDuration;
	private float noFadeElapsed;

	private bool endLoop;		// When true, music stops once it reaches the end of the loop.
	private float targetVolume;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		// Leaves the component unconfigured, so Play does nothing until Configure succeeds.
		Reset();
	}

	private void Reset()
	{
		if ( audioSource != null )
		{
			if ( audioSource.isPlaying )
			{
				audioSource.Stop();
			}
			audioSource.clip = null;
		}

		audioClip = null;
		fadeInSpeed = 0.0f;
		fadeOutSpeed = 0.0f;
		configured = false;
		started = false;
		finished = false;
		noFadeDuration = 0.0f;
		noFadeElapsed = 0.0f;
		endLoop = false;
		targetVolume = 1.0f;
	}

	// Parameters:
	//		songClip: the audio clip of the song to play.
	//		speedForFadeIn: if positive, increases volume at its intensity until it reaches targetVolume.
	//		durationWithoutFade: amount of seconds the fade in and out will wait until the volume changes to
	//			fade messages. Note that if speedForFadeIn and speedForFadeOut are 0s, this will not fade the
	//			music in or out but instead will fit to this duration.
	//		speedForFadeOut: if positive, decreases volume at its intensity until it reaches 0.
	//		newTargetVolume: volume at which this will try to play. Can change with function SetTargetVolume(float)
	// This just sets parameters. Unity calls Update thoughout the calse.
	public void Configure( AudioClip songClip, float speedForFadeIn, float durationWithoutFade, float speedForFadeOut, float newTargetVolume = 1.0f )
	{
		// Reset stops any current clip, so reconfiguring always starts from silence with fresh
		// timers.
		Reset();
		if ( audioSource != null && songClip != null )
		{
			audioClip = songClip;
			audioSource.clip = audioClip;
			// Volume starts at zero; audible level comes only from the fade-in in Update.
			audioSource.volume = 0.0f;

			targetVolume = newTargetVolume;
			if ( targetVolume < 0.0f )
			{
				targetVolume = 0.0f;
			}
			if ( targetVolume > 1.0f )
			{
				targetVolume = 1.0f;
			}

			fadeInSpeed = speedForFadeIn;
			if ( fadeInSpeed < 0.0f )
			{
				// Negative speeds are flipped, so a fade always moves toward its target.
				fadeInSpeed *= -1.0f;
			}

			fadeOutSpeed = speedForFadeOut;
			if ( fadeOutSpeed < 0.0f )
			{
				fadeOutSpeed *= -1.0f;
			}

			noFadeDuration = durationWithoutFade;
			if ( noFadeDuration < 0.0f )
			{
				noFadeDuration = 0.0f;
			}

			configured = true;
		}
	}

	// Next 3 functions help in basic control of music.
	// First is used to start playing, after that this component takes control.
	public void Play()
	{
		if ( configured && !started && !finished )
		{
			if ( audioSource != null )
			{
				audioSource.Play();
			}
			started = true;
		}
	}

	// Pauses the music and takes control again. Start it with Play()
	public void Pause()
	{
		if ( configured && started && !finished )
		{
			if ( audioSource != null )
			{
				audioSource.Pause();
			}
			started = false;
		}
	}

	// Stops the music according to pre-determined settings.
	// Give order to fade music out first. At the end of fade, music will stop.
	// Give order to stop it immediately.
	// Also used to configure loops to stop.
	public void StopLoop( bool immediately )
	{
		// Only applies to looping mode; a timed play, with noFadeDuration above zero, ignores this
		// call and ends by its own timer.
		if ( configured && started && !finished && noFadeDuration == 0.0f )
		{
			if ( immediately )
			{
				if ( audioSource != null )
				{
					audioSource.Stop();
				}
				finished = true;
				endLoop = false;
			}
			else
			{
				// A soft stop fades to zero, and Update stops playback once volume reaches zero.
				targetVolume = 0.0f;
				endLoop = true;
			}
		}
	}

	// Controls the fade in and out, and the no-fade time.
	// Unity has access to this function.
	void Update()
	{
		float currentVolume = 0.0f;
		float newVolume = 0.0f;

		if ( audioSource != null && configured && started && !finished )
		{
			currentVolume = audioSource.volume;

			if ( currentVolume < targetVolume )
			{
				// Speeds are per frame, not per second: 0.01 at 60 fps reaches 1.0 in about 100
				// frames.
				newVolume = currentVolume + fadeInSpeed;
				// With a zero speed volume would not change, so it jumps straight to the target.
				if ( newVolume == currentVolume || newVolume > targetVolume )
				{
					newVolume = targetVolume;
				}
				audioSource.volume = newVolume;
			}
			else if ( currentVolume > targetVolume )
			{
				newVolume = currentVolume - fadeOutSpeed;
				if ( newVolume == currentVolume || newVolume <= targetVolume )
				{
					newVolume = targetVolume;
				}
				audioSource.volume = newVolume;
			}
			else
			{
				// Timed mode: hold at target for noFadeDuration seconds, then fade out, then stop
				// at zero.
				if ( noFadeDuration > 0.0f )		// Music has reched desired volume, now wait length of fade or timer until fading out if order was given.
				{
					if ( noFadeElapsed < noFadeDuration )
					{
						noFadeElapsed += Time.deltaTime;
						if ( noFadeElapsed >= noFadeDuration )		// Time to fade out here.
						{
							targetVolume = 0.0f;
						}
					}
					else
					{
						// Reached once the timer has run out and volume has come back down to the
						// zero target.
						audioSource.Stop();
						finished = true;
					}
				}
				else
				{
					if ( endLoop )		// In this mode, the end of the music is arriving. Once we're back at 0 in volume, remove self.
					{
						audioSource.Stop();
						finished = true;
						endLoop = false;
					}
					else if ( !audioSource.isPlaying )	// Reset loop.
					{
						// Replays the clip when it ends, giving a loop until StopLoop is called.
						audioSource.Play();
					}
				}
			}
		}
	}

	public bool CurrentlyFinished()
	{
		return finished;
	}

	public void SetTargetVolume( float newTargetVolume )
	{
		// Ignored during a StopLoop fade so the fade to zero cannot be overridden.
		if ( configured && !finished && !endLoop )
		{
			targetVolume = newTargetVolume;
			if ( targetVolume < 0.0f )
			{
				targetVolume = 0.0f;
			}
			else if ( targetVolume > 1.0f )
			{
				targetVolume = 1.0f;
			}
		}
	}
}

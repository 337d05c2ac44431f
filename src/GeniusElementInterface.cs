using UnityEngine;

/// <summary>
/// Memory-game piece. Plays its sound on selection and, unless the reaction is limited, starts a
/// singing animation that switches off once reached.
/// </summary>
public class GeniusElementInterface : MonoBehaviour
{
	// //	
	// Publicly accessible data members.
	// //

	public string elementName;

	public AudioClip elementSound;



	// //	
	// Private data members.
	// //

	private AudioSource audioSource;

	private Animator animator;
	private HashIDs animationHash;

	private bool singing;



	// //	
	// Functions.
	// //

	protected virtual void Awake ()
	{
		// Configuring the script attributes.
		audioSource = gameObject.GetComponent<AudioSource>();

		animator = gameObject.GetComponent<Animator>();
		// Stays null until SetHashIDs is called. Without it, the piece only plays its sound.
		animationHash = null;

		singing = false;
	}

	public virtual void SetHashIDs( HashIDs newHashIDs )
	{
		animationHash = newHashIDs;
	}

	public virtual void ReactToSelection( bool limitReaction, float reactionDuration )
	{
		// Playing the element sound.
		PlayAudioClip();

		// Animating the element.
		if( animator != null && animationHash != null )
		{
			if( limitReaction == false )
			{
				singing = true;
				animator.SetBool( animationHash.singingBool, true );
			}
		}

		// Debug message.
		Debug.Log( "Debug : GeniusElementInterface : " + gameObject.name + " reacted to selection." );
	}

	public virtual void ResetToDefault()
	{
		// Does nothing on this implementation.
	}

	protected virtual void Update()
	{
		// Local variable(s).
		AnimatorStateInfo stateInfo;


		// Initializing the information.
		stateInfo = new AnimatorStateInfo();

		// Animating the element.
		if( animationHash != null && animator != null )
		{
			if( singing == true )
			{
				stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );

				// Clears the bool once the animator enters the singing state, so the animation
				// plays once instead of looping.
				if( stateInfo.nameHash == animationHash.singingState )
				{
					singing = false;
					animator.SetBool( animationHash.singingBool, false );
				}
			}
		}
	}

	protected void PlayAudioClip()
	{
		// Playing the element sound.
		if( audioSource != null && elementSound != null )
		{
			// Stopping previous sounds.
			if( audioSource.isPlaying == true )
			{
				// Restarts the clip on repeat selections instead of letting the sounds overlap.
				audioSource.Stop();
			}

			// Reproducing the audio.
			audioSource.clip = elementSound;
			audioSource.Play();
		}
	}
}

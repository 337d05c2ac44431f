/*
 * Provides a base state machine for mechanisms that activate under conditions and then act every
 * physics step until done. FixedUpdate gates activation. A mechanism with a previous mechanism
 * waits for it to conclude and then resets it. One with a last mechanism activates freely on its
 * first cycle and afterwards waits for that last one to conclude or just to activate, depending on
 * waitPreviousConclusion. Once active, it calls PerformFunction and EvaluateConclusion each step
 * until concluded, and subclasses supply those two methods along with TryToActivate.
 */
using UnityEngine;

public class MechanismController : MonoBehaviour
{
	// //	
	// Publicly accessible data members.
	// //

	public GameObject controlledObject;

	public GameObject previousMechanism;
	public GameObject lastMechanism;

	public bool waitPreviousConclusion;

	public AudioClip activationSound;

	public bool requirePlayer;
	public int requiredItemCode;



	// //	
	// Private data members.
	// //

	private bool activated;
	private bool concluded;
	private bool firstCycle;
	private bool waitConclusion;

	private MechanismController previousController;
	private MechanismController lastController;	

	private AudioSource audioSource;

	protected GameController gameController;
	protected GameObject playerObject;
	protected PlayerController playerController;



	// //	
	// Functions.
	// //

	protected virtual void Awake()
	{
		activated = false;
		concluded = false;
		firstCycle = true;
		// The flag is copied once at wake-up, so later edits to waitPreviousConclusion have no
		// effect.
		waitConclusion = waitPreviousConclusion;

		previousController = null;
		lastController = null;

		if( previousMechanism != null )
		{
			previousController = previousMechanism.GetComponent<MechanismController>();
		}

		if( lastMechanism != null ) 
		{
			lastController = lastMechanism.GetComponent<MechanismController>();
		}

		audioSource = GetComponent<AudioSource>();

		gameController = null;
		playerObject = null;
		playerController = null;
	}
	
	/// <summary>
	/// Until this is called, gameController, playerObject and playerController stay null from
	/// Awake.
	/// </summary>
	public void SetGameController( GameController newGameController )
	{
		// Setting the game controller received.
		gameController = newGameController;

		if( gameController != null )
		{
			// Configuring other variables.
			playerObject = gameController.GetPlayer();
			playerController = gameController.GetPlayerController();
		}
	}

	protected virtual void FixedUpdate()
	{
		// Local variable(s).
		bool lastMechanismActivated;
		bool lastMechanismConcluded;


		// Checking if the mechanism is not active.
		if( activated == false )
		{
			// Checking if the mechanism doesn't have a previous mechanism.
			if( previousController == null )
			{
				if( lastController == null ) 
				{
					activated = TryToActivate();
				}
				else
				{
					if( firstCycle == true )
					{
						activated = TryToActivate();
					}
					else
					{
						if( waitConclusion == true )
						{
							if( lastController.IsConcluded() == true )
							{
								activated = TryToActivate();

								if( activated == true )
								{
									// Resetting the mechanism it waited on clears that one's
									// flags, so the chain can run again.
									lastController.Reset();
								}
							}
						}
						else
						{
							if( lastController.IsActivated() == true ) 
							{
								activated = TryToActivate();
							}
						}
					}
				}
			}
			else
			{
				if( previousController.IsConcluded() == true )
				{
					activated = TryToActivate();
					
					if( activated == true )
					{
						previousController.Reset();
					}
				}
			}

			// Checking if the mechanism was activated.
			if( activated == true )
			{
				if( audioSource != null && activationSound != null )
				{
					// Stopping previous sounds.
					if( audioSource.isPlaying == true )
					{
						audioSource.Stop();
					}

					// Reproducing activation sound.
					audioSource.clip = activationSound;
					audioSource.Play();
				}
			}
		}

		if( activated == true && concluded == false )
		{
			PerformFunction();
			concluded = EvaluateConclusion();

			if( firstCycle == true )
			{
				// firstCycle stays true while the first activation runs and turns false once it
				// concludes. Reset leaves it false, so later activations wait on the last
				// mechanism.
				firstCycle = ( concluded == false );
			}
			
			if( concluded == true )
			{
				// Debug message.
				Debug.Log( "Debug : MechanismController : mechanism concluded." );
			}
		}
	}

	/// <summary>
	/// The base version returns false, so a plain MechanismController never activates by itself.
	/// </summary>
	protected virtual bool TryToActivate()
	{
		return false;
	}
	
	protected virtual void PerformFunction( bool immediately = false )
	{

	}

	protected virtual bool EvaluateConclusion()
	{
		return false;
	}

	public bool IsActivated()
	{
		return activated;
	}
	
	public bool IsConcluded()
	{
		return concluded;
	}
	
	protected virtual void Reset()
	{
		activated = false;
		concluded = false;
	}

	/// <summary>
	/// Skips the activation checks and EvaluateConclusion. The function runs once with immediately
	/// set to true, and the mechanism is marked done.
	/// </summary>
	public virtual void PerformImmediately()
	{
		activated = true;
		PerformFunction( true );
		concluded = true;
		firstCycle = false;
	}
}

/*
 * Swings a controlled door 90 degrees around one of its edges once it is triggered. Awake picks
 * the hinge edge from the fix flags and the direction. ConfigureRotation then derives a hinge
 * point and axis from the door's collider. Activation needs both that setup and a trigger, which
 * may require the player to hold an item. Each step, PerformFunction rotates by angleSpeed times
 * the frame time, clamped to the remaining angle, and EvaluateConclusion ends the motion within
 * tolerance.
 */
using UnityEngine;

public class MechanismDoorController : MechanismController
{
	// //	
	// Public constants.
	// //

	public const int SMALLEST_OPENING_CODE = 0;

	public const int OPEN_AROUND_RIGHT = 0;
	public const int OPEN_AROUND_LEFT = 1;
	public const int OPEN_AROUND_UP = 2;
	public const int OPEN_AROUND_DOWN = 3;

	public const int BIGGEST_OPENNING_CODE = 3;

	public const float ANGLE_ERROR_TOLERANCE = 0.01f;


	// //	
	// Publicly accessible data members.
	// //

	public bool counterClockwise;
	
	public bool fixRightSide;
	public bool fixLeftSide;
	public bool fixUpperSide;
	public bool fixLowerSide;

	public float duration;


	// //	
	// Private data members.
	// //

	private bool clockwise;

	private int axisCode;

	private bool triggered;

	private Vector3 rotationPoint;
	private Vector3 rotationAxis;
	private bool rotationSet;
	
	private float timeSpan;
	private float timeElapsed;
	
	private float angleSpan;
	private float angleSpeed;
	private float angleReached;
	private float angleRemaining;


	// //	
	// Functions.
	// //
	
	protected override void Awake()
	{
		// Initializing the rotation values.
		clockwise = ( counterClockwise == false );

		// Fixing the rotation side.
		axisCode = OPEN_AROUND_RIGHT;

		// Right side first because it is the default side.
		if( fixRightSide == false )
		{
			// The remaining flags are checked in the order left, up, down, and the first one set
			// wins. With none set, the right edge is kept.
			if( fixLeftSide == true )
			{
				axisCode = OPEN_AROUND_LEFT;
			}
			else if( fixUpperSide == true )
			{
				axisCode = OPEN_AROUND_UP;
			}
			else if( fixLowerSide == true )
			{
				axisCode = OPEN_AROUND_DOWN;
			}
		}

		// The mechanism waits to be triggered by a player.
		triggered = false;

		rotationPoint = Vector3.zero;
		rotationAxis = Vector3.zero;
		rotationSet = false;

		timeSpan = duration;
		timeElapsed = 0f;

		if( clockwise == true )
		{
			// The sign of the span decides how PerformFunction clamps and how EvaluateConclusion
			// compares.
			angleSpan = 90f;
		}
		else
		{
			angleSpan = -90f;
		}

		angleSpeed = 0f;
		angleReached = 0f;
		angleRemaining = 0f;

		// Inheritance, configuration.
		base.Awake();
		// This runs at wake-up, so the hinge is placed from the door's pose at that moment and
		// does not follow later moves.
		ConfigureRotation();
	}

	private void ConfigureRotation()
	{
		// Local variable(s).
		BoxCollider boxCollider;
		Collider collider;

		Vector3 colliderCenter;
		Vector3 localScale;
		float halfColliderLength;
		float halfColliderHeight;


		// Initializing the local variable(s).
		boxCollider = null;
		collider = null;

		colliderCenter = Vector3.zero;
		localScale = Vector3.zero;
		halfColliderLength = 0f;
		halfColliderHeight = 0f;

		if( controlledObject != null )
		{
			// Getting the box collider of the door.
			boxCollider = controlledObject.GetComponent<BoxCollider>();

			if( boxCollider != null ) 
			{
				// Getting the necessary information to calculate the rotation point.
				colliderCenter = controlledObject.transform.position;
				localScale = controlledObject.transform.localScale;

				// Rotates the scaled local center into world space. For example, center (0,0,0.5),
				// scale (2,2,2) and no rotation add (0,0,1).
				colliderCenter += controlledObject.transform.rotation * Vector3.Scale( boxCollider.center, localScale );

				halfColliderLength = ( boxCollider.size.x * localScale.x ) / 2f;
				halfColliderHeight = ( boxCollider.size.y * localScale.y ) / 2f;

				// Debug message.
				Debug.Log( "Debug : MechanismDoorController : colliderCenter = " + colliderCenter + "." );
			}
			else
			{
				collider = controlledObject.GetComponent<Collider>();
				
				if( collider != null )
				{
					colliderCenter = collider.bounds.center;
					// Bounds are aligned to world axes, so for a rotated door these extents can
					// differ from its own half length and height.
					halfColliderLength = collider.bounds.extents.x;
					halfColliderHeight = collider.bounds.extents.y;
				}
			}

			// Configuring the rotation if possible.
			if( boxCollider != null || collider != null )
			{
				switch( axisCode )
				{
					case OPEN_AROUND_LEFT:
						rotationAxis = controlledObject.transform.up;
						rotationPoint = colliderCenter - ( halfColliderLength * controlledObject.transform.right );
						break;

					case OPEN_AROUND_UP:
						rotationAxis = controlledObject.transform.right;
						rotationPoint = colliderCenter + ( halfColliderHeight * controlledObject.transform.up );
						break;

					case OPEN_AROUND_DOWN:
						rotationAxis = controlledObject.transform.right;
						rotationPoint = colliderCenter - ( halfColliderHeight * controlledObject.transform.up );
						break;
					
					default:
						rotationAxis = controlledObject.transform.up;
						// The default case covers OPEN_AROUND_RIGHT: the hinge is on the right
						// edge, turning about the door's up axis.
						rotationPoint = colliderCenter + ( halfColliderLength * controlledObject.transform.right );
						break;
				}

				if( timeSpan <= 0f )
				{
					// A non-positive duration becomes one second, which keeps the division below
					// from dividing by zero.
					timeSpan = 1f;
				}

				timeElapsed = 0f;
				// This is in degrees per second. For example, a duration of 2 with a span of 90
				// gives 45, so each frame turns 45 times deltaTime.
				angleSpeed = angleSpan / timeSpan;
				angleReached = 0f;

				rotationSet = true;
			}
		}
	}

	private void OnTriggerEnter( Collider other )
	{
		if( triggered == false )
		{
			if( requirePlayer == true )
			{
				if( other != null && playerObject != null )
				{
					if( other.gameObject == playerObject )
					{
						// With an invalid requiredItemCode or no player controller, the player
						// alone triggers the door. Otherwise the player must hold that item. Once
						// triggered, it stays triggered.
						if( ItemDatabase.IsCodeValid( requiredItemCode ) == true && playerController != null )
						{
							triggered = playerController.HasItem( requiredItemCode );
						}
						else
						{
							triggered = true;
						}
					}
				}
			}
			else
			{
				// Without requirePlayer, any collider entering the trigger opens the door.
				triggered = true;
			}
		}
	}

	protected override bool TryToActivate()
	{
		return ( rotationSet == true && triggered == true );
	}
	
	protected override void PerformFunction( bool immediately = false )
	{
		// Local variable(s).
		float angleVariation;


		// Initializing the local variable(s).
		angleVariation = 0f;

		// Checking if the controlled object and the rotation conditions are valid.
		if( controlledObject != null && rotationSet == true )
		{
			angleRemaining = angleSpan - angleReached;
			
			if( immediately == false )
			{
				// Calculating the frame rotation.
				angleVariation = angleSpeed * Time.deltaTime;

				if( clockwise == true )
				{
					// Clamps the last step so that angleReached lands on angleSpan. For example, 2
					// remaining with a step of 3 gives 2.
					if( angleVariation > angleRemaining )
					{
						angleVariation = angleRemaining;
					}
				}
				else
				{
					// With a negative span both values are negative, so the comparison flips.
					if( angleVariation < angleRemaining )
					{
						angleVariation = angleRemaining;
					}
				}
			}
			else
			{
				// Immediate mode applies the whole remainder in one rotation.
				angleVariation = angleRemaining;
			}

			// Performing the frame rotation.
			controlledObject.transform.RotateAround( rotationPoint, rotationAxis, angleVariation );

			// Updating the angles.
			angleReached += angleVariation;
		}
	}

	protected override bool EvaluateConclusion()
	{
		// Checking if the rotation direction is clockwise and if the mechanism concluded its task.
		if( clockwise == true )
		{
			// angleRemaining is measured before the step's rotation, so conclusion is seen on the
			// step after the final turn, when the remainder has reached zero.
			return ( angleRemaining < ANGLE_ERROR_TOLERANCE );
		}
		
		// Checking if the mechanism concluded its task.
		return ( angleRemaining > -ANGLE_ERROR_TOLERANCE );
	}
}

/*
 * Handles a teleport point in both directions. When the object tagged Player enters its trigger,
 * it asks GameController to transport to destinationSceneIndex at destinationCode. As an arrival
 * point, it places the arriving object in front of its collider along its forward direction,
 * optionally dropped onto the ground by a downward raycast, and can finish its listed mechanisms
 * instantly. In Awake, a trigger whose destination index is at or beyond the build scene count
 * deactivates itself and its pre-arrival objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapTransportTrigger : MonoBehaviour
{
	// //	
	// Public constants.
	// //

	public const float EXTRA_DISTANCE = 0.1f;
	

	// //	
	// Publicly accessible data members.
	// //

	public int code;
	public int destinationCode;
	public int destinationSceneIndex;
	public bool useGroundPosition;

	public GameObject[] preArrivalMechanisms;


	// //	
	// Private data members.
	// //

	private Vector3 arrivalPosition;
	private Vector3 arrivalForward;
	private Quaternion arrivalRotation;

	private Vector3 colliderCenter;
	private float extraDistance;
	private float fixedDistance;

	private GameController gameController;
	private GameObject player;

	private MechanismController[] mechanismComponents;

	private bool shouldDisableSelf;



	// //	
	// Functions.
	// //

	private void Awake ()
	{
		// Local variable(s).
		BoxCollider boxCollider;
		Collider collider;
		float halfColliderLength;
		float halfColliderHeight;
		float colliderDepth;
		Vector3 localScale;
		GameObject gameControllerObject;
		int preArrivalMechanismsCount;
		GameObject preArrivalMechanismGameObject;


		// Initializing the arrival values.
		arrivalPosition = new Vector3( EXTRA_DISTANCE, EXTRA_DISTANCE, EXTRA_DISTANCE );
		arrivalForward = transform.forward;
		// Forward and rotation are captured once, so rotating the object later does not change the
		// arrival orientation.
		arrivalRotation = Quaternion.LookRotation( arrivalForward );

		colliderCenter = new Vector3( 0f, 0f, 0f );
		extraDistance = EXTRA_DISTANCE;
		fixedDistance = 0f;

		boxCollider = GetComponent<BoxCollider>();

		if( boxCollider != null )
		{
			// Getting the teleporter's height and depth.
			localScale = transform.localScale;

			// The box center is offset by the collider's local center scaled per axis, without the
			// object's rotation. For example, position (0,0,0), center z 0.5 and scale z 2 give a
			// center z of 1.
			colliderCenter = transform.position;
			colliderCenter.x += ( boxCollider.center.x * localScale.x );
			colliderCenter.y += ( boxCollider.center.y * localScale.y );
			colliderCenter.z += ( boxCollider.center.z * localScale.z );

			colliderDepth = boxCollider.size.z;

			// This is half the scaled box depth plus the margin. For example, size z 1 and scale z
			// 2 give 1 + 0.1 = 1.1.
			fixedDistance = ( colliderDepth / 2f ) * localScale.z + extraDistance;
		}
		else
		{
			collider = gameObject.GetComponent<Collider>();

			if( collider != null )
			{
				colliderCenter = collider.bounds.center;
				// Other collider shapes use world-space bounds, whose z extent already includes
				// scale.
				fixedDistance = collider.bounds.extents.z + extraDistance;
			}
		}

		gameController = null;
		gameControllerObject = GameObject.FindGameObjectWithTag( "GameController" );

		if( gameControllerObject != null )
		{
			gameController = gameControllerObject.GetComponent<GameController>();
		}

		player = GameObject.FindGameObjectWithTag( "Player" );
		shouldDisableSelf = ( destinationSceneIndex >= SceneManager.sceneCountInBuildSettings );

		mechanismComponents = null;
		
		if( preArrivalMechanisms != null )
		{
			preArrivalMechanismsCount = preArrivalMechanisms.Length;
			mechanismComponents = new MechanismController[ preArrivalMechanismsCount ];

			for( int preArrivalMechanismIndex = 0; preArrivalMechanismIndex < preArrivalMechanismsCount; preArrivalMechanismIndex++ )
			{
				preArrivalMechanismGameObject = preArrivalMechanisms[ preArrivalMechanismIndex ];

				if( preArrivalMechanismGameObject != null )
				{
					// Indices stay aligned with preArrivalMechanisms. Empty slots become null and
					// are skipped in PerformPreArrivalMechanisms.
					mechanismComponents[ preArrivalMechanismIndex ] =  preArrivalMechanismGameObject.GetComponent<MechanismController>();

					if( shouldDisableSelf == true )
					{
						preArrivalMechanismGameObject.SetActive( false );
					}
				}
				else
				{
					mechanismComponents[ preArrivalMechanismIndex ] =  null;
				}
			}
		}

		if( shouldDisableSelf == true )
		{
			gameObject.SetActive( false );

			// Debug message.
			Debug.Log( "Debug : MapTransportTrigger : disabled self because destination scene index = " + destinationSceneIndex + "." );
		}
	}
	
	private void OnTriggerEnter( Collider other )
	{
		if( other != null && player != null && gameController != null )
		{
			if( other.gameObject == player )
			{
				gameController.RequestTransportToScene( destinationSceneIndex, destinationCode );
			}
		}
	}


	
	// Getters.
	
	public Vector3 GetArrivalPosition( Collider other )
	{
		// Local variable(s).
		Vector3 distanceVector;
		float verticalDistance;

		RaycastHit hit;


		// Initializing the local variable(s).
		distanceVector = new Vector3();
		verticalDistance = fixedDistance;
		hit = new RaycastHit();

		if( other != null )
		{
			// Adding the arriving collider's half depth clears its volume from the trigger. For
			// example, 1.1 plus an extent of 0.5 places the point 1.6 along arrivalForward.
			verticalDistance += other.bounds.extents.z;
		}

		distanceVector = arrivalForward * verticalDistance;

		arrivalPosition = colliderCenter + distanceVector;

		// If the ray hits nothing, or no collider was given, the forward point is returned
		// unchanged.
		if( other != null && useGroundPosition == true && Physics.Raycast( arrivalPosition, Vector3.down, out hit ) )
		{
			arrivalPosition = hit.point;
			// The hit point is lifted by the margin plus the arriving collider's half height.
			arrivalPosition.y += EXTRA_DISTANCE + other.bounds.extents.y;
		}

		return arrivalPosition;
	}
	
	public Vector3 GetArrivalForward()
	{
		return arrivalForward;
	}
	
	public Quaternion GetArrivalRotation()
	{
		return arrivalRotation;
	}

	public void PerformPreArrivalMechanisms()
	{
		// Local variable(s).
		MechanismController mechanismController;


		if( mechanismComponents != null )
		{
			for( int controllerIndex = 0; controllerIndex < mechanismComponents.Length; controllerIndex++ )
			{
				mechanismController = mechanismComponents[ controllerIndex ];
				
				if( mechanismController != null )
				{
					// PerformImmediately jumps each mechanism to its finished state in one call.
					mechanismController.PerformImmediately();
				}
			}
		}
	}
}

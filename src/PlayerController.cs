using UnityEngine;

public class PlayerController : MonoBehaviour
{
	public float turnSmoothing = 13f;
	public float maxSuddenTurn = 3f;
	public float maxSteepTerrainForce = 35f;
	
	public bool hasDirectionKeys;
	public bool speedByAnimation;
	public int controlInertiaMode = CONTROL_INERTIA_RELEASE;
	public float controlInertiaDuration = 0.7f;
	public float targetRelaxation = 0.8f;
	public float movingAngleThreshold = 40f;
	public const int CONTROL_INERTIA_TIMED = 1;
	public const int CONTROL_INERTIA_RELEASE = 2;
	public const float MAX_MOVING_ANGLE_THRESHOLD = 60f;
	public const float MIN_MOVING_ANGLE_THRESHOLD = 10f;
	
	public float maxGroundInclination = 60f;
	public float speed = 21f;
	public float acceleration = 8f;
	public float breaking = 10f;
	public float onGroundDistance = 5f;
	public float fallTriggerDistance = 7f;
	public float fallRecoveryDuration = 1f;
	public const int FALL_CORRECTION_FRAMES = 3;
	
	public GameObject targetMarkerModel;
	public AudioClip[] rightFootSounds;
	public AudioClip[] leftFootSounds;
	
	private Animator anim;
	private GameController gameController;
	private HashIDs hash;
	
	private GameObject mainCamera;
	private CameraMovement cameraMovement;
	private Camera cameraComponent;
	private PathPresetter pathPresetter;
	
	private ItemInventory itemInventory;
	private BalloonInventory balloonInventory;
	private int heldItemCode;
	
	private Collider ownCollider;
	private Rigidbody ownRigidbody;
	private float minGroundNormalY;
	
	// Camera position tracking.
	private int previousCameraMode;
	private Quaternion previousCameraRotation;
	private int currentCameraMode;
	private Quaternion currentCameraRotation;
	private float controlInertiaLeft;
	private bool continuedMovement;
	
	// Direction.
	private float inputHorizontal;
	private float inputVertical;
	private Vector3[] nodes;
	private int[] path;
	private int currentPathIndex;
	private int currentNodeIndex;
	private Vector3 currentTarget;
	private Vector3 finalTarget;
	private Vector3 artificialAxes;
	private bool targetSet;
	private GameObject targetMarker;
	private bool blockedTargeting;
	private bool blockedInteractions;
	private bool blockedMovement;
	private bool onSolidGround;
	private GameObject toFaceObject;
	
	// Animation of vertical trajectories.
	private bool animTouchingGround;
	private bool animRunning;
	private float fallRecoveryElapsed;
	private int fallFrames;

	// Sound playing.
	private AudioSource rightFootstepsSource;
	private AudioSource leftFootstepsSource;
	private TerrainSoundProvider footstepsProvider;
	private AudioClip[] alteredRightFootSounds;
	private AudioClip[] alteredLeftFootSounds;
	
	void Awake()
	{
		AudioSource[] footstepSources;
		float groundAngle;
	
		// Clamps to 10..60 degrees, the range the click-to-move forward test in
		// UpdateArtificialAxes works in.
		if(movingAngleThreshold > MAX_MOVING_ANGLE_THRESHOLD) movingAngleThreshold = MAX_MOVING_ANGLE_THRESHOLD;
		if(movingAngleThreshold < MIN_MOVING_ANGLE_THRESHOLD) movingAngleThreshold = MIN_MOVING_ANGLE_THRESHOLD;
		if(maxGroundInclination < 0f) maxGroundInclination = 0f;
		if(maxGroundInclination > 90f) maxGroundInclination = 90f;
		if(speed < 0f) speed *= -1f;
		if(acceleration < 0f) acceleration *= -1f;
		if(breaking < 0f) breaking *= -1f;
		// Keeps the fall-detection ray at least as long as the on-ground distance, or
		// touchedGround could never exceed onGroundDistance.
		if(fallTriggerDistance < onGroundDistance) fallTriggerDistance = onGroundDistance;
		if(fallRecoveryDuration < 0f) fallRecoveryDuration *= -1f;
		
		fallRecoveryElapsed = 0f;
		fallFrames = 0;
		
		anim = GetComponent<Animator>();
		
		gameController = null;
		hash = null;
		mainCamera = null;
		cameraMovement = null;
		cameraComponent = null;
		
		pathPresetter = GetComponent<PathPresetter>();
		
		itemInventory = new ItemInventory();
		balloonInventory = null;
		heldItemCode = -1;
		
		ownCollider = GetComponent<Collider>();
		ownRigidbody = GetComponent<Rigidbody>();
		groundAngle = 90f - maxGroundInclination;
		// This is the smallest contact normal y that counts as ground. With maxGroundInclination
		// 60, groundAngle is 30 and sin(30°) = 0.5, so surfaces up to 60° from level are walkable.
		minGroundNormalY = Mathf.Sin(Mathf.Deg2Rad * groundAngle);
		
		previousCameraMode = -1;
		previousCameraRotation = Quaternion.Euler(0f, 0f, 0f);
		currentCameraMode = -1;
		currentCameraRotation = Quaternion.Euler(0f, 0f, 0f);
		controlInertiaLeft = 0f;
		continuedMovement = false;
		
		inputHorizontal = 0f;
		inputVertical = 0f;
		currentPathIndex = -1;
		currentNodeIndex = -1;
		targetSet = false;
		
		blockedTargeting = false;
		blockedInteractions = false;
		blockedMovement = false;
		
		onSolidGround = false;
		
		toFaceObject = null;
		
		animTouchingGround = false;
		animRunning = false;
		
		rightFootstepsSource = null;
		leftFootstepsSource = null;
		footstepSources = GetComponents<AudioSource>();
		if(footstepSources != null)
		{
			// Footstep sources are found by component order: the first AudioSource is the right
			// foot and the second is the left foot.
			if(footstepSources.Length > 0) rightFootstepsSource = footstepSources[0];
			if(footstepSources.Length > 1) leftFootstepsSource = footstepSources[1];
		}

		footstepsProvider = null;
		alteredRightFootSounds = null;
		alteredLeftFootSounds = null;
	}

	public void SetGameControllerObject(GameObject gameControllerObject)
	{
		if(gameControllerObject != null)
		{
			gameController = gameControllerObject.GetComponent<GameController>();
			if(gameController != null)
			{
				// The animator flags are pushed here because hash IDs are only available once the
				// game controller is known.
				mainCamera = gameController.GetMainCamera();	// This cannot be done in Awake() - must be after SetIntoScene().
				if(mainCamera != null)
				{
					cameraMovement = mainCamera.GetComponent<CameraMovement>();
					cameraComponent = mainCamera.GetComponent<Camera>();
				}
				hash = gameController.GetHashIDs();
				
				if(anim != null && hash != null)
				{
					// Initialise animator flags.
					animTouchingGround = onSolidGround;
					anim.SetBool(hash.touchingGroundBool, animTouchingGround);
					anim.SetBool(hash.runningBool, animRunning);
				}
			}
		}
	}
	
	public void SetIntoScene(Vector3[] newNodes, Vector3 newPosition, Vector3 newForward)
	{
		ClearPath();
		RemoveTargetMarker();
		
		nodes = newNodes;
		transform.position = newPosition;
		transform.rotation = Quaternion.LookRotation(newForward);
		heldItemCode = -1;
		if(balloonInventory != null) balloonInventory.AbortBalloon();
	}
	
	public void SetTargetingBlocked(bool blockTargeting, bool removeCurrentTarget = false)
	{
		// Clearing happens only on the change from unblocked to blocked. Re-blocking while already
		// blocked leaves any target in place.
		if(!blockedTargeting && blockTargeting && removeCurrentTarget)
		{
			// Abort current target.
			ClearPath();
			RemoveTargetMarker();
		}
		
		blockedTargeting = blockTargeting;
		Debug.Log("Debug : PlayerController : blocked targeting set to " + blockedTargeting + ".");
	}

	public void SetInteractionsBlocked(bool blockInteractions)
	{
		blockedInteractions = blockInteractions;
		Debug.Log("Debug : PlayerController : blocked interactions set to " + blockedInteractions + ".");
	}

	void Update()
	{
	}

	// This is causing a target to be set either by a user click or by an event controller.
	public void ReactToLeftClick(EventController eventController)
	{
		// Mouse react.
		Ray cameraRay = new Ray();
		RaycastHit hit = new RaycastHit();
		bool hitSomething = false;
		GameObject hitObject = null;
		bool validTarget = true;
		bool reachLastPoint = true;
		bool mouseReacted = false;
		TransformationController transController;
		bool passThrough = true;
		bool offerMessage = false;
		Vector3 shiftedRayOrigin = Vector3.zero;
		bool eventControllerReacted = false;
		InteractionController intController;
		MovementController moveController;
		Vector3 ownBoundsBottomPoint = Vector3.zero;
		float targetHeight = 0f;
		
		// If the balloon inventory is visible and chosen, there is nothing to do.
		if(balloonInventory != null)
		{
			// A click taken by the open balloon inventory picks the held item and is not also used
			// for movement.
			if(balloonInventory.ReactToLeftClick())
			{
				heldItemCode = balloonInventory.GetChosenItemCode();
				return;
			}
			else
			{
				balloonInventory.CloseCollection();
			}
		}
		
		// Prepare for event-driven or mouse-driven interaction.
		if(eventController != null)
		{
			// An event-driven target casts straight down from a given origin. It bypasses
			// blockedTargeting and blockedInteractions, as eventControllerReacted shows below.
			if(eventController.setsTarget)
			{
				cameraRay.origin = eventController.targetRayOrigin;
				cameraRay.direction = Vector3.down;
				mouseReacted = true;
				eventControllerReacted = true;
			}
		}
		if(!mouseReacted && cameraComponent != null && !blockedTargeting)
		{
			cameraRay = cameraComponent.ScreenPointToRay(Input.mousePosition);
			mouseReacted = true;
		}
		
		// Perform interaction.
		if(mouseReacted)
		{
			if(Physics.Raycast(cameraRay, out hit))
			{
				Debug.Log("Debug : PlayerController : hit a collider of " + hit.collider.gameObject.name + ".");
				ClearPath();
				
				// Triggers and the own collider are not click targets. The ray is recast past
				// them, but any TransformationController on them can still react.
				passThrough = false;
				if(hit.collider == null)
				{
					passThrough = true;
				}
				else
				{
					if(hit.collider.isTrigger || hit.collider == ownCollider) passThrough = true;
				}
				// Allow repetitive passthrough of colliders leading to the interaction.
				if(passThrough)
				{
					while(true)
					{
						if(hit.collider != null)
						{
							Debug.Log("Debug : PlayerController : hit a pass-through collider of " + hit.collider.gameObject.name + ".");
						}
						if(!blockedInteractions || eventControllerReacted)
						{
							transController = hit.collider.gameObject.GetComponent<TransformationController>();
							if(transController == null) transController = hit.collider.gameObject.GetComponentInParent<TransformationController>();
							if(transController != null)
							{
								// The object on the path is a transformation target! It is then the path's last part. We can break out to the rest of the procedure here.
								if(transController.requestedItemCode == heldItemCode)
								{
									// Acceptable transformation! Allow it.
									transController.BeginTransformation(gameObject);
									break;
								}
								else
								{
									// Only the first mismatching transformation controller that
									// returns true gets to show its message for each click.
									if(!offerMessage)
									{
										if(transController.ProvideMessage()) offerMessage = true;
									}
								}
							}
						}
						// Moving the origin 0.01 along the ray stops the next cast from hitting
						// the same surface again.
						shiftedRayOrigin = hit.point + 0.01f * cameraRay.direction;
						cameraRay.origin = shiftedRayOrigin;
						if(Physics.Raycast(cameraRay, out hit))
						{
							passThrough = false;
							if(hit.collider == null)
							{
								passThrough = true;
							}
							else
							{
								if(hit.collider.isTrigger || hit.collider == ownCollider) passThrough = true;
							}
							if(!passThrough)
							{
								Debug.Log("Debug : PlayerController : then, hit a non-pass-through collider of " + hit.collider.gameObject.name + ".");
								hitSomething = true;
								break;
							}
						}
						else
						{
							break;
						}
					}
				}
				else	// If an initial passthrough collider is hit, there is no repetition.
				{
					hitSomething = true;
				}
				
				// Handle non-passthrough collider.
				if(hitSomething)
				{
					hitObject = hit.collider.gameObject;
					if(gameController != null)
					{
						if(!blockedInteractions || eventControllerReacted)
						{
							// Provide interaction.
							intController = hitObject.GetComponent<InteractionController>();
							if(intController != null)
							{
								toFaceObject = hitObject;
								Debug.Log("Debug : PlayerController : toFaceObject = " + hitObject.name + ".");
							}
							else
							{
								toFaceObject = null;
							}
							gameController.SetAsAwaitingPlayerArrival(hitObject, intController);
						}
						else
						{
							// Reset interaction data, but do walk to clicked spot.
							gameController.SetAsAwaitingPlayerArrival(null, null);
						}
					}
					// Go on with targeting the clicked non-passthrough collider's position, possibly through a path.
					moveController = hitObject.GetComponent<MovementController>();
					if(moveController != null)
					{
						// For a moving object, its collider height is passed to BuildPath as the
						// target height. Otherwise that height is 0.
						targetHeight = hit.collider.bounds.size.y;
					}
					if(ownCollider != null)
					{
						ownBoundsBottomPoint = ownCollider.bounds.center;
						ownBoundsBottomPoint.y -= ownCollider.bounds.extents.y;
					}
					else
					{
						ownBoundsBottomPoint = transform.position;
					}
					if(pathPresetter != null)
					{
						// A point that can be reached in a straight line is targeted directly.
						// Otherwise a node path is built through the game controller.
						validTarget = pathPresetter.CheckDirectReachabilityStripe(ownBoundsBottomPoint, hit.point, true);
						Debug.Log("Debug : PlayerController : straight validTarget = " + validTarget + ".");
					}
					if(validTarget)
					{
						currentTarget = hit.point;
						finalTarget = hit.point;
						targetSet = true;
					}
					else if(gameController != null)
					{
						path = gameController.BuildPath(pathPresetter, ownBoundsBottomPoint, hit.point, targetHeight, true, out reachLastPoint);
						if(path != null)
						{
							Debug.Log("Debug : PlayerController : path exists.");
							// If the path cannot reach the clicked point, the marker and final
							// target go to the path's last node. The clicked point is used only
							// when that index is out of range for nodes.
							if(reachLastPoint)
							{
								Debug.Log("Debug : PlayerController : path leads exactly to target.");
								finalTarget = hit.point;
							}
							else
							{
								Debug.Log("Debug : PlayerController : path leads close to target.");
								if(nodes != null)
								{
									if(path[path.Length - 1] < nodes.Length)
									{
										finalTarget = nodes[path[path.Length - 1]];
									}
									else
									{
										finalTarget = hit.point;
									}
								}
								else
								{
									finalTarget = hit.point;
								}
							}
							SetIndexWithinPath(0);
						}
						else
						{
							Debug.Log("Debug : PlayerController : path does not exist.");
							// With no path, the character only turns toward a pending interactive
							// object. Arrival is reported once it faces it, or right away when
							// there is none.
							if(FaceTargetDirection())
							{
								gameController.ReactToSubjectArrival(-1);
							}
						}
					}
				}
			}
			if(!hitSomething)
			{
				Debug.Log("Debug : PlayerController : clicked at nothing.");
			}
		}
		
		// This runs on every click, even a missed one, so the marker follows targetSet. It moves
		// to finalTarget or is removed.
		PlaceTargetMarker();
	}
	
	private void PlaceTargetMarker()
	{
		if(targetSet)
		{
			if(targetMarker == null)
			{
				if(targetMarkerModel != null)
				{
					targetMarker = Instantiate(targetMarkerModel, finalTarget, Quaternion.identity) as GameObject;
				}
				else
				{
					Debug.Log("Error : PlayerController : no target marker model to instantiate.");
				}
			}
			else
			{
				targetMarker.transform.position = finalTarget;
			}
		}
		else
		{
			RemoveTargetMarker();
		}
	}

	private void RemoveTargetMarker()
	{
		if(targetMarker != null)
		{
			// The reference is not set to null here. It reads as null only after Unity finishes
			// the destroy, so the marker is not rebuilt in the same frame.
			Destroy(targetMarker);
		}
	}
	
	// Method called for each frame with key input. Better to have it here, for consistency with ReactToLeftClick().
	public void SetInputAxes(float horizontalAxis, float verticalAxis)
	{
		inputHorizontal = horizontalAxis;
		inputVertical = verticalAxis;
	}
	
	void FixedUpdate()
	{
		if(onSolidGround && blockedMovement)
		{
			// This counts only while grounded and blocked. The timer is reset to 0 in
			// OnCollisionEnter on a real landing.
			fallRecoveryElapsed += Time.deltaTime;
			if(fallRecoveryElapsed >= fallRecoveryDuration)
			{
				// Fall recovery achieved.
				blockedMovement = false;
			}
		}
		RespondToInput();
		RespondToTerrain();
	}
	
	private void RespondToInput()
	{
		bool shiftBack = false;
		float _h;
		float _v;
		Vector3 targetDirection;
		
		if(cameraMovement != null)
		{
			currentCameraMode = cameraMovement.GetCurrentMode();
			if(mainCamera != null)
			{
				currentCameraRotation = mainCamera.transform.rotation;
			}
			// When the camera mode changes, the old mode and rotation are kept for a while, so
			// directions do not flip mid-move. TIMED keeps them for controlInertiaDuration.
			// RELEASE keeps them until input returns to zero.
			if(currentCameraMode != previousCameraMode && previousCameraMode != -1)
			{
				// A transition towards a new camera mode is ongoing.
				if(controlInertiaMode == CONTROL_INERTIA_TIMED)
				{
					// Continue with modes of earliest stage for the expected inertia time, then switch to new mode.
					if(controlInertiaLeft == 0f)
					{
						// Initialise inertia timer.
						controlInertiaLeft = controlInertiaDuration;
					}
					else if(controlInertiaLeft > 0f)
					{
						// Advance inertia timer.
						controlInertiaLeft -= Time.deltaTime;
					}
					if(controlInertiaLeft > 0f)
					{
						// Shift back to current mode if control inertia time is not up.
						shiftBack = true;
					}
					else
					{
						// If control inertia time is up, reset the inertia-tracking variable, and admit the new camera mode.
						controlInertiaLeft = 0f;
						previousCameraMode = currentCameraMode;
						previousCameraRotation = currentCameraRotation;
					}
				}
				else if(controlInertiaMode == CONTROL_INERTIA_RELEASE)
				{
					// Continue with modes of earliest stage as long as some movement is demanded, then switch to new mode when this goes to zero.
					if(continuedMovement)
					{
						// Shift back to current mode if there is still movement being demanded by input.
						shiftBack = true;
					}
					else
					{
						// If there is no more movement awaiting, reset the inertia-tracking variable, and admit the new camera mode.
						controlInertiaLeft = 0f;
						previousCameraMode = currentCameraMode;
						previousCameraRotation = currentCameraRotation;
					}
				}
			}
			
			if(shiftBack)
			{
				currentCameraMode = previousCameraMode;
				currentCameraRotation = previousCameraRotation;
			}
		}
		
		if(hasDirectionKeys)
		{
			_h = inputHorizontal;
			_v = inputVertical;
		}
		else
		{
			UpdateArtificialAxes();
			_h = artificialAxes.x;
			_v = artificialAxes.z;
		}
		
		// continuedMovement records this frame's input and is used by RELEASE inertia on the next
		// frame.
		if(_h == 0f && _v == 0f)
		{
			continuedMovement = false;
		}
		else
		{
			continuedMovement = true;
		}
		
		// Movement is applied only when the animator and hash IDs both exist. The camera tracking
		// above runs either way.
		if(anim != null && hash != null)	// Control and tracking setup is above this block and is always performed first, because the target tracking is needed regardless of animation.
		{
			if(_h != 0f || _v != 0f)
			{
				// The character is going to move.
				switch(currentCameraMode)
				{
					case 1:
						// Character's turns are independent from camera's.
						targetDirection = new Vector3(_h, 0f, _v);
						ChangeRotationSudden(targetDirection);
						if(onSolidGround)
						{
							// In mode 1, forward input runs and horizontal input only turns. Zero
							// or backward input stops the character.
							if(_v > 0f)
							{
								// Animation only needs to run.
								if(speedByAnimation)
								{
									// 4.1 is the speed value the animator is sent for running.
									// Otherwise rigidbody velocity is set directly.
									anim.SetFloat(hash.speedFloat, 4.1f);
								}
								else
								{
									SetSpeedXZ(transform.forward * speed);
								}
							}
							else if(_v == 0f)
							{
								// No horizontal animation is needed.
								if(speedByAnimation)
								{
									anim.SetFloat(hash.speedFloat, 0f);
								}
								else
								{
									SetSpeedXZ(Vector3.zero);
								}
							}
							else if(_v < 0f)
							{
								// No special animation or mechanics are needed when going backwards towards a wall.
								if(speedByAnimation)
								{
									anim.SetFloat(hash.speedFloat, 0f);
								}
								else
								{
									SetSpeedXZ(Vector3.zero);
								}
							}
						}
						break;
						
					case 2:
						// Camera is behind, but the 3D rotation of those axes should not carry over to 2D axes.
						targetDirection = new Vector3(_h, 0f, _v);
						if(hasDirectionKeys)
						{
							targetDirection = AdaptFromWorldToOtherRotation(targetDirection, currentCameraRotation);
						}
						ChangeRotationSmooth(targetDirection);
						if(onSolidGround)
						{
							if(speedByAnimation)
							{
								anim.SetFloat(hash.speedFloat, 4.1f);
							}
							else
							{
								SetSpeedXZ(transform.forward * speed);
							}
						}
						break;
						
					case 3:
						// Camera at the hero's height ahead, but the 3D rotation of those axes should not carry over to 2D axes.
						targetDirection = new Vector3(_h, 0f, _v);
						if(hasDirectionKeys)
						{
							targetDirection = AdaptFromWorldToOtherRotation(targetDirection, currentCameraRotation);
						}
						ChangeRotationSmooth(targetDirection);
						if(onSolidGround)
						{
							if(speedByAnimation)
							{
								anim.SetFloat(hash.speedFloat, 4.1f);
							}
							else
							{
								SetSpeedXZ(transform.forward * speed);
							}
						}
						break;
						
					case 4:
						// Isometric view, but the 3D rotation of those axes should not carry over to 2D axes.
						targetDirection = new Vector3(_h, 0f, _v);
						if(hasDirectionKeys)
						{
							targetDirection = AdaptFromWorldToOtherRotation(targetDirection, currentCameraRotation);
						}
						ChangeRotationSmooth(targetDirection);
						if(onSolidGround)
						{
							if(speedByAnimation)
							{
								anim.SetFloat(hash.speedFloat, 4.1f);
							}
							else
							{
								SetSpeedXZ(transform.forward * speed);
							}
						}
						break;
					
					default:	// Including 0.
						// Character's turns are influenced by the camera's settings, which are assumed to be the same as in mode 4.
						targetDirection = new Vector3(_h, 0f, _v);
						ChangeRotationSmooth(targetDirection);
						if(onSolidGround)
						{
							if(speedByAnimation)
							{
								anim.SetFloat(hash.speedFloat, 4.1f);
							}
							else
							{
								SetSpeedXZ(transform.forward * speed);
							}
						}
						break;
				}
			}
			else
			{
				// There is no movement in the hero's horizontal axes.
				if(onSolidGround)
				{
					if(speedByAnimation)
					{
						anim.SetFloat(hash.speedFloat, 0f);
					}
					else
					{
						SetSpeedXZ(Vector3.zero);
					}
				}
			}

			// While the inertia timer runs, the previous mode is kept, so the inertia check stays
			// active.
			if(controlInertiaLeft == 0f)
			{
				previousCameraMode = currentCameraMode;
				previousCameraRotation = currentCameraRotation;
			}
		}
	}
	
	private Vector3 AdaptFromWorldToOtherRotation(Vector3 toAdapt, Quaternion otherRotation)
	{
		Vector3 adapted = toAdapt;
		Quaternion inverseCameraRotation = otherRotation;
		float yawNorm = 0f;
		
		// Zeroing x and z leaves a yaw-only quaternion that is no longer normalized, so it is
		// normalized again before rotating. Only the direction is used, by LookRotation.
		inverseCameraRotation.x = 0f;
		inverseCameraRotation.z = 0f;
		yawNorm = Mathf.Sqrt(inverseCameraRotation.y * inverseCameraRotation.y + inverseCameraRotation.w * inverseCameraRotation.w);
		if(yawNorm > 0f)
		{
			inverseCameraRotation.y /= yawNorm;
			inverseCameraRotation.w /= yawNorm;
		}
		adapted = inverseCameraRotation * toAdapt;
		
		return adapted;
	}
	
	private void ChangeRotationSmooth(Vector3 targetDirection)
	{
		if(ownRigidbody != null)
		{
			// A zero direction makes LookRotation log a warning and return identity. Callers pass
			// a nonzero input, or a nonzero offset from FaceTargetDirection once the angle is at
			// least 0.1*maxSuddenTurn.
			Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
			Quaternion newRotation = Quaternion.Lerp(ownRigidbody.rotation, targetRotation, turnSmoothing * Time.deltaTime);
			ownRigidbody.MoveRotation(newRotation);
		}
	}
	
	private void ChangeRotationSudden(Vector3 inputAxes)
	{
		if(ownRigidbody != null)
		{
			// New forward vector is the one directly obtained from the input axes.
			Vector3 newForward = Quaternion.Euler(0f, inputAxes.x * maxSuddenTurn, 0f) * transform.forward;
			// New rotation is built from this new forward vector.
			Quaternion newRotation = Quaternion.LookRotation(newForward, Vector3.up);
			ownRigidbody.MoveRotation(newRotation);
		}
	}
	
	private void SetSpeedXZ(Vector3 newSpeed)
	{
		Vector3 tmp = Vector3.zero;
		float accel = 0f;
		
		if(ownRigidbody != null)
		{
			// A zero target uses the breaking rate and clears the running flag. Any other target
			// uses the acceleration rate.
			if(newSpeed == Vector3.zero)
			{
				accel = breaking;
				animRunning = false;
			}
			else
			{
				accel = acceleration;
				animRunning = true;
			}
			if(anim != null && hash != null)
			{
				anim.SetBool(hash.runningBool, animRunning);
			}
			tmp = ownRigidbody.velocity;
			// Only horizontal velocity is blended, so gravity keeps acting during falls.
			newSpeed.y = tmp.y;	// But the fall velocity shall not be reset.
			// Each step moves velocity accel*deltaTime of the way to the target. With acceleration
			// 8 and a 0.02 step, that is 16% per step.
			ownRigidbody.velocity = Vector3.Lerp(tmp, newSpeed, accel * Time.deltaTime);
		}
	}
	
	public void ResetSpeed()
	{
		if(ownRigidbody != null)
		{
			// Reset the fall velocity as well.
			ownRigidbody.velocity = Vector3.zero;
		}
	}
	
	private void RespondToTerrain()
	{
		RaycastHit hit = new RaycastHit();
		Vector3 rayOrigin;
		float pushStrength;
		Ray ray = new Ray();
		bool discardHit = false;
		bool touchedGround = false;
		Vector3 shiftedRayOrigin = new Vector3(0f, 0f, 0f);
		float maxRayLength = 0f;
		float rayLength = 0f;
		bool touchedSky = false;
		Vector3 ownBoundsBottomPoint = Vector3.zero;
		
		if(ownCollider != null)
		{
			ownBoundsBottomPoint = ownCollider.bounds.center;
			ownBoundsBottomPoint.y -= ownCollider.bounds.extents.y;
		}
		else
		{
			ownBoundsBottomPoint = transform.position;
		}
		// Starting the ray 0.1 above the collider's bottom keeps it from beginning just under a
		// floor it rests on. The ray length fallTriggerDistance was clamped in Awake to be at
		// least onGroundDistance.
		rayOrigin = new Vector3(ownBoundsBottomPoint.x, ownBoundsBottomPoint.y + 0.1f, ownBoundsBottomPoint.z);
		ray = new Ray(rayOrigin, Vector3.down);
		if(Physics.Raycast(ray, out hit, fallTriggerDistance))
		{
			discardHit = false;
			if(hit.collider == null)
			{
				discardHit = true;
			}
			else
			{
				if(hit.collider.isTrigger || hit.collider == ownCollider) discardHit = true;
			}
			if(discardHit)
			{
				maxRayLength = fallTriggerDistance - hit.distance;
				rayLength = hit.distance;
				// Steps past triggers and the own collider, 0.001 at a time. rayLength sums the
				// distance from the origin to the first solid surface. maxRayLength shrinks, so
				// the total search never passes fallTriggerDistance.
				while(true)
				{
					shiftedRayOrigin = hit.point + 0.001f * ray.direction;
					maxRayLength -= 0.001f;
					if(maxRayLength <= 0f)
					{
						break;
					}
					rayLength += 0.001f;
					ray.origin = shiftedRayOrigin;
					if(Physics.Raycast(ray, out hit, maxRayLength))
					{
						discardHit = false;
						if(hit.collider == null)
						{
							discardHit = true;
						}
						else
						{
							if(hit.collider.isTrigger || hit.collider == ownCollider) discardHit = true;
						}
						if(discardHit)
						{
							maxRayLength -= hit.distance;
							if(maxRayLength <= 0f)
							{
								break;
							}
							rayLength += hit.distance;
						}
						else
						{
							// Isn't it always true that maxRayLength > hit.distance and hit.distance > 0f?
							rayLength += hit.distance;
							touchedGround = true;
							break;
						}
					}
					else
					{
						break;
					}
				}
			}
			else
			{
				rayLength = hit.distance;
				touchedGround = true;
			}
			
			// touchedSky stays false here, so the touchingGround animator flag is not cleared.
			// Only a ray that found nothing solid drops the flag below.
			if(touchedGround)
			{
				// A solid surface was found but is farther than onGroundDistance. Only
				// FALL_CORRECTION_FRAMES such frames in a row mark a fall, so a single odd reading
				// does not start one. With 3 it takes three fixed steps.
				if(rayLength > onGroundDistance)
				{
					fallFrames++;
					if(fallFrames >= FALL_CORRECTION_FRAMES)
					{
						// Definite Falling.
						fallFrames = 0;
						onSolidGround = false;
						touchedSky = false;
					}
				}
				else
				{
					// Fall correction frame count is reset if we are on the ground again BEFORE the full quota of fall correction frames has been collected.
					fallFrames = 0;
				}
			}
			else
			{
				// Nothing solid was found within fallTriggerDistance, only triggers or the own
				// collider. This counts toward a fall just like a missed raycast.
				fallFrames++;
				if(fallFrames >= FALL_CORRECTION_FRAMES)
				{
					// Definite Falling.
					fallFrames = 0;
					onSolidGround = false;
					touchedSky = true;
				}
			}
		}
		else
		{
			fallFrames++;
			if(fallFrames >= FALL_CORRECTION_FRAMES)
			{
				// Definite Falling.
				fallFrames = 0;
				onSolidGround = false;
				touchedSky = true;
			}
		}
		
		// hit holds the last raycast result. Only a solid surface found by this step's rays
		// pushes; a missed ray (zero normal) or a trigger adds none.
		if(onSolidGround)
		{
			// We are on terrain - it's the very first thing to be checked.
			if(touchedGround && hit.normal.y < 1f)
			{
				// When the surface isn't normal to world vertical axis.
				pushStrength = (1f - hit.normal.y) * maxSteepTerrainForce;
				pushStrength *= pushStrength;
				if(ownRigidbody != null)
				{
					ownRigidbody.AddForce(Vector3.down * pushStrength);
				}
			}
		}
		
		if(!onSolidGround)
		{
			// Input stays blocked until a landing in OnCollisionEnter and fallRecoveryDuration in
			// FixedUpdate have both passed.
			blockedMovement = true;
			
			// Controlled drop.
			if(touchedSky)
			{
				if(anim != null && hash != null)
				{
					if(animTouchingGround)
					{
						animTouchingGround = false;
						anim.SetBool(hash.touchingGroundBool, false);
					}
				}
			}
		}
	}

	private void SetIndexWithinPath(int indexWithinPath)
	{
		bool blocked = false;
		bool success = false;
		Vector3 ownBoundsBottomPoint = Vector3.zero;
		int futureNodeIndex = -1;
		int futureNextStageIndex = -1;
		Vector3 futurePoint = Vector3.zero;
		
		// An index of -1, as used by ClearPath, or a missing path or nodes clears the target.
		if(nodes == null || path == null || indexWithinPath < 0) blocked = true;
		
		if(!blocked)
		{
			if(indexWithinPath < path.Length)
			{
				if(path[indexWithinPath] < nodes.Length)
				{
					// Standard use of indexes to follow that path.
					currentPathIndex = indexWithinPath;
					currentNodeIndex = path[indexWithinPath];
					currentTarget = nodes[currentNodeIndex];
					targetSet = true;
					
					// Look further ahead for further reachable nodes and corresponding intermediate points and keep path indexes on that set within a virtual navigational loop.
					if(indexWithinPath > 0 && pathPresetter != null)	// must not attempt to skip nodes between departure and obligate passage through neighboring nodes (usually next nodes in path), at the same time.
					{
						if(ownCollider != null)
						{
							ownBoundsBottomPoint = ownCollider.bounds.center;
							ownBoundsBottomPoint.y -= ownCollider.bounds.extents.y;
						}
						else
						{
							ownBoundsBottomPoint = transform.position;
						}
						for(int i = (indexWithinPath + 1); i < path.Length; i++)
						{
							futureNextStageIndex = i;
							futureNodeIndex = path[i];
							if(futureNodeIndex < nodes.Length)
							{
								futurePoint = nodes[futureNodeIndex];
								if(pathPresetter.CheckDirectReachabilityStripe(ownBoundsBottomPoint, futurePoint, false))
								{
									currentPathIndex = futureNextStageIndex;
									currentNodeIndex = futureNodeIndex;
									currentTarget = futurePoint;
								}
								else
								{
									// Break at first blocking future node.
									break;
								}
							}
							else
							{
								break;
							}
						}
					}
				}
				else
				{
					// Shouldn't happen.
					blocked = true;
				}
			}
			else if(indexWithinPath == path.Length)
			{
				// Beyond the last node, only the clicked point remains... even if previous skippage moved beyond the clicked point.
				currentPathIndex = -1;
				currentNodeIndex = -1;
				currentTarget = finalTarget;
				targetSet = true;
			}
			else
			{
				// Shouldn't happen.
				blocked = true;
			}
		}
		
		if(blocked)
		{
			currentPathIndex = -1;
			currentNodeIndex = -1;
			targetSet = false;
		}
	}

	private void UpdateArtificialAxes()
	{
		Vector3 deltaVector = new Vector3(0f, 0f, 0f);
		Vector3 heroGaze = new Vector3(0f, 0f, 0f);
		Vector3 crossProduct = new Vector3(0f, 0f, 0f);
		float absDeltaCoord = 0f;
		float absCoord = 0f;
		float angle = 0f;
		
		// No artificial need to keep stopping when standstill.
		if((!targetSet && toFaceObject == null) || blockedMovement)
		{
			artificialAxes.x = 0f;
			artificialAxes.z = 0f;
			return;
		}
		
		if(targetSet)
		{
			// Either to make path or to move straight towards the clicked point, when there is a target to target.
			deltaVector = currentTarget - transform.position;
			deltaVector.y = 0f;
			
			Debug.DrawLine(new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z), new Vector3(transform.position.x + deltaVector.x, transform.position.y + 1f, transform.position.z + deltaVector.z));
			
			// Use squared magnitudes to spare some calculations on not so special cases.
			if(Vector3.SqrMagnitude(deltaVector) > targetRelaxation)
			{
				// Too far for considering it accomplished.
				switch(currentCameraMode)
				{
					case 1:
						// Camera behind and rotating with the character.
						heroGaze = new Vector3(transform.forward.x, 0f, transform.forward.z);
						angle = Vector3.Angle(heroGaze, deltaVector);
						
						// First : Check for small turn amounts so that the character simply walks forward along its own line.
						if(angle < movingAngleThreshold)
						{
							artificialAxes.z = 1f;
						}
						else
						{
							artificialAxes.z = 0f;
						}
						// The turn input is the angle over maxSuddenTurn, capped at 1. Any angle
						// of at least maxSuddenTurn turns at full rate.
						artificialAxes.x = angle / maxSuddenTurn;
						
						// Second : Rotation limit.
						if(artificialAxes.x > 1f)
						{
							artificialAxes.x = 1f;
						}
						
						// Third : See clockwiseness to deal left or right.
						crossProduct = Vector3.Cross(heroGaze, deltaVector);
						// A negative cross product up-component means the target lies to the left,
						// so the turn input is flipped.
						angle *= (Vector3.Dot(crossProduct, Vector3.up) < 0f) ? -1 : 1;
						if(angle < 0f)
						{
							artificialAxes.x *= -1f;
						}
						break;
						
					default:
						// For the other cases, try some free movement (the path is rectilinear).
						absDeltaCoord = deltaVector.x < 0f ? -deltaVector.x : deltaVector.x;
						absCoord = deltaVector.z < 0f ? -deltaVector.z : deltaVector.z;
					
						// Moves along the dominant axis at full input and scales the other axis by
						// their ratio. A delta of (4, 2) gives axes (1, 0.5). absCoord can only be
						// zero here if both are zero, which the distance check rules out.
						if(absDeltaCoord > absCoord)
						{
							// Stronger movement on this single axis.
							artificialAxes.x = 1f * ((deltaVector.x < 0f) ? -1 : 1);
							// Weaker movement on the other axis, proportionally.
							artificialAxes.z = (absCoord / absDeltaCoord) * ((deltaVector.z < 0f) ? -1 : 1);
						}
						else
						{
							// Stronger movement on this single axis.
							artificialAxes.z = 1f * ((deltaVector.z < 0f) ? -1 : 1);
							// Weaker movement on the other axis, proportionally.
							artificialAxes.x = (absDeltaCoord / absCoord) * ((deltaVector.x < 0f) ? -1 : 1);
						}
						break;
				}
			}
			else
			{
				// Relaxation done. Go on with next stored node. If this was the last one, stop.
				artificialAxes.x = 0f;
				artificialAxes.z = 0f;
				// Once a step is reached, the next path index is taken and axes are recomputed in
				// the same frame. After the final target index -1 is reached, the move ends.
				if(currentPathIndex > -1)	// Avoiding recursion (the second or later calls for next path step gets us here and don't need to propagate the message).
				{
					currentPathIndex++;
					SetIndexWithinPath(currentPathIndex);
					if(targetSet)
					{
						// There was a next node.
						UpdateArtificialAxes();
					}
				}
				else
				{
					targetSet = false;
					RemoveTargetMarker();
				}
			}
		}
		else	// There is a need to turn towards the interactive object.
		{
			if(FaceTargetDirection() && gameController != null)
			{
				// Facing done.
				gameController.ReactToSubjectArrival(-1);
			}
		}
	}

	private void ClearPath()
	{
		SetIndexWithinPath(-1);
		path = null;
	}

	private bool FaceTargetDirection()
	{
		Vector3 deltaVector = new Vector3(0f, 0f, 0f);
		Vector3 targetDirection = new Vector3(0f, 0f, 0f);
		Vector3 heroGaze = new Vector3(0f, 0f, 0f);
		Vector3 crossProduct = new Vector3(0f, 0f, 0f);
		Vector3 rotationAxes = new Vector3(0f, 0f, 0f);
		float angle = 0f;
		bool finished = false;
		
		if(toFaceObject == null)
		{
			return true;
		}
		
		deltaVector = toFaceObject.transform.position - transform.position;
		deltaVector.y = 0f;
		heroGaze = new Vector3(transform.forward.x, 0f, transform.forward.z);
		
		angle = Vector3.Angle(heroGaze, deltaVector);
					
		// First : Rotation limit.
		rotationAxes.x = angle / maxSuddenTurn;
		// Facing counts as done when within a tenth of maxSuddenTurn degrees. With 3 that is 0.3°.
		if(rotationAxes.x < 0.1f)
		{
			toFaceObject = null;
			finished = true;
		}
		
		if(!finished)
		{
			switch(currentCameraMode)
			{
				case 1:
					if(rotationAxes.x > 1f)
					{
						rotationAxes.x = 1f;
					}
						
					// Second : See clockwiseness to deal left or right.
					crossProduct = Vector3.Cross(heroGaze, deltaVector);
					angle *= (Vector3.Dot(crossProduct, Vector3.up) < 0f) ? -1 : 1;
					if(angle < 0f)
					{
						rotationAxes.x *= -1f;
					}
					rotationAxes.y = 0f;
					rotationAxes.z = 0f;
					ChangeRotationSudden(rotationAxes);
					break;
					
				default:
					// For the other cases, we are going to use the artificial axes for the fastest turn in any given axis, assuming that other turns will happen in the same way.
					ChangeRotationSmooth(deltaVector);
					break;
			}
		}
		
		return finished;
	}
	
	public void HideInventory()
	{
		if(balloonInventory != null)
		{
			balloonInventory.Hide();
			heldItemCode = -1;
			balloonInventory.AbortBalloon();
		}
	}
	
	public void ShowInventory()
	{
		if(balloonInventory != null)
		{
			balloonInventory.Show();
		}
	}

	public bool ObtainItem(int itemCode, bool quietly)
	{
		// Only a successful add refreshes the display, saves the character state and shows the
		// item.
		if(itemInventory != null) if(itemInventory.AddItem(itemCode))
		{
			if(balloonInventory != null)
			{
				balloonInventory.UpdateInventoryDisplay();
			}
			if(gameController != null)
			{
				gameController.SaveCharacterState();
				gameController.DisplayObtainedItem(itemCode, quietly);
			}
			return true;
		}
		
		return false;
	}
	
	public bool HasItem(int itemCode)
	{
		if(itemInventory != null) return itemInventory.HasItem(itemCode);
		
		return false;
	}
	
	public int GetItemQuantity(int itemCode)
	{
		if(itemInventory != null) return itemInventory.GetItemQuantity(itemCode);
		
		return 0;
	}
	
	public ItemInventory GetItemInventory()
	{
		return itemInventory;
	}
	
	public GameObject GetMainCamera()
	{
		return mainCamera;
	}
	
	public void SetBalloonInventory(BalloonInventory newBalloonInventory)
	{
		balloonInventory = newBalloonInventory;
		if(balloonInventory != null)
		{
			balloonInventory.SetItemInventory(itemInventory);
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		ContactPoint[] contactPoints = null;
		ContactPoint contactPoint = new ContactPoint();
		int contactPointsLength = 0;
		float normalY = 0f;

		// Only a landing from the airborne state is handled. Contacts while already grounded are
		// ignored.
		if(collision == null || onSolidGround)
		{
			// Don't bother if there is no collision, or if the current setup takes it as on solid ground.
			return;
		}
		contactPoints = collision.contacts;
		if(contactPoints != null)
		{
			contactPointsLength = contactPoints.Length;
			for(int i = 0; i < contactPointsLength; i++)
			{
				contactPoint = contactPoints[i];
				normalY = contactPoint.normal.y;
				// The first contact steep enough to count as ground lands the character. The
				// remaining contacts are not checked.
				if(normalY >= minGroundNormalY)
				{
					// Check the contacts by their normal y-axis value, whose magnitude is 1f for all collisions onto horizontal surfaces.
					fallFrames = 0;
					onSolidGround = true;
					
					// Landing.
					if(!animTouchingGround)
					{
						animTouchingGround = true;
						if(anim != null && hash != null)
						{
							anim.SetBool(hash.touchingGroundBool, true);
						}
						fallRecoveryElapsed = 0f;
					}
					else
					{
						// Re-landing without ever losing grip.
						blockedMovement = false;
					}
					
					if(gameController != null)
					{
						gameController.ReactToSubjectOnSolidGround(-1);
					}

					return;
				}
			}
		}
	}
	
	public bool StandingOnGround()
	{
		return onSolidGround;
	}
	
	public void SetAsStandingOnGround(bool newState)
	{
		onSolidGround = newState;
	}

	// Called from animation events.
	public void RightFootLanding()
	{
		AudioClip[] footClips = null;
		AudioClip randomClip = null;
		int randomIndex = -1;
		
		if(rightFootstepsSource != null)
		{
			// Terrain-provided clips replace the default clips while the character is inside a
			// provider trigger.
			if(alteredRightFootSounds != null)
			{
				footClips = alteredRightFootSounds;
			}
			else
			{
				footClips = rightFootSounds;
			}
			if(footClips != null && footClips.Length > 0)
			{
				randomIndex = Random.Range(0, footClips.Length);
				randomClip = footClips[randomIndex];
				if(randomClip != null)
				{
					// Stopping first lets a quick step cut off the previous clip on this foot.
					if(rightFootstepsSource.isPlaying)
					{
						rightFootstepsSource.Stop();
					}
					rightFootstepsSource.clip = randomClip;
					rightFootstepsSource.Play();
				}
			}
		}
	}

	// Called from animation events.
	public void LeftFootLanding()
	{
		AudioClip[] footClips = null;
		AudioClip randomClip = null;
		int randomIndex = -1;
		
		if(leftFootstepsSource != null)
		{
			if(alteredLeftFootSounds != null)
			{
				footClips = alteredLeftFootSounds;
			}
			else
			{
				footClips = leftFootSounds;
			}
			if(footClips != null && footClips.Length > 0)
			{
				randomIndex = Random.Range(0, footClips.Length);
				randomClip = footClips[randomIndex];
				if(randomClip != null)
				{
					if(leftFootstepsSource.isPlaying)
					{
						leftFootstepsSource.Stop();
					}
					leftFootstepsSource.clip = randomClip;
					leftFootstepsSource.Play();
				}
			}
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		TerrainSoundProvider newProvider = null;
		
		if(other.tag == "TerrainSoundProvider")
		{
			newProvider = other.gameObject.GetComponent<TerrainSoundProvider>();
			if(newProvider != null)
			{
				footstepsProvider = newProvider;
				alteredRightFootSounds = footstepsProvider.rightFootSounds;
				alteredLeftFootSounds = footstepsProvider.leftFootSounds;
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		TerrainSoundProvider oldProvider = null;
		
		if(footstepsProvider != null && other.tag == "TerrainSoundProvider")
		{
			oldProvider = other.gameObject.GetComponent<TerrainSoundProvider>();
			// Only leaving the active provider clears the sounds. Leaving an older, overlapped
			// provider keeps the newer one.
			if(oldProvider == footstepsProvider)
			{
				footstepsProvider = null;
				alteredRightFootSounds = null;
				alteredLeftFootSounds = null;
			}
		}
	}
}

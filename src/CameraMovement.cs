/*
 * Moves a camera to follow the object tagged Player on every physics step, in one of four movement
 * modes chosen from the rotationEnabled and translationEnabled flags. There are three stored sets
 * of camera values: the scene set taken from the starting transform or from
 * RedefineOriginalProperties, a master set from the newest registered CameraManipulator, and an
 * event set from SetEvent. UpdateControlMode picks one of them, event first, then master, then
 * scene, and ResetEffectiveProperties copies it into the unprefixed working fields. FixedUpdate
 * calls UpdateMovementMode to refresh the working fields the current mode reads, then moves the
 * transform, either by interpolation or in one jump when suddenChange is set. In the follow mode,
 * CheckPositionValidity casts rays toward the player, and the offset is bent toward a spot
 * straight above the player until the view is clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraMovement : MonoBehaviour {

	/// <summary>
	/// Together with translationEnabled, this picks the movement mode on each physics step; both
	/// flags are overwritten whenever a property set becomes active.
	/// </summary>
	public bool rotationEnabled = true;
	public bool translationEnabled = true;
	
	/// <summary>
	/// These inspector values are copied and clamped into cameraLSpeed and cameraASpeed in Awake,
	/// and later changes to these public fields are not read in this class.
	/// </summary>
	public float cameraLinearSpeed = 7.0f;
	public float cameraAngularSpeed = 7.0f;
	/// <summary>
	/// Copied into cameraCorrection and clamped to the range CAMERA_CORRECTION_MIN to 1. It is the
	/// step by which FixedUpdate moves the candidate offset toward the overhead spot: with 0.25 the
	/// candidates are 0, 0.25, 0.5, 0.75 and 1.
	/// </summary>
	public float cameraCorrectionStep = 0.25f; // <=1.0f

	/// <summary>
	/// Movement modes are numbered 1 to 4 so that CycleThroughModes can wrap from BIGGEST_MODE back
	/// to SMALLEST_MODE.
	/// </summary>
	public const int SMALLEST_MODE = 1;
	public const int MODE_FREE_TRANS_ROT = 1;
	public const int MODE_FREE_TRANS_LOCKED_ROT = 2;
	public const int MODE_LOCKED_TRANS_FREE_ROT = 3;
	public const int MODE_LOCKED_TRANS_ROT = 4;
	public const int BIGGEST_MODE = 4;
	
	/// <summary>
	/// Says which stored set feeds the working fields; UpdateControlMode picks event first, then
	/// master, then scene.
	/// </summary>
	public const int SMALLEST_CONTROL_MODE = 1;
	public const int CONTROL_MODE_SCENE = 1;
	public const int CONTROL_MODE_MASTER = 2;
	public const int CONTROL_MODE_EVENT = 3;
	public const int BIGGEST_CONTROL_MODE = 3;

	/// <summary>
	/// Lower bounds applied whenever speeds are loaded. The interpolation factor is speed times the
	/// step time, so a zero speed would leave the camera where it is.
	/// </summary>
	public const float CAMERA_LINEAR_SPEED_MIN = 1.0f; // >0
	public const float CAMERA_ANGULAR_SPEED_MIN = 1.0f; // >0
	public const float CAMERA_CORRECTION_MIN = 0.1f; // 0<x<=1
	
	/// <summary>
	/// Distance from the camera centre to each of the six extra points that CheckPositionValidity
	/// samples.
	/// </summary>
	public const float CAMERA_BODY_RADIUS = 0.6f;

	/// <summary>
	/// Clamped working copies of the speeds and the correction step, filled in Awake and replaced
	/// by RedefineOriginalProperties.
	/// </summary>
	private float cameraLSpeed;
	private float cameraASpeed;
	private float cameraCorrection;
	/// <summary>
	/// currentMode is the mode FixedUpdate runs; requestedMode is derived from the flags and
	/// differs from it only until UpdateMovementMode switches over.
	/// </summary>
	private int currentMode;
	private int requestedMode;
	private Transform playerTransform;
	/// <summary>
	/// Half the height of the player collider's world-space bounds, or 0 without a collider; it is
	/// added to the player's y to get the point the rays aim at.
	/// </summary>
	private float halfPlayerHeight;
	private int currentControlMode;
	/// <summary>
	/// When true, the next FixedUpdate places the camera directly instead of interpolating, and
	/// FixedUpdate clears it at its end.
	/// </summary>
	private bool suddenChange;
	/// <summary>
	/// Pitch kept from the last step whose yaw was outside 179.9 to 180.1 degrees, and reused while
	/// the yaw sits inside that band.
	/// </summary>
	private float lastRotationX;

	/// <summary>
	/// Scene set, filled from the starting transform in Awake or by RedefineOriginalProperties, and
	/// used whenever no master or event is active.
	/// </summary>
	private bool originalRotationEnabled;
	private bool originalTranslationEnabled;
	private Vector3 originalPosition;
	private Vector3 originalOffsetFromPlayer;
	private float originalOffsetMagnitude;
	private Vector3 originalForward;
	private Vector3 originalPlayerForward;
	private Quaternion originalRotation;
	private Quaternion originalRotationFromPlayer;
	/// <summary>
	/// Each offset is kept as three lengths with signs along the player's back, right and up axes,
	/// so FixedUpdate can rebuild it in the player's current orientation on every step.
	/// </summary>
	private float originalBackProjectionMagnitude;
	private float originalRightProjectionMagnitude;
	private float originalUpProjectionMagnitude;
	private int originalBackProjectionSign;
	private int originalRightProjectionSign;
	private int originalUpProjectionSign;
	
	/// <summary>
	/// Registered manipulators in insertion order. It is null when empty and never a zero-length
	/// array, and the last element's properties are the ones held in the master fields.
	/// </summary>
	private CameraManipulator[] masters;
	private bool masterRotationEnabled;
	private bool masterTranslationEnabled;
	private Vector3 masterPosition;
	private Vector3 masterOffsetFromPlayer;
	private float masterOffsetMagnitude;
	private Vector3 masterForward;
	private Vector3 masterPlayerForward;
	private Quaternion masterRotation;
	private Quaternion masterRotationFromPlayer;
	private float masterBackProjectionMagnitude;
	private float masterRightProjectionMagnitude;
	private float masterUpProjectionMagnitude;
	private int masterBackProjectionSign;
	private int masterRightProjectionSign;
	private int masterUpProjectionSign;

	/// <summary>
	/// Event set; eventDriven blocks a second SetEvent until RemoveEvent clears it.
	/// </summary>
	private bool eventDriven;
	private bool eventRotationEnabled;
	private bool eventTranslationEnabled;
	private Vector3 eventPosition;
	private Vector3 eventOffsetFromPlayer;
	private float eventOffsetMagnitude;
	private Vector3 eventForward;
	private Vector3 eventPlayerForward;
	private Quaternion eventRotation;
	private Quaternion eventRotationFromPlayer;
	private float eventBackProjectionMagnitude;
	private float eventRightProjectionMagnitude;
	private float eventUpProjectionMagnitude;
	private int eventBackProjectionSign;
	private int eventRightProjectionSign;
	private int eventUpProjectionSign;

	/// <summary>
	/// Working values read by FixedUpdate, copied from whichever set the control mode selects.
	/// </summary>
	private Vector3 position;
	private Vector3 offsetFromPlayer;
	private float offsetMagnitude;
	private Vector3 forward;
	private Vector3 playerForward;
	private Quaternion rotation;
	private Quaternion rotationFromPlayer;
	private float backProjectionMagnitude;
	private float rightProjectionMagnitude;
	private float upProjectionMagnitude;
	private int backProjectionSign;
	private int rightProjectionSign;
	private int upProjectionSign;

	// Use this for initialization.
	void Awake() {
		GameObject player = null;
		Collider playerCollider = null;
		Vector3 halfExtents = Vector3.zero;

		// Basic camera movement properties
		originalRotationEnabled = rotationEnabled;
		originalTranslationEnabled = translationEnabled;
		// Camera linear and angular speed
		cameraLSpeed = cameraLinearSpeed; // regular speed for interpolation: linear movement (position)
		// Speeds below the minimum are raised to it, but there is no upper bound. Vector3.Lerp
		// clamps its factor to 1, so a speed of 7 with a 0.02 s step moves the camera 14% of the
		// remaining distance per step.
		if(cameraLSpeed < CAMERA_LINEAR_SPEED_MIN) {
			cameraLSpeed = CAMERA_LINEAR_SPEED_MIN;
		}
		cameraASpeed = cameraAngularSpeed; // regular speed for interpolation: angular movement (look rotation)
		if(cameraASpeed < CAMERA_ANGULAR_SPEED_MIN) {
			cameraASpeed = CAMERA_ANGULAR_SPEED_MIN;
		}
		// Camera correction step
		cameraCorrection = cameraCorrectionStep;
		// Clamped to 0.1 to 1. A zero step would keep the correction loop in FixedUpdate from ever
		// reaching 1, and a step above 1 would skip every intermediate candidate.
		if(cameraCorrection < CAMERA_CORRECTION_MIN) {
			cameraCorrection = CAMERA_CORRECTION_MIN;
		}
		if(cameraCorrection > 1.0f) {
			cameraCorrection = 1.0f;
		}
		// Movement mode
		currentMode = SMALLEST_MODE; // a number between SMALLEST_MODE and BIGGEST_MODE
		requestedMode = currentMode; // a number between SMALLEST_MODE and BIGGEST_MODE
		// Control mode
		masters = null;
		eventDriven = false;
		currentControlMode = MODE_FREE_TRANS_ROT; // automatically set up
		suddenChange = false;

		// Obtaining player's reference
		halfPlayerHeight = 0.0f;
		lastRotationX = 0.0f;
		// Without an object tagged Player, playerTransform stays null and FixedUpdate moves
		// nothing.
		player = GameObject.FindGameObjectWithTag("Player");
		if(player != null) {
			// Some other objects depend on the half-height
			playerCollider = player.GetComponent<Collider>();
			if(playerCollider != null) {
				// bounds.extents is half the world-space box size, so y is already the half
				// height; a collider 2 units tall gives 1.
				halfExtents = playerCollider.bounds.extents;
				halfPlayerHeight = halfExtents.y;
			}
			
			// Revising player's transform
			playerTransform = player.transform;
			if(playerTransform != null) {
				// The scene set is captured from where the camera is placed in the scene. The
				// rotation from player maps the player's forward onto the camera's forward, and
				// originalPlayerForward records the player's heading now so that RotationSolution2
				// can measure later turns against it.
				originalPosition = transform.position;
				originalRotation = transform.rotation;
				originalOffsetFromPlayer = originalPosition - playerTransform.position;
				originalRotationFromPlayer = Quaternion.FromToRotation(playerTransform.forward, transform.forward);
				originalForward = transform.forward;
				originalPlayerForward = playerTransform.forward;
				
				position = originalPosition;
				rotation = originalRotation;
				offsetFromPlayer = originalOffsetFromPlayer;
				// ObtainProjections fills the working lengths and signs from offsetFromPlayer;
				// they are then copied into the scene set, which has no other source in Awake.
				ObtainProjections();

				originalOffsetMagnitude = offsetMagnitude;
				originalBackProjectionMagnitude = backProjectionMagnitude;
				originalBackProjectionSign = backProjectionSign;
				originalRightProjectionMagnitude = rightProjectionMagnitude;
				originalRightProjectionSign = rightProjectionSign;
				originalUpProjectionMagnitude = upProjectionMagnitude;
				originalUpProjectionSign = upProjectionSign;
				rotationFromPlayer = originalRotationFromPlayer;
				forward = originalForward;
				playerForward = originalPlayerForward;
			}
		}
	}
	
	/// <summary>
	/// Splits offsetFromPlayer into lengths and signs along the player's -forward, right and up
	/// axes, which FixedUpdate multiplies back together. With the player facing +z and an offset of
	/// (0, 2, -5), back gives 5 with sign 1, up gives 2 with sign 1 and right gives 0. Does nothing
	/// when playerTransform is null.
	/// </summary>
	private void ObtainProjections() {
		// Revising player's transform
		if(playerTransform != null) {
			offsetMagnitude = Vector3.Magnitude(offsetFromPlayer);
			
			Vector3 backProjection = Vector3.Project(offsetFromPlayer, -playerTransform.forward);
			backProjectionMagnitude = Vector3.Magnitude(backProjection);
			// The angle is near 0 when the projection points along the axis and near 180 when it
			// points against it, which gives the sign. A zero-length projection has magnitude 0,
			// so its sign has no effect.
			backProjectionSign = Vector3.Angle(backProjection, -playerTransform.forward) < 90.0f ? 1 : -1;
			
			Vector3 rightProjection = Vector3.Project(offsetFromPlayer, playerTransform.right);
			rightProjectionMagnitude = Vector3.Magnitude(rightProjection);
			rightProjectionSign = Vector3.Angle(rightProjection, playerTransform.right) < 90.0f ? 1 : -1;

			Vector3 upProjection = Vector3.Project(offsetFromPlayer, playerTransform.up);
			upProjectionMagnitude = Vector3.Magnitude(upProjection);
			upProjectionSign = Vector3.Angle(upProjection, playerTransform.up) < 90.0f ? 1 : -1;
		}
	}
	
	/// <summary>
	/// Replaces the scene set with a provider's property set and makes it active at once: masters
	/// and events are dropped, the movement mode returns to 1, and suddenChange makes the next
	/// FixedUpdate jump rather than glide. Returns with no change when the provider or its copy is
	/// null. If player is null, only the flags, speeds, modes and halfPlayerHeight (set to 0)
	/// change.
	/// </summary>
	public void RedefineOriginalProperties(CameraPropertySetProvider propertySetProvider, GameObject player) {
		CameraPropertySet propertySet = null;
		Collider playerCollider = null;
		Vector3 halfExtents = Vector3.zero;
		Vector3 eulerRotation;
		Vector3 cameraProjections = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 backProjection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 rightProjection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 upProjection = new Vector3(0.0f, 0.0f, 0.0f);

		if(propertySetProvider == null) {
			return;
		}

		propertySet = propertySetProvider.GetPropertySetCopy();
		if(propertySet == null) {
			return;
		}
		Debug.Log("Debug : CameraMovement : redefining original properties.");

		// Basic camera movement properties
		originalRotationEnabled = propertySet.GetRotationEnabled();
		rotationEnabled = originalRotationEnabled;
		originalTranslationEnabled = propertySet.GetTranslationEnabled();
		translationEnabled = originalTranslationEnabled;
		// Camera linear and angular speed
		cameraLSpeed = propertySetProvider.GetLinearSpeed(); // regular speed for interpolation: linear movement (position)
		if(cameraLSpeed < CAMERA_LINEAR_SPEED_MIN) {
			cameraLSpeed = CAMERA_LINEAR_SPEED_MIN;
		}
		cameraASpeed = propertySetProvider.GetAngularSpeed(); // regular speed for interpolation: angular movement (look rotation)
		if(cameraASpeed < CAMERA_ANGULAR_SPEED_MIN) {
			cameraASpeed = CAMERA_ANGULAR_SPEED_MIN;
		}
		// Camera correction step
		cameraCorrection = propertySetProvider.GetCorrectionStep();
		if(cameraCorrection < CAMERA_CORRECTION_MIN) {
			cameraCorrection = CAMERA_CORRECTION_MIN;
		}
		if(cameraCorrection > 1.0f) {
			cameraCorrection = 1.0f;
		}
		// Movement mode
		currentMode = SMALLEST_MODE; // a number between SMALLEST_MODE and BIGGEST_MODE
		requestedMode = currentMode; // a number between SMALLEST_MODE and BIGGEST_MODE
		// Control mode
		masters = null;
		eventDriven = false;
		currentControlMode = MODE_FREE_TRANS_ROT; // automatically set up
		// Forces the next FixedUpdate to place the camera without interpolation.
		suddenChange = true;

		// Obtaining player's reference
		halfPlayerHeight = 0.0f;
		if(player != null) {
			// Some other objects depend on the half-height
			playerCollider = player.GetComponent<Collider>();
			if(playerCollider != null) {
				halfExtents = playerCollider.bounds.extents;
				halfPlayerHeight = halfExtents.y;
			}
			
			// Revising player's transform
			playerTransform = player.transform;
			if(playerTransform != null) {
				// Position.
				originalPosition = propertySet.GetFixedPosition();
				Debug.Log("Debug : CameraMovement : new original position = " + originalPosition + ".");
				// Rotation.
				eulerRotation = propertySet.GetFixedRotationDegrees();
				Debug.Log("Debug : CameraMovement : new original rotation degrees = " + eulerRotation + ".");
				originalRotation = Quaternion.Euler(eulerRotation.x, eulerRotation.y, eulerRotation.z);
				// Offset.
				cameraProjections = propertySet.GetProjectionsFromPlayer();
				// The magnitude is taken from the raw projections. For a relative offset it equals
				// the rebuilt offset's length, because the player's axes are orthonormal.
				originalOffsetMagnitude = Vector3.Magnitude(cameraProjections);
				// Relative or absolute projections.
				originalBackProjectionMagnitude = (cameraProjections.z >= 0.0f) ? cameraProjections.z : -cameraProjections.z;
				originalBackProjectionSign = (cameraProjections.z >= 0.0f) ? -1 : 1;
				originalRightProjectionMagnitude = (cameraProjections.x >= 0.0f) ? cameraProjections.x : -cameraProjections.x;
				originalRightProjectionSign = (cameraProjections.x >= 0.0f) ? 1 : -1;
				originalUpProjectionMagnitude = (cameraProjections.y >= 0.0f) ? cameraProjections.y : -cameraProjections.y;
				originalUpProjectionSign = (cameraProjections.y >= 0.0f) ? 1 : -1;
				// A relative offset is fixed in the player's axes at this moment, while an
				// absolute one is used as a world vector. The follow mode rebuilds its offset from
				// the lengths and signs either way, so the choice only affects the mode that reads
				// offsetFromPlayer directly.
				if(propertySet.IsOffsetRelative() && playerTransform != null) {
					backProjection = -playerTransform.forward * originalBackProjectionMagnitude * originalBackProjectionSign;
					rightProjection = playerTransform.right * originalRightProjectionMagnitude * originalRightProjectionSign;
					upProjection = playerTransform.up * originalUpProjectionMagnitude * originalUpProjectionSign;
					originalOffsetFromPlayer = backProjection + rightProjection + upProjection;
				}
				else {
					originalOffsetFromPlayer = cameraProjections;
				}
				// Rotation from player.
				eulerRotation = propertySet.GetRotationFromPlayerDegrees();
				originalRotationFromPlayer = Quaternion.Euler(eulerRotation.x, eulerRotation.y, eulerRotation.z);
				// Unlike Awake, the reference player heading here is world +z. forward is
				// therefore the rotation from player applied to +z, and RotationSolution2 turns it
				// by the player's rotation away from +z.
				originalPlayerForward = Vector3.forward;
				originalForward = originalRotationFromPlayer * originalPlayerForward;
				// Setting initial values
				position = originalPosition;
				rotation = originalRotation;
				offsetFromPlayer = originalOffsetFromPlayer;
				// ResetProjections reads currentControlMode, which was just set to 1, the value of
				// CONTROL_MODE_SCENE, so it copies the scene values set above.
				ResetProjections();
				rotationFromPlayer = originalRotationFromPlayer;
				forward = originalForward;
				playerForward = originalPlayerForward;
			}
		}
	}
	
	/// <summary>
	/// Copies the set selected by currentControlMode into every working field and both flags; call
	/// it after UpdateControlMode. Unknown control modes fall back to the scene set. It does not
	/// change currentMode, so a change in the flags takes effect through UpdateMovementMode on the
	/// next physics step.
	/// </summary>
	private void ResetEffectiveProperties() {
		switch(currentControlMode) {
		case CONTROL_MODE_MASTER:
			position = masterPosition;
			rotation = masterRotation;
			offsetFromPlayer = masterOffsetFromPlayer;
			ResetProjections();
			rotationFromPlayer = masterRotationFromPlayer;
			playerForward = masterPlayerForward;
			forward = masterForward;
			// Basic camera movement properties
			rotationEnabled = masterRotationEnabled;
			translationEnabled = masterTranslationEnabled;
			break;
		case CONTROL_MODE_EVENT:
			position = eventPosition;
			rotation = eventRotation;
			offsetFromPlayer = eventOffsetFromPlayer;
			ResetProjections();
			rotationFromPlayer = eventRotationFromPlayer;
			playerForward = eventPlayerForward;
			forward = eventForward;
			// Basic camera movement properties
			rotationEnabled = eventRotationEnabled;
			translationEnabled = eventTranslationEnabled;
			break;
		case CONTROL_MODE_SCENE:
		default:
			position = originalPosition;
			rotation = originalRotation;
			offsetFromPlayer = originalOffsetFromPlayer;
			ResetProjections();
			rotationFromPlayer = originalRotationFromPlayer;
			playerForward = originalPlayerForward;
			forward = originalForward;
			// Basic camera movement properties
			rotationEnabled = originalRotationEnabled;
			translationEnabled = originalTranslationEnabled;
			break;
		}
	}
	
	/// <summary>
	/// Copies only the offset magnitude and the three length and sign pairs from the set selected
	/// by currentControlMode, falling back to the scene set.
	/// </summary>
	private void ResetProjections() {
		switch(currentControlMode) {
		case CONTROL_MODE_MASTER:
			offsetMagnitude = masterOffsetMagnitude;
			backProjectionMagnitude = masterBackProjectionMagnitude;
			backProjectionSign = masterBackProjectionSign;
			rightProjectionMagnitude = masterRightProjectionMagnitude;
			rightProjectionSign = masterRightProjectionSign;
			upProjectionMagnitude = masterUpProjectionMagnitude;
			upProjectionSign = masterUpProjectionSign;
			break;
		case CONTROL_MODE_EVENT:
			offsetMagnitude = eventOffsetMagnitude;
			backProjectionMagnitude = eventBackProjectionMagnitude;
			backProjectionSign = eventBackProjectionSign;
			rightProjectionMagnitude = eventRightProjectionMagnitude;
			rightProjectionSign = eventRightProjectionSign;
			upProjectionMagnitude = eventUpProjectionMagnitude;
			upProjectionSign = eventUpProjectionSign;
			break;
		case CONTROL_MODE_SCENE:
		default:
			offsetMagnitude = originalOffsetMagnitude;
			backProjectionMagnitude = originalBackProjectionMagnitude;
			backProjectionSign = originalBackProjectionSign;
			rightProjectionMagnitude = originalRightProjectionMagnitude;
			rightProjectionSign = originalRightProjectionSign;
			upProjectionMagnitude = originalUpProjectionMagnitude;
			upProjectionSign = originalUpProjectionSign;
			break;
		}
	}
	
	// Called every fixed time step.
	void FixedUpdate() {
		// Temporal variables (anticipated declaration).
		Vector3 cameraPosition = Vector3.zero;
		Vector3 cameraTarget;
		
		Vector3 backOffset;
		Vector3 rightOffset;
		Vector3 upOffset;
		Vector3 offset;
		
		Vector3 ifinalOffset;
		Vector3 finalOffset = new Vector3(0.0f, 0.0f, 0.0f);
		
		Vector3 cameraTargetCheck = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 cameraPositionCheck = new Vector3(0.0f, 0.0f, 0.0f);
		// correctionFromStandard is the blend from the ideal offset (0) to a spot straight above
		// the player at the same distance (1); validPosition records whether any blend gave a
		// clear view.
		float correctionFromStandard = 0.0f;
		bool validPosition = false;
		
		Quaternion newRotation;
		Quaternion newEulerRotation;
		Quaternion lerpedRotation;
		Vector3 lookAt;
		Vector3 lerpedEulerRotation;
		
		Vector3 lerpedAngle = Vector3.zero;
		Vector3 lerpedEulerAngle = Vector3.zero;
		// Cleared when the target yaw falls in the 179.9 to 180.1 band, so that the previous pitch
		// is kept.
		bool updateLastX = true;

		Quaternion slerpedRotation;
		Vector3 slerpedEulerRotation;

		// Without a player nothing moves, but suddenChange is still cleared at the end.
		if(playerTransform != null) {
			// Movement mode.
			UpdateMovementMode();
			// UpdateMovementMode runs first so the working fields match the mode this switch runs.
			switch(currentMode) {
			case MODE_FREE_TRANS_ROT: // camera position is corrected and both camera position and rotation are affected (rotation follows the player)
				// Obtaining a valid camera position (if it exists).
				backOffset = -playerTransform.forward * backProjectionMagnitude * backProjectionSign;
				rightOffset = playerTransform.right * rightProjectionMagnitude * rightProjectionSign;
				upOffset = playerTransform.up * upProjectionMagnitude * upProjectionSign;
				offset = backOffset + rightOffset + upOffset;
				ifinalOffset = offset;
				// The fallback target is the same distance straight up in world space, for example
				// 5 units above the player when offsetMagnitude is 5.
				finalOffset = Vector3.up * offsetMagnitude;
				// Tries the blends 0, step, 2·step and so on, ending exactly at 1, and stops at
				// the first one CheckPositionValidity accepts. With a step of 0.25 that is at most
				// five candidates, each costing up to seven rays.
				while(correctionFromStandard <= 1.0f && validPosition == false) {
					// Continuum between the ideal camera position and the standard camera position from the player.
					if(correctionFromStandard == 0.0f) {
						cameraPositionCheck = ifinalOffset;
					}
					else if(correctionFromStandard == 1.0f) {
						cameraPositionCheck = finalOffset;
					}
					else {
						cameraPositionCheck = Vector3.Lerp(ifinalOffset, finalOffset, correctionFromStandard);
					}
					cameraPosition = playerTransform.position + cameraPositionCheck;
					// Rays aim at the player's pivot raised by halfPlayerHeight.
					cameraTargetCheck = playerTransform.position;
					cameraTargetCheck.y += halfPlayerHeight;
					cameraTarget = cameraTargetCheck;
					validPosition = CheckPositionValidity(cameraPosition, cameraTarget);
					// Condition to get out.
					if(validPosition == false) {
						if(correctionFromStandard < 1.0f) {
							correctionFromStandard += cameraCorrection;
							// Clamping to exactly 1 makes the overhead spot the last candidate
							// tried, and lets the equality test below end the loop.
							if(correctionFromStandard > 1.0f) {
								correctionFromStandard = 1.0f;
							}
						}
						else if(correctionFromStandard == 1.0f) {
							break;
						}
					}
				}
				// Interpolation toward the chosen spot happens only when a clear view was found;
				// otherwise the camera is placed at the unblended offset without interpolation.
				if(validPosition == true) {
					// Applying the position.
					if(suddenChange == true) {
						transform.position = cameraPosition;
					}
					else {
						transform.position = Vector3.Lerp(transform.position, cameraPosition, cameraLSpeed * Time.deltaTime);
					}
				}
				else { // general case (camera is too near of the player)
					// Applying the position.
					transform.position = playerTransform.position + offset;
				}
				// FixedUpdate always asks for solution 2 and passes on the blend it reached, so
				// the camera pitches down as its position rises toward the overhead spot.
				if(suddenChange == true) {
					// Rotation.
					newEulerRotation = ObtainFreeRotation(2, validPosition, correctionFromStandard);
					lerpedEulerAngle = newEulerRotation.eulerAngles;
					// While the target yaw lies within 0.1 degrees of 180, the pitch is replaced
					// by lastRotationX; outside that band the new pitch is used and remembered.
					if(lerpedEulerAngle.y > 179.9f && lerpedEulerAngle.y < 180.1f) {
						lerpedRotation = Quaternion.Euler(new Vector3(lastRotationX, lerpedEulerAngle.y, lerpedEulerAngle.z));
					}
					else {
						lerpedRotation = newEulerRotation;
						lastRotationX = lerpedEulerAngle.x;
					}
					// Applying the rotation.
					transform.rotation = lerpedRotation;
				}
				else {
					// Rotation.
					newEulerRotation = ObtainFreeRotation(2, validPosition, correctionFromStandard);
					lerpedEulerAngle = newEulerRotation.eulerAngles;
					if(lerpedEulerAngle.y > 179.9f && lerpedEulerAngle.y < 180.1f) {
						updateLastX = false;
					}
					// Slerps toward the target rotation by cameraASpeed times the step time, then
					// applies the same pitch hold to the result. The band test uses the target's
					// yaw, not the slerped one.
					slerpedRotation = Quaternion.Slerp(transform.rotation, newEulerRotation, cameraASpeed * Time.deltaTime);
					slerpedEulerRotation = slerpedRotation.eulerAngles;
					if(updateLastX == false) {
						lerpedRotation = Quaternion.Euler(new Vector3(lastRotationX, slerpedEulerRotation.y, slerpedEulerRotation.z));
					}
					else {
						lerpedRotation = slerpedRotation;
						lastRotationX = slerpedEulerRotation.x;
					}
					// Applying the rotation.
					transform.rotation = lerpedRotation;
				}
				break;
			case MODE_FREE_TRANS_LOCKED_ROT: // only camera position is affected, and rotation is constant
				// Adds the stored world offset, so the camera moves with the player but does not
				// circle around it, and holds the stored rotation.
				cameraPosition = playerTransform.position + offsetFromPlayer;
				// Applying values.
				if(suddenChange == true) {
					transform.position = cameraPosition;
					transform.rotation = rotation;
				}
				else {
					transform.position = Vector3.Lerp(transform.position, cameraPosition, cameraLSpeed * Time.deltaTime);
					transform.rotation = Quaternion.Lerp(transform.rotation, rotation, cameraASpeed * Time.deltaTime);
				}
				break;
			case MODE_LOCKED_TRANS_FREE_ROT: // only rotation is affected, and camera position is constant (rotation follows the player)
				// Applying the position.
				if(suddenChange == true) {
					transform.position = position;
				}
				else {
					transform.position = Vector3.Lerp(transform.position, position, cameraLSpeed * Time.deltaTime);
				}
				// Applying the rotation. 
				lookAt = playerTransform.position - transform.position;
				newRotation = Quaternion.LookRotation(lookAt, Vector3.up);
				if(suddenChange == true) {
					transform.rotation = newRotation;
				}
				else {
					transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, cameraASpeed * Time.deltaTime);
				}
				break;
			case MODE_LOCKED_TRANS_ROT: // camera position and rotation are constant
				// Both values come from the active set, and interpolation lets the camera glide
				// into a fixed shot.
				if(suddenChange == true) {
					transform.position = position;
					transform.rotation = rotation;
				}
				else {
					transform.position = Vector3.Lerp(transform.position, position, cameraLSpeed * Time.deltaTime);
					transform.rotation = Quaternion.Lerp(transform.rotation, rotation, cameraASpeed * Time.deltaTime);
				}
				break;
			default:
				break;
			}
		}
		// The sudden change is OVER.
		suddenChange = false;
	}
	
	/// <summary>
	/// Derives requestedMode from the two flags on every call, overwriting any earlier value. When
	/// the mode changes, it copies from the active set only the working fields the new mode reads:
	/// projections and forwards for mode 1, offset and rotation for mode 2, position for mode 3,
	/// and position and rotation for mode 4.
	/// </summary>
	private void UpdateMovementMode() {
		// Requested movement modes.
		if(translationEnabled == true) {
			if(rotationEnabled == true) {
				requestedMode = MODE_FREE_TRANS_ROT;
			}
			else {
				requestedMode = MODE_FREE_TRANS_LOCKED_ROT;
			}
		}
		else {
			if(rotationEnabled == true) {
				requestedMode = MODE_LOCKED_TRANS_FREE_ROT;
			}
			else {
				requestedMode = MODE_LOCKED_TRANS_ROT;
			}
		}

		// No work is done when the mode is unchanged, so the working fields keep whatever
		// ResetEffectiveProperties or an earlier switch left in them.
		if(requestedMode == currentMode) {
			return;
		}

		// An unknown control mode leaves currentMode unchanged, so the switch is tried again on
		// the next step.
		switch(currentControlMode) {
		case CONTROL_MODE_SCENE:
			if(requestedMode == MODE_FREE_TRANS_ROT) {
				ResetProjections();
				rotationFromPlayer = originalRotationFromPlayer;
				forward = originalForward;
				playerForward = originalPlayerForward;
			}
			else if(requestedMode == MODE_FREE_TRANS_LOCKED_ROT) {
				// Note: don't update original camera position.
				// Don't change offsetFromPlayer for the transform!
				offsetFromPlayer = originalOffsetFromPlayer;
				// Not necessary to update the forward ray, because the rotation stays unaffected.
				rotation = originalRotation;
			}
			else if(requestedMode == MODE_LOCKED_TRANS_FREE_ROT) {
				// Note: don't update rotation from player.
				position = originalPosition;
			}
			else if(requestedMode == MODE_LOCKED_TRANS_ROT) {
				// Note: don't update rotation from player.
				position = originalPosition;
				// Not necessary to update the forward ray, because the rotation stays unaffected.
				rotation = originalRotation;
			}
			// Updating the last mode.
			currentMode = requestedMode;
			break;
		case CONTROL_MODE_MASTER:
			if(requestedMode == MODE_FREE_TRANS_ROT) {
				ResetProjections();
				rotationFromPlayer = masterRotationFromPlayer;
				forward = masterForward;
				playerForward = masterPlayerForward;
			}
			else if(requestedMode == MODE_FREE_TRANS_LOCKED_ROT) {
				// Note: don't update master camera position.
				// Don't change offsetFromPlayer for the transform!
				offsetFromPlayer = masterOffsetFromPlayer;
				// Not necessary to update the forward ray, because the rotation stays unaffected.
				rotation = masterRotation;
			}
			else if(requestedMode == MODE_LOCKED_TRANS_FREE_ROT) {
				// Note: don't update rotation from player.
				position = masterPosition;
			}
			else if(requestedMode == MODE_LOCKED_TRANS_ROT) {
				// Note: don't update rotation from player.
				position = masterPosition;
				// Not necessary to update the forward ray, because the rotation stays unaffected.
				rotation = masterRotation;
			}
			// Updating the last mode.
			currentMode = requestedMode;
			break;
		case CONTROL_MODE_EVENT:
			if(requestedMode == MODE_FREE_TRANS_ROT) {
				ResetProjections();
				rotationFromPlayer = eventRotationFromPlayer;
				forward = eventForward;
				playerForward = eventPlayerForward;
			}
			else if(requestedMode == MODE_FREE_TRANS_LOCKED_ROT) {
				// Note: don't update event camera position.
				// Don't change offsetFromPlayer for the transform!
				offsetFromPlayer = eventOffsetFromPlayer;
				// Not necessary to update the forward ray, because the rotation stays unaffected.
				rotation = eventRotation;
			}
			else if(requestedMode == MODE_LOCKED_TRANS_FREE_ROT) {
				// Note: don't update rotation from player.
				position = eventPosition;
			}
			else if(requestedMode == MODE_LOCKED_TRANS_ROT) {
				// Note: don't update rotation from player.
				position = eventPosition;
				// Not necessary to update the forward ray, because the rotation stays unaffected.
				rotation = eventRotation;
			}
			// Updating the last mode.
			currentMode = requestedMode;
			break;
		}
	}

	/// <summary>
	/// Returns true only if rays from all seven points (the centre and one CAMERA_BODY_RADIUS step
	/// along each world axis, not the camera's axes) reach the player before any solid collider. A
	/// ray that hits nothing, or whose first solid hit is not the player's transform, fails the
	/// whole check at once. Debug rays are drawn black for a miss, red for a blocker and green for
	/// a clear line.
	/// </summary>
	public bool CheckPositionValidity(Vector3 cameraPosition, Vector3 cameraTarget) {
		RaycastHit hit = new RaycastHit();
		Vector3 cameraPosition2;
		Vector3 direction;
		Vector3 normalizedDirection;
		Vector3 hitOrigin;
		bool hitValid = false;

		for(int i=0; i<7; i++) {
			hitValid = false;
			// Camera position.
			cameraPosition2 = cameraPosition;
			// General strategy : evaluate seven points around the camera body (its center and six points at the body radius).
			switch(i) {
			case 0: // down
				cameraPosition2.y -= CAMERA_BODY_RADIUS;
				break;
			case 1: // front
				cameraPosition2.z -= CAMERA_BODY_RADIUS;
				break;
			case 2: // up
				cameraPosition2.y += CAMERA_BODY_RADIUS;
				break;
			case 3: // back
				cameraPosition2.z += CAMERA_BODY_RADIUS;
				break;
			case 4: // left
				cameraPosition2.x -= CAMERA_BODY_RADIUS;
				break;
			case 5: // right
				cameraPosition2.x += CAMERA_BODY_RADIUS;
				break;
			case 6: // center
			default: // center
				// Already assigned.
				break;
			}
			direction = cameraTarget - cameraPosition2;
			normalizedDirection = Vector3.Normalize(direction);
			hitOrigin = cameraPosition2;
			// Repeats once per trigger collider crossed. Each restart begins 0.01 past the
			// previous hit, so the same trigger surface is not hit again.
			while(hitValid == false) {
				if(Physics.Raycast(hitOrigin, normalizedDirection, out hit)) {
					if(hit.collider.isTrigger == true) {
						hitOrigin = hit.point + 0.01f * normalizedDirection;
					}
					else {
						hitValid = true;
						break;
					}
				}
				else {
					Debug.DrawRay(cameraPosition2, direction, Color.black);
					return false;
				}
			}
			if(hitValid == true) {
				if(hit.transform != playerTransform) {
					Debug.DrawRay(cameraPosition2, direction, Color.red);
					return false;
				}
				else { // Useful for developers.
					Debug.DrawRay(cameraPosition2, direction, Color.green);
				}
			}
		}
		return true;
	}

	// Selects the rotation solution used to obtain the free rotation.
	private Quaternion ObtainFreeRotation(int solutionMethod, bool validPosition, float correctionFromStandard) {
		// Any number other than 2 selects RotationSolution1.
		switch(solutionMethod) {
		case 1:
			return RotationSolution1(validPosition, correctionFromStandard);
		case 2:
			return RotationSolution2(validPosition, correctionFromStandard);
		default:
			return RotationSolution1(validPosition, correctionFromStandard);
		}
	}

	// This rotation provides "whole range of free rotation (360 horizontally and 180 vertically)".
	private Quaternion RotationSolution1(bool validPosition, float correctionFromStandard) {
		// Turns the player's current forward by rotationFromPlayer. With a clear view, the
		// direction is blended toward straight down by the correction: 0.5 gives a direction
		// halfway between, and 1 looks straight down.
		Vector3 newForward = rotationFromPlayer * playerTransform.forward;
		if(validPosition == true && correctionFromStandard >= 0.0f && correctionFromStandard <= 1.0f) {
			Vector3 rayToDown = Vector3.down;
			Vector3 newForwardCheck = Vector3.Lerp(newForward, rayToDown, correctionFromStandard);
			Vector3 newForwardToUse = newForwardCheck;
			return Quaternion.LookRotation(newForwardToUse);
		}
		else {
			return Quaternion.LookRotation(newForward);
		}
	}
	
	// This rotation provides "free rotation only in horizontal axis (360)" or "free rotation but with inclination of camera when going backwards".
	private Quaternion RotationSolution2(bool validPosition, float correctionFromStandard) {
		// Rotation that takes the recorded player heading to the current one; applying it to
		// forward makes the camera turn as the player turns.
		Quaternion playerRotation = Quaternion.FromToRotation(playerForward, playerTransform.forward);
		if(validPosition == true && correctionFromStandard >= 0.0f && correctionFromStandard <= 1.0f) {
			Vector3 playerEuler = playerRotation.eulerAngles;
			// Takes the player's pitch as a signed angle (an Euler x of 350 reads as -10) and adds
			// up to 89 degrees from the correction, capping its sum with the rotation-from-player
			// pitch at 89. For a player pitch of 0, a correction of 0.5 and a rotation-from-player
			// pitch of 60: 44.5 + 60 = 104.5 exceeds 89, so the pitch becomes 29.
			float specialPitch = Mathf.DeltaAngle(0f, playerEuler.x) + correctionFromStandard * 89f;
			float previousPitch = Mathf.DeltaAngle(0f, rotationFromPlayer.eulerAngles.x);
			if(specialPitch + previousPitch > 89f) {
				specialPitch = 89f - previousPitch;
			}
			Quaternion specialPlayerRotation = Quaternion.Euler(specialPitch, playerEuler.y, playerEuler.z);
			Vector3 specialNewForward = specialPlayerRotation * forward;
			return Quaternion.LookRotation(specialNewForward);
		}
		else {
			Vector3 newForward = playerRotation * forward;
			return Quaternion.LookRotation(newForward);
		}
	}

	/// <summary>
	/// Precedence is event, then masters, then scene; callers follow it with
	/// ResetEffectiveProperties to load the chosen set.
	/// </summary>
	public void UpdateControlMode() {
		if(eventDriven == true) {
			currentControlMode = CONTROL_MODE_EVENT;
		}
		else {
			if(masters != null) {
				currentControlMode = CONTROL_MODE_MASTER;
			}
			else {
				currentControlMode = CONTROL_MODE_SCENE;
			}
		}
	}
	
	/// <summary>
	/// Loads a manipulator's property set into the master fields and reapplies the active set. If
	/// an event is active, the master values are stored but the event values stay in force. Does
	/// nothing when the manipulator or its set is null.
	/// </summary>
	private void SetMaster(CameraManipulator manipulator) {
		Vector3 eulerRotation = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 cameraProjections = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 backProjection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 rightProjection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 upProjection = new Vector3(0.0f, 0.0f, 0.0f);
		CameraPropertySet propertySet = null;

		if(manipulator != null) {
			propertySet = manipulator.GetCameraPropertySet();
			if(propertySet != null) {
				// Masters apply their own properties.
				// Basic camera movement properties
				masterRotationEnabled = propertySet.GetRotationEnabled();
				masterTranslationEnabled = propertySet.GetTranslationEnabled();
				// Position.
				masterPosition = propertySet.GetFixedPosition();
				// Rotation.
				eulerRotation = propertySet.GetFixedRotationDegrees();
				masterRotation = Quaternion.Euler(eulerRotation.x, eulerRotation.y, eulerRotation.z);
				// Offset.
				cameraProjections = propertySet.GetProjectionsFromPlayer();
				masterOffsetMagnitude = Vector3.Magnitude(cameraProjections);
				// Relative or absolute projections.
				masterBackProjectionMagnitude = (cameraProjections.z >= 0.0f) ? cameraProjections.z : -cameraProjections.z;
				masterBackProjectionSign = (cameraProjections.z >= 0.0f) ? -1 : 1;
				masterRightProjectionMagnitude = (cameraProjections.x >= 0.0f) ? cameraProjections.x : -cameraProjections.x;
				masterRightProjectionSign = (cameraProjections.x >= 0.0f) ? 1 : -1;
				masterUpProjectionMagnitude = (cameraProjections.y >= 0.0f) ? cameraProjections.y : -cameraProjections.y;
				masterUpProjectionSign = (cameraProjections.y >= 0.0f) ? 1 : -1;
				// Same conversion as RedefineOriginalProperties: z runs along the player's
				// forward, and a relative offset is fixed in the player's axes at the moment of
				// the call.
				if(propertySet.IsOffsetRelative() && playerTransform != null) {
					backProjection = -playerTransform.forward * masterBackProjectionMagnitude * masterBackProjectionSign;
					rightProjection = playerTransform.right * masterRightProjectionMagnitude * masterRightProjectionSign;
					upProjection = playerTransform.up * masterUpProjectionMagnitude * masterUpProjectionSign;
					masterOffsetFromPlayer = backProjection + rightProjection + upProjection;
				}
				else {
					masterOffsetFromPlayer = cameraProjections;
				}
				// Rotation from player.
				eulerRotation = propertySet.GetRotationFromPlayerDegrees();
				masterRotationFromPlayer = Quaternion.Euler(eulerRotation.x, eulerRotation.y, eulerRotation.z);
				masterPlayerForward = Vector3.forward;
				masterForward = masterRotationFromPlayer * masterPlayerForward;
				// Updating mode.
				UpdateControlMode();
				// Updating effective properties.
				ResetEffectiveProperties();
			}
		}
	}
	
	/// <summary>
	/// Appends the manipulator by copying into an array one longer, then makes it the active
	/// master. The same manipulator can be added more than once; a null manipulator, or one without
	/// a property set, is ignored.
	/// </summary>
	public void AddMaster(CameraManipulator manipulator) {
		CameraPropertySet propertySet = null;
		CameraManipulator[] mastersBis = null;
		int i;
		int mastersCount = 0;

		// First, test intended for trying to avoid bad initialization of a camera manipulator.
		if(manipulator != null) {
			propertySet = manipulator.GetCameraPropertySet();
			if(propertySet != null) {
				if(masters == null) {
					masters = new CameraManipulator[1];
					masters[0] = manipulator;
				}
				else {
					mastersCount = masters.Length;
					mastersBis = new CameraManipulator[mastersCount + 1];
					for(i=0; i<mastersCount; i++) {
						mastersBis[i] = masters[i];
					}
					mastersBis[mastersCount] = manipulator;
					masters = mastersBis;
					mastersBis = null;
					// Update continuity takes place within CameraMovement.
				}
				SetMaster(manipulator);
			}
		}
	}
	
	/// <summary>
	/// Removes the first matching entry. Removing the only entry clears masters and falls back to
	/// event or scene values. Removing the last of several entries loads the new last one, and
	/// removing an earlier entry keeps the current values, since the last entry is unchanged.
	/// Manipulators not in the list are ignored.
	/// </summary>
	public void RemoveMaster(CameraManipulator manipulator) {
		CameraManipulator managerA = null;
		CameraManipulator[] mastersBis = null;
		int i;
		int mastersCount = 0;
		
		if(masters != null && manipulator != null) {
			mastersCount = masters.Length;
			for(i=0; i<mastersCount; i++) {
				managerA = masters[i];
				if(managerA == manipulator) {
					// A match in a single-element array can only be at index 0.
					if(mastersCount <= 1) {
						masters[0] = null;
						masters = null;
						UpdateControlMode();
						ResetEffectiveProperties();
						return;
					}
					// Most difficult: the member is in the midst of the collection.
					mastersBis = new CameraManipulator[mastersCount-1];
					for(var j=0; j<i; j++) {
						mastersBis[j] = masters[j];
					}
					for(var k=i; k<mastersCount-1; k++) {
						mastersBis[k] = masters[k+1];
					}
					masters = mastersBis;
					mastersBis = null;
					// Easiest: its the tale of the collection.
					if(i == mastersCount-1) {
						// After the copy the array holds mastersCount-1 entries, so mastersCount-2
						// is its new last index; with three masters, removing index 2 loads index
						// 1.
						managerA = masters[mastersCount-2];
						SetMaster(managerA);
					}
					// Update continuity takes place within CameraMovement.
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Loads an event's property set and makes it override the master and scene values. Ignored
	/// while another event is active or when the set is null, so RemoveEvent must come first to
	/// replace an event.
	/// </summary>
	public void SetEvent(CameraPropertySet propertySet) {
		Vector3 eulerRotation = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 cameraProjections = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 backProjection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 rightProjection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 upProjection = new Vector3(0.0f, 0.0f, 0.0f);
		
		// First, test intended for trying to avoid excessive event registering and bad initialization of the event.
		if(eventDriven == false && propertySet != null) {
			// Events apply their own properties.
			// Basic camera movement properties
			eventRotationEnabled = propertySet.GetRotationEnabled();
			eventTranslationEnabled = propertySet.GetTranslationEnabled();
			// Position.
			eventPosition = propertySet.GetFixedPosition();
			// Rotation.
			eulerRotation = propertySet.GetFixedRotationDegrees();
			eventRotation = Quaternion.Euler(eulerRotation.x, eulerRotation.y, eulerRotation.z);
			// Offset.
			cameraProjections = propertySet.GetProjectionsFromPlayer();
			eventOffsetMagnitude = Vector3.Magnitude(cameraProjections);
			// Relative or absolute projections.
			eventBackProjectionMagnitude = (cameraProjections.z >= 0.0f) ? cameraProjections.z : -cameraProjections.z;
			eventBackProjectionSign = (cameraProjections.z >= 0.0f) ? -1 : 1;
			eventRightProjectionMagnitude = (cameraProjections.x >= 0.0f) ? cameraProjections.x : -cameraProjections.x;
			eventRightProjectionSign = (cameraProjections.x >= 0.0f) ? 1 : -1;
			eventUpProjectionMagnitude = (cameraProjections.y >= 0.0f) ? cameraProjections.y : -cameraProjections.y;
			eventUpProjectionSign = (cameraProjections.y >= 0.0f) ? 1 : -1;
			if(propertySet.IsOffsetRelative() && playerTransform != null) {
				backProjection = -playerTransform.forward * eventBackProjectionMagnitude * eventBackProjectionSign;
				rightProjection = playerTransform.right * eventRightProjectionMagnitude * eventRightProjectionSign;
				upProjection = playerTransform.up * eventUpProjectionMagnitude * eventUpProjectionSign;
				eventOffsetFromPlayer = backProjection + rightProjection + upProjection;
			}
			else {
				eventOffsetFromPlayer = cameraProjections;
			}
			// Rotation from player.
			eulerRotation = propertySet.GetRotationFromPlayerDegrees();
			eventRotationFromPlayer = Quaternion.Euler(eulerRotation.x, eulerRotation.y, eulerRotation.z);
			eventPlayerForward = Vector3.forward;
			eventForward = eventRotationFromPlayer * eventPlayerForward;
			// Event-driven mode.
			eventDriven = true;
			// Updating mode.
			UpdateControlMode();
			// Updating effective properties.
			ResetEffectiveProperties();
		}
	}
	
	/// <summary>
	/// Clears the event and reloads the master values if any manipulator is registered, otherwise
	/// the scene set.
	/// </summary>
	public void RemoveEvent() {
		if(eventDriven == true) {
			eventDriven = false;
			// Updating mode.
			UpdateControlMode();
			// Updating effective properties.
			ResetEffectiveProperties();
		}
	}
	
	// Reserved for testing.
	public int GetCurrentMode() {
		return currentMode;
	}
	
	public void CycleThroughModes() {
		// Steps requestedMode forward and wraps from 4 back to 1.
		requestedMode++;
		if(requestedMode > BIGGEST_MODE) {
			requestedMode = SMALLEST_MODE;
		}
	}
}

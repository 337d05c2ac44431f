/*
 * Turns a game object about a fixed pivot and axis, either at once or a fixed number of degrees
 * per frame, and can hold other objects parented just outside the front and rear faces of its box
 * collider. Awake records the starting pose and collider depth and picks planet mode.
 * SetRotationMode fixes the pivot, Rotate sets a target, and Update steps toward it. When a
 * stepped rotation ends, the mini-game controller given to SetMiniGameController gets SetAsRotated
 * with the stored index.
 */
using UnityEngine;

// Interface Scripting - Rotating Element
// =======
public class RotatingElementInterface : MonoBehaviour
{
	/// <summary>
	/// Lower bound for the per-frame step; with a zero step, Update would never reach the target.
	/// </summary>
	public const float MINIMUM_ROTATION_DEGREES = 1f;
	/// <summary>
	/// Gap beyond the collider face, so an attached object sits just outside it rather than on the
	/// surface.
	/// </summary>
	public const float EXTRA_DISTANCE = 0.01f;

	public const int SMALLEST_ROTATION_MODE = 0;
	public const int ROTATION_MODE_PLANET = 0;
	public const int ROTATION_MODE_PAGE = 1;
	public const int BIGGEST_ROTATION_MODE = 1;

	public float rotationSpeedDegrees;

	private Vector3 originalAngles;
	private Vector3 originalPosition;

	/// <summary>
	/// Offsets are relative to the pose when Rotate was called, not absolute angles.
	/// </summary>
	private float currentAngleOffset;
	private float targetAngleOffset;
	private float rotationStepDegrees;
	private bool rotating;
	private float currentStepDegrees; // it can be either positive or negative, depending on 'positively' at Rotate

	private MiniGameController miniGameController;
	private int miniGameReceivedIndex;

	private GameObject attachedAtFront;
	private GameObject attachedAtRear;
	private BoxCollider boxCollider;
	private float halfScaledDepth;

	/// <summary>
	/// Pivot and axis are world-space values captured when SetRotationMode runs; later moves of the
	/// object do not update them.
	/// </summary>
	private Vector3 rotationPoint;
	private Vector3 rotationAxis;
	private int rotationMode;

	// Use this for initialization
	protected virtual void Awake ()
	{
		originalAngles = transform.eulerAngles;
		originalPosition = transform.position;

		currentAngleOffset = 0;
		targetAngleOffset = 0;
		// The step is applied once per Update call, so turning speed depends on frame rate.
		rotationStepDegrees = rotationSpeedDegrees;
		if (rotationStepDegrees < MINIMUM_ROTATION_DEGREES) {
			rotationStepDegrees = MINIMUM_ROTATION_DEGREES;
		}
		rotating = false;
		currentStepDegrees = rotationStepDegrees;
		
		miniGameController = null;
		miniGameReceivedIndex = -1;

		attachedAtFront = null;
		attachedAtRear = null;
		boxCollider = GetComponent<BoxCollider> ();
		if (boxCollider != null) {
			// Half the collider depth in scaled units: size.z 0.2 with local scale z 3 gives 0.3.
			halfScaledDepth = boxCollider.size.z * transform.localScale.z / 2f;
		} else {
			halfScaledDepth = 0f;
		}

		SetRotationMode (ROTATION_MODE_PLANET);
	}

	public void SetMiniGameController (MiniGameController newController, int newIndex)
	{
		miniGameController = newController;
		miniGameReceivedIndex = newIndex;
	}

	public void SetRotationMode (int newRotationMode)
	{
		Vector3 boxColliderCenter = Vector3.zero;
		Vector3 boxColliderRight = Vector3.zero;
		float scaledWidth = 0f;
		Vector3 scale = Vector3.zero;

		switch (newRotationMode) {
		case ROTATION_MODE_PLANET:
		default:
			rotationPoint = transform.position;
			rotationAxis = transform.up;
			rotationMode = ROTATION_MODE_PLANET;
			break;
		case ROTATION_MODE_PAGE:
			// Without a box collider the request is ignored, and the previous pivot and mode stay.
			if (boxCollider != null) {
				scaledWidth = boxCollider.size.x;
				scale = transform.localScale;
				scaledWidth *= scale.x;

				boxColliderCenter = boxCollider.bounds.center;
				boxColliderRight = transform.right;

				// Pivot on the collider's right edge, at the center plus half the scaled width
				// along transform.right, so the object swings like a page on a hinge.
				rotationPoint = boxColliderCenter + (scaledWidth / 2f) * boxColliderRight;
				rotationAxis = transform.up;
				rotationMode = ROTATION_MODE_PAGE;
			}
			break;
		}
	}

	public virtual void AttachAtRear (GameObject attachment)
	{
		Vector3 boxColliderCenter = Vector3.zero;
		Vector3 boxColliderForward = Vector3.zero;

		// An earlier rear attachment is released first, so only one object is held at the rear.
		AbandonRearAttachment ();

		if (attachment != null && boxCollider != null) {
			boxColliderCenter = boxCollider.bounds.center;
			boxColliderForward = transform.forward;

			// Placed behind the back face along -forward: with half depth 0.3, it ends 0.31 from
			// the collider center.
			attachment.transform.position = boxColliderCenter - (halfScaledDepth + EXTRA_DISTANCE) * boxColliderForward;
			attachment.transform.parent = transform;

			attachedAtRear = attachment;
		}
	}

	public virtual void AbandonRearAttachment ()
	{
		if (attachedAtRear != null) {
			// Unparented only if still a child here, so an object moved under another parent is
			// left there; the reference is dropped either way.
			if (attachedAtRear.transform.IsChildOf (gameObject.transform)) {
				attachedAtRear.transform.parent = null;
			}
			attachedAtRear = null;
		}
	}

	public virtual void AttachAtFront (GameObject attachment)
	{
		Vector3 boxColliderCenter = Vector3.zero;
		Vector3 boxColliderForward = Vector3.zero;

		AbandonFrontAttachment ();

		if (attachment != null && boxCollider != null) {
			boxColliderCenter = boxCollider.bounds.center;
			boxColliderForward = transform.forward;

			attachment.transform.position = boxColliderCenter + (halfScaledDepth + EXTRA_DISTANCE) * boxColliderForward;
			attachment.transform.parent = transform;

			attachedAtFront = attachment;
		}
	}

	public virtual void AbandonFrontAttachment ()
	{
		if (attachedAtFront != null) {
			if (attachedAtFront.transform.IsChildOf (gameObject.transform)) {
				attachedAtFront.transform.parent = null;
			}
			attachedAtFront = null;
		}
	}

	public virtual void Rotate (float yAngle, bool positively, bool immediately = false)
	{
		float normalizedAngle = 0f;

		// normalizing angle:
		normalizedAngle = yAngle % 360f;
		// Multiples of 360, including 0, return at once, so no SetAsRotated notice follows.
		if (normalizedAngle == 0f) {
			return;
		}
		// Maps the angle to a turn in the requested direction that ends at the same orientation:
		// 90 with positively false becomes -270, and -90 with positively true becomes 270.
		if (!positively) {
			currentStepDegrees = -rotationStepDegrees;
			if (normalizedAngle > 0) {
				normalizedAngle = -1f * (360f - normalizedAngle);
			}
		} else {
			currentStepDegrees = rotationStepDegrees;
			if (normalizedAngle < 0) {
				normalizedAngle = 360f + normalizedAngle;
			}
		}

		if (!immediately) {
			// Restarting from zero drops whatever a running rotation had left and turns the new
			// angle from the current pose.
			currentAngleOffset = 0;
			targetAngleOffset = normalizedAngle;
			rotating = true;
		} else {
			// Immediate turns neither stop a running rotation nor notify the mini-game controller.
			transform.RotateAround (rotationPoint, rotationAxis, normalizedAngle);
		}
	}

	public virtual void Reset ()
	{
		AbandonFrontAttachment ();
		AbandonRearAttachment ();
		rotating = false;
		// Position is restored only in page mode, because planet mode pivots on the object's own
		// position and leaves it in place.
		transform.eulerAngles = originalAngles;
		if (rotationMode == ROTATION_MODE_PAGE) {
			transform.position = originalPosition;
		}
	}

	// Update is called once per frame
	protected virtual void Update ()
	{
		float tempAngleOffset = 0f;
		float tempStepDegrees = 0f;

		if (rotating) {
			// The last step is trimmed to the remainder: target 270 with step 100 turns 100, 100,
			// then 70.
			if (currentStepDegrees > 0f) {
				if (currentAngleOffset < targetAngleOffset) {
					tempAngleOffset = currentAngleOffset + currentStepDegrees;
					if (tempAngleOffset >= targetAngleOffset) {
						tempStepDegrees = targetAngleOffset - currentAngleOffset;
						rotating = false;
					} else {
						tempStepDegrees = currentStepDegrees;
					}
					currentAngleOffset += tempStepDegrees;
					transform.RotateAround (rotationPoint, rotationAxis, tempStepDegrees);
				} else {
					rotating = false;
				}
			} else {
				// Mirrors the branch above for a negative step and target.
				if (currentAngleOffset > targetAngleOffset) {
					tempAngleOffset = currentAngleOffset + currentStepDegrees;
					if (tempAngleOffset <= targetAngleOffset) {
						tempStepDegrees = targetAngleOffset - currentAngleOffset; 
						rotating = false;
					} else {
						tempStepDegrees = currentStepDegrees;
					}
					currentAngleOffset += tempStepDegrees;
					transform.RotateAround (rotationPoint, rotationAxis, tempStepDegrees);
				} else {
					rotating = false;
				}
			}

			// Fires once, on the frame the stepped rotation ends.
			if (!rotating && miniGameController != null) {
				miniGameController.SetAsRotated (miniGameReceivedIndex);
			}
		}
	}
}

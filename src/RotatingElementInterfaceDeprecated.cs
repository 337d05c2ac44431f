using UnityEngine;

/// <summary>
/// Turns the object about its Y axis by a requested angle, one step per Update call. It can hold
/// one object at its front face and one at its rear face, and reports to a minigame controller when
/// a turn ends.
/// </summary>
public class RotatingElementInterfaceDeprecated : MonoBehaviour {
	
	public const float MINIMUM_ROTATION_DEGREES = 1f;
	public const float EXTRA_DISTANCE = 0.01f;
	
	public float rotationSpeedDegrees;
	
	private Vector3 originalAngles;
	
	private Vector3 beforeRotationAngles;
	private float currentAngleOffset;
	private float targetAngleOffset;
	private float rotationStepDegrees;
	private bool rotating;
	private float currentStepDegrees;
	
	private MiniGameController miniGameController;
	private int miniGameReceivedIndex;

	private GameObject attachedAtFront;
	private GameObject attachedAtRear;
	
	private BoxCollider boxCollider;
	private float halfScaledDepth;
	
	protected virtual void Awake() {
		// The current state is preserved
		originalAngles = transform.eulerAngles;
		
		// Preserves a snapshot of the angles before rotation and the angle offset
		beforeRotationAngles = originalAngles;
		currentAngleOffset = 0;
		targetAngleOffset = 0;
		rotationStepDegrees = rotationSpeedDegrees;
		// A step of at least 1 degree means the offset always moves, and the sign set in Rotate
		// picks the branch in Update.
		if (rotationStepDegrees < MINIMUM_ROTATION_DEGREES) {
			rotationStepDegrees = MINIMUM_ROTATION_DEGREES;
		}
		rotating = false;
		currentStepDegrees = rotationStepDegrees;
		
		miniGameController = null;
		miniGameReceivedIndex = -1;
		
		// No attachment
		attachedAtFront = null;
		attachedAtRear = null;
		
		// Fetches the box collider and its half depth
		boxCollider = GetComponent<BoxCollider>();
		halfScaledDepth = 0;
		if (boxCollider != null) {
			// This uses the local Z scale, so a collider depth of 2 with a scale of 3 gives 3.
			halfScaledDepth = boxCollider.size.z * transform.localScale.z / 2;
		}
	}
	
	public void SetMiniGameController(MiniGameController newController, int newIndex) {
		miniGameController = newController;
		miniGameReceivedIndex = newIndex;
	}
	
	public virtual void AttachAtRear(GameObject attachment) {
		Vector3 center = Vector3.zero;
		Vector3 forwardDirection = Vector3.zero;
		
		// No pre-existing attachment
		AbandonRearAttachment();
		
		// Attaches the object at the rear
		if (attachment != null && boxCollider != null) {
			center = boxCollider.bounds.center;
			forwardDirection = transform.forward;
			
			// The attachment sits just behind the rear face along -forward. With a half depth of 3
			// it is placed 3.01 from the center.
			attachment.transform.position = center - (halfScaledDepth + EXTRA_DISTANCE) * forwardDirection;
			// Parenting after placement keeps the world position, so the attachment turns with
			// this object.
			attachment.transform.parent = this.transform;
			
			attachedAtRear = attachment;
		}
	}
	
	public virtual void AbandonRearAttachment() {
		// Eliminates the potential attachment as a child
		if (attachedAtRear != null) {
			// The object is unparented only while it is still under this transform. The reference
			// is dropped either way.
			if (attachedAtRear.transform.IsChildOf(gameObject.transform)) {
				attachedAtRear.transform.parent = null;
			}
			attachedAtRear = null;
		}
	}
	
	public virtual void AttachAtFront(GameObject attachment) {
		Vector3 center = Vector3.zero;
		Vector3 forwardDirection = Vector3.zero;
	
		// No pre-existing attachment
		AbandonFrontAttachment();
		
		// Attaches the object at the front
		if (attachment != null && boxCollider != null) {
			center = boxCollider.bounds.center;
			forwardDirection = transform.forward;
			
			attachment.transform.position = center + (halfScaledDepth + EXTRA_DISTANCE) * forwardDirection;
			attachment.transform.parent = this.transform;
			
			attachedAtFront = attachment;
		}
	}
	
	public virtual void AbandonFrontAttachment() {
		// Eliminates the potential attachment as a child
		if (attachedAtFront != null) {
			if (attachedAtFront.transform.IsChildOf(gameObject.transform)) {
				attachedAtFront.transform.parent = null;
			}
			attachedAtFront = null;
		}
	}
	
	public virtual void Rotate(float yAngle, bool positively) {
		float remainder = 0f;
		
		// C# % keeps the sign, so -90 stays -90. Multiples of 360 return early and send no
		// notification.
		remainder = yAngle % 360;
		
		// No rotation
		if (remainder == 0) {
			return;
		}
		
		// Determines the step sign and the angle, if applicable
		if (!positively) {
			currentStepDegrees = -1f * rotationStepDegrees;
			if (remainder > 0) {
				// Negative turns use a negative offset, so 90 becomes -270.
				remainder = -1f * (360 - remainder);
			}
		} else {
			currentStepDegrees = rotationStepDegrees;
			if (remainder < 0) {
				// Positive turns use a positive offset, so -90 becomes 270.
				remainder = 360 + remainder;
			}
		}
		
		// Keeps the current angles in preservation
		beforeRotationAngles = transform.eulerAngles;
		
		// Sets the offset parameters
		currentAngleOffset = 0;
		targetAngleOffset = remainder;
		rotating = true;
	}
	
	public virtual void Reset() {
		AbandonFrontAttachment();
		AbandonRearAttachment();
		rotating = false;
		
		transform.eulerAngles = originalAngles;
	}
	
	protected virtual void Update() {
		// Only changes the angle while rotating is true
		if (rotating) {
			// The positive direction branch
			if (currentStepDegrees > 0) {
				if (currentAngleOffset < targetAngleOffset) {
					// With a target of 90 and a step of 7, the offset goes 84 and then 91. It is
					// clamped to 90 and the turn ends on that same frame.
					currentAngleOffset += currentStepDegrees;
					if (currentAngleOffset >= targetAngleOffset) {
						currentAngleOffset = targetAngleOffset;
						rotating = false;
					}
					transform.eulerAngles = new Vector3(beforeRotationAngles.x, beforeRotationAngles.y + currentAngleOffset, beforeRotationAngles.z);
				} else {
					rotating = false;
				}
			}
			
			// The negative direction branch
			else {
				if (currentAngleOffset > targetAngleOffset) {
					currentAngleOffset += currentStepDegrees;
					if (currentAngleOffset <= targetAngleOffset) {
						currentAngleOffset = targetAngleOffset;
						rotating = false;
					}
					transform.eulerAngles = new Vector3(beforeRotationAngles.x, beforeRotationAngles.y + currentAngleOffset, beforeRotationAngles.z);
				} else {
					rotating = false;
				}
			}
			
			// Informs the minigame when rotation has finished
			if (!rotating && miniGameController != null) {
				miniGameController.SetAsRotated(miniGameReceivedIndex);
			}
		}
	}
}

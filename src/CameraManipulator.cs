/*
 * Trigger volume that hands camera settings to the main camera: when the object tagged Player
 * enters, it registers itself with the camera's CameraMovement, and it unregisters on exit. Its
 * inspector values are bundled into a CameraPropertySet once in Awake, so later edits to the
 * public fields do not reach that set.
 */
using UnityEngine;

public class CameraManipulator : MonoBehaviour {

	public bool rotationEnabled;
	public bool translationEnabled;

	public Vector3 fixedPosition;
	public Vector3 fixedRotationDegrees;

	public Vector3 projectionsFromPlayer;
	public Vector3 rotationFromPlayerDegrees;

	private GameObject player;
	private CameraMovement cameraMovement;
	private CameraPropertySet propertySet;

	// Initialization.
	void Awake() {

		GameObject mainCamera = null;

		// Looked up once; with no tagged player or no camera script, the triggers do nothing.
		player = GameObject.FindGameObjectWithTag("Player");

		mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		if (mainCamera) {
			cameraMovement = mainCamera.GetComponent<CameraMovement>();
		}

		propertySet = new CameraPropertySet(translationEnabled, rotationEnabled, fixedPosition,
		                                    fixedRotationDegrees, projectionsFromPlayer,
		                                    rotationFromPlayerDegrees);
	}

	void OnTriggerEnter(Collider other) {

		if (other && player && cameraMovement && other.gameObject == player) {
			cameraMovement.AddMaster(this);
		}
	}

	void OnTriggerExit(Collider other) {

		if (other && player && cameraMovement && other.gameObject == player) {
			cameraMovement.RemoveMaster(this);
		}
	}

	public CameraPropertySet GetCameraPropertySet() {
		return propertySet;
	}
}

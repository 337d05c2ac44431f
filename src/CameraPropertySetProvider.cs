/*
 * Exposes camera values set in the inspector to other scripts. Awake packs the three speed values
 * into one vector and builds a CameraPropertySet from the remaining values. Callers must wait
 * until Awake has run: before that the speed getters read a zero vector and GetPropertySetCopy
 * returns null.
 */
using UnityEngine;

public class CameraPropertySetProvider : MonoBehaviour {

	public bool translationEnabled;
	public bool rotationEnabled;
	public float linearSpeed;
	public float angularSpeed;
	public float correctionStep;
	public Vector3 fixedPosition;
	public Vector3 fixedRotationDegrees;
	public Vector3 projectionsFromPlayer;
	public Vector3 rotationFromPlayerDegrees;
	public float commonCullingDistance;

	private Vector3 registeredSpeeds;
	private CameraPropertySet propertySet;

	void Awake () {

		// x holds the linear speed, y the angular speed and z the correction step. The getters
		// read these components, so inspector edits made after Awake do not reach them.
		registeredSpeeds = new Vector3( linearSpeed, angularSpeed, correctionStep );

		propertySet = new CameraPropertySet( translationEnabled, rotationEnabled, fixedPosition, fixedRotationDegrees, projectionsFromPlayer, rotationFromPlayerDegrees );
	}

	public float GetLinearSpeed(){
		return registeredSpeeds.x;
	}
	public float GetAngularSpeed(){
		return registeredSpeeds.y;
	}
	public float GetCorrectionStep(){
		return registeredSpeeds.z;
	}

	/// <summary>
	/// Builds a new instance from the stored set's getters, so callers never hold the provider's
	/// own object. Returns null if Awake has not yet created it.
	/// </summary>
	public CameraPropertySet GetPropertySetCopy(){
		
		CameraPropertySet propertySetCopy = null;
		
		if( propertySet != null ){

			propertySetCopy = new CameraPropertySet( propertySet.GetTranslationEnabled(), propertySet.GetRotationEnabled(), propertySet.GetFixedPosition(), propertySet.GetFixedRotationDegrees(), propertySet.GetProjectionsFromPlayer(), propertySet.GetRotationFromPlayerDegrees() );
		}

		return propertySetCopy;
	}
}

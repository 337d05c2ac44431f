/*
 * Holds one camera configuration: whether translation and rotation are enabled, a fixed position
 * and rotation, and a projection and rotation taken from the player. All values are set once in
 * the constructor and only read through getters afterward. The one derived value is whether the
 * offset is relative.
 */
using UnityEngine;

public class CameraPropertySet {

	private bool mTranslationEnabled;
	private bool mRotationEnabled;

	private Vector3 mFixedPosition;
	private Vector3 mFixedRotationDegrees;
	private Vector3 mProjectionsFromPlayer;
	private Vector3 mRotationFromPlayerDegrees;

	private bool mRelativeOffset;

	public CameraPropertySet( bool translationEnabled, bool rotationEnabled, Vector3 fixedPosition, Vector3 fixedRotationDegrees, Vector3 projectionsFromPlayer, Vector3 rotationFromPlayerDegrees ){

		mTranslationEnabled = translationEnabled;
		mRotationEnabled = rotationEnabled;

		mFixedPosition = fixedPosition;
		mFixedRotationDegrees = fixedRotationDegrees;
		mProjectionsFromPlayer = projectionsFromPlayer;
		mRotationFromPlayerDegrees = rotationFromPlayerDegrees;

		mRelativeOffset = false;
		// The offset counts as relative only when both translation and rotation are enabled. Any
		// other combination, such as translation on and rotation off, leaves it false.
		if( mTranslationEnabled && mRotationEnabled )
			mRelativeOffset = true;
	}

	public bool GetTranslationEnabled(){
		return mTranslationEnabled;
	}
	public bool GetRotationEnabled(){
		return mRotationEnabled;
	}
	public Vector3 GetFixedPosition(){
		return mFixedPosition;
	}
	public Vector3 GetFixedRotationDegrees(){
		return mFixedRotationDegrees;
	}
	public Vector3 GetProjectionsFromPlayer(){
		return mProjectionsFromPlayer;
	}
	public Vector3 GetRotationFromPlayerDegrees(){
		return mRotationFromPlayerDegrees;
	}
	public bool IsOffsetRelative(){
		return mRelativeOffset;
	}
}

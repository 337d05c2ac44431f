/*
 * Caches the integer hashes that Animator uses in place of state and parameter name strings. Awake
 * computes each hash once, and other code reads the public fields. Every field stays zero until
 * Awake has run, so a value read earlier will not match anything.
 */
using UnityEngine;

public class HashIDs : MonoBehaviour
{
	public int idleState;
	public int speedFloat;
	public int suddenBool;
	public int happyBool;
	public int startSpeakingBool;
	public int forceSilenceBool;
	public int speakingBool;
	public int speakingState;
	public int speakingHappyState;
	public int speakingUnhappyState;
	public int touchingGroundBool;
	public int runningBool;
	public int singingBool;
	public int singingState;
	public int conductingBool;
	public int conductingState;
	public int delayingAnimationState;
	public int startBool;

	void Awake()
	{
		// The "Base Layer." prefix makes this a full state path hash, so it matches a state's full
		// path in the base layer and not a parameter name.
		idleState = Animator.StringToHash("Base Layer.Idle");
		// Names without a layer path are hashed exactly as written, and Animator matches them
		// case-sensitively.
		speedFloat = Animator.StringToHash("Speed");
		suddenBool = Animator.StringToHash("Sudden");
		happyBool = Animator.StringToHash("Happy");
		startSpeakingBool = Animator.StringToHash("StartSpeaking");
		forceSilenceBool = Animator.StringToHash("ForceSilence");
		speakingBool = Animator.StringToHash("Speaking");
		speakingState = Animator.StringToHash("Base Layer.Speaking");
		speakingHappyState = Animator.StringToHash("Base Layer.SpeakingHappy");
		speakingUnhappyState = Animator.StringToHash("Base Layer.SpeakingUnhappy");
		touchingGroundBool = Animator.StringToHash("TouchingGround");
		runningBool = Animator.StringToHash("Running");
		singingBool = Animator.StringToHash("Singing");
		singingState = Animator.StringToHash("Base Layer.Singing");
		conductingBool = Animator.StringToHash("Conducting");
		conductingState = Animator.StringToHash("Base Layer.Conducting");
		delayingAnimationState = Animator.StringToHash("Base Layer.DelayingAnimation");
		startBool = Animator.StringToHash("Start");
	}
}

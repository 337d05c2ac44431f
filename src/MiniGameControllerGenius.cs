/*
 * Runs a repeat-the-sequence game over the selectable objects, each carrying a
 * GeniusElementInterface. GetMessagesFromSource picks a random list of element names and turns it
 * into object indexes. Update then steps through the pre-enunciate, enunciate, reproduction and
 * result states: during enunciation each element of the current sequence reacts in turn, and
 * during reproduction player clicks arrive through SetAsSelected. A correct round lengthens the
 * sequence by one until it exceeds the list, which completes the game and raises the difficulty; a
 * wrong round replays the same length. FeedInterfaceMessages shows the enunciated and reproduced
 * names, and outcomes pick branchingIds entries through the three branching indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MiniGameControllerGenius : MiniGameController {
	/// <summary>
	/// States in the order Update walks through them.
	/// </summary>
	public const int SMALLEST_GENIUS_STATE = 0;
	public const int GENIUS_STATE_PRE_ENUNCIATE = 0;
	public const int GENIUS_STATE_ENUNCIATE = 1;
	public const int GENIUS_STATE_REPRODUCTION = 2;
	public const int GENIUS_STATE_RESULT = 3;
	public const int BIGGEST_GENIUS_STATE = 3;
	public const int SMALLEST_GENIUS_DIFFICULTY = 0;
	public const int GENIUS_DIFFICULTY_EASY = 0;
	public const int GENIUS_DIFFICULTY_NORMAL = 1;
	public const int GENIUS_DIFFICULTY_HARD = 2;
	public const int BIGGEST_GENIUS_DIFFICULTY = 2;
	public const int MIN_MINIMUM_SEQUENCE = 2;
	public const float MIN_SECONDS_PRE_ENUNCIATE = 0.1f;
	public const float MIN_SECONDS_ELEMENT_TRANSFORMATION = 0.1f;
	public const float MIN_SECONDS_ELEMENT_EXTRA = 0.1f;
	public const float MIN_SECONDS_RESULT = 0.1f;
	/// <summary>
	/// Any maximumSequence of -1 or below means the name list is not cut short.
	/// </summary>
	public const int MAXIMUM_SEQUENCE_UNLIMITED = -1;

	// components references to supply in Unity interface
	public int minimumSequence;
	public int maximumSequence;
	public float secondsPreEnunciate;
	public float secondsElementTransformation;
	public float secondsElementExtra;
	public float secondsResult;
	public int branchingIndexFailure;
	public int branchingIndexPartialVictory;
	public int branchingIndexTotalVictory;
	public GameObject conductorObject;


	// state variables


	protected GeniusElementInterface[] geniusInterfaces = null;
	protected string enunciateDisplayLine = null;
	protected string reproductionDisplayLine = null;
	protected string[] enunciateOriginalNames = null;
	/// <summary>
	/// totalEnunciateIndexes holds the object index for each name of the picked list, with -1 where
	/// no element has that name. currentEnunciateIndexes holds its first currentSequenceSize
	/// entries for this round, and currentReproductionIndexes holds the player's clicks, with -1
	/// for slots still empty.
	/// </summary>
	protected int[] totalEnunciateIndexes = null;
	protected int[] currentEnunciateIndexes = null;
	protected int[] currentReproductionIndexes = null;
	protected int currentState = 0;
	/// <summary>
	/// Length of the sequence for the round, starting at minimumSequence and growing by one after
	/// each correct round.
	/// </summary>
	protected int currentSequenceSize = 0;
	protected bool currentResultCorrect = false;
	protected int currentDifficulty = 0;
	protected float secondsAtPreEnunciate = 0.0f;
	protected float secondsAtElementTransformation = 0.0f;
	protected float secondsAtElementExtra = 0.0f;
	/// <summary>
	/// Time slot of one enunciated element: transformation seconds plus extra seconds.
	/// </summary>
	protected float secondsAtElementTotal = 0.0f;
	protected float secondsAtResult = 0.0f;
	protected float elapsedSeconds = 0.0f;
	/// <summary>
	/// -1 when no enunciation is running, otherwise the position in currentEnunciateIndexes being
	/// shown.
	/// </summary>
	protected int enunciateElementIndex = -1;
	protected Animator conductorAnimator = null;
	protected HashIDs animationHash = null;

	protected bool conducting = false;


	// non-state variables


	protected override void Awake () {
		GameObject selectableObject = null;
		int numSelectables = 0;

		base.Awake ();
		// reinforce minimum sequence parameter
		if (minimumSequence < MIN_MINIMUM_SEQUENCE) {
			minimumSequence = MIN_MINIMUM_SEQUENCE;
		}
		// A limited maximum must exceed the minimum: with minimumSequence 3 and maximumSequence 3
		// or 2, maximumSequence becomes 4.
		if (maximumSequence > MAXIMUM_SEQUENCE_UNLIMITED) {
			if (maximumSequence <= minimumSequence) {
				maximumSequence = minimumSequence + 1;
			}
		}

		numSelectables = 0;
		geniusInterfaces = null;
		// geniusInterfaces mirrors selectableObjects position by position, with null where an
		// object or its component is missing, so an index into one is valid for the other.
		if (selectableObjects != null) {
			numSelectables = selectableObjects.Length;
			if (numSelectables > 0) {
				geniusInterfaces = new GeniusElementInterface[numSelectables];
				for (int i = 0; i < numSelectables; i++) {
					selectableObject = selectableObjects [i];
					if (selectableObject != null) {
						geniusInterfaces [i] = selectableObject.GetComponent<GeniusElementInterface> ();
					} else {
						geniusInterfaces[i] = null;
					}
				}
			}
		}
				
		// Difficulty is reset only here; later clears keep it.
		ClearState (true);

		if (conductorObject != null) {
			conductorAnimator = conductorObject.GetComponent<Animator> ();
		}
		animationHash = null;
		conducting = false;
	}

	/// <summary>
	/// Returns every round variable to its starting point, including the base's speechLineSets. It
	/// copies the inspector timings into working values raised to their minimums: for example,
	/// secondsElementTransformation 0 and secondsElementExtra 0.3 give 0.1 and 0.3, so each element
	/// lasts 0.4 seconds.
	/// </summary>
	protected virtual void ClearState (bool clearDifficulty) {
		enunciateDisplayLine = System.String.Empty;
		reproductionDisplayLine = System.String.Empty;
		speechLineSets = null;
		enunciateOriginalNames = null;
		totalEnunciateIndexes = null;
		currentEnunciateIndexes = null;
		currentReproductionIndexes = null;
		currentState = SMALLEST_GENIUS_STATE;
		currentSequenceSize = minimumSequence;
		currentResultCorrect = false;
		if (clearDifficulty) {
			currentDifficulty = SMALLEST_GENIUS_DIFFICULTY;
		}
		secondsAtPreEnunciate = secondsPreEnunciate;
		if (secondsAtPreEnunciate < MIN_SECONDS_PRE_ENUNCIATE) {
			secondsAtPreEnunciate = MIN_SECONDS_PRE_ENUNCIATE;
		}
		secondsAtElementTransformation = secondsElementTransformation;
		if (secondsAtElementTransformation < MIN_SECONDS_ELEMENT_TRANSFORMATION) {
			secondsAtElementTransformation = MIN_SECONDS_ELEMENT_TRANSFORMATION;
		}
		secondsAtElementExtra = secondsElementExtra;
		if (secondsAtElementExtra < MIN_SECONDS_ELEMENT_EXTRA) {
			secondsAtElementExtra = MIN_SECONDS_ELEMENT_EXTRA;
		}
		secondsAtElementTotal = secondsAtElementTransformation + secondsAtElementExtra;
		secondsAtResult = secondsResult;
		if (secondsAtResult < MIN_SECONDS_RESULT) {
			secondsAtResult = MIN_SECONDS_RESULT;
		}
		elapsedSeconds = 0.0f;
		enunciateElementIndex = -1;
	}

	/// <summary>
	/// HashIDs are fetched for the conductor only when it has an Animator, while each element
	/// interface always receives them; both need a game controller.
	/// </summary>
	public override void SetGameController (GameController newGameController) {
		base.SetGameController (newGameController);
		if (gameController != null) {
			if (conductorAnimator != null) {
				animationHash = gameController.GetHashIDs ();
			}
			if (geniusInterfaces != null) {
				for (int i = 0; i < geniusInterfaces.Length; i++) {
					if (geniusInterfaces [i] != null) {
						geniusInterfaces [i].SetHashIDs (gameController.GetHashIDs ());
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Always locks both materials in the base. When the base leaves the game initialized and
	/// running, a fresh round state is set up with the current difficulty kept, and the conductor
	/// starts its conducting animation.
	/// </summary>
	protected override void StartInteractions (bool lockHoveringMaterial = false, bool lockSelectionMaterial = false) {
		base.StartInteractions (true, true);

		if (initialized && (!stopped)) {
			ClearState (false);
			if ((conductorAnimator != null) && (animationHash != null)) {
				conducting = true;
				conductorAnimator.SetBool (animationHash.conductingBool, true);
			}
		}
	}

	/// <summary>
	/// The conducting animation is switched off only when the base has marked the game stopped.
	/// </summary>
	public override void CeaseInteractions () {
		base.CeaseInteractions ();

		if ((stopped) && (conducting)) {
			conducting = false;
			if ((conductorAnimator != null) && (animationHash != null)) {
				conductorAnimator.SetBool (animationHash.conductingBool, false);
			}
		}
	}

	/// <summary>
	/// Picks one name list at random; with maximumSequence 4 and a list of 6 names, only the first
	/// 4 are converted. Element names are upper-cased before comparison, so a listed name matches
	/// only if it is written in upper case. The round arrays are dropped so that
	/// FeedInterfaceMessages rebuilds them.
	/// </summary>
	protected override void GetMessagesFromSource () {
		int speechIndex = -1;
		int numElements = -1;

		base.GetMessagesFromSource ();

		if ((speechLineSets != null) && (speechLineSets.Length > 0)) {
			speechIndex = UnityEngine.Random.Range (0, speechLineSets.Length);
			enunciateOriginalNames = speechLineSets [speechIndex];
			if ((enunciateOriginalNames != null) && (enunciateOriginalNames.Length > 0)) {
				numElements = enunciateOriginalNames.Length;
				if (maximumSequence > MAXIMUM_SEQUENCE_UNLIMITED) {
					if (numElements > maximumSequence) {
						numElements = maximumSequence;
					}
				}
				totalEnunciateIndexes = new int[numElements];
				for (int enunciateIndex = 0; enunciateIndex < totalEnunciateIndexes.Length; enunciateIndex++) {
					Debug.Log ("Debug : MiniGameControllerGenius : enunciate name " + enunciateIndex + " = " + enunciateOriginalNames [enunciateIndex] + ".");
					totalEnunciateIndexes [enunciateIndex] = GetIndexFromName (enunciateOriginalNames [enunciateIndex]);
					Debug.Log ("Debug : MiniGameControllerGenius : enunciate index " + enunciateIndex + " = " + totalEnunciateIndexes [enunciateIndex] + ".");
				}
				currentEnunciateIndexes = null;
				currentReproductionIndexes = null;
			}
		}
	}
	
	/// <summary>
	/// Sends two lines to the interface: the enunciated names and the names reproduced so far. The
	/// sequence length used is the smaller of totalEnunciateIndexes.Length and currentSequenceSize,
	/// for example 3 when 5 names exist and the round size is 3.
	/// </summary>
	protected override void FeedInterfaceMessages () {
		string[] feedLines = null;
		string nextName = null;
		int numEnunciates = 0;
		int nextIndex = -1;
		bool isEmpty = false;

		if ((enunciateOriginalNames != null) && (totalEnunciateIndexes != null) && (miniGameInterface != null)) {
			numEnunciates = totalEnunciateIndexes.Length > currentSequenceSize ? currentSequenceSize : totalEnunciateIndexes.Length;
			// if enunciate lines are setup, just pass along
			if (enunciateDisplayLine == System.String.Empty) {
				// Only easy difficulty writes names into the display line. On other difficulties
				// the line stays empty, so this loop runs again on each call and rewrites
				// currentEnunciateIndexes with the same values. Unmatched names show as the text
				// returned for index -1.
				for (int i = 0; i < numEnunciates; i++) {
					if (currentDifficulty == GENIUS_DIFFICULTY_EASY) {
						if (enunciateOriginalNames.Length > i) {
							nextName = enunciateOriginalNames [i];
							if ((nextName == null) || (totalEnunciateIndexes [i] == -1)) {
								nextName = GetNameFromIndex (-1);
							}
							if (i == (numEnunciates - 1)) {
								enunciateDisplayLine = enunciateDisplayLine + nextName + ".";
							} else {
								enunciateDisplayLine = enunciateDisplayLine + nextName + ", ";
							}
						}
					}
					// The array is sized on first use in a round; Update nulls it after a correct
					// round so the longer size is taken.
					if (currentEnunciateIndexes == null) {
						currentEnunciateIndexes = new int[numEnunciates];
					}
					currentEnunciateIndexes [i] = totalEnunciateIndexes [i];
				}
			}
			// always clear and set fresh reproduction lines
			reproductionDisplayLine = System.String.Empty;
			for (int i = 0; i < numEnunciates; i++) {
				if (currentReproductionIndexes == null) {
					currentReproductionIndexes = new int[numEnunciates];
					for (int j = 0; j < numEnunciates; j++) {
						currentReproductionIndexes [j] = -1;
					}
				}
				// Appending stops at the first empty slot and never resumes, and each name except
				// the last is followed by a comma: with slots [2, -1, -1] the line is the name of
				// element 2 followed by ", ".
				nextIndex = currentReproductionIndexes [i];
				if (nextIndex == -1) {
					isEmpty = true;
				}
				if (!isEmpty) {
					if (i == (numEnunciates - 1)) {
						reproductionDisplayLine = reproductionDisplayLine + GetNameFromIndex (nextIndex) + ".";
					} else {
						reproductionDisplayLine = reproductionDisplayLine + GetNameFromIndex (nextIndex) + ", ";
					}
				}
			}
			feedLines = new string[2];
			feedLines[0] = enunciateDisplayLine;
			feedLines[1] = reproductionDisplayLine;

			miniGameInterface.SetSpeechMessage (feedLines, null);
			speechLineSetIndex = -1;
		}
		base.FeedInterfaceMessages ();
	}

	/// <summary>
	/// Returns the position of the first element whose name, upper-cased, equals elementName
	/// exactly, or -1 when none does or either input is null.
	/// </summary>
	protected virtual int GetIndexFromName (string elementName) {
		GeniusElementInterface geniusInterface = null;
		string interfaceName = null;

		if ((elementName != null) && (geniusInterfaces != null)) {
			for (int i = 0; i < geniusInterfaces.Length; i++) {
				geniusInterface = geniusInterfaces [i];
				if (geniusInterface != null) {
					interfaceName = geniusInterface.elementName;
					if (interfaceName != null) {
						interfaceName = interfaceName.ToUpper ();
						if (elementName == interfaceName) {
							return i;
						}
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Gives the upper-cased element name for a valid index, null when that element has no name,
	/// and the text "null" for -1, an out-of-range index or a missing element.
	/// </summary>
	protected virtual string GetNameFromIndex (int index) {
		GeniusElementInterface geniusInterface = null;
		string interfaceName = null;

		if ((geniusInterfaces != null) && (index > -1) && (index < geniusInterfaces.Length)) {
			geniusInterface = geniusInterfaces [index];
			if (geniusInterface != null) {
				interfaceName = geniusInterface.elementName;
				if (interfaceName != null) {
					interfaceName = interfaceName.ToUpper ();
				}
				return interfaceName;
			}
		}
		return "null";
	}
	
	/// <summary>
	/// Acts only during reproduction. A click fills the first empty slot; once all slots are full,
	/// further clicks are not recorded, but the element still reacts.
	/// </summary>
	public override void SetAsSelected (bool selected, int controllerIndex) {
		GeniusElementInterface geniusInterface = null;
		int enunciateIndex = -1, reproductionIndex = -1;
		bool foundInequality = false, foundTotalReproduction = true;

		if (currentState == GENIUS_STATE_REPRODUCTION) {
			if (currentReproductionIndexes != null) {
				for (int i = 0; i < currentReproductionIndexes.Length; i++) {
					if (currentReproductionIndexes [i] == -1) {
						currentReproductionIndexes [i] = controllerIndex;
						break;
					}
				}
			}

			if ((geniusInterfaces != null) && (controllerIndex > -1) && (controllerIndex < geniusInterfaces.Length)) {
				geniusInterface = geniusInterfaces [controllerIndex];
				if (geniusInterface != null) {
					geniusInterface.ReactToSelection (false, secondsAtElementTransformation);
				}
			}

			// A length mismatch returns before the interface is refreshed. Slots whose enunciated
			// index is -1 are not compared. The scan stops at the first empty slot, so a mismatch
			// before it is already known: with enunciated [1, 3, 0] and clicks [1, 2, -1], the
			// failure branch is set while the state stays in reproduction. A full set of clicks
			// moves to the result.
			if ((currentEnunciateIndexes != null) && (currentReproductionIndexes != null)) {
				if (currentEnunciateIndexes.Length != currentReproductionIndexes.Length) {
					return;
				}
				for (int i = 0; i < currentEnunciateIndexes.Length; i++) {
					enunciateIndex = currentEnunciateIndexes [i];
					if (enunciateIndex != -1) {
						reproductionIndex = currentReproductionIndexes [i];
						if (reproductionIndex != -1) {
							if (enunciateIndex != reproductionIndex) {
								foundInequality = true;
							}
						} else {
							foundTotalReproduction = false;
							break;
						}
					}
				}
				if (foundTotalReproduction) {
					SetupResultState (foundInequality);
				} else if (foundInequality) {
					if ((branchingIds != null) && (branchingIndexFailure > -1) && (branchingIndexFailure < branchingIds.Length)) {
						chosenBranchingId = branchingIds [branchingIndexFailure];
						branchingIdSet = true;
					}
				}
			}
			FeedInterfaceMessages ();
		}
	}

	/// <summary>
	/// Enters the result state, restarts its timer and picks a branching id. A wrong round selects
	/// the failure branch. A correct round at the full list length selects the partial victory
	/// branch below hard difficulty and the total victory branch at hard; for example, 4 names,
	/// sequence 4 and normal difficulty give partial victory. A correct shorter round leaves the
	/// branch unchanged, and out-of-range branching indexes select nothing.
	/// </summary>
	protected virtual void SetupResultState (bool foundInequality) {
		bool foundMaxSequence = false;

		currentState = GENIUS_STATE_RESULT;
		currentResultCorrect = !foundInequality;

		// if results are poor, select branch from failure
		if (branchingIds != null) {
			if (!currentResultCorrect) {
				if ((branchingIndexFailure > -1) && (branchingIndexFailure < branchingIds.Length)) {
					chosenBranchingId = branchingIds [branchingIndexFailure];
					branchingIdSet = true;
				}

			} else {
				// if perfect round and beat last difficulty, select branch according to difficulty
				if (totalEnunciateIndexes == null) {
					foundMaxSequence = true;
				} else {
					foundMaxSequence = (currentSequenceSize == totalEnunciateIndexes.Length);
				}
				if (foundMaxSequence) {
					if ((currentDifficulty < GENIUS_DIFFICULTY_HARD) && (branchingIndexPartialVictory > -1) && (branchingIndexPartialVictory < branchingIds.Length)) {
						chosenBranchingId = branchingIds [branchingIndexPartialVictory];
						branchingIdSet = true;
					}
					if ((currentDifficulty >= GENIUS_DIFFICULTY_HARD) && (branchingIndexTotalVictory > -1) && (branchingIndexTotalVictory < branchingIds.Length)) {
						chosenBranchingId = branchingIds [branchingIndexTotalVictory];
						branchingIdSet = true;
					}
				}
			}
		}
		elapsedSeconds = 0.0f;
	}
	
	protected override void Update () {
		int enunciateNumber = -1;
		GeniusElementInterface geniusInterface = null;
		bool needNewNumber = false;

		base.Update ();

		if (initialized && (!stopped)) {
			switch (currentState) {
			// Waits secondsAtPreEnunciate before the first enunciation and starts the conductor.
			case GENIUS_STATE_PRE_ENUNCIATE:
				elapsedSeconds += Time.deltaTime;
				if (elapsedSeconds >= secondsAtPreEnunciate) {
					currentState = GENIUS_STATE_ENUNCIATE;
					if ((conductorAnimator != null) && (animationHash != null)) {
						conducting = true;
						conductorAnimator.SetBool (animationHash.conductingBool, true);
					}
				}
				break;
			case GENIUS_STATE_ENUNCIATE:
				needNewNumber = false;
				// The first element is shown at once, and each later one after a full element
				// slot: with 3 elements and 0.7-second slots, they react at about 0, 0.7 and 1.4
				// seconds, and reproduction starts at about 2.1.
				if (enunciateElementIndex == -1) {
					elapsedSeconds = 0.0f;
					enunciateElementIndex = 0;
					needNewNumber = true;
				} else {
					elapsedSeconds += Time.deltaTime;
					if (elapsedSeconds >= secondsAtElementTotal) {
						elapsedSeconds = 0.0f;
						enunciateElementIndex++;
						needNewNumber = true;
					}
				}
				if (needNewNumber) {
					if ((currentEnunciateIndexes != null) && (geniusInterfaces != null)) {
						if (currentEnunciateIndexes.Length > enunciateElementIndex) {
							enunciateNumber = currentEnunciateIndexes [enunciateElementIndex];
							// A -1 index still uses its time slot, but nothing reacts. Hard
							// difficulty passes true to the element's reaction.
							if ((enunciateNumber > -1) && (geniusInterfaces.Length > enunciateNumber)) {
								geniusInterface = geniusInterfaces [enunciateNumber];
								if (geniusInterface != null) {
									geniusInterface.ReactToSelection (currentDifficulty == GENIUS_DIFFICULTY_HARD, secondsAtElementTransformation);
								}
							}
						} else {
							// Past the last element, play passes to the player and the conductor
							// stops.
							enunciateElementIndex = -1;
							currentState = GENIUS_STATE_REPRODUCTION;
							if (conducting) {
								conducting = false;
								if ((conductorAnimator != null) && (animationHash != null)) {
									conductorAnimator.SetBool (animationHash.conductingBool, false);
								}
							}
						}
					} else {
						// Without indexes or elements there is nothing to enunciate, so the round
						// is scored as correct.
						enunciateElementIndex = -1;
						SetupResultState (false);
					}
					FeedInterfaceMessages ();
				}
				break;
			case GENIUS_STATE_RESULT:
				elapsedSeconds += Time.deltaTime;
				// After secondsAtResult, a correct round grows the sequence and clears the
				// enunciate line and indexes so FeedInterfaceMessages rebuilds them at the new
				// length. Completion raises the difficulty, capped at hard. The clicks are cleared
				// in every case.
				if (elapsedSeconds >= secondsAtResult) {
					if (currentResultCorrect) {
						currentSequenceSize += 1;
						enunciateDisplayLine = System.String.Empty;
						currentEnunciateIndexes = null;
						completed = EvaluateCompletion ();
						if (completed) {
							currentDifficulty += 1;
							if (currentDifficulty > GENIUS_DIFFICULTY_HARD) {
								currentDifficulty = GENIUS_DIFFICULTY_HARD;
							}
						}
					}
					currentReproductionIndexes = null;
					// A finished game ceases and closes. Otherwise the next round goes straight to
					// enunciation without the pre-enunciate wait, repeating the same length after
					// a mistake.
					if (completed) {
						CeaseInteractions ();
						CloseInterface (false);
					} else {
						currentState = GENIUS_STATE_ENUNCIATE;
						if ((conductorAnimator != null) && (animationHash != null)) {
							conducting = true;
							conductorAnimator.SetBool (animationHash.conductingBool, true);
						}
						FeedInterfaceMessages ();
					}
				}
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Complete once the sequence has grown past the name list, for example size 5 with 4 names, or
	/// when no list was built.
	/// </summary>
	public override bool EvaluateCompletion () {
		if (totalEnunciateIndexes == null) {
			return true;
		}
		if (currentSequenceSize > totalEnunciateIndexes.Length) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The exit set is always 0. The status set follows the state: 0 for both enunciate states, 1
	/// for reproduction and 2 for result, falling back to 0 when fewer sets exist, and it stays -1
	/// when there are no status sets.
	/// </summary>
	protected override void ChooseCurrentMessageIndexes () {

		exitLineSetIndex = 0;

		statusLineSetIndex = -1;
		if (statusLineSets != null) {
			switch (currentState) {
			case GENIUS_STATE_PRE_ENUNCIATE:
			case GENIUS_STATE_ENUNCIATE:
				statusLineSetIndex = 0;
				break;
			case GENIUS_STATE_REPRODUCTION:
				if (statusLineSets.Length > 1) {
					statusLineSetIndex = 1;
				} else {
					statusLineSetIndex = 0;
				}
				break;
			case GENIUS_STATE_RESULT:
				if (statusLineSets.Length > 2) {
					statusLineSetIndex = 2;
				} else {
					statusLineSetIndex = 0;
				}
				break;
			default:
				break;
			}
		}
	}
}

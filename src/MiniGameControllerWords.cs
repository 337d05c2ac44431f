/*
 * Runs a word game: a sequence of words is drawn at random from the text database, and each word
 * is laid out as 3D text letters with some letters blanked. The blanked letters, plus random
 * filler letters, are attached to spinning rotators that can be selected. A per-frame state
 * machine in Update moves each word through four steps: loading, waiting for selections, playing
 * the word's audio and clearing. SetAsSelected and SetAsRotated feed that machine through the
 * shared flags foundAllLetters and everyRotationOver. GetMessagesFromSource must run before
 * FeedInterfaceMessages, because SetStageForWord reads the word list and the chosen sequence it
 * builds. When the last word ends, the difficulty counter rises by one and a partial or total
 * victory branch is chosen; only Awake resets that counter, so the hiding rule hardens across
 * successive runs of the same controller.
 */
using UnityEngine;

public class MiniGameControllerWords : MiniGameController
{

	// Constants
	public const int SMALLEST_WORDS_DIFFICULTY = 0;
	public const int WORDS_DIFFICULTY_EASY = 0;
	public const int WORDS_DIFFICULTY_NORMAL = 1;
	public const int WORDS_DIFFICULTY_HARD = 2;
	public const int BIGGEST_WORDS_DIFFICULTY = 2;

	/// <summary>
	/// States of the Update state machine, in the order each word passes through them;
	/// CLEARING_STAGE goes back to LOADING_LETTERS for the next word.
	/// </summary>
	public const int SMALLEST_WORDS_STATE = 0;
	public const int WORDS_STATE_LOADING_LETTERS = 0;
	public const int WORDS_STATE_WAITING_CHOICE = 1;
	public const int WORDS_STATE_READING_RESULT = 2;
	public const int WORDS_STATE_CLEARING_STAGE = 3;
	public const int BIGGEST_WORDS_STATE = 1;

	/// <summary>
	/// Factors applied to the model's local scale: BLOCKS for letters attached to rotators, DISPLAY
	/// for the letters and underlines of the word on show.
	/// </summary>
	public const float TEXT_MESH_RESIZE_BLOCKS = 0.4f;
	public const float TEXT_MESH_RESIZE_DISPLAY = 0.4f;

	/// <summary>
	/// LETTER_WIDTH spaces word letters along the reference's right axis; UNDERLINE_OFFSET is how
	/// far below each letter its underline sits.
	/// </summary>
	public const float LETTER_WIDTH = 1.2f;
	public const float UNDERLINE_OFFSET = 0.2f;

	/// <summary>
	/// Seconds to wait in READING_RESULT when no word clip can play, and the alpha added or removed
	/// per fade call, so a full fade between 0 and 1 takes 25 calls.
	/// </summary>
	public const float DEFAULT_RESULT_DURATION = 3.0f;
	public const float DEFAULT_LETTER_FADE_SPEED = 0.04f;

	
	// Public exposed variables
	public GameObject textMeshModel;
	/// <summary>
	/// Its transform gives the centre, orientation and axes of the word display.
	/// </summary>
	public GameObject lettersPositionReference;
	/// <summary>
	/// Its material texture is swapped to the current word's picture, and it fades in and out with
	/// the letters.
	/// </summary>
	public GameObject imagePanel;

	/// <summary>
	/// Indexed by the word's position in the database list, not by stage number.
	/// </summary>
	public Texture2D[] texturePerWord;


	/// <summary>
	/// Copied into wordSequenceSize in Awake, with a minimum of one.
	/// </summary>
	public int totalStages;

	/// <summary>
	/// Indexes into branchingIds; an index outside the array leaves the chosen branch unchanged.
	/// </summary>
	public int branchingIndexFailure;
	public int branchingIndexPartialVictory;
	public int branchingIndexTotalVictory;


	// Components in GameObjects
	protected RotatingElementInterface[] rotators;
	/// <summary>
	/// Per-rotator arrays are sized to selectableObjects in Awake and indexed by the position
	/// passed to each rotator in StartInteractions. This one is true from the moment
	/// LoadLetterAtRotator starts a spin until SetAsRotated clears it.
	/// </summary>
	protected bool[] rotationHappening;
	/// <summary>
	/// Set when a rotator is picked, so later picks of it are ignored until LoadLetterAtRotator
	/// reloads it with enableSelection.
	/// </summary>
	protected bool[] rotatorSelected;
	/// <summary>
	/// True once no rotator is spinning; cleared whenever a spin starts.
	/// </summary>
	protected bool everyRotationOver;
	/// <summary>
	/// Objects currently attached at each rotator's front and rear, kept so the next load on that
	/// face, or a clear, can destroy them.
	/// </summary>
	protected GameObject[] letterObjectsFront;
	protected GameObject[] letterObjectsRear;
	/// <summary>
	/// Rear text holds the candidate letter that SetAsSelected compares; front text holds the
	/// feedback mark.
	/// </summary>
	protected TextMesh[] letterComponentsFront;
	protected TextMesh[] letterComponentsRear;


	// Local storage variables
	protected string[] totalLettersList;

	protected int currentDifficulty;
	protected int currentState;


	/// <summary>
	/// Filled once; entry k is the first string of database message k, and totalWordsSounds is
	/// indexed the same way.
	/// </summary>
	protected int totalWords;
	protected string[] totalWordsList;
	protected AudioClip[] totalWordsSounds;

	/// <summary>
	/// chosenWordIndexes is a fixed-length draw of word indexes without repeats, where -1 means the
	/// word pool ran out; wordIndexesIndex is the stage being played.
	/// </summary>
	protected int wordSequenceSize;
	protected int currentWordIndex;
	protected int[] chosenWordIndexes;
	protected int wordIndexesIndex;

	/// <summary>
	/// Positions hidden in the current word and the letters at those positions, as parallel arrays.
	/// </summary>
	protected int[] missingLetterIndexes;
	protected string[] missingLetters;

	/// <summary>
	/// For each hidden letter, the rotator carrying it, or -1 when the rotators ran out;
	/// missingLetterFound and foundAllLetters track progress on the current word.
	/// </summary>
	protected int[] letterToRotatorIndexes;
	protected bool[] missingLetterFound;
	protected bool foundAllLetters;


	protected Transform positionReference;
	/// <summary>
	/// One string per character of the trimmed word, with one text object and one underline object
	/// per character, in word order.
	/// </summary>
	protected string[] wordLetters;
	protected GameObject[] wordLetterObjects;
	protected TextMesh[] wordLetterComponents;
	protected GameObject[] wordLetterObjectsUnderline;
	protected TextMesh[] wordLetterComponentsUnderline;


	/// <summary>
	/// resultElapsed at -1 marks that the fallback wait has not started.
	/// </summary>
	protected float resultDuration;
	protected float resultElapsed;
	protected float fadeSpeed;


	/// <summary>
	/// AudioSource on this object that plays the word's clip; playedWordSound stays true from the
	/// start of the clip until it is seen stopped.
	/// </summary>
	protected AudioSource wordSoundSource;

	protected bool playedWordSound;


	// Initialization code

	protected override void Awake()
	{
		GameObject target = null;
		int totalRotators = 0;
		RotatingElementInterface rotator = null;
		Color colorTmp = Color.clear;
		Renderer rendererTmp = null;

		// The base class runs first; selectableObjects, read below, is its field.
		base.Awake();

		rotators = null;
		rotationHappening = null;
		rotatorSelected = null;
		everyRotationOver = false;
		letterObjectsFront = null;
		letterObjectsRear = null;

		// One rotator slot per selectable object; a null object leaves a null slot, and later
		// loops skip null slots.
		if(selectableObjects != null)
		{
			totalRotators = selectableObjects.Length;
			if(totalRotators > 0)
			{
				rotators = new RotatingElementInterface[totalRotators];
				rotationHappening = new bool[totalRotators];
				rotatorSelected = new bool[totalRotators];
				letterObjectsFront = new GameObject[totalRotators];
				letterObjectsRear = new GameObject[totalRotators];
				letterComponentsFront = new TextMesh[totalRotators];
				letterComponentsRear = new TextMesh[totalRotators];
				for(int i = 0; i < totalRotators; i++)
				{
					target = selectableObjects[i];
					if(target != null)
					{
						rotator = target.GetComponent<RotatingElementInterface>();
						rotators[i] = rotator;
					}
					else
					{
						rotators[i] = null;
					}
					rotationHappening[i] = false;
					rotatorSelected[i] = false;
					letterObjectsFront[i] = null;
					letterObjectsRear[i] = null;
					letterComponentsFront[i] = null;
					letterComponentsRear[i] = null;
				}
			}
		}

		totalLettersList = null;

		currentDifficulty = SMALLEST_WORDS_DIFFICULTY;
		currentState = SMALLEST_WORDS_STATE;

		totalWords = 0;
		totalWordsList = null;
		totalWordsSounds = null;

		// A zero or negative totalStages still plays one word.
		wordSequenceSize = totalStages;
		if(wordSequenceSize < 1)
		{
			wordSequenceSize = 1;
		}
		currentWordIndex = -1;
		chosenWordIndexes = null;
		wordIndexesIndex = -1;

		missingLetterIndexes = null;
		missingLetters = null;

		letterToRotatorIndexes = null;
		missingLetterFound = null;
		foundAllLetters = false;

		positionReference = null;
		if(lettersPositionReference != null)
		{
			positionReference = lettersPositionReference.transform;
		}
		wordLetters = null;
		wordLetterObjects = null;
		wordLetterComponents = null;
		wordLetterObjectsUnderline = null;
		wordLetterComponentsUnderline = null;

		resultDuration = DEFAULT_RESULT_DURATION;
		resultElapsed = -1.0f;
		fadeSpeed = DEFAULT_LETTER_FADE_SPEED;

		wordSoundSource = GetComponent<AudioSource>();
		playedWordSound = false;

		InitializeTotalLetters();

		// Hide the picture until the first word fades in.
		if(imagePanel != null)
		{
			rendererTmp = imagePanel.GetComponent<Renderer>();
			if(rendererTmp != null)
			{
				colorTmp = rendererTmp.material.color;
				colorTmp.a = 0.0f;
				rendererTmp.material.color = colorTmp;
			}
		}
	}
	/// <summary>
	/// Both material locks are forced on, whatever the arguments. Each rotator then learns this
	/// controller and its own index. The failure branch is preset, so it stays chosen unless the
	/// final-word step in Update replaces it, and the state machine restarts at loading.
	/// </summary>
	protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
	{
		RotatingElementInterface rotator = null;

		base.StartInteractions(true, true);

		if(rotators != null)
		{
			for(int i = 0; i < rotators.Length; i++)
			{
				rotator = rotators[i];
				if(rotator != null)
				{
					rotator.SetMiniGameController(this, i);
				}
			}
		}

		if(branchingIds != null && branchingIndexFailure > -1 && branchingIndexFailure < branchingIds.Length)
		{
			chosenBranchingId = branchingIds[branchingIndexFailure];
			branchingIdSet = true;
		}

		currentState = WORDS_STATE_LOADING_LETTERS;
	}
	/// <summary>
	/// Also removes the word display and the rotator letters at once, without fading.
	/// </summary>
	public override void CeaseInteractions()
	{
		base.CeaseInteractions();

		ClearStageFromWord(true);
	}


	// Data updating

	protected override void GetMessagesFromSource()
	{
		TextDatabase textDatabase = null;
		string[][] wordMessages = null;
		string[] wordMessagesPair = null;
		base.GetMessagesFromSource();
		// The word list is loaded only on the first call, but ChooseWords below draws a new
		// sequence on every call; only the first string of each message array is used as the word.
		if(totalWordsList == null)
		{
			textDatabase = TextDatabase.GetInstance();
			if(textDatabase != null)
			{
				wordMessages = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
				if(wordMessages != null)
				{
					totalWords = wordMessages.Length;
					if(totalWords > 0)
					{
						totalWordsSounds = textDatabase.GetSounds(TextDatabase.ELEMENT_DIALOGUE);
						totalWordsList = new string[totalWords];
						for(int k = 0; k < totalWords; k++)
						{
							totalWordsList[k] = null;
							wordMessagesPair = wordMessages[k];
							if(wordMessagesPair != null && wordMessagesPair.Length > 0)
							{
								totalWordsList[k] = wordMessagesPair[0];
							}
						}
					}
				}
			}
		}
		ChooseWords();
	}
	/// <summary>
	/// SetStageForWord runs before the base call, so the word, its hidden letters and the rotator
	/// spins are set up before the interface is fed.
	/// </summary>
	protected override void FeedInterfaceMessages()
	{
		SetStageForWord();
		base.FeedInterfaceMessages();
	}

	protected override void ChooseCurrentMessageIndexes()
	{
		// Status and exit lines always use message set 0.
		statusLineSetIndex = 0;
		exitLineSetIndex = 0;
	}

	protected override void OpenInterface()
	{
		base.OpenInterface();
		if(miniGameInterface != null)
		{
			miniGameInterface.PlayStatusAudio(0.4f);
		}
	}

	/// <summary>
	/// Draws wordSequenceSize distinct indexes: each pick takes a random slot from the remaining
	/// pool, then rebuilds the pool without it. Example: 3 words and 5 stages give something like
	/// [2, 0, 1, -1, -1], because the pool becomes null after the last word and every later slot
	/// gets -1. With no word list, every slot is -1. Finally wordIndexesIndex is reset to the first
	/// stage.
	/// </summary>
	protected virtual void ChooseWords()
	{
		int[] indexesToChooseFrom = null;
		int[] indexesPool = null;
		int selectedIndex = -1;
		int selectedCounter = 0;
		chosenWordIndexes = null;
		chosenWordIndexes = new int[wordSequenceSize];
		if(totalWordsList != null)
		{
			indexesToChooseFrom = new int[totalWords];
			for(int k = 0; k < totalWords; k++)
			{
				indexesToChooseFrom[k] = k;
			}
		}
		for(int i = 0; i < chosenWordIndexes.Length; i++)
		{
			if(indexesToChooseFrom == null)
			{
				chosenWordIndexes[i] = -1;
			}
			else
			{
				Debug.Log("Debug : MiniGameControllerWords : indexesToChooseFrom = " + UsefulFunctions.ArrayToStringInt(", ", indexesToChooseFrom) + ".");
				selectedCounter = indexesToChooseFrom.Length;
				selectedIndex = Random.Range(0, selectedCounter);
				chosenWordIndexes[i] = indexesToChooseFrom[selectedIndex];
				// Entries before selectedIndex keep their place and later ones shift down by one,
				// so only the picked entry is dropped.
				if(selectedCounter > 1)
				{
					indexesPool = new int[selectedCounter - 1];
					for(int j = 0; j < indexesPool.Length; j++)
					{
						if(j < selectedIndex)
						{
							indexesPool[j] = indexesToChooseFrom[j];
						}
						else
						{
							indexesPool[j] = indexesToChooseFrom[j + 1];
						}
					}
					indexesToChooseFrom = indexesPool;
					indexesPool = null;
				}
				else
				{
					indexesToChooseFrom = null;
				}
			}
		}
		Debug.Log("Debug : MiniGameControllerWords : chosenWordIndexes = " + UsefulFunctions.ArrayToStringInt(", ", chosenWordIndexes) + ".");
		wordIndexesIndex = 0;
	}

	/// <summary>
	/// Builds the current stage. It reads the word at chosenWordIndexes[wordIndexesIndex], splits
	/// it into one-character strings and creates the display. It then picks hidden positions by
	/// difficulty, blanks them, spreads the hidden letters over distinct random rotators and gives
	/// the other rotators random filler letters. Every rotator load spins, so the loading state
	/// waits for all spins before fading in. A null, blank or out-of-range word leaves everything
	/// unchanged.
	/// </summary>
	protected virtual void SetStageForWord()
	{
		string word = null;
		bool validWord = false;
		int totalHiddenLetters = 0;
		int[] indexesToChooseFrom = null;
		int[] indexesPool = null;
		int selectedIndex = -1;
		int selectedCounter = 0;
		string randomLetter = null;
		if(totalWordsList != null && chosenWordIndexes != null && wordIndexesIndex > -1 && wordIndexesIndex < chosenWordIndexes.Length)
		{
			currentWordIndex = chosenWordIndexes[wordIndexesIndex];
			if(currentWordIndex > -1 && currentWordIndex < totalWordsList.Length)
			{
				word = totalWordsList[currentWordIndex];
				if(word != null)
				{
					// Trim removes only outer whitespace; inner spaces become letters of their
					// own.
					word = word.Trim();
					if(word != string.Empty)
					{
						validWord = true;
					}
				}
			}
		}

		if(validWord)
		{
			wordLetters = new string[word.Length];
			for(int k = 0; k < wordLetters.Length; k++)
			{
				wordLetters[k] = word[k].ToString();
				Debug.Log("Debug : MiniGameControllerWords : letter " + k + " = \"" + wordLetters[k] + "\".");
			}
			// CreateWordDisplay writes every letter; UpdateWordDisplay below blanks the hidden
			// ones once they are known, while all text is still transparent.
			CreateWordDisplay();
			missingLetterIndexes = null;
			missingLetters = null;
			letterToRotatorIndexes = null;
			missingLetterFound = null;
			foundAllLetters = false;
			switch(currentDifficulty)
			{
			// Easy always hides the first letter.
			case WORDS_DIFFICULTY_EASY:
				missingLetterIndexes = new int[1];
				missingLetterIndexes[0] = 0;
				break;
			case WORDS_DIFFICULTY_NORMAL:
				missingLetterIndexes = new int[1];
				if(word.Length > 1)
				{
					// Random.Range with ints excludes the upper bound, so normal hides one of
					// positions 1 to Length-1 and never the first letter of a longer word; a
					// one-letter word hides position 0.
					missingLetterIndexes[0] = Random.Range(1, word.Length);
				}
				else
				{
					missingLetterIndexes[0] = 0;
				}
				break;
			case WORDS_DIFFICULTY_HARD:
				if(word.Length < 2)
				{
					missingLetterIndexes = new int[1];
					missingLetterIndexes[0] = 0;
				}
				else
				{
					// Hard hides between 2 and all letters: a 5-letter word gives Range(2, 6), so
					// 2 to 5 hidden positions, drawn without repeats from a shrinking pool. At
					// most word.Length positions are drawn, so the pool is never read after it is
					// used up.
					totalHiddenLetters = Random.Range(2, word.Length + 1);
					Debug.Log("Debug : MiniGameControllerWords : total missing letters = " + totalHiddenLetters + ".");
					missingLetterIndexes = new int[totalHiddenLetters];
					indexesToChooseFrom = new int[word.Length];
					for(int k = 0; k < indexesToChooseFrom.Length; k++)
					{
						indexesToChooseFrom[k] = k;
					}
					for(int k = 0; k < totalHiddenLetters; k++)
					{
						selectedCounter = indexesToChooseFrom.Length;
						selectedIndex = Random.Range(0, selectedCounter);
						missingLetterIndexes[k] = indexesToChooseFrom[selectedIndex];
						if(selectedCounter - 1 > 0)
						{
							indexesPool = new int[selectedCounter - 1];
							for(int j = 0; j < indexesPool.Length; j++)
							{
								if(j < selectedIndex)
								{
									indexesPool[j] = indexesToChooseFrom[j];
								}
								else
								{
									indexesPool[j] = indexesToChooseFrom[j + 1];
								}
							}
							indexesToChooseFrom = indexesPool;
							indexesPool = null;
						}
					}
				}
				break;
			}
			if(missingLetterIndexes != null)
			{
				// Each hidden letter starts unfound and without a rotator.
				missingLetters = new string[missingLetterIndexes.Length];
				letterToRotatorIndexes = new int[missingLetterIndexes.Length];
				missingLetterFound = new bool[missingLetterIndexes.Length];
				for(int k = 0; k < missingLetters.Length; k++)
				{
					missingLetters[k] = wordLetters[missingLetterIndexes[k]];
					letterToRotatorIndexes[k] = -1;
					missingLetterFound[k] = false;
				}
				Debug.Log("Debug : MiniGameControllerWords : missing letter indexes = " + UsefulFunctions.ArrayToStringInt(", ", missingLetterIndexes) + ".");
				Debug.Log("Debug : MiniGameControllerWords : missing letters = " + UsefulFunctions.ArrayToStringString(", ", missingLetters) + ".");
				UpdateWordDisplay();
				// With fewer rotators than hidden letters, the loop breaks when the pool empties.
				// Example: 3 rotators and 4 hidden letters leave the fourth letter at rotator -1;
				// it cannot be found, and the all-found check in SetAsSelected skips it.
				if(rotators != null && rotators.Length > 0)
				{
					indexesToChooseFrom = new int[rotators.Length];
					for(int i = 0; i < indexesToChooseFrom.Length; i++)
					{
						indexesToChooseFrom[i] = i;
					}
					for(int k = 0; k < missingLetters.Length; k++)
					{
						selectedCounter = indexesToChooseFrom.Length;
						selectedIndex = Random.Range(0, selectedCounter);
						// Hidden letters go on the rear face, with a spin and with selection
						// enabled.
						LoadLetterAtRotator(indexesToChooseFrom[selectedIndex], missingLetters[k], false, true, true);
						letterToRotatorIndexes[k] = indexesToChooseFrom[selectedIndex];
						if(selectedCounter - 1 > 0)
						{
							indexesPool = new int[selectedCounter - 1];
							for(int j = 0; j < indexesPool.Length; j++)
							{
								if(j < selectedIndex)
								{
									indexesPool[j] = indexesToChooseFrom[j];
								}
								else
								{
									indexesPool[j] = indexesToChooseFrom[j + 1];
								}
							}
							indexesToChooseFrom = indexesPool;
							indexesPool = null;
						}
						else
						{
							indexesToChooseFrom = null;
							break;
						}
					}
					// Leftover rotators get a random A–Z filler, or "?" when the pool is empty. A
					// filler can equal a hidden letter, and picking it then counts as a find,
					// because SetAsSelected matches by text.
					if(indexesToChooseFrom != null)
					{
						for(int k = 0; k < indexesToChooseFrom.Length; k++)
						{
							randomLetter = "?";
							if(totalLettersList != null && totalLettersList.Length > 0)
							{
								randomLetter = totalLettersList[Random.Range(0, totalLettersList.Length)];
							}
							LoadLetterAtRotator(indexesToChooseFrom[k], randomLetter, false, true, true);
						}
					}
				}
			}
		}
	}


	// Actions

	protected virtual void CreateWordDisplay()
	{
		int totalLetters = 0;
		float wordMiddleIndex = 0.0f;
		Vector3 lettersMiddlePosition = Vector3.zero;
		Vector3 letterEdgedPosition = Vector3.zero;
		Vector3 letterUnderlinePosition = Vector3.zero;
		GameObject objectTmp = null;
		TextMesh textTmp = null;
		Vector3 scaleTmp = Vector3.zero;
		Vector3 eulerTmp = Vector3.zero;
		bool hasPosition = false;
		Color colorTmp = Color.clear;
		int imageIndex = -1;
		Texture2D imageTmp = null;
		Renderer rendererTmp = null;

		// Builds only when no display exists, so DestroyWordDisplay must run between words.
		// wordMiddleIndex is half the span in letter steps: 5 letters give 2, 4 letters give 1.5.
		// Letter 0 sits at +middle*LETTER_WIDTH along the reference's right, and each next letter
		// one width further toward -right, so the word is centred on the reference. For 4 letters
		// the offsets are +1.8, +0.6, -0.6 and -1.8.
		if(wordLetters != null && textMeshModel != null && positionReference != null && wordLetterObjects == null && wordLetterComponents == null)
		{
			totalLetters = wordLetters.Length;
			if(totalLetters > 0)
			{
				if(totalLetters % 2 == 1)
				{
					wordMiddleIndex = totalLetters / 2;
				}
				else
				{
					wordMiddleIndex = (totalLetters / 2) - 0.5f;
				}
				lettersMiddlePosition = positionReference.position + (positionReference.right * (wordMiddleIndex * LETTER_WIDTH));
				wordLetterObjects = new GameObject[totalLetters];
				wordLetterObjectsUnderline = new GameObject[totalLetters];
				wordLetterComponents = new TextMesh[totalLetters];
				wordLetterComponentsUnderline = new TextMesh[totalLetters];
				for(int i = 0; i < wordLetterObjects.Length; i++)
				{
					letterEdgedPosition = lettersMiddlePosition + ((-1.0f * positionReference.right) * (i * LETTER_WIDTH));
					objectTmp = Instantiate(textMeshModel, letterEdgedPosition, positionReference.rotation) as GameObject;
					wordLetterObjects[i] = objectTmp;
					scaleTmp = objectTmp.transform.localScale;
					scaleTmp *= TEXT_MESH_RESIZE_DISPLAY;
					objectTmp.transform.localScale = scaleTmp;
					eulerTmp = objectTmp.transform.eulerAngles;
					// Letters are turned half a turn about y relative to the reference; underlines
					// are not.
					eulerTmp.y += 180.0f;
					objectTmp.transform.eulerAngles = eulerTmp;
					textTmp = objectTmp.GetComponent<TextMesh>();
					wordLetterComponents[i] = textTmp;
					if(textTmp != null)
					{
						textTmp.text = wordLetters[i];
						colorTmp = textTmp.color;
						colorTmp.a = 0.0f;
						textTmp.color = colorTmp;
					}
					// The underline is a "_" text placed one UNDERLINE_OFFSET below its letter
					// along -up; like the letter, it starts at alpha 0 for the fade-in.
					letterUnderlinePosition = letterEdgedPosition + ((-1.0f * positionReference.up) * UNDERLINE_OFFSET);
					objectTmp = Instantiate(textMeshModel, letterUnderlinePosition, positionReference.rotation) as GameObject;
					wordLetterObjectsUnderline[i] = objectTmp;
					scaleTmp = objectTmp.transform.localScale;
					scaleTmp *= TEXT_MESH_RESIZE_DISPLAY;
					objectTmp.transform.localScale = scaleTmp;
					textTmp = objectTmp.GetComponent<TextMesh>();
					wordLetterComponentsUnderline[i] = textTmp;
					if(textTmp != null)
					{
						textTmp.text = "_";
						colorTmp = textTmp.color;
						colorTmp.a = 0.0f;
						textTmp.color = colorTmp;
					}
				}
			}
		}

		if(imagePanel != null && texturePerWord != null)
		{
			// The picture is chosen by database word index, so texturePerWord must follow the
			// database order; it is set transparent so it fades in with the letters.
			imageIndex = currentWordIndex;
			if(imageIndex > -1 && imageIndex < texturePerWord.Length)
			{
				imageTmp = texturePerWord[imageIndex];
				if(imageTmp != null)
				{
					rendererTmp = imagePanel.GetComponent<Renderer>();
					if(rendererTmp != null)
					{
						rendererTmp.material.SetTexture("_MainTex", imageTmp);
						colorTmp = rendererTmp.material.color;
						colorTmp.a = 0.0f;
						rendererTmp.material.color = colorTmp;
					}
				}
			}
		}
	}

	/// <summary>
	/// Called once per frame from the loading state. It raises the alpha of letters, underlines and
	/// picture by fadeSpeed and returns true only when every one has reached 1; from 0 at 0.04 that
	/// takes 25 calls. A missing part counts as done.
	/// </summary>
	protected virtual bool FadeInWordDisplay()
	{
		TextMesh textTmp = null;
		Color colorTmp = Color.clear;
		bool noFadeLeft1 = true;
		bool noFadeLeft2 = true;
		bool noFadeLeft3 = true;
		Renderer rendererTmp = null;

		if(wordLetterComponents != null)
		{
			for(int i = 0; i < wordLetterComponents.Length; i++)
			{
				textTmp = wordLetterComponents[i];
				if(textTmp != null)
				{
					colorTmp = textTmp.color;
					colorTmp.a += fadeSpeed;
					if(colorTmp.a < 1.0f)
					{
						noFadeLeft1 = false;
					}
					textTmp.color = colorTmp;
				}
			}
		}

		if(wordLetterComponentsUnderline != null)
		{
			for(int i = 0; i < wordLetterComponentsUnderline.Length; i++)
			{
				textTmp = wordLetterComponentsUnderline[i];
				if(textTmp != null)
				{
					colorTmp = textTmp.color;
					colorTmp.a += fadeSpeed;
					if(colorTmp.a < 1.0f)
					{
						noFadeLeft2 = false;
					}
					textTmp.color = colorTmp;
				}
			}
		}

		if(imagePanel != null)
		{
			rendererTmp = imagePanel.GetComponent<Renderer>();
			if(rendererTmp != null)
			{
				colorTmp = rendererTmp.material.color;
				colorTmp.a += fadeSpeed;
				if(colorTmp.a < 1.0f)
				{
					noFadeLeft3 = false;
				}
				rendererTmp.material.color = colorTmp;
			}
		}

		return (noFadeLeft1 && noFadeLeft2 && noFadeLeft3);
	}

	/// <summary>
	/// Drops component references and destroys the letter and underline objects, leaving all four
	/// arrays null so CreateWordDisplay can build the next word.
	/// </summary>
	protected virtual void DestroyWordDisplay()
	{
		GameObject target = null;
		if(wordLetterComponents != null)
		{
			for(int i = 0; i < wordLetterComponents.Length; i++)
			{
				wordLetterComponents[i] = null;
			}
			wordLetterComponents = null;
		}
		if(wordLetterComponentsUnderline != null)
		{
			for(int i = 0; i < wordLetterComponentsUnderline.Length; i++)
			{
				wordLetterComponentsUnderline[i] = null;
			}
			wordLetterComponentsUnderline = null;
		}
		if(wordLetterObjects != null)
		{
			for(int i = 0; i < wordLetterObjects.Length; i++)
			{
				target = wordLetterObjects[i];
				if(target != null)
				{
					Destroy(target);
					wordLetterObjects[i] = null;
				}
			}
			wordLetterObjects = null;
		}
		if(wordLetterObjectsUnderline != null)
		{
			for(int i = 0; i < wordLetterObjectsUnderline.Length; i++)
			{
				target = wordLetterObjectsUnderline[i];
				if(target != null)
				{
					Destroy(target);
					wordLetterObjectsUnderline[i] = null;
				}
			}
			wordLetterObjectsUnderline = null;
		}
	}

	/// <summary>
	/// Each hidden position shows its letter once missingLetterFound marks it, and empty text until
	/// then; positions that are not hidden keep the text CreateWordDisplay gave them.
	/// </summary>
	protected virtual void UpdateWordDisplay()
	{
		int missingLetterIndex = -1;
		TextMesh textTmp = null;
		bool applicable = false;
		if(wordLetterComponents != null && missingLetterIndexes != null)
		{
			for(int i = 0; i < missingLetterIndexes.Length; i++)
			{
				missingLetterIndex = missingLetterIndexes[i];
				if(missingLetterIndex > -1 && missingLetterIndex < wordLetterComponents.Length)
				{
					textTmp = wordLetterComponents[missingLetterIndex];
					if(textTmp != null)
					{
						applicable = true;
						if(missingLetterFound != null && missingLetters != null && missingLetterFound.Length > i && missingLetters.Length > i)
						{
							applicable = missingLetterFound[i];
						}
						if(applicable)
						{
							textTmp.text = missingLetters[i];
						}
						else
						{
							textTmp.text = string.Empty;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Accepted only in WAITING_CHOICE, and a rotator already picked is ignored. Its rear text is
	/// compared with the hidden letters, and the first equal letter not yet found is marked, so a
	/// letter hidden twice needs two matching picks. foundAllLetters is then recomputed over
	/// letters that own a rotator. The front face gets ":D" or ":/" with a spin that clears
	/// everyRotationOver, so the waiting state moves on only after that spin ends; selection stays
	/// disabled.
	/// </summary>
	public override void SetAsSelected(bool selected, int controllerIndex)
	{
		string textTmp = null;
		TextMesh textComponentTmp = null;
		bool success = false;
		int rotatorIndex = -1;

		if(currentState == WORDS_STATE_WAITING_CHOICE && rotators != null)
		{
			Debug.Log("Debug : MiniGameControllerWords : setting as selected rotator " + controllerIndex + ".");
			if(controllerIndex > -1 && controllerIndex < rotators.Length)
			{

				if(rotatorSelected != null && rotatorSelected.Length > controllerIndex)
				{
					if(rotatorSelected[controllerIndex])
					{
						return;
					}
					rotatorSelected[controllerIndex] = true;
				}

				if(missingLetterFound != null)
				{
					if(missingLetters != null)
					{
						textTmp = null;
						if(letterComponentsRear != null && letterComponentsRear.Length > controllerIndex)
						{
							textComponentTmp = letterComponentsRear[controllerIndex];
							if(textComponentTmp != null)
							{
								textTmp = textComponentTmp.text;
							}
						}
						if(textTmp != null)
						{
							for(int i = 0; i < missingLetters.Length; i++)
							{
								if(textTmp == missingLetters[i])
								{
									if(missingLetterFound.Length > i && !missingLetterFound[i])
									{
										missingLetterFound[i] = true;
										success = true;
										break;
									}
								}
							}
						}
					}
					if(success)
					{
						if(letterToRotatorIndexes != null)
						{
							// Starts true and turns false at the first unfound letter that has a
							// rotator; letters left at -1 cannot block completion.
							foundAllLetters = true;
							for(int i = 0; i < letterToRotatorIndexes.Length; i++)
							{
								rotatorIndex = letterToRotatorIndexes[i];
								if(rotatorIndex != -1 && missingLetterFound.Length > i && !missingLetterFound[i])
								{
									foundAllLetters = false;
									break;
								}
							}
						}
						LoadLetterAtRotator(controllerIndex, ":D", true, true, false);
					}
					else
					{
						LoadLetterAtRotator(controllerIndex, ":/", true, true, false);
					}
				}

			}
		}
		else
		{
			Debug.Log("Debug : MiniGameControllerWords : could not select rotator " + controllerIndex + ".");
		}
	}

	/// <summary>
	/// Clears this rotator's spin flag and refreshes the word, so a found letter appears once its
	/// feedback spin ends. everyRotationOver becomes true when no flag remains set. An out-of-range
	/// index skips the clear but still rechecks all flags.
	/// </summary>
	public override void SetAsRotated(int controllerIndex)
	{
		bool waiting = false;

		if(rotationHappening != null)
		{
			if(controllerIndex > -1 && controllerIndex < rotationHappening.Length)
			{
				rotationHappening[controllerIndex] = false;
				UpdateWordDisplay();
			}

			for(int i = 0; i < rotationHappening.Length; i++)
			{
				if(rotationHappening[i])
				{
					waiting = true;
					break;
				}
			}
			if(!waiting)
			{
				everyRotationOver = true;
			}
		}
	}

	/// <summary>
	/// Called each frame from the clearing state, and once with immediately from CeaseInteractions.
	/// It lowers the alpha of word letters, underlines, picture and rotator letters by fadeSpeed. A
	/// text whose alpha would reach 0 or below keeps its last value and counts as finished. Word
	/// objects are destroyed when all three word parts finish; rotators are reset when both rotator
	/// faces finish.
	/// </summary>
	protected virtual bool ClearStageFromWord(bool immediately = false)
	{
		TextMesh textTmp = null;
		Color colorTmp = Color.clear;
		bool noFadeLeft1 = true;
		bool noFadeLeft2 = true;
		bool noFadeLeft3 = true;
		bool finish1 = true;
		bool finish2 = true;
		bool finish3 = true;
		Renderer rendererTmp = null;

		if(wordLetterComponents != null)
		{
			for(int i = 0; i < wordLetterComponents.Length; i++)
			{
				textTmp = wordLetterComponents[i];
				if(textTmp != null)
				{
					colorTmp = textTmp.color;
					colorTmp.a -= fadeSpeed;
					if(colorTmp.a > 0.0f)
					{
						finish1 = false;
						textTmp.color = colorTmp;
					}
				}
			}
		}

		if(wordLetterComponentsUnderline != null)
		{
			for(int i = 0; i < wordLetterComponentsUnderline.Length; i++)
			{
				textTmp = wordLetterComponentsUnderline[i];
				if(textTmp != null)
				{
					colorTmp = textTmp.color;
					colorTmp.a -= fadeSpeed;
					if(colorTmp.a > 0.0f)
					{
						finish2 = false;
						textTmp.color = colorTmp;
					}
				}
			}
		}

		if(imagePanel != null)
		{
			rendererTmp = imagePanel.GetComponent<Renderer>();
			if(rendererTmp != null)
			{
				colorTmp = rendererTmp.material.color;
				if(!immediately)
				{
					colorTmp.a -= fadeSpeed;
				}
				else
				{
					colorTmp.a = 0.0f;
				}
				if(colorTmp.a > 0.0f)
				{
					finish3 = false;
				}
				rendererTmp.material.color = colorTmp;
			}
		}

		// && binds tighter than ||, so immediately alone forces destruction even while letters are
		// still visible.
		if(finish1 && finish2 && finish3 || immediately)
		{
			DestroyWordDisplay();
		}


		if(letterComponentsFront != null)
		{
			for(int i = 0; i < letterComponentsFront.Length; i++)
			{
				textTmp = letterComponentsFront[i];
				if(textTmp != null)
				{
					colorTmp = textTmp.color;
					colorTmp.a -= fadeSpeed;
					if(colorTmp.a > 0.0f)
					{
						noFadeLeft1 = false;
						textTmp.color = colorTmp;
					}
				}
			}
		}
		if(letterComponentsRear != null)
		{
			for(int i = 0; i < letterComponentsRear.Length; i++)
			{
				textTmp = letterComponentsRear[i];
				if(textTmp != null)
				{
					colorTmp = textTmp.color;
					colorTmp.a -= fadeSpeed;
					if(colorTmp.a > 0.0f)
					{
						noFadeLeft2 = false;
						textTmp.color = colorTmp;
					}
				}
			}
		}
		if(rotators != null)
		{
			if(noFadeLeft1 && noFadeLeft2 || immediately)
			{
				for(int i = 0; i < rotators.Length; i++)
				{
					ClearRotator(i);
				}
			}
		}

		// True when letters, underlines and both rotator faces are done, or at once with
		// immediately; the picture's fade is not part of the result. From alpha 1 at 0.04 per
		// frame this takes about 25 frames.
		if(finish1 && finish2 && noFadeLeft1 && noFadeLeft2 || immediately)
		{
			return true;
		}
		else
		{
			return false;
		}
	}


	// Processing code

	protected override void Update()
	{
		bool finalWord = false;
		AudioClip wordAudio = null;

		base.Update();

		// The state machine advances only after base initialization and while not stopped.
		if(initialized && !stopped)
		{
			switch(currentState)
			{
			case WORDS_STATE_LOADING_LETTERS:
				// Letters fade in only after every initial spin has ended.
				if(everyRotationOver)
				{
					if(FadeInWordDisplay())
					{
						currentState = WORDS_STATE_WAITING_CHOICE;
					}
				}
				break;
			case WORDS_STATE_WAITING_CHOICE:
				// Needs every reachable letter found and the last feedback spin finished.
				if(foundAllLetters)
				{
					if(everyRotationOver)
					{
						currentState = WORDS_STATE_READING_RESULT;
					}
				}
				break;
			case WORDS_STATE_READING_RESULT:
				// Plays the word's clip once. If there is no source, no clip or no valid index, it
				// waits resultDuration seconds counted with deltaTime instead: the first frame
				// turns the -1 sentinel into 0, and later frames add time until the limit.
				if(!playedWordSound)
				{
					if(wordSoundSource != null && totalWordsSounds != null)
					{
						if(currentWordIndex > -1 && currentWordIndex < totalWordsSounds.Length)
						{
							wordAudio = totalWordsSounds[currentWordIndex];
							if(wordAudio != null)
							{
								if(wordSoundSource.isPlaying)
								{
									wordSoundSource.Stop();
								}
								wordSoundSource.clip = wordAudio;
								Debug.Log("Debug : MiniGameControllerWords : word audio clip reproduction started.");
								wordSoundSource.Play();

								playedWordSound = true;
							}
						}
					}

					if(!playedWordSound)
					{
						Debug.Log("Debug : MiniGameControllerWords : since there is no way to play sound, we wait a little.");
						if(resultElapsed == -1.0f)
						{
							resultElapsed = 0.0f;
							resultDuration = DEFAULT_RESULT_DURATION;
						}
						else
						{
							resultElapsed += Time.deltaTime;
							if(resultElapsed >= resultDuration)
							{
								resultElapsed = -1.0f;
								currentState = WORDS_STATE_CLEARING_STAGE;
							}
						}
					}
				}
				else if(wordSoundSource != null && !wordSoundSource.isPlaying)
				{
					// The clip has stopped; the flag is reset so the next word's clip can play.
					Debug.Log("Debug : MiniGameControllerWords : word audio clip reproduction finished.");
					playedWordSound = false;

					currentState = WORDS_STATE_CLEARING_STAGE;
				}
				break;
			case WORDS_STATE_CLEARING_STAGE:
				// Once clearing finishes, the next stage is tried; running past the sequence, or
				// reaching a -1 entry, ends the run.
				if(ClearStageFromWord(false))
				{
					wordIndexesIndex++;
					if(chosenWordIndexes != null)
					{
						if(wordIndexesIndex < 0 || wordIndexesIndex >= chosenWordIndexes.Length)
						{
							finalWord = true;
						}
						else if(chosenWordIndexes[wordIndexesIndex] == -1)
						{
							finalWord = true;
						}
						else
						{
							// The state is set before FeedInterfaceMessages, so the spins that
							// SetStageForWord starts are waited for in the loading state.
							currentState = WORDS_STATE_LOADING_LETTERS;
							FeedInterfaceMessages();
						}
					}
					else
					{
						finalWord = true;
					}
					if(finalWord)
					{
						// Example: a first run ends on easy, difficulty becomes 1 and the partial
						// branch is chosen; a run ending on hard makes it 3 and chooses total
						// victory. CeaseInteractions then clears everything before the interface
						// closes.
						currentDifficulty++;
						if(currentDifficulty > WORDS_DIFFICULTY_HARD)
						{
							if(branchingIds != null)
							{
								if(branchingIndexTotalVictory > -1 && branchingIndexTotalVictory < branchingIds.Length)
								{
									chosenBranchingId = branchingIds[branchingIndexTotalVictory];
									branchingIdSet = true;
								}
							}
						}
						else
						{
							if(branchingIds != null)
							{
								if(branchingIndexPartialVictory > -1 && branchingIndexPartialVictory < branchingIds.Length)
								{
									chosenBranchingId = branchingIds[branchingIndexPartialVictory];
									branchingIdSet = true;
								}
							}
						}
						CeaseInteractions();
						CloseInterface(false);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Creates a fresh letter object on every call, scaled by TEXT_MESH_RESIZE_BLOCKS and turned
	/// like the host selectable object. With front, the object is turned half a turn about its own
	/// up and recorded as the front text; otherwise it goes on the rear. The object previously
	/// recorded on that face is destroyed after the rotator abandons its attachment. spin marks the
	/// rotator as rotating, clears everyRotationOver and turns it 180 degrees; enableSelection lets
	/// it be picked again.
	/// </summary>
	protected virtual void LoadLetterAtRotator(int rotatorIndex, string letter, bool front, bool spin, bool enableSelection)
	{
		RotatingElementInterface rotator = null;
		GameObject newObject = null;
		TextMesh textTmp = null;
		GameObject previousObject = null;
		Vector3 scaleTmp = Vector3.zero;
		GameObject hostObject = null;

		if(rotators != null && textMeshModel != null && rotatorIndex > -1 && rotatorIndex < rotators.Length)
		{
			rotator = rotators[rotatorIndex];
			if(rotator != null)
			{
				newObject = Instantiate(textMeshModel, Vector3.zero, Quaternion.identity) as GameObject;
				scaleTmp = newObject.transform.localScale;
				scaleTmp *= TEXT_MESH_RESIZE_BLOCKS;
				newObject.transform.localScale = scaleTmp;
				textTmp = newObject.GetComponent<TextMesh>();
				if(textTmp != null)
				{
					textTmp.text = letter;
				}
				if(selectableObjects != null && rotatorIndex < selectableObjects.Length)
				{
					hostObject = selectableObjects[rotatorIndex];
					newObject.transform.rotation = hostObject.transform.rotation;
				}
				if(front)
				{
					newObject.transform.RotateAround(newObject.transform.position, newObject.transform.up, 180.0f);
					rotator.AbandonFrontAttachment();
					if(letterComponentsFront != null && letterComponentsFront.Length > rotatorIndex)
					{
						letterComponentsFront[rotatorIndex] = textTmp;
					}
					if(letterObjectsFront != null && letterObjectsFront.Length > rotatorIndex)
					{
						previousObject = letterObjectsFront[rotatorIndex];
						if(previousObject != null)
						{
							Destroy(previousObject);
							previousObject = null;
						}

						letterObjectsFront[rotatorIndex] = newObject;
					}
					rotator.AttachAtFront(newObject);
				}
				else
				{
					rotator.AbandonRearAttachment();
					if(letterComponentsRear != null && letterComponentsRear.Length > rotatorIndex)
					{
						letterComponentsRear[rotatorIndex] = textTmp;
					}
					if(letterObjectsRear != null && letterObjectsRear.Length > rotatorIndex)
					{
						previousObject = letterObjectsRear[rotatorIndex];
						if(previousObject != null)
						{
							Destroy(previousObject);
							previousObject = null;
						}

						letterObjectsRear[rotatorIndex] = newObject;
					}
					rotator.AttachAtRear(newObject);
				}
				if(spin)
				{
					if(rotationHappening != null && rotationHappening.Length > rotatorIndex)
					{
						rotationHappening[rotatorIndex] = true;
						everyRotationOver = false;
					}
					rotator.Rotate(180.0f, false, false);
				}

				if(enableSelection)
				{
					if(rotatorSelected != null && rotatorSelected.Length > rotatorIndex)
					{
						rotatorSelected[rotatorIndex] = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets the rotator and destroys the letters on both faces, nulling their references so later
	/// fades and loads skip this rotator.
	/// </summary>
	protected virtual void ClearRotator(int rotatorIndex)
	{
		RotatingElementInterface rotator = null;
		GameObject target = null;
		if(rotators != null && rotatorIndex > -1 && rotatorIndex < rotators.Length)
		{
			rotator = rotators[rotatorIndex];
			if(rotator != null)
			{
				rotator.Reset();
				if(letterComponentsFront != null && letterComponentsFront.Length > rotatorIndex)
				{
					letterComponentsFront[rotatorIndex] = null;
				}
				if(letterObjectsFront != null && letterObjectsFront.Length > rotatorIndex)
				{
					target = letterObjectsFront[rotatorIndex];
					if(target != null)
					{
						Destroy(target);
						target = null;
					}

					letterObjectsFront[rotatorIndex] = null;
				}
				if(letterComponentsRear != null && letterComponentsRear.Length > rotatorIndex)
				{
					letterComponentsRear[rotatorIndex] = null;
				}
				if(letterObjectsRear != null && letterObjectsRear.Length > rotatorIndex)
				{
					target = letterObjectsRear[rotatorIndex];
					if(target != null)
					{
						Destroy(target);
						target = null;
					}

					letterObjectsRear[rotatorIndex] = null;
				}
			}
		}
	}


	// Status code

	public override bool EvaluateCompletion()
	{
		// Reports completion only once difficulty has passed HARD, which happens when a run on
		// hard ends. It then clamps difficulty back to HARD and returns true when the sequence is
		// used up or stopped at a -1 entry; a null sequence also counts as complete. Example:
		// after a hard run, difficulty 3 with wordIndexesIndex equal to the sequence length gives
		// true and leaves difficulty at 2.
		if(currentDifficulty <= WORDS_DIFFICULTY_HARD)
		{
			return false;
		}
		currentDifficulty = WORDS_DIFFICULTY_HARD;
		if(chosenWordIndexes != null)
		{
			if(wordIndexesIndex < 0 || wordIndexesIndex >= chosenWordIndexes.Length)
			{
				return true;
			}
			if(chosenWordIndexes[wordIndexesIndex] == -1)
			{
				return true;
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	// Miscelaneous methods

	protected virtual void InitializeTotalLetters()
	{
		// Fills the filler pool with the 26 uppercase Latin letters on the first call only; later
		// calls keep the existing pool.
		if(totalLettersList == null)
		{
			totalLettersList = new string[26];
			totalLettersList[0] = "A";
			totalLettersList[1] = "B";
			totalLettersList[2] = "C";
			totalLettersList[3] = "D";
			totalLettersList[4] = "E";
			totalLettersList[5] = "F";
			totalLettersList[6] = "G";
			totalLettersList[7] = "H";
			totalLettersList[8] = "I";
			totalLettersList[9] = "J";
			totalLettersList[10] = "K";
			totalLettersList[11] = "L";
			totalLettersList[12] = "M";
			totalLettersList[13] = "N";
			totalLettersList[14] = "O";
			totalLettersList[15] = "P";
			totalLettersList[16] = "Q";
			totalLettersList[17] = "R";
			totalLettersList[18] = "S";
			totalLettersList[19] = "T";
			totalLettersList[20] = "U";
			totalLettersList[21] = "V";
			totalLettersList[22] = "W";
			totalLettersList[23] = "X";
			totalLettersList[24] = "Y";
			totalLettersList[25] = "Z";
		}
	}
}

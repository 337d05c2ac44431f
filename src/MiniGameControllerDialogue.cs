/*
 * Shows a menu of dialogue options loaded once from the TextDatabase and ends on the first valid
 * choice. GetMessagesFromSource loads the option texts, sounds and illustrations.
 * FeedInterfaceMessages adds one menu item per option after the base messages. SetChosenIndex
 * plays a sound, picks the branching id by option position and closes the interface, and
 * EvaluateCompletion then compares that choice with rightOptionIndex.
 */
using UnityEngine;

// MiniGameControllerDialogue manages a dialogue-type mini-game with only interface selections, no object selection.

public class MiniGameControllerDialogue : MiniGameController
{
	// Public variables.
		public int rightOptionIndex = -1;
		/// <summary>
		/// Played for a wrong answer, or for the right one when correctAnswerSound is null.
		/// </summary>
		public AudioClip anyAnswerSound = null;
		public AudioClip correctAnswerSound = null;
	
	// Private variables.
		private int chosenOptionIndex = -1;
		/// <summary>
		/// Stays null until loaded; the null check in GetMessagesFromSource makes loading happen
		/// only once.
		/// </summary>
		private string[][] optionLineSets = null;
		private AudioClip[] optionSounds = null;
		private Texture2D[] optionIllustrations = null;
	
	// Initialization and destruction.
		protected override void Awake()
		{
			base.Awake ();
			chosenOptionIndex = -1;
			optionLineSets = null;
			optionSounds = null;
			optionIllustrations = null;
		}
	
	// Attributes management.
		protected override MiniGameInterface GetInterfaceComponent()
		{
			if (miniGameInterfaceObject != null)
			{
				// The interface object must carry a MiniGameInterfaceMenu; otherwise the result is
				// null.
				return (miniGameInterfaceObject.GetComponent<MiniGameInterfaceMenu>());
			}
			return (null);
		}
		
	// Messages from source.
		protected override void GetMessagesFromSource()
		{
			TextDatabase textDatabase = null;			
			base.GetMessagesFromSource ();
			textDatabase = TextDatabase.GetInstance();
			if ((textDatabase != null) && (optionLineSets == null))
			{
				optionLineSets = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE); // Only the options.
				optionSounds = textDatabase.GetSounds(TextDatabase.ELEMENT_DIALOGUE);
				optionIllustrations = textDatabase.GetIllustrations();
			}
		}
	
	// Messages to target.
		protected override void FeedInterfaceMessages()
		{
			string[] currentOption = null;
			AudioClip optionSound = null;
			Texture2D optionIllustration = null;
			base.FeedInterfaceMessages();
			if (miniGameInterface != null)
			{
				if (optionLineSets != null)
				{
					for (int index = 0; index < optionLineSets.Length; index++)
					{
						currentOption = optionLineSets[index];
						optionSound = null;
						// Sounds and illustrations are matched to options by position, and a
						// missing entry gives null.
						if (optionSounds != null && index < optionSounds.Length)
						{
							optionSound = optionSounds[index];
						}
						optionIllustration = null;
						if (optionIllustrations != null && index < optionIllustrations.Length)
						{
							optionIllustration = optionIllustrations[index];
						}
						miniGameInterface.AddMenuItem(currentOption, optionSound, optionIllustration, Color.black, true);
					}
				}
				miniGameInterface.SetClosureWithChoice(true);
			}
		}
		public override void SetChosenIndex(int menuItemIndex)
		{
			AudioClip selectedOptionAudio = null;
			// An out-of-range index is ignored, and the menu stays open.
			if (optionLineSets != null && menuItemIndex > -1 && menuItemIndex < optionLineSets.Length)
			{
				chosenOptionIndex = menuItemIndex;
				// With rightOptionIndex 2, choosing 2 plays correctAnswerSound, or anyAnswerSound
				// if that is null. Choosing 0 plays anyAnswerSound.
				if (chosenOptionIndex == rightOptionIndex)
				{
                    selectedOptionAudio = correctAnswerSound;
				}
                if (selectedOptionAudio == null)
                {
                    selectedOptionAudio = anyAnswerSound;
                }
                PlayAudioClip(selectedOptionAudio);
                // Option i selects branchingIds[i]. Without enough ids, no branching id is set.
                if ((branchingIds != null) && (chosenOptionIndex < branchingIds.Length))
				{
					chosenBranchingId = branchingIds[chosenOptionIndex];
					branchingIdSet = true;
				}
				CeaseInteractions();
				CloseInterface();
			}
		}
		public override bool EvaluateCompletion()
		{
			// A rightOptionIndex of -1 never completes, because the chosen index must differ from
			// -1.
			return ((chosenOptionIndex != -1) && (chosenOptionIndex == rightOptionIndex));
		}
}

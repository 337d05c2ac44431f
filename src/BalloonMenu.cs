/*
 * Manages a set of balloon items spawned from one model. Items are added one at a time before the
 * menu opens, then opened together, driven by mouse clicks or by up, down and right directions,
 * and closed either gradually or at once. Item GameObjects and their BalloonMenuItem components
 * are kept in two parallel arrays, where slot i of each refers to the same item. A choice is
 * recorded as an index that the caller reads and clears through HasChosenIndex and
 * DropChosenIndex. Every frame, Update checks whether all items have finished; if so it destroys
 * them, marks the menu finished and allows a new round of AddItem calls.
 */
using UnityEngine;



public class BalloonMenu : MonoBehaviour {
	// MEMBERS.
	public GameObject menuItemModel;

	/// <summary>
	/// Parallel with itemComponents: both grow together in AddItem and are nulled together in
	/// FinishMenu.
	/// </summary>
	private GameObject[] itemObjects;
	private BalloonMenuItem[] itemComponents;
	/// <summary>
	/// Cursor for directional navigation; it is -1 until the first item is added, then wraps within
	/// the item range.
	/// </summary>
	private int currentIndex;
	/// <summary>
	/// Index of the last accepted choice, or -1 when no choice is pending.
	/// </summary>
	private int chosenIndex;
	/// <summary>
	/// Set once opening has started on at least one item; it blocks further AddItem and repeated
	/// StartMenuOpening calls until FinishMenu clears it.
	/// </summary>
	private bool initialized;
	private bool finished;
	private bool hidden;
	/// <summary>
	/// When true, clicks hand the item's audio clip to the caller through GetExposedAudioClip
	/// instead of playing it, and a directional choice starts closing the menu.
	/// </summary>
	private bool closeWithChoice;
	private AudioClip exposedAudioClip;



	// METHODS.
	// Resetting values of this menu.
	void Awake()
	{
		itemObjects = null;
		itemComponents = null;
		currentIndex = -1;
		chosenIndex = -1;
		initialized = false;
		finished = false;
		hidden = false;
		closeWithChoice = false;
		exposedAudioClip = null;
	}


	// ADDERS.
	public void AddItem(BalloonMenuItemInfo itemProperties)
	{
		// Items can only be added before opening, and null info is ignored.
		if(!initialized && itemProperties != null)
		{
			GameObject[] tmpObjects = null;
			BalloonMenuItem[] tmpItems = null;
			BalloonMenuItem tmpItem = null;
			int tmpLength = 0;

			if(itemObjects == null)
			{
				// The first item also puts the directional cursor on index 0.
				tmpLength = 1;
				currentIndex = 0;
			}
			else
			{
				tmpLength = itemObjects.Length + 1;
			}
			// The arrays grow by one through a copy: with 2 items the new arrays have length 3,
			// slots 0 and 1 are copied and slot 2 receives the new instance.
			tmpObjects = new GameObject[tmpLength];
			tmpItems = new BalloonMenuItem[tmpLength];

			for(int i=0;i<tmpLength-1;i++)
			{
				tmpObjects[i] = itemObjects[i];
				tmpItems[i] = itemComponents[i];
			}

			tmpObjects[tmpLength-1] = Instantiate(menuItemModel, Vector3.zero, Quaternion.identity) as GameObject;
			// If the model lacks a BalloonMenuItem, the object is still stored but its component
			// slot stays null, and every loop over itemComponents skips it.
			tmpItem = tmpObjects[tmpLength-1].GetComponent<BalloonMenuItem>();
			if(tmpItem != null)
			{
				// SetBalloonProperties must run before SetInnerTextureProperties, which reads the
				// content anchor and balloon height it computes.
				tmpItem.SetBalloonProperties(itemProperties.GetBalloonAnchorRates(), itemProperties.GetBalloonWidthRate(), itemProperties.GetBalloonHeightRate(), itemProperties.GetBalloonColor());
				tmpItem.SetInnerTextureProperties(itemProperties.GetInnerTexture(), itemProperties.GetInnerTextureWidthRate(), itemProperties.GetInnerTextureHeightRate(), itemProperties.GetContentHorizontalAlignment(), itemProperties.GetInnerTextureColor(), itemProperties.GetShowInnerTexture());
				tmpItem.SetLines(itemProperties.GetTextLines(), itemProperties.GetTextFontSize(), itemProperties.GetAudioClip());
			}
			tmpItems[tmpLength-1] = tmpItem;

			itemObjects = tmpObjects;
			itemComponents = tmpItems;
			tmpObjects = null;
			tmpItems = null;
			finished = false;
			// Adding an item discards any pending choice.
			DropChosenIndex();
		}
	}



	// SETTERS.
	public void SetClosureWithChoice(bool newClosure)
	{
		closeWithChoice = newClosure;
	}


	// INITIATION METHODS.
	public void StartMenuOpening()
	{
		if(!initialized && itemComponents != null)
		{
			BalloonMenuItem tmpItem = null;
			int tmpLength = 0;
			int i = 0;

			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpItem = itemComponents[i];
				if(tmpItem != null)
				{
					tmpItem.StartBalloonOpening();
					// Set only when a non-null item exists, so a menu whose items all lack the
					// component stays open to AddItem.
					initialized = true;
				}
			}
		}
	}



	// MODIFIERS.
	public void HideItems()
	{
		if(!hidden && itemComponents != null)
		{
			BalloonMenuItem tmpItem = null;
			int tmpLength = 0;
			int i = 0;

			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpItem = itemComponents[i];
				if(tmpItem != null)
				{
					tmpItem.Hide();
				}
			}
			hidden = true;
		}
	}

	public void ShowItems()
	{
		if(hidden && itemComponents != null)
		{
			BalloonMenuItem tmpItem = null;
			int tmpLength = 0;
			int i = 0;

			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpItem = itemComponents[i];
				if(tmpItem != null)
				{
					tmpItem.Show();
				}
			}
			hidden = false;
		}
	}



	// INTERACTIONS.
	// Following mouse position and potential button press.
	// Getting balloon item currently overlapped by a mouse pointer.
	private BalloonMenuItem GetMouseOverItem(out int index)
	{
		BalloonMenuItem tmpItem = null;
		int tmpLength = 0;
		int i = 0;

		// Items are scanned from index 0, so when several overlap the mouse the lowest index wins;
		// index stays -1 when nothing is hit.
		index = -1;
		if(itemComponents != null)
		{
			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpItem = itemComponents[i];
				if(tmpItem != null)
				{
					if(tmpItem.ContainsMouse())
					{
						index = i;
						return tmpItem;
					}
				}
			}
		}
		return null;
	}

	// Testing click on a balloon item.
	public bool ReactToSingleClick()
	{
		BalloonMenuItem tmpItem = null;
		int tmpIndex = -2;

		if(hidden)
			return false;

		tmpItem = GetMouseOverItem(out tmpIndex);
		if(tmpItem != null)
		{
			// Without closeWithChoice the clicked item's clip plays immediately; with it, the clip
			// is only stored for the caller.
			if(!closeWithChoice)
			{
				tmpItem.PlayAudioClip(0f);
			}
			else
			{
				exposedAudioClip = tmpItem.GetAudioClip();
			}
			if(tmpItem.ReactToChoice())
			{
				chosenIndex = tmpIndex;
			}
			// Returns true whenever an item is under the mouse, even if ReactToChoice refused it,
			// so the click counts as handled; chosenIndex changes only on acceptance.
			return true;
		}
		return false;
	}

	// Testing double click on a balloon item.
	public bool ReactToDoubleClick()
	{
		BalloonMenuItem tmpItem = null;
		int tmpIndex = -2;

		if(hidden)
			return false;

		tmpItem = GetMouseOverItem(out tmpIndex);
		if(tmpItem != null)
		{
			// Unlike a single click, a double click plays no audio and reports true only when the
			// choice is accepted.
			if(tmpItem.ReactToChoice())
			{
				chosenIndex = tmpIndex;
				return true;
			}
		}
		return false;
	}


	// CLOSERS.
	public void CloseItems(bool immediately = false)
	{
		if(itemComponents != null)
		{
			BalloonMenuItem tmpItem = null;
			int tmpLength = 0;
			int i = 0;

			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpItem = itemComponents[i];
				if(tmpItem != null)
				{
					if(immediately)
					{
						tmpItem.AbortBalloon();
					}
					else
					{
						tmpItem.StartBalloonClosure();
					}
				}
			}
		}
		// Immediate closure aborts every item and tears the menu down in the same call; gradual
		// closure leaves the teardown to TryToClear once the items finish.
		if(immediately)
		{
			FinishMenu();
		}
	}



	// CHOOSERS.
	public bool HasChosenIndex()
	{
		if(chosenIndex != -1)
			return true;
		return false;
	}

	public int DropChosenIndex()
	{
		int outIndex = 0;

		// Returns the pending index and resets it to -1: after item 2 is chosen it returns 2 and
		// HasChosenIndex then reports false; with nothing chosen it returns -1.
		outIndex = chosenIndex;
		chosenIndex = -1;
		return outIndex;
	}

	// Testing directional choice on balloon items.
	public bool ReactToDirections(bool pressedUp, bool pressedDown, bool pressedRight)
	{
		BalloonMenuItem tmpItem = null;

		if(hidden)
			return false;

		if(itemComponents != null)
		{
			// When several directions are pressed in one call, up takes precedence over down, and
			// down over right.
			if(pressedUp)
			{
				currentIndex--;
				// The cursor wraps: with 3 items, up from 0 goes to 2, and down from 2 goes back
				// to 0.
				if(currentIndex < 0)
				{
					currentIndex = itemComponents.Length - 1;
				}
				Debug.Log("Debug : BalloonMenu : changed current index through directions to " + currentIndex + ".");
				return true;
			}
			else if(pressedDown)
			{
				currentIndex++;
				if(currentIndex >= itemComponents.Length)
				{
					currentIndex = 0;
				}
				Debug.Log("Debug : BalloonMenu : changed current index through directions to " + currentIndex + ".");
				return true;
			}
			else if(pressedRight)
			{
				// Right confirms the item under the cursor, and the call returns false if that
				// item refuses the choice.
				if(currentIndex > -1 && currentIndex < itemComponents.Length)
				{
					tmpItem = itemComponents[currentIndex];
					if(tmpItem != null)
					{
						if(tmpItem.ReactToChoice())
						{
							chosenIndex = currentIndex;
							Debug.Log("Debug : BalloonMenu : chose item " + chosenIndex + " through directions.");
							// Only a directional choice starts closure here; clicks leave closing
							// to the caller.
							if(closeWithChoice)
							{
								CloseItems();
							}
							return true;
						}
					}
				}
			}
		}
		return false;
	}



	// UPDATE.
	void Update()
	{
		// Polled every frame so the menu cleans itself up once all items have finished.
		TryToClear();
	}



	// FINISH.
	public void TryToClear()
	{
		BalloonMenuItem tmpItem = null;
		bool foundAny = false;
		bool foundUnfinished = false;
		int tmpLength = 0;
		int i = 0;

		// foundAny keeps a menu with no items, or with only null slots, from being finished; the
		// scan stops at the first unfinished item.
		if(itemComponents != null)
		{
			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpItem = itemComponents[i];
				if(tmpItem != null)
				{
					foundAny = true;
					if(!tmpItem.CurrentlyFinished())
					{
						foundUnfinished = true;
						break;
					}
				}
			}
		}
		if(foundAny && !foundUnfinished)
		{
			FinishMenu();
		}
	}

	private void FinishMenu()
	{
		GameObject tmpObject = null;
		int tmpLength = 0;
		int i = 0;

		// Destroys all item objects and resets state so the same menu can be filled and opened
		// again; currentIndex is reset by the next first AddItem, while chosenIndex is kept so a
		// choice made before closing can still be read.
		if(itemComponents != null)
		{
			tmpLength = itemComponents.Length;
			for(i=0;i<tmpLength;i++)
			{
				itemComponents[i] = null;
			}
		}
		if(itemObjects != null)
		{
			tmpLength = itemObjects.Length;
			for(i=0;i<tmpLength;i++)
			{
				tmpObject = itemObjects[i];
				if(tmpObject != null)
				{
					Destroy(tmpObject);
					itemObjects[i] = null;
				}
			}
		}
		itemComponents = null;
		itemObjects = null;
		finished = true;
		initialized = false;
		hidden = false;
	}



	// STATUS REPORTERS.
	public bool CurrentlyFinished()
	{
		return finished;
	}



	// INVERTORS.
	public void AddSelectionMarker(int itemIndex)
	{
		BalloonMenuItem tmpItem = null;

		if(itemComponents != null)
		{
			// Out-of-range indices are ignored.
			if(itemIndex > -1 && itemIndex < itemComponents.Length)
			{
				tmpItem = itemComponents[itemIndex];
				tmpItem.AddSelectionMarker();
			}
		}
	}

	public void RemoveSelectionMarker(int itemIndex)
	{
		BalloonMenuItem tmpItem = null;

		if(itemComponents != null)
		{
			if(itemIndex > -1 && itemIndex < itemComponents.Length)
			{
				tmpItem = itemComponents[itemIndex];
				tmpItem.RemoveSelectionMarker();
			}
		}
	}



	// EXPOSERS.
	public AudioClip GetExposedAudioClip()
	{
		// Holds the clip of the last clicked item while closeWithChoice is on; neither FinishMenu
		// nor this getter clears it.
		return exposedAudioClip;
	}
}

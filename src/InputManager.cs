using UnityEngine;

/// <summary>
/// Routes each frame's input to the first registered interface that takes it and passes the rest to
/// the player. A setter given null removes that interface from the chain.
/// </summary>
public class InputManager : MonoBehaviour
{
	public const float DOUBLE_CLICK_TIME = 0.4f; // in seconds
	
	private PlayerController playerController;
	private BalloonDialogue balloonDialogue;
	private BalloonMenu balloonMenu;
	private ItemTransactionInterface itemInterface;
	private MiniGameInterface miniGameInterface;
	private float axisHorizontal;
	private float axisVertical;
	
	private bool waitingSecondClick;
	private float totalClickTime;
	private float elapsedClickTime;
	
	// METHODS
	
	// vital
	void Awake()
	{
		playerController = null;
		balloonDialogue = null;
		balloonMenu = null;
		itemInterface = null;
		miniGameInterface = null;
		axisHorizontal = 0.0f;
		axisVertical = 0.0f;
		
		waitingSecondClick = false;
		totalClickTime = DOUBLE_CLICK_TIME;
		elapsedClickTime = 0.0f;
	}
	
	// public general use
	public void SetPlayerController(PlayerController pc)
	{
		playerController = pc;
	}
	
	public void SetBalloonDialogue(BalloonDialogue bd)
	{
		balloonDialogue = bd;
	}
	
	public void SetBalloonMenu(BalloonMenu bm)
	{
		balloonMenu = bm;
	}
	
	public void SetItemTransactionInterface(ItemTransactionInterface iti)
	{
		itemInterface = iti;
	}
	
	public void SetMiniGameInterface(MiniGameInterface mgi)
	{
		miniGameInterface = mgi;
	}
	
	// main loop
	void Update()
	{
		bool gotReaction = false;
		bool newSingleClick = false;
		bool newDoubleClick = false;
		bool newClick = false;
		bool directionUp = false;
		bool directionDown = false;
		bool directionLeft = false;
		bool directionRight = false;
		
		/*
		 * If we are waiting for a second click, update the passed time and, if it's out
		 * of the time window, assume this is a single click.
		 */
		if (waitingSecondClick)
		{
			elapsedClickTime += Time.deltaTime;
			// The comparison is strict, so a second click at exactly DOUBLE_CLICK_TIME still
			// counts as a double click.
			if (elapsedClickTime > totalClickTime)
			{
				waitingSecondClick = false;
			}
		}
		
		// Read input on left clicks
		if (Input.GetMouseButtonDown(0))
		{
			if (waitingSecondClick)
			{
				// is second click
				newDoubleClick = true;
				waitingSecondClick = false;
			}
			else
			{
				// is first click
				newSingleClick = true;
				// The first click is dispatched at once and is not held back. A double click
				// therefore delivers a single-click reaction and then a double-click reaction.
				waitingSecondClick = true;
				elapsedClickTime = 0.0f;
			}
		}
		
		newClick = newSingleClick || newDoubleClick;
		
		/*
		 * Left clicks are first handled by the first object handling human interaction,
		 * according to the apropriate type of click (single or double).
		 * The order in which we check interfaces are important.
		 */
		if (newClick)
		{
			// Receivers are tried from item interface to mini game, menu, dialogue and player. The
			// first one that returns true consumes the click.
			if (itemInterface != null)
			{
				if (newSingleClick)
				{
					gotReaction = itemInterface.ReactToSingleClick();
				}
				else
				{
					gotReaction = itemInterface.ReactToDoubleClick();
				}
			}
			
			if (!gotReaction && miniGameInterface != null)
			{
				if (newSingleClick)
				{
					gotReaction = miniGameInterface.ReactToSingleClick();
				}
				else
				{
					gotReaction = miniGameInterface.ReactToSingleClick();
				}
			}
			
			if (!gotReaction && balloonMenu != null)
			{
				if (newSingleClick)
				{
					gotReaction = balloonMenu.ReactToSingleClick();
				}
				else
				{
					gotReaction = balloonMenu.ReactToDoubleClick();
				}
			}
			
			if (!gotReaction && balloonDialogue != null)
			{
				gotReaction = balloonDialogue.ReactToLeftClick();
			}
			
			// All the rest is directly given to the player.
			if (!gotReaction && playerController != null)
			{
				playerController.ReactToLeftClick(null);
			}
		}
		
		// Read input on directions
		if (Input.GetButtonDown("Up"))
		{
			directionUp = true;
		}
		if (Input.GetButtonDown("Down"))
		{
			directionDown = true;
		}
		if (Input.GetButtonDown("Left"))
		{
			directionLeft = true;
		}
		if (Input.GetButtonDown("Right"))
		{
			directionRight = true;
		}
		
		/*
		 * Directions are first handled by the first object handling human interaction.
		 * The order in which we check interfaces are important.
		 */
		gotReaction = false;
		
		if (!gotReaction && miniGameInterface != null)
		{
			gotReaction = miniGameInterface.ReactToDirections(directionUp, directionDown, directionRight);
		}
		
		if (!gotReaction && balloonMenu != null)
		{
			gotReaction = balloonMenu.ReactToDirections(directionUp, directionDown, directionRight);
		}
		
		if (!gotReaction && balloonDialogue != null)
		{
			gotReaction = balloonDialogue.ReactToDirections(directionUp, directionDown, directionRight);
		}
		
		// Read axis input
		axisHorizontal = Input.GetAxis("Horizontal");
		axisVertical = Input.GetAxis("Vertical");
		
		// For now, all axis input is given directly to the player, as there are
		// no forseeable axis-based interfaces in the near future.
		if (playerController != null)
		{
			// The axes are passed on every frame, even when a click or direction was consumed.
			playerController.SetInputAxes(axisHorizontal, axisVertical);
		}
	}
}

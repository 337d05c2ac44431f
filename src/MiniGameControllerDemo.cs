/*
 * Tracks selections of a sphere and of up to two cubes, told apart by whether the selected object
 * has a SphereCollider or a BoxCollider. Every selection change updates the flags, checks
 * completion, closes the interface on success and refreshes the messages, whose status line set is
 * chosen from the three flags.
 */
using UnityEngine;

// MiniGameControllerDemo manages a demo mini-game with selections only, not drag-and-drop or cursor histories.

public class MiniGameControllerDemo : MiniGameController
{
	// Private variables.
		private bool sphereSelected = false;
		/// <summary>
		/// The cube count is held in two flags: none, one (oneCubeSelected only), or two (both
		/// set).
		/// </summary>
		private bool oneCubeSelected = false;
		private bool twoCubesSelected = false;

	// Initialization and destruction.
		protected override void Awake()
		{
			base.Awake ();
			sphereSelected = false;
			oneCubeSelected = false;
			twoCubesSelected = false;
		}

	// Messages to transmitter.
		public override void SetAsSelected(bool selected, int controllerIndex)
		{
            if (selectionControllers != null)
            {
                if ((controllerIndex > -1) && (controllerIndex < selectionControllers.Length))
                {
                    if (selectableObjects != null)
                    {
                        if (controllerIndex < selectableObjects.Length)
                        {
                            // An object with both collider types updates both the sphere flag and
                            // the cube count.
                            if (selectableObjects[controllerIndex].GetComponent<SphereCollider>() != null)
                            {
                                sphereSelected = selected;
                            }
                            if (selectableObjects[controllerIndex].GetComponent<BoxCollider>() != null)
                            {
                                // Selecting a cube raises the count up to two and deselecting
                                // lowers it. A deselect at zero or a select at two only logs,
                                // leaving the count as it was.
                                if (!oneCubeSelected)
                                {
                                    if (selected)
                                    {
                                        oneCubeSelected = true;
                                    }
                                    else
                                    {
                                        Debug.Log("Error : MiniGameControllerDemo : empty selection deselected.");
                                    }
                                }
                                else
                                {
                                    if (!twoCubesSelected)
                                    {
                                        if (selected)
                                        {
                                            twoCubesSelected = true;
                                        }
                                        else
                                        {
                                            oneCubeSelected = false;
                                        }
                                    }
                                    else
                                    {
                                        if (selected)
                                        {
                                            Debug.Log("Error : MiniGameControllerDemo : full selection selected.");
                                        }
                                        else
                                        {
                                            twoCubesSelected = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
			// Completion is checked after every call, even when the index was out of range.
			if (EvaluateCompletion())
			{
				completed = true;
				CeaseInteractions();
				CloseInterface();
			}
			// Messages are refreshed after every call, including one that has just closed the
			// interface.
			FeedInterfaceMessages();
		}
		public override bool EvaluateCompletion()
		{
			return (sphereSelected && oneCubeSelected && !twoCubesSelected);
		}
		protected override void ChooseCurrentMessageIndexes()
		{
			exitLineSetIndex = 0;
			speechLineSetIndex = 0;
			// The sphere alone or one cube alone gives status 1, and nothing selected gives status
			// 0. Two cubes give status 2 without the sphere and 3 with it. The sphere plus one
			// cube also maps to 0, but that state completes the game.
			if (!sphereSelected)
			{
				if (!oneCubeSelected)
				{
					statusLineSetIndex = 0;
				}
				else if (!twoCubesSelected)
				{
					statusLineSetIndex = 1;
				}
				else
				{
					statusLineSetIndex = 2;
				}
			}
			else
			{
				if (!oneCubeSelected)
				{
					statusLineSetIndex = 1;
				}
				else if (!twoCubesSelected)
				{
					statusLineSetIndex = 0;
				}
				else
				{
					statusLineSetIndex = 3;
				}
			}
			Debug.Log ("Debug : MiniGameControllerDemo : speech = " + speechLineSetIndex + ", status = " + statusLineSetIndex + ", exit = " + exitLineSetIndex + ".");
		}
}

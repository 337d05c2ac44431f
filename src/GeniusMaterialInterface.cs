/*
 * Swaps the element's renderer to a selection material on a non-limited selection and swaps it
 * back afterwards. The base reaction still plays the sound and starts the animation first. Update
 * then counts reactionDuration seconds and restores the material captured in Awake, while
 * ResetToDefault restores it at once.
 */
using UnityEngine;

public class GeniusMaterialInterface : GeniusElementInterface
{
	// //	
	// Publicly accessible data members.
	// //

	public Material selectionMaterial;


	// //	
	// Private data members.
	// //

	private Renderer elementRenderer;
	private Material originalMaterial;

	private float transformationDuration;
	private float transformationElapsed;

	private bool transformed;
	


	// //	
	// Functions.
	// //
	
	protected override void Awake ()
	{
		// Inheritance.
		base.Awake();

		// Configuring the script attributes.
		elementRenderer = gameObject.GetComponent<Renderer>();
		originalMaterial = null;

		if( elementRenderer != null )
		{
			// Captured once at wake-up, so both restore paths put back this same material.
			originalMaterial = elementRenderer.material;
		}

		transformationDuration = 0f;
		transformationElapsed = 0f;

		transformed = false;
	}
	



	// Interface implementation.

	public override void ReactToSelection( bool limitReaction, float reactionDuration )
	{
		// Inheritance.
		base.ReactToSelection( limitReaction, reactionDuration );

		// Transforming.
		if( limitReaction == false && selectionMaterial != null )
		{
			if( elementRenderer != null )
			{
				elementRenderer.material = selectionMaterial;
			}

			// A duration of 0 or less never times out in Update, so the selection material stays
			// until ResetToDefault. With 2f it is restored on the first frame after about 2
			// seconds have accumulated.
			transformationDuration = reactionDuration;
			transformationElapsed = 0f;

			transformed = true;
		}
	}

	public override void ResetToDefault()
	{
		// Transforming back.
		if( transformed == true )
		{
			if( elementRenderer != null )
			{
				elementRenderer.material = originalMaterial;
			}

			transformed = false;
		}
	}
	
	protected override void Update ()
	{
		// Inheritance.
		base.Update();

		// Transforming back.
		if( transformed == true )
		{
			if( transformationDuration > 0f )
			{
				transformationElapsed += Time.deltaTime;

				if( transformationElapsed >= transformationDuration )
				{
					if( elementRenderer != null )
					{
						elementRenderer.material = originalMaterial;
					}

					transformed = false;
				}
			}
		}
	}
}

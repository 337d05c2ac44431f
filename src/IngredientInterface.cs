/*
 * Holds an ingredient's text and audio, loaded by Id from the shared TextDatabase, and swaps its
 * renderer material on selection and deselection. GetMessagesFromSource must run before
 * GetRandomDescriptionCopy can return anything. Each random pick records its index, so
 * GetCorrespondingAudio returns the clip at the same position.
 */
using UnityEngine;

public class IngredientInterface : MonoBehaviour
{
	// //	
	// List of publicly accessible variables.
	// //
	
	public string ingredientName;
	public int Id;

	public Material selectionMaterial;



	// //	
	// List of private variables.
	// //

	private string[][] descriptions;

	private Renderer rendererComponent;
	private Material originalMaterial;

	private AudioClip[] audios;
	private int lastChosenIndex;



	// //	
	// Functions.
	// //

	protected virtual void Awake()
	{
		descriptions = null;

		originalMaterial = null;
		rendererComponent = GetComponent<Renderer>();

		if( rendererComponent != null )
		{
			originalMaterial = rendererComponent.material;
		}

		audios = null;
		lastChosenIndex = -1;
	}



	// Behaviour related.

	public virtual void GetMessagesFromSource()
	{
		// Local variables.
		TextDatabase textDatabase;

		
		textDatabase = TextDatabase.GetInstance();

		if( textDatabase != null )
		{
			textDatabase.ReadLineSets( TextDatabase.MESSAGE_TYPE_DEFAULT, Id );

			// Only the first successful load fills these arrays. Later calls re-read the database
			// line sets but keep the cached copies.
			if( descriptions == null )
			{
				descriptions = textDatabase.GetMessageCopy( TextDatabase.ELEMENT_DIALOGUE );
			}

			if( audios == null )
			{
				audios = textDatabase.GetSounds( TextDatabase.ELEMENT_DIALOGUE );
			}
		}
	}

	public virtual string[] GetRandomDescriptionCopy()
	{
		// Local variables.
		string[] pieceChosen;
		string[] descriptionCopy;
		int pieceChosenIndex;


		// Initializing the local variables.
		pieceChosen = null;
		descriptionCopy = null;
		pieceChosenIndex = -1;
		
		if( descriptions != null && descriptions.Length > 0 )
		{
			// Getting a piece of description.
			pieceChosenIndex = Random.Range( 0, descriptions.Length );
			// The index comes from Random.Range with integer bounds, which excludes the upper
			// bound, so a Length of 3 gives 0, 1 or 2.
			pieceChosen = descriptions[ pieceChosenIndex ];
			
			if( pieceChosen != null )
			{
				// Copying into a fresh array lets callers change the result without altering the
				// cached description.
				descriptionCopy = new string[ pieceChosen.Length ];

				for( int i = 0; i < pieceChosen.Length; i++ )
				{
					descriptionCopy[ i ] = pieceChosen[ i ];
				}

				// Updating the variable to save the last index chosen.
				lastChosenIndex = pieceChosenIndex;
			}
		}

		return descriptionCopy;
	}

	public virtual AudioClip GetCorrespondingAudio()
	{
		// Returns null before any successful pick, or when the audio array is shorter than the
		// descriptions and the recorded index falls past its end.
		if( audios != null && lastChosenIndex > -1 && lastChosenIndex < audios.Length )
		{
			return audios[ lastChosenIndex ];
		}

		return null;
	}

	// Interface implementation.

	public virtual void ReactToSelection()
	{
		if( rendererComponent != null && selectionMaterial != null )
		{
			rendererComponent.material = selectionMaterial;
		}
	}

	public virtual void ReactToDeselection()
	{
		if( rendererComponent != null )
		{
			rendererComponent.material = originalMaterial;
		}
	}

}

/*
 * Holds a fixed catalogue of item codes and, for each code, a display name, a description and an
 * optional sound resource path, and answers lookups between them. The constructor sizes four
 * parallel arrays to BIGGEST_ITEM_CODE + 1 and fills itemCodes so that each slot holds its own
 * index. InitializeItemAttributes then fills the other three arrays by switching on the code
 * stored in each slot. Every lookup scans the whole table, keeps the last matching slot and
 * otherwise returns a fixed fallback; sounds are loaded through Resources only when asked for.
 * IsCodeValid needs no instance and checks only the numeric range.
 */
using UnityEngine;


public class ItemDatabase
{

	/// <summary>
	/// Sentinel that GetCodeFromName returns when no name matches; it lies below
	/// SMALLEST_ITEM_CODE, so IsCodeValid rejects it.
	/// </summary>
	public const int INVALID_ITEM_CODE = -1;
	/// <summary>
	/// Lower bound for IsCodeValid; because codes start at 0 they double as array indices.
	/// </summary>
	public const int SMALLEST_ITEM_CODE = 0;

	// codes for debug items
	public const int ITEM_CODE_DEBUG             = 0;
	public const int ITEM_CODE_PAINT_RED_DEBUG   = 1;
	public const int ITEM_CODE_PAINT_GREEN_DEBUG = 2;
	public const int ITEM_CODE_PAINT_BLUE_DEBUG  = 3;
	public const int ITEM_CODE_MAGIC_BRUSH_DEBUG = 4;
	public const int ITEM_CODE_DOG_MEMENTO_DEBUG = 5;

	// old codes for non-debug items
	public const int ITEM_CODE_PAINT_RED         = 6;
	public const int ITEM_CODE_PAINT_GREEN       = 7;
	public const int ITEM_CODE_PAINT_BLUE        = 8;
	public const int ITEM_CODE_PAINT_YELLOW      = 9;
	public const int ITEM_CODE_PAINT_ORANGE      = 10;
	public const int ITEM_CODE_PAINT_PURPLE      = 11;
	public const int ITEM_CODE_PAINT_PINK        = 12;
	public const int ITEM_CODE_MAGIC_BRUSH       = 13;

	// new codes
	public const int ITEM_CODE_BADGE_BAG = 14;
	public const int ITEM_CODE_BADGE_GNOMES_ROOFS = 15;
	public const int ITEM_CODE_BADGE_FROGS_GENIUS = 16;
	public const int ITEM_CODE_BADGE_FAIRIES_HASH = 17;
	public const int ITEM_CODE_WARDROBE = 18;
	public const int ITEM_CODE_CASTLE_KEY = 19;
	public const int ITEM_CODE_BADGE_LETTER_WALL = 20;

	/// <summary>
	/// Upper bound of the catalogue and the basis for every array size. A new item needs its
	/// constant, this alias moved to it, a slot assignment in the constructor and a case in
	/// InitializeItemAttributes; otherwise writing its slot throws IndexOutOfRangeException. With
	/// 20 here the arrays hold 21 entries.
	/// </summary>
	public const int BIGGEST_ITEM_CODE = ITEM_CODE_BADGE_LETTER_WALL;

	/// <summary>
	/// Parallel arrays that share one index: slot i of each array describes the item whose code is
	/// itemCodes[i], and the constructor makes itemCodes[i] equal to i.
	/// </summary>
	private int  [] itemCodes;
	private string[] itemNames;
	private string[] itemDescriptions;
	/// <summary>
	/// Holds Resources paths or null; a null entry makes GetSoundFromCode return no clip for that
	/// item.
	/// </summary>
	private string[] itemSoundPaths;

	// the constructor is where every item is registered, along with its descriptions
	public ItemDatabase() 
	{

		// Codes run from 0 to BIGGEST_ITEM_CODE inclusive, hence the + 1; with 20 the size is 21.
		int databaseSize = BIGGEST_ITEM_CODE + 1;

		itemCodes = new int   [databaseSize];
		itemNames = new string[databaseSize];
		itemDescriptions = new string[databaseSize];

		// Allocated before InitializeItemAttributes runs, because that method writes into it even
		// though its null check does not include this array.
		itemSoundPaths = new string[databaseSize];

		// codes for debug items
		itemCodes[ITEM_CODE_DEBUG            ] = ITEM_CODE_DEBUG;
		itemCodes[ITEM_CODE_PAINT_RED_DEBUG  ] = ITEM_CODE_PAINT_RED_DEBUG;
		itemCodes[ITEM_CODE_PAINT_GREEN_DEBUG] = ITEM_CODE_PAINT_GREEN_DEBUG;
		itemCodes[ITEM_CODE_PAINT_BLUE_DEBUG ] = ITEM_CODE_PAINT_BLUE_DEBUG;
		itemCodes[ITEM_CODE_MAGIC_BRUSH_DEBUG] = ITEM_CODE_MAGIC_BRUSH_DEBUG;
		itemCodes[ITEM_CODE_DOG_MEMENTO_DEBUG] = ITEM_CODE_DOG_MEMENTO_DEBUG;

		// old codes for non-debug items
		itemCodes[ITEM_CODE_PAINT_RED         ] = ITEM_CODE_PAINT_RED;
		itemCodes[ITEM_CODE_PAINT_GREEN       ] = ITEM_CODE_PAINT_GREEN;
		itemCodes[ITEM_CODE_PAINT_BLUE        ] = ITEM_CODE_PAINT_BLUE;
		itemCodes[ITEM_CODE_PAINT_YELLOW      ] = ITEM_CODE_PAINT_YELLOW;
		itemCodes[ITEM_CODE_PAINT_ORANGE      ] = ITEM_CODE_PAINT_ORANGE;
		itemCodes[ITEM_CODE_PAINT_PURPLE      ] = ITEM_CODE_PAINT_PURPLE;
		itemCodes[ITEM_CODE_PAINT_PINK        ] = ITEM_CODE_PAINT_PINK;
		itemCodes[ITEM_CODE_MAGIC_BRUSH       ] = ITEM_CODE_MAGIC_BRUSH;

		// new codes for non-debug items
		itemCodes[ITEM_CODE_BADGE_BAG]  = ITEM_CODE_BADGE_BAG;
		itemCodes[ITEM_CODE_BADGE_GNOMES_ROOFS]  = ITEM_CODE_BADGE_GNOMES_ROOFS;
		itemCodes[ITEM_CODE_BADGE_FROGS_GENIUS]  = ITEM_CODE_BADGE_FROGS_GENIUS;
		itemCodes[ITEM_CODE_BADGE_FAIRIES_HASH]  = ITEM_CODE_BADGE_FAIRIES_HASH;
		itemCodes[ITEM_CODE_WARDROBE]    = ITEM_CODE_WARDROBE;
		itemCodes[ITEM_CODE_CASTLE_KEY]    = ITEM_CODE_CASTLE_KEY;
		itemCodes[ITEM_CODE_BADGE_LETTER_WALL] = ITEM_CODE_BADGE_LETTER_WALL;

		// Must run after itemCodes is filled, since it picks each slot's strings by the code
		// stored there; a slot left unassigned would hold 0 and receive the debug item's strings.
		InitializeItemAttributes();	                      
	}

	// set names and descriptions (in portugues) for each item
	private void InitializeItemAttributes()
	{

		// If any checked array is missing or the lengths differ, nothing is filled, and every
		// name, description and sound path stays null.
		if(itemCodes != null && itemNames != null && itemDescriptions != null)
		{
			if(	itemNames       .Length == itemCodes.Length &&
			   	itemDescriptions.Length == itemCodes.Length )
			{
		
				for(int itemInfoIndex = 0; itemInfoIndex < itemCodes.Length; ++itemInfoIndex)
				{	
					// Switching on the stored code rather than on the index keeps the strings tied
					// to the code even if a slot held a code other than its own index.
					switch( itemCodes[itemInfoIndex] )
					{
						case ITEM_CODE_DEBUG: 
							itemNames       [itemInfoIndex] = "Debug Item";
							itemDescriptions[itemInfoIndex] = "An item made of ether, created for debugging purposes.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;

						case ITEM_CODE_PAINT_RED_DEBUG:
							itemNames       [itemInfoIndex] = "Tinta Vermelha Debug";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor vermelha. (debug)";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
		
						case ITEM_CODE_PAINT_GREEN_DEBUG:
							itemNames       [itemInfoIndex] = "Tinta Verde Debug";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor verde. (debug)";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
				
						case ITEM_CODE_PAINT_BLUE_DEBUG:
							itemNames       [itemInfoIndex] = "Tinta Azul Debug";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor azul. (debug)";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_MAGIC_BRUSH_DEBUG:
							itemNames       [itemInfoIndex] = "Pincel Magico Debug";
							itemDescriptions[itemInfoIndex] = "Pincel que possui poderes magicos. O que ele pinta, se torna real. (debug)";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_DOG_MEMENTO_DEBUG:
							itemNames       [itemInfoIndex] = "Memento do Cachorro Debug";
							itemDescriptions[itemInfoIndex] = "Uma lembrança dada pelo cachorro, agradecimento pelo convite para a festa. (debug)";
							itemSoundPaths  [itemInfoIndex] = null;
							break;

						case ITEM_CODE_PAINT_RED:
							itemNames       [itemInfoIndex] = "TINTA VERMELHA";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor vermelha.";
							// Paths are relative to a Resources folder and have no file extension,
							// as Resources.Load expects; only the seven non-debug paints carry a
							// path.
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintavermelha";
							break;

						case ITEM_CODE_PAINT_GREEN:
							itemNames       [itemInfoIndex] = "TINTA VERDE";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor verde.";
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintaverde";
							break;
		
						case ITEM_CODE_PAINT_BLUE:
							itemNames       [itemInfoIndex] = "TINTA AZUL";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor azul.";
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintaazul";
							break;

						case ITEM_CODE_PAINT_YELLOW:
							itemNames       [itemInfoIndex] = "TINTA AMARELA";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor amarela.";
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintaamarela";
							break;

						case ITEM_CODE_PAINT_ORANGE:
							itemNames       [itemInfoIndex] = "TINTA LARANJA";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor laranja.";
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintalaranja";
							break;

						case ITEM_CODE_PAINT_PURPLE:
							itemNames       [itemInfoIndex] = "TINTA ROXA";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor roxa.";
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintaroxa";
							break;

						case ITEM_CODE_PAINT_PINK:
							itemNames       [itemInfoIndex] = "TINTA ROSA";
							itemDescriptions[itemInfoIndex] = "Tinta para pintar casas com a cor rosa.";
							itemSoundPaths  [itemInfoIndex] = "Sounds/StageGnomeVillage/Narrator/Items/tintarosa";
							break;

						case ITEM_CODE_MAGIC_BRUSH:
							itemNames       [itemInfoIndex] = "PINCEL MÁGICO";
							itemDescriptions[itemInfoIndex] = "Pincel que possui poderes magicos. O que ele pinta, se torna real.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_BADGE_BAG:
							itemNames       [itemInfoIndex] = "BOLSINHA DE MEDALHAS";
							itemDescriptions[itemInfoIndex] = "Uma bolsa para guardar as medalhas obtidas ao concluir desafios.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_BADGE_GNOMES_ROOFS:
							itemNames       [itemInfoIndex] = "MEDALHA DE PINTOR";
							itemDescriptions[itemInfoIndex] = "Medalha ganha ao se ajudar os gnomos, pintando bem os seus telhados.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_BADGE_FROGS_GENIUS:
							itemNames       [itemInfoIndex] = "MEDALHA DE MÚSICO";
							itemDescriptions[itemInfoIndex] = "Medalha ganha ao se ajudar o Sapo Maestro, tocando bem as suas musicas.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_BADGE_FAIRIES_HASH:
							itemNames       [itemInfoIndex] = "MEDALHA DE GUIA";
							itemDescriptions[itemInfoIndex] = "Medalha ganha ao se ajudar as fadas, levando cada uma a sua casa.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_WARDROBE:
							itemNames       [itemInfoIndex] = "GUARDA ROUPAS";
							itemDescriptions[itemInfoIndex] = "Miniatura magica de um armario, e capaz de guardar todas as suas roupas.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						case ITEM_CODE_CASTLE_KEY:
							itemNames       [itemInfoIndex] = "CHAVE DO CASTELO";
							itemDescriptions[itemInfoIndex] = "Chave que destranca uma certa porta do Castelo Magico.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;

						case ITEM_CODE_BADGE_LETTER_WALL:
							itemNames       [itemInfoIndex] = "MEDALHA DE LETRADO";
							itemDescriptions[itemInfoIndex] = "Medalha ganha ao se completar muitas palavras, escolhendo as letras certas.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
						
						// Taken for any stored code that has no case above; it writes a
						// placeholder name and description and no sound.
						default: 
							itemNames       [itemInfoIndex] = "MissingNo.";
							itemDescriptions[itemInfoIndex] = "Um pokemon que consiste em um tratamento de exceçao para um glitch.";
							itemSoundPaths  [itemInfoIndex] = null;
							break;
					}
				}
			}
		}
	}

	public string GetNameFromCode(int code)
	{
		// Returned unchanged when the code is outside the table or the arrays are missing.
		string returnedName = "invalid name";

		if(itemCodes != null && itemNames != null)
		{
			// The loop does not stop at the first match, so if two slots held the same code the
			// later slot would win; with the constructor's identity table only the slot whose
			// index equals code can match.
			for(int itemCodesIndex = 0; itemCodesIndex < itemCodes.Length; ++itemCodesIndex)
			{
				// The length test guards against itemNames being shorter than itemCodes.
				if(itemCodes[itemCodesIndex] == code && itemNames.Length > itemCodesIndex)
				{
					returnedName = itemNames[itemCodesIndex];
				}			
			}		
		}
		
		return returnedName;
	}

	/// <summary>
	/// Matching uses string ==, an exact, case-sensitive ordinal comparison. For example "TINTA
	/// AZUL" returns 8, but "Tinta Azul" returns INVALID_ITEM_CODE. A null name matches no filled
	/// slot.
	/// </summary>
	public int GetCodeFromName(string name)
	{
		int returnedCode = INVALID_ITEM_CODE;

		if(itemNames != null && itemCodes != null)
		{
			// Like the other lookups this scans every slot, so a name shared by two items would
			// return the higher code.
			for( int itemNameIndex = 0; itemNameIndex < itemNames.Length; ++itemNameIndex )
			{
				if( itemNames[itemNameIndex] == name && itemCodes.Length > itemNameIndex)
				{
					returnedCode = itemCodes[itemNameIndex];
				}

			}
		}

		return returnedCode;
	}

	public string GetDescriptionFromCode(int code)
	{
		string returnedDescription = "invalid description";
		
		if(itemCodes != null && itemDescriptions != null)
		{
			for(int itemCodesIndex = 0; itemCodesIndex < itemCodes.Length; ++itemCodesIndex)
			{	
				if(itemCodes[itemCodesIndex] == code && itemDescriptions.Length > itemCodesIndex)
				{
					returnedDescription = itemDescriptions[itemCodesIndex];
				}			
			}	
		}

		return returnedDescription;
	}

	/// <summary>
	/// Loads the clip anew on every call rather than caching it. It returns null when the code is
	/// unknown, when the item has no path, or when Resources.Load finds no AudioClip at the path.
	/// </summary>
	public AudioClip GetSoundFromCode(int code)
	{
		string soundName = null;
		AudioClip soundToBeLoaded = null;
		
		if(itemCodes != null && itemSoundPaths != null)
		{
			for(int itemCodesIndex = 0; itemCodesIndex < itemCodes.Length; ++itemCodesIndex)
			{
				if(itemCodes[itemCodesIndex] == code && itemSoundPaths.Length > itemCodesIndex)
				{
					soundName = itemSoundPaths[itemCodesIndex];

					if(soundName != null)
					{
						soundToBeLoaded = Resources.Load<AudioClip>(soundName);
					}
				}
			}
		}
		
		return soundToBeLoaded;
	}

	// helper method to check iof an integer value is within the range of item code values
	public static bool IsCodeValid(int code)
	{
		bool isValid;

		// Both bounds are inclusive, so 0 and 20 pass while -1 (INVALID_ITEM_CODE) and 21 fail.
		// Debug codes 0 to 5 also count as valid; only the range is checked, not whether the
		// database holds strings for the code.
		if( code >= SMALLEST_ITEM_CODE && code <= BIGGEST_ITEM_CODE)
		{
			isValid = true;
		}
		else
		{
			isValid = false;
		}

		return isValid;
	}
}

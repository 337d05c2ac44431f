using UnityEngine;

// The item inventory keeps two parallel arrays: int codes for items and int values for the quantities of the items.
// Item codes sent or supplied by clients must be resolved in the ItemDatabase class to return actual names and other strings describing the items.

public class ItemInventory
{
	/// <summary>
	/// Per-item cap. AddItem clamps to this value and reports false once an item is already full.
	/// </summary>
	public const int MAX_AMOUNT = 99;

	/// <summary>
	/// Parallel arrays: index i of itemCodes pairs with index i of itemQuantities. Both are null
	/// while the inventory is empty, and each grows by one element per new item code.
	/// </summary>
	private int [] itemCodes;
	private int [] itemQuantities;

	/// <summary>
	/// Code of the most recently appended item. DropNewItemCode reads it once and then resets it.
	/// </summary>
	private int newItemCode;

	public ItemInventory()
	{
		itemCodes = null;
		itemQuantities = null;

		newItemCode = ItemDatabase.INVALID_ITEM_CODE;
	}

	// if the item already exists, its quantity is incremented. Otherwise, the item is created with a quantity of 1.
	public bool AddItem(int itemCode)
	{
		int [] newItemCodesArray = null;
		int [] newItemQuantitiesArray = null;

		int integerIndex;

		bool adding = false;

		if(itemCode == ItemDatabase.INVALID_ITEM_CODE)
		{
			return false;
		}

		// Codes are not range-checked against ItemDatabase, so any code other than -1 is stored.
		if( itemCodes != null && itemQuantities != null )
		{
			// try to find existing items
			for(integerIndex = 0; integerIndex < itemCodes.Length; integerIndex++)
			{
				if(itemCodes[integerIndex] == itemCode)
				{
					if(itemQuantities.Length > integerIndex)
					{
						itemQuantities[integerIndex]++;

						// 99 is the max amount for an item
						if(itemQuantities[integerIndex] > MAX_AMOUNT)
						{
							itemQuantities[integerIndex] = MAX_AMOUNT;
							return false;
						}

						return true;
					}
					else // something went wrong
					{
						return false;
					}
				}
			}

			// if the item wasn't found, append it to the arrays
			adding = true;
		}

		// adding is true only when both arrays existed, so the .Length reads below have non-null
		// arrays.
		if(adding)
		{
			// update the size of the arrays
			newItemCodesArray     = new int[itemCodes.Length + 1];
			newItemQuantitiesArray= new int[itemQuantities.Length + 1];

			// copy the old array and append this one
			for(integerIndex = 0; integerIndex < itemCodes.Length; integerIndex++)
			{
				newItemCodesArray     [integerIndex] = itemCodes[integerIndex];

				if(itemQuantities.Length > integerIndex)
				{
					newItemQuantitiesArray[integerIndex] = itemQuantities[integerIndex];
				}
			}

			newItemCodesArray     [newItemCodesArray.     Length - 1] = itemCode;
			newItemQuantitiesArray[newItemQuantitiesArray.Length - 1] = 1;

			itemCodes   = null;
			itemQuantities = null;

			itemCodes    = newItemCodesArray;
			itemQuantities  = newItemQuantitiesArray;

			newItemCode = itemCode;

			return true;
		}

		// if arrays weren't initialized, initialize them now
		if(itemCodes == null && itemQuantities == null)
		{
			itemCodes = new int[1];
			itemQuantities = new int[1];

			itemCodes[0] = itemCode;
			itemQuantities[0] = 1;

			newItemCode = itemCode;

			return true;
		}

		return false;
	}

	// returns if an inventory has an item or not. Can't return its quantity.
	public bool HasItem(int itemCode)
	{
		int size;

		int integerIndex;

		if(itemCode == ItemDatabase.INVALID_ITEM_CODE)
		{
			return false;
		}

		if(itemCodes != null)
		{
			size = itemCodes.Length;

			for(integerIndex = 0; integerIndex < size; integerIndex++)
			{
				if(itemCodes[integerIndex] == itemCode)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns 0 for INVALID_ITEM_CODE or an absent item, and -1 when the code is present but has
	/// no quantity slot.
	/// </summary>
	public int GetItemQuantity(int itemCode)
	{
		int size;

		int integerIndex;

		if(itemCode == ItemDatabase.INVALID_ITEM_CODE)
		{
			return 0;
		}

		if(itemCodes != null && itemQuantities != null)
		{
			size = itemCodes.Length;

			for(integerIndex = 0; integerIndex < size; integerIndex++)
			{
				if(itemCodes[integerIndex] == itemCode)
				{
					if(itemQuantities.Length > integerIndex)
					{
						return itemQuantities[integerIndex];
					}
					else
					{
						return -1;
					}
				}
			}
		}

		return 0;
	}

	// if additively, this method behaves like you've added the new items to the inventory (mimics AddItem)
	// if the new arrays are null, and the argument is false, the arrays are simply set to null
	public void LoadState(int[] newItemCodes, int[] newItemQuantities, bool additively)
	{
		int quantity;

		int code;

		int codeIndex;
		int quantityIndex;

		if(newItemCodes != null)
		{
			if(	newItemQuantities != null &&
			   	newItemCodes.Length > 0 && 
				newItemQuantities.Length == newItemCodes.Length
			  )
			{
				if(additively)
				{
					for(quantityIndex = 0; quantityIndex < newItemQuantities.Length; quantityIndex++)
					{
						quantity = newItemQuantities[quantityIndex];
						code = newItemCodes[quantityIndex];

						for(codeIndex = 0; codeIndex < quantity; codeIndex++)
						{
							// A negative quantity skips this loop, so the item is not added.
							AddItem(code);
						}
					}
				}
				else
				{
					itemCodes = newItemCodes;
					itemQuantities = newItemQuantities;
				}
			}
		}
		else
		{
			// Clearing happens only when both arrays are null and the load is non-additive; a null
			// code array paired with quantities does nothing.
			if(newItemQuantities == null && additively == false)
			{
				itemCodes = null;
				itemQuantities = null;
			}
		}
	}

	/// <summary>
	/// Element-by-element copy, so callers cannot change the inventory through the result. Returns
	/// null for an empty inventory.
	/// </summary>
	public int[] GetItemCodesCopy()
	{
		int[] copy = null;

		if(itemCodes != null)
		{
			copy = new int[itemCodes.Length];

			int integerIndex;

			for(integerIndex = 0; integerIndex < itemCodes.Length; integerIndex++)
			{
				copy[integerIndex] = itemCodes[integerIndex];
			}
		}

		return copy;
	}

	public int[] GetItemQuantitiesCopy()
	{
		int[] copy = null;
		
		if(itemQuantities != null)
		{
			copy = new int[itemQuantities.Length];
			
			int integerIndex;
			
			for(integerIndex = 0; integerIndex < itemQuantities.Length; integerIndex++)
			{
				copy[integerIndex] = itemQuantities[integerIndex];
			}
		}
		
		return copy;
	}

	/// <summary>
	/// Read-and-reset: a second call without a new append returns INVALID_ITEM_CODE.
	/// </summary>
	public int DropNewItemCode()
	{
		int droppedCode = newItemCode;

		newItemCode = ItemDatabase.INVALID_ITEM_CODE;

		return droppedCode;
	}
}

/*
 * Static helpers that format arrays as text, mirror textures, lay out a grid of items in
 * normalised rates and build two fixed sample graphs. Each method stands alone and keeps no state
 * between calls.
 */
using UnityEngine;

public class UsefulFunctions
{
	/// <summary>
	/// Joins the values with the separator between them and none after the last; an empty array
	/// gives an empty string, and a null array gives the text null.
	/// </summary>
	public static string ArrayToStringBool(string separator, bool[] array)
	{
		string text = string.Empty;

		if(array != null)
		{
			for(int i=0; i<array.Length; i++)
			{
				text += array[i].ToString();
				
				if(i<array.Length-1)
				{
					text += separator;
				}
			}
		}
		else
		{
			text = "null";
		}

		return text;
	}

	/// <summary>
	/// Each value uses float.ToString, so the decimal mark follows the current culture.
	/// </summary>
	public static string ArrayToStringFloat(string separator, float[] array)
	{
		string text = string.Empty;

		if(array != null)
		{
			for(int i=0; i<array.Length; i++)
			{
				text += array[i].ToString();
				
				if(i<array.Length-1)
				{
					text += separator;
				}
			}
		}
		else
		{
			text = "null";
		}
		
		return text;
	}

	public static string ArrayToStringInt(string separator, int[] array)
	{
		string text = string.Empty;
		
		if(array != null)
		{
			for(int i=0; i<array.Length; i++)
			{
				text += array[i];
				
				if(i<array.Length-1)
				{
					text += separator;
				}
			}
		}
		else
		{
			text = "null";
		}
		
		return text;
	}

	/// <summary>
	/// Each element is wrapped in double quotes; a null element shows as two quotes with nothing
	/// between them, because concatenating null adds no text.
	/// </summary>
	public static string ArrayToStringString(string separator, string[] array)
	{
		string text = string.Empty;
		
		if(array != null)
		{
			for(int i=0; i<array.Length; i++)
			{
				text += "\"";
				text += array[i];
				text += "\"";
				
				if(i<array.Length-1)
				{
					text += separator;
				}
			}
		}
		else
		{
			text = "null";
		}
		
		return text;
	}

	public static bool IsNullOrWhiteSpace(string value)
	{
		// Trim removes leading and trailing whitespace, so a string of only spaces or tabs counts
		// as blank.
		return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
	}

	/// <summary>
	/// Returns a new texture of the same size whose pixels are flipped left to right when
	/// horizontal is true and top to bottom otherwise; it returns null when original is null.
	/// </summary>
	public static Texture2D CopyTextureMirrored(Texture2D original, bool horizontal)
	{
		Texture2D result = null;
		Color mycolor = new Color();

		if(original != null)
		{
			result = new Texture2D(original.width, original.height);
			
			for(int y=0; y<original.height; y++)
			{
				for(int x=0; x<original.width; x++)
				{
					mycolor = original.GetPixel(x, y);
						
					if(horizontal)
					{
						// For width 4, pixel x 0 goes to 3 and x 3 goes to 0.
						result.SetPixel(original.width-1-x, y, mycolor);
					}
					else
					{
						result.SetPixel(x, original.height-1-y, mycolor);

					}
				}
			}

			// Apply uploads the SetPixel changes; without it, the rendered copy would not show
			// them.
			result.Apply();
		}

		return result;
	}

	/// <summary>
	/// Splits a rectangle given in 0 to 1 rates into totalColumns columns and as many rows as
	/// totalItems needs. For each item it returns the top-left corner of its cell, inset by half
	/// the separation, with z fixed at 1. Items fill rows left to right, starting at the top. The
	/// out values give the item size that fits one cell.
	/// </summary>
	public static Vector3[] DistributeAnchorRates(int totalColumns, int totalItems, float areaXRate, float areaYRate, float areaWidthRate, float areaHeightRate, float separationRate, out float maxItemWidthRate, out float maxItemHeightRate)
	{
		float xBound1 = 0f;
		float yBound2 = 1f;
		float areaWidth = 0f;
		float itemWidth = 0f;
		float areaHeight = 0f;
		float itemHeight = 0f;
		int rows = 0;
		int lastRowColumnsWithItem = 0;
		Vector3[] results = null;
		int x = -1;
		int y = -1;

		// Inputs out of range fall back to defaults: a left edge of 1 or more becomes 0.5, a top
		// edge of 0 or less becomes 0.5, and width and height are capped so the area stays inside
		// 0 to 1.
		xBound1 = areaXRate;

		if(xBound1 < 0f)
		{
			xBound1 = 0f;
		}

		if(xBound1 >= 1f)
		{
			xBound1 = 0.5f;
		}

		yBound2 = areaYRate;

		if(yBound2 <= 0f)
		{
			yBound2 = 0.5f;
		}

		if(yBound2 > 1f)
		{
			yBound2 = 1f;
		}

		if(areaWidthRate <= 0f)
		{
			areaWidthRate = 1f;
		}

		if(areaWidthRate > 1f-xBound1)
		{
			areaWidthRate = 1f-xBound1;
		}

		if(totalColumns < 1)
		{
			totalColumns = 1;
		}
			
		if(totalItems < 1)
		{
			totalItems = 1;
		}

		if(areaHeightRate <= 0)
		{
			areaHeightRate = 1f;
		}

		if(areaHeightRate > yBound2)
		{
			areaHeightRate = yBound2;
		}

		// Rows round up: 7 items in 3 columns make 2 full rows plus 1 item, so 3 rows.
		rows = totalItems / totalColumns;
		lastRowColumnsWithItem = totalItems % totalColumns;

		if(lastRowColumnsWithItem > 0)
		{
			rows++;
		}

		areaWidth = areaWidthRate/totalColumns;
		areaHeight = areaHeightRate/rows;

		// The separation is kept below both the cell width and the cell height, so item sizes stay
		// positive, and then floored at 0.
		if(separationRate >= areaWidth)
		{
			separationRate = areaWidth - 0.01f;
		}
		
		if(separationRate >= areaHeight)
		{
			separationRate = areaHeight - 0.01f;
		}

		if(separationRate < 0f)
		{
			separationRate = 0f;
		}

		itemWidth = areaWidth - separationRate;
		itemHeight = areaHeight - separationRate;

		maxItemWidthRate = itemWidth;
		maxItemHeightRate = itemHeight;

		results = new Vector3[totalItems];

		for(int i=0; i<totalItems; i++)
		{
			y = i / totalColumns;
			x = i % totalColumns;

			// Example with areaXRate 0, areaYRate 1, full width and height, 3 columns, 7 items and
			// separation 0.02: cells are 1/3 wide and high, and item 4 (row 1, column 1) gets x =
			// 0 + 0.333 + 0.01 = 0.343 and y = 1 - 0.333 - 0.01 = 0.657.
			results[i] = new Vector3(xBound1 + x*areaWidth + separationRate/2f, yBound2 - y*areaHeight - separationRate/2f, 1f); 
		}

		return results;
	}

	/// <summary>
	/// Fills a fixed five-node graph with its nodes at height 0.5; connections[i][j] set to true
	/// marks a link from node i to node j. Each link in this table is listed in both directions,
	/// and node 1 links to all the others.
	/// </summary>
	public static void CreateGraphExample02(out Vector3[] nodes, out bool[][] connections)
	{
		bool[] auxConnections = null;

		nodes = new Vector3[5];
		nodes[0] = new Vector3(0f, 0.5f, 0f);
		nodes[1] = new Vector3(0f, 0.5f, 10f);
		nodes[2] = new Vector3(0f, 0.5f, 20f);
		nodes[3] = new Vector3(-10f, 0.5f, 10f);
		nodes[4] = new Vector3(-10f, 0.5f, 20f);

		connections = new bool[5][];

		auxConnections = new bool[5];
		auxConnections[0] = false;
		auxConnections[1] = true;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = false;
		connections[0] = auxConnections;
		
		auxConnections = new bool[5];
		auxConnections[0] = true;
		auxConnections[1] = false;
		auxConnections[2] = true;
		auxConnections[3] = true;
		auxConnections[4] = true;
		connections[1] = auxConnections;
		
		auxConnections = new bool[5];
		auxConnections[0] = false;
		auxConnections[1] = true;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = true;
		connections[2] = auxConnections;
		
		auxConnections = new bool[5];
		auxConnections[0] = false;
		auxConnections[1] = true;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = true;
		connections[3] = auxConnections;
		
		auxConnections = new bool[5];
		auxConnections[0] = false;
		auxConnections[1] = true;
		auxConnections[2] = true;
		auxConnections[3] = true;
		auxConnections[4] = false;
		connections[4] = auxConnections;
	}

	/// <summary>
	/// Fills a fixed eleven-node graph on the y = 0 plane: nodes 0 to 8 form a three-by-three grid,
	/// and two more nodes sit at z = -3, linked through the same connections[i][j] table.
	/// </summary>
	public static void CreateGraphExample01(out Vector3[] nodes, out bool[][] connections)
	{
		bool[] auxConnections = null;

		nodes = new Vector3[11];
		nodes[0] = new Vector3(-1f, 0f, 1f);
		nodes[1] = new Vector3(0f, 0f, 1f);
		nodes[2] = new Vector3(1f, 0f, 1f);
		nodes[3] = new Vector3(-1f, 0f, 0f);
		nodes[4] = new Vector3(0f, 0f, 0f);
		nodes[5] = new Vector3(1f, 0f, 0f);
		nodes[6] = new Vector3(-1f, 0f, -1f);
		nodes[7] = new Vector3(0f, 0f, -1f);
		nodes[8] = new Vector3(1f, 0f, -1f);
		nodes[9] = new Vector3(-1f, 0f, -3f);
		nodes[10] = new Vector3(1f, 0f, -3f);

		connections = new bool[11][];

		auxConnections = new bool[11];
		auxConnections[0] = true;
		auxConnections[1] = true;
		auxConnections[2] = false;
		auxConnections[3] = true;
		auxConnections[4] = true;
		auxConnections[5] = false;
		auxConnections[6] = false;
		auxConnections[7] = false;
		auxConnections[8] = false;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[0] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = true;
		auxConnections[1] = false;
		auxConnections[2] = true;
		auxConnections[3] = false;
		auxConnections[4] = true;
		auxConnections[5] = false;
		auxConnections[6] = false;
		auxConnections[7] = false;
		auxConnections[8] = false;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[1] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = true;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = true;
		auxConnections[5] = true;
		auxConnections[6] = false;
		auxConnections[7] = false;
		auxConnections[8] = false;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[2] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = true;
		auxConnections[1] = false;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = true;
		auxConnections[5] = false;
		auxConnections[6] = true;
		auxConnections[7] = false;
		auxConnections[8] = false;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[3] = auxConnections;

		// Node 4, the centre of the grid, links to all eight grid nodes around it.
		auxConnections = new bool[11];
		auxConnections[0] = true;
		auxConnections[1] = true;
		auxConnections[2] = true;
		auxConnections[3] = true;
		auxConnections[4] = false;
		auxConnections[5] = true;
		auxConnections[6] = true;
		auxConnections[7] = true;
		auxConnections[8] = true;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[4] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = false;
		auxConnections[2] = true;
		auxConnections[3] = false;
		auxConnections[4] = true;
		auxConnections[5] = false;
		auxConnections[6] = false;
		auxConnections[7] = false;
		auxConnections[8] = true;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[5] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = false;
		auxConnections[2] = false;
		auxConnections[3] = true;
		auxConnections[4] = true;
		auxConnections[5] = false;
		auxConnections[6] = false;
		auxConnections[7] = true;
		auxConnections[8] = false;
		auxConnections[9] = true;
		auxConnections[10] = false;
		connections[6] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = false;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = true;
		auxConnections[5] = false;
		auxConnections[6] = true;
		auxConnections[7] = false;
		auxConnections[8] = true;
		auxConnections[9] = false;
		auxConnections[10] = false;
		connections[7] = auxConnections;

		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = false;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = true;
		auxConnections[5] = true;
		auxConnections[6] = false;
		auxConnections[7] = true;
		auxConnections[8] = false;
		auxConnections[9] = false;
		auxConnections[10] = true;
		connections[8] = auxConnections;
		
		// Nodes 9 and 10 link to each other, and each hangs below one bottom grid corner, 6 and 8.
		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = false;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = false;
		auxConnections[5] = false;
		auxConnections[6] = true;
		auxConnections[7] = false;
		auxConnections[8] = false;
		auxConnections[9] = false;
		auxConnections[10] = true;
		connections[9] = auxConnections;
		
		auxConnections = new bool[11];
		auxConnections[0] = false;
		auxConnections[1] = false;
		auxConnections[2] = false;
		auxConnections[3] = false;
		auxConnections[4] = false;
		auxConnections[5] = false;
		auxConnections[6] = false;
		auxConnections[7] = false;
		auxConnections[8] = true;
		auxConnections[9] = true;
		auxConnections[10] = false;
		connections[10] = auxConnections;
	}
}

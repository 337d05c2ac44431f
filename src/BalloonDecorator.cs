using UnityEngine;

/// <summary>
/// Contains the logic to create balloon decoration textures.
/// </summary>
public class BalloonDecorator
{

	//// CONSTANTS ////

	// Valid corner code range
	public const int SMALLEST_CORNER = 0;
	/// <summary>
	/// Codes 0 to 3 index the corners. The coordinate notes use game space with y growing
	/// downwards, unlike the texture's own pixel rows.
	/// </summary>
	public const int CORNER_TOP_LEFT = 0;			// game coordinate (0, 0)
	public const int CORNER_TOP_RIGHT = 1;   		// game coordinate (maxX, 0)
	public const int CORNER_BOTTOM_LEFT = 2; 		// game coordinate (0, maxY)
	public const int CORNER_BOTTOM_RIGHT = 3; 		// game coordinate (maxX, maxY)
	public const int BIGGEST_CORNER = 3;

	// Valid margin code range
	public const int SMALLEST_MARGIN = 0;
	/// <summary>
	/// Margin codes 0 to 3 are a separate range from the corner codes, though the numbers overlap.
	/// A margin code passed where a corner code is expected would still be accepted.
	/// </summary>
	public const int MARGIN_TOP = 0;			// game coordinate: y = 0
	public const int MARGIN_LEFT = 1;   		// game coordinate: x = 0
	public const int MARGIN_RIGHT = 2; 			// game coordinate: x = maxX
	public const int MARGIN_BOTTOM = 3; 		// game coordinate: y = maxY
	public const int BIGGEST_MARGIN = 3;

	// Balloon decorations styles
	public const int SMALLEST_DECORATION_STYLE = 0;
	/// <summary>
	/// This is the only decoration style, so the smallest and biggest style bounds both equal it.
	/// </summary>
	public const int DECORATION_STYLE_FF = 0;
	public const int BIGGEST_DECORATION_STYLE = 0;

	//// PUBLIC METHODS ////
	public BalloonDecorator () {
		
		// Nothing yet.
	}

	/// <summary>
	/// Creates a corner tex in a composition based on a color gradient (used in the Final Fantasy franchise).
	/// </summary>
	/// <returns>The corner tex.</returns>
	/// <param name="cornerCode">Corner code.</param>
	/// <param name="balloonColor">Balloon color.</param>
	public static Texture2D CreateCornerFF(int cornerCode, Color balloonColor) {
		
		// Only one corner is ever drawn, the top-left. The other three are mirrored copies of it,
		// so a pixel changed here changes all four corners.
		Texture2D cornerTex = null;
		Texture2D tex = null;

		// The border is always opaque white, whatever balloon color is passed in.
		Color borderColor = new Color(1f, 1f, 1f, 1f);					// Border color is white

		// The blend pixel is the channel-wise average of border and balloon, alpha included. For
		// example, a balloon of (0, 0, 1, 1) gives (0.5, 0.5, 1, 1). It smooths the step between
		// border and fill.
		Color colorAux = new Color((borderColor.r + balloonColor.r) / 2f,
		                           (borderColor.g + balloonColor.g) / 2f,
		                           (borderColor.b + balloonColor.b) / 2f,
		                           (borderColor.a + balloonColor.a) / 2f);

		// All 36 pixels are set below, so none of the texture's initial content survives.
		cornerTex = new Texture2D(6, 6);							// Wide: 6 pixels, Tall: 6 pixel

		// top row
		cornerTex.SetPixel(0, 5, Color.clear);
		// Texture rows count from the bottom (y = 0), so the top row of the picture is y = 5.
		// Reading the rows below from top to bottom draws the rounded top-left corner.
		cornerTex.SetPixel(1, 5, Color.clear);
		cornerTex.SetPixel(2, 5, Color.clear);
		cornerTex.SetPixel(3, 5, Color.clear);
		cornerTex.SetPixel(4, 5, Color.clear);
		cornerTex.SetPixel(5, 5, Color.clear);
		
		// second row
		cornerTex.SetPixel(0, 4, Color.clear);
		cornerTex.SetPixel(1, 4, Color.clear);
		cornerTex.SetPixel(2, 4, Color.clear);
		cornerTex.SetPixel(3, 4, Color.clear);
		cornerTex.SetPixel(4, 4, borderColor);
		cornerTex.SetPixel(5, 4, borderColor);
		
		// third row
		cornerTex.SetPixel(0, 3, Color.clear);
		cornerTex.SetPixel(1, 3, Color.clear);
		cornerTex.SetPixel(2, 3, Color.clear);
		cornerTex.SetPixel(3, 3, borderColor);
		cornerTex.SetPixel(4, 3, borderColor);
		cornerTex.SetPixel(5, 3, borderColor);
		
		// fourth row
		cornerTex.SetPixel(0, 2, Color.clear);
		cornerTex.SetPixel(1, 2, Color.clear);
		cornerTex.SetPixel(2, 2, borderColor);
		cornerTex.SetPixel(3, 2, borderColor);
		cornerTex.SetPixel(4, 2, borderColor);
		// The blend pixel sits where the border's inner edge meets the fill, here and at (3, 0).
		// It matches the blend pixel of the FF margins.
		cornerTex.SetPixel(5, 2, colorAux);
		
		// fifth row
		cornerTex.SetPixel(0, 1, Color.clear);
		cornerTex.SetPixel(1, 1, borderColor);
		cornerTex.SetPixel(2, 1, borderColor);
		cornerTex.SetPixel(3, 1, borderColor);
		cornerTex.SetPixel(4, 1, balloonColor);
		cornerTex.SetPixel(5, 1, balloonColor);
		
		// sixth row (bottom)
		cornerTex.SetPixel(0, 0, Color.clear);
		cornerTex.SetPixel(1, 0, borderColor);
		cornerTex.SetPixel(2, 0, borderColor);
		cornerTex.SetPixel(3, 0, colorAux);
		cornerTex.SetPixel(4, 0, balloonColor);
		cornerTex.SetPixel(5, 0, balloonColor);
		
		// Toggle Apply function
		cornerTex.Apply();
		
		// Adjust the texture according to the corner required
		switch (cornerCode) {
			case CORNER_TOP_LEFT:
			// Any code outside 0 to 3 falls through to the unmirrored top-left corner rather than
			// returning null.
			default:
				// No changes.
				break;
			case CORNER_TOP_RIGHT:
				tex = UsefulFunctions.CopyTextureMirrored(cornerTex, true);		// Horizontal mirrored.
				cornerTex = tex;
				tex = null;
				break;
			case CORNER_BOTTOM_LEFT:
				tex = UsefulFunctions.CopyTextureMirrored(cornerTex, false);	// Vertical mirrored.
				cornerTex = tex;
				tex = null;
				break;
			case CORNER_BOTTOM_RIGHT:
				// The bottom-right corner is a horizontal flip followed by a vertical flip of the
				// top-left drawing. Each flip is a new texture, and the intermediate one is no
				// longer referenced after this case.
				tex = UsefulFunctions.CopyTextureMirrored(cornerTex, true);		// Horizontal mirrored.
				cornerTex = tex;
				tex = UsefulFunctions.CopyTextureMirrored(cornerTex, false);	// Vertical mirrored.
				cornerTex = tex;
				tex = null;
				break;
		}
		
		return cornerTex;
	}

	/// <summary>
	/// Creates a corner tex using one cursor color, homogeneous.
	/// </summary>
	/// <returns>The corner cursor tex.</returns>
	/// <param name="cornerCode">Corner code.</param>
	/// <param name="cursorColor">Cursor color.</param>
	public static Texture2D CreateCornerCursor(int cornerCode, Color cursorColor) {

		Texture2D cornerTex = null;
		Texture2D tex = null;
		
		Color borderColor = cursorColor;					// Border color is cursor color
		
		// The soft pixel keeps the cursor's RGB and halves its alpha. For example, alpha 1 becomes
		// 0.5.
		Color colorAux = new Color(borderColor.r, borderColor.g, borderColor.b, borderColor.a / 2f);

		// The cursor corner is 5x5, one pixel smaller than the FF corner, and has no separate fill
		// color. Everything inside the curve is the cursor color.
		cornerTex = new Texture2D(5, 5);							// Wide: 5 pixels, Tall: 5 pixel
		
		// top row
		cornerTex.SetPixel(0, 4, Color.clear);
		cornerTex.SetPixel(1, 4, Color.clear);
		cornerTex.SetPixel(2, 4, Color.clear);
		cornerTex.SetPixel(3, 4, Color.clear);
		cornerTex.SetPixel(4, 4, Color.clear);
		
		// second row
		cornerTex.SetPixel(0, 3, Color.clear);
		cornerTex.SetPixel(1, 3, Color.clear);
		cornerTex.SetPixel(2, 3, Color.clear);
        cornerTex.SetPixel(3, 3, borderColor);
		cornerTex.SetPixel(4, 3, borderColor);
		
		// third row
		cornerTex.SetPixel(0, 2, Color.clear);
		cornerTex.SetPixel(1, 2, Color.clear);
        cornerTex.SetPixel(2, 2, borderColor);
		cornerTex.SetPixel(3, 2, borderColor);
		cornerTex.SetPixel(4, 2, borderColor);
		
		// fourth row
		cornerTex.SetPixel(0, 1, Color.clear);
        cornerTex.SetPixel(1, 1, borderColor);
		cornerTex.SetPixel(2, 1, borderColor);
		cornerTex.SetPixel(3, 1, borderColor);
		cornerTex.SetPixel(4, 1, borderColor);
		
		// fifth row
		cornerTex.SetPixel(0, 0, Color.clear);
		cornerTex.SetPixel(1, 0, borderColor);
		cornerTex.SetPixel(2, 0, borderColor);
		cornerTex.SetPixel(3, 0, borderColor);
		// Only the innermost bottom pixel is softened. It sits next to the margin's half-alpha
		// column.
		cornerTex.SetPixel(4, 0, colorAux);

		cornerTex.Apply();
		
		// Adjust the texture according to the corner required
		switch (cornerCode) {
		case CORNER_TOP_LEFT:
		default:
			// No changes.
			break;
		case CORNER_TOP_RIGHT:
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, true);		// Horizontal mirrored.
			cornerTex = tex;
			tex = null;
			break;
		case CORNER_BOTTOM_LEFT:
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, false);	// Vertical mirrored.
			cornerTex = tex;
			tex = null;
			break;
		case CORNER_BOTTOM_RIGHT:
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, true);		// Horizontal mirrored.
			cornerTex = tex;
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, false);	// Vertical mirrored.
			cornerTex = tex;
			tex = null;
			break;
		}
		
		return cornerTex;
	}

	/// <summary>
	/// Creates a corner tex using one color for each frame of the corner.
	/// </summary>
	/// <returns>The corner uniform color tex.</returns>
	/// <param name="cornerCode">Corner code.</param>
	/// <param name="uniformColor">Uniform color.</param>
	public static Texture2D CreateCornerUniformColor(int cornerCode, Color uniformColor) {
		
		Texture2D cornerTex = null;
		Texture2D tex = null;
		
		// This uses the same 5x5 shape as the cursor corner, but with no softened pixel at all.
		cornerTex = new Texture2D(5, 5);							// Wide: 5 pixels, Tall: 5 pixel
		
		// top row
		cornerTex.SetPixel(0, 4, Color.clear);
		cornerTex.SetPixel(1, 4, Color.clear);
		cornerTex.SetPixel(2, 4, Color.clear);
		cornerTex.SetPixel(3, 4, Color.clear);
		cornerTex.SetPixel(4, 4, Color.clear);
		
		// second row
		cornerTex.SetPixel(0, 3, Color.clear);
		cornerTex.SetPixel(1, 3, Color.clear);
		cornerTex.SetPixel(2, 3, Color.clear);
		cornerTex.SetPixel(3, 3, uniformColor);
		cornerTex.SetPixel(4, 3, uniformColor);
		
		// third row
		cornerTex.SetPixel(0, 2, Color.clear);
		cornerTex.SetPixel(1, 2, Color.clear);
		cornerTex.SetPixel(2, 2, uniformColor);
		cornerTex.SetPixel(3, 2, uniformColor);
		cornerTex.SetPixel(4, 2, uniformColor);

		// fourth row
		cornerTex.SetPixel(0, 1, Color.clear);
		cornerTex.SetPixel(1, 1, uniformColor);
		cornerTex.SetPixel(2, 1, uniformColor);
		cornerTex.SetPixel(3, 1, uniformColor);
		cornerTex.SetPixel(4, 1, uniformColor);

		// fifth row
		cornerTex.SetPixel(0, 0, Color.clear);
		cornerTex.SetPixel(1, 0, uniformColor);
		cornerTex.SetPixel(2, 0, uniformColor);
		cornerTex.SetPixel(3, 0, uniformColor);
		cornerTex.SetPixel(4, 0, uniformColor);

		cornerTex.Apply();
		
		// Adjust the texture according to the corner required
		switch (cornerCode) {
		// There is no default case here. An unknown code still returns the unmirrored texture,
		// because nothing changes it.
		case (CORNER_TOP_LEFT):
			// No changes.
			break;
		case (CORNER_TOP_RIGHT):
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, true);		// Horizontal
			cornerTex = tex;
			tex = null;
			break;
		case (CORNER_BOTTOM_LEFT):
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, false);	// Vertical
			cornerTex = tex;
			tex = null;
			break;
		case (CORNER_BOTTOM_RIGHT):
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, true);		// Horizontal
			cornerTex = tex;
			tex = UsefulFunctions.CopyTextureMirrored(cornerTex, false);	// Vertical
			cornerTex = tex;
			tex = null;
			break;
		}
		
		return cornerTex;
	}

	/// <summary>
	/// Creates a margin tex in a composition based on a color gradient (used in the Final Fantasy franchise).
	/// </summary>
	/// <returns>The margin tex</returns>
	/// <param name="marginCode">Margin code.</param>
	/// <param name="balloonColor">Balloon color.</param>
	public static Texture2D CreateMarginFF(int marginCode, Color balloonColor) {
		
		Texture2D marginTex = null;

		Color borderColor = new Color(1f, 1f, 1f, 1f);					// Border color is white
		
		Color colorAux = new Color((borderColor.r + balloonColor.r) / 2f,
		                           (borderColor.g + balloonColor.g) / 2f,
		                           (borderColor.b + balloonColor.b) / 2f,
		                           (borderColor.a + balloonColor.a) / 2f);

		// The margin is a 1-pixel strip meant to be stretched along an edge. Its 6-pixel depth
		// matches the FF corner.
		switch (marginCode) {

			case MARGIN_TOP:			
			// Unknown codes draw the top margin instead of returning null, so the check before
			// Apply never fails for this method.
			default:
				
				marginTex = new Texture2D(1, 6);							// Wide: 1 pixel, Tall: 6 pixel

				// Top margin from texture bottom to top: fill, fill, fill, blend, border, border.
				// The white border lands on the outer (upper) side.
				marginTex.SetPixel(0, 0, balloonColor);
				marginTex.SetPixel(0, 1, balloonColor);
				marginTex.SetPixel(0, 2, balloonColor);
				marginTex.SetPixel(0, 3, colorAux);
				marginTex.SetPixel(0, 4, borderColor);
				marginTex.SetPixel(0, 5, borderColor);
				break;

			case MARGIN_BOTTOM:				
				
				marginTex = new Texture2D(1, 6);							// Wide: 1 pixel, Tall: 6 pixel

				// The bottom margin is the top margin reversed, with the border on the lower,
				// outer side.
				marginTex.SetPixel(0, 0, borderColor);
				marginTex.SetPixel(0, 1, borderColor);
				marginTex.SetPixel(0, 2, colorAux);
				marginTex.SetPixel(0, 3, balloonColor);
				marginTex.SetPixel(0, 4, balloonColor);
				marginTex.SetPixel(0, 5, balloonColor);
				break;

			case MARGIN_LEFT:				
				
				marginTex = new Texture2D(6, 1);							// Wide: 6 pixels, Tall: 1 pixel
				
				// The left margin has the border on x = 0, the outer side.
				marginTex.SetPixel(0, 0, borderColor);
				marginTex.SetPixel(1, 0, borderColor);
				marginTex.SetPixel(2, 0, colorAux);
				marginTex.SetPixel(3, 0, balloonColor);
				marginTex.SetPixel(4, 0, balloonColor);
				marginTex.SetPixel(5, 0, balloonColor);
				break;

			case MARGIN_RIGHT:				
				
				marginTex = new Texture2D(6, 1);							// Wide: 6 pixels, Tall: 1 pixel
				
				// The right margin is the left margin reversed.
				marginTex.SetPixel(0, 0, balloonColor);
				marginTex.SetPixel(1, 0, balloonColor);
				marginTex.SetPixel(2, 0, balloonColor);
				marginTex.SetPixel(3, 0, colorAux);
				marginTex.SetPixel(4, 0, borderColor);
				marginTex.SetPixel(5, 0, borderColor);
				break;
		}

		if (marginTex != null) {	// Just an extra safety check.
			marginTex.Apply();
		}
		return marginTex;
	}

	/// <summary>
	/// Creates a margin tex using one cursor color, homogeneous.
	/// </summary>
	/// <returns>The margin cursor tex.</returns>
	/// <param name="marginCode">Margin code.</param>
	/// <param name="cursorColor">Cursor color.</param>
	public static Texture2D CreateMarginCursor(int marginCode, Color cursorColor) {
		
		Texture2D marginTex = null;
		
		Color borderColor = cursorColor;
		
		Color colorAux = new Color(borderColor.r, borderColor.g, borderColor.b, borderColor.a / 2f);
		// Alpha is halved twice along the inner edge. For example, alpha 1 gives 0.5 for the soft
		// pixel and 0.25 for the faintest one. The fade runs toward the balloon's inside.
		Color colorMin = new Color(borderColor.r, borderColor.g, borderColor.b, colorAux.a / 2f);
		
		// There is no default case. An unknown margin code leaves the texture null, which is
		// returned as is.
		switch (marginCode) {
		case MARGIN_TOP:			
			
			marginTex = new Texture2D(1, 5);							// Wide: 1 pixel, Tall: 5 pixel
			
			// The three full-alpha pixels face outward (top). The fading pixels face the balloon's
			// inside.
			marginTex.SetPixel(0, 4, borderColor);
			marginTex.SetPixel(0, 3, borderColor);
			marginTex.SetPixel(0, 2, borderColor);
			marginTex.SetPixel(0, 1, colorAux);
			marginTex.SetPixel(0, 0, colorMin);
			break;
			
		case MARGIN_BOTTOM:				
			
			marginTex = new Texture2D(1, 5);							// Wide: 1 pixel, Tall: 5 pixel
			
			marginTex.SetPixel(0, 4, colorMin);
			marginTex.SetPixel(0, 3, colorAux);
			marginTex.SetPixel(0, 2, borderColor);
			marginTex.SetPixel(0, 1, borderColor);
			marginTex.SetPixel(0, 0, borderColor);
			break;
			
		case MARGIN_LEFT:				
			
			marginTex = new Texture2D(5, 1);							// Wide: 5 pixels, Tall: 1 pixel
			
			marginTex.SetPixel(0, 0, borderColor);
			marginTex.SetPixel(1, 0, borderColor);
			marginTex.SetPixel(2, 0, borderColor);
			marginTex.SetPixel(3, 0, colorAux);
			marginTex.SetPixel(4, 0, colorMin);
			break;
			
		case MARGIN_RIGHT:				
			
			marginTex = new Texture2D(5, 1);							// Wide: 5 pixels, Tall: 1 pixel
			
			marginTex.SetPixel(0, 0, colorMin);
			marginTex.SetPixel(1, 0, colorAux);
			marginTex.SetPixel(2, 0, borderColor);
			marginTex.SetPixel(3, 0, borderColor);
			marginTex.SetPixel(4, 0, borderColor);
			break;
		}
		
		if (marginTex != null) {	// Just an extra safety check.
			marginTex.Apply();
		}
		return marginTex;
	}

	/// <summary>
	/// Creates a margin tex using one color for each frame of the margin.
	/// </summary>
	/// <returns>The margin uniform color tex.</returns>
	/// <param name="marginCode">Margin code.</param>
	/// <param name="uniformColor">Uniform color.</param>
	public static Texture2D CreateMarginUniformColor(int marginCode, Color uniformColor) {
		
		Texture2D marginTex = null;
		
		switch (marginCode) {
			// Top and bottom are identical because the strip is one solid color. The same holds
			// for left and right.
			case MARGIN_TOP:			
			case MARGIN_BOTTOM:				
				
				marginTex = new Texture2D(1, 5);							// Wide: 1 pixel, Tall: 5 pixel
				
				marginTex.SetPixel(0, 0, uniformColor);
				marginTex.SetPixel(0, 1, uniformColor);
				marginTex.SetPixel(0, 2, uniformColor);
				marginTex.SetPixel(0, 3, uniformColor);
				marginTex.SetPixel(0, 4, uniformColor);
				break;
				
			case MARGIN_LEFT:				
			case MARGIN_RIGHT:				
				
				// An unknown code matches no case and returns null.
				marginTex = new Texture2D(5, 1);							// Wide: 5 pixels, Tall: 1 pixel
				
				marginTex.SetPixel(0, 0, uniformColor);
				marginTex.SetPixel(1, 0, uniformColor);
				marginTex.SetPixel(2, 0, uniformColor);
				marginTex.SetPixel(3, 0, uniformColor);
				marginTex.SetPixel(4, 0, uniformColor);
				break;
		}
		
		if (marginTex != null) {	// Just an extra safety check.
			marginTex.Apply();
		}
		return marginTex;
	}

} // end BalloonDecorator

/******************************************************************************
 * Replacement (not the original script) for TextureScaleNoMutex, the outside
 * Unity texture-scaling class BalloonInventory calls: Bilinear resizes the
 * texture in place, each new pixel a bilinear sample of the old ones.
 *****************************************************************************/
using UnityEngine;

public class TextureScaleNoMutex
{
	public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
	{
		Color[] source = texture.GetPixels();
		int oldWidth = texture.width;
		int oldHeight = texture.height;
		Color[] scaled = new Color[newWidth * newHeight];
		// Steps between the source pixels that the first and last new pixels land on.
		float ratioX = newWidth > 1 ? (float)(oldWidth - 1) / (newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (float)(oldHeight - 1) / (newHeight - 1) : 0f;

		for(int y = 0; y < newHeight; y++)
		{
			float sourceY = y * ratioY;
			int y0 = Mathf.FloorToInt(sourceY);
			int y1 = Mathf.Min(y0 + 1, oldHeight - 1);
			float fy = sourceY - y0;
			for(int x = 0; x < newWidth; x++)
			{
				float sourceX = x * ratioX;
				int x0 = Mathf.FloorToInt(sourceX);
				int x1 = Mathf.Min(x0 + 1, oldWidth - 1);
				float fx = sourceX - x0;
				Color bottom = Color.Lerp(source[y0 * oldWidth + x0], source[y0 * oldWidth + x1], fx);
				Color top = Color.Lerp(source[y1 * oldWidth + x0], source[y1 * oldWidth + x1], fx);
				scaled[y * newWidth + x] = Color.Lerp(bottom, top, fy);
			}
		}

		texture.Resize(newWidth, newHeight);
		texture.SetPixels(scaled);
		texture.Apply();
	}
}

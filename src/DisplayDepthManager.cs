using UnityEngine;

/// <summary>
/// Gives the depth (the z of a GUITexture or GUIText object) of each GUI layer. The depth rises
/// with the layer code, one whole unit per layer, so the offsets callers add on top of a layer
/// (up to 0.15) never reach the next one.
/// </summary>
public class DisplayDepthManager
{
	// Distance between the depths of two consecutive layers.
	public const float DEPTH_PER_LAYER = 1f;

	public static float GetElementDepth(int code)
	{
		return code * DEPTH_PER_LAYER;
	}
}

/*
 * Layer numbers, one-bit masks and fixed colours. Each mask is 1 shifted left by its layer: Trees,
 * layer 10, gives 1 << 10 = 1024. Masks are combined with |. The Color32 bytes convert to 0 to 1
 * floats, so 255 gives 1.
 */
using UnityEngine;

/// <summary>
/// Layer indices. Layer 17 is the liquid layer (IceDrawing.liquidLayer).
/// </summary>
public static class LayerConstants
{
	public const int Default = 0, IgnoreRaycast = 2, NGUI = 5, DrawOnTop = 8, NoDraw = 9, Trees = 10, Stickman = 11, Terrain = 12;
}

public static class LayerMaskConstants
{
	public const int NGUI = 1 << LayerConstants.NGUI, IgnoreRaycast = 1 << LayerConstants.IgnoreRaycast, Trees = 1 << LayerConstants.Trees,
		Stickman = 1 << LayerConstants.Stickman, Terrain = 1 << LayerConstants.Terrain, NoDraw = 1 << LayerConstants.NoDraw;
}

public static class EpicColors
{
	public static readonly Color Yellow = new Color32(255, 214, 0, 255), BlizzardBlue = new Color32(172, 229, 238, 255), Green = new Color32(60, 179, 60, 255);
}

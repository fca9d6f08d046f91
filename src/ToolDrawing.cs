using UnityEngine;

/// <summary>
/// A drawing used as a tool, held by its handle.
/// </summary>
public abstract class ToolDrawing : Drawing
{
	public ToolType toolType;
	// The handle's place in the drawing, normalised.
	protected Vector2 _handleOrigin;
}

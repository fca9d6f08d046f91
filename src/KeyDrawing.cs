/*
 * Configures the drawing as a yellow key tool with its handle origin near the left edge, and names
 * new instances through Localization.
 */
using UnityEngine;

public class KeyDrawing : ToolDrawing {
    public KeyDrawing() : base() { }

    public override void Awake() {
        base.Awake();

        toolType = ToolType.Key;
        drawingType = DrawingType.Key;

        _handleOrigin = new Vector2(0.1f, 0.5f);
    }

    public override void Start()
    {
        base.Start();

        // Set in Start after base.Start, so it replaces any color assigned earlier.
        _lineColor = EpicColors.Yellow;
    }

    override public Drawing NewDrawingOfThisType() {
        KeyDrawing drawing = new GameObject().AddComponent<KeyDrawing>();
        drawing.gameObject.name = Localization.Get(drawingType.ToString());
        return drawing;
    }
}

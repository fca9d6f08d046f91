/// <summary>
/// A drawing that stays in the world where it is drawn.
/// </summary>
public abstract class WorldDrawing : Drawing
{
}

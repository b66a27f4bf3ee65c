/// <summary>
/// One property of the text effect's label, changed from a start to an end value over some seconds.
/// </summary>
public abstract class TextTween {
	public float seconds;

	public abstract void Apply(TextEffect effect, float progress);
}

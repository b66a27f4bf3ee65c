using UnityEngine;

/// <summary>
/// Moves the label by an offset from its screen position.
/// </summary>
public class TextPositionTween : TextTween {
	Vector3 from, to;

	public TextPositionTween(Vector3 from, Vector3 to, float seconds) {
		this.from = from; this.to = to; this.seconds = seconds;
	}

	public override void Apply(TextEffect effect, float progress) {
		effect.transform.localPosition = effect.origin + Vector3.Lerp(from, to, progress);
	}
}

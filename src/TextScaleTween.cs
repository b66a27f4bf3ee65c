/*
 * Scales the text effect object uniformly, lerping the factor from one value to the other with
 * progress.
 */
using UnityEngine;

public class TextScaleTween : TextTween {
	float from, to;

	public TextScaleTween(float from, float to, float seconds) {
		this.from = from; this.to = to; this.seconds = seconds;
	}

	public override void Apply(TextEffect effect, float progress) {
		effect.transform.localScale = Vector3.one * Mathf.Lerp(from, to, progress);
	}
}

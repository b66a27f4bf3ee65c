/*
 * Fades the text effect's label from one color to the other as progress goes from 0 to 1.
 */
using UnityEngine;

public class TextColorTween : TextTween {
	Color from, to;

	public TextColorTween(Color from, Color to, float seconds) {
		this.from = from; this.to = to; this.seconds = seconds;
	}

	public override void Apply(TextEffect effect, float progress) {
		effect.label.color = Color.Lerp(from, to, progress);
	}
}

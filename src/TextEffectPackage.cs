using UnityEngine;

/// <summary>
/// Tweens that play together on the text effect's label; it lasts as long as its longest tween.
/// </summary>
public class TextEffectPackage {
	TextTween[] tweens;

	public TextEffectPackage(params TextTween[] tweens) {
		this.tweens = tweens;
	}

	public float Duration {
		get {
			float d = 0f;
			foreach (TextTween t in tweens) {
				if (t.seconds > d) d = t.seconds;
			}
			return d;
		}
	}

	public void Apply(TextEffect effect, float time) {
		foreach (TextTween t in tweens) {
			t.Apply(effect, t.seconds > 0f ? Mathf.Clamp(time / t.seconds, 0f, 1f) : 1f);
		}
	}
}

using UnityEngine;

/// <summary>
/// Bought feed; dropped within reach of a sheep, the nearest one eats it.
/// </summary>
public class Feed : MBehaviour {
	public int id;
	public float reach = 1f;

	void OnPress(bool pressed) {
		if (pressed) return;
		Sheep eater = null;
		float best = reach * reach;
		foreach (Sheep s in SaveData.instance.Sheeps) {
			if (s == null) continue;
			float dx = s.transform.position.x - transform.position.x, dy = s.transform.position.y - transform.position.y;
			if (dx * dx + dy * dy <= best) {
				best = dx * dx + dy * dy;
				eater = s;
			}
		}
		if (eater != null) eater.Eat(this);
	}
}

/*
 * Floating texts are queued on one lazily created TextEffect object that survives scene loads.
 * Play drains the queue in a coroutine, resets the label for each entry and runs each package
 * frame by frame through Run. The playing flag keeps a second coroutine from starting while one
 * runs. Release destroys the object, so the next call builds it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Floating texts shown one after another on one label: the first package, a pause, then the second.
/// </summary>
public class TextEffect : MonoBehaviour {
	class Entry {
		public string text;
		public int size;
		public Vector3 position;
		public TextEffectPackage first, then;
		public float delay;
	}

	static TextEffect instance;
	public UILabel label;
	public Vector3 origin;
	Queue<Entry> queue = new Queue<Entry>();
	bool playing;

	public static void PlayOnQueueAndForget(string text, int size, Vector3 screenPosition, TextEffectPackage first, float delay, TextEffectPackage then) {
		if (instance == null) {
			GameObject o = new GameObject("Text Effect");
			DontDestroyOnLoad(o);
			instance = o.AddComponent<TextEffect>();
			instance.label = o.AddComponent<UILabel>();
			instance.label.enabled = false;
		}
		Entry e = new Entry();
		e.text = text; e.size = size; e.position = screenPosition; e.first = first; e.delay = delay; e.then = then;
		instance.queue.Enqueue(e);
		if (!instance.playing) {
			instance.StartCoroutine(instance.Play());
		}
	}

	public static void Release() {
		if (instance != null) {
			Destroy(instance.gameObject);
		}
		instance = null;
	}

	IEnumerator Play() {
		playing = true;
		while (queue.Count > 0) {
			Entry e = queue.Dequeue();
			// origin is set before any tween runs, so TextPositionTween offsets from this entry's
			// screen position.
			origin = e.position;
			transform.localPosition = origin;
			transform.localScale = Vector3.one;
			label.text = e.text;
			label.fontSize = e.size;
			label.color = Color.white;
			label.enabled = true;
			yield return Run(e.first);
			yield return new WaitForSeconds(e.delay);
			yield return Run(e.then);
		}
		label.enabled = false;
		label.text = string.Empty;
		playing = false;
	}

	IEnumerator Run(TextEffectPackage package) {
		// A null package is skipped, so first or then may be left out; the delay between them
		// still runs.
		if (package == null) yield break;
		float t = 0f;
		package.Apply(this, 0f);
		while (t < package.Duration) {
			yield return null;
			t += Time.deltaTime;
			package.Apply(this, t);
		}
	}
}

/*
 * Shows queued dialog lines in a window, typing them out one character at a time. Add queues a
 * line and, if the window is hidden, starts a coroutine. It slides the speaker in, types each line
 * and waits for a new touch. Then it runs that line's callback, drops the line, and fades and
 * slides the window out. Update turns touch starts into the press flag that the coroutine reads.
 * Awake must run before any static call, because they all go through the stored instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogWindow : MonoBehaviour {
	public GameObject window;
	public UISprite windowSprite;
	public UILabel dialogLabel;
	public GameObject dialogArrow;
	public GameObject dialogStop;
	public Transform speakerSprite;
	public Vector3 speakerStartPos;
	public Vector3 speakerEndPos;
	public float speakerFlyinSpeed = 2.5f;
	static DialogWindow instance;
	/// <summary>
	/// Listeners that run once the window has closed with the queue empty.
	/// </summary>
	GenericCallback cb;
	List<Dialog> dialogs = new List<Dialog>();
	/// <summary>
	/// Set only when a touch begins after none were down, and kept until every finger lifts or the
	/// loop clears it.
	/// </summary>
	bool pressed;
	bool touching;

	void Awake() {
		instance = this;
	}

	public static void Add(Dialog dialog) {
		instance.dialogs.Add(dialog);
		// While the window is active the running loop picks up new entries, so no second coroutine
		// is needed.
		if(!instance.window.activeSelf)
			instance.StartCoroutine(instance.dialogLoop());
	}

	public static void AddListener(GenericCallback callback) {
		instance.cb += callback;
	}

	public static void RemoveListener(GenericCallback callback) {
		instance.cb -= callback;
	}

	void Update() {
		if(touching) {
			if(Input.touchCount == 0) {
				touching = false;
				pressed = false;
			}
		} else if(!touching && Input.touchCount > 0) {
			touching = true;
			pressed = true;
		}
	}

	IEnumerator dialogLoop() {
		float timer = 0;
		float speed = 16f;
		float pressedSpeed = 160f;

		dialogLabel.text = string.Empty;
		dialogArrow.SetActive(false);
		dialogStop.SetActive(false);

		speakerSprite.localPosition = speakerStartPos;
		// The last sequence's fade-out left the window sprite transparent.
		windowSprite.alpha = 1;
		window.SetActive(true);

		while(timer < 1) {
			timer += Time.deltaTime * speakerFlyinSpeed;
			speakerSprite.localPosition = Vector3.Lerp(speakerStartPos, speakerEndPos, timer);
			yield return null;
		}

		while(dialogs.Count > 0) {
			dialogLabel.text = string.Empty;
			dialogArrow.SetActive(false);
			dialogStop.SetActive(false);
			int charPos = 0;
			while(charPos < dialogs[0].content.Length) {

				// A '[' run jumps to its closing ']', so the bracketed text appears in one step.
				while(dialogs[0].content[charPos] == '[') {
					charPos = dialogs[0].content.IndexOf(']', charPos);
				}

				if(charPos < dialogs[0].content.Length) {
					dialogLabel.text = dialogs[0].content.Substring(0, charPos + 1);
				}

				charPos++;
				timer = 0;
				// Each character waits about 1/16 s, or 1/160 s while pressed, but at least one
				// frame.
				while(timer < 1) {
					timer += Time.deltaTime * ((pressed) ? pressedSpeed : speed);
					yield return null;
				}
			}

			if(dialogs.Count == 1)
				dialogStop.SetActive(true);
			else
				dialogArrow.SetActive(true);

			// Clearing here stops the press that sped up typing from also dismissing the line.
			pressed = false;
			while(!pressed) {
				yield return null;
			}
			pressed = false;
			if(dialogs[0].callback != null)
				dialogs[0].callback(true);
			dialogs.RemoveAt(0);
		}

		// At 3.3 the fade ends in about 0.3 s, before the 0.4 s slide-out at speed 2.5.
		StartCoroutine(windowFadeOut(3.3f));
		timer = 0;
		while(timer < 1) {
			timer += Time.deltaTime * speakerFlyinSpeed;
			speakerSprite.localPosition = Vector3.Lerp(speakerEndPos, speakerStartPos, timer);
			yield return null;
		}
		window.SetActive(false);

		// A line added during the slide-out starts the loop again.
		if(dialogs.Count > 0)
			StartCoroutine(dialogLoop());
		else if(cb != null) {
			cb(true);
		}
	}

	IEnumerator windowFadeOut(float speed) {
		float timer = 0;
		while(timer < 1) {
			timer += Time.deltaTime * speed;
			windowSprite.alpha = Mathf.Lerp(1, 0, timer);
			yield return null;
		}
	}
}

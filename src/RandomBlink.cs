/*
 * Fires the animator's blink trigger at random intervals of 5 to 10 seconds, from a coroutine
 * started on every enable.
 */
using UnityEngine;
using System.Collections;

public class RandomBlink : MonoBehaviour {
	public Animator anim;
	void OnEnable() {
		StartCoroutine(blinking());
	}

	IEnumerator blinking() {
		while (true) {
			yield return new WaitForSeconds(Random.Range(5.0f, 10.0f));
			anim.SetTrigger("blink");
		}
	}
}

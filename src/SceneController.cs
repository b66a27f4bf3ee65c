/*
 * Awake stores the instance statically for Release to destroy and clear; ChangeScene hides
 * Loading, then loads the scene with build index idx.
 */
using UnityEngine;

public class SceneController : MonoBehaviour {
	private static SceneController instance;
	public GameObject[] scene = new GameObject[4];
	public GameObject[] scenePrefab = new GameObject[4];
	public int CurrentScene = 1;

	void Awake() {
		instance = this;
	}

	public static void Release() {
		Destroy(instance.gameObject);
		instance = null;
	}

	public static void ChangeScene(int idx, bool destroyCurrent = false) {
		Loading.Hide();
		Application.LoadLevel(idx);
	}
}

// A value growing by step every interval seconds of play, counted by a looper that survives scene loads.
using UnityEngine;

public class LogTime {
	float interval, step;
	LogTimeLooper looper;

	public LogTime(float interval, float step) {
		this.interval = interval;
		this.step = step;
		GameObject go = new GameObject("LogTime Looper");
		looper = go.AddComponent<LogTimeLooper>();
		Object.DontDestroyOnLoad(go);
	}

	public void renameLooper(string name) {
		looper.gameObject.name = name;
	}

	public void setTime(float value) {
		looper.seconds = value / step * interval;
	}

	public static implicit operator float(LogTime t) {
		return t == null ? 0 : t.looper.seconds / t.interval * t.step;
	}
}

public class LogTimeLooper : MonoBehaviour {
	public float seconds;

	void Update() {
		seconds += Time.deltaTime;
	}
}

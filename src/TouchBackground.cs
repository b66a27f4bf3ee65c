using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The farm's ground: dragging it pans worldCam sideways up to the door stoppers; it also finds free
/// spots on the ground (a rectangle around this object) for dropped and spawned things.
/// </summary>
public class TouchBackground : MBehaviour {
	public Camera worldCam;
	public DoorStopper left, right;
	public Vector2 groundMin = new Vector2(-20f, -5f), groundMax = new Vector2(30f, 1f);
	public float spacing = 1f;
	public int topLayer;

	static TouchBackground instance;
	static List<Draggable> nonStackables = new List<Draggable>();

	public static int TopLayer {
		get { return instance != null ? instance.topLayer : 0; }
	}

	void Awake() {
		instance = this;
	}

	void OnDrag(Vector2 delta) {
		if (!enabled) return;
		// Screen pixels to world units of the orthographic camera; the view moves against the finger.
		float dx = -delta.x * 2f * worldCam.orthographicSize / Screen.height;
		if ((dx > 0f && right.stop) || (dx < 0f && left.stop)) return;
		worldCam.transform.localPosition += new Vector3(dx, 0f, 0f);
	}

	public static void AddNonStackable(Draggable item) {
		if (!nonStackables.Contains(item)) nonStackables.Add(item);
	}

	public static Vector3 WorldPoint(float z) {
		Vector3 p = instance.worldCam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, z));
		return new Vector3(p.x, p.y, z);
	}

	public static Vector3 ClosestMovable(Vector3 pos, float radius) {
		return OnGround(pos);
	}

	public static Vector3 ClosestMovable(Draggable item, Vector3 pos, float radius) {
		return ClosestMovable(item, pos, radius, 8);
	}

	// Searches rings of growing size (steps of them up to radius) for the nearest free ground spot.
	public static Vector3 ClosestMovable(Draggable item, Vector3 pos, float radius, int steps) {
		Vector3 best = OnGround(pos);
		nonStackables.RemoveAll(n => n == null);
		if (IsFree(item, best)) return best;
		for (int i = 1; i <= steps; i++) {
			float r = radius * i / steps, bestDist = float.MaxValue;
			Vector3 found = best;
			for (int j = 0; j < 6 * i; j++) {
				double a = j * System.Math.PI * 2 / (6 * i);
				Vector3 c = OnGround(pos + new Vector3(r * (float)System.Math.Cos(a), r * (float)System.Math.Sin(a), 0f));
				float d = (c.x - pos.x) * (c.x - pos.x) + (c.y - pos.y) * (c.y - pos.y);
				if (d < bestDist && IsFree(item, c)) {
					bestDist = d;
					found = c;
				}
			}
			if (bestDist < float.MaxValue) return found;
		}
		return best;
	}

	static Vector3 OnGround(Vector3 p) {
		if (instance == null) return p;
		Vector3 o = instance.transform.position;
		return new Vector3(Mathf.Clamp(p.x, o.x + instance.groundMin.x, o.x + instance.groundMax.x),
			Mathf.Clamp(p.y, o.y + instance.groundMin.y, o.y + instance.groundMax.y), p.z);
	}

	static bool IsFree(Draggable item, Vector3 p) {
		float min = instance != null ? instance.spacing : 1f;
		foreach (Draggable n in nonStackables) {
			if (n == item || !n.gameObject.activeSelf) continue;
			Vector3 q = n.transform.position;
			if ((q.x - p.x) * (q.x - p.x) + (q.y - p.y) * (q.y - p.y) < min * min) return false;
		}
		return true;
	}
}

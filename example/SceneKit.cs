// The host's part: what Unity's scene files and inspector would hold, built as code.
using System;
using UnityEngine;

public static class SceneKit
{
	// A new object under parent (a root when parent is null).
	public static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		if (!active) go.SetActive(false);
		return go;
	}

	// A new object holding T, set up by init.
	public static T Make<T>(string name, GameObject parent = null, Action<T> init = null, bool active = true) where T : Component
	{
		var go = Make(name, parent, active);
		var c = go.GetComponent<T>() ?? go.AddComponent<T>();
		init?.Invoke(c);
		return c;
	}

	// A button: a sprite, a collider and the script T.
	public static T Button<T>(string name, GameObject parent, Action<T> init = null) where T : Component
	{
		var go = Make(name, parent);
		go.AddComponent<UISprite>();
		go.AddComponent<Collider>();
		var c = go.AddComponent<T>();
		init?.Invoke(c);
		return c;
	}

	// NGUI's touch on an object: OnPress(true), a frame, OnPress(false), OnClick; none on a disabled collider.
	public static void Press(GameObject go, Action frame)
	{
		if (go.collider is { enabled: false }) return;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		frame();
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	public static UILabel Label(string name, GameObject parent, string text = "")
		=> Make<UILabel>(name, parent, l => l.text = text);
}

// Stands in for NGUI's widgets: components that hold what the game sets on them (no drawing).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public float alpha { get { return color.a; } set { color.a = Mathf.Clamp01(value); } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
	public Transform cachedTransform { get { return transform; } }
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 20;
	public int maxLineCount;
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public bool isSelected;
	string mValue = "";
	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; if (label != null) label.text = mValue; }
	}
	// The player's Enter: OnSubmit to the input's object, as NGUI's input sends it to its receiver.
	public void Submit() { gameObject.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver); }
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
	public Vector4 baseClipRegion;
	public Vector4 finalClipRegion { get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); } }
	public Transform cachedTransform { get { return transform; } }
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public List<string> lines = new List<string>();
	public void Add(string line) { lines.Add(line); Show(); }
	public void Clear() { lines.Clear(); Show(); }
	void Show() { if (textLabel != null) textLabel.text = string.Join("\n", lines); }
}

public class UIProgressBar : MonoBehaviour
{
	float mValue;
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
	// What the scene wires to the slider's change, called after a drag has moved the value.
	public System.Action onChange;

	// A drag across the slider moves its value by the distance over its width (its widget's, else 100).
	void OnDrag(Vector2 delta)
	{
		var w = GetComponent<UIWidget>();
		value += delta.x / (w != null ? w.width : 100);
		if (onChange != null) onChange();
	}
}

public class UIScrollView : MonoBehaviour
{
	public System.Action onStoppedMoving;
	public UIProgressBar horizontalScrollBar;
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }
	public State state;
	public void SetState(State s, bool instant) { state = s; }
}

public class UIButton : UIButtonColor
{
	// What the scene wires the button to, called on release as OnClick is.
	public System.Action onClick;
	void OnClick() { if (onClick != null) onClick(); }
}

public static class NGUIText
{
	static readonly Regex symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?(?:b|i|u|s|c|sub|sup|url(?:=[^\]]*)?))\]");
	public static string StripSymbols(string text) { return text == null ? null : symbols.Replace(text, ""); }
}

public static class UITooltip
{
	public static string text;
	public static void ShowText(string t) { text = t; Debug.Log("Tooltip: " + t); }
}

// Stands in for Android Native's dialog and Union Assets' event dispatcher: a dialog prints itself and waits for the host's AndroidDialog.Answer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public string name;
		public object data;
		public EventDispatcher dispatcher;
	}

	public class EventDispatcher
	{
		readonly List<KeyValuePair<string, Action<CEvent>>> listeners = new List<KeyValuePair<string, Action<CEvent>>>();
		public void addEventListener(string name, Action<CEvent> f) { listeners.Add(new KeyValuePair<string, Action<CEvent>>(name, f)); }
		public void removeEventListener(string name, Action<CEvent> f) { listeners.Remove(new KeyValuePair<string, Action<CEvent>>(name, f)); }
		public void dispatch(string name, object data)
		{
			var e = new CEvent { name = name, data = data, dispatcher = this };
			foreach (var l in listeners.ToArray()) if (l.Key == name) l.Value(e);
		}
	}
}

public enum AndroidDialogResult { YES, NO }

public class AndroidDialog : UnionAssets.FLE.EventDispatcher
{
	static readonly List<AndroidDialog> open = new List<AndroidDialog>();
	public string title, message, yes, no;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		// Unlike the plugin, no native alert appears on screen.
		var d = new AndroidDialog { title = title, message = message, yes = yes, no = no };
		open.Add(d);
		Debug.Log("Dialog: " + title + ": " + message + " [" + yes + " / " + no + "]");
		return d;
	}

	public static AndroidDialog Open { get { return open.Count > 0 ? open[open.Count - 1] : null; } }

	public static void Answer(bool yes)
	{
		AndroidDialog d = Open;
		if (d == null) return;
		open.Remove(d);
		Debug.Log("Dialog answered: " + (yes ? d.yes : d.no));
		d.dispatch("complete", (int)(yes ? AndroidDialogResult.YES : AndroidDialogResult.NO));
	}
}

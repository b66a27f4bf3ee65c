// The game's text table: one JSON object of key: text, looked up by key; dialog lines go to DialogWindow.
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace TextLocalization {
	public static class Language {
		static Dictionary<string, string> texts = new Dictionary<string, string>();

		/// <summary>
		/// A missing resource leaves the current table untouched.
		/// </summary>
		public static void loadFromResources(string path) {
			TextAsset asset = Resources.Load(path) as TextAsset;
			if (asset != null)
				setLanguage(asset.text);
		}

		public static void setLanguage(string json) {
			texts.Clear();
			appendLanguage(json);
		}

		/// <summary>
		/// Keys already present are overwritten and other keys are kept, so later appends win.
		/// </summary>
		public static void appendLanguage(string json) {
			if (JSON.Parse(json) is JSONClass table)
				for (int i = 0; i < table.Count; i++)
					texts[table.getKeyAt(i)] = table[i];
		}

		public static string text(string key) {
			string t;
			// A null key, an unknown key or a null text gives back the key itself, so missing
			// texts show their key.
			return key != null && texts.TryGetValue(key, out t) && t != null ? t : key;
		}

		public static Dialog dialog(string key, GenericCallback callback = null) {
			return new Dialog(text(key), callback);
		}

		/// <summary>
		/// The text serves as the format string; for a key that has no text, the key itself is
		/// formatted.
		/// </summary>
		public static Dialog dialog(string key, object arg0, object arg1 = null) {
			return new Dialog(string.Format(text(key), arg0, arg1), null);
		}
	}
}

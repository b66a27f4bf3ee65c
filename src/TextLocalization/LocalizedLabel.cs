// A fixed label showing the text table's text for its key, redrawn when shown and on SysSettingPanel's UpdateLocalized.
using UnityEngine;

namespace TextLocalization {
	public class LocalizedLabel : MonoBehaviour {
		public string key;

		void OnEnable() {
			UpdateLocalized();
		}

		void UpdateLocalized() {
			GetComponent<UILabel>().text = Language.text(key);
		}
	}
}

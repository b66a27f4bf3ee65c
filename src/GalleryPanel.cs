/*
 * Gallery page that lists the breeds of one star level across a fixed set of GallerySheep slots.
 * SetPanel picks the level, rebinds and refreshes the slots, then resets the scroll.
 */
using UnityEngine;

public class GalleryPanel : MonoBehaviour, IRadioSwitch {
	public UIPanel myPanel;
	public GallerySheep[] sheeps = new GallerySheep[16];
	private int star;
	public void SetPanel(int idx) {
		star = idx;
		OnEnable();
		for (int i = 0; i < sheeps.Length; i ++) {
			sheeps[i].Refresh();
		}
		// Folds the clip offset back into the transform and zeroes it, which returns the view to
		// its start.
		myPanel.cachedTransform.localPosition += new Vector3(myPanel.clipOffset.x, myPanel.clipOffset.y, 0);
		myPanel.clipOffset = Vector2.zero;
	}
	void OnEnable() {
		for (int i = 0; i < sheeps.Length; i ++) {
			// Slots past the level's breed count are hidden.
			if (ShephardConfig.BreedList[star].Count>i) {
				sheeps[i].SetBreed(ShephardConfig.BreedList[star][i]);
			} else {
				sheeps[i].gameObject.SetActive(false);
			}
		}
	}
}

/*
 * One gallery slot for a sheep breed. The breed is drawn white once at least one of it has been
 * sold, and black otherwise. Each frame the slot checks whether its sprite lies inside the parent
 * panel's clip region and toggles the sheep only when that changes. Pressing an unlocked slot
 * shows a tooltip with the breed name and sold count.
 */
using UnityEngine;

public class GallerySheep : MBehaviour {
	SheepSprite sheep;
	UIPanel panel;
	UISprite mySprite;
	bool isVisible = false;
	string breed;
	bool inited = false;
	bool unlocked;
	public void SetBreed(string breedName) {
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		breed = breedName;
	}
	
	void OnEnable () {
		// Components are looked up once, on the first enable.
		if (!inited) {
			mySprite = GetComponent<UISprite>();
			sheep = GetComponent<SheepSprite>();
			panel = transform.parent.GetComponent<UIPanel>();
			inited = true;
		}
		if (breed!=null) {
			sheep.Toggle(isVisible, true);
			// Drawing is deferred by 0.2 seconds to ShowSheep, after the sheep is toggled to the
			// current visibility.
			Invoke("ShowSheep", 0.2f);
		}
	}

	void ShowSheep() {
		unlocked = SaveData.instance.sheepSold[breed].AsInt>0;
		if (unlocked) {
			sheep.TurnWhite();
		}
		sheep.Show(breed, true);
		if (!unlocked) {
			sheep.TurnBlack();
		}
		sheep.Toggle(isVisible, true);
	}

	public void Refresh() {
		if (breed!=null) {
			unlocked = SaveData.instance.sheepSold[breed].AsInt>0;
			if (unlocked) {
				sheep.TurnWhite();
			}
			sheep.Show(breed, true);
			if (!unlocked) {
				sheep.TurnBlack();
			}
			sheep.Toggle(isVisible, true);
		}
	}
	void OnPress(bool pressed) {
		if (pressed && unlocked) {
			UITooltip.ShowText(TextLocalization.Language.text(breed)+"\n"+
			                   TextLocalization.Language.text("sold")+SaveData.instance.sheepSold[breed].AsInt.ToString());
		}
	}

	void Update() {
		Vector4 clipRange = panel.finalClipRegion;
		Vector3 localPos = transform.localPosition;
		// The box uses 48% of the sprite size on each side, so about 96% of the sprite must fit
		// inside the clip region. The region's x and y are its centre, and z and w are its size.
		Vector2 myRange = mySprite.localSize*0.48f;
		if (localPos.x+myRange.x <= clipRange.x+clipRange.z*0.5f
		    && localPos.x-myRange.x >= clipRange.x-clipRange.z*0.5f
		    && localPos.y+myRange.y <= clipRange.y+clipRange.w*0.5f
		    && localPos.y-myRange.y >= clipRange.y-clipRange.w*0.5f) {
			if (!isVisible) {
				isVisible = true;
				sheep.Toggle(true, false);
			}
		} else {
			if (isVisible) {
				isVisible = false;
				sheep.Toggle(false, false);
			}
		}
	}
}

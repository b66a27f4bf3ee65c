/*
 * On enable, loads a prefab from Resources under SheepSprite/, named by a random sheep config key.
 * It parents the prefab at this object's origin scaled by 0.18 and destroys it on disable.
 */
using UnityEngine;

public class RandomSheepSprite : MBehaviour {
	GameObject mySheep;
	void OnEnable () {
		string path = "SheepSprite/" + ShephardConfig.SheepCfg.getKeyAt(Random.Range(0, ShephardConfig.SheepCfg.Count));
		mySheep = (GameObject)Instantiate(Resources.Load(path));
		Transform myTrans = mySheep.transform;
		myTrans.parent = transform;
		myTrans.localPosition = Vector3.zero;
		myTrans.localScale *= 0.18f;
	}
	void OnDisable() {
		if (mySheep!=null) {
			Destroy(mySheep);
		}
	}
}

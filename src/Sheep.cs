/*
 * A farm sheep works out its age and hunger each frame from ElbeTix.PlayerProfile.ServerTime,
 * shows a hunger emote below hungryBelow, records eaten feed and saves through SaveData. Awake
 * sizes knownfood from the feed config and Start sets feedtime if it is unset. Update does nothing
 * until breedName is set, because it needs breedName to look up the hunger duration.
 */
using UnityEngine;
using System;

/// <summary>
/// A sheep on the farm: its save data, hunger that runs down from feedtime, and eating dropped feed.
/// </summary>
public class Sheep : MBehaviour {
	public string sheepID;
	public string breedName;
	public string sheepName;
	public int gender;
	public int status;
	public float hunger = 1f;
	public float age;
	public int eaten;
	public int[] favefood = new int[0];
	public int[] knownfood;
	public DateTime birthtime;
	public DateTime feedtime;
	public Draggable draggable;
	public float hungryBelow = 0.3f;
	public Vector3 emoOffset = new Vector3(0f, 1f, 0f);

	GameObject emo;

	void Awake() {
		if (draggable == null) draggable = GetComponent<Draggable>();
		// One slot for each feed id of the feed config.
		int slots = 0;
		// Slots run up to the highest feed id; ids 0, 2 and 5 give 6 slots, and an empty config
		// gives none.
		for (int i = 0; i < ShephardConfig.FeedCfg.Count; i++) {
			slots = Mathf.Max(slots, ShephardConfig.FeedCfg[i]["id"].AsInt + 1);
		}
		knownfood = new int[slots];
	}

	void Start() {
		if (feedtime == default(DateTime)) feedtime = ElbeTix.PlayerProfile.ServerTime;
		hungerUpdate();
	}

	void Update() {
		if (breedName == null) return;
		DateTime now = ElbeTix.PlayerProfile.ServerTime;
		age = (float)(now - birthtime).TotalMinutes;
		float hungerTime = ShephardConfig.SheepCfg[breedName]["hunger"].AsFloat;
		if (hungerTime > 0f) {
			// Hunger falls linearly from 1 at feedtime to 0 after hungerTime minutes; with
			// hungerTime 60 and 45 minutes since feeding, hunger is 0.25. A hungerTime of zero or
			// less leaves hunger as it is.
			hunger = Mathf.Clamp(1f - (float)(now - feedtime).TotalMinutes / hungerTime, 0f, 1f);
		}
		hungerUpdate();
	}

	public void hungerUpdate() {
		bool hungry = hunger < hungryBelow;
		// The emote is created the first time the sheep is hungry and is only toggled after that.
		if (emo == null) {
			if (!hungry) return;
			emo = (GameObject)Instantiate(SheepSpawner.SheepEmo);
			emo.transform.parent = transform;
			emo.transform.localPosition = emoOffset;
		}
		if (emo.activeSelf != hungry) emo.SetActive(hungry);
	}

	public void Eat(Feed feed) {
		hunger = 1f;
		feedtime = ElbeTix.PlayerProfile.ServerTime;
		eaten++;
		// Feed whose id falls outside knownfood is still eaten but is not recorded.
		if (feed.id >= 0 && feed.id < knownfood.Length) knownfood[feed.id] = 1;
		hungerUpdate();
		Destroy(feed.gameObject);
		// Feeding is the tutorial's stage 2 step.
		if (SaveData.instance.tutorialStage == 2) {
			SaveData.instance.tutorialStage = 3;
			ShepherdTutorial.instance.Load(2);
		}
		SaveData.save();
	}

	public void GetSold() {
		SaveData.instance.Sheeps.Remove(this);
		if (ObservePanel.subject == this) ObservePanel.subject = null;
		Destroy(gameObject);
	}

	void OnClick() {
		ObservePanel.subject = this;
	}
}

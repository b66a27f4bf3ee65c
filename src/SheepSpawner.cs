/*
 * Starts a farm session by rolling a random farm event from the time since the last save, then
 * ages each saved sheep, spawns them one per frame and places the owned items. Start resolves
 * events, famine display and food, then launches the spawning coroutine, which spawns sheep and
 * finishes events, tutorial, missions and the save. The spawn helpers and static accessors all use
 * the single instance set in Awake. The spawn point cursor is shared by sheep and by some items,
 * so spawn order decides each position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class SheepSpawner : MBehaviour {
	/// <summary>
	/// Set in Awake; every static member dereferences it, so none may be called before this
	/// component has woken.
	/// </summary>
	private static SheepSpawner instance;
	public float spawnRadius;
	public Transform CamTrans;
	public float feedSpawnRad;
	public GameObject sheepEmo;
	public UISprite cross;
	public GameObject sunnyDoll, vaccine, savingplan, famine, snow, rain;

	
	public List<Sheep> sheeps = new List<Sheep>();
	public BuyFeedButton[] feeds = new BuyFeedButton[9];
	/// <summary>
	/// Fourteen offsets from the spawner, read in turn through spawnPoint; the first two place
	/// sheep at the spawner itself.
	/// </summary>
	Vector2[] _spawnPoinList = new Vector2[]{ Vector2.zero, Vector2.zero, 
		new Vector2(-4f, 0f), 
		new Vector2(-3f, 0f),
		new Vector2(5f, 0f), 
		new Vector2(7f, 0f),
		new Vector2(10f, 0f), 
		new Vector2(11f, 0f),
		new Vector2(12f, 0f), 
		new Vector2(13f, 0f),
		new Vector2(14f, 0f), 
		new Vector2(15f, 0f),
		new Vector2(16f, 0f), 
		new Vector2(17f, 0f)};
	/// <summary>
	/// Starts at -1 so the first read of spawnPoint returns index 0.
	/// </summary>
	int _spIdx = -1;
	
	public static GameObject SheepEmo {
		get {
			return instance.sheepEmo;
		}
	}
	
	public static GameObject SunnyDoll {
		get {
			return instance.sunnyDoll;
		}
	}
	
	public static GameObject Vaccine {
		get {
			return instance.vaccine;
		}
	}
	
	public static GameObject SavingPlan {
		get {
			return instance.savingplan;
		}
	}
	
	/// <summary>
	/// Each read advances the cursor, so reading it has a side effect; after index 13 it wraps to 0
	/// and the fifteenth sheep reuses the first offset.
	/// </summary>
	Vector2 spawnPoint {
		get {
			_spIdx++;
			if (_spIdx >= _spawnPoinList.Length) {
				_spIdx = 0;
			}
			return _spawnPoinList[_spIdx];
		}
	}
	
	void Awake() {
		instance = this;
	}
	// Use this for initialization
	void Start () {	
		// An old famine ends once server time reaches its eventTime; until then it carries into
		// this session and the new roll below is skipped.
		if (SaveData.instance.currentEvent == FarmEventEnum.famine && ElbeTix.PlayerProfile.ServerTime >= SaveData.instance.eventTime) {
			SaveData.instance.currentEvent = FarmEventEnum.none;
		}
		
		FarmController.LogTab(TextLocalization.Language.text("welcomeBack"));
		
		// A new event is rolled only with no event active, above level 3 and after tutorial stage
		// 20.
		if (SaveData.instance.currentEvent == FarmEventEnum.none && SaveData.instance.level > 3 && SaveData.instance.tutorialStage > 20) {
			float hours = (float)((ElbeTix.PlayerProfile.ServerTime - SaveData.instance.timeStamp).TotalHours);
			// The chance grows with hours away as 1 - e^(-0.02922 h): 0 hours gives 0, and 24
			// hours gives about 0.504.
			float s = 1f - Mathf.Exp(-0.00974f * hours * 3f);
			if (UnityEngine.Random.value <= s) {
				// The integer Range excludes its upper bound, so this picks values 1 to 5, which
				// the switch handles as rain, snow, famine, hygene or wolf.
				SaveData.instance.currentEvent = (FarmEventEnum) UnityEngine.Random.Range(1, 6);
				
				switch (SaveData.instance.currentEvent) {
				case FarmEventEnum.rain:
					// A matching item cancels the event on a 50% roll; a separate 1-in-8 roll can
					// remove the item, whether or not it prevented the event.
					if (SaveData.instance.HasItem(FarmItem.sunny)) {
						if (UnityEngine.Random.value > 0.5f) {
							FarmController.LogTab(TextLocalization.Language.text("rainPrevented"));
							SaveData.instance.currentEvent = FarmEventEnum.none;
						} else {
							FarmController.LogTab(TextLocalization.Language.text("rain"));
							rain.SetActive(true);
						}
						if (UnityEngine.Random.value < 0.125f) {
							FarmController.LogTab(TextLocalization.Language.text("sunnyBroken"));
							SaveData.instance.RemoveItem(FarmItem.sunny);
						}
					} else {
						FarmController.LogTab(TextLocalization.Language.text("rain"));
						rain.SetActive(true);
					}
					break;
				case FarmEventEnum.snow:
					if (SaveData.instance.HasItem(FarmItem.sunny)) {
						if (UnityEngine.Random.value > 0.5f) {
							FarmController.LogTab(TextLocalization.Language.text("snowPrevented"));
							SaveData.instance.currentEvent = FarmEventEnum.none;
						} else {
							FarmController.LogTab(TextLocalization.Language.text("snow"));
							snow.SetActive(true);
						}
						if (UnityEngine.Random.value < 0.125f) {
							FarmController.LogTab(TextLocalization.Language.text("sunnyBroken"));
							SaveData.instance.RemoveItem(FarmItem.sunny);
						}
					} else {
						FarmController.LogTab(TextLocalization.Language.text("snow"));
						snow.SetActive(true);
					}
					break;
				case FarmEventEnum.famine:
					if (SaveData.instance.HasItem(FarmItem.saving)) {
						if (UnityEngine.Random.value > 0.5f) {
							FarmController.LogTab(TextLocalization.Language.text("faminePrevented"));
							SaveData.instance.currentEvent = FarmEventEnum.none;
						} else {
							FarmController.LogTab(TextLocalization.Language.text("famine"));
						}
						if (UnityEngine.Random.value < 0.125f) {
							FarmController.LogTab(TextLocalization.Language.text("savingBroken"));
							SaveData.instance.RemoveItem(FarmItem.saving);
						}
					} else {
						FarmController.LogTab(TextLocalization.Language.text("famine"));
					}
					break;
				case FarmEventEnum.hygene:
					if (SaveData.instance.HasItem(FarmItem.cleaner)) {
						if (UnityEngine.Random.value > 0.5f) {
							FarmController.LogTab(TextLocalization.Language.text("hygenePrevented"));
							SaveData.instance.currentEvent = FarmEventEnum.none;
						} else {
							FarmController.LogTab(TextLocalization.Language.text("hygene"));
						}
						if (UnityEngine.Random.value < 0.125f) {
							FarmController.LogTab(TextLocalization.Language.text("cleanerBroken"));
							SaveData.instance.RemoveItem(FarmItem.cleaner);
						}
					} else {
						FarmController.LogTab(TextLocalization.Language.text("hygene"));
					}
					break;
				case FarmEventEnum.wolf:
					if (SaveData.instance.HasItem(FarmItem.dog)) {
						if (UnityEngine.Random.value > 0.5f) {
							FarmController.LogTab(TextLocalization.Language.text("wolfPrevented"));
							SaveData.instance.currentEvent = FarmEventEnum.none;
						} else {
							FarmController.LogTab(TextLocalization.Language.text("wolf"));
						}
						if (UnityEngine.Random.value < 0.125f) {
							FarmController.LogTab(TextLocalization.Language.text("dogBroken"));
							SaveData.instance.RemoveItem(FarmItem.dog);
						}
					} else {
						FarmController.LogTab(TextLocalization.Language.text("wolf"));
					}
					break;
				}
				
				// Only a famine rolled in this session gets a feed index from 0 to 8, matching the
				// nine feed buttons, and a 30-minute end time.
				if (SaveData.instance.currentEvent == FarmEventEnum.famine) {
					SaveData.instance.eventArg = UnityEngine.Random.Range(0, 9);
					SaveData.instance.eventTime = ElbeTix.PlayerProfile.ServerTime.AddMinutes(30);
				}
				
			} else {
				FarmController.LogTab(TextLocalization.Language.text("noEvent"));
			}
		}
		
		// A famine, new or carried over, crosses out one feed button and turns off its collider so
		// it can't be used.
		if (SaveData.instance.currentEvent == FarmEventEnum.famine) {
			famine.SetActive(true);
			cross.enabled = true;
			cross.transform.position = feeds[SaveData.instance.eventArg].transform.position;
			feeds[SaveData.instance.eventArg].collider.enabled = false;
		}
		
		// minutesFed counts time fed since the last save: up to the food's expiry if it has run
		// out, otherwise up to now. If it expired before the last save, minutesFed is left
		// unchanged.
		if (SaveData.instance.HasItem(FarmItem.food1)) {
			if (ElbeTix.PlayerProfile.ServerTime >= SaveData.instance.foodExpire) {
				SaveData.instance.RemoveItem(FarmItem.food1);
				FarmController.LogTab(TextLocalization.Language.text("foodBroken"));
				if (SaveData.instance.foodExpire > SaveData.instance.timeStamp) {
					SaveData.instance.minutesFed = (SaveData.instance.foodExpire - SaveData.instance.timeStamp).TotalMinutes;
				}
			} else {
				SaveData.instance.minutesFed = (ElbeTix.PlayerProfile.ServerTime - SaveData.instance.timeStamp).TotalMinutes;
				SheepSpawner.AddItem("food");
			}
		}
		StartCoroutine(spawning());
	}
	
	public static Sheep AddSheep(string sheep) {
		return instance.SpawnSheep("Sheep/" + sheep);
	}
	
	/// <summary>
	/// Spawns one pet per frame; each pet with saved data is aged and may change status or type
	/// first.
	/// </summary>
	IEnumerator spawning() {
		for (int i = 0; i < ElbeTix.PlayerProfile.PetList.Length; i++) {
			// Pets without saved JSON skip aging but still get spawned below.
			if (SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()] != null) {
				DateTime birthTime = DateTime.ParseExact(
					SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["birthtime"], 
					"MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);
				// Fed minutes push the birth time later, so fed time doesn't count toward age; the
				// new time is written back to the save.
				if (SaveData.instance.minutesFed > 0) {
					birthTime = birthTime.AddMinutes(SaveData.instance.minutesFed);
					SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["birthtime"] = birthTime.ToString("MM-dd-yyyy HH:mm:ss");
				}
				float age = (float)(ElbeTix.PlayerProfile.ServerTime - birthTime).TotalMinutes;
				float matureTime = ShephardConfig.SheepCfg[ElbeTix.PlayerProfile.PetList[i].type]["growth"].AsFloat;
				// With growth 60, a pet turns status 2 at 480 minutes of age; status 3 pets never
				// reach this branch.
				if (age >= matureTime * 8 && ElbeTix.PlayerProfile.PetList[i].status <= 1) {
					FarmController.LogTab(SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("growOld"));
					ElbeTix.PlayerProfile.PetList[i].status = 2;
					ElbeTix.PlayerProfile.petQuery(new ElbeTix.PetQuery(ElbeTix.PetAction.updateStatus, 
					                                                              ElbeTix.PlayerProfile.PetList[i].id, 
					                                                              ElbeTix.PlayerProfile.PetList[i].status), OnSheepUpdate);
				} else if (age >= matureTime && ElbeTix.PlayerProfile.PetList[i].status == 0) {
					// Only status 0 pets past growth time get here; each ends this branch as
					// either status 3 or status 1.
					float evoChance = ShephardConfig.SheepCfg[ElbeTix.PlayerProfile.PetList[i].type]["evolveChance"].AsFloat;
					int eaten = SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["eaten"].AsInt;
					// Starts certain and drops with meals by rank. Rank 2 with one meal gives 0.5,
					// rank 6 with two gives 0.5, and ranks 1 and 3 give 0. Ranks not listed stay
					// at 1, and a negative value still never passes the roll.
					float sickChance = 1f;
					if (eaten > 0) {
						switch (ShephardConfig.SheepCfg[ElbeTix.PlayerProfile.PetList[i].type]["rank"].AsInt) {
						case 1: sickChance = 0f; break;
						case 2: sickChance -= eaten * 0.5f; break;
						case 3: goto case 1;
						case 4: goto case 2;
						case 5: goto case 2;
						case 6: sickChance -= eaten * 0.25f; break;
						case 7: goto case 2;
						case 8: sickChance -= eaten * 0.2f; break;
						case 9: sickChance -= eaten * 0.33334f; break;
						case 10: sickChance -= eaten * 0.1429f; break;
						}
					}
					
					// Any active event except famine adds 0.1.
					if (SaveData.instance.currentEvent == FarmEventEnum.hygene ||
				    	SaveData.instance.currentEvent == FarmEventEnum.wolf ||
				    	SaveData.instance.currentEvent == FarmEventEnum.snow ||
				    	SaveData.instance.currentEvent == FarmEventEnum.rain) {
						sickChance += 0.1f;
					}
					// The doll and the vaccine each take off 0.1, with their own small chance of
					// breaking on each pet checked.
					if (SaveData.instance.HasItem(FarmItem.doll)) {
						sickChance -= 0.1f;
						if (UnityEngine.Random.value < 0.025f) {
							FarmController.LogTab(TextLocalization.Language.text("dollBroken"));
							SaveData.instance.RemoveItem(FarmItem.doll);
						}
					}
					if (SaveData.instance.HasItem(FarmItem.vaccine)) {
						sickChance -= 0.1f;
						if (UnityEngine.Random.value < 0.0125f) {
							FarmController.LogTab(TextLocalization.Language.text("vaccineBroken"));
							SaveData.instance.RemoveItem(FarmItem.vaccine);
						}
					}
					
					if (UnityEngine.Random.value < sickChance) {
						ElbeTix.PlayerProfile.PetList[i].status = 3;
						FarmController.LogTab(SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("getSick"));
					} else {
						ElbeTix.PlayerProfile.PetList[i].status = 1;
						FarmController.LogTab(SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("growUp"));
						ShepherdMission.AddGrow();
					}
					ElbeTix.PlayerProfile.petQuery(new ElbeTix.PetQuery(
						ElbeTix.PetAction.updateStatus, ElbeTix.PlayerProfile.PetList[i].id, ElbeTix.PlayerProfile.PetList[i].status), OnSheepUpdate);
					
					// The evolve roll is separate from the sickness roll and rises 0.02 per meal:
					// evoChance 0.1 with 3 meals gives 0.16.
					if (evoChance > 0f && UnityEngine.Random.value < evoChance + eaten * 0.02f) {
						ElbeTix.PlayerProfile.PetList[i].type = ShephardConfig.SheepCfg[ElbeTix.PlayerProfile.PetList[i].type]["evolve"];
						ElbeTix.PlayerProfile.petQuery(new ElbeTix.PetQuery(
						ElbeTix.PetAction.updateType, ElbeTix.PlayerProfile.PetList[i].id, ElbeTix.PlayerProfile.PetList[i].type), OnSheepUpdate);
						
						FarmController.LogTab(SaveData.instance.sheepJSON[ElbeTix.PlayerProfile.PetList[i].id.ToString()]["sheepName"] + 
							TextLocalization.Language.text("evoleTo").Replace("NN", TextLocalization.Language.text(ElbeTix.PlayerProfile.PetList[i].type)));
						ShepherdMission.AddEvolve();
					}
				}
			}
			
			// Status 0 uses the child model from config and status 2 uses a fixed model; any other
			// status uses the type itself.
			string model = ElbeTix.PlayerProfile.PetList[i].type;
			switch (ElbeTix.PlayerProfile.PetList[i].status) {
			case 0: model = ShephardConfig.SheepCfg[model]["child"]; break;
			case 2: model = "ZZ00999"; break;
			}
			
			// Reads spawnPoint, which moves the shared cursor on for the next sheep or item.
			SaveData.instance.AddSheep(SpawnSheep("Sheep/" + model, spawnPoint), ElbeTix.PlayerProfile.PetList[i].id);
			yield return null;
		}
		//check for events
		if (SaveData.instance.currentEvent != FarmEventEnum.none) {
			// Counts the event only after all pets are processed, so its sickness bonus applies to
			// each of them.
			SaveData.instance.eventOccurred[(int)SaveData.instance.currentEvent]++;
		}
		// Every event but famine lasts only for this session; famine stays saved until its
		// eventTime.
		if (SaveData.instance.currentEvent != FarmEventEnum.famine) {
			SaveData.instance.currentEvent = FarmEventEnum.none;
		}
		
		if (SaveData.instance.HasItem(FarmItem.doll)) {
			SheepSpawner.AddItem("doll");
		}
		
		// Dog and cleaner read spawnPoint inside AddItem, so they land after the last sheep's
		// offset.
		if (SaveData.instance.HasItem(FarmItem.dog)) {
			SheepSpawner.AddItem("dog");
		}
		
		if (SaveData.instance.HasItem(FarmItem.cleaner)) {
			SheepSpawner.AddItem("cleaner");
		}
		
		if (SaveData.instance.HasItem(FarmItem.vaccine)) {
			vaccine.SetActive(true);
		}
		
		if (SaveData.instance.HasItem(FarmItem.sunny)) {
			sunnyDoll.SetActive(true);
		}
		
		if (SaveData.instance.HasItem(FarmItem.saving)) {
			savingplan.SetActive(true);
		}
		
		FarmController.instance.UpdateLocalNotifications();
		
		// Stage 4 moves to 5 once any saved sheep has a status above 0; otherwise step 7 is shown
		// again.
		if (SaveData.instance.tutorialStage == 4) {
			bool grownUp = false;
			for (int i = 0; i < SaveData.instance.Sheeps.Count; i++) {
				if (SaveData.instance.Sheeps[i].status > 0) {
					grownUp = true;
				}
			}
			if (grownUp) {
				SaveData.instance.tutorialStage = 5;
				ShepherdTutorial.instance.Load(8);
			} else {
				ShepherdTutorial.instance.Load(7);
			}
		}
		// Same check at stage 8, which moves the tutorial past stage 20 and so turns on events and
		// missions.
		if (SaveData.instance.tutorialStage == 8) {
			bool grownUp = false;
			for (int i = 0; i < SaveData.instance.Sheeps.Count; i++) {
				if (SaveData.instance.Sheeps[i].status > 0) {
					grownUp = true;
				}
			}
			if (grownUp) {
				SaveData.instance.tutorialStage = 21;
				ShepherdTutorial.instance.Load(12);
			} else {
				ShepherdTutorial.instance.Load(7);
			}
		}
		// A mission is made only when none is set, so it survives between sessions.
		if (SaveData.instance.tutorialStage > 20 && SaveData.instance.currentMission == ShepherdMissionEnum.none) {
			SaveData.instance.currentMission = ShepherdMission.Generate();
			SaveData.instance.missionProgress = 0;
		}
		
		// Range over ints gives 0 to 9, so this picks one of ten dialog keys.
		if (SaveData.instance.tutorialStage > 20) {
			string dialog = "tut";
			dialog += UnityEngine.Random.Range(0, 10);
			DialogWindow.Add(TextLocalization.Language.dialog(dialog, null));
		}
		// Saves once, after aging, events, items and missions have all been changed.
		SaveData.save();
		
	}
		
	/// <summary>
	/// Passed as the callback for each pet status and type update.
	/// </summary>
	void OnSheepUpdate(string error, string message) {
	}
	
	/// <summary>
	/// Without an offset, sheep spawn in the circle around the spawner.
	/// </summary>
	Sheep SpawnSheep(string sheepname) {
		return SpawnSheep(sheepname, Vector2.zero);
	}
	
	Sheep SpawnSheep(string sheepname, Vector2 offset) {
		// A random point within spawnRadius of the offset, in world space around the spawner.
		Vector2 pos = UnityEngine.Random.insideUnitCircle * spawnRadius + offset; 
		pos += new Vector2(transform.position.x, transform.position.y);
		
		// The prefab under Resources must carry a Sheep component; it is placed at the spawner
		// before ClosestMovable is asked for a free spot near pos.
		Sheep o = ((GameObject) Instantiate(Resources.Load(sheepname))).GetComponent<Sheep>();
		o.transform.position = transform.position;
		Vector3 nearbyPos = TouchBackground.ClosestMovable(o.draggable, new Vector3(pos.x, pos.y, transform.position.z), 0.4f, 8);
		o.transform.position = new Vector3(nearbyPos.x, nearbyPos.y, transform.position.z); 
		
		// Every spawned sheep is kept here, including ones added through AddSheep.
		sheeps.Add(o);
		
		return o;
	}

	public static void AddItem(string ItemName)
	{
		// A point within one unit of the spawner, shifted by a fixed offset for food and doll.
		Vector2 pos = UnityEngine.Random.insideUnitCircle; 
		pos += new Vector2(instance.transform.position.x, instance.transform.position.y);
		if (ItemName == "food") {
			pos += new Vector2(-4f, 2f);
		} else if (ItemName == "doll") {
			pos += new Vector2(-2f, -2f);
		} else {
			// Items other than food and doll take the next shared spawn point, which moves the
			// cursor sheep also use.
			pos += instance.spawnPoint;
		}
		GameObject o = (GameObject) Instantiate(Resources.Load(@"Item/" + ItemName));

		o.transform.position = new Vector3(pos.x, pos.y, instance.transform.position.z); 
	}
	
	/// <summary>
	/// Feed appears within feedSpawnRad of the camera rather than the spawner, but at the spawner's
	/// depth.
	/// </summary>
	public static Feed AddFeed(string feedID) {
		Vector2 pos = UnityEngine.Random.insideUnitCircle * instance.feedSpawnRad; 
		pos += new Vector2(instance.CamTrans.position.x, instance.CamTrans.position.y);
		Feed o = ((GameObject) Instantiate(Resources.Load(@"Feed/" + feedID))).GetComponent<Feed>(); 
		o.transform.position = new Vector3(pos.x, pos.y, instance.transform.position.z); 
		return o;
	}
}

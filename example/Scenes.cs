// The host's scenes 0 (boot) and 3 (intro) and the prefabs: what Unity's scene files, prefabs and inspector would hold, blank art.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static class Scenes
{
	/// <summary>
	/// Registers the three scene builders by index, then prefabs for sheep, feed and items. Scene 3
	/// hands over to scene 2 through nextScene.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene(0, Boot);
		Host.RegisterScene(2, FarmScene.Build);
		Host.RegisterScene(3, Intro);
		var sheep = ShephardConfig.SheepCfg;
		// The model list starts with one fixed model name. It then adds each sheep config key and
		// that entry's "child" value, skipping duplicates and keeping first-seen order.
		var models = new List<string> { "ZZ00999" };
		for (int i = 0; i < sheep.Count; i++)
			foreach (string m in new[] { sheep.getKeyAt(i), (string)sheep[i]["child"] })
				if (!models.Contains(m)) models.Add(m);
		foreach (var m in models)
		{
			// Sheep prefabs are solid draggables. Sheep.draggable gets the Draggable that Movable
			// already added.
			Host.RegisterPrefab("Sheep/" + m, Movable(m, true, g => g.AddComponent<Sheep>().draggable = g.GetComponent<Draggable>()));
			Host.RegisterPrefab("SheepSprite/" + m, Art(m));
		}
		var feed = ShephardConfig.FeedCfg;
		for (int i = 0; i < feed.Count; i++)
		{
			// The id is read outside the lambda, so each feed prefab captures its own value.
			int id = feed[i]["id"].AsInt;
			// Feed prefabs are not solid, so they may be dropped onto solid things such as sheep.
			Host.RegisterPrefab("Feed/" + feed.getKeyAt(i), Movable(feed.getKeyAt(i), false, g => g.AddComponent<Feed>().id = id));
		}
		foreach (var n in new[] { "food", "doll", "dog", "cleaner" }) Host.RegisterPrefab("Item/" + n, Movable(n, true));
	}

	// A prefab's root, inactive while it is put together: a blank sprite and an animator.
	static GameObject Art(string name)
	{
		// The root is made inactive so the components added afterwards sit on an object that is
		// not yet live.
		var g = Make(name, null, false);
		g.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
		g.AddComponent<Animator>();
		return g;
	}

	// Something on the farm the player drags; solid ones keep others off their spot, the rest may drop onto them.
	static GameObject Movable(string name, bool solid, Action<GameObject> add = null)
	{
		var g = Art(name);
		var d = g.AddComponent<Draggable>();
		d.collider = g.AddComponent<Collider>();
		d.sprites = new[] { g.GetComponent<SpriteRenderer>() };
		// The two flags are always opposite: solid things block drops and cannot be dropped onto
		// other solid ones, while non-solid things can.
		d.NonStackable = solid;
		d.CanDropOnNonStackable = !solid;
		d.MaxSpeed = 12;
		add?.Invoke(g);
		return g;
	}

	static void Boot()
	{
		AndroidQuitDialog.SetActive(true);
		var boot = Make("Boot");
		Make<Camera>("Camera", boot, c => c.gameObject.tag = "MainCamera");
		// The offline alert and the register form both start hidden.
		var offline = Make("OfflineAlert", boot, false);
		Label("Label", offline, "Cannot reach the server.");
		var login = Make("Login", boot);
		var register = Make("Register", boot, false);
		Label("Prompt", register, "Your name:");
		var input = Make<UIInput>("Input", register, i => i.label = Label("Label", i.gameObject));
		Button<ShephardRegister>("Submit", register, r => { r.mySprite = r.GetComponent<UISprite>(); r.nameInput = input; r.parentPanel = register; });
		ShephardLogin Login(string name, ShephardLogin.LoginType type)
		{
			var b = Button<ShephardLogin>(name, login, l => { l.type = type; l.parentPanel = login; l.registerPanel = register; });
			Label("Label", b.gameObject, name);
			return b;
		}
		var normal = Login("Name", ShephardLogin.LoginType.Normal);
		var fb = Login("Facebook", ShephardLogin.LoginType.FB);
		Login("Google", ShephardLogin.LoginType.Google);
		// The loading label is created and then hidden straight away; Loading keeps a reference to
		// it.
		Make<Loading>("Loading", boot, l => (l.loadingLabel = Label("Label", l.gameObject, "Loading...").gameObject).SetActive(false));
		var init = boot.AddComponent<ShephardInit>();
		init.logo = Make<SpriteRenderer>("Logo", boot, r => r.sprite = new Sprite { name = "logo" });
		Make<RandomSheepSprite>("Sheep", boot);
		// Three alternative logo sprites, in the order jp, zh, en.
		init.logoMat = new[] { new Sprite { name = "logo_jp" }, new Sprite { name = "logo_zh" }, new Sprite { name = "logo_en" } };
		init.offlineAlert = offline;
		init.normalLogin = normal.gameObject;
		init.fblogin = fb;
		init.errorLabel = Label("Error", boot);
		init.idLabel = Label("ID", boot);
	}

	static void Intro()
	{
		var intro = Make("Intro");
		Make<Camera>("Camera", intro, c => c.gameObject.tag = "MainCamera");
		var text = Label("Text", intro, "Beyond the hills lies a quiet green valley.\nIts old shepherd is ready to rest,\nand his farm is waiting for you.\nRaise your flock well!");
		text.transform.localPosition = new Vector3(0, -300, 0);
		text.gameObject.AddComponent<Collider>();
		var s = text.gameObject.AddComponent<IntroTextScroll>();
		s.speed = 0.125f;
		s.pressedSpeed = 1;
		s.fadeSpeed = 2;
		// The text scrolls from y = -300 to 300, faster while pressed. After a 1.5-second wait it
		// moves on to scene 2.
		s.targetPos = new Vector3(0, 300, 0);
		s.finishWaitTime = 1.5f;
		s.nextScene = 2;
	}
}

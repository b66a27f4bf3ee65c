// The host's scene 2 (the farm) as code: the objects and inspector fields of the farm's scripts and panels, blank art.
using System;
using System.Linq;
using UnityEngine;
using WaypointSystem;
using static SceneKit;

public static class FarmScene
{
	/// <summary>
	/// Creates a child object through SceneKit.Make, inactive when on is false, and sets its local
	/// position. z is always 0, so everything built here shares one depth plane.
	/// </summary>
	static GameObject G(string n, GameObject p, float x = 0, float y = 0, bool on = true)
	{
		var g = Make(n, p, on);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}
	/// <summary>
	/// Adds a new T to g and runs init on it before returning it, so the lambdas throughout Build
	/// can wire fields as soon as the component exists. Unlike SceneKit.Make&lt;T&gt;, it always
	/// adds a component and never reuses one already on g.
	/// </summary>
	static T A<T>(GameObject g, Action<T> init = null) where T : Component
	{
		var c = g.AddComponent<T>();
		init?.Invoke(c);
		return c;
	}
	/// <summary>
	/// Builds a positioned button. The UISprite and Collider are added before T, so T's init can
	/// already read its sprite through S, and Program's press and drag checks find a collider.
	/// </summary>
	static T B<T>(string n, GameObject p, float x, float y, Action<T> init = null) where T : Component
	{
		var g = G(n, p, x, y);
		g.AddComponent<UISprite>();
		g.AddComponent<Collider>();
		return A(g, init);
	}
	/// <summary>
	/// A positioned label with starting text, empty by default.
	/// </summary>
	static UILabel L(string n, GameObject p, string text = "", float x = 0, float y = 0) => A<UILabel>(G(n, p, x, y), l => l.text = text);
	/// <summary>
	/// Returns the UISprite on the component's own object; buttons get their sprite this way, and
	/// the tutorial uses it to point at HUD buttons.
	/// </summary>
	static UISprite S(Component c) => c.GetComponent<UISprite>();
	/// <summary>
	/// Adds a child named "Label" under c's object and gives it a LocalizedLabel with the given
	/// key; the UILabel itself starts with empty text.
	/// </summary>
	static void K(Component c, string key) => A<TextLocalization.LocalizedLabel>(L("Label", c.gameObject).gameObject, k => k.key = key);
	static UISprite W(string n, GameObject p, float x = 0, float y = 0) => A<UISprite>(G(n, p, x, y));
	/// <summary>
	/// A world object with a SpriteRenderer, active unless on is false.
	/// </summary>
	static GameObject Thing(string n, GameObject p, float x, float y, bool on = true)
	{
		var g = G(n, p, x, y, on);
		g.AddComponent<SpriteRenderer>();
		return g;
	}
	/// <summary>
	/// Panels start inactive, so each stays hidden until something activates it. Each panel gets a
	/// background sprite and a CloseParentObject button at (360, 200).
	/// </summary>
	static GameObject Panel(string n, GameObject p)
	{
		var g = G(n, p, on: false);
		g.AddComponent<UISprite>();
		B<CloseParentObject>("Close", g, 360, 200);
		return g;
	}
	/// <summary>
	/// The UISprite is added inside init and handed to mySprite. Frames run from 1 to end; for
	/// example, Anim("Arrow", dlg, 3, 4) gives frames 1 to 3 at speed 4.
	/// </summary>
	static GameObject Anim(string n, GameObject p, int end, float speed) =>
		A<AnimatedSprite>(G(n, p), a => { a.mySprite = a.gameObject.AddComponent<UISprite>(); a.start = 1; a.end = end; a.speed = speed; }).gameObject;
	/// <summary>
	/// Passes each component the array of all the others. With tabs [quest, replay], quest's tab
	/// gets [replay] and replay's tab gets [quest].
	/// </summary>
	static void Group<T>(T[] all, Action<T, T[]> set) where T : Component
	{
		foreach (var b in all) set(b, all.Where(o => o != b).ToArray());
	}

	/// <summary>
	/// Registered as scene 2 by Scenes.Register. The build order matters because fields are filled
	/// with objects that must already exist: sold comes before the Sell button, observe before the
	/// buy buttons, and the MailPanel before the MailButton template.
	/// </summary>
	public static void Build()
	{
		AndroidQuitDialog.SetActive(true);
		var farm = Make("Farm");

		var world = G("World", farm);
		var rig = G("Rig", world);
		rig.AddComponent<CameraShake>();
		// Orthographic size 5 and the MainCamera tag, so Camera.main, which Program's drag uses to
		// turn world positions into screen points, finds this camera.
		var cam = A<Camera>(G("Camera", rig), c => { c.orthographicSize = 5; c.gameObject.tag = "MainCamera"; });
		// Places door stoppers on the world at the given x; the ground below uses -20 on the left
		// and 30 on the right.
		DoorStopper Stop(string n, float x) => Thing(n, world, x, 0).AddComponent<DoorStopper>();
		var bg = A<TouchBackground>(G("Ground", world), t => { t.worldCam = cam; t.left = Stop("Left", -20); t.right = Stop("Right", 30); t.topLayer = 10; });
		// The ground's collider is added after its TouchBackground has been set up.
		bg.gameObject.AddComponent<Collider>();
		var sp = A<SheepSpawner>(G("Spawner", world, 0, -2), s => { s.spawnRadius = 1; s.feedSpawnRad = 1.5f; s.CamTrans = cam.transform; });
		sp.sheepEmo = Thing("Emo", sp.gameObject, 0, 0, false);
		// Six event objects, all inactive, at x = -6 + 3i: Sunny sits at -6 and Rain at 9. The
		// order of the split string must match the index assignments on the next line.
		var ev = "Sunny Vaccine Saving Famine Snow Rain".Split(' ').Select((n, i) => Thing(n, world, -6 + 3 * i, 0.5f, false)).ToArray();
		sp.sunnyDoll = ev[0]; sp.vaccine = ev[1]; sp.savingplan = ev[2]; sp.famine = ev[3]; sp.snow = ev[4]; sp.rain = ev[5];
		var path = G("Path", world);
		// Three waypoints at x = -8, 0 and 8, all at y = -1.
		var wp = new[] { "Gate", "Barn", "Pond" }.Select((n, i) => A<Waypoint>(G(n, path, -8 + 8 * i, -1))).ToArray();
		// Each waypoint's neighbours are the ones whose index differs by exactly one, which gives
		// the chain Gate, Barn, Pond. Barn has two neighbours and each end has one.
		for (int i = 0; i < wp.Length; i++) wp[i].neighbor = wp.Where((w, j) => Math.Abs(i - j) == 1).ToList();
		// The shepherd starts at (-8, -1), the Gate's spot, matching currentWaypoint = wp[0]
		// below.
		var herd = Thing("Shepherd", world, -8, -1);
		A<WaypointAgent>(herd, a => a.currentWaypoint = wp[0]);
		// The Animator is added inside init and handed to RandomBlink.
		A<RandomBlink>(herd, r => r.anim = herd.AddComponent<Animator>());

		var ui = G("UI", farm);
		// This UI camera is left untagged, so Camera.main still resolves to the world camera.
		ui.AddComponent<Camera>();
		ui.AddComponent<pscreen>();
		var hud = G("HUD", farm);

		var observe = Panel("Observe", farm);
		observe.AddComponent<ObservePanel>();
		// The observe panel fades in and flies in from 100 units below.
		A<FadeIn>(observe, f => { f.fadeInSpeed = 4; f.flyInSpeed = 4; f.flyInOrigin = new Vector3(0, -100, 0); });
		var sold = Panel("Sold", farm);
		A<SoldPanel>(sold, s =>
		{
			s.sheepName = L("Name", sold, "", 0, 150); s.sheepBreed = L("Breed", sold, "", 0, 110); s.priceLabel = L("Price", sold, "", 0, -120);
			s.sheepSprite = A<SheepSprite>(G("Sheep", sold));
			// Five stars at x = -150 + 50i for i = 1 to 5, that is from -100 to 100, all at y =
			// -80.
			s.stars = Enumerable.Range(1, 5).Select(i => W("Star" + i, sold, -150 + 50 * i, -80)).ToArray();
		});
		// The bounce curve overshoots to 1.1 at time 0.7 and settles at 1 at time 1.
		A<BounceIn>(sold, b => { b.fadeInSpeed = 4; b.BounceInSpeed = 3; b.BounceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.1f), new Keyframe(1, 1)); });
		// The Sell button on the observe panel gets the sold panel, which must already be built.
		var sell = B<SellSheepButton>("Sell", observe, 120, -150, s => s.soldPanel = sold);

		var shop = G("Shop", farm);
		// Shop pages are panels under Shop; Shop itself has no sprite and no close button.
		GameObject Page(string n) => Panel(n, shop);
		var sheepPage = Page("Sheep");
		// Three buy buttons at x = -250, 0 and 250. Their type is cast from the array index, so
		// the name order must follow BuySheepEnum's numeric order. Each button's label sits 60
		// units below it.
		var buy = new[] { "Coin400", "Coin5k", "Gem" }.Select((n, i) => B<BuySheepButton>(n, sheepPage, -250 + 250 * i, 0, b =>
			{ b.type = (BuySheepButton.BuySheepEnum)i; b.observePanel = observe; b.mySprite = S(b); b.myLabel = L("Label", b.gameObject, "", 0, -60); })).ToArray();
		var feedPage = Page("Feed");
		// Nine feed buttons, feed1 to feed9, at x = -400 + 80i, that is from -320 to 320. Each
		// button's feedID matches its name, and the spawner keeps the array.
		sp.feeds = Enumerable.Range(1, 9).Select(i => B<BuyFeedButton>("feed" + i, feedPage, -400 + 80 * i, 0, f => f.feedID = "feed" + i)).ToArray();
		// The cross sprite starts disabled.
		sp.cross = A<UISprite>(G("Cross", feedPage), c => c.enabled = false);
		B<ButtonSwitchPanel>("Feed", observe, -120, -150, b => b.targetPanel = feedPage);

		var items = Page("Items");
		var itemBuy = B<ButtonSound>("Buy", items, 0, -150);
		// The tab gets the Buy button's collider and the label on that button, plus its own price
		// and description labels.
		var itemTab = A<BuyItemTab>(items, t => { t.priceLabel = L("Price", items, "", 0, -90); t.itemDescription = L("Description", items, "", 0, -40); t.buyButton = itemBuy.collider; t.buttonLabel = L("Label", itemBuy.gameObject); });
		// The UIButton is added only after the tab exists, so that onClick can name
		// itemTab.confirmBuy.
		A<UIButton>(itemBuy.gameObject, b => b.onClick = itemTab.confirmBuy);
		// One BuyItemBut per FarmItem value, in enum order, named after the value, at x = -350 +
		// 100i. The tutorial later indexes this array with (int)FarmItem.vaccine, which relies on
		// FarmItem's values running 0, 1, 2 and so on in that order.
		var itemButs = Enum.GetValues<FarmItem>().Select((it, i) => B<BuyItemBut>(it.ToString(), items, -350 + 100 * i, 100, b => b.item = it)).ToArray();
		var coins = Page("Coins");
		// The tab starts with gemCost 10, the same as the first button, Gem10.
		var coinTab = A<BuyCoinTab>(coins, t => { t.gemCost = 10; t.priceLabel = L("Price", coins, "", 0, -90); });
		// Three buttons, Gem10, Gem50 and Gem100, at x = -200, 0 and 200, each carrying its own
		// gem cost.
		foreach (var (g, i) in new[] { 10, 50, 100 }.Select((g, i) => (g, i))) B<BuyCoinBut>("Gem" + g, coins, -200 + 200 * i, 50, b => b.gemCost = g);
		A<UIButton>(B<ButtonSound>("Buy", coins, 0, -150).gameObject, b => b.onClick = coinTab.confirmBuy);
		var gems = Page("Gems");
		// The prices are index-aligned with the six gem amounts below. The tab starts on the first
		// pair: the sku for 10 gems and prices[0].
		var prices = new[] { "$0.99", "$4.99", "$9.99", "$24.99", "$49.99", "$69.99" };
		var gemTab = A<BuyGemTab>(gems, t => { t.sku = "shepherd.gem.10"; t.priceLabel = L("Price", gems, prices[0], 0, -90); });
		// The sku is a fixed prefix plus the gem count, and the price is prices[i]. Buttons sit at
		// x = -375 + 150i, from -375 to 375.
		foreach (var (n, i) in new[] { 10, 60, 120, 300, 600, 850 }.Select((n, i) => (n, i)))
			B<BuyGemBut>("Gem" + n, gems, -375 + 150 * i, 50, b => { b.sku = "shepherd.gem." + n; b.priceString = prices[i]; });
		A<UIButton>(B<ButtonSound>("Buy", gems, 0, -150).gameObject, b => b.onClick = gemTab.confirmBuy);

		var mission = Panel("Mission", farm);
		var pages = G("Pages", mission);
		var quest = G("Quest", pages);
		// The Replay page starts inactive, and the default-panel selector picks Quest.
		var replay = G("Replay", pages, on: false);
		A<DefaultPanelSelect>(pages, d => d.defaultPanel = quest.transform);
		// Two SetActive radio tabs at x = -300 and -150. Each one's tab object is the page it
		// shows, and its name is that page's name plus "Tab".
		var tabs = new[] { quest, replay }.Select((pg, i) => B<ButtonRadioSwitchPanel>(pg.name + "Tab", mission, -300 + 150 * i, 200, r =>
			{ r.type = ButtonRadioSwitchPanel.RadioSwitchType.SetActive; r.myTab = pg; r.mySprite = S(r); r.activeSprite = "tab_on"; r.inactiveSprite = "tab_off"; })).ToArray();
		// Each tab's siblings array holds only the other tab.
		Group(tabs, (t, o) => t.siblings = o);
		A<OpenSiblingPanel>(mission, o => o.defaultButton = tabs[0]);
		// One ReplayButton per ReplayEnum value. The questlog button goes on the Quest page and
		// every other value on the Replay page. Because x = -250 + 100i counts across all values,
		// each page shows gaps where the other page's buttons would be.
		var replays = Enum.GetValues<ReplayEnum>().Select((t, i) => B<ReplayButton>(t.ToString(), t == ReplayEnum.questlog ? quest : replay, -250 + 100 * i, -100, r => r.type = t).gameObject).ToArray();
		A<MissionTab>(mission, m => { m.missionText = L("Text", quest, "", 0, 50); m.replayButtons = replays; });

		var mail = Panel("Mail", farm);
		// The mail list sits on the left at x = -200 and the reading pane on the right at x = 200.
		var mailList = A<UIPanel>(G("List", mail, -200, 0));
		var read = G("Read", mail, 200, 0);
		var mp = read.AddComponent<MailPanel>();
		// A single MailButton serves as the template and as the only initial entry in the
		// controller's buttons. It gets a subject label and a "New" label, and it points back at
		// both the mailbox panel and the reader.
		var mailItem = B<MailButton>("Item", mailList.gameObject, 0, 150, m =>
			{ m.subjectLabel = L("Subject", m.gameObject); m.readLabel = L("New", m.gameObject, "New", 100, 0); m.parentPanel = mail; m.mailPanel = mp; });
		var mc = A<MailController>(mail, c => { c.buttonTemplate = mailItem.gameObject; c.buttons = new[] { mailItem }; c.scrollView = mailList; });
		var att = G("Attachment", read, 0, -100);
		// Collect is created as a UIButton through B, and ButtonSound is added to it afterwards.
		var collect = B<UIButton>("Collect", att, 0, -50);
		collect.gameObject.AddComponent<ButtonSound>();
		collect.onClick = mp.collectReward;
		// The reader's fields are filled only now, because mailController needs mc, which needed
		// the template built from mp.
		mp.mailController = mc; mp.mailbodyLabel = L("Body", read); mp.attachment = att; mp.attachmentLabel = L("Label", att);
		mp.collectButton = collect; mp.collectLabel = L("Label", collect.gameObject); mp.delButton = A<UIButton>(B<ButtonSound>("Delete", read, 100, -180).gameObject, b => b.onClick = mp.deleteMail).gameObject; mp.mailBoxPanel = mail;

		var support = Panel("Support", farm);
		// The chat list's UILabel sits on its own object.
		var chat = A<UITextList>(G("Chat", support), t => t.textLabel = t.gameObject.AddComponent<UILabel>());
		var input = B<UIInput>("Input", support, 0, -180, i => i.label = L("Label", i.gameObject));
		// The input and the controller reference each other, so the controller is assigned to the
		// input after both exist.
		var bri = A<BugReportInput>(input.gameObject, b => b.textList = chat);
		bri.myController = A<BugReportController>(support, c => { c.textList = chat; c.myInput = bri; });

		var rank = Panel("Ranking", farm);
		var lb = A<LeaderBoardController>(rank, c =>
		{
			c.boardName = L("Title", rank, "", 0, 200); c.myRank = L("Rank", rank, "", -150, 150); c.myScore = L("Score", rank, "", 150, 150);
			// The scroll view is created inside init, then used as the parent of the board body
			// label.
			c.scrollView = A<UIPanel>(G("List", rank)); c.boardBody = L("Body", c.scrollView.gameObject);
		});
		// Four key buttons stacked at x = -350, y = 100 - 70i: y is 100, 30, -40 and -110. Only
		// the first is the default. K adds a localized label keyed by the same string, and Group
		// hands each button the other three as neigbor.
		Group("playerLvl sheepSold dailyRevenue sheepUnlocked".Split(' ').Select((k, i) => B<LeaderBoardKeyButton>(k, rank, -350, 100 - 70 * i, b =>
			{ b.key = k; b.boardController = lb; b.mySprite = S(b); b.defaultButton = i == 0; K(b, k); })).ToArray(), (b, o) => b.neigbor = o);
		// One board button per leaderboardType at x = -100 + 100i, with the first as the default;
		// Group links them the same way.
		Group(Enum.GetValues<leaderboardType>().Select((t, i) => B<LeaderBoardBoardButton>(t.ToString(), rank, -100 + 100 * i, -200, b =>
			{ b.type = t; b.boardController = lb; b.mySprite = S(b); b.defaultButton = i == 0; })).ToArray(), (b, o) => b.neigbor = o);

		var prof = Panel("Profile", farm);
		var spf = A<ShepherdProfile>(prof, p =>
		{
			p.playerStats = L("Stats", prof, "", -200, 0); p.farmStats = L("FarmStats", prof, "", 200, 0);
			p.sheepSprite = A<SheepSprite>(G("Sheep", prof, 200, 120)); p.profilePic = A<MeshRenderer>(G("Pic", prof, -200, 150));
		});
		// One SocialButton per FbSocialType, named with the value's first letter upper-cased (a
		// value spelled abc gives Abc), at x = -150 + 150i.
		foreach (var (t, i) in Enum.GetValues<SocialButton.FbSocialType>().Select((t, i) => (t, i)))
			B<SocialButton>(char.ToUpper(t.ToString()[0]) + t.ToString().Substring(1), prof, -150 + 150 * i, -180, s => { s.type = t; s.myController = spf; });

		var gal = Panel("Gallery", farm);
		var gl = G("List", gal);
		// The list is clipped to an 800 by 400 region centred on it.
		var glp = A<UIPanel>(gl, p => p.baseClipRegion = new Vector4(0, 0, 800, 400));
		var sv = A<UIScrollView>(gl, s => s.horizontalScrollBar = A<UIProgressBar>(G("Bar", gal, 0, -200)));
		// The arrows sit at x = ±380, just inside the 800-wide clip region.
		A<ScrollViewArrows>(gl, a => { a.myScrollView = sv; a.leftArrow = W("Left", gal, -380, 0).gameObject; a.rightArrow = W("Right", gal, 380, 0).gameObject; });
		A<GalleryPanel>(gal, g =>
		{
			g.myPanel = glp;
			// Sixteen gallery sheep in a 4 by 4 grid. The column i % 4 gives x = -300, -100, 100
			// or 300, and the row i / 4 gives y = 120, 40, -40 or -120. For example, i = 6 lands
			// at (100, 40).
			g.sheeps = Enumerable.Range(0, 16).Select(i => { var s = B<GallerySheep>("Sheep" + (i + 1), gl, -300 + 200 * (i % 4), 120 - 80 * (i / 4)); s.gameObject.AddComponent<SheepSprite>(); return s; }).ToArray();
		});
		// Five Controller-type star tabs at x = -200 to 200, all targeting the gallery panel, with
		// ctrlrIdx 0 to 4 in order.
		Group(Enumerable.Range(0, 5).Select(i => B<ButtonRadioSwitchPanel>("Star" + (i + 1), gal, -200 + 100 * i, 200, r =>
			{ r.type = ButtonRadioSwitchPanel.RadioSwitchType.Controller; r.myTab = gal; r.ctrlrIdx = i; r.mySprite = S(r); r.activeSprite = "tab_on"; r.inactiveSprite = "tab_off"; })).ToArray(), (r, o) => r.siblings = o);

		var set = Panel("Settings", farm);
		var ssp = set.AddComponent<SysSettingPanel>();
		// Builds a settings slider: onChange goes to the SysSettingPanel, and a collider and a
		// colour fill are added.
		UISlider Bar(string n, float y)
		{
			var s = A<UISlider>(G(n, set, 0, y), b => b.onChange = ssp.applyMusic);
			s.gameObject.AddComponent<Collider>();
			// The fill's gradient runs from a reddish colour at 0 to a greenish one at 1.
			A<ProgressBarColor>(s.gameObject, c => { c.sprite = W("Fill", s.gameObject); c.gradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(1, 0.3f, 0.3f), 0), new GradientColorKey(new Color(0.3f, 1, 0.3f), 1) } }; });
			return s;
		}
		ssp.soundBar = Bar("Sound", 120);
		ssp.musicBar = Bar("Music", 60);
		// Three language buttons at x = -150, 0 and 150; langButtons keeps their sprites in the
		// same order as the codes.
		ssp.langButtons = new[] { "zh-tw", "jp", "en" }.Select((l, i) => S(B<LanguageButton>(l, set, -150 + 150 * i, 0, b => b.lang = l))).ToArray();
		B<CloudButton>("Cloud", set, -150, -80);
		B<ButtonURL>("Rate", set, 0, -80, u => u.URL = "https://play.google.com/store/apps/details?id=com.zalladex.hitsujikaimonogatari");
		A<UIButton>(B<ButtonSound>("Apply", set, 150, -180).gameObject, b => b.onClick = ssp.applySettings);

		// The HUD's children are repositioned along the horizontal orientation.
		A<AspectRatioFixer>(hud, f => { f.type = AspectRatioFixer.fixerType.repositionChildren; f.orientation = AspectRatioFixer.orientationType.horizontal; });
		// FarmController lives on the farm root. Its coin, gem and level labels sit in the HUD's
		// top row at y = 215.
		var fc = A<FarmController>(farm, f => { f.coinLabel = L("Coin", hud, "", -300, 215); f.gemLabel = L("Gem", hud, "", -100, 215); f.levelLabel = L("Level", hud, "", 300, 215); });
		B<OpenPanelButton>("CoinButton", hud, -220, 215, o => o.targetPanel = coins);
		B<OpenPanelButton>("GemButton", hud, -20, 215, o => o.targetPanel = gems);
		var log = L("Log", hud, "", 0, -150);
		// The log label is also the text label of the log's UITextList.
		fc.log = A<UITextList>(log.gameObject, t => t.textLabel = log);
		// The log fades and flies in from 80 units below; LogButton is given this FadeInOut as its
		// fadeBar.
		var fade = A<FadeInOut>(log.gameObject, f => { f.fadeInSpeed = 3; f.flyInSpeed = 3; f.flyInOrigin = new Vector3(0, -80, 0); });
		B<FadeButton>("LogButton", hud, 360, -200, f => f.fadeBar = fade);
		// Bottom-row HUD buttons at y = -215 and x = -360 + 80i, so i = 0 gives -360 and i = 10
		// gives 440.
		OpenPanelButton Open(string n, GameObject target, int i) => B<OpenPanelButton>(n, hud, -360 + 80 * i, -215, o => o.targetPanel = target);
		var shopBtn = Open("ShopButton", sheepPage, 0);
		var feedBtn = Open("FeedButton", feedPage, 1);
		var itemBtn = Open("ItemButton", items, 2);
		Open("SheepButton", observe, 3);
		// The mission button also carries a TutorialButton for tutorial stage 7, event 11.
		A<TutorialButton>(Open("MissionButton", mission, 4).gameObject, t => { t.tutorialStage = 7; t.triggerEvent = 11; });
		Open("MailButton", mail, 5);
		// The support and ranking buttons get localized labels through K.
		K(Open("SupportButton", support, 6), "customerService");
		K(Open("RankingButton", rank, 7), "ldrboard");
		Open("ProfileButton", prof, 8);
		Open("GalleryButton", gal, 9);
		Open("SettingsButton", set, 10);
		B<TrophyButton>("TrophyButton", hud, 360, 150);
		// The Grass button carries two TutorialButtons, both for stage 3, one for event 3 and one
		// for event 5.
		var grass = B<TutorialButton>("Grass", hud, 360, 60, t => { t.tutorialStage = 3; t.triggerEvent = 3; });
		A<TutorialButton>(grass.gameObject, t => { t.tutorialStage = 3; t.triggerEvent = 5; });

		// The dialog window starts inactive at y = -150.
		var dlg = G("Dialog", farm, 0, -150, false);
		var dws = dlg.AddComponent<UISprite>();
		A<DialogWindow>(farm, d =>
		{
			// The dialog arrow is a 3-frame animation, and the stop marker sits at (350, -60).
			d.window = dlg; d.windowSprite = dws; d.dialogLabel = L("Text", dlg); d.dialogArrow = Anim("Arrow", dlg, 3, 4); d.dialogStop = W("Stop", dlg, 350, -60).gameObject;
			// The speaker sprite's positions run from x = -700 to -330 at y = 50.
			d.speakerSprite = W("Speaker", dlg).transform; d.speakerStartPos = new Vector3(-700, 50, 0); d.speakerEndPos = new Vector3(-330, 50, 0);
		});
		var cw = G("Confirm", farm, 0, 0, false);
		cw.AddComponent<UISprite>();
		A<ConfirmationWindow>(farm, c =>
		{
			c.window = cw; c.description = L("Text", cw, "", 0, 60); c.halfDes = L("Half", cw, "", 0, 80); c.priceLabel = L("Price", cw, "", 30, 20);
			// The gem and coin icons share the same spot, (-30, 20).
			c.gem = W("GemIcon", cw, -30, 20); c.coin = W("CoinIcon", cw, -30, 20);
		});
		// Yes sets confirm to true; No leaves confirm at its default.
		B<ConfirmationButton>("Yes", cw, -100, -80, b => b.confirm = true);
		B<ConfirmationButton>("No", cw, 100, -80);
		// The loading overlay starts inactive and holds a label and an 8-frame spinner at speed
		// 12.
		var loading = G("Loading", farm, 0, 0, false);
		L("Label", loading, "Loading...");
		Anim("Spinner", loading, 8, 12);
		A<Loading>(farm, l => l.loadingLabel = loading);

		// The tutorial is wired last because it needs references from every earlier part: the HUD,
		// the ground, shop and item pages, the first buy button, the vaccine item button and the
		// Sell button.
		A<ShepherdTutorial>(farm, t =>
		{
			t.HUD = hud; t.background = bg; t.shopSprite = S(shopBtn); t.shopPanel = sheepPage; t.buySheepSprite = S(buy[0]); t.observePanel = observe;
			t.feedSprite = S(feedBtn); t.grassSprite = S(grass); t.itemPanel = items; t.itemSprite = S(itemBtn); t.vaccineSprite = S(itemButs[(int)FarmItem.vaccine]); t.sellSprite = S(sell);
		});
	}
}

/*
 * Drives the farm scene through the host's frame loop and checks what each player action leaves in
 * the save data, on the UI labels, among the scene objects and in the server's stats. Each test
 * starts from the constructor's fresh world, registered scenes and English text, with console
 * output captured so that Dispose fails any run whose log mentions an exception. The setup helpers
 * run in a fixed order: Player signs in and draws pets on the server, Pet writes sheep records
 * into the save, and Farm sets the tutorial stage, clears the stored save and loads the scene
 * until it saves again. The input helpers press buttons, send messages and tap the screen through
 * paths under the Farm root. Talk and Said consume dialog lines and floating texts, so later
 * checks see what comes next. Server polls the stats until they match.
 */
using ElbeTix;
using UnityEngine;
using WaypointSystem;
using Xunit;
using static ShepherdMissionEnum;
using L = TextLocalization.Language;
using Random = UnityEngine.Random;

// The farm's jobs in scene 2 as the host builds it, against the backend stand-in: NGUI's presses, frames, and what
// each job leaves in the save, on the labels, in the scene and on the server.
public class FarmTests : IDisposable
{
	/// <summary>
	/// Holds everything written to the console after the constructor. Out reads it under the same
	/// lock the synchronized writer uses, so a read never interleaves with a write from another
	/// thread.
	/// </summary>
	readonly StringWriter log = new();
	readonly TextWriter stdout = Console.Out, sync;
	static SaveData S => SaveData.instance;
	static DateTime Now => PlayerProfile.ServerTime;

	public FarmTests()
	{
		World.Fresh();
		Scenes.Register();
		L.loadFromResources("Text/en");
		// Capture starts only here, so output from setting up the world, scenes and text is not
		// checked by Dispose.
		Console.SetOut(sync = TextWriter.Synchronized(log));
	}

	string Out { get { lock (sync) return log.ToString(); } }

	public void Dispose()
	{
		Console.SetOut(stdout);
		// Debug.LogException prints with an "Exception: " prefix, so any logged exception fails
		// the test here, after its own asserts have passed.
		Assert.DoesNotContain("Exception", Out);
	}

	// A player signed in to a game of their own with the server's time and n pets of the cheapest breed, as the boot leaves them.
	static Pet[] Player(int pets = 0)
	{
		// The id is "f" plus the first ten hex digits of a new GUID, so each test works on a game
		// the server has not seen.
		PlayerProfile.setGame("f" + Guid.NewGuid().ToString("N")[..10]);
		Ok(c => PlayerProfile.login("Ann", "en", c));
		Ok(c => PlayerProfile.LoadServerTime(c));
		// Makes one server draw per pet asked for. Pets then re-reads the list, so the returned
		// array is the server's view, ids included.
		for (int i = 0; i < pets; i++) Ok(c => PlayerProfile.drawPet(1, "coin", 1, 1, c));
		return Pets();
	}

	static Pet[] Pets()
	{
		Ok(c => PlayerProfile.petQuery(new PetQuery(PetAction.list), c));
		return PlayerProfile.PetList;
	}

	static int Stat(string k)
	{
		Ok(c => PlayerProfile.getPlayerStats(c));
		return PlayerProfile.playerStats[k].AsInt;
	}

	/// <summary>
	/// Polls the server's stat k until it equals v. Writes made by the scene may land after the
	/// local values change, so one immediate read could miss them. World.Until returning false
	/// fails with k as the message.
	/// </summary>
	static void Server(string k, int v) => Assert.True(World.Until(() => Stat(k) == v), k);

	// Pet p's saved sheep, born age minutes ago, fed now, having eaten eaten feeds.
	static void Pet(Pet p, double age, int eaten = 0)
	{
		// The record is keyed by the pet id as text and gets four fields: name "S"+id, the eaten
		// count as a string, birthtime age minutes before ServerTime, and feedtime at ServerTime.
		// For example, age 70 writes a birthtime 70 minutes in the past.
		foreach (var (k, v) in new[] { ("sheepName", "S" + p.id), ("eaten", eaten + ""), ("birthtime", Time(-age)), ("feedtime", Time(0)) })
			S.sheepJSON[p.id.ToString()][k] = v;
	}

	/// <summary>
	/// Negative minutes give a past time. The format matches the ParseExact used when the saved
	/// birthtime is read back.
	/// </summary>
	static string Time(double minutes) => Now.AddMinutes(minutes).ToString("MM-dd-yyyy HH:mm:ss");

	// The farm loaded for a save at tutorial stage `stage`, last saved now, changed by set; run until its start is saved.
	static void Farm(int stage = 21, Action set = null)
	{
		S.tutorialStage = stage;
		S.timeStamp = Now;
		// set runs after the stage and timestamp are written, so a test can override timeStamp, as
		// several do to simulate time away.
		set?.Invoke();
		// The key is deleted and the cached save released so the scene loads from the fields just
		// set. HasKey("data") then turning true shows the loaded farm has saved again.
		PlayerPrefs.DeleteKey("data");
		SaveData.Release();
		Host.LoadScene(2);
		Assert.True(World.Until(() => PlayerPrefs.HasKey("data")));
	}

	static GameObject O(string path) => Host.Find("Farm/" + path);
	static string Text(string path) => O(path).GetComponent<UILabel>().text;
	static bool On(string path) => O(path).activeSelf;
	static bool Lit(string path) => O(path).GetComponent<UISprite>().enabled;
	/// <summary>
	/// Polls with World.Until limited to 0.5 for the sprite's colour to leave white. A false result
	/// therefore always spends the full wait.
	/// </summary>
	static bool Grey(string path) => World.Until(() => O(path).GetComponent<UISprite>().color != Color.white, 0.5f);
	/// <summary>
	/// Splits the HUD log label into lines. Index 0 is the welcome line in the tests that read it,
	/// and index 1 is the first event.
	/// </summary>
	static string[] Log => Text("HUD/Log").Split('\n');
	static string D(string key, params object[] a) => string.Format(L.text(key), a);
	static int Coin => S.coin;

	// The floating text shows key's text; then its time passes.
	static void Said(string key)
	{
		Assert.Equal(D(key), Host.Find("Text Effect").GetComponent<UILabel>().text);
		// Running the host 8 lets this text expire, so a floating text queued behind it is showing
		// when Said is next called.
		Host.Run(8);
	}

	static void Press(string path) => World.Press(O(path));

	/// <summary>
	/// Calls confirmBuy on the shop page directly, skipping its buy button, to open the confirm
	/// window for the item selected there.
	/// </summary>
	static void Send(string path) => O(path).SendMessage("confirmBuy");

	static void Yes(bool wait = true)
	{
		Press("Confirm/Yes");
		// Waiting for Loading to hide means the server has answered the request. Callers pass
		// false when they check Loading themselves or wait on another value.
		if (wait) Assert.True(World.Until(() => !On("Loading")));
	}

	static void Tap()
	{
		// (400, 240) is the centre of the 800 by 480 screen. The touch is held for one frame, then
		// released for one, making a full tap.
		Host.Touch(new Vector2(400, 240));
		Host.Frame();
		Host.Touch(null);
		Host.Frame();
	}

	// The dialog's lines as typed, tapped on after each, until the window closes.
	static List<string> Talk()
	{
		var lines = new List<string>();
		// The 20000 cap bounds the loop if the window never closes. A line counts as fully typed
		// only once Arrow or Stop shows. Until then time is skipped 0.07 per frame so typing
		// advances.
		for (int i = 0; i < 20000 && On("Dialog"); i++)
			if (On("Dialog/Arrow") || On("Dialog/Stop"))
			{
				bool last = On("Dialog/Stop");
				lines.Add(Text("Dialog/Text"));
				Tap();
				// After the last line the loop waits for the window to close, so the next pass
				// does not read the same line again.
				if (last) Assert.True(World.Until(() => !On("Dialog")));
			}
			else { Host.Skip(0.07f); Host.Frame(); }
		return lines;
	}

	[Fact]
	public void FarmStartAgesThePetsAsTheConfigSays()
	{
		var p = Player(4);
		// Changes the second pet's type four times in turn. It ends as AA05001, which is what the
		// checks on its saved and server state expect.
		foreach (var t in new[] { "AA02001", "AA03001", "AA04001", "AA05001" }) Ok(c => PlayerProfile.petQuery(new PetQuery(PetAction.updateType, p[1].id, t), c));
		p = Pets();
		// Hay in the barn since the last save an hour ago: the sheep did not age meanwhile.
		Farm(21, () =>
		{
			S.items = 0b1111100;
			S.foodExpire = Now.AddHours(2);
			S.timeStamp = Now.AddMinutes(-60);
			// With the hour away not counted, this sheep is 70 - 60 = 10 minutes old; the saved
			// birthtime checked below confirms that. Together with 50 feeds, that age makes it
			// grow up and evolve.
			Pet(p[0], 70, 50);
			Pet(p[1], 60 + 1440);
			Pet(p[2], 60 + 50);
			Pet(p[3], 62);
		});
		var n = p.Select(x => "S" + x.id).ToArray();
		// The log order follows the pets: welcome, then the first sheep's growth and evolution,
		// the second's sickness and the third's old age. The fourth sheep has no line.
		Assert.Equal(new[] { D("welcomeBack"), n[0] + D("growUp"), n[0] + D("evoleTo").Replace("NN", "Merino"), n[1] + D("getSick"), n[2] + D("growOld") }, Log);
		Assert.Equal(new[] { "AA02001(Clone) 1", "AA05001(Clone) 3", "ZZ00999(Clone) 2", "AA00001(Clone) 0" }, S.Sheeps.Select(s => s.name + " " + s.status));
		// Polled because the server learns each pet's status and type only after the farm's start
		// has been saved.
		Assert.True(World.Until(() => Pets().Select(x => x.status + x.type).SequenceEqual(new[] { "1AA02001", "3AA05001", "2AA01001", "0AA01001" })));
		Assert.True(new[] { "food", "dog", "cleaner" }.All(i => Host.Find(i + "(Clone)")) && On("World/Sunny") && On("World/Saving") && !On("World/Vaccine"));
		var note = AndroidNotificationManager.instance.scheduled;
		Assert.Equal(new[] { D("food1"), n[3] }, note.Select(x => x.title));
		Assert.InRange((note[1].fireDate - DateTime.Now).TotalMinutes, 2.5, 3.1);
		var save = SimpleJSON.JSON.Parse(GameSecurity.StringCipher.Decrypt(PlayerPrefs.GetString("data")))["sheepData"][p[0].id.ToString()];
		// The saved sheep has status 1, and its birthtime is 10 minutes back: 70 minutes of age
		// minus the 60 minutes away that did not count.
		Assert.Equal((1, 10.0), (save["status"].AsInt, Math.Round((Now - DateTime.ParseExact(save["birthtime"], "MM-dd-yyyy HH:mm:ss", null)).TotalMinutes)));
		var lines = Talk();
		// The first line names the kind of mission drawn: coin missions up to coin5k, growth
		// missions after it. The second line is that mission's own text.
		Assert.Equal(new[] { D("A059", D(S.currentMission <= coin5k ? "coinMission" : "growMission")), D(S.currentMission + "") }, lines.Take(2));
		Assert.Contains(lines[2], Enumerable.Range(0, 10).Select(i => D("tut" + i)));
		Assert.Equal(0, (int)S.missionProgress);
	}

	[Fact]
	public void EventsWhileAwayAndTheItemsAgainstThem()
	{
		Player();
		var ev = new[] { "rain", "snow", "famine", "hygene", "wolf" };
		var item = new[] { FarmItem.sunny, FarmItem.sunny, FarmItem.saving, FarmItem.cleaner, FarmItem.dog };
		var seen = new HashSet<string>();
		// Seven outcomes: each of the five events happening, one being prevented, and a preventing
		// item breaking. Seeds are tried in turn until all seven have been seen, up to 300.
		for (int seed = 0; seed < 300 && seen.Count < 7; seed++)
		{
			Random.seed = seed;
			// A timestamp 100 days back makes the farm roll an event on load. Resetting
			// currentEvent and the eventOccurred counts keeps earlier seeds from carrying over.
			Farm(21, () => { S.level = 4; S.items = 63; S.currentEvent = 0; S.eventOccurred = new int[10]; S.timeStamp = Now.AddDays(-100); S.currentMission = coin1k; });
			// Log[1] is the event's line. cut is the feed button numbered eventArg + 1, the one a
			// famine blocks.
			string line = Log[1], cut = "Shop/Feed/feed" + (S.eventArg + 1);
			int e = Array.FindIndex(ev, x => line == D(x) || line == D(x + "Prevented"));
			// e is the event whose own line or prevented line was logged. on means it happened.
			// broken means the item held against it broke.
			bool on = line == D(ev[e]), broken = Log.Contains(D(item[e] + "Broken")), famine = e == 2 && on;
			seen.Add(on ? ev[e] : "prevented");
			if (broken) seen.Add("broken");
			// An event that happens adds one to eventOccurred at e + 1, while a prevented one adds
			// nothing. The item is gone exactly when it broke. Rain and snow each switch on their
			// own weather object.
			Assert.Equal((on ? 1 : 0, broken, e == 0 && on, e == 1 && on), (S.eventOccurred[e + 1], !S.HasItem(item[e]), On("World/Rain"), On("World/Snow")));
			Assert.Equal((famine ? FarmEventEnum.famine : 0, famine, famine, !famine), (S.currentEvent, On("World/Famine"), Lit("Shop/Feed/Cross"), O(cut).collider.enabled));
			// During a famine the cross sits on the blocked feed button, and the famine ends 30
			// minutes after the load.
			if (famine) Assert.Equal((O(cut).transform.position, 30.0), (O("Shop/Feed/Cross").transform.position, Math.Round((S.eventTime - Now).TotalMinutes)));
			// A doll, dog or cleaner object exists in the scene exactly when the save owns that
			// item.
			foreach (var i in new[] { FarmItem.doll, FarmItem.dog, FarmItem.cleaner }) Assert.Equal(S.HasItem(i), Host.Find(i + "(Clone)") != null);
		}
		Assert.Equal(7, seen.Count);
		// A famine lasts until its time is up; no new event comes while it does, nor without time away.
		Farm(21, () => { S.level = 4; S.currentEvent = FarmEventEnum.famine; S.eventArg = 4; S.eventTime = Now.AddMinutes(5); S.timeStamp = Now.AddDays(-100); });
		// With 5 minutes of famine left, only the welcome line is logged: no new event comes
		// despite the 100 days away, and feed5 stays blocked.
		Assert.Equal((1, FarmEventEnum.famine, false), (Log.Length, S.currentEvent, O("Shop/Feed/feed5").collider.enabled));
		// Farm sets timeStamp to now, so no time has passed away. The famine ended 5 minutes ago,
		// so it is cleared and noEvent is logged.
		Farm(21, () => { S.level = 4; S.currentEvent = FarmEventEnum.famine; S.eventTime = Now.AddMinutes(-5); });
		Assert.Equal((D("noEvent"), FarmEventEnum.none, true), (Log[1], S.currentEvent, O("Shop/Feed/feed5").collider.enabled));
	}

	[Fact]
	public void HayThatRanOutFedTheSheepUntilItDid()
	{
		var p = Player(1);
		// The hay expired 30 minutes ago and the last save was 90 minutes ago, so the sheep were
		// fed for 90 - 30 = 60 minutes of the absence.
		Farm(21, () => { S.items = 64; S.foodExpire = Now.AddMinutes(-30); S.timeStamp = Now.AddMinutes(-90); Pet(p[0], 64); });
		Assert.Equal((D("foodBroken"), false, 0, 60.0, null), (Log[1], S.HasItem(FarmItem.food1), S.Sheeps[0].status, Math.Round(S.minutesFed), Host.Find("food(Clone)")));
		// minutesFed stays in the save across loads, so it is zeroed before the second case.
		S.minutesFed = 0;
		// This time the hay expired 90 minutes ago, before the save 30 minutes ago, so none of the
		// absence counts as fed.
		Farm(21, () => { S.items = 64; S.foodExpire = Now.AddMinutes(-90); S.timeStamp = Now.AddMinutes(-30); Pet(p[0], 6); });
		Assert.Equal((0.0, true), (S.minutesFed, S.Sheeps[0].status > 0));
	}

	[Fact]
	public void BuyASheep()
	{
		Player();
		Farm(6);
		Press("HUD/ShopButton");
		Assert.Equal(D("buy"), Text("Shop/Sheep/Coin400/Label"));
		Press("Shop/Sheep/Coin400");
		Assert.Equal(D("confirmBuySheep"), Text("Confirm/Text"));
		// Not waiting leaves the purchase's own Loading request open, for the counting checks that
		// follow.
		Yes(false);
		// Loading shows until each request it was shown for is answered.
		Loading.Show();
		Loading.Hide();
		Assert.True(On("Loading"));
		Assert.True(World.Until(() => !On("Loading")));
		// A Hide with nothing outstanding leaves no debt: the Show after it still brings Loading
		// up.
		Loading.Hide();
		Loading.Show();
		Assert.True(On("Loading"));
		Loading.Hide();
		var sheep = Assert.Single(S.Sheeps);
		// The player starts with 1000 coins, and the lamb costs 400: 1000 - 400 = 600. The sheep
		// spawned is the child prefab configured for the drawn pet's type.
		Assert.Equal((600, "600", ShephardConfig.SheepCfg[PlayerProfile.LastPet.type]["child"] + "(Clone)"), (Coin, Text("HUD/Coin"), sheep.name));
		Assert.Equal((true, false, sheep, 7), (On("Observe"), On("Shop/Sheep"), ObservePanel.subject, S.tutorialStage));
		Assert.Equal(sheep.sheepName, AndroidNotificationManager.instance.scheduled.Single().title);
		Server("coin", 600);
		Assert.Equal(D("A043"), Talk()[0]);
	}

	[Fact]
	public void SheepForGemsOrTicketsAndTheFarmHoldsTen()
	{
		Player();
		Farm();
		Talk();
		// The ticket is granted on the server and in the save alike, so the server's ticket count
		// can reach 0 after it is spent.
		Ok(c => PlayerProfile.statsQuery(new StatsQuery(StatsAction.earn, "tickC", 1), c));
		S.ticketC = 1;
		Press("HUD/ShopButton");
		Assert.Equal(D("useTicket"), Text("Shop/Sheep/Coin400/Label"));
		Press("Shop/Sheep/Coin400");
		Yes();
		// Buying with the ticket leaves coins at 1000. With no ticket left, the button's label
		// returns to buy.
		Assert.Equal((0, 1000, D("buy")), ((int)S.ticketC, Coin, Text("Shop/Sheep/Coin400/Label")));
		Press("HUD/ShopButton");
		Press("Shop/Sheep/Gem");
		Yes();
		Assert.Equal((0, 2), ((int)S.gem, S.Sheeps.Count));
		Server("tickC", 0);
		Server("gem", 0);
		Press("HUD/ShopButton");
		// Before the coin-400 press, the farm is filled to ten local sheep, so that press is
		// refused for the herd's size and not for the price.
		foreach (var (b, msg) in new[] { ("Gem", "cannotAffordGem"), ("Coin5k", "cannotAfford"), ("Coin400", "tooManySheep") })
		{
			while (msg[0] == 't' && S.Sheeps.Count < 10) S.Sheeps.Add(SheepSpawner.AddSheep("AA00001"));
			Press("Shop/Sheep/" + b);
			Said(msg);
			Assert.False(On("Confirm"));
		}
	}

	[Fact]
	public void BuyFeedAndFeedTheLamb()
	{
		var p = Player(1);
		Farm(1, () => Pet(p[0], 1));
		Press("HUD/FeedButton");
		Press("Shop/Feed/feed3");
		// The feed confirmation has an empty main text, the confirm text on its half line, a price
		// of 20 and only the coin icon lit.
		Assert.Equal(("", D("confirmBuy"), "20", true, false), (Text("Confirm/Text"), Text("Confirm/Half"), Text("Confirm/Price"), Lit("Confirm/CoinIcon"), Lit("Confirm/GemIcon")));
		Press("Confirm/No");
		Assert.Equal((false, null), (On("Confirm"), Host.Find("feed3(Clone)")));
		Press("Shop/Feed/feed3");
		Yes(false);
		var feed = Host.Find("feed3(Clone)").GetComponent<Feed>();
		// 1000 - 20 = 980 coins. Stage 1 becomes 2 with the purchase.
		Assert.Equal((3, 980, 2), (feed.id, Coin, S.tutorialStage));
		Server("coin", 979);
		Assert.Equal(new[] { D("A021c") }, Talk());
		var lamb = S.Sheeps[0];
		// The feed is dropped half a unit right of the lamb, close enough to be eaten on release.
		feed.transform.position = lamb.transform.position + new Vector3(0.5f, 0);
		feed.SendMessage("OnPress", false);
		Host.Frame();
		// The lamb has eaten once and now knows feed 3. The feed object is destroyed, so it
		// converts to false.
		Assert.Equal((1, 1, 3, false), (lamb.eaten, lamb.knownfood[3], S.tutorialStage, (bool)feed));
		Assert.Equal(new[] { D("A021b") }, Talk());
		Assert.True(Grey("HUD/Grass"));
		// The grass's two tutorial buttons: one ends the blinking, the other tells of sickness; then both are gone.
		Press("HUD/Grass");
		Assert.Equal(D("A022"), Talk()[0]);
		Assert.Equal((false, null), (Grey("HUD/Grass"), O("HUD/Grass").GetComponent<TutorialButton>()));
		// Five coins do not cover feed1, so the shop shows a floating text and opens no
		// confirmation.
		S.coin = 5;
		Press("HUD/FeedButton");
		Press("Shop/Feed/feed1");
		Said("cannotAfford");
	}

	[Fact]
	public void BuyFarmItems()
	{
		Player();
		// The coins the tutorial leaves at stage 3: a lamb (400) and a feed (10) bought. The lucky doll is the page's first item.
		Ok(c => PlayerProfile.statsQuery(new StatsQuery(StatsAction.spend, "coin", 410), c));
		// 1000 - 410 = 590 locally, matching what the server was told was spent.
		Farm(3, () => S.coin = 590);
		Press("HUD/ItemButton");
		Assert.Equal(("500", D("doll"), D("buy")), (Text("Shop/Items/Price"), Text("Shop/Items/Description"), Text("Shop/Items/Buy/Label")));
		Press("Shop/Items/vaccine");
		Assert.Equal((1000.ToString("N0"), D("vaccine")), (Text("Shop/Items/Price"), Text("Shop/Items/Description")));
		Send("Shop/Items");
		Assert.Equal(D("confirmBuy"), Text("Confirm/Text"));
		Yes();
		// The server refuses what the coins do not cover.
		Assert.Equal((false, 590, 3, D("buy")), (S.HasItem(FarmItem.vaccine), Coin, S.tutorialStage, Text("Shop/Items/Buy/Label")));
		// The tutorial's way on: the 10 gems a new player starts with, traded for coins.
		Press("HUD/CoinButton");
		Send("Shop/Coins");
		Yes(false);
		// Ten gems trade for 1000 coins: 590 + 1000 = 1590.
		Assert.True(World.Until(() => Coin == 1590));
		Press("HUD/ItemButton");
		Send("Shop/Items");
		Yes();
		// The vaccine costs 1000: 1590 - 1000 = 590. Stage 3 becomes 4, and the vaccine shows in
		// the world.
		Assert.Equal((590, true, 4, true), (Coin, S.HasItem(FarmItem.vaccine), S.tutorialStage, On("World/Vaccine")));
		Assert.Equal((D("owned"), false), (Text("Shop/Items/Buy/Label"), O("Shop/Items/Buy").collider.enabled));
		Server("coin", 590);
		Assert.Equal(D("A027"), Talk()[0]);
		Press("Shop/Items/food1");
		Assert.Equal(("300", D("food1")), (Text("Shop/Items/Price"), Text("Shop/Items/Description")));
		Send("Shop/Items");
		Yes();
		// food1 costs 300: 590 - 300 = 290. The hay expires 4 hours after the purchase and
		// schedules its own notification.
		Assert.Equal((290, true, 4.0), (Coin, S.HasItem(FarmItem.food1), Math.Round((S.foodExpire - Now).TotalHours, 2)));
		Assert.Equal((true, D("food1")), (Host.Find("food(Clone)") != null, AndroidNotificationManager.instance.scheduled.Single().title));
		Press("Shop/Items/food2");
		// Owning food1 already shows food2 as owned.
		Assert.Equal(D("owned"), Text("Shop/Items/Buy/Label"));
		Server("coin", 290);
	}

	[Fact]
	public void GemsForCoinsAndGemsFromTheStore()
	{
		Player();
		Farm(5);
		Press("HUD/CoinButton");
		Assert.Equal("10", Text("Shop/Coins/Price"));
		foreach (var g in new[] { 50, 10 })
		{
			Press("Shop/Coins/Gem" + g);
			Assert.Equal(g + "", Text("Shop/Coins/Price"));
			Send("Shop/Coins");
			Yes(false);
			Said("Gem => Coin");
		}
		// Both exchanges together leave the server at 2000 coins, 1000 above the start.
		Server("coin", 2000);
		// The floating texts wait their turn: the grant's shows after the exchange's, then none.
		Said("1000 Coin Received");
		Assert.Equal((0, "0", "2000", 0, false), ((int)S.gem, Text("HUD/Gem"), Text("HUD/Coin"), Stat("gem"), Host.Find("Text Effect").GetComponent<UILabel>().enabled));
		// Connects the billing controller's transaction callback to the gem tab's handler before
		// the store page is used.
		ZalladexIAP.IapController.instance.Init(null, BuyGemTab.OnTransactionCompleted);
		Press("HUD/GemButton");
		Assert.Equal("$0.99", Text("Shop/Gems/Price"));
		Press("Shop/Gems/Gem300");
		Assert.Equal("$24.99", Text("Shop/Gems/Price"));
		Send("Shop/Gems");
		Assert.Equal(0, (int)S.gem);
		// The first purchase fails because the sku was not marked paid, and no gems are added.
		Assert.Contains("Purchase not paid: shepherd.gem.300", Out);
		// The mark is removed by the next purchase of this sku, so only that one purchase
		// succeeds.
		ZalladexIAP.IapController.MarkPaid("shepherd.gem.300");
		Send("Shop/Gems");
		Assert.Equal((330, "330"), ((int)S.gem, Text("HUD/Gem")));
	}

	static void Sell(Sheep sheep)
	{
		// Clicking the sheep selects it for the sheep panel's Sell button.
		sheep.SendMessage("OnClick");
		Press("HUD/SheepButton");
		Press("Observe/Sell");
		Assert.Equal(D("confirmSell"), Text("Confirm/Text"));
		Yes();
	}

	[Fact]
	public void SellASheep()
	{
		var p = Player(1);
		Farm(21, () => Pet(p[0], 10, 50));
		Talk();
		var sheep = S.Sheeps[0];
		Sell(sheep);
		// The shown price counts up from below 100 toward the sale price.
		Assert.Equal((true, "[000000]" + sheep.sheepName, "Merino", true), (On("Sold"), Text("Sold/Name"), Text("Sold/Breed"), int.Parse(Text("Sold/Price")) < 100));
		Host.Run(2.5f);
		Assert.Equal("1000", Text("Sold/Price"));
		// Only the first two of the five stars are fully shown.
		Assert.Equal(new[] { 1f, 1, 0, 0, 0 }, Enumerable.Range(1, 5).Select(i => O("Sold/Star" + i).GetComponent<UISprite>().alpha));
		Assert.Equal((false, 0, null), ((bool)sheep, S.Sheeps.Count, ObservePanel.subject));
		// 1000 + 1000 = 2000 coins. The sale is counted under the sheep's type and added to total
		// and best daily revenue.
		Assert.Equal((2000, 1, 1, 1000, 1000, "2000"), (Coin, (int)S.sheepSoldTotal, S.sheepSold["AA02001"].AsInt, (int)S.revenueTotal, (int)S.dailyRevenueHi, Text("HUD/Coin")));
		Server("coin", 1999);
		Assert.Equal((1, 1000, 1, 5), (Stat("sheepSold"), Stat("dailyRevenue"), Stat("sheepUnlocked"), Stat("xp")));
		Assert.Empty(Pets());
	}

	[Fact]
	public void SellingNothingALambAndTheAdAfter()
	{
		var p = Player(1);
		Farm(5, () => Pet(p[0], 1));
		Press("HUD/SheepButton");
		Press("Observe/Sell");
		Said("No Sheep selected");
		// Selling with no sheep selected only shows a floating text, and no confirmation opens.
		Assert.False(On("Confirm"));
		Sell(S.Sheeps[0]);
		// A lamb sells for 0, so coins stay at 1000, and stage 5 becomes 6.
		Assert.Equal(("0", 1000, 1, 6), (Text("Sold/Price"), Coin, (int)S.sheepSoldTotal, S.tutorialStage));
		Assert.Equal(D("A034"), Talk()[0]);
		Server("sheepSold", 1);
		// After a sale a new player sees an ad one time in five, a seasoned one two in five.
		int seed = Enumerable.Range(0, 100).First(i => { Random.seed = i; return Random.value is >= 0.2f and < 0.4f; }), at = Out.Length;
		// The seed is the first whose Random.value lies in [0.2, 0.4): above the new player's
		// one-in-five chance, below the seasoned player's two-in-five. So with zero hours no ad
		// shows, and with five hours one does.
		foreach (float hours in new[] { 0f, 5 })
		{
			S.totalPlayingTime.setTime(hours);
			Random.seed = seed;
			O("Sold").SendMessage("showAd");
		}
		// Splitting on "Ads: " and dropping the first piece counts the ads shown since at; exactly
		// one is expected.
		Assert.Single(Out[at..].Split("Ads: ").Skip(1));
	}

	[Fact]
	public void AFinishedMissionPaysItsOwnReward()
	{
		Player();
		Farm(21, () => S.currentMission = coin1k);
		Talk();
		S.missionProgress = 900;
		ShepherdMission.AddCoinEarned(99);
		// 900 + 99 = 999, one short of coin1k's 1000, so the mission holds.
		Assert.Equal((coin1k, 999), (S.currentMission, (int)S.missionProgress));
		// The seed fixes which mission is drawn to follow the finished one.
		Random.seed = 2;
		ShepherdMission.AddCoinEarned(1);
		Assert.Equal((false, 0), (S.currentMission == coin1k, (int)S.missionProgress));
		Assert.Equal(new[] { D("A061"), D("A062", 10, 50), D("A059", D(S.currentMission <= coin5k ? "coinMission" : "growMission")) }, Talk().Take(3));
		// The reward adds 50 coins to the 1000 and 10 xp, the two numbers in the reward line.
		Assert.Equal(1050, Coin);
		Server("coin", 1050);
		Server("xp", 10);
		// For each mission, n - 1 of its own steps, mixed with the other mission's steps and coin
		// earnings that must not count, leave progress at n - 1. The nth step finishes it and pays
		// 100 or 300 coins.
		foreach (var (m, n, add, other, coins) in new (ShepherdMissionEnum, int, Action, Action, int)[] { (grow5, 5, ShepherdMission.AddGrow, ShepherdMission.AddEvolve, 100), (evolve3, 3, ShepherdMission.AddEvolve, ShepherdMission.AddGrow, 300) })
		{
			S.currentMission = m;
			S.missionProgress = 0;
			int before = Coin;
			for (int i = 1; i < n; i++) { add(); other(); ShepherdMission.AddCoinEarned(1000); }
			Assert.Equal((m, n - 1), (S.currentMission, (int)S.missionProgress));
			add();
			Assert.Equal((D("A061"), before + coins), (Talk()[0], Coin));
		}
	}

	[Fact]
	public void TheMissionTabReplaysAndQuestLog()
	{
		var p = Player(1);
		Farm(7, () => { S.currentMission = coin2k; S.missionProgress = 1500; Pet(p[0], 0); });
		Press("HUD/MissionButton");
		// The quest page shows the mission's text with progress 1,500 of 2,000.
		Assert.Equal("[000000]【Coin mission】\nEarn 2,000 coins selling sheep.\n(1,500/2,000)", Text("Mission/Pages/Quest/Text"));
		// Each ReplayEnum name maps to a button: questlog on the quest page, the others on the
		// replay page. Two replays are still hidden at this stage.
		Assert.Equal(new[] { true, true, true, true, false, false, true }, Enum.GetNames<ReplayEnum>().Select(n => On("Mission/Pages/" + (n == "questlog" ? "Quest/" : "Replay/") + n)));
		Assert.Equal(D("A047"), Talk()[0]);
		// Opening the mission tab at stage 7 moves it to 8 and removes the button's tutorial
		// marker.
		Assert.Equal((null, 8), (O("HUD/MissionButton").GetComponent<TutorialButton>(), S.tutorialStage));
		Press("Mission/Pages/Quest/questlog");
		Assert.Equal(D("confirmReplay"), Text("Confirm/Text"));
		Yes();
		Assert.Equal(new[] { D("A059", D("coinMission")), D("coin2k") }, Talk());
		// A drag between press and release is no tap.
		var b = O("Mission/Pages/Quest/questlog");
		b.SendMessage("OnPress", true);
		b.SendMessage("OnDrag", new Vector2(1, 1));
		b.SendMessage("OnPress", false);
		// The drag cancels the press, so releasing opens no confirmation.
		Assert.False(On("Confirm"));
		// Then the farm's start: a lamb keeps the tutorial at stage 8, a grown sheep ends it with a mission.
		foreach (var (age, after, said) in new[] { (0.2, 8, "A029 A030A"), (2, 21, "A029 A055 A056 A057 A058") })
		{
			// Farm reuses the current stage, so the second pass starts from wherever the first
			// left the tutorial. The age is a multiple of the breed's growth time: 0.2 times is
			// still a lamb, 2 times is grown.
			Farm(S.tutorialStage, () => Pet(p[0], age * ShephardConfig.SheepCfg[p[0].type]["growth"].AsFloat, 50));
			Assert.Equal(said.Split(' ').Select(k => D(k)), Talk().Take(said.Split(' ').Length));
			Assert.Equal(after, S.tutorialStage);
		}
		Assert.NotEqual(none, S.currentMission);
		Press("HUD/MissionButton");
		Press("Mission/ReplayTab");
		var first = new[] { "A001", "A013", "A017", "A023", "A029", "A048" };
		for (int i = 0; i < 6; i++)
		{
			Press("Mission/Pages/Replay/tut" + (i + 1));
			Yes();
			var lines = Talk();
			// Each of the six tutorial replays has its own line count and first line.
			Assert.Equal((new[] { 9, 3, 8, 6, 16, 9 }[i], D(first[i])), (lines.Count, lines[0]));
		}
		S.currentMission = none;
		Press("HUD/MissionButton");
		// With no mission the quest page is empty, its replay button hidden, and no dialog opens.
		Assert.Equal(("", false, false), (Text("Mission/Pages/Quest/Text"), On("Mission/Pages/Quest/questlog"), On("Dialog")));
	}

	[Fact]
	public void ANewFarmsTutorial()
	{
		Player();
		Farm(0);
		var field = O("World/Ground").GetComponent<TouchBackground>();
		// A new farm starts with the HUD hidden and the field not taking drags while the camera
		// tours.
		Assert.False(On("HUD") || field.enabled);
		var cam = O("World/Rig/Camera").transform;
		// half is the orthographic half width: size 5 times 800 / 480, about 8.33. The camera must
		// show x = 30 at its right edge, so its centre reaches 30 - 8.33 = 21.67. It must then
		// come back to show x = -20, so it ends at or below -11.67.
		float right = 0, half = 5 * 800 / 480f;
		Assert.True(World.Until(() => { Host.Skip(0.05f); right = Math.Max(right, cam.position.x); return On("Dialog"); }));
		Assert.True(right >= 30 - half && cam.position.x <= -20 + half && field.enabled);
		// Eleven lines, A001 to A011, in order.
		Assert.Equal(Enumerable.Range(1, 11).Select(i => D("A0" + i.ToString("00"))), Talk());
		Assert.True(On("HUD") && On("Shop/Sheep") && Grey("Shop/Sheep/Coin400"));
		Press("Shop/Sheep/Coin400");
		Yes();
		// Buying the lamb sets stage 1 and stops the coin-400 button's greying.
		Assert.Equal((1, false), (S.tutorialStage, Grey("Shop/Sheep/Coin400")));
		var lines = Talk();
		Assert.Equal((9, D("A012"), false, true), (lines.Count, lines[0], On("Observe"), Grey("HUD/FeedButton")));
	}

	[Fact]
	public void TutorialChecksAtTheFarmsStart()
	{
		var p = Player(1);
		// the lamb's age in its growing times: the stage after and the first lines told
		foreach (var (age, after, said) in new[] { (0.2, 4, "A029 A030A"), (2, 5, "A029 A030 A031") })
		{
			Farm(4, () => Pet(p[0], age * ShephardConfig.SheepCfg[PlayerProfile.PetList[0].type]["growth"].AsFloat, 50));
			Assert.Equal(said.Split(' ').Select(k => D(k)), Talk().Take(said.Split(' ').Length));
			Assert.Equal(after, S.tutorialStage);
		}
	}

	[Fact]
	public void DialogLinesTypeOutAndWaitForATap()
	{
		Player();
		Farm(5);
		var said = new List<string>();
		GenericCallback closed = r => said.Add("closed");
		DialogWindow.AddListener(closed);
		DialogWindow.Add(new Dialog("Hi [FF0000]red[-]!", r => said.Add("hi " + r)));
		DialogWindow.Add(new Dialog("Bye", null));
		var typed = new List<string>();
		while (!On("Dialog/Arrow"))
		{
			Host.Skip(0.07f);
			Host.Frame();
			if (Text("Dialog/Text") is { Length: > 0 } t && t != typed.LastOrDefault()) typed.Add(t);
		}
		// A colour tag is typed in one step: "Hi " goes straight to "Hi [FF0000]", and "[-]"
		// arrives whole.
		Assert.Equal(new[] { "H", "Hi", "Hi ", "Hi [FF0000]", "Hi [FF0000]r", "Hi [FF0000]re", "Hi [FF0000]red", "Hi [FF0000]red[-]", "Hi [FF0000]red[-]!" }, typed);
		Host.Run(1);
		// No callback runs while the line waits for a tap.
		Assert.Empty(said);
		// A held touch types fast; the line then waits for a new tap.
		Tap();
		// The tap moves to the second line. A touch held from here types "Bye" within 0.15, and
		// the last line shows Stop, not Arrow.
		Host.Touch(new Vector2(1, 1));
		Host.Run(0.15f);
		Assert.Equal(("Bye", true, false), (Text("Dialog/Text"), On("Dialog/Stop"), On("Dialog/Arrow")));
		Host.Run(0.5f);
		Host.Touch(null);
		Host.Frame();
		// After the hold, the first line's callback has run with True.
		Assert.Equal("hi True", string.Join(" ", said));
		Tap();
		Host.Run(1);
		// The closed listener fires once the window is gone.
		Assert.Equal((false, "hi True closed"), (On("Dialog"), string.Join(" ", said)));
		DialogWindow.RemoveListener(closed);
		DialogWindow.Add(new Dialog("x", null));
		Host.Run(1);
		// A line added after the window has closed opens it again at full alpha.
		Assert.Equal(1, O("Dialog").GetComponent<UISprite>().alpha);
		Tap();
		// A line added while the window slides out is shown after it.
		Host.Run(0.2f);
		DialogWindow.Add(new Dialog("late", null));
		Host.Run(1);
		// said still has two entries: the listener removed earlier was not called.
		Assert.Equal(("late", true, 2), (Text("Dialog/Text"), On("Dialog/Stop"), said.Count));
	}

	// NGUI's drag of g to the world point `to`: pressed, the finger there a second, released.
	static void Drag(Component g, Vector3 to, Action held = null)
	{
		// The touch sits at the target's screen point, so the dragged object follows the finger
		// there for the second it is held.
		Host.Touch(Camera.main.WorldToScreenPoint(to));
		g.SendMessage("OnPress", true);
		g.SendMessage("OnDrag", Vector2.zero);
		Host.Run(1);
		held?.Invoke();
		g.SendMessage("OnPress", false);
		Host.Touch(null);
	}

	/// <summary>
	/// The distance is in the x-y plane only, rounded to 3 decimals so exact positions compare
	/// equal.
	/// </summary>
	static float Dist(Component a, Vector3 b) => (float)Math.Round(Math.Sqrt(Math.Pow(a.transform.position.x - b.x, 2) + Math.Pow(a.transform.position.y - b.y, 2)), 3);

	[Fact]
	public void DraggingThingsAndTheField()
	{
		Player();
		Farm(5);
		Sheep a = SheepSpawner.AddSheep("AA00001"), b = SheepSpawner.AddSheep("AA00001");
		var hay = SheepSpawner.AddFeed("feed1");
		Host.Frame();
		var to = b.transform.position + new Vector3(0.2f, 0.1f);
		// While held, the sheep sits exactly under the finger on sorting layer 10.
		Drag(a, to, () => Assert.Equal((true, 10, 0f), (a.draggable.isDragged, a.GetComponent<SpriteRenderer>().sortingLayerID, Dist(a, to))));
		// After release, the sheep settles 1 to 1.4 units from the other sheep and about 1 from
		// the drop point.
		Assert.InRange(Dist(a, b.transform.position), 1, 1.4f);
		Assert.InRange(Dist(a, to), 0.8f, 1.2f);
		Drag(hay, to);
		// Hay stays exactly where it is dropped and returns to layer 0.
		Assert.Equal((0f, 0), (Dist(hay, to), hay.GetComponent<SpriteRenderer>().sortingLayerID));
		Drag(b, new Vector3(3, 9));
		// A drop at y = 9 leaves the sheep at y = 1.
		Assert.Equal(1, b.transform.position.y);
		// The field pans the camera against the finger (240 pixels, 5 units) until the right stopper shows.
		Transform cam = O("World/Rig/Camera").transform, field = O("World/Ground").transform;
		// Ten drags of -240 pixels ask for 50 units of pan, but the camera stops at 25. One drag
		// back of +240 moves it 5, to 20.
		for (int i = 0; i < 10; i++, Host.Frame()) field.SendMessage("OnDrag", new Vector2(-240, 0));
		Assert.Equal(25, cam.position.x, 3);
		field.SendMessage("OnDrag", new Vector2(240, 0));
		Assert.Equal(20, cam.position.x, 3);
	}

	[Fact]
	public void TheShepherdWalksAlongThePath()
	{
		// Released before the scene loads, so the path is built fresh for this test.
		WaypointController.Release();
		Player();
		Farm(5);
		var herd = O("World/Shepherd").GetComponent<WaypointAgent>();
		var stops = new List<string>();
		herd.SetPath("Pond");
		// Up to 600 steps of 1/30 each, 20 in all. A new name is recorded each time the current
		// waypoint changes.
		for (int i = 0; i < 600 && herd.IsMoving; i++)
		{
			// A target with no route, set on the way, keeps the route under way.
			if (i == 5) herd.SetPath(new GameObject("Shed").AddComponent<Waypoint>());
			Host.Run(1 / 30f);
			if (stops.LastOrDefault() != herd.currentWaypoint.name) stops.Add(herd.currentWaypoint.name);
		}
		Assert.Equal(new[] { "Gate", "Barn", "Pond" }, stops);
		// The walk ends within the agent's stopping distance of the pond.
		Assert.InRange(Dist(herd, O("World/Path/Pond").transform.position), 0, herd.stoppingDistance);
		herd.SetPath(new GameObject("Hut").AddComponent<Waypoint>());
		Host.Run(1);
		// A target with no route from the pond leaves the agent stopped there.
		Assert.Equal((false, "Pond"), (herd.IsMoving, herd.currentWaypoint.name));
	}
}

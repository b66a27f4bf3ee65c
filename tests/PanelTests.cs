/*
 * Drives the farm scene's panels end to end, plus a few jobs that no screen starts. Each test logs
 * in a player whose device ID belongs to this test's own game, loads scene 2 and presses objects
 * by path under "Farm/". It then checks labels, colliders, sprites, the local save and the
 * server's copy. Changed environment variables are saved at construction and restored in Dispose,
 * and sound and language settings go back to defaults, so one test cannot leak into the next.
 */
using System.Reflection;
using DarkTonic.MasterAudio;
using ElbeTix;
using GameSecurity;
using SimpleJSON;
using SystemSettings;
using TelroTro;
using TextLocalization;
using UnityEngine;
using Xunit;

// The farm's panels and the jobs no screen starts, through scene 2 as the player builds it: each test logs a player in
// on a game of its own, opens the farm and presses as NGUI's touch does.
public class PanelTests : IDisposable
{
	/// <summary>
	/// The environment variables these tests change; their values at construction are kept in old
	/// and put back in Dispose, index by index.
	/// </summary>
	static readonly string[] Vars = { "UNITY_DEVICE_ID", "FB_USER", "FB_FRIENDS", "GOOGLE_PLAYER", "GOOGLE_UNLOCKED", "UNITY_OFFLINE" };
	readonly string[] old = Vars.Select(Environment.GetEnvironmentVariable).ToArray();
	/// <summary>
	/// "p" plus the first ten hex characters of a new GUID, so the players, mail and boards of each
	/// test instance sit on a game of their own on the server.
	/// </summary>
	readonly string game = "p" + Guid.NewGuid().ToString("N")[..10];
	/// <summary>
	/// Collects what Logged records while its action runs; tests search it for the share,
	/// achievement and ads lines.
	/// </summary>
	readonly StringWriter log = new();

	public void Dispose()
	{
		// Puts each variable back as it was before the test, an unset one included.
		for (int i = 0; i < Vars.Length; i++) Env(Vars[i], old[i]);
		// Volume, language and cloud save are static and outlive a test, so they return to their
		// defaults here as well as at login.
		Defaults();
	}

	static void Defaults()
	{
		(SettingData.instance.sfxVolume, SettingData.instance.musicVolume, SettingData.instance.language, SettingData.instance.cloudSave) = (1, 1, "en", 1);
		// Pushes the restored volumes to the audio, and reloads English text so labels built
		// afterwards read in English.
		SoundSettings.updateVolume();
		Language.loadFromResources("Text/en");
	}

	// A fresh engine and the player nick on a device of its own, logged in by name (or Facebook as fb), past the tutorial.
	void Login(string nick, string fb = null)
	{
		World.Fresh();
		Defaults();
		// Clears every variable, so nothing left by an earlier test, such as a Google player or
		// the offline flag, changes how this login goes.
		foreach (var k in Vars) Env(k, null);
		PlayerProfile.setGame(game);
		// The device ID is game plus nick, so each nick is a separate device within this game.
		Env("UNITY_DEVICE_ID", game + nick);
		// FB_USER takes the form "id:name".
		if (fb != null) Env("FB_USER", fb + ":" + nick);
		Ok(d => { if (fb == null) PlayerProfile.login(nick, "en", d); else PlayerProfile.loginFB("en", d); });
		Ok(d => PlayerProfile.LoadServerTime(d));
		Ok(d => PlayerProfile.petQuery(new PetQuery(PetAction.list), d));
		SaveData.instance.playerName = nick;
		SaveData.instance.tutorialStage = 21;
	}

	/// <summary>
	/// Registers the scenes, loads scene 2 and runs one frame so its objects start; when loaded is
	/// given, World.Until must see it hold, or the test fails.
	/// </summary>
	static void Farm(Func<bool> loaded = null)
	{
		Scenes.Register();
		Host.LoadScene(2);
		Host.Frame();
		if (loaded != null) Assert.True(World.Until(loaded));
	}

	/// <summary>
	/// Asks the server for the player's stats and returns the coin it holds, to compare with the
	/// coin in the local save.
	/// </summary>
	int ServerCoin()
	{
		Ok(d => PlayerProfile.getPlayerStats(d));
		return PlayerProfile.playerStats["coin"].AsInt;
	}

	static GameObject Go(string path) => Host.Find("Farm/" + path);
	static string Text(string path) => Go(path).GetComponent<UILabel>().text;
	static string[] Lines(string path) => Text(path).Split('\n');
	/// <summary>
	/// With RequireReceiver, Unity reports an error if no component on the object handles the
	/// message.
	/// </summary>
	static void Send(string path, string m) => Go(path).SendMessage(m, null, SendMessageOptions.RequireReceiver);

	/// <summary>
	/// Goes through World.Press, the way a touch reaches a control, rather than calling the handler
	/// directly.
	/// </summary>
	static void Press(string path) => World.Press(Go(path));

	[Fact]
	public void MailListsReadsCollectsAndDeletes()
	{
		Login("Alice");
		Post("admin/mail", "player", "Alice", "game", game, "title", "Gift", "message", "Hi", "rewardType", "0", "reward", "coin", "amount", "50");
		Post("admin/mail", "player", "Alice", "game", game, "title", "News", "message", "Spring");
		// Waits until both posted mails have reached the client.
		Farm(() => PlayerProfile.Mail.Length == 2);
		Press("HUD/MailButton");
		// "Item" is the list's first row and "Item(Clone)" the second; both show the New mark
		// before either is read.
		Assert.Equal(("Gift", true, "News", true), (Text("Mail/List/Item/Subject"), Go("Mail/List/Item/New").GetComponent<UILabel>().enabled,
			Text("Mail/List/Item(Clone)/Subject"), Go("Mail/List/Item(Clone)/New").GetComponent<UILabel>().enabled));
		Press("Mail/List/Item");
		Assert.Equal("From: Support\nSubject: Gift\nDate: " + DateTime.Now.ToString("yyyy-MM-dd") + "\n\nHi", Text("Mail/Read/Body"));
		// Reading the gift clears its New mark, and its attachment reads "Coins 50" with Collect
		// enabled.
		Assert.Equal(("Attachments:\nCoins 50", "Collect", true, false), (Text("Mail/Read/Attachment/Label"), Text("Mail/Read/Attachment/Collect/Label"),
			Go("Mail/Read/Attachment/Collect").GetComponent<Collider>().enabled, Go("Mail/List/Item/New").GetComponent<UILabel>().enabled));
		// Collect is pressed twice in a row: coin ends at 1050 on both sides rather than 1100, so
		// the second press pays nothing.
		Press("Mail/Read/Attachment/Collect");
		Press("Mail/Read/Attachment/Collect");
		Assert.True(World.Until(() => Text("Mail/Read/Attachment/Collect/Label") == "Collected"));
		// Opened again, it shows as collected.
		Press("Mail/List/Item");
		Assert.Equal((1050, 1050, false), ((int)SaveData.instance.coin, ServerCoin(), Go("Mail/Read/Attachment/Collect").GetComponent<Collider>().enabled));

		Press("Mail/List/Item(Clone)");
		// The mail without a reward shows no attachment, only Delete.
		Assert.Equal((false, true), (Go("Mail/Read/Attachment").activeSelf, Go("Mail/Read/Delete").activeSelf));
		Press("Mail/Read/Delete");
		Assert.Equal("Delete this mail?", Text("Confirm/Text"));
		// No closes the dialog and leaves both mails in place.
		Press("Confirm/No");
		Assert.Equal((false, 2), (Go("Confirm").activeSelf, PlayerProfile.Mail.Length));
		Press("Mail/Read/Delete");
		Press("Confirm/Yes");
		// One frame so the list rebuilds after the delete.
		Host.Frame();
		// Only the gift remains, and the read panel is blanked to a single space with Delete
		// hidden.
		Assert.Equal(("Gift", null, " ", false), (Text("Mail/List/Item/Subject"), Go("Mail/List/Item(Clone)"), Text("Mail/Read/Body"), Go("Mail/Read/Delete").activeSelf));
		// The server agrees: a single mail, read and collected.
		Ok(d => PlayerProfile.getMail(d));
		var m = Assert.Single(PlayerProfile.Mail);
		Assert.Equal(("Gift", true, true), (m.subject, m.isRead, m.isCollected));
		// A collect answered after another mail is opened pays the mail it was asked for.
		Post("admin/mail", "player", "Alice", "game", game, "title", "Gems", "message", "Hi", "rewardType", "0", "reward", "gem", "amount", "5");
		Ok(d => PlayerProfile.getMail(d));
		// OnEnable is called directly to rebuild the list from the refreshed mail.
		Go("Mail").GetComponent<MailController>().OnEnable();
		Press("Mail/List/Item(Clone)");
		var panel = Go("Mail/Read").GetComponent<MailPanel>();
		int gem = SaveData.instance.gem;
		// collectReward asks for the opened Gems mail, then setup(0) switches the panel to the
		// gift before the answer comes. Mail[1] must end up collected, gems rise by 5 and coin
		// stays 1050, since the gift was already paid.
		panel.collectReward();
		panel.setup(0);
		Assert.True(World.Until(() => PlayerProfile.Mail[1].isCollected));
		Assert.Equal((1050, gem + 5), ((int)SaveData.instance.coin, (int)SaveData.instance.gem));
	}

	[Fact]
	public void SupportChatLoadsSendsAndRepliesOnce()
	{
		Login("Alice");
		Farm();
		Press("HUD/SupportButton");
		var input = Go("Support/Input").GetComponent<UIInput>();
		var chat = Go("Support/Chat").GetComponent<UITextList>();
		// A submit before the chat has loaded is held: the input is disabled, its text stays and
		// no line is added.
		input.value = "early";
		Send("Support/Input", "OnSubmit");
		Assert.Equal((false, 0, "early"), (input.collider.enabled, chat.lines.Count, input.value));
		Assert.True(World.Until(() => input.collider.enabled));
		// Once loaded, the input is enabled again and the chat holds only the red greeting.
		Assert.Equal(new[] { "[FF0000]Tell us about any problem. We will reply soon.[-]" }, chat.lines);
		// A message of markup alone adds no line; the count of three below is the greeting, "Help
		// me" and the auto reply.
		input.value = "[b][/b]";
		Send("Support/Input", "OnSubmit");
		input.value = "[FF0000]Help[-] me";
		Send("Support/Input", "OnSubmit");
		// Colour markup is stripped from what was typed, the line is prefixed with the nick, and
		// the input is cleared.
		Assert.Equal(("", "Alice: Help me"), (input.value, chat.lines[^1]));
		Assert.True(World.Until(() => chat.lines.Count == 3));
		input.value = "Still there?";
		Send("Support/Input", "OnSubmit");
		// The reply shows locally at once but the server copy arrives later, so QnA is fetched
		// again on each check.
		Assert.True(World.Until(() => { Ok(d => PlayerProfile.getQnA(d)); return PlayerProfile.QnA.Length == 4; }));
		Ok(d => PlayerProfile.getQnA(d));
		const string reply = "[FF0000]Thanks! Your message was sent.[-]";
		// While the chat stays open, the auto reply keeps its red markup.
		Assert.Equal(new[] { "Alice: Help me", reply, "Alice: Still there?" }, chat.lines.Skip(1));
		Press("Support/Close");
		Press("HUD/SupportButton");
		// Reopened, the chat is rebuilt from the server's QnA: the greeting plus four entries, the
		// reply now a "Support:" line.
		Assert.True(World.Until(() => chat.lines.Count == 5));
		Assert.Equal(new[] { "Alice: Help me", "Support: Thanks! Your message was sent.", "Alice: Still there?" }, chat.lines.Skip(1).Take(3));
		// A send that fails says so in place of the auto reply.
		Env("http_proxy", "http://127.0.0.1:1");
		input.value = "Lost";
		Send("Support/Input", "OnSubmit");
		// Seven lines: the sent message and a red error line.
		Assert.True(World.Until(() => chat.lines.Count == 7));
		Env("http_proxy", World.Url);
		Assert.Equal("Alice: Lost", chat.lines[5]);
		Assert.StartsWith("[FF0000]", chat.lines[6]);
		Assert.NotEqual(reply, chat.lines[6]);
	}

	// Another player of this game, made on the server with a stat, who may have the Facebook user fb-me as a friend.
	void Other(string nick, int sold, bool friend)
	{
		// Logs in through login.php directly, with the MD5 of game, nick and game as the hash, and
		// keeps the returned access token.
		var t = (string)JSON.Parse(Post("login.php", "game", game, "device", nick + game, "nick", nick, "hash", EncryptionHash.Md5Sum(game + nick + game)))["accessToken"];
		// Sets this player's sheepSold stat to sold.
		Post("playerUpdate.php", "game", game, "accessToken", t, "action", "set", "field", "sheepSold", "value", sold + "", "hash", EncryptionHash.Md5Sum(game + t + "set"));
		// Lists fb-me as a Facebook friend of this player.
		if (friend) Post("updateFriend.php", "game", game, "accessToken", t, "friendList", "fb-me", "hash", EncryptionHash.Md5Sum(game + t));
	}

	[Fact]
	public void LeaderboardsShowEachKeyAndBoardScrolledToMe()
	{
		World.Fresh();
		// Zed with 99 is no friend; F1 to F12 sell 21 to 32 and are friends. With Me at 5 there
		// are fourteen players, so Me ranks No.14 on sheep sold.
		Other("Zed", 99, false);
		for (int i = 1; i <= 12; i++) Other("F" + i, 20 + i, true);
		Login("Me", "fb-me");
		Ok(d => PlayerProfile.statsQuery(new StatsQuery(StatsAction.set, "sheepSold", 5), d));
		// The 15 XP lift Me to Lv2, putting Me at No.1 on the level board.
		Ok(d => PlayerProfile.addXP(15, d));
		// Until the twelve boards FarmController asks for are in PlayerProfile's cache.
		var cache = typeof(PlayerProfile).GetField("leaderboardCache", BindingFlags.NonPublic | BindingFlags.Instance);
		Farm(() => (cache.GetValue(PlayerProfile.instance) as List<Ranking[]>)?.Count == 12);
		Press("HUD/RankingButton");
		var list = Go("Ranking/List").GetComponent<UIPanel>();
		// Title, rank, score, body line count, clip offset y and panel y, joined into one string.
		string Shown() => $"{Text("Ranking/Title")}|{Text("Ranking/Rank")}|{Text("Ranking/Score")}|{Lines("Ranking/List/Body").Length}|{list.clipOffset.y}|{list.transform.localPosition.y}";
		Assert.Equal("Level Ranking|No.1|Lv2|14|0|0", Shown());
		Assert.Equal("Level ", Text("Ranking/playerLvl/Label"));
		Go("Ranking/sheepSold").SendMessage("OnPress", true);
		// The default board runs from No.4 to Me at No.14, which makes eleven rows.
		Assert.Equal("Sheep sold Ranking|No.14|5|11|0|0", Shown());
		// The pressed tab takes a colour other than white, while the level tab goes back to white.
		Assert.Equal((Color.white, false), (Go("Ranking/playerLvl").GetComponent<UISprite>().color, Go("Ranking/sheepSold").GetComponent<UISprite>().color == Color.white));
		Assert.StartsWith("[000000]No.4　F10　", Lines("Ranking/List/Body")[0]);
		// Me's own row is red; columns are padded with ideographic spaces.
		Assert.Equal("[FF0000]No.14　Me　　　　　5[-]", Lines("Ranking/List/Body")[^1]);
		Go("Ranking/friend").SendMessage("OnPress", true);
		// The friend board has the twelve friends plus Me, thirteen rows. Offset and position move
		// 180 in opposite directions, as an NGUI scroll does, to bring Me into view.
		Assert.Equal("Sheep sold Ranking|No.14|5|13|-180|180", Shown());
		Assert.StartsWith("[000000]No.1　F12　", Lines("Ranking/List/Body")[0]);
		Go("Ranking/top").SendMessage("OnPress", true);
		Assert.Equal("Sheep sold Ranking|No.14|5|14|0|0", Shown());
		// On the top board F12 is not first; Zed is, and Me's last row carries no colour tag.
		Assert.Equal(("[000000]No.1　Zed　　　　99", "No.14　Me　　　　　5"), (Lines("Ranking/List/Body")[0], Lines("Ranking/List/Body")[^1]));
		Go("Ranking/dailyRevenue").SendMessage("OnPress", true);
		// No one has daily revenue, so rank and score read "- -" and the body is a single space.
		Assert.Equal("Daily revenue Ranking|- -|- -|1|0|0", Shown());
		Assert.Equal(" ", Text("Ranking/List/Body"));
	}

	[Fact]
	public void ProfileShowsStatsSharesAndPaysForInvites()
	{
		Login("Alice");
		Env("FB_USER", "fb-a:Alice");
		Env("FB_FRIENDS", "fb-b,fb-c");
		var s = SaveData.instance;
		(s.revenueTotal, s.sheepSoldTotal, s.dailyRevenue, s.dailyRevenueHi) = (12345, 7, 300, 900);
		// Sales per breed; AA02002 and AA01003 tie at 5, and the panel shows AA01003, Sleepy
		// Sheep.
		s.sheepSold = (JSONClass)JSON.Parse("{\"AA01001\":2,\"AA02002\":5,\"AA01003\":5}");
		Farm();
		Press("HUD/ProfileButton");
		// Advances 0.4 seconds for the panel to fill.
		Host.Run(0.4f);
		Assert.Equal("Total revenue: \n   12,345\nSheep sold \n   7\nToday's revenue: \n   300\nBest day: \n   900", Text("Profile/Stats"));
		Assert.Equal("Top breed: Sleepy Sheep\n\nStars: 1\n\nSheep sold 5", Text("Profile/FarmStats"));
		Assert.Equal("AA01003(Clone)", Go("Profile/Sheep").transform.GetChild(0).name);
		const string stats = "Total revenue: 12,345,Sheep sold 7,Today's revenue: 300,Best day: 900";
		// No profile picture before Facebook has been reached.
		Assert.Null(Go("Profile/Pic").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
		Logged(log, () =>
		{
			Press("Profile/Invite");
			Assert.True(World.Until(() => PlayerProfile.ProfilePic != null));
			// After the first Invite only the picture has come and coin is still 1000; by the
			// second Invite the server shows 1200.
			Assert.Equal(1000, (int)s.coin);
			Press("Profile/Share");
			Press("Profile/GoogleShare");
			Press("Profile/Invite");
			Assert.True(World.Until(() => log.ToString().Contains("Share via") && ServerCoin() == 1200));
		});
		// Both shares carry the four stats joined with commas.
		Assert.Contains("Facebook: post \"Sheep Farm Story\" Come raise sheep with me! / " + stats, log.ToString());
		Assert.Contains("Share via com.google.android.apps.plus: Sheep Farm Story: " + stats + " (with image)", log.ToString());
		Assert.Equal(1200, (int)s.coin);
		Press("Profile/Close");
		Press("HUD/ProfileButton");
		// Reopening reuses the downloaded picture as the panel's texture.
		Assert.Same(PlayerProfile.ProfilePic, Go("Profile/Pic").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
	}

	[Fact]
	public void GalleryShowsSoldBreedsInColourByStar()
	{
		Login("Alice");
		// Three of AA01002 and one of AA03001 sold.
		SaveData.instance.sheepSold = (JSONClass)JSON.Parse("{\"AA01002\":3,\"AA03001\":1}");
		Farm();
		Press("HUD/GalleryButton");
		Host.Run(0.3f);
		// For each of four slots: the breed code from the model's clone name, black if that breed
		// was never sold and colour otherwise, or "-" when the slot is inactive.
		string Shown() => string.Join(" ", Enumerable.Range(1, 4).Select(i => Go("Gallery/List/Sheep" + i)).Select(g => !g.activeSelf ? "-"
			: g.transform.GetChild(0).name[..7] + (g.GetComponentInChildren<SpriteRenderer>().color == Color.black ? ":black" : ":colour")));
		Assert.Equal("AA01001:black AA01002:colour AA01003:black -", Shown());
		// Cleared so that pressing an unsold breed can be seen to leave no tooltip.
		UITooltip.text = null;
		Press("Gallery/List/Sheep1");
		Assert.Null(UITooltip.text);
		Press("Gallery/List/Sheep2");
		Assert.Equal("Meadow Sheep\nSold: 3", UITooltip.text);
		Press("Gallery/Star3");
		Assert.Equal("AA03001:colour AA03002:black AA03003:black -", Shown());
		// The chosen star's tab reads tab_on and the others tab_off.
		Assert.Equal(("tab_on", "tab_off"), (Go("Gallery/Star3").GetComponent<UISprite>().spriteName, Go("Gallery/Star1").GetComponent<UISprite>().spriteName));
		// A star's tab scrolls the list back to its start.
		var list = Go("Gallery/List").GetComponent<UIPanel>();
		list.clipOffset = new Vector2(0, -40);
		Press("Gallery/Star1");
		Assert.Equal((0f, -40f), (list.clipOffset.y, list.transform.localPosition.y));
	}

	[Fact]
	public void SettingsPreviewApplyRelabelAndSave()
	{
		Login("Alice");
		Farm();
		Press("HUD/SettingsButton");
		var sound = Go("Settings/Sound").GetComponent<UISlider>();
		var music = Go("Settings/Music").GetComponent<UISlider>();
		Color Lang(string l) => Go("Settings/" + l).GetComponent<UISprite>().color;
		Assert.Equal((1f, 1f, Color.white, Color.grey, "Support"), (sound.value, music.value, Lang("en"), Lang("jp"), Text("HUD/SupportButton/Label")));
		// A drag across a slider, as NGUI's touch gives it, previews its volume.
		sound.SendMessage("OnDrag", new Vector2(-70, 0));
		Assert.Equal((0.3f, 1f), (MasterAudio.MasterVolumeLevel, SettingData.instance.sfxVolume));
		// Close drops the preview, and reopening puts the slider back to the saved 1.
		Press("Settings/Close");
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
		Press("HUD/SettingsButton");
		Assert.Equal(1f, sound.value);
		// Drags of -50 and -25 give 0.5 for sound and 0.75 for music.
		foreach (var (bar, dx) in new[] { (sound, -50), (music, -25) }) bar.SendMessage("OnDrag", new Vector2(dx, 0));
		Press("Settings/jp");
		// The chosen language turns white and the other grey; Cloud is white while cloud save is
		// on.
		Assert.Equal((Color.grey, Color.white, Color.white), (Lang("en"), Lang("jp"), Lang("Cloud")));
		Press("Settings/Cloud");
		// Cloud toggles off at once, before Apply.
		Assert.Equal((0, Color.grey), (SettingData.instance.cloudSave, Lang("Cloud")));
		var json = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Text/jp.json")));
		string Jp(string key) => json[key];
		Press("Settings/Apply");
		Assert.Equal((0.5f, 0.75f, "jp", 0.5f, 0.75f), (SettingData.instance.sfxVolume, SettingData.instance.musicVolume, SettingData.instance.language, MasterAudio.MasterVolumeLevel, MasterAudio.PlaylistMasterVolume));
		// After Apply, Language already returns Japanese, but the HUD label still reads "Support"
		// until a later frame relabels it.
		Assert.Equal((Jp("customerService"), "Support"), (Language.text("customerService"), Text("HUD/SupportButton/Label")));
		Assert.True(World.Until(() => Text("HUD/SupportButton/Label") == Jp("customerService")));
		Assert.Equal(Jp("ldrboard"), Text("HUD/RankingButton/Label"));
		Press("HUD/RankingButton");
		Assert.Equal(Jp("sheepSold"), Text("Ranking/sheepSold/Label"));
		// The save in PlayerPrefs is decrypted and read back as JSON to confirm the applied
		// settings were stored.
		var saved = JSON.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("data")));
		Assert.Equal(("jp", 0.5f, 0), ((string)saved["lang"], saved["sound"].AsFloat, saved["cloudSave"].AsInt));
	}

	[Fact]
	public void TrophiesFromGoogleAndTheQuitDialog()
	{
		Login("Alice");
		Env("GOOGLE_UNLOCKED", "sheepSold10,revenue10k");
		TrophyClass.list = new TrophyClass[TrophyClass.list.Length];
		Farm();
		// One digit per trophy, 1 when unlocked.
		string Unlocked() => string.Concat(TrophyClass.list.Select(t => t.unlocked ? 1 : 0));
		Logged(log, () =>
		{
			Press("HUD/TrophyButton");
			Assert.True(World.Until(() => log.ToString().Contains("Google Play achievements")));
			// Without a Google player the first press only logs the achievements call and unlocks
			// nothing.
			Assert.Equal(("00000", 0), (Unlocked(), SaveData.instance.TrophyCount));
			Env("GOOGLE_PLAYER", "g-a:Alice G");
			Press("HUD/TrophyButton");
			// With a player, sheepSold10 and revenue10k unlock the first and third trophies.
			Assert.True(World.Until(() => Unlocked() == "10100"));
			Assert.Equal(2, SaveData.instance.TrophyCount);
			Press("HUD/TrophyButton");
		});
		// Splitting and subtracting one counts occurrences: the line shows up for the second and
		// third press only.
		Assert.Equal(2, log.ToString().Split("achievements: sheepSold10 (unlocked), sheepSold100 (locked), revenue10k (unlocked)").Length - 1);

		// Escape opens the quit dialog; a second Escape leaves the same dialog open rather than
		// opening another.
		Host.KeyUp(KeyCode.Escape);
		Host.Frame();
		var d = AndroidDialog.Open;
		Assert.Equal(("Quit", "Quit the game?"), (d.title, d.message));
		Host.KeyUp(KeyCode.Escape);
		Host.Frame();
		Assert.Same(d, AndroidDialog.Open);
		// No closes the dialog without quitting; only Yes, after a fresh Escape, asks the host to
		// quit.
		AndroidDialog.Answer(false);
		Assert.Equal((null, false), (AndroidDialog.Open, Host.QuitRequested));
		Host.KeyUp(KeyCode.Escape);
		Host.Frame();
		AndroidDialog.Answer(true);
		Assert.True(Host.QuitRequested);
	}

	// What AdsController decides: the last banner prepared, shown or hidden only when it is not already, shown to be refreshed.
	[Fact]
	public void AdsBannerShowsAndHidesOnceAndShowsToRefresh()
	{
		World.Fresh();
		AdsController.init();
		// The first banner is prepared offline and the second online; the later one is what gets
		// shown.
		Env("UNITY_OFFLINE", "1");
		AdsController.prepareBanner();
		Env("UNITY_OFFLINE", null);
		AdsController.prepareBanner();
		Logged(log, () =>
		{
			AdsController.showBanner();
			AdsController.showBanner();
			AdsController.hideBanner();
			AdsController.hideBanner();
			AdsController.refreshBanner();
		});
		// Takes the last word of each "Ads: " line, so a show or hide that changed nothing leaves
		// no entry.
		var ads = log.ToString().Split('\n').Where(l => l.StartsWith("Ads: ")).Select(l => l.Split(' ')[^1].TrimEnd());
		Assert.Equal(new[] { "shown", "hidden", "shown", "refreshed" }, ads);
	}

	[Fact]
	public void DailyRewardsPayCurrencyOnly()
	{
		Login("Alice");
		Farm();
		// Days 0 to 8 and 5 extra gems bring coin to 2500 and gems to 15, and the HUD coin label
		// follows.
		for (int day = 0; day <= 8; day++) dailyReward.atDay(day).collect();
		new ClientReward(RewardType.currency, (int)InGameCurrency.gem, 5).collect();
		Assert.Equal((2500, 15, "2500"), ((int)SaveData.instance.coin, (int)SaveData.instance.gem, Text("HUD/Coin")));
		// Reward types for days 1 to 7, as their numbers.
		Assert.Equal("0 0 1 1 1 1 1", string.Join(" ", Enumerable.Range(1, 7).Select(d => (int)dailyReward.atDay(d).type)));
	}

	[Fact]
	public void GameLogAddsReadsClearsAndDropsACorruptLog()
	{
		World.Fresh();
		GameLog.AddLog("crash", "a");
		GameLog.AddLog("crash", "b");
		// Entries come back joined with "|", but PlayerPrefs does not hold that plain text.
		Assert.Equal("a|b", GameLog.GetLog("crash"));
		Assert.DoesNotContain("a|b", PlayerPrefs.GetString("crash"));
		GameLog.ClearLog("crash");
		Assert.Null(GameLog.GetLog("crash"));
		PlayerPrefs.SetString("crash", "garbage");
		// A value that cannot be read yields null and deletes the key.
		Assert.Null(GameLog.GetLog("crash"));
		Assert.False(PlayerPrefs.HasKey("crash"));
		PlayerPrefs.SetString("crash", "garbage");
		// Adding to an unreadable log starts it afresh rather than keeping the garbage.
		GameLog.AddLog("crash", "c");
		Assert.Equal("c", GameLog.GetLog("crash"));
	}
}

using ElbeTix;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Each PlayerProfile call against the backend stand-in; every test plays in a game id of its own on the shared server.
public partial class ProfileTests : IDisposable
{
	readonly string game = "g" + Guid.NewGuid().ToString("N")[..10];
	JSONNode OkJson(Action start) => JSON.Parse(Ok(start));

	public void Dispose()
	{
		foreach (var k in new[] { "UNITY_DEVICE_ID", "FB_USER", "FB_FRIENDS", "GOOGLE_PLAYER", "GOOGLE_FRIENDS" }) Env(k, null);
	}

	// A fresh engine and the player nick on a device of its own, logged in by name, or through Facebook as fb.
	void As(string nick, string fb = null, string friends = null)
	{
		World.Fresh();
		PlayerProfile.setGame(game);
		Env("UNITY_DEVICE_ID", game + nick);
		Env("FB_USER", fb == null ? null : fb + ":" + nick);
		Env("FB_FRIENDS", friends);
		Ok(() => { if (fb == null) PlayerProfile.login(nick, "en", Done); else PlayerProfile.loginFB("en", Done); });
	}

	PlayerInfo Info() { Ok(() => PlayerProfile.getPlayerInfo(Done)); return PlayerProfile.playerInfo; }

	int Stat(string key) { Ok(() => PlayerProfile.getPlayerStats(Done)); return PlayerProfile.playerStats[key].AsInt; }

	JSONNode Stats(StatsAction a, string field, int v) => OkJson(() => PlayerProfile.statsQuery(new StatsQuery(a, field, v), Done));

	static JSONNode Resource(string path) => JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path)));

	readonly StringWriter log = new();

	[Fact]
	public void LoginAndPlayerInfo()
	{
		As("Bob");
		Env("GOOGLE_PLAYER", "g-b:Bob");
		Ok(() => PlayerProfile.loginGoogle("en", Done));
		As("Alice");
		var i = Info();
		Assert.Matches(@"^\d{3}\.\d{3}\.\d{3}$", i.pid);
		Assert.Equal(("Alice", "", "", 0, true, 1), (i.nick, i.fbID, i.googleID, i.friendCount, i.canCheckin, i.nextCheckin));
		Env("GOOGLE_PLAYER", "g-a:Alice G");
		Env("GOOGLE_FRIENDS", "g-b");
		Ok(() => PlayerProfile.loginGoogle("en", Done));
		Assert.True(World.Until(() => Info().friendCount == 1));
		Assert.Equal((i.pid, "g-a", "Alice G"), (Info().pid, PlayerProfile.playerInfo.googleID, PlayerProfile.playerGoogleInfo.name));
		Env("FB_USER", "fb-a:Alice F");
		Ok(() => PlayerProfile.loginFB("en", Done));
		Assert.Equal((i.pid, "Alice", "fb-a", "g-a"), (Info().pid, PlayerProfile.playerInfo.nick, PlayerProfile.playerInfo.fbID, PlayerProfile.playerInfo.googleID));
		Assert.True(World.Until(() => PlayerProfile.ProfilePic != null));
		Assert.Equal(200, PlayerProfile.ProfilePic.width);
	}

	[Fact]
	public void StatsAndQueries()
	{
		As("Alice");
		Assert.Equal(900, Stats(StatsAction.spend, "coin", 100)["coin"].AsInt);
		Stats(StatsAction.earn, "coin", 30);
		Stats(StatsAction.set, "sheepSold", 5);
		Assert.Equal((930, 10, 5, 1), (Stat("coin"), PlayerProfile.playerStats["gem"].AsInt, PlayerProfile.playerStats["sheepSold"].AsInt, PlayerProfile.playerStats["playerLvl"].AsInt));
	}

	[Fact]
	public void Pets()
	{
		As("Alice");
		Ok(() => PlayerProfile.drawPet(1, "coin", 400, 1, Done));
		var pet = PlayerProfile.LastPet;
		var cfg = Resource("Config/sheepCfg.json");
		Assert.Equal(cfg[pet.type]["rank"].AsInt, pet.rank);
		Assert.Equal(600, Stat("coin"));
		Assert.Equal(2, OkJson(() => PlayerProfile.petQuery(new PetQuery(PetAction.updateStatus, pet.id, 2), Done))["status"].AsInt);
		string evo = cfg[pet.type]["evolve"];
		Ok(() => PlayerProfile.petQuery(new PetQuery(PetAction.updateType, pet.id, evo), Done));
		Ok(() => PlayerProfile.petQuery(new PetQuery(PetAction.list), Done));
		var p = Assert.Single(PlayerProfile.PetList);
		Assert.Equal((pet.id, evo, cfg[evo]["rank"].AsInt, 2), (p.id, p.type, p.rank, p.status));
	}

	[Fact]
	public void Mail()
	{
		As("Alice");
		Post("admin/mail", "player", Info().pid, "game", game, "title", "Gift", "message", "Hi", "rewardType", "0", "reward", "coin", "amount", "50");
		Ok(() => PlayerProfile.getMail(Done));
		var m = Assert.Single(PlayerProfile.Mail);
		Assert.Equal(("Support", "Gift", "Hi", false, false), (m.sender, m.subject, m.message, m.isRead, m.isCollected));
		Assert.Equal(new Reward(0, 0, 50), m.reward);
		Ok(() => PlayerProfile.updateMail(m.mid, MailAction.Read, Done));
		Ok(() => PlayerProfile.updateMail(m.mid, MailAction.CollectAttachment, Done));
		Assert.True(PlayerProfile.Mail[0].isCollected);
		Ok(() => PlayerProfile.getMail(Done));
		Assert.True(PlayerProfile.Mail[0].isRead && PlayerProfile.Mail[0].isCollected);
		Assert.Equal(1050, Stat("coin"));
		Ok(() => PlayerProfile.updateMail(m.mid, MailAction.Delete, Done));
		Assert.Empty(PlayerProfile.Mail);
		Ok(() => PlayerProfile.getMail(Done));
		Assert.Empty(PlayerProfile.Mail);
	}

	[Fact]
	public void QnA()
	{
		As("Alice");
		Ok(() => PlayerProfile.sendQnA("Help", Done));
		Ok(() => PlayerProfile.getQnA(Done));
		string reply = Resource("Text/en.json")["bugreportAutoReply"];
		Assert.Equal(new[] { (reply, false), ("Help", true) }, PlayerProfile.QnA.Select(q => (q.message, q.isQuery)));
	}

	[Fact]
	public void Leaderboards()
	{
		As("Carl");
		Stats(StatsAction.set, "sheepSold", 9);
		As("Bob", "fb-b");
		Stats(StatsAction.set, "sheepSold", 5);
		As("Alice", "fb-a", "fb-b");
		Stats(StatsAction.set, "sheepSold", 7);
		Assert.True(World.Until(() => Info().friendCount == 1));
		Ok(() => PlayerProfile.retreiveLeaderboard("sheepSold", Done));
		Ok(() => PlayerProfile.retreiveLeaderboardTop("sheepSold", Done));
		Ok(() => PlayerProfile.retreiveLeaderboardFriends("sheepSold", Done));
		static string Board(Ranking[] b) => string.Join(" ", b.Select(r => r.rank + r.nick + r.score + (r.isMe ? "*" : "")));
		Assert.Equal("1Carl9 2Alice7* 3Bob5", Board(PlayerProfile.readLeaderboard("sheepSold")));
		Assert.Equal("1Carl9 2Alice7* 3Bob5", Board(PlayerProfile.readLeaderboardTop("sheepSold")));
		Assert.Equal("1Alice7* 2Bob5", Board(PlayerProfile.readLeaderboardFriends("sheepSold")));
		Assert.Equal((2, 7), (PlayerProfile.readMyRank("sheepSold"), PlayerProfile.readMyScore("sheepSold")));
	}

	Reward Loot(string stage, int score)
	{
		Reward r = default;
		Ok(() => PlayerProfile.sumbitStageScore(stage, score, 1, (e, m, rw) => { r = rw; Done(e, m); }));
		return r;
	}

	[Fact]
	public void ScoresAndStageScores()
	{
		As("Alice");
		Ok(() => PlayerProfile.submitScore(Done, 3, 8));
		Assert.Equal("{\"arg0\":3,\"arg1\":9}", Ok(() => PlayerProfile.submitScore(Done, 2, 9)));
		Assert.Equal(new Reward(0, 0, 5), Loot("s1", 50));
		Assert.Equal(new Reward(0, 0, 0), Loot("s1", 30));
		Ok(() => PlayerProfile.retreiveStageScore(Done));
		Assert.Equal((50, 0), (PlayerProfile.stageHiScore("s1"), PlayerProfile.stageHiScore("s2")));
		Assert.Equal(1005, Stat("coin"));
	}

	[Fact]
	public void CloudSave()
	{
		As("Alice");
		Ok(() => { PlayerProfile.uploadSave("old", Done); PlayerProfile.uploadSave("{\"coin\":5}", Done); });
		Assert.Equal("{\"coin\":5}", Ok(() => PlayerProfile.downloadSave(Done)));
	}

	[Fact]
	public void LanguageAndExtraStrings()
	{
		As("Alice");
		PlayerProfile.SetLang("jp");
		Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Text/jp.json")), Ok(() => PlayerProfile.getLanguage(Done)));
		Assert.Equal("Support", Ok(() => PlayerProfile.getExtraString(1, "customerService", Done)));
		Ok(() => PlayerProfile.login("Alice", "jp", Done));
		Assert.Equal((string)Resource("Text/jp.json")["customerService"], Ok(() => PlayerProfile.getExtraString(1, "customerService", Done)));
	}

	[Fact]
	public void ExtraLevels()
	{
		As("Alice");
		Post("admin/level", "game", game, "id", "L1", "data", "{\"map\":[1,2]}", "hours", "2");
		Post("admin/level", "game", game, "id", "L2", "data", "plain", "hours", "1");
		Post("admin/level", "game", game, "id", "L0", "data", "{}", "hours", "0");
		Loot("L1", 10);
		Ok(() => PlayerProfile.getExtraLevel(1, Done));
		Assert.Equal(new[] { ("L1", "{\"map\":[1,2]}", 1), ("L2", "\"plain\"", 0) }, PlayerProfile.ExtraLevel.Select(l => (l.levelID, l.levelData, l.taken)));
		Assert.InRange(PlayerProfile.ExtraLevel[0].remainingSeconds, 7190, 7200);
	}

	[Fact]
	public void CheckIn()
	{
		As("Alice");
		Info();
		Ok(() => PlayerProfile.checkIn(Done));
		var i = PlayerProfile.playerInfo;
		Assert.Equal((1, 1, 1, false, 2), (i.checkinRow, i.checkinTotal, i.checkinReward, i.canCheckin, i.nextCheckin));
		Assert.True(Call(() => PlayerProfile.checkIn(Done)));
		Assert.Equal("already checked in today", error);
	}

	[Fact]
	public void ExchangeAndXp()
	{
		As("Alice");
		Assert.Equal("200", Ok(() => PlayerProfile.currencyExchange("gem", "coin", 2, Done)));
		Stat("xp");
		Ok(() => PlayerProfile.addXP(15, Done));
		var s = PlayerProfile.playerStats;
		Assert.Equal((2, 15, 10, 30), (s["playerLvl"].AsInt, s["xp"].AsInt, s["xplow"].AsInt, s["xphi"].AsInt));
		Assert.Equal((1200, 8, 15, 2), (Stat("coin"), PlayerProfile.playerStats["gem"].AsInt, PlayerProfile.playerStats["xp"].AsInt, PlayerProfile.playerStats["playerLvl"].AsInt));
	}

	[Fact]
	public void IapStaysUnpaid()
	{
		As("Alice");
		var tid = Ok(() => PlayerProfile.getTransactionID("gems100", Done));
		Assert.True(Call(() => PlayerProfile.verifyTransaction(tid, "gems100", "receipt", "signature", Done)));
		Assert.Contains("unpaid", error);
	}

	[Fact]
	public void ServerTime()
	{
		World.Fresh();
		var text = Ok(() => PlayerProfile.LoadServerTime(Done));
		var t = PlayerProfile.ServerTime;
		Assert.Equal(text, t.ToString("MM-dd-yyyy HH:mm:ss"));
		Assert.InRange((t - DateTime.Now).TotalSeconds, -5, 5);
		Assert.True(World.Until(() => PlayerProfile.ServerTime >= t.AddSeconds(1)));
	}

	[Fact]
	public void LogUpload()
	{
		As("Alice");
		var r = OkJson(() => PlayerProfile.sendLog("crash", "stack", Done));
		Assert.Equal(("logged", 1), ((string)r["status"], r["count"].AsInt));
	}

	[Fact]
	public void SharingAndInvites()
	{
		As("Bob", "fb-b");
		As("Alice");
		var pid = Info().pid;
		Env("FB_USER", "fb-a:Alice");
		Env("FB_FRIENDS", "fb-b");
		var token = PlayerProfile.AccessToken;
		PlayerProfile.shareToFB("http://farm", "Farm", "cap", "desc", "http://pic");
		Assert.True(World.Until(() => PlayerProfile.AccessToken != token && PlayerProfile.ProfilePic != null));
		string err = "unset";
		string[] to = null;
		Logged(log, () =>
		{
			PlayerProfile.shareToFB("http://farm", "Farm", "cap", "desc", "http://pic");
			PlayerProfile.shareToGoogle("Farm", "desc", "http://graph.facebook.com/fb-a/picture?width=64");
			PlayerProfile.PromptRating("market://farm", "", "Rate", "Please");
			AndroidDialog.Answer(true);
			PlayerProfile.inviteFB("Join", (e, r) => { err = e; to = r; });
			Assert.True(World.Until(() => err != "unset" && log.ToString().Contains("Share via") && Info().friendCount == 1));
		});
		Assert.Null(err);
		Assert.Equal(new[] { "fb-b" }, to);
		Assert.Equal((pid, "fb-a"), (PlayerProfile.playerInfo.pid, PlayerProfile.playerInfo.fbID));
		Assert.Contains("post \"Farm\"", log.ToString());
		Assert.Contains("Share via com.google.android.apps.plus: Farm: desc (with image)", log.ToString());
		Assert.Contains("OpenURL: market://farm", log.ToString());
		Texture2D pic = null;
		PlayerProfile.LoadFbProfilePic("fb-b", (e, p) => pic = p);
		Assert.True(World.Until(() => pic != null));
		Assert.Equal(200, pic.width);
	}
}

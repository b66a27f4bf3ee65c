using ElbeTix;
using SimpleJSON;
using Xunit;

// PlayerProfile's calls that no screen makes, and the rules of the others that no screen's test shows, against the backend
// stand-in; every test plays in a game id of its own on the shared server.
public partial class ProfileTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own game id and sees only
	/// its own players and levels on the shared server.
	/// </summary>
	readonly string game = "g" + Guid.NewGuid().ToString("N")[..10];

	public void Dispose()
	{
		foreach (var k in new[] { "UNITY_DEVICE_ID", "FB_USER", "FB_FRIENDS", "GOOGLE_PLAYER", "GOOGLE_FRIENDS" }) Env(k, null);
	}

	// A fresh engine and the player nick on a device of its own, logged in by name, or through Facebook as fb.
	void As(string nick, string fb = null, string friends = null)
	{
		World.Fresh();
		PlayerProfile.setGame(game);
		// The device id joins game and nick, so logging the same nick in again within a test finds
		// its earlier player, while different nicks get separate players.
		Env("UNITY_DEVICE_ID", game + nick);
		Env("FB_USER", fb == null ? null : fb + ":" + nick);
		Env("FB_FRIENDS", friends);
		Ok(() => { if (fb == null) PlayerProfile.login(nick, "en", Done); else PlayerProfile.loginFB("en", Done); });
	}

	int Stat(string key) { Ok(() => PlayerProfile.getPlayerStats(Done)); return PlayerProfile.playerStats[key].AsInt; }

	Reward Loot(string stage, int score)
	{
		Reward r = default;
		// The callback keeps the reward before passing error and message to Done, since Call waits
		// only on Done's error.
		Ok(() => PlayerProfile.sumbitStageScore(stage, score, 1, (e, m, rw) => { r = rw; Done(e, m); }));
		return r;
	}

	[Fact]
	public void ScoresAndStageScores()
	{
		As("Alice");
		Ok(() => PlayerProfile.submitScore(Done, 3, 8));
		// Each score keeps its higher value: 3 beats 2, and 9 beats 8.
		Assert.Equal("{\"arg0\":3,\"arg1\":9}", Ok(() => PlayerProfile.submitScore(Done, 2, 9)));
		Assert.Equal(new Reward(0, 0, 5), Loot("s1", 50));
		// A lower score on a stage already scored earns no reward.
		Assert.Equal(new Reward(0, 0, 0), Loot("s1", 30));
		Ok(() => PlayerProfile.retreiveStageScore(Done));
		Assert.Equal((50, 0), (PlayerProfile.stageHiScore("s1"), PlayerProfile.stageHiScore("s2")));
		// The starting 1000 coins plus the 5 from the first s1 reward.
		Assert.Equal(1005, Stat("coin"));
	}

	[Fact]
	public void CloudSave()
	{
		As("Alice");
		// The second upload replaces the first.
		Ok(() => { PlayerProfile.uploadSave("old", Done); PlayerProfile.uploadSave("{\"coin\":5}", Done); });
		Assert.Equal("{\"coin\":5}", Ok(() => PlayerProfile.downloadSave(Done)));
	}

	[Fact]
	public void ExtraLevels()
	{
		As("Alice");
		Post("admin/level", "game", game, "id", "L1", "data", "{\"map\":[1,2]}", "hours", "2");
		Post("admin/level", "game", game, "id", "L2", "data", "plain", "hours", "1");
		// With zero hours this level closes at once, so it is missing from the list below;
		// plain-text data comes back as a JSON string.
		Post("admin/level", "game", game, "id", "L0", "data", "{}", "hours", "0");
		Loot("L1", 10);
		Ok(() => PlayerProfile.getExtraLevel(1, Done));
		Assert.Equal(new[] { ("L1", "{\"map\":[1,2]}", 1), ("L2", "\"plain\"", 0) }, PlayerProfile.ExtraLevel.Select(l => (l.levelID, l.levelData, l.taken)));
		// Two hours are 7200 seconds; the lower bound leaves room for the time between posting and
		// reading.
		Assert.InRange(PlayerProfile.ExtraLevel[0].remainingSeconds, 7190, 7200);
	}

	[Fact]
	public void CheckIn()
	{
		As("Alice");
		Ok(() => PlayerProfile.getPlayerInfo(Done));
		Assert.Equal((true, 1), (PlayerProfile.playerInfo.canCheckin, PlayerProfile.playerInfo.nextCheckin));
		Ok(() => PlayerProfile.checkIn(Done));
		var i = PlayerProfile.playerInfo;
		Assert.Equal((1, 1, 1, false, 2), (i.checkinRow, i.checkinTotal, i.checkinReward, i.canCheckin, i.nextCheckin));
		// A second check-in on the same day is refused.
		Assert.True(Call(() => PlayerProfile.checkIn(Done)));
		Assert.Equal("already checked in today", error);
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
		// The clock keeps running between loads: frames alone move it on by a second without
		// another call.
		Assert.True(World.Until(() => PlayerProfile.ServerTime >= t.AddSeconds(1)));
	}

	[Fact]
	public void LogUpload()
	{
		As("Alice");
		var r = JSON.Parse(Ok(() => PlayerProfile.sendLog("crash", "stack", Done)));
		Assert.Equal(("logged", 1), ((string)r["status"], r["count"].AsInt));
	}

	// The game's xp: the level is the server's answer, the xp adds up.
	[Fact]
	public void EarnedXpTakesTheServersLevel()
	{
		As("Alice");
		SaveData.earnXp(15);
		// Store.Level puts 15 xp at level 2, whose span runs from 10 up to 30; the level arrives
		// over a server round trip, hence Until.
		Assert.True(World.Until(() => (int)SaveData.instance.level == 2));
		Assert.Equal(15, (int)SaveData.instance.xp);
	}

	// The rating prompt, which no screen opens: Yes opens the store's page.
	[Fact]
	public void RatingPromptOpensTheStoreOnYes()
	{
		World.Fresh();
		var log = new StringWriter();
		// Logged captures console output, where the opened link is printed.
		Logged(log, () =>
		{
			PlayerProfile.PromptRating("market://farm", "", "Rate", "Please");
			AndroidDialog.Answer(true);
		});
		Assert.Contains("OpenURL: market://farm", log.ToString());
	}
}

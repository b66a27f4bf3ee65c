/*
 * Runs the boot scene and what follows it: language choice, registering, login by name, Facebook
 * and Google, the offline start, and the local and cloud saves. Each test starts from World.Fresh
 * with English and a new random device ID. The variables the tests change are restored in Dispose.
 * Tests wait on scene roots and on active objects rather than on fixed frame counts.
 */
using ElbeTix;
using GameSecurity;
using TextLocalization;
using UnityEngine;
using Xunit;

// The start's jobs through the scenes the player registers: the boot, registering and logging in (by name, Facebook,
// Google), the offline start and the local save; each test on a device of its own.
public class StartTests : IDisposable
{
	static readonly string[] Vars = { "LANG", "UNITY_OFFLINE", "FB_USER", "GOOGLE_PLAYER", "UNITY_DEVICE_ID" };
	readonly string[] old = Vars.Select(Environment.GetEnvironmentVariable).ToArray();

	public StartTests()
	{
		World.Fresh();
		Env("LANG", "en_US.UTF-8");
		// A new device per test, so no earlier player is found for it on the server.
		Env("UNITY_DEVICE_ID", Guid.NewGuid().ToString("N"));
	}

	public void Dispose()
	{
		for (int i = 0; i < Vars.Length; i++) Env(Vars[i], old[i]);
	}

	// Scene 0 as the player loads it, until the server time has come.
	static void Boot()
	{
		Scenes.Register();
		Host.LoadScene(0);
		// A year after 2000 shows the server time has been answered.
		Assert.True(World.Until(() => PlayerProfile.ServerTime.Year > 2000));
	}

	/// <summary>
	/// False for a missing object as well as for an inactive one.
	/// </summary>
	static bool Active(string path) => Host.Find(path) is GameObject g && g.activeInHierarchy;

	static string Text(string path) => Host.Find(path).GetComponent<UILabel>().text;

	static string Logo() => Host.Find("Boot/Logo").GetComponent<SpriteRenderer>().sprite.name;

	static void Register(string name)
	{
		Press("Boot/Login/Name");
		Host.Find("Boot/Register/Input").GetComponent<UIInput>().value = name;
		Press("Boot/Register/Submit");
	}

	/// <summary>
	/// Waits until the named scene root exists and the boot scene is gone.
	/// </summary>
	static void Scene(string root) => Assert.True(World.Until(() => Host.Find(root) != null && Host.Find("Boot") == null));

	[Theory]
	[InlineData("en_US.UTF-8", "Fluffy Sheep", "logo")]
	[InlineData("ja_JP.UTF-8", "ふわふわ羊", "logo_jp")]
	[InlineData("zh_TW.UTF-8", "棉花羊", "logo_zh")]
	public void BootPicksLanguage(string lang, string sheep, string logo)
	{
		Env("LANG", lang);
		Boot();
		// LANG decides both the text language and which logo sprite is shown.
		Assert.Equal((sheep, logo), (Language.text("AA01001"), Logo()));
		Assert.True(Active("Boot/Login/Name") && Active("Boot/Login/Facebook") && Active("Boot/Login/Google"));
		// No ID is shown before any player has logged in.
		Assert.Equal("", Text("Boot/ID"));
	}

	[Fact]
	public void RegisterNewPlayerPlaysIntroThenFarm()
	{
		Boot();
		Press("Boot/Login/Name");
		Assert.False(Active("Boot/Login"));
		// Submitting an empty name stays on the register panel with no loading label.
		Press("Boot/Register/Submit");
		Assert.True(Active("Boot/Register"));
		Assert.False(Active("Boot/Loading/Label"));
		Register("Alice");
		Assert.True(Active("Boot/Loading/Label"));
		Scene("Intro");
		var s = SaveData.instance;
		Assert.Equal(("Alice", 0, 1000), (s.playerName, s.tutorialStage, (int)s.coin));
		// The player ID is three groups of three digits.
		Assert.Matches(@"^\d{3}\.\d{3}\.\d{3}$", s.playerID);
		Assert.Empty(PlayerProfile.PetList);
		// Eleven seconds lets the intro run to its end before the farm loads.
		Host.Run(11);
		Scene("Farm");
		Assert.Null(Host.Find("Intro"));
	}

	// A cloud save that fails its hash check gives way to the local save.
	[Theory]
	[InlineData(false, "Farm", 3)]
	[InlineData(true, "Intro", 0)]
	public void SavedNameLoginTakesCloudSaveStatsAndPets(bool tampered, string scene, int stage)
	{
		PlayerProfile.setGame("YOUR_GAME_ID");
		SaveData.instance.playerName = "Dan";
		SaveData.save();
		// The local save from before the cloud play, put back later so only the cloud holds the
		// newer progress.
		var local = PlayerPrefs.GetString("data");
		// Played elsewhere: a sheep bought and the tutorial under way, in the cloud save.
		Ok(cb => PlayerProfile.login("Dan", "en", cb));
		// The 300-coin pet leaves 700 of the starting 1000.
		Ok(cb => PlayerProfile.drawPet(1, "coin", 300, 1, cb));
		SaveData.instance.tutorialStage = 3;
		SaveData.save();
		var cloud = SimpleJSON.JSON.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("data")));
		// A hash of "0" fails the cloud save's check.
		if (tampered) cloud["hash"] = "0";
		Ok(cb => PlayerProfile.uploadSave(cloud.ToString(), cb));
		PlayerPrefs.SetString("data", local);
		World.Restart();
		Boot();
		Assert.Equal(("Dan", 0), (SaveData.instance.playerName, SaveData.instance.tutorialStage));
		Press("Boot/Login/Name");
		Scene(scene);
		var s = SaveData.instance;
		// Coin and the pet come from the server in both cases. Stage 3, and so the farm, comes
		// only from a cloud save whose hash holds; otherwise the local stage 0 leads to the intro.
		Assert.Equal(("Dan", stage, 700), (s.playerName, s.tutorialStage, (int)s.coin));
		Assert.Single(PlayerProfile.PetList);
	}

	[Fact]
	public void FacebookLogin()
	{
		Env("FB_USER", "fb7:Fiona");
		Boot();
		Press("Boot/Login/Facebook");
		Scene("Intro");
		Assert.Equal(("Fiona", "fb7"), (SaveData.instance.playerName, SaveData.instance.fbID));
	}

	[Fact]
	public void FacebookRefusedShowsOfflineAlert()
	{
		Boot();
		Press("Boot/Login/Facebook");
		Assert.True(World.Until(() => Active("Boot/OfflineAlert")));
		Assert.Equal("login:ElbeTix.PlayerProfile.loginFB: Auth failed", Text("Boot/Error"));
		Assert.False(Active("Boot/Login") || Active("Boot/Loading/Label"));
		Assert.Null(PlayerProfile.AccessToken);
	}

	[Theory]
	[InlineData("g7:Gina", "Gina", "g7")]
	[InlineData(null, "Player", "")]
	public void GoogleLogin(string player, string name, string id)
	{
		Env("GOOGLE_PLAYER", player);
		Boot();
		Press("Boot/Login/Google");
		Scene("Intro");
		Assert.Equal((name, id), (SaveData.instance.playerName, SaveData.instance.googleID));
	}

	[Fact]
	public void LoginWithoutTheServerTimeShowsOfflineAlert()
	{
		Env("http_proxy", "http://127.0.0.1:1");
		Scenes.Register();
		Host.LoadScene(0);
		// Two seconds of frames in real time, for the server time's request to be refused.
		World.Until(() => false, 2);
		Env("http_proxy", World.Url);
		Register("Tim");
		Assert.True(World.Until(() => Active("Boot/OfflineAlert")));
		Assert.False(Active("Boot/Loading/Label"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OfflineStart(bool savedName)
	{
		Env("UNITY_OFFLINE", "1");
		if (savedName) SaveData.instance.playerName = "Olga";
		Boot();
		if (savedName) Press("Boot/Login/Name");
		else Register("Olga");
		// Offline, both a saved name and a new one go straight to the offline alert with no access
		// token.
		Assert.True(Active("Boot/OfflineAlert"));
		Assert.False(Active("Boot/Login") || Active("Boot/Register") || Active("Boot/Loading/Label"));
		if (!savedName) Assert.Equal("Olga", SaveData.instance.playerName);
		Assert.Null(PlayerProfile.AccessToken);
	}

	[Fact]
	public void LocalSaveLoadsAtNextStartAndFallsBackToBackup()
	{
		Boot();
		var s = SaveData.instance;
		(s.playerName, s.playerID, s.fbID, s.tutorialStage, s.dailyRevenueHi) = ("Eve", "123456789", "fb9", 4, 70);
		SystemSettings.SettingData.instance.language = "jp";
		SaveData.save();
		// Restarts, boots and checks that the save reloaded: name, IDs, tutorial stage, high score
		// and the Japanese language. The Name button stays hidden because a player is already
		// saved.
		void Restarted()
		{
			World.Restart();
			Boot();
			s = SaveData.instance;
			Assert.Equal(("Eve", "fb9", 4, 70), (s.playerName, s.fbID, s.tutorialStage, (int)s.dailyRevenueHi));
			Assert.Equal(("ID 123456789", "logo_jp", "ふわふわ羊"), (Text("Boot/ID"), Logo(), Language.text("AA01001")));
			Assert.False(Active("Boot/Login/Name"));
		}
		Restarted();
		// A save whose high score fails the integrity check, then one that does not decrypt: both give way to the backup.
		var tampered = SimpleJSON.JSON.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("data")));
		// Raises the high score inside the save without anything else, which the integrity check
		// rejects.
		tampered["dailyRevenueHi"].AsInt = 9999;
		PlayerPrefs.SetString("data", StringCipher.Encrypt(tampered.ToString()));
		Restarted();
		PlayerPrefs.SetString("data", "corrupt");
		Restarted();
		// After the corrupt save, data holds the backup again.
		Assert.Equal(PlayerPrefs.GetString("backup"), PlayerPrefs.GetString("data"));
	}
}

/*
 * Checks how PlayerProfile reports failure. A server error reaches the callback and leaves the
 * player unchanged. A call without an access token or a game ID either returns false at once or
 * calls back with an error.
 */
using ElbeTix;
using Xunit;

// The error answers PlayerProfile's callers rest on.
public partial class ProfileTests
{
	[Fact]
	public void ServerErrorAnswer()
	{
		As("Alice");
		// A 5000-coin draw with 1000 coins fails, so no pet is set and coin stays at 1000.
		Assert.True(Call(() => PlayerProfile.drawPet(1, "coin", 5000, 1, Done)));
		Assert.Equal("not enough coin", error);
		Assert.Equal(0, PlayerProfile.LastPet.id);
		Assert.Equal(1000, Stat("coin"));
	}

	[Fact]
	public void NoAccessToken()
	{
		As("Alice");
		PlayerProfile.Release();
		PlayerProfile.setGame(game);
		// These two return false rather than calling back with an error.
		Assert.False(PlayerProfile.getPlayerInfo(Done));
		Assert.False(PlayerProfile.getExtraString(1, "customerService", Done));
		Assert.True(Call(() => PlayerProfile.getMail(Done)));
		Assert.EndsWith("No access token", error);
		Assert.True(Call(() => PlayerProfile.sumbitStageScore("s1", 1, 1, (e, m, r) => Done(e, m))));
		Assert.EndsWith("No access token", error);
	}

	[Fact]
	public void NoGameId()
	{
		World.Fresh();
		Assert.False(PlayerProfile.login("Alice", "en", Done));
		Assert.False(PlayerProfile.loginFB("en", Done));
		Assert.True(Call(() => PlayerProfile.getLanguage(Done)));
		Assert.EndsWith("Game ID not set", error);
	}
}

using ElbeTix;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	string error = "unset";
	ZallaDexProfileCallback Done => (e, m) => error = e;

	bool Call(Action start)
	{
		error = "unset";
		start();
		return World.Until(() => error != "unset");
	}

	[Fact]
	public void LoginAndPlayerInfo()
	{
		World.Fresh();
		PlayerProfile.setGame("test");
		Assert.True(Call(() => PlayerProfile.login("Alice", "en", Done)));
		Assert.Null(error);
		Assert.NotNull(PlayerProfile.AccessToken);
		Assert.True(Call(() => PlayerProfile.getPlayerInfo(Done)));
		Assert.Null(error);
		Assert.Equal("Alice", PlayerProfile.playerInfo.nick);
	}
}

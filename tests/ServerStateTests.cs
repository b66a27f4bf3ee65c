using ElbeTix;
using Xunit;

// The backend stand-in's state file: a new backend on it goes on with the players the last one kept.
public partial class ProfileTests
{
	[Fact]
	public void StateFileKeepsPlayers()
	{
		var state = World.Data + "-" + game + ".json";
		try
		{
			Env("http_proxy", Backend("--state", state));
			As("Alice");
			Ok(() => PlayerProfile.drawPet(1, "coin", 400, 1, Done));
			var pet = PlayerProfile.LastPet;
			Env("http_proxy", Backend("--state", state));
			As("Alice");
			Assert.Equal(600, Stat("coin"));
			Ok(() => PlayerProfile.petQuery(new PetQuery(PetAction.list), Done));
			Assert.Equal((pet.id, pet.type), (Assert.Single(PlayerProfile.PetList).id, PlayerProfile.PetList[0].type));
			Assert.True(Call(() => PlayerProfile.getExtraString(1, "noSuchString", Done)));
			Assert.Equal(("error: no string noSuchString", null), (error, msg));
		}
		finally
		{
			Env("http_proxy", World.Url);
			File.Delete(state);
		}
	}
}

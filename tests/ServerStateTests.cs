using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ElbeTix;
using UnityEngine;
using Xunit;

// The backend stand-in's state file: a new backend on it goes on with the players the last one kept.
public partial class ProfileTests
{
	// A backend on a free loopback port, keeping its state in the file; the engine's WWW is pointed at it.
	static void Backend(string state)
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		var url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		var args = new[] { "--urls", url, "--data", Path.Combine(AppContext.BaseDirectory, "Resources"), "--state", state };
		new Thread(() => Assembly.Load("GameServer").EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		using var http = new HttpClient(new HttpClientHandler { UseProxy = false });
		for (int i = 0; ; i++)
		{
			try { http.GetAsync(url + "/serverTime.php").Result.EnsureSuccessStatusCode(); break; }
			catch when (i < 200) { Thread.Sleep(50); }
		}
		Proxy(url);
	}

	// WWW reads http_proxy once, into one client; its proxy's address is moved instead.
	static void Proxy(string url)
	{
		var client = typeof(WWW).GetField("client", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		var handler = typeof(HttpMessageInvoker).GetField("_handler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client);
		((WebProxy)((HttpClientHandler)handler).Proxy).Address = new Uri(url);
	}

	[Fact]
	public void StateFileKeepsPlayers()
	{
		var state = World.Data + "-" + game + ".json";
		try
		{
			Backend(state);
			As("Alice");
			Ok(() => PlayerProfile.drawPet(1, "coin", 400, 1, Done));
			var pet = PlayerProfile.LastPet;
			Backend(state);
			As("Alice");
			Assert.Equal(600, Stat("coin"));
			Ok(() => PlayerProfile.petQuery(new PetQuery(PetAction.list), Done));
			Assert.Equal((pet.id, pet.type), (Assert.Single(PlayerProfile.PetList).id, PlayerProfile.PetList[0].type));
			Assert.True(Call(() => PlayerProfile.getExtraString(1, "noSuchString", Done)));
			Assert.Equal(("error: no string noSuchString", null), (error, msg));
		}
		finally
		{
			Proxy(World.Url);
			File.Delete(state);
		}
	}
}

using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game's world for a test: the backend stand-in on a loopback port (reached through http_proxy, as run.sh
// does), a data folder of its own, and the engine reset between tests.
public static class World
{
	public static readonly string Url, Data;

	static World()
	{
		Data = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("UNITY_DATA", Data);
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Environment.SetEnvironmentVariable("http_proxy", Url);
		var main = Assembly.Load("GameServer").EntryPoint;
		var args = new[] { "--urls", Url, "--data", Path.Combine(AppContext.BaseDirectory, "Resources") };
		new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		using var http = new HttpClient();
		for (int i = 0; i < 200; i++)
		{
			try { http.GetAsync(Url + "/serverTime.php").Result.EnsureSuccessStatusCode(); return; }
			catch { Thread.Sleep(50); }
		}
		throw new Exception("GameServer did not start");
	}

	// A restart: no objects and no game singletons left from the last run (Release drops the backend client's
	// sign-in listeners, which Host.Reset alone would leave behind); the saved data stays.
	public static void Restart()
	{
		ElbeTix.PlayerProfile.Release();
		Host.Reset();
		SaveData.cloudLoading = false;
		typeof(SaveData).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	// A clean start: a restart without saved data.
	public static void Fresh()
	{
		Restart();
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
		Directory.CreateDirectory(Data);
	}

	// Runs frames until cond holds; false after the time limit.
	public static bool Until(Func<bool> cond, float seconds = 10)
	{
		var end = DateTime.UtcNow.AddSeconds(seconds);
		while (!cond())
		{
			if (DateTime.UtcNow > end) return false;
			Host.Frame();
			Thread.Sleep(2);
		}
		return true;
	}
}

// World's helpers are in scope in every test file.
global using static World;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ElbeTix;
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
		Environment.SetEnvironmentVariable("http_proxy", Url = Backend());
	}

	// A backend stand-in started in-process on a free loopback port with the given settings; its address.
	public static string Backend(params string[] settings)
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		var url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		var main = Assembly.Load("GameServer").EntryPoint;
		var args = new[] { "--urls", url, "--data", Path.Combine(AppContext.BaseDirectory, "Resources") }.Concat(settings).ToArray();
		new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		using var http = new HttpClient(new HttpClientHandler { UseProxy = false });
		for (int i = 0; i < 200; i++)
		{
			try { http.GetAsync(url + "/serverTime.php").Result.EnsureSuccessStatusCode(); return url; }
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

	// The answer to the last backend call given Done; Call waits for it, Ok asserts it has no error and gives its message.
	public static string error, msg;
	public static ZallaDexProfileCallback Done => (e, m) => { error = e; msg = m; };

	public static bool Call(Action start)
	{
		error = "unset";
		start();
		return Until(() => error != "unset");
	}

	public static string Ok(Action start)
	{
		Assert.True(Call(start));
		Assert.Null(error);
		return msg;
	}

	public static string Ok(Action<ZallaDexProfileCallback> call) => Ok(() => call(Done));

	public static void Env(string k, string v) => Environment.SetEnvironmentVariable(k, v);

	// A form posted straight to the backend stand-in, as its admin pages or another player's device would.
	public static string Post(string path, params string[] kv)
	{
		using var http = new HttpClient();
		var form = new FormUrlEncodedContent(kv.Chunk(2).Select(p => new KeyValuePair<string, string>(p[0], p[1])));
		return http.PostAsync(Url + "/" + path, form).Result.Content.ReadAsStringAsync().Result;
	}

	// Runs run with what the game prints going to log.
	public static void Logged(TextWriter log, Action run)
	{
		var was = Console.Out;
		Console.SetOut(log);
		try { run(); } finally { Console.SetOut(was); }
	}

	// NGUI's touch as the player's press command gives it, after a frame that starts what was just opened.
	public static void Press(GameObject g)
	{
		Host.Frame();
		SceneKit.Press(g, Host.Frame);
	}

	public static void Press(string path) => Press(Host.Find(path));
}

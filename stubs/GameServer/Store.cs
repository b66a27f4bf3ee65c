// Stands in for the game's backend: the players, their stats, pets, mail and history, kept in memory (and in a state file
// when given one), and the game's data files.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer;

class Refusal(string m) : Exception(m);

class Pet { public int Id, Rank, Gender, Status; public string Type, Name = ""; }

class Mail { public int Id, SenderId; public string Sender, Subject, Message, Reward; public bool Read, Collected, Deleted; public DateTime Time; }

class Player
{
	public string Game, Pid, Nick, Fb = "", Google = "", Device, Lang = "en", Save = "";
	// Access tokens are not kept: each start of the game logs in again.
	[JsonIgnore] public string Token;
	public Dictionary<string, int> Stats = new() { ["xp"] = 0, ["coin"] = 1000, ["gem"] = 10, ["tickC"] = 0, ["tickG"] = 0 };
	public HashSet<string> FbFriends = [], GFriends = [];
	public List<Pet> Pets = [];
	public List<Mail> Mails = [];
	public List<(int qna, string msg, DateTime time)> Qna = [];
	public Dictionary<string, int> Stages = [];
	public Dictionary<string, string> Tids = [];
	public List<string> Logs = [];
	public DateTime LastCheckin;
	public int CheckinRow, CheckinTotal;

	public int Stat(string key) => key == "playerLvl" ? Store.Level(Stats["xp"]) : Stats.GetValueOrDefault(key);
	public int Row => LastCheckin.Date >= DateTime.Today.AddDays(-1) ? CheckinRow : 0;
}

partial class Store
{
	public static readonly string[] Currencies = ["coin", "gem", "tickC", "tickG"];
	// A currency's worth in coins, from the shop's sheep prices: 400 coins or a coin ticket, 10 gems or a gem ticket.
	static readonly Dictionary<string, int> Worth = new() { ["coin"] = 1, ["gem"] = 100, ["tickC"] = 400, ["tickG"] = 1000 };

	readonly List<Player> players = [];
	readonly List<(string game, string id, JsonNode data, DateTime until)> levels = [];
	readonly Dictionary<string, Player> tokens = [];
	readonly string data, contentRoot, onlyGame, state;
	int nextPet = 1, nextMail = 1;
	string kept;

	record State(List<Player> Players, List<(string game, string id, JsonNode data, DateTime until)> Levels, int NextPet, int NextMail);

	static readonly JsonSerializerOptions StateJson = new() { IncludeFields = true, IgnoreReadOnlyProperties = true };

	public Store(string data, string contentRoot, string onlyGame, string state)
	{
		this.data = data; this.contentRoot = contentRoot; this.onlyGame = onlyGame; this.state = state;
		if (string.IsNullOrEmpty(state) || !File.Exists(state)) return;
		var s = JsonSerializer.Deserialize<State>(kept = File.ReadAllText(state), StateJson);
		players.AddRange(s.Players); levels.AddRange(s.Levels); nextPet = s.NextPet; nextMail = s.NextMail;
	}

	// Writes the state file, when there is one, if the state differs from what was last read or written.
	public void Keep()
	{
		if (string.IsNullOrEmpty(state)) return;
		lock (this)
		{
			var s = JsonSerializer.Serialize(new State(players, levels, nextPet, nextMail), StateJson);
			if (s != kept) File.WriteAllText(state, kept = s);
		}
	}

	// Level L spans xp 5L(L-1) up to 5L(L+1).
	public static int Level(int xp) { int l = 1; while (5 * l * (l + 1) <= xp) l++; return l; }

	public static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

	static string Token() => Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));

	// src/Resources: from --data or GAME_DATA, else found above the content root or the build folder.
	IEnumerable<string> Roots()
	{
		if (!string.IsNullOrEmpty(data))
			foreach (var s in new[] { "", "Resources", "src/Resources" }) yield return Path.Combine(data, s);
		foreach (var start in new[] { contentRoot, AppContext.BaseDirectory })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent) yield return Path.Combine(d.FullName, "src", "Resources");
	}

	string Resource(string dir, string name)
	{
		foreach (var r in Roots())
		{
			var d = Path.Combine(r, dir);
			if (!Directory.Exists(d)) continue;
			var f = Directory.GetFiles(d).FirstOrDefault(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name);
			if (f != null) return File.ReadAllText(f);
		}
		return null;
	}

	public JsonObject SheepCfg() => JsonNode.Parse(Resource("Config", "sheepCfg") ?? throw new Refusal("no sheep config")) as JsonObject;

	public string LanguageFile(string lang) =>
		string.IsNullOrEmpty(lang) || lang.Any(c => !char.IsLetterOrDigit(c) && c != '-' && c != '_') ? null : Resource("Text", lang);

	public string Text(string lang, string key)
	{
		foreach (var l in new[] { lang, "en" })
			try { if (JsonNode.Parse(LanguageFile(l) ?? "{}")?[key] is JsonNode n) return n.ToString(); } catch { }
		return null;
	}

	public static int Int(JsonNode n) => double.TryParse(n?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)d : 0;

	public void CheckGame(string game)
	{
		if (string.IsNullOrEmpty(game) || (!string.IsNullOrEmpty(onlyGame) && game != onlyGame)) throw new Refusal("unknown game");
	}

	public Player ByToken(string game, string token) =>
		token != null && tokens.TryGetValue(token, out var p) && p.Game == game ? p : throw new Refusal("unknown access token");

	// A fb or google id finds its player; else the device's player takes the id if it has none; else a new player.
	public Player Login(string game, string device, string nick, string lang, string fb, string google)
	{
		var mine = players.Where(p => p.Game == game);
		Player p = fb != null ? mine.FirstOrDefault(q => q.Fb == fb) : google != null ? mine.FirstOrDefault(q => q.Google == google) : null;
		var dev = mine.LastOrDefault(q => q.Device == device);
		if (p == null && dev != null && (fb != null ? dev.Fb == "" : google == null || dev.Google == "")) p = dev;
		if (p == null)
		{
			string pid;
			do pid = Random.Shared.Next(100000000, 1000000000).ToString(); while (players.Any(q => q.Pid == pid));
			players.Add(p = new Player { Game = game, Pid = pid, Nick = string.IsNullOrWhiteSpace(nick) ? "Player" : nick });
		}
		else if (fb == null && google == null && !string.IsNullOrWhiteSpace(nick)) p.Nick = nick;
		if (fb != null) p.Fb = fb;
		if (google != null) p.Google = google;
		players.Remove(p); players.Add(p);
		p.Device = device;
		if (!string.IsNullOrEmpty(lang)) p.Lang = lang;
		// Earlier tokens stay valid: PlayerProfile posts friend lists with the token it holds while a new login runs.
		tokens[p.Token = Token()] = p;
		return p;
	}

	public IEnumerable<Player> Friends(Player p) => players.Where(q => q != p && q.Game == p.Game &&
		(q.Fb != "" && p.FbFriends.Contains(q.Fb) || q.Google != "" && p.GFriends.Contains(q.Google) ||
		 p.Fb != "" && q.FbFriends.Contains(p.Fb) || p.Google != "" && q.GFriends.Contains(p.Google)));

	public IEnumerable<Player> Game(string game) => players.Where(q => q.Game == game);

	public Player Find(string who, string game)
	{
		var id = who?.Replace(".", "").Trim();
		return players.LastOrDefault(p => (string.IsNullOrEmpty(game) || p.Game == game) && (p.Pid == id || p.Nick == who?.Trim()));
	}

	public Mail SendMail(Player to, string sender, int senderId, string subject, string message, string reward)
	{
		var m = new Mail { Id = nextMail++, Sender = sender, SenderId = senderId, Subject = subject, Message = message, Reward = reward, Time = DateTime.Now };
		to.Mails.Add(m);
		return m;
	}

	public void Pay(Player p, string currency, int amount)
	{
		if (!Worth.ContainsKey(currency ?? "")) throw new Refusal("unknown currency " + currency);
		if (amount <= 0) throw new Refusal("bad amount");
		if (p.Stats[currency] < amount) throw new Refusal("not enough " + currency);
		p.Stats[currency] -= amount;
	}

	// Dearer payments reach dearer breeds: breeds priced up to four times the coins paid, rarer as they cost more.
	public Pet DrawPet(Player p, string currency, int amount)
	{
		var cfg = SheepCfg();
		Pay(p, currency, amount);
		long paid = (long)Worth[currency] * amount;
		var all = cfg.Select(b => (key: b.Key, price: Math.Max(1, Int(b.Value?["price"])))).ToList();
		if (all.Count == 0) throw new Refusal("no sheep config");
		int cheapest = all.Min(b => b.price);
		var pool = all.Where(b => b.price <= Math.Max(4 * paid, cheapest)).ToList();
		double r = Random.Shared.NextDouble() * pool.Sum(b => 1.0 / b.price);
		var pick = pool[^1].key;
		foreach (var b in pool) if ((r -= 1.0 / b.price) < 0) { pick = b.key; break; }
		var pet = new Pet { Id = nextPet++, Type = pick, Rank = Int(cfg[pick]?["rank"]), Gender = Random.Shared.Next(2) };
		p.Pets.Add(pet);
		return pet;
	}

	public int Exchange(Player p, string from, string to, int pay)
	{
		if (from == to || !Worth.ContainsKey(to ?? "")) throw new Refusal("cannot exchange " + from + " to " + to);
		int get = (int)((long)pay * Worth.GetValueOrDefault(from ?? "", 0) / Worth[to]);
		Pay(p, from, pay);
		if (get < 1) { p.Stats[from] += pay; throw new Refusal("too little to exchange"); }
		p.Stats[to] += get;
		return get;
	}
}

partial class Store
{
	// The admin level form: optional game (blank for all), id, data (JSON or plain text), hours it stays open.
	public (int, string) AdminLevel(Dictionary<string, string> f)
	{
		lock (this)
		{
			string V(string k) => f.GetValueOrDefault(k)?.Trim() ?? "";
			if (V("id") == "" || !double.TryParse(V("hours"), NumberStyles.Float, CultureInfo.InvariantCulture, out var h))
				return (400, new JsonObject { ["error"] = "need id and hours" }.ToJsonString());
			JsonNode data;
			try { data = JsonNode.Parse(V("data")); } catch (System.Text.Json.JsonException) { data = V("data"); }
			levels.RemoveAll(l => l.game == V("game") && l.id == V("id"));
			levels.Add((V("game"), V("id"), data, DateTime.Now.AddHours(h)));
			return (200, new JsonObject { ["id"] = V("id"), ["remainSec"] = (int)(h * 3600) }.ToJsonString());
		}
	}

	// The admin mail form: player (id, with or without dots, or nick), optional game, sender, title, message,
	// rewardType (0 currency / 1 item, blank for none), reward (currency name or number), amount.
	public (int, string) AdminMail(Dictionary<string, string> f)
	{
		lock (this)
		{
			string V(string k) => f.GetValueOrDefault(k)?.Trim() ?? "";
			var to = Find(V("player"), V("game"));
			if (to == null) return (404, new JsonObject { ["error"] = "no player " + V("player") }.ToJsonString());
			string reward = "";
			if (V("rewardType") is "0" or "1" or "currency" or "item")
			{
				int type = V("rewardType") is "1" or "item" ? 1 : 0, kind = Array.IndexOf(Currencies, V("reward"));
				if (kind < 0 && !int.TryParse(V("reward"), out kind) || kind < 0 || type == 0 && kind >= Currencies.Length)
					return (400, new JsonObject { ["error"] = "bad reward " + V("reward") }.ToJsonString());
				if (!int.TryParse(V("amount"), out var amount) || amount <= 0) return (400, new JsonObject { ["error"] = "bad amount" }.ToJsonString());
				reward = type + "," + kind + "," + amount;
			}
			var m = SendMail(to, V("sender") == "" ? "Support" : V("sender"), 0, V("title"), f.GetValueOrDefault("message") ?? "", reward);
			Console.WriteLine($"mail {m.Id} to {to.Pid} ({to.Nick}): {m.Subject}");
			return (200, new JsonObject { ["mid"] = m.Id, ["pid"] = to.Pid, ["nick"] = to.Nick, ["reward"] = reward }.ToJsonString());
		}
	}
}

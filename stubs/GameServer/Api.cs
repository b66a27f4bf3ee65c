// Stands in for the game's backend: each .php that ElbeTix.PlayerProfile posts to, checked and answered from the state.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

partial class Store
{
	static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static readonly string[] GT = ["game", "accessToken"];

	// The form fields whose values, joined in this order, PlayerProfile hashes (MD5, lowercase hex of UTF-8).
	static readonly Dictionary<string, string[]> HashOf = new()
	{
		["login"] = ["game", "device"],
		["playerInfo"] = GT, ["playerStats"] = GT, ["extraLevel"] = GT, ["checkin"] = GT, ["getMail"] = GT,
		["QnAquery"] = GT, ["gamelog"] = GT, ["retreiveStageScore"] = GT, ["cloudSave"] = GT, ["extraString"] = GT,
		["updateFriend"] = GT, ["updateGFriend"] = GT,
		["updateMail"] = ["game", "accessToken", "mid", "action"],
		["submitStageScore"] = ["accessToken", "stage", "score"],
		["retreiveLeaderboard"] = ["game", "accessToken", "scoreKey"],
		["retreiveLeaderboardTop"] = ["game", "accessToken", "scoreKey"],
		["retreiveLeaderboardFrd"] = ["game", "accessToken", "scoreKey"],
		["drawPet"] = ["game", "accessToken", "currency", "amount", "pool", "version"],
		["pet"] = ["game", "accessToken", "action"],
		["playerUpdate"] = ["game", "accessToken", "action"],
		["exchange"] = ["game", "accessToken", "from", "to", "pay"],
		["sheepXp"] = ["game", "accessToken", "xp"],
		["iap-gp"] = ["game", "accessToken", "sku"],
	};

	// Returns the body and whether it is JSON.
	public (string, bool) Answer(string name, Dictionary<string, string> f)
	{
		lock (this)
			try
			{
				if (name == "serverTime") return (DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture), false);
				CheckGame(f.GetValueOrDefault("game"));
				if (name == "language") return (LanguageFile(f.GetValueOrDefault("lang")) ?? "", false);
				var fields = name == "submitScore" ? ["game", "accessToken", .. f.Keys.Where(k => k.StartsWith("arg")).OrderBy(k => int.TryParse(k[3..], out var i) ? i : -1)]
					: HashOf.GetValueOrDefault(name) ?? throw new Refusal("unknown call " + name);
				if (f.GetValueOrDefault("hash") != Md5(string.Concat(fields.Select(k => f.GetValueOrDefault(k))))) throw new Refusal("wrong hash");
				if (name == "login")
				{
					var n = Login(f["game"], f.GetValueOrDefault("device") ?? "", f.GetValueOrDefault("nick"), f.GetValueOrDefault("lang"), f.GetValueOrDefault("fb"), f.GetValueOrDefault("google"));
					return (new JsonObject { ["accessToken"] = n.Token, ["pid"] = n.Pid }.ToJsonString(Json), true);
				}
				var p = ByToken(f["game"], f.GetValueOrDefault("accessToken"));
				if (name == "extraString") return (Text(p.Lang, f.GetValueOrDefault("name") ?? "") ?? throw new Refusal("no string " + f.GetValueOrDefault("name")), false);
				return (Call(name, p, f).ToJsonString(Json), true);
			}
			catch (Refusal e)
			{
				return name == "extraString" ? ("error: " + e.Message, false) : (new JsonObject { ["error"] = e.Message }.ToJsonString(Json), true);
			}
	}

	static int Num(Dictionary<string, string> f, string k) => int.TryParse(f.GetValueOrDefault(k), out var i) ? i : throw new Refusal("bad " + k);

	static JsonArray Arr(IEnumerable<JsonNode> items) => new([.. items]);

	JsonObject Info(Player p) => new()
	{
		["pid"] = p.Pid, ["nick"] = p.Nick, ["fbID"] = p.Fb, ["googleID"] = p.Google, ["checkinRow"] = p.Row, ["checkinTotal"] = p.CheckinTotal,
		["canCollect"] = p.LastCheckin.Date < DateTime.Today ? 1 : 0, ["frdCount"] = Friends(p).Count(),
	};

	JsonObject Stats(Player p)
	{
		var o = new JsonObject();
		foreach (var s in p.Stats) o[s.Key] = s.Value;
		int l = Level(p.Stats["xp"]);
		o["playerLvl"] = l; o["xplow"] = 5 * l * (l - 1); o["xphi"] = 5 * l * (l + 1);
		return o;
	}

	static JsonObject PetJson(Pet t) => new()
	{
		["petID"] = t.Id, ["type"] = t.Type, ["rank"] = t.Rank, ["gender"] = t.Gender, ["status"] = t.Status, ["name"] = t.Name, ["level"] = 1, ["xp"] = 0,
	};

	JsonArray Board(IEnumerable<Player> who, Player me, string key, Func<List<Player>, int, IEnumerable<Player>> pick)
	{
		var l = who.Where(q => q.Stat(key) > 0).OrderByDescending(q => q.Stat(key)).ThenBy(q => q.Pid).ToList();
		return Arr(pick(l, l.IndexOf(me)).Select(q => (JsonNode)new JsonObject
		{
			["rank"] = l.Count(o => o.Stat(key) > q.Stat(key)) + 1, ["nick"] = q.Nick, ["pid"] = q.Pid, [key] = q.Stat(key), ["isMe"] = q == me ? 1 : 0,
		}));
	}

	JsonObject Call(string name, Player p, Dictionary<string, string> f)
	{
		string V(string k) => f.GetValueOrDefault(k);
		switch (name)
		{
			case "playerInfo": return Info(p);
			case "playerStats": return Stats(p);
			case "checkin":
				if (p.LastCheckin.Date >= DateTime.Today) throw new Refusal("already checked in today");
				p.CheckinRow = p.Row % 7 + 1; p.CheckinTotal++; p.LastCheckin = DateTime.Now;
				var ci = Info(p); ci["checkinReward"] = p.CheckinRow;
				return ci;
			case "extraLevel":
				var xl = new JsonObject();
				foreach (var l in levels.Where(l => (l.game == "" || l.game == p.Game) && l.until > DateTime.Now))
					xl[l.id] = new JsonObject { ["levelData"] = l.data?.DeepClone(), ["remainSec"] = (int)(l.until - DateTime.Now).TotalSeconds, ["taken"] = p.Stages.ContainsKey(l.id) ? 1 : 0 };
				return xl;
			case "getMail":
				return new() { ["array"] = Arr(p.Mails.Where(m => !m.Deleted).Select(m => (JsonNode)new JsonObject
				{
					["mid"] = m.Id, ["sender"] = m.Sender, ["senderID"] = m.SenderId, ["subject"] = m.Subject, ["message"] = m.Message,
					["isRead"] = m.Read ? 1 : 0, ["isCollected"] = m.Collected ? 1 : 0,
					["createTime"] = m.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["reward"] = m.Reward ?? "",
				})) };
			case "updateMail":
				var mail = p.Mails.FirstOrDefault(m => m.Id == Num(f, "mid") && !m.Deleted) ?? throw new Refusal("no such mail");
				switch (V("action"))
				{
					case "Read": mail.Read = true; break;
					case "Delete": mail.Deleted = true; break;
					case "CollectAttachment":
						var r = (mail.Reward ?? "").Split(',');
						if (r.Length < 3) throw new Refusal("no attachment");
						if (mail.Collected) throw new Refusal("already collected");
						mail.Collected = mail.Read = true;
						if (r[0] == "0" && int.TryParse(r[1], out var c) && c >= 0 && c < Currencies.Length) p.Stats[Currencies[c]] += int.Parse(r[2]);
						break;
					default: throw new Refusal("unknown action " + V("action"));
				}
				return new() { ["status"] = V("action"), ["mid"] = mail.Id };
			case "QnAquery":
				if (V("message") is not string msg) return new() { ["array"] = Arr(Enumerable.Reverse(p.Qna).Select(q => (JsonNode)new JsonObject
				{
					["message"] = q.msg, ["QnA"] = q.qna, ["time"] = q.time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				})) };
				// A question after an answer (or the first) opens a thread, which gets the support desk's auto reply.
				bool open = p.Qna.Count == 0 || p.Qna[^1].qna == 1;
				p.Qna.Add((0, msg, DateTime.Now));
				if (open) p.Qna.Add((1, Text(p.Lang, "bugreportAutoReply") ?? "bugreportAutoReply", DateTime.Now));
				return new() { ["status"] = "sent", ["count"] = p.Qna.Count };
			case "gamelog":
				p.Logs.Add(V("key") + ": " + V("log"));
				Console.WriteLine($"log {p.Pid} {V("key")}: {V("log")}");
				return new() { ["status"] = "logged", ["count"] = p.Logs.Count };
			case "submitScore":
				var sc = new JsonObject();
				foreach (var k in f.Keys.Where(k => k.StartsWith("arg")))
					sc[k] = p.Stats[k] = Math.Max(p.Stats.GetValueOrDefault(k), Num(f, k));
				return sc;
			case "submitStageScore":
				int score = Num(f, "score"), old = p.Stages.GetValueOrDefault(V("stage") ?? "");
				int coins = Math.Max(0, score - old) / 10;
				if (score > old) p.Stages[V("stage")] = score;
				p.Stats["coin"] += coins;
				return new() { ["loot"] = "0,0," + coins, ["hiScore"] = Math.Max(score, old), ["newRecord"] = score > old ? 1 : 0 };
			case "retreiveStageScore":
				return new() { ["array"] = Arr(p.Stages.Select(s => (JsonNode)new JsonObject { ["stage"] = s.Key, ["hiScore"] = s.Value })) };
			case "retreiveLeaderboard":
				return new() { ["array"] = Board(Game(p.Game), p, V("scoreKey"), (l, i) => l.Skip(Math.Max(0, i - 10)).Take(21)) };
			case "retreiveLeaderboardTop":
				return new() { ["array"] = Board(Game(p.Game), p, V("scoreKey"), (l, i) => l.Take(50)) };
			case "retreiveLeaderboardFrd":
				return new() { ["array"] = Board(Friends(p).Append(p), p, V("scoreKey"), (l, i) => l) };
			case "updateFriend":
			case "updateGFriend":
				(name == "updateFriend" ? p.FbFriends : p.GFriends).UnionWith((V("friendList") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
				return new() { ["frdCount"] = Friends(p).Count() };
			case "cloudSave":
				if (V("save") is string save) { p.Save = save; return new() { ["status"] = "saved", ["size"] = save.Length }; }
				return new() { ["save"] = p.Save };
			case "drawPet":
				Num(f, "version"); Num(f, "pool");
				return PetJson(DrawPet(p, V("currency"), Num(f, "amount")));
			case "pet":
				if (V("action") == "list") return new() { ["array"] = Arr(p.Pets.Where(t => t.Status != 99).Select(t => (JsonNode)PetJson(t))) };
				var pet = p.Pets.FirstOrDefault(t => t.Id == Num(f, "petID")) ?? throw new Refusal("no such pet");
				if (pet.Status == 99) throw new Refusal("pet already sold");
				if (V("action") == "updateStatus") pet.Status = Num(f, "newValue");
				else if (V("action") == "updateType")
				{
					var cfg = SheepCfg();
					if (cfg[pet.Type]?["evolve"]?.ToString() is not string evo || evo == "" || evo != V("newValue")) throw new Refusal(pet.Type + " does not evolve to " + V("newValue"));
					pet.Type = evo; pet.Rank = Int(cfg[evo]?["rank"]);
				}
				else throw new Refusal("unknown action " + V("action"));
				return PetJson(pet);
			case "playerUpdate":
				string field = V("field") ?? "";
				int val = Num(f, "value");
				if (field == "" || field == "playerLvl" || field == "xp" || field.StartsWith("arg")) throw new Refusal("field " + field + " cannot be changed");
				if (V("action") == "set" && !Currencies.Contains(field)) p.Stats[field] = val;
				else if (V("action") == "earn" && val >= 0) p.Stats[field] = p.Stats.GetValueOrDefault(field) + val;
				else if (V("action") == "spend" && val >= 0)
				{
					if (p.Stats.GetValueOrDefault(field) < val) throw new Refusal("not enough " + field);
					p.Stats[field] -= val;
				}
				else throw new Refusal("cannot " + V("action") + " " + field);
				return Stats(p);
			case "exchange":
				return new() { ["receive"] = Exchange(p, V("from"), V("to"), Num(f, "pay")), ["from"] = V("from"), ["to"] = V("to") };
			case "sheepXp":
				int xp = Num(f, "xp");
				if (xp < 0) throw new Refusal("bad xp");
				p.Stats["xp"] += xp;
				int lv = Level(p.Stats["xp"]);
				return new() { ["array"] = new JsonArray(new JsonObject { ["level"] = lv, ["xplow"] = 5 * lv * (lv - 1), ["xp"] = 5 * lv * (lv + 1) }) };
			case "iap-gp":
				// Hands out transaction ids; no receipt is ever verified here, so billing stays unpaid.
				if (V("tid")?.Trim('"') is not string tid)
				{
					var id = "T" + Convert.ToHexStringLower(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8));
					p.Tids[id] = V("sku");
					return new() { ["payload"] = id, ["sku"] = V("sku") };
				}
				throw new Refusal(p.Tids.GetValueOrDefault(tid) == V("sku") && V("sku") != null ? "receipt not verified: unpaid" : "unknown transaction");
		}
		throw new Refusal("unknown call " + name);
	}
}

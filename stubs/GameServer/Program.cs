// Stands in for the game's backend: a Kestrel app that answers PlayerProfile's .php calls (reached through http_proxy,
// so only the path's last segment counts), Facebook's profile pictures, and admin forms that send mail to a player
// (/admin/mail) and open extra levels (/admin/level).
// Start: dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:PORT [--data DIR] [--game ID] [--state FILE]
using System.Net;
using System.Text.Json.Nodes;
using GameServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var store = new Store(app.Configuration["data"] ?? Environment.GetEnvironmentVariable("GAME_DATA"), app.Environment.ContentRootPath,
	app.Configuration["game"] ?? Environment.GetEnvironmentVariable("GAME_ID"),
	app.Configuration["state"] ?? Environment.GetEnvironmentVariable("GAME_STATE"));
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("GameServer listening on " + string.Join(", ", app.Urls)));

app.Run(async ctx =>
{
	var req = ctx.Request;
	var segs = (req.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
	var last = segs.Length > 0 ? segs[^1] : "";
	var f = new Dictionary<string, string>();
	if (req.HasFormContentType)
		foreach (var kv in await req.ReadFormAsync()) f[kv.Key] = kv.Value.ToString();
	if (last.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
	{
		var (body, json) = store.Answer(last[..^4], f);
		store.Keep();
		Console.WriteLine($"{last}: {(body.StartsWith("{\"error\"") || body.StartsWith("error:") ? body : "ok")}");
		ctx.Response.ContentType = json ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
		await ctx.Response.WriteAsync(body);
	}
	else if (segs.Length == 2 && segs[0] == "admin" && last is "mail" or "level")
	{
		if (!HttpMethods.IsPost(req.Method))
		{
			ctx.Response.ContentType = "text/html; charset=utf-8";
			await ctx.Response.WriteAsync(last == "level" ? "<form method=post><p>Game (blank for all) <input name=game> Level id <input name=id> " +
				"Hours open <input name=hours value=24></p><p>Data (JSON or text)</p><p><textarea name=data></textarea></p><button>Add</button></form>" :
				"<form method=post><p>Player id or name <input name=player> Game <input name=game></p>" +
				"<p>Sender <input name=sender value=Support> Title <input name=title></p><p><textarea name=message></textarea></p>" +
				"<p>Reward <select name=rewardType><option value=''>none<option value=0>currency<option value=1>item</select> " +
				"kind (coin/gem/tickC/tickG or a number) <input name=reward> amount <input name=amount></p><button>Send</button></form>");
			return;
		}
		var (code, answer) = last == "level" ? store.AdminLevel(f) : store.AdminMail(f);
		store.Keep();
		ctx.Response.StatusCode = code;
		ctx.Response.ContentType = "application/json; charset=utf-8";
		await ctx.Response.WriteAsync(answer);
	}
	else if (HttpMethods.IsGet(req.Method) && (segs.Length == 2 && last == "picture" || last.EndsWith(".png") || last.EndsWith(".jpg") || last.EndsWith(".jpeg")))
	{
		var (w, h) = Png.Size(req.Query);
		ctx.Response.ContentType = "image/png";
		await ctx.Response.Body.WriteAsync(Png.Blank(w, h));
	}
	else
	{
		ctx.Response.StatusCode = (int)HttpStatusCode.NotFound;
		await ctx.Response.WriteAsync(new JsonObject { ["error"] = "not found " + req.Path }.ToJsonString());
	}
});
app.Run();

// Stand-in of the studio's web API server (EndGamesAPI's other end), on loopback: options and news
// from the data files, accounts with their saved user options, and Facebook leaderboards, kept for
// as long as it runs. Every request must carry the auth parameter that EndGamesAPI.GetAuthKey
// builds from the API key and secret, or it is refused.
//   dotnet run --project stubs/EndGamesApi -- [--urls URL] [--key KEY] [--secret SECRET] [--data DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class ApiServer
{
	public const string s_DefaultKey = "microwarriors";
	public const string s_DefaultSecret = "stand-in-secret";

	public static void Main(string[] Arguments)
	{
		string Url = Setting(Arguments, "--urls", "http://127.0.0.1:5080");
		WebApplication App = Create(Url, Setting(Arguments, "--key", s_DefaultKey), Setting(Arguments, "--secret", s_DefaultSecret),
			Setting(Arguments, "--data", Path.Combine(AppContext.BaseDirectory, "Data")));
		Console.WriteLine("EndGames API stand-in listening on " + Url);
		App.Run();
	}

	private static string Setting(string[] Arguments, string Name, string Default)
	{
		int Index = Array.IndexOf(Arguments, Name);
		return (Index >= 0 && Index + 1 < Arguments.Length) ? Arguments[Index + 1] : Default;
	}

	public static WebApplication Create(string Url, string Key, string Secret, string DataDirectory)
	{
		WebApplicationBuilder Builder = WebApplication.CreateBuilder();
		Builder.Logging.ClearProviders();
		Builder.WebHost.UseUrls(Url);
		WebApplication App = Builder.Build();

		string Options = File.ReadAllText(Path.Combine(DataDirectory, "options.json"));
		string News = File.ReadAllText(Path.Combine(DataDirectory, "news.json"));
		Dictionary<long, Dictionary<string, JsonObject>> Accounts = new Dictionary<long, Dictionary<string, JsonObject>>();
		List<JsonObject> Scores = new List<JsonObject>();
		object Lock = new object();

		App.Use(async (Context, Next) =>
		{
			if (!IsAuthorized(Context.Request, Key, Secret))
			{
				Context.Response.StatusCode = 401;
				await Context.Response.WriteAsync(Failure(401, "Unauthorized"));
				return;
			}
			await Next();
		});

		App.MapGet("/options", () => Answer("Options", JsonNode.Parse(Options)));
		App.MapGet("/news", () => Answer("NewsItems", JsonNode.Parse(News)));

		App.MapGet("/account", (HttpRequest Request) =>
		{
			lock (Lock)
			{
				long ID = long.Parse(Request.Query["ID"].ToString());
				Dictionary<string, JsonObject> UserOptions = GetAccount(Accounts, ID);
				JsonObject Response = new JsonObject { ["success"] = true, ["UserInfo"] = new JsonObject { ["EndAccountID"] = ID } };
				if (bool.TryParse(Request.Query["GetOptions"].ToString(), out bool GetOptions) && GetOptions)
				{
					Response["UserOptions"] = ToArray(UserOptions);
				}
				return Results.Text(Response.ToJsonString(), "application/json");
			}
		});

		App.MapGet("/account/options", (HttpRequest Request) =>
		{
			lock (Lock)
			{
				return Answer("UserOptions", ToArray(GetAccount(Accounts, long.Parse(Request.Query["ID"].ToString()))));
			}
		});

		App.MapPost("/account/saveoptions", async (HttpRequest Request) =>
		{
			IFormCollection Form = await Request.ReadFormAsync();
			lock (Lock)
			{
				Dictionary<string, JsonObject> UserOptions = GetAccount(Accounts, long.Parse(Request.Query["ID"].ToString()));
				foreach (JsonNode Saved in JsonNode.Parse(Form["UserOptions"].ToString()).AsArray())
				{
					JsonObject UserOption = Saved.AsObject();
					UserOption.Remove("Children");
					UserOption["Dirty"] = false;
					UserOptions[UserOption["ParentOptionID"] + ":" + UserOption["OptionID"]] = JsonNode.Parse(UserOption.ToJsonString()).AsObject();
				}
				return Answer("UserOptions", ToArray(UserOptions));
			}
		});

		App.MapGet("/Leaderboard/ReportScoreFB", (HttpRequest Request) =>
		{
			lock (Lock)
			{
				Scores.Add(new JsonObject
				{
					["lID"] = int.Parse(Request.Query["lID"].ToString()),
					["score"] = double.Parse(Request.Query["score"].ToString(), System.Globalization.CultureInfo.InvariantCulture),
					["fbID"] = Request.Query["fbTok"].ToString(),
					["handle"] = Request.Query["fbTok"].ToString(),
					["data"] = Request.Query["data"].ToString(),
					["date"] = DateTime.UtcNow.ToString("o"),
				});
				return Results.Text(new JsonObject { ["success"] = true }.ToJsonString(), "application/json");
			}
		});

		App.MapMethods("/Leaderboard/GetScoresFB", new[] { "GET", "POST" }, async (HttpRequest Request) =>
		{
			IFormCollection Form = Request.HasFormContentType ? await Request.ReadFormAsync() : null;
			string Board = null != Form ? Form["lID"].ToString() : Request.Query["lID"].ToString();
			string[] Users = (null != Form ? Form["users"] : Request.Query["users"]).ToArray();
			lock (Lock)
			{
				JsonArray Items = new JsonArray();
				foreach (JsonObject Score in Scores.Where(S => S["lID"].ToString() == Board && Users.Contains(S["fbID"].ToString())).OrderByDescending(S => (double)S["score"]))
				{
					JsonObject Item = JsonNode.Parse(Score.ToJsonString()).AsObject();
					Item.Remove("lID");
					Items.Add(Item);
				}
				return Answer("LeaderboardItems", Items);
			}
		});

		return App;
	}

	private static Dictionary<string, JsonObject> GetAccount(Dictionary<long, Dictionary<string, JsonObject>> Accounts, long ID)
	{
		if (!Accounts.TryGetValue(ID, out Dictionary<string, JsonObject> UserOptions))
		{
			UserOptions = new Dictionary<string, JsonObject>();
			Accounts[ID] = UserOptions;
		}
		return UserOptions;
	}

	private static JsonArray ToArray(Dictionary<string, JsonObject> UserOptions)
	{
		return new JsonArray(UserOptions.Values.Select(U => (JsonNode)JsonNode.Parse(U.ToJsonString())).ToArray());
	}

	private static IResult Answer(string Name, JsonNode Value)
	{
		return Results.Text(new JsonObject { ["success"] = true, [Name] = Value }.ToJsonString(), "application/json");
	}

	private static string Failure(int Code, string Description)
	{
		return new JsonObject { ["success"] = false, ["error_code"] = Code, ["error_description"] = Description }.ToJsonString();
	}

	// The check of EndGamesAPI.GetAuthKey: the key, a colon and the HMAC-MD5 (under the secret) of
	// the key and the lowercased query string before the auth parameter, with that message's length
	// inserted at the sixth character.
	private static bool IsAuthorized(HttpRequest Request, string Key, string Secret)
	{
		string Query = Request.QueryString.Value ?? string.Empty;
		int AuthIndex = Query.IndexOf("&auth=", StringComparison.Ordinal);
		if (AuthIndex < 0)
		{
			return false;
		}
		string Message = Key + Query.Substring(0, AuthIndex).ToLower();
		string Hash = Convert.ToHexString(HMACMD5.HashData(Encoding.UTF8.GetBytes(Secret), Encoding.UTF8.GetBytes(Message))).ToLowerInvariant();
		return Query.Substring(AuthIndex + "&auth=".Length) == Key + ":" + Hash.Insert(5, Message.Length.ToString());
	}
}

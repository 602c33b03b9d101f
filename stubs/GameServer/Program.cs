// Stand-in for the game's server: answers the requests of the game's Server class from the
// players it keeps in a state file, and serves the resource patch (data/Patch/).
//
// Settings: port (first argument, or GAME_SERVER_PORT; 8470), --data DIR (the repo's data/),
// --state DIR (or GAME_SERVER_STATE; ./server-state), --min-client-version N (0),
// --resource-version N (1).
//
// Protocol: POST /<api> with the form field "data" = base64 of the UTF-8 JSON of the parameters;
// the reply is base64 of the UTF-8 JSON of an object with "resultcode" (0 = success) and the
// api's keys. GET /Patch/<file> returns a patch file. Each api is one method of Handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;

class Settings
{
	public int Port = 8470;
	public string DataDir;
	public string StateDir = Environment.GetEnvironmentVariable("GAME_SERVER_STATE") ?? "server-state";
	public int MinClientVersion;
	public int ResourceVersion = 1;

	public Settings(string[] args)
	{
		string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		for (int i = 0; i < args.Length; ++i)
		{
			switch (args[i])
			{
			case "--data": DataDir = args[++i]; break;
			case "--state": StateDir = args[++i]; break;
			case "--min-client-version": MinClientVersion = int.Parse(args[++i]); break;
			case "--resource-version": ResourceVersion = int.Parse(args[++i]); break;
			default: port = args[i]; break;
			}
		}
		if (port != null)
			Port = int.Parse(port);
		DataDir ??= Path.Combine(FindRepo(), "data");
	}

	// The folder holding Game.sln, above the working folder or the program.
	static string FindRepo()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
					return dir.FullName;
			}
		}
		return Directory.GetCurrentDirectory();
	}
}

class Program
{
	static void Main(string[] args)
	{
		Settings settings = new Settings(args);
		State state = State.Load(settings.StateDir);

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + settings.Port + "/");
		listener.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:{0}/ (data {1}, state {2})", settings.Port, settings.DataDir, settings.StateDir);

		// One request at a time, so the state needs no lock.
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				Answer(context, settings, state);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}
	}

	static void Answer(HttpListenerContext context, Settings settings, State state)
	{
		string path = context.Request.Url.AbsolutePath.Trim('/');
		if (path.StartsWith("Patch/"))
		{
			string file = Path.Combine(settings.DataDir, "Patch", Path.GetFileName(path));
			if (!File.Exists(file))
			{
				context.Response.StatusCode = 404;
				return;
			}
			byte[] bytes = File.ReadAllBytes(file);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			return;
		}

		// An api is named by its path, without an extension (the push server's pushReg.aspx).
		MethodInfo handler = typeof(Handlers).GetMethod(Path.GetFileNameWithoutExtension(path), BindingFlags.Static | BindingFlags.Public);
		if (handler == null)
		{
			Console.WriteLine("unknown api " + path);
			context.Response.StatusCode = 404;
			return;
		}

		string body = new StreamReader(context.Request.InputStream).ReadToEnd();
		string data = body.Split('&').Select(pair => pair.Split('=', 2))
			.Where(pair => pair[0] == "data").Select(pair => WebUtility.UrlDecode(pair[1])).FirstOrDefault() ?? "";
		string json = data == "" ? "{}" : Encoding.UTF8.GetString(Convert.FromBase64String(data));

		Call call = new Call();
		call.Param = JsonDocument.Parse(json).RootElement;
		call.Settings = settings;
		call.State = state;
		call.BaseUrl = "http://" + context.Request.Url.Authority + "/";
		call.Player = state.Find(call.Int("PID"));

		Dictionary<string, object> reply = (Dictionary<string, object>)handler.Invoke(null, new object[] { call });
		if (!reply.ContainsKey("resultcode"))
			reply["resultcode"] = 0;
		// Every reply to a player carries a new seed.
		if (call.Player != null)
			reply["Seed"] = ++call.Player.Seed;
		state.Save();

		string text = JsonSerializer.Serialize(reply);
		Console.WriteLine("{0} {1} -> {2}", path, json, text);
		byte[] answer = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
		context.Response.OutputStream.Write(answer, 0, answer.Length);
	}
}

/// <summary>
/// One request: its parameters, and the player it is for (by "PID", once logged in).
/// </summary>
class Call
{
	public JsonElement Param;
	public Settings Settings;
	public State State;
	public string BaseUrl;
	public Player Player;

	JsonElement Get(string key)
	{
		JsonElement value;
		return Param.TryGetProperty(key, out value) ? value : default;
	}

	public int Int(string key) { JsonElement v = Get(key); return v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0; }
	public string Str(string key) { JsonElement v = Get(key); return v.ValueKind == JsonValueKind.String ? v.GetString() : ""; }
	public bool Bool(string key) { return Get(key).ValueKind == JsonValueKind.True; }
	public List<string> Strs(string key)
	{
		JsonElement v = Get(key);
		return v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(e => e.GetString()).ToList() : new List<string>();
	}
}

partial class Player
{
	public int UserID;
	public string UID;
	public string PlatformUID = "";
	public string NickName;
	public int LastStageNum;
	public int Stamina;
	public int MaxStamina;
	public int GainMoney;
	public int Cash;
	public int SocialPoint;
	public bool PushOnOff = true;
	public int Token;
	public int Seed;
	public bool LoggedIn;
	public DateTime LastLoginTime;
	public List<StageRecord> Stages = new List<StageRecord>();
	public Dictionary<int, int> Items = new Dictionary<int, int>();
	public Dictionary<int, int> AreaStars = new Dictionary<int, int>();
}

class StageRecord
{
	public int StageNum;
	public int StageGold;
	public int GainStar;
}

/// <summary>
/// The players, kept in players.json in the state folder.
/// </summary>
class State
{
	static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	public int LastUserID;
	public List<Player> Players = new List<Player>();
	string m_file;

	public static State Load(string dir)
	{
		Directory.CreateDirectory(dir);
		string file = Path.Combine(dir, "players.json");
		State state = File.Exists(file) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file), Options) : new State();
		state.m_file = file;
		return state;
	}

	public void Save()
	{
		File.WriteAllText(m_file, JsonSerializer.Serialize(this, Options));
	}

	public Player Find(int user_id)
	{
		return Players.Find(p => p.UserID == user_id);
	}

	public Player FindPlatform(string platform_uid)
	{
		return platform_uid == "" ? null : Players.Find(p => p.PlatformUID == platform_uid);
	}
}

/******************************************************************************
 * Save-server stand-in (not the game's server): the protocol and a small
 * HttpListener loop on 127.0.0.1. Every path answers the same form-encoded
 * POSTs: salt request (rus, un), login (rl, un, uph = hex SHA-256 of
 * salt + password) and writes (msg = JSON with uid and one of wch, wm, we,
 * rm). Saves are kept in memory per user id; answers are JSON.
 *****************************************************************************/
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public class SaveServer
{
	private readonly List<string> names = new List<string>();
	private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
	private readonly Dictionary<string, string> salts = new Dictionary<string, string>();
	private readonly Dictionary<int, JsonObject> saves = new Dictionary<int, JsonObject>();
	private readonly object gate = new object();
	private HttpListener listener;
	private Thread thread;

	// User ids are 1, 2, 3... in account order; a repeated name keeps its first password.
	public SaveServer(IEnumerable<KeyValuePair<string, string>> accounts)
	{
		foreach (KeyValuePair<string, string> account in accounts)
		{
			if (account.Key != null && passwords.ContainsKey(account.Key) == false)
			{
				names.Add(account.Key);
				passwords[account.Key] = account.Value ?? "";
				salts[account.Key] = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
			}
		}
	}

	// Answers one request given its form fields; always a JSON text.
	public string Answer(IDictionary<string, string> form)
	{
		string name = null;
		string value = null;

		lock (gate)
		{
			form.TryGetValue("un", out name);
			if (form.TryGetValue("rus", out value) == true && value == "1")
			{
				return (name != null && salts.ContainsKey(name) == true) ? new JsonObject { ["us"] = salts[name] }.ToJsonString() : "{}";
			}
			if (form.TryGetValue("rl", out value) == true && value == "1")
			{
				return Login(name, form.TryGetValue("uph", out value) == true ? value : null);
			}
			if (form.TryGetValue("msg", out value) == true && value != null)
			{
				return Write(value) == true ? "{\"ok\":1}" : "{}";
			}
			return "{}";
		}
	}

	// Starts listening on http://127.0.0.1:<port>/ and serves requests on a background thread.
	public void Start(int port)
	{
		string prefix = "http://127.0.0.1:" + port + "/";

		listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true, Name = "SaveServer" };
		thread.Start(listener);
		Console.WriteLine("Debug : SaveServer : listening on " + prefix);
	}

	public void Stop()
	{
		if (listener != null)
		{
			listener.Close();
			listener = null;
		}
		if (thread != null)
		{
			thread.Join(2000);
			thread = null;
		}
	}

	private string Login(string name, string hash)
	{
		JsonObject answer = null;
		byte[] bytes = null;
		int uid = 0;

		if (name == null || hash == null || passwords.ContainsKey(name) == false)
		{
			return "{}";
		}
		bytes = SHA256.HashData(Encoding.UTF8.GetBytes(salts[name] + passwords[name]));
		if (Convert.ToHexStringLower(bytes) != hash)
		{
			return "{}";
		}
		uid = names.IndexOf(name) + 1;
		answer = saves.ContainsKey(uid) == true ? (JsonObject)saves[uid].DeepClone() : new JsonObject();
		answer.Insert(0, "uid", uid.ToString());
		return answer.ToJsonString();
	}

	// Applies one write message; false for bad JSON, an unknown uid or an unknown / malformed write.
	private bool Write(string text)
	{
		JsonObject message = null;
		JsonObject save = null;
		string key = null;
		int uid = 0;

		try
		{
			message = JsonNode.Parse(text) as JsonObject;
		}
		catch (JsonException)
		{
			return false;
		}
		if (message == null || IsInt(message["uid"], out uid) == false || uid < 1 || uid > names.Count)
		{
			return false;
		}
		saves.TryGetValue(uid, out save);
		save = save ?? new JsonObject();
		if (IsFlag(message, "wch") == true)
		{
			if (IsInt(message["si"], out _) == false || IsInt(message["ec"], out _) == false || (message["inv"] != null && IsMap(message["inv"], false) == false))
			{
				return false;
			}
			foreach (string field in new string[] { "inv", "si", "ec" })
			{
				if (message[field] != null)
				{
					save[field] = message[field].DeepClone();
				}
			}
		}
		else if (IsFlag(message, "wm") == true || IsFlag(message, "we") == true)
		{
			key = IsFlag(message, "wm") == true ? "mgs" : "evs";
			if (IsMap(message[key], true) == false)
			{
				return false;
			}
			if ((save[key] is JsonObject) == false)
			{
				save[key] = new JsonObject();
			}
			foreach (KeyValuePair<string, JsonNode> entry in (JsonObject)message[key])
			{
				save[key][entry.Key] = entry.Value.DeepClone();
			}
		}
		else if (IsFlag(message, "rm") == true)
		{
			save = new JsonObject();
		}
		else
		{
			return false;
		}
		saves[uid] = save;
		return true;
	}

	private static bool IsFlag(JsonObject message, string key)
	{
		return IsInt(message[key], out int value) == true && value == 1;
	}

	private static bool IsInt(JsonNode node, out int value)
	{
		value = 0;
		return node is JsonValue && node.GetValueKind() == JsonValueKind.Number && ((JsonValue)node).TryGetValue(out value) == true;
	}

	// An object of ints (arrays == false) or of arrays of ints (arrays == true).
	private static bool IsMap(JsonNode node, bool arrays)
	{
		if ((node is JsonObject) == false)
		{
			return false;
		}
		foreach (KeyValuePair<string, JsonNode> entry in (JsonObject)node)
		{
			if (arrays == true ? (entry.Value is JsonArray && ((JsonArray)entry.Value).All(item => IsInt(item, out _) == true)) == false : IsInt(entry.Value, out _) == false)
			{
				return false;
			}
		}
		return true;
	}

	// Serves requests until the listener is closed; a body that is not UTF-8 gets 400.
	private void Serve(object state)
	{
		HttpListener own = (HttpListener)state;
		HttpListenerContext context = null;
		Dictionary<string, string> form = null;
		NameValueCollection fields = null;
		string answer = null;
		int status = 200;

		while (own.IsListening == true)
		{
			try
			{
				context = own.GetContext();
				form = new Dictionary<string, string>();
				status = 200;
				try
				{
					using (StreamReader reader = new StreamReader(context.Request.InputStream, new UTF8Encoding(false, true)))
					{
						fields = HttpUtility.ParseQueryString(reader.ReadToEnd());
					}
					foreach (string key in fields.AllKeys.Where(key => key != null))
					{
						form[key] = fields[key];
					}
					answer = Answer(form);
				}
				catch (DecoderFallbackException)
				{
					status = 400;
					answer = "{}";
				}
				Console.WriteLine("Debug : SaveServer : " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " [" + string.Join(",", form.Keys) + "] -> " + status + " " + answer);
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.Close(Encoding.UTF8.GetBytes(answer), false);
			}
			catch (Exception exception)
			{
				if (own.IsListening == false)
				{
					return;
				}
				Console.WriteLine("Debug : SaveServer : request failed: " + exception.Message);
			}
		}
	}
}

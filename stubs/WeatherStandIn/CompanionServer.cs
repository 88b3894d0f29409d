// Stand-in: the companion web service that ApiHelper.ApiSignIn, ApiSignOut and
// ApiWebSocketConnect reach through their serviceURL. A loopback HTTP server: POST /Token issues
// a token computed from the BBS name and password, POST /DestroyToken withdraws it, and
// /websockets accepts a WebSocket that echoes what it receives.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WeatherStandIn;

/// <summary>
/// The companion service on 127.0.0.1 at a free port; ServiceUrl is what serviceURL should say.
/// </summary>
public sealed class CompanionServer : IDisposable
{
	private readonly HttpListener _listener = new HttpListener();
	private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();

	public CompanionServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
		_listener.Start();
		_ = Task.Run(Serve);
	}

	public int Port { get; }

	/// <summary>
	/// Host and port, with no scheme, as ApiHelper's serviceURL takes it.
	/// </summary>
	public string ServiceUrl => $"127.0.0.1:{Port}";

	private async Task Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await _listener.GetContextAsync();
			}
			catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
			{
				return;
			}
			_ = Task.Run(() => Answer(context));
		}
	}

	private async Task Answer(HttpListenerContext context)
	{
		try
		{
			string path = context.Request.Url.AbsolutePath;
			if (path == "/websockets" && context.Request.IsWebSocketRequest)
			{
				var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
				await Echo(socket);
				return;
			}
			if (context.Request.HttpMethod != "POST" || (path != "/Token" && path != "/DestroyToken"))
			{
				Reply(context, HttpStatusCode.NotFound, new JsonObject { ["error"] = "Not Found" });
				return;
			}
			using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
			var body = JsonNode.Parse(await reader.ReadToEndAsync());
			string name = body?["bbsname"]?.GetValue<string>();
			string password = body?["password"]?.GetValue<string>();
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
			{
				Reply(context, HttpStatusCode.Unauthorized, new JsonObject { ["error"] = "BBS name and password are required" });
				return;
			}
			string token = Token(name, password);
			if (path == "/Token")
			{
				_tokens[token] = name;
				Reply(context, HttpStatusCode.OK, new JsonObject { ["result"] = token });
			}
			else
			{
				Reply(context, HttpStatusCode.OK, new JsonObject { ["result"] = _tokens.TryRemove(token, out _) ? "true" : "false" });
			}
		}
		catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException)
		{
			Reply(context, HttpStatusCode.BadRequest, new JsonObject { ["error"] = ex.Message });
		}
		catch (Exception ex) when (ex is HttpListenerException || ex is WebSocketException || ex is ObjectDisposedException)
		{
		}
	}

	/// <summary>
	/// The token of a BBS: the first 32 hex digits of SHA-256 over its name and password.
	/// </summary>
	private static string Token(string name, string password)
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(name + "\n" + password));
		return Convert.ToHexString(hash).Substring(0, 32).ToLowerInvariant();
	}

	private static void Reply(HttpListenerContext context, HttpStatusCode status, JsonNode body)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
		context.Response.StatusCode = (int)status;
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(bytes);
		context.Response.Close();
	}

	/// <summary>
	/// Sends each message back until the other side closes.
	/// </summary>
	private static async Task Echo(WebSocket socket)
	{
		byte[] buffer = new byte[4096];
		while (socket.State == WebSocketState.Open)
		{
			var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
			if (received.MessageType == WebSocketMessageType.Close)
			{
				await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
				return;
			}
			await socket.SendAsync(new ArraySegment<byte>(buffer, 0, received.Count), received.MessageType, received.EndOfMessage, CancellationToken.None);
		}
	}

	public void Dispose()
	{
		_listener.Close();
	}
}

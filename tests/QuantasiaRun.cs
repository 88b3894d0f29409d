using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Tests;

/// <summary>
/// QuantasiaWin as a BBS runs it: a copy of its build with the test's TOML, the AI stand-in on a
/// free port (or no service at all), and the BBS stand-in starting the door for one telnet
/// caller, the test.
/// </summary>
public sealed class QuantasiaRun : IDisposable
{
	private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
	private readonly List<Process> _processes = new List<Process>();
	private readonly StringBuilder _received = new StringBuilder();
	private readonly TcpClient _caller;
	private bool _closed;

	public QuantasiaRun(bool sixel = false, bool aiUp = true, int access = 100, int minutes = 60, params string[] doorArgs)
	{
		Folder = Path.Combine(Path.GetTempPath(), $"quantasia-{Guid.NewGuid():N}");
		string build = Path.Combine(Root, "QuantasiaWin/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0");
		foreach (string file in Directory.GetFiles(build, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(Folder, Path.GetRelativePath(build, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string url;
		if (aiUp)
		{
			url = $"http://127.0.0.1:{Start("stubs/ai.py", "--port", "0")}/v1";
		}
		else
		{
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			url = $"http://{closed.LocalEndpoint}/v1";
			closed.Stop();
		}
		var toml = new StringBuilder($"EnableSixel = {(sixel ? "true" : "false")}\nApiTimeout = 5\nSysopEditor = true\nSysopLevel = 50\nBbsName = \"Test BBS\"\nRegistrationKey = \"AAAAAAAAAAAAAAAAAAAAAA==\"\n");
		foreach (string name in new[] { "Alpha", "Beta", "Gamma", "Delta" })
		{
			toml.Append($"[[Services]]\nName = \"{name}\"\nUrl = \"{url}\"\nApiKey = \"\"\nModel = \"{name.ToLower()}-model\"\nEnabled = true\nDescription = \"{name} knows things.\"\n");
		}
		File.WriteAllText(TomlPath, toml.ToString());
		string dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
		string[] bbs = { "stubs/bbs.py", "--port", "0", "--once", "--access", access.ToString(), "--minutes", minutes.ToString(), "--dir", Path.Combine(Folder, "bbs"), "--", dotnet, Path.Combine(Folder, "QuantasiaWin.dll") };
		_caller = new TcpClient("127.0.0.1", Start(bbs.Concat(doorArgs).ToArray()));
	}

	public string Folder { get; }

	public string TomlPath => Path.Combine(Folder, "QuantasiaWin.toml");

	/// <summary>
	/// Everything the door sent so far, one char a byte.
	/// </summary>
	public string Received => _received.ToString();

	/// <summary>
	/// Sends keys as the caller's terminal would.
	/// </summary>
	public void Send(string keys) => _caller.GetStream().Write(Encoding.Latin1.GetBytes(keys));

	/// <summary>
	/// Reads until the caller's screen shows the text, and returns the screen; fails after the
	/// time limit.
	/// </summary>
	public TestScreen WaitFor(string text, int timeoutMs = 15000)
	{
		TestScreen screen = null;
		Assert.True(ReadUntil(() => Rows(screen = new TestScreen(Received)).Contains(text), timeoutMs), $"No \"{text}\" on the screen:\n{Rows(screen)}");
		return screen;
	}

	/// <summary>
	/// Reads until the door has sent the text, escape sequences included.
	/// </summary>
	public void WaitForSent(string text) => Assert.True(ReadUntil(() => Received.Contains(text), 15000), $"Not sent: {text}");

	/// <summary>
	/// Reads until the door closes the connection.
	/// </summary>
	public bool WaitClosed(int timeoutMs = 15000) => ReadUntil(() => _closed, timeoutMs);

	/// <summary>
	/// Closes the connection as a caller hanging up; true when the door and the BBS stand-in ended.
	/// </summary>
	public bool HangUp()
	{
		_caller.Close();
		return _processes.Last().WaitForExit(10000);
	}

	/// <summary>
	/// The intro's key, then the main menu.
	/// </summary>
	public TestScreen Menu()
	{
		WaitFor("Press any key");
		Send(" ");
		return WaitFor("Make your selection:");
	}

	public static string Rows(TestScreen screen) => string.Join("\n", Enumerable.Range(1, 25).Select(screen.Row));

	/// <summary>
	/// True once the condition holds, false when the connection closed or the time ran out.
	/// </summary>
	private bool ReadUntil(Func<bool> done, int timeoutMs)
	{
		var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
		byte[] buffer = new byte[65536];
		while (!done())
		{
			if (DateTime.Now > deadline)
			{
				return false;
			}
			if (_caller.Client.Poll(100000, SelectMode.SelectRead))
			{
				int count = _caller.Client.Receive(buffer);
				if (count == 0)
				{
					_closed = true;
					return done();
				}
				_received.Append(Encoding.Latin1.GetString(buffer, 0, count));
			}
		}
		return true;
	}

	/// <summary>
	/// Starts a stand-in and returns the port it says it listens on.
	/// </summary>
	private int Start(params string[] args)
	{
		var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, WorkingDirectory = Root };
		foreach (string arg in args)
		{
			start.ArgumentList.Add(arg);
		}
		Process process = Process.Start(start);
		_processes.Add(process);
		Task<string> line = process.StandardOutput.ReadLineAsync();
		Assert.True(line.Wait(10000), "the stand-in did not start");
		return int.Parse(line.Result.Split(':').Last());
	}

	public void Dispose()
	{
		_caller.Dispose();
		foreach (Process process in _processes)
		{
			if (!process.WaitForExit(process == _processes.Last() ? 3000 : 0))
			{
				process.Kill(true);
				process.WaitForExit(5000);
			}
			process.Dispose();
		}
		try
		{
			Directory.Delete(Folder, true);
		}
		catch (IOException)
		{
		}
	}
}

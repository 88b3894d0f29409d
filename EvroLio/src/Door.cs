namespace EvroLio;

using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// The door's session with its caller: the drop file, the connection or the local console, screen
/// output in ANSI, keys in, and the session's time.
/// </summary>
public static class Door
{
	#region Colours

	public const int Black = 0;
	public const int BLACK = 0;
	public const int RED = 4;
	public const int Green = 2;
	public const int LightGreen = 10;
	public const int LightRed = 12;
	public const int Yellow = 14;
	public const int White = 15;

	/// <summary>
	/// The ANSI colour digit of each CRT colour 0-7: ANSI swaps blue and red, cyan and brown.
	/// </summary>
	private static readonly int[] AnsiColours = { 0, 4, 2, 6, 1, 5, 3, 7 };

	#endregion

	#region Members

	/// <summary>
	/// Minutes without a key before OnTimeOut.
	/// </summary>
	private const int IdleMinutes = 5;

	private static readonly object WriteLock = new object();
	private static readonly object ReadLock = new object();
	private static readonly byte[] Received = new byte[1024];
	private static BlockingCollection<char> _keys = new BlockingCollection<char>();
	private static CancellationTokenSource _session = new CancellationTokenSource();
	private static Socket _socket;
	private static Encoding _localEncoding;
	private static DoorEmulationType _emulation = DoorEmulationType.ANSI;
	private static DateTime _lastKey = DateTime.Now;
	private static DateTime? _timeUp;
	private static bool _warned;
	private static bool _hungUp;
	private static TelnetNegotiationState _telnet;
	private static bool _afterCr;
	private static int _fore = 7;
	private static int _back;
	private static Timer _clock;

	public static event EventHandler<CommandLineParameterEventArgs> OnCLP;
	public static event EventHandler OnHangUp;
	public static event EventHandler OnTimeOut;
	public static event EventHandler OnTimeUp;
	public static event EventHandler OnTimeUpWarning;

	/// <summary>
	/// True when the sysop runs the door at the console, with no caller on a connection.
	/// </summary>
	public static bool LocalLogin { get; private set; } = true;

	/// <summary>
	/// What the drop file said.
	/// </summary>
	public static TDropInfo DropInfo { get; private set; } = new TDropInfo();

	/// <summary>
	/// The caller's connection; null in a local login.
	/// </summary>
	public static Stream ConnectionStream { get; private set; }

	/// <summary>
	/// The texts that More shows.
	/// </summary>
	public static TMOREPrompt MOREPrompt { get; } = new TMOREPrompt();

	#endregion

	#region Session

	/// <summary>
	/// Reads the program's command line: -D&lt;path&gt; names a DOOR32.SYS, -L is a local login,
	/// any other -X&lt;value&gt; raises OnCLP.
	/// </summary>
	public static void Startup()
	{
		Startup(Environment.GetCommandLineArgs().Skip(1).ToArray());
	}

	/// <summary>
	/// Starts the session from the given parameters.
	/// </summary>
	internal static void Startup(string[] args)
	{
		if (_clock != null)
		{
			Shutdown();
		}
		_session = new CancellationTokenSource();
		_keys = new BlockingCollection<char>();
		_hungUp = false;
		_telnet = TelnetNegotiationState.Data;
		_afterCr = false;
		_warned = false;
		_timeUp = null;
		_lastKey = DateTime.Now;
		_emulation = DoorEmulationType.ANSI;
		DropInfo = new TDropInfo();
		LocalLogin = true;
		string dropFile = null;

		foreach (string arg in args)
		{
			if (arg.Length < 2 || arg[0] != '-')
			{
				continue;
			}
			char key = char.ToUpperInvariant(arg[1]);
			string value = arg.Substring(2);
			if (key == 'D')
			{
				dropFile = value;
			}
			else if (key != 'L')
			{
				OnCLP?.Invoke(null, new CommandLineParameterEventArgs(key, value));
			}
		}

		if (dropFile != null && !args.Any(a => a.Equals("-L", StringComparison.OrdinalIgnoreCase)))
		{
			ReadDropFile(dropFile);
		}
		else
		{
			LORLEDORLog.Log(LogLevel.Info, "Local login");
		}

		if (LocalLogin)
		{
			CancellationToken token = _session.Token;
			new Thread(() => ReadConsole(token)) { IsBackground = true }.Start();
		}
		_clock = new Timer(_ => CheckTime(), null, 1000, 1000);
	}

	/// <summary>
	/// Reads DOOR32.SYS and, for a telnet caller, takes the connection from its descriptor.
	/// </summary>
	private static void ReadDropFile(string path)
	{
		string[] lines = System.IO.File.ReadAllLines(path);
		string Line(int n) => lines.Length >= n ? lines[n - 1].Trim() : "";
		int.TryParse(Line(1), out int commType);
		int.TryParse(Line(2), out int handle);
		int.TryParse(Line(8), out int access);
		int.TryParse(Line(9), out int minutes);
		DropInfo.SocketHandle = handle;
		DropInfo.Access = access;
		_emulation = Line(10) == "0" ? DoorEmulationType.ASCII : DoorEmulationType.ANSI;
		if (minutes > 0)
		{
			_timeUp = DateTime.Now.AddMinutes(minutes);
		}
		LORLEDORLog.Log(LogLevel.Info, $"Read {path}: comm type {commType}, handle {handle}, user {Line(7)}, access {access}, {minutes} minutes, node {Line(11)}");

		if (commType == 2)
		{
			_socket = new Socket(new SafeSocketHandle(handle, true));
			ConnectionStream = new NetworkStream(_socket, true);
			LocalLogin = false;
			// IAC WILL ECHO, IAC WILL SUPPRESS-GO-AHEAD: the caller sends each key at once and
			// does not echo it.
			Send(new byte[] { (byte)TelnetCommand.IAC, (byte)TelnetCommand.Will, (byte)TelnetOption.Echo, (byte)TelnetCommand.IAC, (byte)TelnetCommand.Will, (byte)TelnetOption.SuppressGoAhead });
			LORLEDORLog.Log(LogLevel.Info, "Telnet connection opened");
		}
	}

	/// <summary>
	/// Flushes and closes the connection, and resets the local console's colours.
	/// </summary>
	public static void Shutdown()
	{
		_session.Cancel();
		_keys.CompleteAdding();
		_clock?.Dispose();
		_clock = null;
		lock (WriteLock)
		{
			try
			{
				ConnectionStream?.Flush();
				ConnectionStream?.Close();
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			ConnectionStream = null;
			_socket = null;
		}
		if (LocalLogin)
		{
			Console.Out.Write("\x1b[0m");
			Console.Out.Flush();
			Console.ResetColor();
		}
	}

	/// <summary>
	/// Raises the time events: five idle minutes, one minute left, and no time left.
	/// </summary>
	private static void CheckTime()
	{
		if (DateTime.Now - _lastKey >= TimeSpan.FromMinutes(IdleMinutes))
		{
			_lastKey = DateTime.Now;
			OnTimeOut?.Invoke(null, EventArgs.Empty);
		}
		if (_timeUp.HasValue)
		{
			TimeSpan left = _timeUp.Value - DateTime.Now;
			if (left <= TimeSpan.Zero)
			{
				_timeUp = null;
				OnTimeUp?.Invoke(null, EventArgs.Empty);
			}
			else if (left <= TimeSpan.FromMinutes(1) && !_warned)
			{
				_warned = true;
				OnTimeUpWarning?.Invoke(null, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Marks the caller gone, once, and raises OnHangUp.
	/// </summary>
	private static void HangUp(CancellationToken token)
	{
		if (token.IsCancellationRequested || _hungUp)
		{
			return;
		}
		_hungUp = true;
		_keys.CompleteAdding();
		LORLEDORLog.Log(LogLevel.Info, "Caller hung up");
		OnHangUp?.Invoke(null, EventArgs.Empty);
	}

	#endregion

	#region Output

	/// <summary>
	/// Selects how the text's chars U+0000-U+00FF are read: "IBM" is code page 437.
	/// </summary>
	public static void ConsoleEncoding(string name)
	{
		if (name.Equals("IBM", StringComparison.OrdinalIgnoreCase))
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			_localEncoding = Encoding.GetEncoding(437);
			Console.OutputEncoding = Encoding.UTF8;
		}
		else
		{
			_localEncoding = null;
		}
	}

	/// <summary>
	/// Writes the text to the caller, one byte a char, and in a local login to the console.
	/// </summary>
	public static void Write(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		byte[] bytes = new byte[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			bytes[i] = text[i] <= '\u00FF' ? (byte)text[i] : (byte)'?';
		}
		Send(bytes);
	}

	/// <summary>
	/// Writes the text and a new line.
	/// </summary>
	public static void WriteLn(string text)
	{
		Write(text + "\r\n");
	}

	/// <summary>
	/// Sends the text as it is, untranslated: a sixel image or a terminal query.
	/// </summary>
	public static void WriteSixel(string text)
	{
		Send(Encoding.Latin1.GetBytes(text));
	}

	/// <summary>
	/// Sends bytes to the caller or, in a local login, shows them on the console.
	/// </summary>
	private static void Send(byte[] bytes)
	{
		lock (WriteLock)
		{
			if (ConnectionStream == null)
			{
				StringBuilder local = new StringBuilder(bytes.Length);
				foreach (byte b in bytes)
				{
					local.Append(b < 32 || b == 127 || _localEncoding == null ? (char)b : _localEncoding.GetString(new[] { b })[0]);
				}
				Console.Out.Write(local.ToString());
				Console.Out.Flush();
				return;
			}
			try
			{
				ConnectionStream.Write(bytes, 0, bytes.Length);
				ConnectionStream.Flush();
			}
			catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is SocketException)
			{
				HangUp(_session.Token);
			}
		}
	}

	/// <summary>
	/// Moves the cursor to a column and row, both from 1.
	/// </summary>
	public static void GotoXY(int column, int row)
	{
		Write($"\x1b[{row};{column}H");
	}

	public static void ClrScr()
	{
		Write("\x1b[2J\x1b[1;1H");
	}

	public static void ClrEol()
	{
		Write("\x1b[K");
	}

	/// <summary>
	/// Sets the foreground to a CRT colour 0-15; 8-15 are bold.
	/// </summary>
	public static void TextColor(int colour)
	{
		_fore = colour & 15;
		WriteAttribute();
	}

	/// <summary>
	/// Sets the background to a CRT colour 0-7.
	/// </summary>
	public static void TextBackground(int colour)
	{
		_back = colour & 7;
		WriteAttribute();
	}

	private static void WriteAttribute()
	{
		string bold = _fore >= 8 ? "1;" : "";
		Write($"\x1b[0;{bold}3{AnsiColours[_fore & 7]};4{AnsiColours[_back]}m");
	}

	/// <summary>
	/// Writes text in which '|' and two hex digits set the colour attribute.
	/// </summary>
	private static void WritePipeColours(string text)
	{
		int start = 0;
		for (int i = 0; i + 2 < text.Length; i++)
		{
			if (text[i] == '|' && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
			{
				Write(text.Substring(start, i - start));
				_back = Convert.ToInt32(text.Substring(i + 1, 1), 16) & 7;
				TextColor(Convert.ToInt32(text.Substring(i + 2, 1), 16));
				i += 2;
				start = i + 1;
			}
		}
		Write(text.Substring(start));
	}

	/// <summary>
	/// Draws a box with a single-line CP437 border.
	/// </summary>
	public static void DrawBox(int left, int top, int right, int bottom, int fore, int back, CrtPanel.BorderStyle style)
	{
		TextColor(fore);
		TextBackground(back);
		string line = new string('\u00C4', right - left - 1);
		GotoXY(left, top);
		Write('\u00DA' + line + '\u00BF');
		for (int row = top + 1; row < bottom; row++)
		{
			GotoXY(left, row);
			Write("\u00B3");
			GotoXY(right, row);
			Write("\u00B3");
		}
		GotoXY(left, bottom);
		Write('\u00C0' + line + '\u00D9');
	}

	#endregion

	#region Input

	/// <summary>
	/// Waits for a key; null when the caller is gone.
	/// </summary>
	public static char? ReadKey()
	{
		while (true)
		{
			if (_keys.TryTake(out char key))
			{
				_lastKey = DateTime.Now;
				return key;
			}
			if (LocalLogin)
			{
				try
				{
					key = _keys.Take();
					_lastKey = DateTime.Now;
					return key;
				}
				catch (InvalidOperationException)
				{
					return null;
				}
			}
			if (!ReceiveKeys(true))
			{
				return null;
			}
		}
	}

	/// <summary>
	/// True when a key is waiting.
	/// </summary>
	public static bool KeyPressed()
	{
		if (_keys.Count == 0 && !LocalLogin)
		{
			ReceiveKeys(false);
		}
		return _keys.Count > 0;
	}

	/// <summary>
	/// Drops the keys already waiting.
	/// </summary>
	public static void ClearBuffers()
	{
		while (_keys.TryTake(out _))
		{
		}
	}

	/// <summary>
	/// Queues keys from the local console.
	/// </summary>
	private static void ReadConsole(CancellationToken token)
	{
		BlockingCollection<char> keys = _keys;
		while (!token.IsCancellationRequested)
		{
			int key;
			if (Console.IsInputRedirected)
			{
				key = Console.In.Read();
			}
			else
			{
				key = Console.ReadKey(true).KeyChar;
			}
			if (key < 0)
			{
				HangUp(token);
				return;
			}
			if (!token.IsCancellationRequested && key != '\n' && !keys.IsAddingCompleted)
			{
				keys.TryAdd((char)key);
			}
		}
	}

	/// <summary>
	/// Reads the caller's keys from the connection, only when asked, so that a transfer program
	/// started on the connection gets all that the caller sends. Without wait it takes only what
	/// has come. False when the caller is gone.
	/// </summary>
	private static bool ReceiveKeys(bool wait)
	{
		Socket socket = _socket;
		CancellationToken token = _session.Token;
		if (socket == null || _hungUp)
		{
			return false;
		}
		if (wait)
		{
			Monitor.Enter(ReadLock);
		}
		else if (!Monitor.TryEnter(ReadLock))
		{
			return true;
		}
		try
		{
			// Without wait, read only when something has come; a hang-up shows as a readable
			// connection with nothing to read, and Receive then gives 0.
			if (!wait && socket.Available == 0 && !socket.Poll(0, SelectMode.SelectRead))
			{
				return true;
			}
			int count = socket.Receive(Received);
			if (count == 0)
			{
				HangUp(token);
				return false;
			}
			Parse(count);
			return true;
		}
		catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
		{
			HangUp(token);
			return false;
		}
		finally
		{
			Monitor.Exit(ReadLock);
		}
	}

	/// <summary>
	/// Queues the keys among the bytes received, consuming telnet commands: a telnet Enter (CR LF
	/// or CR NUL) is one '\r'.
	/// </summary>
	private static void Parse(int count)
	{
		for (int i = 0; i < count; i++)
		{
			byte b = Received[i];
			switch (_telnet)
			{
				case TelnetNegotiationState.Data:
					if (b == (byte)TelnetCommand.IAC)
					{
						_telnet = TelnetNegotiationState.IAC;
					}
					else if (!(_afterCr && (b == 10 || b == 0)))
					{
						_keys.Add((char)b);
					}
					_afterCr = b == 13;
					break;
				case TelnetNegotiationState.IAC:
					_afterCr = false;
					_telnet = (TelnetCommand)b switch
					{
						TelnetCommand.IAC => TelnetNegotiationState.Data,
						TelnetCommand.Do => TelnetNegotiationState.Do,
						TelnetCommand.Dont => TelnetNegotiationState.Dont,
						TelnetCommand.Will => TelnetNegotiationState.Will,
						TelnetCommand.Wont => TelnetNegotiationState.Wont,
						TelnetCommand.Subnegotiation => TelnetNegotiationState.Subnegotiation,
						_ => TelnetNegotiationState.Data
					};
					if (b == (byte)TelnetCommand.IAC)
					{
						_keys.Add((char)b);
					}
					break;
				case TelnetNegotiationState.Subnegotiation:
				case TelnetNegotiationState.SubnegotiationData:
					_telnet = b == (byte)TelnetCommand.IAC ? TelnetNegotiationState.SubnegotiationIAC : TelnetNegotiationState.SubnegotiationData;
					break;
				case TelnetNegotiationState.SubnegotiationIAC:
					_telnet = b == (byte)TelnetCommand.EndSubnegotiation ? TelnetNegotiationState.Data : TelnetNegotiationState.SubnegotiationData;
					break;
				default:
					// The option byte after DO, DONT, WILL or WONT.
					_telnet = TelnetNegotiationState.Data;
					break;
			}
		}
	}

	/// <summary>
	/// A one-line field at the cursor, displayLength cells wide in colour attribute (foreground +
	/// 16 x background). It takes the characters in allowed, up to maxLength; Enter returns the
	/// text, Escape returns null.
	/// </summary>
	public static string TextBox(string defaultText, string allowed, char passwordChar, int displayLength, int maxLength, int attribute)
	{
		StringBuilder text = new StringBuilder(defaultText ?? "");
		string Shown(string s) => passwordChar == '\0' ? s : new string(passwordChar, s.Length);
		_back = (attribute >> 4) & 7;
		TextColor(attribute & 15);
		Write(new string(' ', displayLength) + $"\x1b[{displayLength}D" + Shown(text.ToString()));
		while (true)
		{
			char? key = ReadKey();
			if (key == null || key == '\x1b')
			{
				return null;
			}
			if (key == '\r')
			{
				return text.ToString();
			}
			if ((key == '\b' || key == '\x7f') && text.Length > 0)
			{
				text.Length--;
				Write("\b \b");
			}
			else if (allowed.IndexOf(key.Value) >= 0 && text.Length < maxLength)
			{
				text.Append(key.Value);
				Write(Shown(key.Value.ToString()));
			}
		}
	}

	/// <summary>
	/// Shows the MORE prompt at the cursor, waits for a key, then erases the prompt.
	/// </summary>
	public static void More()
	{
		int fore = _fore;
		int back = _back;
		Write("\x1b[s");
		int length;
		if (_emulation == DoorEmulationType.ANSI)
		{
			WritePipeColours(MOREPrompt.ANSI);
			length = MOREPrompt.ANSILength;
		}
		else
		{
			Write(MOREPrompt.ASCII);
			length = MOREPrompt.ASCII.Length;
		}
		ReadKey();
		_back = back;
		TextColor(fore);
		Write("\x1b[u" + new string(' ', length) + "\x1b[u");
	}

	#endregion
}

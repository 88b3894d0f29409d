/*
 * Drives the static Door through its public calls, while each test, as the caller, reads what
 * arrives at the other end of the connection or sends keys into it. Every test but the last opens
 * a DoorSession, whose disposal calls Door.Shutdown. The last test calls Startup itself, so it
 * shuts down in its finally.
 */
using EvroLio;

namespace Tests;

/// <summary>
/// The door's session with a caller, over a loopback telnet connection.
/// </summary>
public class DoorTests
{
	[Fact]
	public void CallerReceivesPositionsColoursAndCp437Bytes()
	{
		using var session = new DoorSession();
		Door.GotoXY(5, 3);
		Door.TextColor(Door.LightRed);
		Door.TextBackground(1);
		Door.Write("\u00DA\u00C4\u00BF \u2713");
		Door.WriteLn("!");

		// GotoXY sends row before column, and each colour call resends the whole attribute:
		// LightRed is bold 31 on 40, and background 1 is 44. Chars below U+0100 arrive as their
		// own byte, and ✓, which has no byte, arrives as '?'.
		Assert.Equal("\x1b[3;5H\x1b[0;1;31;40m\x1b[0;1;31;44m\u00DA\u00C4\u00BF ?!\r\n", session.ReceiveQuiet());
	}

	[Fact]
	public void TelnetCommandsInTheInputAreNeverKeys()
	{
		using var session = new DoorSession();
		// IAC DO ECHO, a key, a subnegotiation (terminal type), IAC IAC, CR LF and CR NUL.
		session.Send(255, 253, 1, (byte)'a', 255, 250, 24, 0, (byte)'x', (byte)'t', 255, 240, (byte)'b', 255, 255, 13, 10, 13, 0, (byte)'c');

		// Negotiation and subnegotiation are dropped, IAC IAC becomes one 0xFF key, and both CR LF
		// and CR NUL become a single '\r', so the 20 bytes make exactly six keys.
		var keys = new List<char?>();
		for (int i = 0; i < 6; i++)
		{
			keys.Add(Door.ReadKey());
		}
		Assert.Equal(new char?[] { 'a', 'b', '\xff', '\r', '\r', 'c' }, keys);
		Assert.False(Door.KeyPressed());
	}

	[Fact]
	public void TextBoxTakesMaskedCharactersUntilEnterAndGivesNullOnEscape()
	{
		using var session = new DoorSession();
		session.Send("1x2\b3\r");
		// 'x' fails the numeric mask and the backspace removes '2', which leaves "13".
		Assert.Equal("13", Door.TextBox("", CharacterMask.Numeric, '\0', 4, 4, 14));
		Assert.Equal("13", new TestScreen(session.ReceiveQuiet()).Row(1));

		session.Send("ab\x1b");
		Assert.Null(Door.TextBox("", CharacterMask.Alpha, '*', 4, 4, 14));
		Assert.Equal("**", new TestScreen(session.ReceiveQuiet()).Row(1).Trim());

		// The file name masks take none of the characters that their comments exclude.
		session.Send("a\\:*b\r");
		Assert.Equal("ab", Door.TextBox("", CharacterMask.FileName, '\0', 8, 8, 14));
		session.Send("a\\:?\r");
		Assert.Equal("a?", Door.TextBox("", CharacterMask.FileNameWithWildcard, '\0', 8, 8, 14));
	}

	[Fact]
	public async Task MoreShowsThenErasesItsPrompt()
	{
		using var session = new DoorSession();
		string ansi = Door.MOREPrompt.ANSI;
		int length = Door.MOREPrompt.ANSILength;
		Door.MOREPrompt.ANSI = "|00 |4F Press Any Key ";
		Door.MOREPrompt.ANSILength = 17;
		try
		{
			Door.GotoXY(1, 2);
			// More blocks until a key arrives, so it runs on the pool while the test reads the
			// prompt.
			var more = Task.Run(Door.More);
			string shown = session.ReceiveUntil("Key ");
			Assert.Contains("\x1b[0;30;40m \x1b[0;1;37;41m Press Any Key ", shown);
			Assert.Equal("  Press Any Key", new TestScreen(shown).Row(2));

			session.Send("x");
			await more.WaitAsync(TimeSpan.FromSeconds(5));
			Assert.Equal("", new TestScreen(shown + session.ReceiveQuiet()).Row(2));
		}
		finally
		{
			Door.MOREPrompt.ANSI = ansi;
			Door.MOREPrompt.ANSILength = length;
		}
	}

	[Fact]
	public void HangUpRaisesOnHangUpAndReadKeyGivesNull()
	{
		using var session = new DoorSession();
		var hungUp = new ManualResetEventSlim();
		EventHandler handler = (s, e) => hungUp.Set();
		Door.OnHangUp += handler;
		try
		{
			session.Caller.Close();
			// Closing the caller's end makes ReadKey give null, and by the time it returns
			// OnHangUp has been raised.
			Assert.Null(Door.ReadKey());
			Assert.True(hungUp.IsSet);
		}
		finally
		{
			Door.OnHangUp -= handler;
		}
	}

	[Fact]
	public void StartupRaisesOnClpForUnknownParametersAndLogsInLocally()
	{
		var seen = new List<string>();
		EventHandler<CommandLineParameterEventArgs> handler = (s, e) => seen.Add($"{e.Key}={e.Value}");
		Door.OnCLP += handler;
		try
		{
			Door.Startup(new[] { "-L", "-Nnode7" });
			Assert.True(Door.LocalLogin);
			Assert.Null(Door.ConnectionStream);
			Assert.Equal(new[] { "N=node7" }, seen);
		}
		finally
		{
			Door.OnCLP -= handler;
			Door.Shutdown();
		}
	}
}

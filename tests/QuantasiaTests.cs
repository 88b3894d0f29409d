namespace Tests;

/// <summary>
/// QuantasiaWin as a caller meets it: the real program, started by the BBS stand-in and driven
/// over its telnet connection, its services played by the AI stand-in.
/// </summary>
public class QuantasiaTests
{
	[Fact]
	public void ChatTurnShowsTheAnswerWrappedAndSendsTheWholeConversation()
	{
		using var run = new QuantasiaRun();
		run.Menu();
		run.Send("1\r");
		run.WaitFor("Chat with Alpha (alpha-model)");
		run.Send("one two three four five six seven eight nine ten eleven twelve thirteen\r");

		TestScreen screen = run.WaitFor("three two one");
		Assert.Equal("Alpha: alpha-model turn 1, 13 words: thirteen twelve eleven ten nine eight", screen.Row(4));
		Assert.Equal("seven six five four three two one", screen.Row(5));

		// The second request holds the first line and answer too: the service counts two turns.
		run.Send("again\r");
		run.WaitFor("Alpha: alpha-model turn 2, 1 words: again");
		// An empty line leaves the chat and brings back the main menu.
		run.Send("\r");
		run.WaitFor("Make your selection:");
	}

	[Fact]
	public void UnregisteredCopyRefusesServiceFourAndALowAccessCallerHasNoSysopEditor()
	{
		// Access 10 is too low for the sysop editor. The unregistered notice is shown before the
		// menu.
		using var run = new QuantasiaRun(access: 10);
		run.WaitFor("UNREGISTERED: limited to three services");
		string menu = QuantasiaRun.Rows(run.Menu());
		Assert.Contains("3) Gamma (gamma-model)", menu);
		Assert.DoesNotContain("Delta", menu);
		Assert.DoesNotContain("Sysop editor", menu);

		// 4 and S are read and passed over: the next choice, service 1, is what opens.
		run.Send("4\rS\r1\r");
		run.WaitFor("Chat with Alpha");
		// Received is checked rather than one screen, so Delta or the editor must not have
		// appeared anywhere in the session.
		Assert.DoesNotContain("Delta", run.Received);
		Assert.DoesNotContain("Sysop editor", run.Received);
	}

	[Fact]
	public void BotToBotExchangeShowsBothSidesUntilQ()
	{
		using var run = new QuantasiaRun();
		run.Menu();
		run.Send("L\r");
		run.WaitFor("First bot:");
		// Three lines at once: the first bot, the second bot and the opening line.
		run.Send("1\r2\rgood morning\r");

		// Each bot is sent the other's reply without its speaker name. Beta's 7 words are Alpha's
		// "alpha-model turn 1, 2 words: morning good" reversed. Alpha's second turn then counts
		// Beta's 12 words, so waiting for it proves both first turns are on screen.
		TestScreen screen = run.WaitFor("Alpha: alpha-model turn 2, 12 words:");
		Assert.Equal("Alpha: alpha-model turn 1, 2 words: morning good", screen.Row(3));
		Assert.Equal("Beta: beta-model turn 1, 7 words: good morning words: 2 1, turn alpha-model", screen.Row(4));
		// Q alone, with no Enter, stops the exchange.
		run.Send("Q");
		run.WaitFor("Make your selection:");
	}

	[Fact]
	public void BotInfoShowsTheChosenServicesModelAndDescription()
	{
		using var run = new QuantasiaRun();
		run.Menu();
		run.Send("B\r");
		run.WaitFor("Service number or Q:");
		run.Send("2\r");

		string info = QuantasiaRun.Rows(run.WaitFor("Press Any Key"));
		Assert.Contains("Model:       beta-model", info);
		Assert.Contains("Description: Beta knows things.", info);
		// The space answers the key prompt, then Q and Enter leave the service prompt.
		run.Send(" Q\r");
		run.WaitFor("Make your selection:");
	}

	[Fact]
	public void SysopEditorsChangeReachesTheTomlFileAndTheMenu()
	{
		using var run = new QuantasiaRun();
		run.Menu();
		run.Send("S\r");
		run.WaitFor("Sysop editor:");
		run.Send("2\r");
		run.WaitFor("E) switch on/off");
		run.Send("M\r");
		run.WaitFor("New model:");
		// One backspace for each character of the old model name clears the field before the new
		// name is typed.
		run.Send(new string('\b', "beta-model".Length) + "beta-two\r");
		run.WaitFor("Model:   beta-two");

		string toml = File.ReadAllText(run.TomlPath);
		Assert.Contains("beta-two", toml);
		Assert.DoesNotContain("beta-model", toml);
		// The first Q leaves the service's entry and the second leaves the editor, so the menu is
		// redrawn with the new model.
		run.Send("Q\rQ\r");
		Assert.Contains("2) Beta (beta-two)", QuantasiaRun.Rows(run.WaitFor("Make your selection:")));
	}

	[Fact]
	public void TerminalAnsweringTheSixelProbeIsNamedOnTheIntro()
	{
		using var run = new QuantasiaRun(sixel: true);
		run.WaitForSent("\x1b[4c");
		// The reply is sent only once the door's probe has arrived.
		run.Send("\x1b[?62;4c");

		run.WaitFor("Sixel graphics: ICYTERM");
	}

	[Fact]
	public void ServiceDownShowsTheErrorAndTheChatThenTheMenuGoOn()
	{
		using var run = new QuantasiaRun(aiUp: false);
		run.Menu();
		run.Send("1\r");
		run.WaitFor("Chat with Alpha");
		run.Send("anyone there\r");

		run.WaitFor("Alpha failed: Connection refused");
		run.Send("\r");
		run.WaitFor("Make your selection:");
	}

	[Fact]
	public void CallerIsWarnedOfTimeAndHangingUpEndsTheDoor()
	{
		using var run = new QuantasiaRun(minutes: 1);
		// With one minute given, the warning is on row 25 before the menu is even reached.
		Assert.Equal("You have less than one minute left.", run.WaitFor("less than one minute").Row(25));
		run.Menu();

		// HangUp is true once the door has ended, and the log records the cause.
		Assert.True(run.HangUp());
		Assert.Contains("[Info] Caller hung up", File.ReadAllText(Path.Combine(run.Folder, "QuantasiaWin.log")));
	}

	[Fact]
	public void QuitSaysGoodbyeEndsTheDoorAndLogsBesideTheProgram()
	{
		using var run = new QuantasiaRun(doorArgs: "-Xyz");
		run.Menu();
		run.Send("Q\r");

		run.WaitFor("Thank you for using QuantasiaWin. Goodbye!");
		Assert.True(run.WaitClosed());
		string log = File.ReadAllText(Path.Combine(run.Folder, "QuantasiaWin.log"));
		// The unknown argument does not stop the door. It is logged as a timestamped warning in
		// the log beside the program.
		Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \[Warning\] Unknown parameter -Xyz", log);
		Assert.Contains("[Info] Caller left the door", log);
	}
}

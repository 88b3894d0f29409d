using EvroLio;
using QuantasiaWin.Methods;
using QuantasiaWin.Models;
using QuantasiaWin.Utils;

namespace QuantasiaWin;
internal partial class Program
{
    #region - Settings -
    /// <summary>
    /// The product that registration keys are made for, with the BBS name.
    /// </summary>
    private const string ProductName = "QuantasiaWin";

    /// <summary>
    /// The program's own secret: 32 bytes, the AES key of the registration check.
    /// </summary>
    private const string ProgramSecret = "QuantasiaWin-Door-Secret-2024-AI";

    private static readonly object LogLock = new object();
    private static bool _isWindows;
    private static Config _config;
    private static Config _filteredConfig;
    private static bool _enableSixel;
    private static bool _sixelSupport;
    private static bool _isRegistered;
    private static string _icyTermResponse = string.Empty;
    private static string _syncTermResponse = string.Empty;
    private static string _terminalName = string.Empty;

    /// <summary>
    /// The next row that NextRow writes on.
    /// </summary>
    private static int _row;
    #endregion

    #region - Registration -
    /// <summary>
    /// Sets _isRegistered when the config's registration key is the one made for this product and
    /// the config's BBS name.
    /// </summary>
    private static void CheckRegistration()
    {
        (byte[] key, byte[] iv) = EncryptionHelper.GenerateIV(ProgramSecret);
        string validKey = RegistrationKeyGenerator.GenerateAndEncryptKey(ProductName, _config.BbsName ?? string.Empty, key, iv);
        FeatureUnlocker unlocker = new FeatureUnlocker(validKey, key, iv);
        _isRegistered = unlocker.CheckKeyAndUnlock(_config.RegistrationKey ?? string.Empty);
        LORLEDORLog.Log(LogLevel.Info, _isRegistered ? $"Registered to {_config.BbsName}" : "Unregistered");
    }

    /// <summary>
    /// How many of the enabled services the caller may pick: three at most when unregistered.
    /// </summary>
    private static int SelectableCount()
    {
        int count = _filteredConfig.Services?.Count ?? 0;
        return _isRegistered ? count : Math.Min(count, 3);
    }

    /// <summary>
    /// Whether the menu's S opens the sysop editor for this caller, as ProgramLoop decides it.
    /// </summary>
    private static bool SysopAllowed()
    {
        return _filteredConfig.SysopEditor && (Door.LocalLogin || Door.DropInfo.Access >= _filteredConfig.SysopLevel);
    }
    #endregion

    #region - Screens -
    /// <summary>
    /// The title screen: the program, its registration and a Sixel terminal found by the probe;
    /// waits for a key.
    /// </summary>
    private static async Task Intro()
    {
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.TextColor(11);
        WriteCentered(8, "Q U A N T A S I A W I N");
        Door.TextColor(7);
        WriteCentered(10, "AI chat for your BBS");
        if (_isRegistered)
        {
            Door.TextColor(Door.LightGreen);
            WriteCentered(13, $"Registered to {_config.BbsName}");
        }
        else
        {
            Door.TextColor(Door.LightRed);
            WriteCentered(13, "UNREGISTERED: limited to three services");
        }
        if (_enableSixel && _sixelSupport)
        {
            Door.TextColor(13);
            WriteCentered(15, $"Sixel graphics: {_terminalName}");
        }
        Door.TextColor(Door.White);
        WriteCentered(22, "Press any key to continue");
        Door.ReadKey();
    }

    /// <summary>
    /// The main menu, with the prompt's field at column 22, row 24 where ProgramLoop reads. First
    /// drawn with false, then with true each time a screen hands back.
    /// </summary>
    private static void MainMenu(bool redraw)
    {
        if (!redraw)
        {
            LORLEDORLog.Log(LogLevel.Info, $"Main menu: {SelectableCount()} services");
        }
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.TextColor(11);
        WriteCentered(1, "QuantasiaWin - AI Chat");
        _row = 3;
        ListServices(_filteredConfig.Services, SelectableCount());
        _row++;
        if (SysopAllowed())
        {
            MenuItem("S", "Sysop editor");
        }
        MenuItem("L", "Bot-to-bot chat");
        MenuItem("B", "Bot info");
        MenuItem("Q", "Quit");
        Door.GotoXY(1, 24);
        Door.TextColor(Door.White);
        Door.Write("Make your selection: ");
        Door.GotoXY(22, 24);
    }

    /// <summary>
    /// A chat with service n (from 1): each line the caller types goes with the conversation so
    /// far to the service, and its answer is shown. An empty line or Escape ends the chat.
    /// </summary>
    private static async Task LoadModel(int n)
    {
        Service service = _filteredConfig.Services[n - 1];
        List<ChatMessage> messages = new List<ChatMessage>();
        LORLEDORLog.Log(LogLevel.Info, $"Chat with {service.Name} ({service.Model})");
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.TextColor(11);
        Door.Write($"Chat with {service.Name} ({service.Model}): an empty line or Escape ends it.");
        _row = 3;
        while (true)
        {
            NextRow(false);
            Door.TextColor(Door.White);
            Door.Write("You: ");
            string text = Door.TextBox("", CharacterMask.All, '\0', 74, 74, 15);
            if (string.IsNullOrEmpty(text))
            {
                break;
            }
            messages.Add(new ChatMessage { Role = "user", Content = text });
            string answer = await Ask(service, messages, false);
            if (answer == null)
            {
                // The unanswered line is dropped, so that the next one follows the last answer.
                messages.RemoveAt(messages.Count - 1);
            }
            else
            {
                Door.TextColor(Door.LightGreen);
                ShowLines(WordWrap($"{service.Name}: {answer}", 79), false);
            }
            _row++;
        }
        MainMenu(true);
    }

    /// <summary>
    /// Two services talk: the first answers the caller's opening line, then each answer goes to
    /// the other service in turn, until the caller presses Q.
    /// </summary>
    private static async Task ListServicesForBot2BotChat()
    {
        int count = SelectableCount();
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.TextColor(11);
        Door.Write("Bot-to-bot chat: pick two services and give the first an opening line.");
        _row = 3;
        ListServices(_filteredConfig.Services, count);
        _row++;
        Service first = PickService("First bot: ", count);
        Service second = first == null ? null : PickService("Second bot: ", count);
        string opening = null;
        if (second != null)
        {
            NextRow(false);
            Door.TextColor(Door.White);
            Door.Write("Opening line: ");
            opening = Door.TextBox("", CharacterMask.All, '\0', 65, 65, 15);
        }
        if (!string.IsNullOrEmpty(opening))
        {
            LORLEDORLog.Log(LogLevel.Info, $"Bot-to-bot chat: {first.Name} and {second.Name}");
            Door.ClrScr();
            Door.TextColor(11);
            Door.Write($"{first.Name} and {second.Name} talk: press Q to stop.");
            _row = 3;
            List<ChatMessage> speaking = new List<ChatMessage> { new ChatMessage { Role = "user", Content = opening } };
            List<ChatMessage> listening = new List<ChatMessage>();
            bool firstSpeaks = true;
            bool going = true;
            while (going)
            {
                Service speaker = firstSpeaks ? first : second;
                string answer = await Ask(speaker, speaking, true);
                if (answer == null)
                {
                    Door.GotoXY(1, 24);
                    Door.More();
                    break;
                }
                Door.TextColor(firstSpeaks ? Door.LightGreen : Door.Yellow);
                going = ShowLines(WordWrap($"{speaker.Name}: {answer}", 79), true);
                listening.Add(new ChatMessage { Role = "user", Content = answer });
                (speaking, listening) = (listening, speaking);
                firstSpeaks = !firstSpeaks;
                if (going && Door.KeyPressed() && char.ToUpper(Door.ReadKey() ?? 'Q') == 'Q')
                {
                    going = false;
                }
            }
        }
        MainMenu(true);
    }

    /// <summary>
    /// Lists the services; a number shows that one's name, model, address and description, Q
    /// returns.
    /// </summary>
    private static async Task BotInfoLoop()
    {
        int count = SelectableCount();
        while (true)
        {
            Door.TextBackground(Door.Black);
            Door.ClrScr();
            Door.TextColor(11);
            Door.Write("Bot info: pick a service, or Q to return.");
            _row = 3;
            ListServices(_filteredConfig.Services, count);
            _row++;
            string choice = Prompt("Service number or Q: ", CharacterMask.Numeric + "Qq", 2);
            if (choice == null || choice.ToUpper() == "Q")
            {
                break;
            }
            if (int.TryParse(choice, out int n) && n >= 1 && n <= count)
            {
                Service service = _filteredConfig.Services[n - 1];
                _row++;
                Door.TextColor(7);
                ShowLines(new[] { $"Name:        {service.Name}", $"Model:       {service.Model}", $"Address:     {service.Url}" }, false);
                ShowLines(WordWrap($"Description: {service.Description}", 79), false);
                Door.GotoXY(1, 24);
                Door.More();
            }
        }
        MainMenu(true);
    }

    /// <summary>
    /// The sysop editor: lists all services in the config file, disabled ones too; the sysop
    /// picks one to change.
    /// </summary>
    private static async Task SysopLoop()
    {
        while (true)
        {
            List<Service> services = _config.Services ?? new List<Service>();
            Door.TextBackground(Door.Black);
            Door.ClrScr();
            Door.TextColor(11);
            Door.Write("Sysop editor: the services in " + Path.GetFileName(TomlUtils.ConfigPath));
            _row = 3;
            Door.TextColor(7);
            ShowLines(services.Select((s, i) => Fit($"{i + 1,2}) [{(s.Enabled ? "on " : "off")}] {s.Name} ({s.Model}) {s.Url}")), false);
            _row++;
            string choice = Prompt("Service number or Q: ", CharacterMask.Numeric + "Qq", 2);
            if (choice == null || choice.ToUpper() == "Q")
            {
                break;
            }
            if (int.TryParse(choice, out int n) && n >= 1 && n <= services.Count)
            {
                EditService(n - 1);
            }
        }
        MainMenu(true);
    }

    /// <summary>
    /// Changes one service of the config file: switches it on or off or changes its name, model,
    /// url or key; each change is saved and the config read again.
    /// </summary>
    private static void EditService(int index)
    {
        while (true)
        {
            Service service = _config.Services[index];
            Door.ClrScr();
            Door.TextColor(11);
            Door.Write($"Sysop editor: service {index + 1}");
            _row = 3;
            Door.TextColor(7);
            ShowLines(new[]
            {
                Fit($"Name:    {service.Name}"),
                Fit($"Model:   {service.Model}"),
                Fit($"Url:     {service.Url}"),
                $"Key:     {(string.IsNullOrEmpty(service.ApiKey) ? "not set" : "set")}",
                $"Enabled: {(service.Enabled ? "on" : "off")}",
                "",
                "E) switch on/off  N) name  M) model  U) url  K) key  Q) back"
            }, false);
            _row++;
            string choice = Prompt("Choice: ", "EeNnMmUuKkQq", 1);
            switch (choice?.ToUpper())
            {
                case "E":
                    service.Enabled = !service.Enabled;
                    break;
                case "N":
                    service.Name = Prompt("New name: ", CharacterMask.All, 60, service.Name) ?? service.Name;
                    break;
                case "M":
                    service.Model = Prompt("New model: ", CharacterMask.All, 60, service.Model) ?? service.Model;
                    break;
                case "U":
                    service.Url = Prompt("New url: ", CharacterMask.All, 60, service.Url) ?? service.Url;
                    break;
                case "K":
                    service.ApiKey = Prompt("New key: ", CharacterMask.All, 60, service.ApiKey, '*') ?? service.ApiKey;
                    break;
                case "Q":
                case null:
                    return;
                default:
                    continue;
            }
            TomlUtils.SaveConfig(_config);
            _config = TomlUtils.GetConfig();
            _filteredConfig = TomlUtils.GetFilteredConfig();
            LORLEDORLog.Log(LogLevel.Info, $"Sysop changed service {index + 1} ({choice.ToUpper()})");
        }
    }

    /// <summary>
    /// The goodbye screen.
    /// </summary>
    private static void ExitDoor()
    {
        LORLEDORLog.Log(LogLevel.Info, "Caller left the door");
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.TextColor(11);
        WriteCentered(11, "Thank you for using QuantasiaWin. Goodbye!");
        Door.TextColor(7);
        Door.GotoXY(1, 13);
    }
    #endregion

    #region - Helpers -
    /// <summary>
    /// Sends the conversation to the service and adds its answer to it. Returns the answer, or
    /// null after showing why the request failed.
    /// </summary>
    private static async Task<string> Ask(Service service, List<ChatMessage> messages, bool canStop)
    {
        try
        {
            string answer = await ChatCompletion.SendAsync(_client, service, messages);
            messages.Add(new ChatMessage { Role = "assistant", Content = answer });
            return answer;
        }
        catch (Exception ex)
        {
            LORLEDORLog.Log(LogLevel.Error, $"{service.Name}: {ex.Message}");
            Door.TextColor(Door.LightRed);
            ShowLines(WordWrap($"{service.Name} failed: {ex.Message}", 79), canStop);
            return null;
        }
    }

    /// <summary>
    /// Lists the first count services, numbered from 1, from _row down.
    /// </summary>
    private static void ListServices(List<Service> services, int count)
    {
        for (int i = 0; i < count; i++)
        {
            NextRow(false);
            Door.TextColor(Door.Yellow);
            Door.Write($" {i + 1,2}");
            Door.TextColor(7);
            Door.Write(Fit($") {services[i].Name} ({services[i].Model})", 75));
        }
    }

    private static void MenuItem(string key, string text)
    {
        NextRow(false);
        Door.TextColor(Door.Yellow);
        Door.Write($"  {key}");
        Door.TextColor(7);
        Door.Write($") {text}");
    }

    /// <summary>
    /// Asks for a service number on the next row; null unless it is one of the first count.
    /// </summary>
    private static Service PickService(string label, int count)
    {
        string choice = Prompt(label, CharacterMask.Numeric, 2);
        return int.TryParse(choice, out int n) && n >= 1 && n <= count ? _filteredConfig.Services[n - 1] : null;
    }

    /// <summary>
    /// A label and a field on the next row; the field's text, or null on Escape.
    /// </summary>
    private static string Prompt(string label, string allowed, int length, string value = "", char passwordChar = '\0')
    {
        NextRow(false);
        Door.TextColor(Door.White);
        Door.Write(label);
        return Door.TextBox(value ?? string.Empty, allowed, passwordChar, length, length, 15);
    }

    /// <summary>
    /// Moves to the start of row _row and counts it. Past row 22 the screen is full: it waits at
    /// row 24 (Door.More, or where canStop a prompt on which Q stops), then starts anew at the
    /// top. False when the caller stopped.
    /// </summary>
    private static bool NextRow(bool canStop)
    {
        if (_row > 22)
        {
            Door.GotoXY(1, 24);
            if (canStop)
            {
                Door.TextColor(Door.White);
                Door.Write("Press Q to stop, any other key to go on");
                char? key = Door.ReadKey();
                if (key == null || char.ToUpper(key.Value) == 'Q')
                {
                    return false;
                }
            }
            else
            {
                Door.More();
            }
            Door.ClrScr();
            _row = 1;
        }
        Door.GotoXY(1, _row++);
        return true;
    }

    /// <summary>
    /// Writes each line on the next row. False when the caller stopped at a full screen.
    /// </summary>
    private static bool ShowLines(IEnumerable<string> lines, bool canStop)
    {
        foreach (string line in lines)
        {
            if (!NextRow(canStop))
            {
                return false;
            }
            Door.Write(line);
        }
        return true;
    }

    /// <summary>
    /// Breaks text into lines of at most width columns, between words where it can.
    /// </summary>
    private static List<string> WordWrap(string text, int width)
    {
        List<string> lines = new List<string>();
        foreach (string paragraph in text.Replace("\r", string.Empty).Split('\n'))
        {
            string line = string.Empty;
            foreach (string part in paragraph.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string word = part;
                while (word.Length > width)
                {
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                        line = string.Empty;
                    }
                    lines.Add(word.Substring(0, width));
                    word = word.Substring(width);
                }
                if (line.Length == 0)
                {
                    line = word;
                }
                else if (line.Length + 1 + word.Length <= width)
                {
                    line += " " + word;
                }
                else
                {
                    lines.Add(line);
                    line = word;
                }
            }
            lines.Add(line);
        }
        return lines;
    }

    /// <summary>
    /// Cuts text to the width.
    /// </summary>
    private static string Fit(string text, int width = 79)
    {
        return text.Length > width ? text.Substring(0, width) : text;
    }

    private static void WriteCentered(int row, string text)
    {
        Door.GotoXY(Math.Max(1, (80 - text.Length) / 2 + 1), row);
        Door.Write(text);
    }
    #endregion

    #region - Events -
    /// <summary>
    /// Appends each log entry, with its time and level, to the log file beside the program.
    /// </summary>
    private static void LORLEDORLog_Handler(object sender, LogEventArgs e)
    {
        lock (LogLock)
        {
            File.AppendAllText(Path.Combine(ProcessUtils.StartupPath, "QuantasiaWin.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{e.Level}] {e.Message}{Environment.NewLine}");
        }
    }

    private static void Door_OnHangUp(object sender, EventArgs e)
    {
        LORLEDORLog.Log(LogLevel.Info, "Caller hung up, the door ends");
        Environment.Exit(0);
    }

    private static void Door_OnTimeOut(object sender, EventArgs e)
    {
        LORLEDORLog.Log(LogLevel.Info, "Caller idle too long, the door ends");
        EndSession("You have been idle too long. Goodbye!");
    }

    private static void Door_OnTimeUp(object sender, EventArgs e)
    {
        LORLEDORLog.Log(LogLevel.Info, "Caller's time is up, the door ends");
        EndSession("Your time is up. Goodbye!");
    }

    /// <summary>
    /// Door raises it once, when less than a minute is left: a note on row 25.
    /// </summary>
    private static void Door_OnTimeUpWarning(object sender, EventArgs e)
    {
        Door.Write("\x1b[s");
        Door.GotoXY(1, 25);
        Door.Write("You have less than one minute left.");
        Door.Write("\x1b[u");
    }

    /// <summary>
    /// Logs a parameter the program does not know: it takes none of its own.
    /// </summary>
    private static void Door_OnCLP(object sender, CommandLineParameterEventArgs e)
    {
        LORLEDORLog.Log(LogLevel.Warning, $"Unknown parameter -{e.Key}{e.Value}");
    }

    /// <summary>
    /// Tells the caller why the door closes, shuts it and ends the process.
    /// </summary>
    private static void EndSession(string reason)
    {
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.TextColor(Door.LightRed);
        Door.WriteLn(reason);
        Door.Shutdown();
        Environment.Exit(0);
    }
    #endregion
}

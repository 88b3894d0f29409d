/*
 * Starts a door program and runs its menu until the user quits. Main hooks the door's events,
 * starts the door and loads the TOML config. It then checks registration, builds the shared HTTP
 * client and, if the config asks for it, probes the terminal for Sixel support. It shows the intro
 * and then hands control to ProgramLoop. ProgramLoop reads commands and sends them to the chat,
 * sysop, bot-to-bot and bot-info screens. Startup and menu errors are appended to ex.log, and the
 * user must press E to leave.
 */
using EvroLio;
using System.Runtime.InteropServices;
using System.Net.Http.Headers;
using System.Text.Unicode;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Timers;
using System.Linq;
using Tomlyn;
using Tomlyn.Model;
using QuantasiaWin.Models;
using QuantasiaWin.Utils;
using QuantasiaWin.Methods;

namespace QuantasiaWin;
internal partial class Program
{
    #region - Variables -
    private static TStatusBar Status;
    private static string _language = string.Empty;
    private static System.Timers.Timer aTimer;
    /// <summary>
    /// Shared HTTP client, created once in Main after the filtered config is loaded, because its
    /// timeout comes from ApiTimeout.
    /// </summary>
    private static HttpClient _client;
    #endregion

    #region - Begin Main -
    static async Task Main(string[] args)
    {
        try
        {

            _isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

            LORLEDORLog.Handler += LORLEDORLog_Handler;

            Door.ConsoleEncoding("IBM");

            // The MORE prompt has an ANSI form with colour codes and a plain ASCII form. The ANSI
            // length is set separately from its string.
            Door.MOREPrompt.ANSI = "|00 |4F                          Press Any Key To Continue                           ";
            Door.MOREPrompt.ANSILength = 79;
            Door.MOREPrompt.ASCII = "                           Press Any Key To Continue                           ";
            Door.OnCLP += Door_OnCLP;
            Door.OnHangUp += Door_OnHangUp;
            Door.OnTimeOut += Door_OnTimeOut;
            Door.OnTimeUp += Door_OnTimeUp;
            Door.OnTimeUpWarning += Door_OnTimeUpWarning;

            // Startup runs before the config is read.
            Door.Startup();

            _config = TomlUtils.GetConfig();
            _filteredConfig = TomlUtils.GetFilteredConfig();

            CheckRegistration();

            // If ApiTimeout is zero or negative, TimeSpan.FromSeconds gives a value that
            // HttpClient rejects, so the main catch handles it.
            _client = new HttpClient { Timeout = TimeSpan.FromSeconds(_filteredConfig.ApiTimeout) };

            // The probe runs whenever Sixel is enabled, but its result is kept only for remote
            // callers. A local login leaves _sixelSupport unchanged even though _enableSixel is
            // true.
            if (_config.EnableSixel)
            {
                _enableSixel = true;
                var sixelTest = SixelSupport();

                if (Door.LocalLogin == false)
                {
                    _sixelSupport = sixelTest;
                }
            }
            await Intro();

            await ProgramLoop();

        }
        catch (Exception ex)
        {
            // Errors from startup or Intro end up here, so Door.Shutdown in ProgramLoop's finally
            // block is never reached for them.
            Door.ClrScr();
            Door.GotoXY(1, 1);
            File.AppendAllText("ex.log", ex.ToString() + Environment.NewLine);
            Door.Write("MAIN ERROR: " + ex.Message);
            Door.WriteLn("");
            Door.WriteLn("Fatal Error, to continue, hit (E)xit.");
            char? key;
            do
            {
                key = Door.ReadKey();
            } while (key != 'E' && key != 'e');
            return;
        }




    }

    /// <summary>
    /// Errors inside the menu loop are logged by the inner catch. The outer try exists so that
    /// Door.Shutdown runs after both a normal quit and a logged error.
    /// </summary>
    static async Task ProgramLoop()
    {
        try
        {
            MainMenu(false);

            try
            {

                bool exitDoor = false;
                do
                {
                    string s = Door.TextBox("", CharacterMask.All, '\0', 2, 2, 14);
                    // A null from the text box is skipped and the prompt is read again.
                    if (s != null)
                    {
                        s = s.ToUpper();
                        int result = 0;
                        // A number picks a service. For example, with 5 services and no
                        // registration maxCount is 3, so entering 4 clears the field and prompts
                        // again, while entering 2 becomes CHAT and LoadModel gets 2.
                        if (int.TryParse(s, out result))
                        {
                            // A missing Services list counts as zero, so every number is rejected.
                            int maxCount = _filteredConfig.Services?.Count ?? 0;

                            if (!_isRegistered)
                            {
                                maxCount = Math.Min(maxCount, 3);
                            }

                            if (result >= 1 && result <= maxCount)
                            {
                                s = "CHAT";
                            }
                            else
                            {
                                Door.GotoXY(22, 24);
                                Door.Write(new string(' ', 2));
                                Door.GotoXY(22, 24);
                                continue;
                            }
                        }

                        switch (s)
                        {
                            case "CHAT":
                                await LoadModel(result);
                                break;
                            case "S":
                                // Remote callers need an access level of at least SysopLevel, and
                                // local logins skip that check. Either way, the sysop editor must
                                // be enabled in the config.
                                if (!_filteredConfig.SysopEditor || (Door.LocalLogin == false && Door.DropInfo.Access < _filteredConfig.SysopLevel))
                                {
                                    break;
                                }

                                await SysopLoop();
                                break;
                            case "L":
                                await ListServicesForBot2BotChat();
                                break;
                            case "B":
                                await BotInfoLoop();
                                break;
                            case "Q":
                                exitDoor = true;
                                break;
                            default:
                                break;
                        }
                        // After any command, the two-column input field at row 24, column 22 is
                        // blanked and the cursor is parked there for the next entry.
                        Door.GotoXY(22, 24);
                        Door.Write(new string(' ', 2));
                        Door.GotoXY(22, 24);
                    }
                } while (!exitDoor);

                ExitDoor();

                return;
            }
            catch (Exception ex)
            {
                Door.ClrScr();
                Door.GotoXY(1, 1);
                File.AppendAllText("ex.log", ex.ToString() + Environment.NewLine);
                Door.Write("MAIN ERROR: " + ex.Message);
                Door.WriteLn("");
                Door.WriteLn("Fatal Error, to continue, hit (E)xit.");
                char? key;
                do
                {
                    key = Door.ReadKey();
                } while (key != 'E' && key != 'e');
                return;
            }
        }
        finally
        {
            // Runs on every exit from ProgramLoop, including a return from the inner catch.
            Door.Shutdown();
        }
    }

    #endregion

    #region - Sixel -
    /// <summary>
    /// Sends a query escape sequence, waits 50 ms, and then polls input 50 times at 10 ms
    /// intervals, which is about half a second. It reads at most one character per poll. A reply
    /// counts as Sixel support if it ends in "c" and contains "4". The ICY Term query is tried
    /// first, and the Sync Term query is sent only if that one fails.
    /// </summary>
    private static bool SixelSupport()
    {
        Door.TextBackground(Door.Black);
        Door.ClrScr();
        Door.GotoXY(1, 1);
        Door.TextColor(Door.Yellow);
        Door.Write("Quantasia is checking your terminal software for Sixel support...");
        Thread.Sleep(1);

        Door.TextColor(Door.Black);
        Door.GotoXY(1, 2);

        // Check for ICY Term Sixel support
        Door.WriteSixel("\x1b[4c");
        Thread.Sleep(50); // small pause to allow terminal response
        // Slots where no key arrived stay null and join as nothing. A reply longer than 50
        // characters is cut short, so its final "c" is lost and the test fails.
        string[] result = new string[50]; // response up to 50 bytes
        for (int i = 0; i < 50; i++)
        {
            if (Door.KeyPressed())
            {
                char? keyboardChar = Door.ReadKey();
                if (keyboardChar.HasValue)
                {
                    result[i] = keyboardChar.ToString();
                }
            }
            Thread.Sleep(10);
        }
        _icyTermResponse = string.Join("", result);

        // icy = esc c 1 c esc [ 2 2 ; 1 ; 3 c 
        if (_icyTermResponse.EndsWith("c") && _icyTermResponse.Contains("4"))
        {
            // Clears any leftover reply characters so they are not read later as menu input.
            Door.ClearBuffers();
            _terminalName = "ICYTERM";
            return true;
        }

        // Check for Sync Term Sixel support
        Door.WriteSixel("\x1b[<0c");
        Thread.Sleep(50); // small pause to allow terminal response
        result = new string[50]; // response up to 50 bytes
        for (int i = 0; i < 50; i++)
        {
            if (Door.KeyPressed())
            {
                char? keyboardChar = Door.ReadKey();
                if (keyboardChar.HasValue)
                {
                    result[i] = keyboardChar.ToString();
                }
            }
            Thread.Sleep(10);
        }
        _syncTermResponse = string.Join("", result);
        if (_syncTermResponse.EndsWith("c") && _syncTermResponse.Contains("4"))
        {
            Door.ClearBuffers();
            _terminalName = "SYNCTERM";
            return true;
        }

        // Neither probe matched, so the unread reply characters are cleared before Sixel support
        // is reported as absent.
        Door.ClearBuffers();

        return false;
    }
    #endregion
}

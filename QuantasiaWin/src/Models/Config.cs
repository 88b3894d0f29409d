namespace QuantasiaWin.Models;

/// <summary>
/// The program's settings, as the TOML file beside it holds them.
/// </summary>
public class Config
{
    /// <summary>
    /// Whether Main asks the caller's terminal if it draws Sixel graphics.
    /// </summary>
    public bool EnableSixel { get; set; }

    /// <summary>
    /// Seconds that a request to a service may take.
    /// </summary>
    public int ApiTimeout { get; set; } = 60;

    /// <summary>
    /// Whether the menu's S opens the sysop editor.
    /// </summary>
    public bool SysopEditor { get; set; }

    /// <summary>
    /// The access level a remote caller needs for the sysop editor.
    /// </summary>
    public int SysopLevel { get; set; }

    /// <summary>
    /// The BBS that the registration key is made for.
    /// </summary>
    public string BbsName { get; set; } = string.Empty;

    public string RegistrationKey { get; set; } = string.Empty;

    public List<Service> Services { get; set; }
}

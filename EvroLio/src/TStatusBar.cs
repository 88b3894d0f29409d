namespace EvroLio;

/// <summary>
/// The door's status bar.
/// </summary>
public class TStatusBar
{
}

namespace EvroLio;

/// <summary>
/// The texts that Door.More shows. In ANSI, a '|' and two hex digits set the colour attribute
/// (high digit background, low digit foreground) and are not shown.
/// </summary>
public class TMOREPrompt
{
	public string ANSI { get; set; } = "|1F Press Any Key To Continue ";

	/// <summary>
	/// The visible width of the ANSI text.
	/// </summary>
	public int ANSILength { get; set; } = 29;

	public string ASCII { get; set; } = " Press Any Key To Continue ";
}

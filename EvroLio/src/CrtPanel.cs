namespace EvroLio;

/// <summary>
/// A panel drawn on the door's screen.
/// </summary>
public static class CrtPanel
{
	/// <summary>
	/// The line a panel's border is drawn with.
	/// </summary>
	public enum BorderStyle
	{
		Single
	}
}

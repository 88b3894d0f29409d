namespace EvroLio;

/// <summary>
/// Facts about the running program.
/// </summary>
public static class ProcessUtils
{
	/// <summary>
	/// The folder that holds the running program.
	/// </summary>
	public static string StartupPath => AppContext.BaseDirectory;
}

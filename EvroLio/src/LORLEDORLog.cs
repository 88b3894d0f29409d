namespace EvroLio;

/// <summary>
/// The library's log: each entry is handed to whoever listens on Handler.
/// </summary>
public static class LORLEDORLog
{
	/// <summary>
	/// Raised for each entry.
	/// </summary>
	public static event EventHandler<LogEventArgs> Handler;

	/// <summary>
	/// Hands one entry to the listeners.
	/// </summary>
	public static void Log(LogLevel level, string message)
	{
		Handler?.Invoke(null, new LogEventArgs(level, message));
	}
}

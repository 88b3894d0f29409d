namespace EvroLio;

/// <summary>
/// A command-line parameter that the door itself does not know: -X&lt;value&gt; gives Key X.
/// </summary>
public class CommandLineParameterEventArgs : EventArgs
{
	public CommandLineParameterEventArgs(char key, string value)
	{
		Key = key;
		Value = value;
	}

	public char Key { get; }

	public string Value { get; }
}

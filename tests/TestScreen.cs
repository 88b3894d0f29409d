using System.Text.RegularExpressions;

namespace Tests;

/// <summary>
/// A caller's 80 x 25 screen: plays what the door sent (text, cursor moves, erases) into cells,
/// ignoring colours, so that a test can read what stands where.
/// </summary>
public class TestScreen
{
	private readonly char[,] _cells = new char[26, 81];
	private int _row = 1;
	private int _column = 1;

	public TestScreen(string sent = "")
	{
		Clear();
		Play(sent);
	}

	/// <summary>
	/// The text of one row (1-based), without trailing spaces.
	/// </summary>
	public string Row(int row)
	{
		var chars = new char[80];
		for (int c = 1; c <= 80; c++)
		{
			chars[c - 1] = _cells[row, c];
		}
		return new string(chars).TrimEnd();
	}

	/// <summary>
	/// Characters from a cell to the right.
	/// </summary>
	public string At(int column, int row, int length) => Row(row).PadRight(80).Substring(column - 1, length);

	public void Play(string sent)
	{
		int saveRow = 1, saveColumn = 1;
		foreach (Match m in Regex.Matches(sent, @"\x1b\[([0-9;<?]*)([A-Za-z@])|\x1b[^\[]|[\s\S]"))
		{
			if (m.Groups[2].Success)
			{
				string[] args = m.Groups[1].Value.Split(';');
				int Arg(int i, int d) => i < args.Length && int.TryParse(args[i], out int v) ? v : d;
				switch (m.Groups[2].Value)
				{
					case "H": _row = Arg(0, 1); _column = Arg(1, 1); break;
					case "J": Clear(); break;
					case "K": for (int c = _column; c <= 80; c++) _cells[_row, c] = ' '; break;
					case "D": _column = Math.Max(1, _column - Arg(0, 1)); break;
					case "s": saveRow = _row; saveColumn = _column; break;
					case "u": _row = saveRow; _column = saveColumn; break;
				}
				continue;
			}
			char ch = m.Value[0];
			if (m.Value.Length > 1 || ch == '\x1b' || ch == '\xff')
			{
				continue;
			}
			switch (ch)
			{
				case '\r': _column = 1; break;
				case '\n': _row = Math.Min(25, _row + 1); break;
				case '\b': _column = Math.Max(1, _column - 1); break;
				default:
					if (_column > 80)
					{
						_column = 1;
						_row = Math.Min(25, _row + 1);
					}
					_cells[_row, _column++] = ch;
					break;
			}
		}
	}

	private void Clear()
	{
		for (int r = 0; r <= 25; r++)
		{
			for (int c = 0; c <= 80; c++)
			{
				_cells[r, c] = ' ';
			}
		}
	}
}

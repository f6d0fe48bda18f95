using System.Collections.Generic;


public static class Flag
{
	private static bool _parsed;

	private static readonly Dictionary<string, string> Flags = new Dictionary<string, string>();

	private static void Parse()
	{
		string[] commandLineArgs = System.Environment.GetCommandLineArgs();
		// Index 0 is the program path and is read like any other token.
		for (int i = 0; i < commandLineArgs.Length; i++)
		{
			string text = commandLineArgs[i];
			if (text.StartsWith("-"))
			{
				text = text.Substring(1);
				string value = "";
				// A following token that starts with "-" is the next switch, so a negative number
				// like "-5" is never taken as a value.
				if (i + 1 < commandLineArgs.Length && !commandLineArgs[i + 1].StartsWith("-"))
				{
					i++;
					value = commandLineArgs[i];
				}
				// A repeated switch keeps its last value; a switch with no value maps to "", which
				// GetIntFlag cannot parse.
				Flags[text] = value;
			}
		}
		_parsed = true;
	}

	public static bool HasFlag(string name)
	{
		if (!_parsed)
		{
			Parse();
		}
		return Flags.ContainsKey(name);
	}

	public static string GetFlag(string name, string deflt = null)
	{
		if (!_parsed)
		{
			Parse();
		}
		if (Flags.TryGetValue(name, out var value))
		{
			return value;
		}
		return deflt;
	}

	public static int GetIntFlag(string name, int deflt = 0)
	{
		if (!_parsed)
		{
			Parse();
		}
		if (Flags.TryGetValue(name, out var value) && int.TryParse(value, out var result))
		{
			return result;
		}
		return deflt;
	}

	public static void SetFlag(string name, string value = "")
	{
		if (!_parsed)
		{
			Parse();
		}
		Flags[name] = value;
	}
}

// Replacement for the maker's translation framework (not the original): translate[key] gives the
// text of the player's language from strings_<language>.txt ("key=text" lines) beside the game;
// English is the one shipped. A missing key gives the key itself.
using System;
using System.Collections.Generic;
using System.IO;

public static class TextManager
{
	public class Translations
	{
		Dictionary<string, string> texts;
		public string this[string key]
		{
			get
			{
				if (texts == null) texts = Load("en");
				string t;
				return texts.TryGetValue(key, out t) ? t : key;
			}
		}

		static Dictionary<string, string> Load(string language)
		{
			var d = new Dictionary<string, string>();
			var path = Path.Combine(AppContext.BaseDirectory, "strings_" + language + ".txt");
			foreach (var line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.StartsWith("#")) d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			return d;
		}
	}

	public static readonly Translations translate = new Translations();
}

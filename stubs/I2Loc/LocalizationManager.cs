// Stand-in for the I2 localization library (not the library itself): terms and languages from the project's src/Resources/I2Languages.csv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
	/// <summary>
	/// The languages and terms of Resources/I2Languages.csv (header: Term, then one column per
	/// language), read once. The first language is current until one is chosen.
	/// </summary>
	public static class LocalizationManager
	{
		private static List<string> Languages;
		private static Dictionary<string, string[]> Terms;
		private static int Current;

		public static string CurrentLanguage
		{
			get
			{
				Load();
				return Languages[Current];
			}
			set
			{
				Load();
				int index = Languages.IndexOf(value);
				if (index < 0)
				{
					UnityEngine.Debug.LogWarning("No language " + value + " in the terms; " + Languages[Current] + " stays.");
					return;
				}
				Current = index;
				// Every live, enabled Localize shows the new language.
				foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
				{
					if (localize.enabled)
					{
						localize.OnLocalize();
					}
				}
			}
		}

		public static List<string> GetAllLanguages()
		{
			Load();
			return new List<string>(Languages);
		}

		/// <summary>
		/// The term's text in the current language, or null when the term or its text is missing.
		/// </summary>
		internal static string GetTranslation(string term)
		{
			Load();
			string[] texts;
			if (term == null || !Terms.TryGetValue(term, out texts) || Current >= texts.Length || texts[Current] == string.Empty)
			{
				return null;
			}
			return texts[Current];
		}

		private static void Load()
		{
			if (Terms != null)
			{
				return;
			}
			List<List<string>> rows = ReadCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv")));
			Languages = rows[0].GetRange(1, rows[0].Count - 1);
			Terms = new Dictionary<string, string[]>();
			for (int i = 1; i < rows.Count; i++)
			{
				Terms[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
			}
		}

		/// <summary>
		/// RFC 4180: comma-separated fields, quoted fields may hold commas, line breaks and doubled quotes.
		/// </summary>
		private static List<List<string>> ReadCsv(string text)
		{
			List<List<string>> rows = new List<List<string>>();
			List<string> row = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c != '"')
					{
						field.Append(c);
					}
					else if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == ',')
				{
					row.Add(field.ToString());
					field.Clear();
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					row.Add(field.ToString());
					field.Clear();
					rows.Add(row);
					row = new List<string>();
				}
				else
				{
					field.Append(c);
				}
			}
			if (field.Length > 0 || row.Count > 0)
			{
				row.Add(field.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}

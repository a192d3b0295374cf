// Stand-in for the I2 localization library (I2.Loc): the units setting and the translation of a
// term from the project's terms file (Terms.csv: term, English text), copied beside the build.
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static Dictionary<string, string> terms;

		/// <summary>"Metric" unless set; "Imperial" turns the panel to feet and inches.</summary>
		public static string CurrentUnits { get; set; } = "Metric";

		/// <summary>The English text of the term, or null when the terms file does not hold it.</summary>
		public static string GetTranslation(string Term)
		{
			if (terms == null)
			{
				terms = new Dictionary<string, string>();
				foreach (string line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Terms.csv")))
				{
					int comma = line.IndexOf(',');
					if (comma > 0)
						terms[line.Substring(0, comma)] = line.Substring(comma + 1);
				}
			}
			return terms.TryGetValue(Term, out string text) ? text : null;
		}
	}
}

// Stand-in for the I2 localization library (not the library itself): terms looked up from code.

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>
		/// The term's text in the current language; an empty string when there is none, which the
		/// callers treat as "no such term" (numbered dialogue lines stop at the first empty one).
		/// The terms hold no right-to-left language, so fixForRightToLeft changes nothing.
		/// </summary>
		public static string Get(string term, bool fixForRightToLeft = true)
		{
			return LocalizationManager.GetTranslation(term) ?? string.Empty;
		}
	}
}

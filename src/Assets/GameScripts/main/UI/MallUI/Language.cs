/*
 * Pass-through text helpers: a key is returned as its own text, extra values and key arrays are
 * joined with spaces, and timer formats seconds.
 */
namespace TextLocalization
{
	public static class Language
	{
		public static string text(string key)
		{
			return key ?? string.Empty;
		}

		public static string text(string key, params object[] args)
		{
			string result = text(key);
			if (args != null)
			{
				foreach (object arg in args)
					result += " " + arg;
			}
			return result;
		}

		public static string text(string[] keys)
		{
			return string.Join(" ", keys);
		}

		public static string timer(int seconds)
		{
			if (seconds < 0)
				seconds = 0;
			// Hours are not padded: 3725 gives 1:02:05, and negatives give 0:00:00.
			return (seconds / 3600).ToString() + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
		}
	}
}

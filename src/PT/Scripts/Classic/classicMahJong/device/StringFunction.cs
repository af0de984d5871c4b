/*
 * Formats numbers for display in the invariant culture: rounded coin amounts with thousands
 * separators, signed changes, and full-width digit strings.
 */
using System;
using System.Globalization;
using System.Text;

public class StringFunction {
	public static string MjCoinString (double value) {
		// Math.Round rounds halves to even, so 2.5 gives "2" and 1234.6 gives "1,235".
		return Math.Round (value).ToString ("#,0", CultureInfo.InvariantCulture);
	}

	public static string MjStringChange (double value) {
		// The sign is chosen before rounding, so -0.3 gives "-0".
		if (value > 0) { return "+" + MjCoinString (value); }
		if (value < 0) { return "-" + MjCoinString (-value); }
		return "0";
	}

	public static string ChangeString (double value) {
		// Up to two decimals are kept: -1234.567 gives "-1,234.57".
		string s = Math.Abs (value).ToString ("#,0.##", CultureInfo.InvariantCulture);
		if (value > 0) { return "+" + s; }
		if (value < 0) { return "-" + s; }
		return "0";
	}

	public static string toFullWidthString (int value) {
		string s = value.ToString (CultureInfo.InvariantCulture);
		StringBuilder sb = new StringBuilder (s.Length);
		foreach (char ch in s) {
			if (ch >= '0' && ch <= '9') {
				// Each ASCII digit maps into the full-width block starting at '０', so -12 becomes
				// "－１２".
				sb.Append ((char)('０' + (ch - '0')));
			} else if (ch == '-') {
				sb.Append ('－');
			} else {
				sb.Append (ch);
			}
		}
		return sb.ToString ();
	}
}

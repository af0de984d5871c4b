// Stands in for NGUI's NGUIText: only StripSymbols, which drops NGUI's bracket markup codes.
public static class NGUIText {
	public static string StripSymbols(string text) {
		if (text == null) return null;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ) {
			if (text[i] == '[') {
				int len = SymbolLength(text, i);
				if (len > 0) {
					i += len;
					continue;
				}
			}
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	// Length of the markup code starting at index (0 when none): [rrggbb], [rrggbbaa], [aa], [-],
	// [b] [i] [u] [s] [c] [sub] [sup] and their [/..] ends, [url=...] and [/url].
	static int SymbolLength(string text, int index) {
		int close = text.IndexOf(']', index + 1);
		if (close < 0) return 0;
		string code = text.Substring(index + 1, close - index - 1);
		int len = code.Length + 2;
		switch (code) {
			case "-":
			case "b": case "i": case "u": case "s": case "c":
			case "/b": case "/i": case "/u": case "/s": case "/c":
			case "sub": case "sup": case "/sub": case "/sup":
			case "/url":
				return len;
		}
		if (code.StartsWith("url=")) return len;
		if ((code.Length == 6 || code.Length == 8 || code.Length == 2) && IsHex(code)) return len;
		return 0;
	}

	static bool IsHex(string s) {
		foreach (char ch in s)
			if (!((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F'))) return false;
		return true;
	}
}

// Stands in for NGUI's Localization: no tables ship, so a key is its own text.
public static class Localization {
	public static string Get(string key) {
		return key;
	}
}

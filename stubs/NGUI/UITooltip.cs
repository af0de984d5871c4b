// Stands in for NGUI's UITooltip: records the tooltip text shown (null when hidden).
using UnityEngine;

public class UITooltip : MonoBehaviour {
	public static string shownText;

	public static void Show(string text) {
		shownText = string.IsNullOrEmpty(text) ? null : text;
	}

	public static void Hide() {
		shownText = null;
	}
}

/*
 * Shows one notice at a time on the label of the last awoken TextEffect and hides it after
 * duration seconds; every notice is logged and kept in lastNotice even without a label. A counter
 * lets a hide callback act only if no newer notice or Release came since.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour
{
	public static TextEffect instance;
	public static string lastNotice;
	static int noticeCount;

	public UILabel label;
	public float duration = 3f;

	void Awake()
	{
		instance = this;
		if (label != null)
			label.gameObject.SetActive(false);
	}

	public static void Notice(string text)
	{
		lastNotice = text;
		Debug.Log("Notice: " + text);
		if (instance == null || instance.label == null)
			return;
		instance.label.text = text;
		instance.label.gameObject.SetActive(true);
		// With duration 3 and notices at 0 s and 2 s, the first callback at 3 s sees 1 against 2
		// and leaves the label; the second hides it at 5 s.
		int count = ++noticeCount;
		Engine.Schedule(delegate() {
			if (count == noticeCount && instance != null && instance.label != null)
				instance.label.gameObject.SetActive(false);
		}, instance.duration);
	}

	public static void Release()
	{
		noticeCount++;
		if (instance != null && instance.label != null)
		{
			instance.label.text = string.Empty;
			instance.label.gameObject.SetActive(false);
		}
	}
}

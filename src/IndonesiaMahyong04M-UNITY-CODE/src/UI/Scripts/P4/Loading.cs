/*
 * Toggles a spinner from static state, so Show and Hide work with or without an instance, and
 * Awake applies the current state. showCount rises on every Show or Hide, so a timed Show hides
 * the spinner only if nothing changed it in between.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
	public static Loading instance;
	public static bool isShowing;
	static int showCount;

	public UISprite spinner;

	void Awake()
	{
		instance = this;
		Refresh();
	}

	public static void Show()
	{
		showCount++;
		isShowing = true;
		Refresh();
	}

	public static void Hide()
	{
		showCount++;
		isShowing = false;
		Refresh();
	}

	public void Show(float timeout)
	{
		Show();
		int count = showCount;
		Engine.Schedule(delegate() {
			if (isShowing && count == showCount)
				Hide();
		}, timeout);
	}

	static void Refresh()
	{
		if (instance != null && instance.spinner != null)
			instance.spinner.gameObject.SetActive(isShowing);
	}
}

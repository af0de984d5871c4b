/*
 * NGUI widget helpers. FadeIn and FadeOut share a per-widget counter in fades, and each call bumps
 * it. A scheduled fade-out hides the widget only if no later fade call came in between, so a
 * FadeIn cancels a pending FadeOut. FadeIn shows the widget at once.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NguiUtil
{
	static Dictionary<UIWidget, int> fades = new Dictionary<UIWidget, int>();

	public static void SetActive(this UIWidget widget, bool active)
	{
		widget.gameObject.SetActive(active);
	}

	public static void SetColor(UIWidget[] widgets, Color color)
	{
		foreach (UIWidget widget in widgets)
		{
			if (widget != null)
				widget.color = color;
		}
	}

	public static void SetSprite(UISprite sprite, SpriteInfo info)
	{
		sprite.spriteName = info.spriteName;
		sprite.width = info.width;
		sprite.height = info.height;
	}

	public static void TweenSize(UIWidget widget, float scale, float speed, bool flag = false)
	{
		// Sets the scale at once rather than over time.
		widget.transform.localScale = Vector3.one * scale;
	}

	public static void FadeIn(UIWidget widget, float duration)
	{
		NextFade(widget);
		widget.alpha = 1f;
		widget.gameObject.SetActive(true);
	}

	public static void FadeOut(UIWidget widget, float duration)
	{
		int fade = NextFade(widget);
		Engine.Schedule(delegate() {
			if (widget != null && fades[widget] == fade)
			{
				widget.alpha = 0f;
				widget.gameObject.SetActive(false);
			}
		}, duration);
	}

	static int NextFade(UIWidget widget)
	{
		int fade;
		// A widget seen for the first time starts at 0, so its first call returns 1.
		fades.TryGetValue(widget, out fade);
		fades[widget] = ++fade;
		return fade;
	}
}

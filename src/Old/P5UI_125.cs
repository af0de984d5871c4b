/*
 * Sets the title word sprite to the key and, when MjConfig maps that key, the matching background
 * sprite.
 */
using UnityEngine;

public class P5UI_125 : MonoBehaviour
{
	public UISprite titleBack;
	public UISprite titleWord;

	public void ChangeTitle(string titleKey)
	{
		titleWord.spriteName = titleKey;
		if (MjConfig.Instance != null && MjConfig.Instance.titleBack.ContainsKey(titleKey))
			titleBack.spriteName = MjConfig.Instance.titleBack[titleKey];
	}
}

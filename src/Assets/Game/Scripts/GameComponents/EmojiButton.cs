/*
 * Sends msg through EmojiControl when tapped; a press that turns into a drag sends nothing.
 */
using UnityEngine;

public class EmojiButton : MBehaviour
{
	public UISprite mySprite;
	public string msg;
	bool isDragged;

	void OnDrag(Vector2 delta)
	{
		if (!isDragged)
		{
			isDragged = true;
		}
	}
	public void OnPress(bool pressed)
	{
		if (pressed)
		{
			isDragged = false;
		}
		else
		{
			if (isDragged) return;
			EmojiControl.Instance.SendMsg(msg);
		}
	}
	
}

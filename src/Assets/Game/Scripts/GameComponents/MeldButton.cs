/*
 * A tile button for a pong or chow: a press dims it, and a release without a drag restores its
 * color and runs action. SetupPong puts one face on all three slots and SetupChow one face per
 * slot, so _face needs at least three entries.
 */
using UnityEngine;

public class MeldButton : MBehaviour
{
	UISprite mySprite;
	bool isDragged;
	float origSize;
	Color origColor;
	Color greyColor;
	public UI2DSprite[] faces = new UI2DSprite[3];

	public GenericTrigger action;

	void Start()
	{
		mySprite = GetComponent<UISprite>();
		origSize = transform.localScale.x;
		origColor = mySprite.color;
		// Halves RGB at full alpha, so (1, 0.8, 0.6) becomes (0.5, 0.4, 0.3).
		greyColor = new Color(origColor.r * 0.5F, origColor.g * 0.5F, origColor.b * 0.5F, 1F);
	}
	void OnDrag(Vector2 delta)
	{
		if (!isDragged)
		{
			mySprite.color = origColor;
		}
		isDragged = true;
	}
	public void OnPress(bool pressed)
	{
		if (pressed)
		{
			mySprite.color = greyColor;
			isDragged = false;
		}
		else
		{
			if (!isDragged)
			{
				mySprite.color = origColor;
				action();
			}
		}
	}
	public void SetupPong(Vector3 position, Sprite _face)
	{
		transform.localPosition = position;
		for (int i = 0; i < faces.Length; i ++)
		{
			faces[i].sprite2D = _face;
		}
		
		gameObject.SetActive(true);
	}
	public void SetupChow(Vector3 position, Sprite[] _face)
	{
		transform.localPosition = position;
		for (int i = 0; i < faces.Length; i ++)
		{
			faces[i].sprite2D = _face[i];
		}
		
		gameObject.SetActive(true);
	}
}

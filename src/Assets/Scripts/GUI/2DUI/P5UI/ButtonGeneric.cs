/*
 * Runs one stored trigger on click; SetTrigger replaces it, and SetSprite looks for a sprite on
 * its own object if none is assigned.
 */
using UnityEngine;

public class ButtonGeneric : MonoBehaviour
{
	public UISprite sprite;

	GenericTrigger trigger;

	public void SetTrigger(GenericTrigger trigger)
	{
		this.trigger = trigger;
	}

	public void SetSprite(string spriteName)
	{
		if (sprite == null)
			sprite = GetComponent<UISprite>();
		if (sprite != null)
			sprite.spriteName = spriteName;
	}

	void OnClick()
	{
		if (trigger != null)
			trigger();
	}
}

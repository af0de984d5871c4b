/*
 * On click, passes itself to CheatControl.Instance.SelectSkill when that instance exists.
 */
using UnityEngine;

public class CheatButton : MBehaviour
{
	public UISprite sprite;
	public UISprite back;
	public UISprite activated;

	void OnClick()
	{
		if (CheatControl.Instance != null)
			CheatControl.Instance.SelectSkill(this);
	}
}

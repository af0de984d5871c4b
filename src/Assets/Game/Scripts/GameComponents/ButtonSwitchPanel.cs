/*
 * Acts on release (pressed false): it shows targetPanel if set and hides this button's object.
 */
using UnityEngine;

public class ButtonSwitchPanel : MBehaviour
{
	public GameObject targetPanel;

	public void OnPress(bool pressed)
	{
		if (pressed)
			return;
		if (targetPanel != null)
			targetPanel.SetActive(true);
		SetActive(false);
	}
}

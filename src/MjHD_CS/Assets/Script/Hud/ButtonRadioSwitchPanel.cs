/*
 * Pressing down shows this button's panel and hides the panels of sibling buttons of this type,
 * leaving on any panel shared with this one; releasing does nothing.
 */
using UnityEngine;

public class ButtonRadioSwitchPanel : MonoBehaviour
{
	public GameObject targetPanel;

	public void OnPress(bool pressed)
	{
		if (!pressed)
			return;
		Transform parent = transform.parent;
		if (parent != null)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				ButtonRadioSwitchPanel other = parent.GetChild(i).GetComponent<ButtonRadioSwitchPanel>();
				if (other != null && other != this && other.targetPanel != null && other.targetPanel != targetPanel)
					other.targetPanel.SetActive(false);
			}
		}
		if (targetPanel != null)
			targetPanel.SetActive(true);
	}
}

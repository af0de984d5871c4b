/*
 * Tab switch: a click plays "Click", greys its own widgets, turns every other switch of the
 * control white, and has the control show idx.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SubPanelButton : MonoBehaviour
{
	public SubPanelControl control;
	public int idx;
	public UIWidget[] myWidget = new UIWidget[1];

	public void OnClick()
	{
		MasterAudio.PlaySoundAndForget("Click");
		NguiUtil.SetColor(myWidget, Color.grey);

		foreach (SubPanelButton button in control.switches) {
			if (button != this) {
				NguiUtil.SetColor(button.myWidget, Color.white);
			}
		}

		control.SelectPanel(idx);
	}
}

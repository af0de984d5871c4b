/// <summary>
/// Base for tabbed panels; Start clicks the first switch, so tab 0 is shown first.
/// </summary>
public class SubPanelControl : MBehaviour
{
	public SubPanelButton[] switches;

	public virtual void SelectPanel(int idx)
	{
	}

	void Start()
	{
		switches[0].OnClick();
	}
}

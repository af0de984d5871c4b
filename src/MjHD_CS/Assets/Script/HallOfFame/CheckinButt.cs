/*
 * On click, shows the localized tooltip for the key Setup gave it and asks the CheckinTab instance
 * to collect its index.
 */
using UnityEngine;

public class CheckinButt : MonoBehaviour
{
	public UILabel qtyLabel;
	public UISprite itemSprite;
	public UISprite tick;

	string key;
	int index = -1;

	public void Setup(string key, int idx)
	{
		this.key = key;
		index = idx;
	}

	void OnClick()
	{
		if (key != null)
			UITooltip.Show(TextLocalization.Language.text(key));
		if (index >= 0 && CheckinTab.instance != null)
			CheckinTab.instance.Collect(index);
	}
}

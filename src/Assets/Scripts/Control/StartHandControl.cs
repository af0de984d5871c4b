/*
 * Lets the player choose one item for the starting hand and spend it. SelectSkill highlights one
 * sprite and enables Use only when the server count for its name is positive. Use stores that name
 * in MjGameControl.startCheat, sends a use query with a quantity of 1 and closes the panel without
 * waiting for the reply. Enabling the panel again clears any earlier selection.
 */
using UnityEngine;
using TapjoyUnity;
using TextLocalization;
using ZallaDexLogin;

public class StartHandControl : MBehaviour
{
	public UILabel descrption;
	public UILabel qty;
	public UISprite useButton;
	public UILabel buttonText;
	/// <summary>
	/// Selected sprite; its name is the item id.
	/// </summary>
	private UISprite lastbutton = null;
	private string ON = "TuMiKoMiBtn_On";
	private string OFF = "TuMiKoMiBtn_Off";
	
	void OnEnable()
	{
		// The guard is needed because Clear dereferences lastbutton.
		if (lastbutton != null) {
			Clear();
		}
	}
	
	void Clear()
	{
		lastbutton.spriteName = OFF;
		lastbutton = null;
		descrption.text = string.Empty;
		qty.text = string.Empty;
		useButton.SetActive(false);
	}
	
	public void SelectSkill(UISprite skill)
	{
		if (lastbutton == skill) {
			return;
		}
		if (lastbutton != null) {
			lastbutton.spriteName = OFF;
		}

		lastbutton = skill;
		descrption.text = Language.text(skill.name) + '\n' + Language.text(skill.name + "Des");
		skill.spriteName = ON;
		useButton.SetActive(true);

		// A missing or non-positive count greys and disables Use; here there are no other rules.
		if ((GameServer.ItemList[skill.name] == null) || (GameServer.ItemList[skill.name].AsInt <= 0)) {
			qty.text = Language.text("qty") + "0";
			useButton.collider.enabled = false;
			useButton.color = Color.grey;
			buttonText.color = Color.grey;
		}
		else {
			qty.text = Language.text("qty") + (string)GameServer.ItemList[skill.name];
			useButton.collider.enabled = true;
			useButton.color = Color.white;
			buttonText.color = Color.white;
		}
	}
	
	public void Use()
	{
		if (lastbutton == null) {
			return;
		}

		// Recorded before the query is sent, so it does not depend on the server's reply.
		MjGameControl.startCheat = lastbutton.name;
		GameServer.itemQuery(new ItemQuery(ItemAction.use, MjGameControl.startCheat, 1), GameServer.EmptyCallback);
		SetActive(false);
	}
	
	public void Cancel()
	{
		SetActive(false);
	}
}

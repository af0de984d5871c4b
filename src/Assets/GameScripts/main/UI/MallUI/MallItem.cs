/*
 * Fills one shop entry from its MallItemData and forwards clicks to the mall screen. Stone items
 * show the gem amount. Other items show the localized target name, with the amount in front for
 * coin and credit, the owned count from the server item list after it, and the price in the paying
 * currency.
 */
using UnityEngine;
using ZallaDexLogin;
using TextLocalization;

public class MallItem : MBehaviour
{
	public MallItemData data;
	public UISprite icon;
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UILabel currencyLabel;

	public void Setup(MallItemData data)
	{
		this.data = data;
		ExchangeRate ex = data.exchange;
		icon.spriteName = ex.to;
		if (data.m_ItemType == MallItemType.Stone)
		{
			nameLabel.text = ex.receive.ToString("N0") + " " + Language.text("gem");
			priceLabel.text = ex.to;
			currencyLabel.text = string.Empty;
		}
		else
		{
			string name = Language.text(ex.to);
			if (ex.receive > 0 && (data.m_ItemType == MallItemType.Coin || data.m_ItemType == MallItemType.Credit))
				name = ex.receive.ToString("N0") + " " + name;
			// Owning 3 of the item appends " x3".
			if (GameServer.ItemList != null && GameServer.ItemList[ex.to] != null && GameServer.ItemList[ex.to].AsInt > 0)
				name += " x" + GameServer.ItemList[ex.to].AsInt;
			nameLabel.text = name;
			priceLabel.text = ex.pay.ToString("N0");
			currencyLabel.text = Language.text(ex.from);
		}
		SetActive(true);
	}

	void OnClick()
	{
		if (data != null && P5UI_210_Mall.Instance != null)
			P5UI_210_Mall.Instance.OnItemClicked(this);
	}
}

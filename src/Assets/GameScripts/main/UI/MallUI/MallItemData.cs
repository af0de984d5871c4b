/*
 * Pairs a shop category with the exchange rate that MallItem displays.
 */
using ZallaDexLogin;

public class MallItemData
{
	public MallItemType m_ItemType;
	public ExchangeRate exchange;

	public MallItemData(MallItemType type, ExchangeRate exchange)
	{
		m_ItemType = type;
		this.exchange = exchange;
	}
}

/*
 * Holds the player's save record in a static instance. earnCurrency changes the coin, credit or
 * gem balance and refreshes the HUD, and pay and canAfford build on it. save writes chosen fields
 * to PlayerPrefs, and FetchItem records which boost items the server lists as owned. Reset
 * replaces the instance, so references kept to the old one go stale.
 */
using UnityEngine;
using GameSecurity;
using ZallaDexLogin;

public class MjSave
{
	public static MjSave instance = new MjSave();

	public string playerName = string.Empty;
	public string playerTitle;
	public safeInt level = 1;
	public safeInt xp = 0;
	public safeInt win = 0;
	public safeInt topPoint = 0;
	public safeInt credit = 0;
	public safeInt gem = 0;
	public double coin;
	public double topCoin;
	public int checkVail;
	public string coinUp;
	public string xpUp;
	public string wallpaper;
	public string tileback;

	public static void earnCurrency(InGameCurrency currency, double amount)
	{
		switch (currency)
		{
		case InGameCurrency.coin:
			instance.coin += amount;
			break;
		case InGameCurrency.credit:
			// Credit and gem stay whole; Math.Round sends .5 to the even neighbor.
			instance.credit = (int)instance.credit + (int)System.Math.Round(amount);
			break;
		case InGameCurrency.gem:
			instance.gem = (int)instance.gem + (int)System.Math.Round(amount);
			break;
		}
		// checkVail: the count is set by OnSetCheckVail once the server has it
		UpdateHUD();
	}

	public static void pay(ItemCost cost)
	{
		// Negates the amount, so a coin cost of 90 lowers coin by 90.
		earnCurrency(cost.currency, -cost.amount);
	}

	public static bool canAfford(ItemCost cost)
	{
		switch (cost.currency)
		{
		case InGameCurrency.coin:
			return instance.coin >= cost.amount;
		case InGameCurrency.credit:
			return (int)instance.credit >= cost.amount;
		case InGameCurrency.gem:
			return (int)instance.gem >= cost.amount;
		}
		// Other currencies are never affordable.
		return false;
	}

	static void UpdateHUD()
	{
		if (MjHUD.instance != null)
			MjHUD.instance.updateHUD();
	}

	public static void save()
	{
		PlayerPrefs.SetString("playerName", instance.playerName ?? string.Empty);
		// "R" keeps the double exact when it is read back.
		PlayerPrefs.SetString("coin", instance.coin.ToString("R"));
		PlayerPrefs.SetInt("gem", instance.gem);
		PlayerPrefs.SetInt("credit", instance.credit);
		PlayerPrefs.SetInt("level", instance.level);
		PlayerPrefs.SetString("wallpaper", instance.wallpaper ?? string.Empty);
		PlayerPrefs.SetString("tileback", instance.tileback ?? string.Empty);
	}

	public static void Reset()
	{
		instance = new MjSave();
	}

	public static void SetGameSpeed(float sensitivity)
	{
		// Zero or a negative value falls back to normal speed.
		Time.timeScale = sensitivity > 0 ? sensitivity : 1f;
	}

	public static void OnSetCheckVail(int count)
	{
		instance.checkVail = count;
	}

	public void FetchItem()
	{
		coinUp = OwnedItem(P5UI_210_Mall.coinUp);
		xpUp = OwnedItem(P5UI_210_Mall.xpUp);
	}

	/// <summary>
	/// Returns the first key with a positive owned count, or null if there is none or the server
	/// list does not exist yet.
	/// </summary>
	static string OwnedItem(System.Collections.Generic.List<string> keys)
	{
		if (GameServer.ItemList == null)
			return null;
		foreach (string key in keys)
		{
			if (GameServer.ItemList[key] != null && GameServer.ItemList[key].AsInt > 0)
				return key;
		}
		return null;
	}
}

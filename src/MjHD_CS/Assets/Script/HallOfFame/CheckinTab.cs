/*
 * Shows a 28-day check-in calendar and claims the current day's reward. OnEnable works out the
 * 1-based current day from the player's check-in row and pending flag. It then ticks the days
 * already claimed and fills every button's quantity text and sprite from GameServer.CheckinList.
 * If a check-in is pending, it calls Collect for that day at once. OnCheckin credits the reward
 * locally, shows a notice and reruns OnEnable to redraw. The static sprite tables and
 * currencyString are also read by DailyButt.
 */
using UnityEngine;
using System.Collections.Generic;
using ZallaDexLogin;
using DarkTonic.MasterAudio;

public class CheckinTab : MonoBehaviour 
{
	/// <summary>
	/// Indexed by 0-based day; OnEnable walks the whole array and reads CheckinList at the same
	/// index, so the list needs at least as many entries as there are buttons.
	/// </summary>
	public CheckinButt[] buttons = new CheckinButt[28];
	static public bool firstOpen = false;
	static public CheckinTab instance;
	public UILabel dayLabel;
	/// <summary>
	/// Keyed by rewardEnum; only the values 0 to 2 have entries.
	/// </summary>
	static public Dictionary<int,SpriteInfo> currencySpriteInfo = new Dictionary<int, SpriteInfo>{
		{0,new SpriteInfo("ICNIT000", 40, 40)},
		{1,new SpriteInfo("GodCoin", 40, 47)},
		{2,new SpriteInfo("ICNIT001", 40, 40)}
	};

	/// <summary>
	/// Starts empty here; DailyButt looks item rewards up by name, and the Dictionary indexer
	/// throws KeyNotFoundException for a name that has no entry.
	/// </summary>
	static public Dictionary<string,SpriteInfo> itemSpriteInfo = new Dictionary<string, SpriteInfo>();


	int day;
	void Awake()
	{
		instance = this;
	}
	void OnEnable()
	{
		// day is 1-based: a row of 4 with a pending check-in gives 5, today's unclaimed slot,
		// while a row of 4 with nothing pending gives 4, already claimed; it is capped at the 28
		// buttons.
		day = GameServer.playerInfo.checkinRow + (GameServer.playerInfo.canCheckin?1:0);

		if(day > 28)
			day = 28;

		// Ticks every day before the current one.
		for(int i = 0; i < day -1; i++)
		{
			buttons[i].tick.enabled = true;
		}
		
		if(GameServer.playerInfo.canCheckin)
		{

		}
		else
		{
			// When nothing is pending, the current day has already been claimed, so it is ticked
			// too.
			buttons[day-1].tick.enabled = true;
		}

		for(int i = 0; i < buttons.Length; i++)
		{
			// Amounts below 2 show no count: items show their localized name trimmed by
			// fixItemString, and currencies show nothing.
			if(GameServer.CheckinList[i].amount < 2)
			{
				if(GameServer.CheckinList[i].rewardType == (int)RewardType.item)
				{
					buttons[i].qtyLabel.text = fixItemString(TextLocalization.Language.text(GameServer.CheckinList[i].item));
				}
				else
				{
					buttons[i].qtyLabel.text = string.Empty;
				}

			}
			else if(GameServer.CheckinList[i].rewardType == (int)RewardType.currency && GameServer.CheckinList[i].rewardEnum == (int)InGameCurrency.coin)
			{
				// Amounts of 2 or more show as "x" plus the amount with group separators, e.g.
				// 1500 becomes x1,500 in a culture that uses commas.
				buttons[i].qtyLabel.text = 'x' + GameServer.CheckinList[i].amount.ToString("N0");
			}
			else
				buttons[i].qtyLabel.text = 'x' + GameServer.CheckinList[i].amount.ToString("N0");
			
			if(GameServer.CheckinList[i].rewardType == (int)RewardType.currency)
			{
				switch(GameServer.CheckinList[i].rewardEnum)
				{
				case (int)InGameCurrency.coin:
					// The thresholds are exclusive: 800 coins gives gold3, 600 gives gold2, 200
					// gives gold1, and exactly 100 gives gold0.
					if(GameServer.CheckinList[i].amount > 700)
						buttons[i].itemSprite.spriteName = "gold3";
					else if(GameServer.CheckinList[i].amount > 500)
						buttons[i].itemSprite.spriteName = "gold2";
					else if(GameServer.CheckinList[i].amount > 100)
						buttons[i].itemSprite.spriteName = "gold1";
					else 
						buttons[i].itemSprite.spriteName = "gold0";
					break;
				case (int)InGameCurrency.credit:
					if(GameServer.CheckinList[i].amount > 500)
						buttons[i].itemSprite.spriteName = "GC4";
					else if(GameServer.CheckinList[i].amount > 200)
						buttons[i].itemSprite.spriteName = "GC3";
					else if(GameServer.CheckinList[i].amount > 50)
						buttons[i].itemSprite.spriteName = "GC2";
					else 
						buttons[i].itemSprite.spriteName = "GC";
					break;
				case (int)InGameCurrency.gem:
					if(GameServer.CheckinList[i].amount > 100)
						buttons[i].itemSprite.spriteName = "jewel3";
					else if(GameServer.CheckinList[i].amount > 10)
						buttons[i].itemSprite.spriteName = "jewel2";
					else if(GameServer.CheckinList[i].amount > 5)
						buttons[i].itemSprite.spriteName = "jewel1";
					else 
						buttons[i].itemSprite.spriteName = "jewel0";
					break;
				}
				
				// rewardEnum indexes currencyString, so it must be between 0 and 5.
				buttons[i].Setup(currencyString[GameServer.CheckinList[i].rewardEnum],i);

			}
			else
			{
				// Item sprite size comes from the item's price in the first ExchangeRate entry
				// whose target is this item. Gem prices over 30 give box3 and over 10 give box2;
				// credit prices over 150 give box3 and over 50 give box2; anything else stays
				// box1.
				string itemSpriteName = "box1";
				for(int k = 0; k < GameServer.ExchangeRate.Length; k++)
				{
					if(GameServer.ExchangeRate[k].to == GameServer.CheckinList[i].item)
					{
						if(GameServer.ExchangeRate[k].from == "gem")
						{
							if(GameServer.ExchangeRate[k].pay > 30)
								itemSpriteName = "box3";
							else if(GameServer.ExchangeRate[k].pay > 10)
								itemSpriteName = "box2";
						}
						else if(GameServer.ExchangeRate[k].from == "credit")
						{
							if(GameServer.ExchangeRate[k].pay > 150)
								itemSpriteName = "box3";
							else if(GameServer.ExchangeRate[k].pay > 50)
								itemSpriteName = "box2";
						}
						break;
					}
				}

				buttons[i].itemSprite.spriteName = itemSpriteName;
				buttons[i].Setup(GameServer.CheckinList[i].item,i);
			}
		}

		if(GameServer.playerInfo.canCheckin)
		{
			// day-1 passes Collect's check that _day+1 equals day, so opening the tab with a
			// pending check-in claims it at once.
			Collect(day-1);
		}
	}

	string fixItemString(string item)
	{
		// Returns the text between the first 『 and the first 』, e.g. "A『B』C" gives "B"; without
		// both marks the whole string is returned.
		int start = item.IndexOf('『');
		int end = item.IndexOf('』');
		if(start >= 0 && end > 0)
		{
			return item.Substring(start+1,end-start-1);
		}
		return item;
	}

	void OnDisable()
	{
		UITooltip.Hide();

		// FinishCheckin runs only when firstOpen was set before the tab closed; the reset keeps
		// later closes from calling it again.
		if(firstOpen)
			MjHUD.instance.FinishCheckin();
		firstOpen = false;
	}

	public void Collect(int _day)
	{
		// Only a pending check-in, and only for the current day, sends a request.
		if(!GameServer.playerInfo.canCheckin)
		{
			return;
		}
		if(_day +1 != day)
		{
			return;
		}
		MasterAudio.PlaySoundAndForget("Click");
		Loading.Show();
		GameServer.checkIn(OnCheckin);
	}

	void OnCheckin(string error, string message)
	{
		Loading.Hide();
		if(error == null)
		{
			// Uses the day worked out before the request; the OnEnable call below rebuilds ticks
			// and labels from playerInfo as it stands then.
			Reward rd =  GameServer.CheckinList[day-1];

			MasterAudio.PlaySoundAndForget("Get");

			if(rd.rewardType == (int)RewardType.currency)
			{
				MjSave.earnCurrency((InGameCurrency)rd.rewardEnum,rd.amount);

				if(rd.rewardEnum == (int)InGameCurrency.coin)
				{
					TextEffect.Notice(TextLocalization.Language.text("earn") + ' ' + rd.amount.ToString("N0") + ' ' + TextLocalization.Language.text(currencyString[rd.rewardEnum]));
				}
				else
				{
					TextEffect.Notice(TextLocalization.Language.text("earn")+ ' ' + rd.amount.ToString("N0") + ' ' + TextLocalization.Language.text(currencyString[rd.rewardEnum]));

				}
			}
			
			else
			{
				// NGUI colour tag in front of the item name.
				TextEffect.Notice(TextLocalization.Language.text("earn") + " [0000D4]" + TextLocalization.Language.text(rd.item));

			}
			OnEnable();
		}
	}

	/// <summary>
	/// Indexed by rewardEnum; the entries also serve as localization keys for the notice text.
	/// </summary>
	static public string[] currencyString = new string[6] { "coin","credit","gem","tickC","tickR","tickG" };
}

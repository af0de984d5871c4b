/*
 * Drives one row of the daily mission list. Setup reads the mission at an index of
 * DailyPanel.Trophy and fills in its description and reward quantity. It sets the reward sprite
 * through CheckinTab's shared tables and puts the collect button into one of three states. Collect
 * sends the mission name to the server. On success, OnCollect marks the shared entry collected,
 * credits the reward locally, shows a notice and switches the button to its collected look.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class DailyButt : MBehaviour 
{
	public CheckinButt rewardSprite;
	public UILabel desLabel;
	public UISprite collectButton;
	public UILabel collectLabel;

	/// <summary>
	/// Button sprites for the clickable state (ON) and the disabled state (OFF).
	/// </summary>
	static string ON = "ui_000c02";
	static string OFF = "ui_000c01";
	int idx;
	string trophyName;

	public void Setup(int trophyIdx)
	{
		idx = trophyIdx;
		// Kept for the server query in Collect.
		trophyName = DailyPanel.Trophy[trophyIdx].TrophyName;
		desLabel.text = TextLocalization.Language.text(DailyPanel.Trophy[trophyIdx].TrophyName);
		// Same quantity rule as the check-in calendar: below 2 shows nothing, otherwise "x" and
		// the grouped amount.
		if(DailyPanel.Trophy[trophyIdx].reward.amount < 2)
		{
			rewardSprite.qtyLabel.text = string.Empty;
		}
		else if(DailyPanel.Trophy[trophyIdx].reward.rewardType == (int)RewardType.currency && DailyPanel.Trophy[trophyIdx].reward.rewardEnum == (int)InGameCurrency.coin)
		{
			rewardSprite.qtyLabel.text = 'x' + DailyPanel.Trophy[trophyIdx].reward.amount.ToString("N0");
		}
		else
			rewardSprite.qtyLabel.text = 'x' + DailyPanel.Trophy[trophyIdx].reward.amount.ToString("N0");

		if(DailyPanel.Trophy[trophyIdx].reward.rewardType == (int)RewardType.currency)
		{
			// Currency rewards look up CheckinTab.currencySpriteInfo by rewardEnum, which has keys
			// 0 to 2 only; items look up itemSpriteInfo by name, which throws for an unknown name.
			NguiUtil.SetSprite(rewardSprite.itemSprite,CheckinTab.currencySpriteInfo[DailyPanel.Trophy[trophyIdx].reward.rewardEnum]);
			// -1 is passed where CheckinTab passes a day index.
			rewardSprite.Setup(CheckinTab.currencyString[DailyPanel.Trophy[trophyIdx].reward.rewardEnum],-1);
		}
		else
		{
			NguiUtil.SetSprite(rewardSprite.itemSprite,CheckinTab.itemSpriteInfo[DailyPanel.Trophy[trophyIdx].reward.item]);
			rewardSprite.Setup(DailyPanel.Trophy[trophyIdx].reward.item,-1);
		}

		rewardSprite.tick.enabled = DailyPanel.Trophy[trophyIdx].collected;
		// Collected missions show a disabled "collected" button; achieved ones show a clickable
		// "collect" button; the rest show their progress text on a disabled button.
		if(DailyPanel.Trophy[trophyIdx].collected)
		{
			collectLabel.text = TextLocalization.Language.text("collected");
			collectButton.spriteName = OFF;
			collectButton.collider.enabled = false;
		}
		else if(DailyPanel.Trophy[trophyIdx].achieved)
		{
			collectLabel.text = TextLocalization.Language.text("collect");
			collectButton.spriteName = ON;
			collectButton.collider.enabled = true;
		}
		else
		{
			collectLabel.text = DailyPanel.Trophy[trophyIdx].progress;
			collectButton.spriteName = OFF;
			collectButton.collider.enabled = false;
		}
	}

	public void Collect()
	{
		Loading.Show();
		ZallaDexLogin.GameServer.dailyQuery(trophyName,OnCollect);
	}

	void OnCollect(string error, string message)
	{
		Loading.Hide();
		if(error == null)
		{
			// Updating the shared Trophy entry means a later Setup of this index also shows it as
			// collected.
			DailyPanel.Trophy[idx].collected = true;

			ZallaDexLogin.Reward rd =  DailyPanel.Trophy[idx].reward;
			
			MasterAudio.PlaySoundAndForget("Get");
			
			if(rd.rewardType == (int)RewardType.currency)
			{
				MjSave.earnCurrency((InGameCurrency)rd.rewardEnum,rd.amount);
				
				if(rd.rewardEnum == (int)InGameCurrency.coin)
				{
					TextEffect.Notice(TextLocalization.Language.text("earn") + ' ' + rd.amount.ToString("N0") + ' ' + TextLocalization.Language.text(CheckinTab.currencyString[rd.rewardEnum]));
				}
				else
				{
					TextEffect.Notice(TextLocalization.Language.text("earn")+ ' ' + rd.amount.ToString("N0") + ' ' + TextLocalization.Language.text(CheckinTab.currencyString[rd.rewardEnum]));
					
				}
			}
			
			else
			{
				TextEffect.Notice(TextLocalization.Language.text("earn") + " [0000D4]" + TextLocalization.Language.text(rd.item));
				
			}


			// Applies the same look as the collected branch of Setup without calling Setup again.
			rewardSprite.tick.enabled = true;
			collectLabel.text = TextLocalization.Language.text("collected");
			collectButton.spriteName = OFF;
			collectButton.collider.enabled = false;
		}		
	}
}

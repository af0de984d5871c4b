/*
 * Scores the end of one mahjong hand and settles it with the server. Setup runs first and must
 * come before everything else. It works out the total tai and the signed coin change for seat 0,
 * posts the result, and starts the scoreSequence coroutine. The coroutine then reveals each
 * scoring line every half second and updates the name tags and the Next and check buttons.
 * OnBattleReport runs when the server answers, and only then are currency, records, play count and
 * ads applied. Every step shares the point, winner, result and coinChange fields, and the flag
 * bits in the win array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using ZallaDexAds;
using ZallaDexLogin;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Scene component holding the result panel widgets. The static instance is only set when Setup
/// runs, so it is null before the first hand ends.
/// </summary>
public class MjScoring : MBehaviour
{
	/// <summary>
	/// Assigned in Setup so other code can reach the panel that is currently showing a result.
	/// </summary>
	public static MjScoring instance;

	/// <summary>
	/// Left column of the result list: the name of each scoring item, appended one per reveal step.
	/// </summary>
	public UISyncTextList textList;

	/// <summary>
	/// Right column, kept in step with textList: the tai text for each item, e.g. "８台".
	/// </summary>
	public UITextList scoreList;

	/// <summary>
	/// Row of the winner's tiles; shown only after handSprites have been filled from the winning
	/// player's hand.
	/// </summary>
	public GameObject hand;

	public UILabel scoreLabel;

	public UILabel scoreTitle;

	public GameObject nextButton;

	public GameObject quitButton;

	/// <summary>
	/// Shown or hidden in the last step of scoreSequence; its final state depends on whether seat 0
	/// won.
	/// </summary>
	public GameObject checkValidWinButton;

	public GameObject showcheckVailObj;

	/// <summary>
	/// Four tags shown in seat order starting from the winner (or from seat 0 when nobody won), not
	/// in fixed seat order.
	/// </summary>
	public MjNameTag[] nametags = new MjNameTag[4];

	/// <summary>
	/// One sprite per tile slot; scoreSequence copies exactly 17 tiles from the winner's hand into
	/// these.
	/// </summary>
	public UI2DSprite[] handSprites = new UI2DSprite[17];

	/// <summary>
	/// Running tai total for the reveal animation; reset to 0 before the first AppendPoint or
	/// AppendPlusPoint call, then added to by each.
	/// </summary>
	private int point;

	/// <summary>
	/// Seat of the winner, or negative when the hand ended with no winner; OnBattleReport reads it
	/// to decide wins and top points.
	/// </summary>
	private int winner;

	/// <summary>
	/// Report object built in Setup; it is kept so OnConfirmResend can post the identical payload
	/// again after a failed report.
	/// </summary>
	private JSONClass result;

	/// <summary>
	/// Signed currency change for seat 0: positive is a gain, negative a loss, 0 when seat 0
	/// neither won nor paid.
	/// </summary>
	private double coinChange;

	/// <summary>
	/// Fixed part of each payment; Setup always resets it to three times pointScore, so this
	/// default only matters before Setup.
	/// </summary>
	private double baseScore = 3.0;

	/// <summary>
	/// Currency value of one tai for the current stage, possibly overridden by godMode in Setup.
	/// </summary>
	private double pointScore = 1.0;

	/// <summary>
	/// Tai value for each flag bit of win[0] in the extended rules, indexed by bit number 1 to 29;
	/// index 0 is unused, and pointname0 uses the same indices.
	/// </summary>
	private static int[] pointlist0 = new int[]
	{
		0, 36, 24, 24, 16, 12, 16, 12, 12, 12,
		8, 7, 6, 6, 6, 2, 3, 3, 3, 2,
		2, 2, 2, 4, 2, 2, 2, 16, 1, 16
	};

	/// <summary>
	/// Tai value for each flag bit of win[1] in the extended rules, bits 1 to 14, indexed the same
	/// as pointname1.
	/// </summary>
	private static int[] pointlist1 = new int[]
	{
		0, 2, 2, 4, 4, 4, 4, 4, 6, 6,
		8, 8, 16, 2, 6
	};

	private static string[] pointname0 = new string[]
	{
		string.Empty, "天胡", "地胡", "大四喜", "八仙過海", "小四喜", "七搶一", "大三元", "五暗刻", "清一色", "天聽",
		"四暗刻", "小三元", "混一色", "碰碰胡", "不求人", "平胡", "三暗刻", "全求人", "花槓", "自摸",
		"門清", "獨聽", "地聽", "槓上開花", "海底撈月", "河底撈魚", "四槓牌", "半求人", "字一色"
	};

	/// <summary>
	/// Sound suffixes appended to the player's sound ID when a win[0] flag is revealed, indexed by
	/// bit number.
	/// </summary>
	private static string[] pointname0voice = new string[]
	{
		"47", "16", "33", "32", "29", "27", "30", "26", "25", "23",
		"31", "22", "20", "21", "19", "38", "13", "14", "41", "35",
		"02", "03", "40", "28", "11", "10", "36", "24", "37", "34"
	};

	private static string[] pointname1 = new string[]
	{
		string.Empty, "聽牌", "無字無花", "斷么九", "混全帶么", "三色同刻", "三色同順", "一氣通貫", "三連刻", "一色三順",
		"混老頭", "純全帶么", "清老頭", "一盃口", "二盃口"
	};

	/// <summary>
	/// Sound names for win[1] flags; scoreSequence only plays the entry for bit 1, and it puts this
	/// value before the sound ID rather than after.
	/// </summary>
	private static string[] pointname1voice = new string[]
	{
		"47", "reach", "47", "47", "47", "47", "47", "47", "47", "47",
		"47", "47", "47", "47", "47"
	};

	/// <summary>
	/// Factor for each key that MjGameControl.coinUp or xpUp may hold. Setup clears either field
	/// when its key is missing, so the later dictionary lookups cannot throw.
	/// </summary>
	private static Dictionary<string, float> multiplier = new Dictionary<string, float>
	{
		{
			"ITC00",
			1.1f
		},
		{
			"ITC01",
			1.2f
		},
		{
			"ITC02",
			1.3f
		},
		{
			"ITC03",
			1.4f
		},
		{
			"ITC04",
			1.5f
		},
		{
			"ITC05",
			1.6f
		},
		{
			"ITC06",
			1.7f
		},
		{
			"ITC07",
			1.8f
		},
		{
			"ITC08",
			1.9f
		},
		{
			"ITE00",
			1.1f
		},
		{
			"ITE01",
			1.2f
		},
		{
			"ITE02",
			1.3f
		},
		{
			"ITE03",
			1.4f
		},
		{
			"ITE04",
			1.5f
		},
		{
			"ITE05",
			1.6f
		},
		{
			"ITE06",
			1.7f
		},
		{
			"ITE07",
			1.8f
		},
		{
			"ITE08",
			1.9f
		}
	};

	/// <summary>
	/// Entry point when a hand ends. _winner is a seat or negative for no winner, loser is the seat
	/// that discarded the winning tile, east is the dealer seat, chain is the dealer's run count,
	/// and win holds the scoring flag words. The method may modify win in place before it is
	/// reported and displayed.
	/// </summary>
	public void Setup(int _winner, int loser, int east, int chain, int[] win)
	{
		instance = this;
		MjGameControl.instance.emojiControl.Toggle(false);
		// Uses the extra stage's point value when one is active (extraStage of 0 or more),
		// otherwise the active stage's value.
		pointScore = MjConfig.PointValue((MainHall.extraStage >= 0) ? MainHall.extraStage : MainHall.activeStage);
		if (MainHall.godMode == 2)
		{
			pointScore = 20.0;
		}
		else if (MainHall.godMode == 3)
		{
			pointScore = 10.0;
		}
		// The base is always 3 tai worth of currency, e.g. pointScore 20 in godMode 2 gives
		// baseScore 60.
		baseScore = pointScore * 3.0;
		winner = _winner;
		// Drops boost keys that have no factor so the later multiplier[...] lookups are only made
		// with known keys.
		if (MjGameControl.coinUp != null && !multiplier.ContainsKey(MjGameControl.coinUp))
		{
			MjGameControl.coinUp = null;
		}
		if (MjGameControl.xpUp != null && !multiplier.ContainsKey(MjGameControl.xpUp))
		{
			MjGameControl.xpUp = null;
		}
		// Hides the table, the player hands and the tiles-left counter before the result panel is
		// shown.
		MjDiscard.instance.SetActive(false);
		GoUtil.SetActive(MjGameControl.instance.players, false);
		MjGameControl.instance.tileLeftLabel.cachedGameObject.SetActive(false);
		textList.textLabel.text = string.Empty;
		textList.Clear();
		scoreList.textLabel.text = string.Empty;
		scoreList.Clear();
		scoreLabel.text = string.Empty;
		scoreTitle.text = string.Empty;
		nextButton.SetActive(false);
		quitButton.SetActive(true);
		hand.SetActive(false);
		checkValidWinButton.SetActive(false);
		showcheckVailObj.SetActive(false);
		// Orders the tags so the winner comes first. The third Setup argument is the seat's wind
		// relative to the dealer, e.g. first seat 2 and east 3: tag 0 gets (4+2-3)%4 = 3, and tag
		// 1 (seat 3) gets 0.
		int firstSeat = (_winner >= 0) ? _winner : 0;
		for (int i = 0; i < 4; i++)
		{
			nametags[i].Setup(MjGameControl.playerNames[(firstSeat + i) % 4], string.Empty, (4 + firstSeat + i - east) % 4, false);
		}
		gameObject.SetActive(true);
		result = new JSONClass();
		int totalPoint = 0;
		// Reset for every hand, so a draw game or a hand where seat 0 neither won nor paid reports
		// a coin value of 0.
		coinChange = 0.0;
		if (winner >= 0)
		{
			// 五暗刻 and 碰碰胡 need five triplets: they are dropped before the points and coins are counted and reported
			if (MainHall.MjPlus && win.Length > 7)
			{
				// Counts distinct faces that appear at least three times among the winner's tiles.
				// For each tile, later tiles of the same face are counted, and on the third one
				// the face is recorded once in pongCounted. A face seen four times is therefore
				// not counted twice.
				MjTile[] testTiles = MjGameControl.instance.players[MjGameControl.instance.winPlayerSeat].Hand;
				int pongCount = 0;
				int pongBaseCount = 0;
				int[] pongCounted = new int[7];
				for (int tileIndex = 0; tileIndex < MjHand.playerTiles.Length; tileIndex++)
				{
					int face = testTiles[tileIndex].face;
					pongBaseCount = 1;
					for (int otherIndex = tileIndex + 1; otherIndex < MjHand.playerTiles.Length; otherIndex++)
					{
						if (face != testTiles[otherIndex].face)
						{
							continue;
						}
						pongBaseCount++;
						if (pongBaseCount == 3)
						{
							bool recorded = false;
							for (int countedIndex = 0; countedIndex < pongCount; countedIndex++)
							{
								if (pongCounted[countedIndex] == face)
								{
									recorded = true;
								}
							}
							if (!recorded)
							{
								pongCounted[pongCount] = face;
								pongCount++;
							}
							break;
						}
					}
				}
				// With fewer than five distinct triplets, flag bits 8 and 14 of win[0] are
				// cleared. The pruned array is then what gets reported and what scoreSequence
				// displays.
				if (pongCount < 5)
				{
					if (GoUtil.HasBit(win[0], 8))
					{
						win[0] = GoUtil.DeleteBit(win[0], 8);
					}
					if (GoUtil.HasBit(win[0], 14))
					{
						win[0] = GoUtil.DeleteBit(win[0], 14);
					}
				}
			}
			// Every flag word is copied into the report as win0, win1, and so on, after the
			// pruning above.
			for (int j = 0; j < win.Length; j++)
			{
				result["win" + j].AsInt = win[j];
			}
			// Extended rules: win[2] to win[7] are counts that add tai directly, with win[5] and
			// win[7] worth 2 each. Each set bit then adds its pointlist0 or pointlist1 value.
			if (MainHall.MjPlus && win.Length > 7)
			{
				totalPoint = win[2];
				totalPoint += win[3];
				totalPoint += win[4];
				totalPoint += win[5] * 2;
				totalPoint += win[6];
				totalPoint += win[7] * 2;
				for (int k = 1; k <= 29; k++)
				{
					if (GoUtil.HasBit(win[0], k))
					{
						totalPoint += pointlist0[k];
					}
					if (k <= 14)
					{
						if (GoUtil.HasBit(win[1], k))
						{
							totalPoint += pointlist1[k];
						}
					}
				}
			}
			else
			{
				// Classic rules: each set bit is worth a fixed tai that depends on its word, with
				// weights 1, 2, 4, 5, 8 and 16 for words 0 to 5. E.g. two bits in win[0] and one
				// in win[1] give 2 + 2 = 4.
				totalPoint = GoUtil.BitCount(win[0]) + GoUtil.BitCount(win[1]) * 2 + GoUtil.BitCount(win[2]) * 4 + GoUtil.BitCount(win[3]) * 5 + GoUtil.BitCount(win[4]) * 8 + GoUtil.BitCount(win[5]) * 16;
			}
			// A dealer win adds 1 tai plus 2 per chain, e.g. chain 2 adds 1 + 4 = 5. scoreSequence
			// shows the same amounts.
			if (_winner == east)
			{
				totalPoint++;
				if (chain > 0)
				{
					totalPoint += chain * 2;
				}
			}
		}
		result["point"].AsInt = totalPoint;
		// Result codes: 0 no winner, 1 seat 0 won on a discard, 2 seat 0 won by self-draw, 7
		// another seat self-drew, 5 seat 0 discarded the winning tile, 6 another seat won off
		// someone else, in which case seat 0's coin stays 0.
		if (_winner < 0)
		{
			result["winner"].AsInt = 0;
		}
		else if (_winner == 0)
		{
			if (DrawWin(win))
			{
				result["winner"].AsInt = 2;
				// On a self-draw all three opponents pay. E.g. 9 tai, pointScore 1, base 3 gives
				// (9 + 3) * 3 = 36, plus the dealer bonus when seat 0 is not the dealer.
				coinChange = ((double)totalPoint * pointScore + baseScore) * 3.0;
				if (MjGameControl.east != 0)
				{
					// The dealer bonus uses MjGameControl.chain rather than the chain argument,
					// and is 1 + 2 * chain tai worth of currency.
					coinChange += (double)(1 + (int)MjGameControl.chain * 2) * pointScore;
				}
			}
			else
			{
				result["winner"].AsInt = 1;
				// On a discard win only the loser pays, so there is no factor of 3. The dealer
				// bonus is added only when the loser is the dealer.
				coinChange = (double)totalPoint * pointScore + baseScore;
				if (MjGameControl.east == loser)
				{
					coinChange += (double)(1 + (int)MjGameControl.chain * 2) * pointScore;
				}
			}
		}
		else if (DrawWin(win))
		{
			result["winner"].AsInt = 7;
			// Seat 0 pays a single share when another seat self-draws, plus the dealer bonus when
			// seat 0 is the dealer.
			coinChange = -((double)totalPoint * pointScore + baseScore);
			if (MjGameControl.east == 0)
			{
				coinChange -= (double)(1 + (int)MjGameControl.chain * 2) * pointScore;
			}
		}
		else if (loser == 0)
		{
			result["winner"].AsInt = 5;
			coinChange = -((double)totalPoint * pointScore + baseScore);
			if (MjGameControl.east == 0)
			{
				coinChange -= (double)(1 + (int)MjGameControl.chain * 2) * pointScore;
			}
		}
		else
		{
			result["winner"].AsInt = 6;
		}
		// The boost factor is applied only to gains, so losses are never scaled, e.g. a 36 gain
		// with factor 1.5 is reported as 54.
		if (coinChange > 0.0 && MjGameControl.coinUp != null)
		{
			coinChange *= (double)multiplier[MjGameControl.coinUp];
		}
		result["coin"].AsDouble = coinChange;
		result["map"].AsInt = MainHall.activeStage;
		// gameMode is chosen from godMode first. GameMode is only checked when godMode is 0 or any
		// other value not listed.
		if (MainHall.godMode == 1)
		{
			result["gameMode"] = "cheat";
		}
		else if (MainHall.godMode == 2)
		{
			result["gameMode"] = "cheatExpert";
		}
		else if (MainHall.godMode == 3)
		{
			result["gameMode"] = "cheatAdv";
		}
		else if (MjGameControl.GameMode == GameMode.Normal)
		{
			result["gameMode"] = "normal";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_20_50)
		{
			result["gameMode"] = "fourMatch_20_50";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_50_150)
		{
			result["gameMode"] = "fourmatch_50_150";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_100_300)
		{
			result["gameMode"] = "fourmatch_100_300";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_500_1500)
		{
			result["gameMode"] = "fourmatch_500_1500";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_1000_3000)
		{
			result["gameMode"] = "fourmatch_1000_3000";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_5000_15000)
		{
			result["gameMode"] = "fourmatch_5000_15000";
		}
		else if (MjGameControl.GameMode == GameMode.FourMatch_10000_30000)
		{
			result["gameMode"] = "fourmatch_10000_30000";
		}
		else if (MjGameControl.GameMode == GameMode.CustomMatch)
		{
			// A custom match is tagged public when MjGameControl.host is 1, otherwise private.
			if (MjGameControl.host == 1)
			{
				result["gameMode"] = "public";
			}
			else
			{
				result["gameMode"] = "private";
			}
		}
		else
		{
			result["gameMode"] = "quick";
		}
		result["rule"] = ((!MainHall.MjPlus) ? "standard" : "plus");
		result["rule"] = "plus";
		// xpUp is sent only when a boost key survived the check near the start of Setup.
		if (MjGameControl.xpUp != null)
		{
			result["xpUp"].AsFloat = multiplier[MjGameControl.xpUp];
		}
		// The loading overlay shown here stays up until OnBattleReport hides it. scoreSequence
		// waits on it before setting the buttons.
		Loading.Show();
		GameServer.reportBattle(result, OnBattleReport);
		StartCoroutine(scoreSequence(_winner, loser, east, chain, win));
	}

	/// <summary>
	/// Server callback for the battle report. On error it asks to resend and changes nothing. On
	/// success it applies the currency change, records, play count, possible ad and follow-up
	/// queries, so currency moves only after a successful report.
	/// </summary>
	private void OnBattleReport(string error, JSONClass message)
	{
		Loading.Hide();
		if (error != null)
		{
			ConfirmationWindow.Create(TextLocalization.Language.text("reportFail"), OnConfirmResend);
			return;
		}
		// godMode 0 and 1 move coins, and higher modes move credits, matching the credit check in
		// scoreSequence.
		InGameCurrency currency = ((MainHall.godMode < 2) ? InGameCurrency.coin : InGameCurrency.credit);
		if (coinChange > 0.0)
		{
			MjSave.earnCurrency(currency, coinChange);
		}
		else if (coinChange < 0.0)
		{
			// The loss is stored as negative, so it is negated into a positive cost, e.g.
			// coinChange -12 charges 12.
			MjSave.pay(new ItemCost(currency, 0.0 - coinChange));
		}
		// Top points are only raised by hands seat 0 won, using the reported total that includes
		// the dealer bonus tai.
		if (winner == 0 && result["point"].AsInt > (int)MjSave.instance.topPoint)
		{
			MjSave.instance.topPoint = (GameSecurity.safeInt)result["point"].AsInt;
		}
		if (MjSave.instance.coin > MjSave.instance.topCoin)
		{
			MjSave.instance.topCoin = MjSave.instance.coin;
		}
		GameServer.playerStats["topPoint"].AsInt = (int)MjSave.instance.topPoint;
		MjSave save = MjSave.instance;
		if (winner == 0)
			save.win = (GameSecurity.safeInt)((int)save.win + 1);
		GameServer.playerStats["win"].AsInt = (int)MjSave.instance.win;
		// Play count starts at 1 on first use and goes up once per successful report. It picks
		// which ad rate applies below.
		int playCount = 1;
		if (PlayerPrefs.HasKey("playCount"))
		{
			playCount = PlayerPrefs.GetInt("playCount") + 1;
		}
		PlayerPrefs.SetInt("playCount", playCount);
		// Ads only run in godMode 0 and while the gemBought achievement is missing or under 12000.
		if (MainHall.godMode == 0 && (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000))
		{
			float earlyAdRate = 0.25f;
			float laterAdRate = 0.4f;
			// Each rate can be overridden by a localization entry. The lookup returning its own
			// key is treated as having no entry. A value that fails to parse leaves the rate at 0,
			// because TryParse outputs 0 on failure.
			if (TextLocalization.Language.text("ad1") != "ad1")
			{
				float.TryParse(TextLocalization.Language.text("ad1"), out earlyAdRate);
			}
			if (TextLocalization.Language.text("ad2") != "ad2")
			{
				float.TryParse(TextLocalization.Language.text("ad2"), out laterAdRate);
			}
			float chartboostRate = 0.5f;
			if (TextLocalization.Language.text("cbrate") != "cbrate")
			{
				float.TryParse(TextLocalization.Language.text("cbrate"), out chartboostRate);
			}
			float admobRate = 0.5f;
			if (TextLocalization.Language.text("admobRate") != "admobRate")
			{
				float.TryParse(TextLocalization.Language.text("admobRate"), out admobRate);
			}
			// Turns the second rate into a cumulative threshold. With the defaults the roll picks
			// the first call below 0.5, the second below 1.0, and the third only at a roll of 1.0.
			admobRate += chartboostRate;
			// For the first 15 plays the chance of any ad is earlyAdRate, 0.25 by default; after
			// that it is laterAdRate, 0.4 by default.
			if (playCount <= 15)
			{
				if (UnityEngine.Random.value < earlyAdRate)
				{
					float roll = UnityEngine.Random.value;
					if (roll < chartboostRate)
					{
						AdsController.showChartboost();
					}
					else if (roll < admobRate)
					{
						AdsController.showAdmob();
					}
					else
					{
						AdsController.showApplovin();
					}
				}
			}
			else if (UnityEngine.Random.value < laterAdRate)
			{
				float roll = UnityEngine.Random.value;
				if (roll < chartboostRate)
				{
					AdsController.showChartboost();
				}
				else if (roll < admobRate)
				{
					AdsController.showAdmob();
				}
				else
				{
					AdsController.showApplovin();
				}
			}
		}
		// Both queries start after the currency change so the server sees the new totals; only the
		// achievement answer is acted on.
		GameServer.achieveQuery(OnAchieveUpdated);
		GameServer.dailyDoneQuery(OnDailyUpdated);
	}

	/// <summary>
	/// Requests collection of every trophy that is achieved, not yet collected, and listed in
	/// MjConfig titleBack. Each request is answered through OnTrophyCollected.
	/// </summary>
	private void OnAchieveUpdated(string error, string message)
	{
		for (int i = 0; i < GameServer.Trophy.Length; i++)
		{
			if (!GameServer.Trophy[i].collected && MjConfig.Instance.titleBack.ContainsKey(GameServer.Trophy[i].TrophyName) && GameServer.Trophy[i].achieved)
			{
				GameServer.trophyQuery(GameServer.Trophy[i].TrophyName, OnTrophyCollected);
			}
		}
	}

	private void OnDailyUpdated(string error, string message)
	{
	}

	/// <summary>
	/// Shows a notice with the collected item text from the server; failures are ignored without a
	/// message.
	/// </summary>
	private void OnTrophyCollected(string error, string message)
	{
		if (error != null)
			return;
		TextEffect.Notice(TextLocalization.Language.text("getItem", message));
	}

	/// <summary>
	/// Resends the same result object, so a retry reports the same coin change and flags as the
	/// failed attempt.
	/// </summary>
	private void OnConfirmResend(bool confirm)
	{
		if (confirm)
		{
			Loading.Show();
			GameServer.reportBattle(result, OnBattleReport);
		}
	}

	/// <summary>
	/// Reveal animation started by Setup with the same arguments and the same, possibly pruned, win
	/// array. It rebuilds point from 0 with the same tai amounts Setup summed, collects voice clips
	/// to play together, then fills in each seat's payment and decides which buttons to show.
	/// </summary>
	private IEnumerator scoreSequence(int winner, int loser, int east, int chain, int[] win)
	{
		yield return new WaitForSeconds(0.5f);
		// No winner: only the result text and a sound are shown. In a SingleMatch the Next button
		// stays hidden from Setup.
		if (winner < 0)
		{
			textList.Add("流局");
			MasterAudio.PlaySoundAndForget("x" + MjGameControl.soundID[0]);
			yield return new WaitForSeconds(0.5f);
			if (MjGameControl.GameMode != GameMode.SingleMatch)
			{
				nextButton.SetActive(true);
				quitButton.SetActive(true);
			}
			checkValidWinButton.SetActive(false);
		}
		else
		{
			List<string> strList = new List<string>();
			// Assumes the winner's hand holds at least 17 tiles, one per sprite slot.
			for (int j = 0; j < 17; j++)
			{
				handSprites[j].sprite2D = MjGameControl.instance.players[winner].Hand[j].sprite;
			}
			int start = ((winner < 0) ? 0 : winner);
			for (int i = 0; i < 4; i++)
			{
				// The tags are rebuilt in winner-first order, and the winner's and loser's tags
				// are highlighted.
				nametags[i].Setup(MjGameControl.playerNames[(start + i) % 4], string.Empty, (4 + start + i - east) % 4, winner == (start + i) % 4 || loser == (start + i) % 4);
			}
			hand.SetActive(true);
			point = 0;
			// The dealer gets 1 tai, then chain tai twice under two separate items. Together that
			// is 1 + 2 * chain, the same as Setup.
			if (winner == east)
			{
				AppendPoint("RESULT01", "１台", 1);
				strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "01");
				yield return new WaitForSeconds(0.5f);
				if (chain > 0)
				{
					AppendPoint("RESULT02", StringFunction.toFullWidthString(chain) + "台", chain);
					yield return new WaitForSeconds(0.5f);
					AppendPoint("RESULT04", StringFunction.toFullWidthString(chain) + "台", chain);
					yield return new WaitForSeconds(0.5f);
				}
			}
			// Extended rules: the count items come first, with win[5] and win[7] doubled as in
			// Setup. Then every set flag bit is shown using the name and tai tables, so the text
			// and the total come from the same index.
			if (MainHall.MjPlus && win.Length > 7)
			{
				if (win[2] > 0)
				{
					AppendPlusPoint("寶牌", StringFunction.toFullWidthString(win[2]) + "台", win[2]);
					yield return new WaitForSeconds(0.5f);
				}
				if (win[3] > 0)
				{
					AppendPlusPoint("花牌", StringFunction.toFullWidthString(win[3]) + "台", win[3]);
					strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
					yield return new WaitForSeconds(0.5f);
				}
				if (win[4] > 0)
				{
					AppendPlusPoint("風牌", StringFunction.toFullWidthString(win[4]) + "台", win[4]);
					strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "04");
					yield return new WaitForSeconds(0.5f);
				}
				if (win[5] > 0)
				{
					AppendPlusPoint("三元牌", StringFunction.toFullWidthString(2 * win[5]) + "台", win[5] * 2);
					strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "06");
					yield return new WaitForSeconds(0.5f);
				}
				if (win[6] > 0)
				{
					AppendPlusPoint("明槓", StringFunction.toFullWidthString(win[6]) + "台", win[6]);
					strList.Add("kong1" + MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex]);
					yield return new WaitForSeconds(0.5f);
				}
				if (win[7] > 0)
				{
					AppendPlusPoint("暗槓", StringFunction.toFullWidthString(2 * win[7]) + "台", win[7] * 2);
					strList.Add("kong2" + MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex]);
					yield return new WaitForSeconds(0.5f);
				}
				for (int bit = 1; bit <= 29; bit++)
				{
					if (GoUtil.HasBit(win[0], bit))
					{
						AppendPlusPoint(pointname0[bit], StringFunction.toFullWidthString(pointlist0[bit]) + "台", pointlist0[bit]);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + pointname0voice[bit]);
						yield return new WaitForSeconds(0.5f);
					}
				}
				for (int bit = 1; bit <= 14; bit++)
				{
					if (GoUtil.HasBit(win[1], bit))
					{
						AppendPlusPoint(pointname1[bit], StringFunction.toFullWidthString(pointlist1[bit]) + "台", pointlist1[bit]);
						if (bit == 1)
						{
							strList.Add(pointname1voice[bit] + MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex]);
						}
						yield return new WaitForSeconds(0.5f);
					}
				}
				// When nothing scored, a 0-tai line is still shown so the list is never empty.
				if (point == 0)
				{
					AppendPlusPoint("屁胡", "０台", 0);
					strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "39");
					yield return new WaitForSeconds(0.5f);
				}
				MjGameControl.playSoundList(strList);
			}
			else
			{
				// Classic rules: each bit has a fixed label key and tai value. The values match
				// Setup's per-word weights: 16 for win[5], 8 for win[4], 5 for win[3], 4 for
				// win[2], 2 for win[1] and 1 for win[0].
				if (win[5] != 0)
				{
					if (GoUtil.HasBit(win[5], 1))
					{
						AppendPoint("RESULT41", "１６台", 16);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "16");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[5], 2))
					{
						AppendPoint("RESULT40", "１６台", 16);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "33");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[5], 3))
					{
						AppendPoint("RESULT38", "１６台", 16);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "32");
						yield return new WaitForSeconds(0.5f);
					}
				}
				if (win[4] != 0)
				{
					if (GoUtil.HasBit(win[4], 1))
					{
						AppendPoint("RESULT36", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "24");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 2))
					{
						AppendPoint("RESULT35", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "29");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 3))
					{
						AppendPoint("RESULT37", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "30");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 4))
					{
						AppendPoint("RESULT34", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "34");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 5))
					{
						AppendPoint("RESULT33", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "23");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 6))
					{
						AppendPoint("RESULT32", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "27");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 7))
					{
						AppendPoint("RESULT31", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "26");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 8))
					{
						AppendPoint("RESULT29", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "31");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[4], 9))
					{
						AppendPoint("RESULT30", "８台", 8);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "25");
						yield return new WaitForSeconds(0.5f);
					}
				}
				if (win[3] != 0 && GoUtil.HasBit(win[3], 1))
				{
					AppendPoint("RESULT28", "５台", 5);
					strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "22");
					yield return new WaitForSeconds(0.5f);
				}
				if (win[2] != 0)
				{
					if (GoUtil.HasBit(win[2], 1))
					{
						AppendPoint("RESULT24", "４台", 4);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "28");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[2], 2))
					{
						AppendPoint("RESULT25", "４台", 4);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "19");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[2], 3))
					{
						AppendPoint("RESULT26", "４台", 4);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "20");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[2], 4))
					{
						AppendPoint("RESULT27", "４台", 4);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "21");
						yield return new WaitForSeconds(0.5f);
					}
				}
				if (win[1] != 0)
				{
					if (GoUtil.HasBit(win[1], 1))
					{
						AppendPoint("RESULT23", "２台", 2);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "14");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[1], 2))
					{
						AppendPoint("RESULT22", "２台", 2);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "35");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[1], 3))
					{
						AppendPoint("RESULT21", "２台", 2);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "17");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[1], 4))
					{
						AppendPoint("RESULT20", "２台", 2);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "13");
						yield return new WaitForSeconds(0.5f);
					}
				}
				if (win[0] != 0)
				{
					if (GoUtil.HasBit(win[0], 1))
					{
						AppendPoint("RESULT19", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "10");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 2))
					{
						// This item adds its tai but queues no voice clip.
						AppendPoint("RESULT18", "１台", 1);
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 3))
					{
						AppendPoint("RESULT17", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "11");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 4))
					{
						AppendPoint("RESULT16", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "37");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 5))
					{
						AppendPoint("RESULT15", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "09");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 6))
					{
						AppendPoint("RESULT43", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "06");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 7))
					{
						AppendPoint("RESULT44", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "06");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 8))
					{
						AppendPoint("RESULT45", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "06");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 9))
					{
						AppendPoint("RESULT50", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 10))
					{
						AppendPoint("RESULT51", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 11))
					{
						AppendPoint("RESULT52", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 12))
					{
						AppendPoint("RESULT53", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 13))
					{
						AppendPoint("RESULT46", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 14))
					{
						AppendPoint("RESULT47", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 15))
					{
						AppendPoint("RESULT48", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 16))
					{
						AppendPoint("RESULT49", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "05");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 17))
					{
						AppendPoint("RESULT09", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "04");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 18))
					{
						AppendPoint("RESULT08", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "04");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 19))
					{
						AppendPoint("RESULT06", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "02");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 20))
					{
						AppendPoint("RESULT05", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "03");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 21))
					{
						AppendPoint("RESULT07", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "38");
						yield return new WaitForSeconds(0.5f);
					}
					if (GoUtil.HasBit(win[0], 22))
					{
						AppendPoint("RESULT11", "１台", 1);
						strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "12");
						yield return new WaitForSeconds(0.5f);
					}
				}
				if (point == 0)
				{
					AppendPoint("RESULT42", "０台", 0);
					strList.Add(MjGameControl.soundID[MjGameControl.instance.nameTags[0].faceImageIndex] + "39");
					yield return new WaitForSeconds(0.5f);
				}
				MjGameControl.playSoundList(strList);
			}
			// Recomputes the payment from the animated total. E.g. 5 tai, pointScore 1 and base 3
			// give tScore 8, and a self-draw makes scoreGain 24.
			double tScore = (double)point * pointScore + baseScore;
			double scoreGain = (DrawWin(win) ? (tScore * 3.0) : tScore);
			// The boost is applied only to seat 0's own win and is truncated to a whole number,
			// unlike the unrounded value reported in Setup.
			if (winner == 0 && MjGameControl.coinUp != null)
			{
				scoreGain = (int)(scoreGain * (double)multiplier[MjGameControl.coinUp]);
			}
			// The dealer bonus goes on top when a non-dealer self-draws (the dealer is one of the
			// payers) or when the dealer discarded the winning tile.
			if ((DrawWin(win) && winner != MjGameControl.east) || loser == MjGameControl.east)
			{
				scoreGain += (double)(1 + (int)MjGameControl.chain * 2) * pointScore;
			}
			nametags[0].Setup(MjGameControl.playerNames[winner], (MainHall.godMode >= 2) ? StringFunction.ChangeString(scoreGain) : StringFunction.MjStringChange(scoreGain), (4 + winner - east) % 4, true);
			// On a self-draw each opponent shows minus tScore, and the dealer among them also
			// shows minus the dealer bonus.
			if (DrawWin(win))
			{
				for (int i = 1; i < 4; i++)
				{
					if ((start + i) % 4 == MjGameControl.east)
					{
						nametags[i].Setup(MjGameControl.playerNames[(start + i) % 4], (MainHall.godMode >= 2) ? StringFunction.ChangeString(0.0 - tScore - (double)(1 + (int)MjGameControl.chain * 2) * pointScore) : StringFunction.MjStringChange(0.0 - tScore - (double)(1 + (int)MjGameControl.chain * 2) * pointScore), (4 + start + i - east) % 4, false);
					}
					else
					{
						nametags[i].Setup(MjGameControl.playerNames[(start + i) % 4], (MainHall.godMode >= 2) ? StringFunction.ChangeString(0.0 - tScore) : StringFunction.MjStringChange(0.0 - tScore), (4 + start + i - east) % 4, false);
					}
				}
			}
			else
			{
				// On a discard win only the loser shows a payment, including the dealer bonus when
				// the loser is the dealer; the others show 0.
				for (int i = 1; i < 4; i++)
				{
					if (loser == (start + i) % 4)
					{
						if (loser == east)
						{
							nametags[i].Setup(MjGameControl.playerNames[(start + i) % 4], (MainHall.godMode >= 2) ? StringFunction.ChangeString(0.0 - tScore - (double)(1 + (int)MjGameControl.chain * 2) * pointScore) : StringFunction.MjStringChange(0.0 - tScore - (double)(1 + (int)MjGameControl.chain * 2) * pointScore), (4 + start + i - east) % 4, true);
						}
						else
						{
							nametags[i].Setup(MjGameControl.playerNames[(start + i) % 4], (MainHall.godMode >= 2) ? StringFunction.ChangeString(0.0 - tScore) : StringFunction.MjStringChange(0.0 - tScore), (4 + start + i - east) % 4, true);
						}
					}
					else
					{
						nametags[i].Setup(MjGameControl.playerNames[(start + i) % 4], StringFunction.ChangeString(0), (4 + start + i - east) % 4, false);
					}
				}
			}
			// Waits until the report callback has hidden the overlay, so the balance checks below
			// see the currency after this hand.
			while (Loading.isShowing)
			{
				yield return null;
			}
			int stage = ((MainHall.extraStage >= 0) ? MainHall.extraStage : MainHall.activeStage);
			quitButton.SetActive(true);
			// Credit modes: Next is offered only while credit is positive, and a zero or negative
			// credit is reset to 0.
			if (MainHall.godMode >= 2)
			{
				if ((int)MjSave.instance.credit <= 0)
				{
					MjSave.instance.credit = (GameSecurity.safeInt)0;
					TextEffect.Notice(TextLocalization.Language.text("cannotAffordCredit"));
					TextEffect.Notice(TextLocalization.Language.text("cannotAffordCredit"));
					TextEffect.Notice(TextLocalization.Language.text("cannotAffordCredit"));
					nextButton.SetActive(false);
				}
				else
				{
					nextButton.SetActive(true);
				}
				checkValidWinButton.SetActive(true);
			}
			else if (MjSave.instance.coin >= MjConfig.PointValue(stage) * 40.0 && stage > 0)
			{
				if (MjGameControl.GameMode == GameMode.Normal)
				{
					nextButton.SetActive(true);
					checkValidWinButton.SetActive(true);
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch)
				{
					// Next is offered while game is below 3, after a draw, or when the dealer won.
					// Otherwise Next stays hidden and an interstitial may show under the same
					// gemBought rule as in OnBattleReport.
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
						checkValidWinButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.CustomMatch)
				{
					// Custom matches also continue while round + 1 is below circle, and never show
					// an ad here.
					if (MjGameControl.round + 1 < MjGameControl.circle || MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_20_50)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
						checkValidWinButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_50_150)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
						checkValidWinButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_100_300)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
						checkValidWinButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_500_1500)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_1000_3000)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_5000_15000)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
						checkValidWinButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else if (MjGameControl.GameMode == GameMode.FourMatch_10000_30000)
				{
					if (MjGameControl.game < 3 || winner < 0 || winner == east)
					{
						nextButton.SetActive(true);
						checkValidWinButton.SetActive(true);
					}
					else
					{
						nextButton.SetActive(false);
						if (GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
						{
							AdsController.showApplovin();
						}
					}
				}
				else
				{
					nextButton.SetActive(false);
				}
			}
			else if (stage == 0)
			{
				// Stage 0 has no coin requirement, so Next is always offered.
				nextButton.SetActive(true);
			}
			else
			{
				nextButton.SetActive(false);
				TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
				TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
				TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
			}
			// This last step decides the check button's final state and overrides whatever the
			// mode branches set: it shows whenever seat 0 did not win.
			if (winner != 0)
			{
				checkValidWinButton.SetActive(true);
			}
			else
			{
				checkValidWinButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Adds one extended-rules item. txt is shown as given, not looked up. The label shows three
	/// rows: points worth, base and total. E.g. point 6, pointScore 2, base 6 gives 12, 6 and 18,
	/// formatted with group separators and no decimals. The total is also copied to
	/// MjHand.ptscoreVail.
	/// </summary>
	private void AppendPlusPoint(string txt, string score, int _point)
	{
		point += _point;
		textList.Add(txt);
		scoreList.Add(score);
		double pointTotal = (double)point * pointScore;
		double total = pointTotal + baseScore;
		if (MainHall.godMode >= 2)
		{
			scoreLabel.text = pointTotal.ToString("N0") + "\n" + baseScore.ToString("N0") + "\n" + total.ToString("N0");
		}
		else
		{
			scoreLabel.text = pointTotal.ToString("N0") + "\n" + baseScore.ToString("N0") + "\n" + total.ToString("N0");
		}
		scoreTitle.text = TextLocalization.Language.text("MA412") + "\n" + TextLocalization.Language.text("MA413") + "\n" + TextLocalization.Language.text("MA414");
		// Keeps the list scrolled to the newest entry as items are added.
		textList.scrollValue = 1f;
		MjHand.ptscoreVail = total;
	}

	/// <summary>
	/// Classic counterpart of AppendPlusPoint. txt is a localization key and is translated before
	/// display, and MjHand.ptscoreVail is not updated.
	/// </summary>
	private void AppendPoint(string txt, string score, int _point)
	{
		point += _point;
		textList.Add(TextLocalization.Language.text(txt));
		scoreList.Add(score);
		double pointTotal = (double)point * pointScore;
		double total = pointTotal + baseScore;
		if (MainHall.godMode >= 2)
		{
			scoreLabel.text = pointTotal.ToString("N0") + "\n" + baseScore.ToString("N0") + "\n" + total.ToString("N0");
		}
		else
		{
			scoreLabel.text = pointTotal.ToString("N0") + "\n" + baseScore.ToString("N0") + "\n" + total.ToString("N0");
		}
		scoreTitle.text = TextLocalization.Language.text("MA412") + "\n" + TextLocalization.Language.text("MA413") + "\n" + TextLocalization.Language.text("MA414");
		textList.scrollValue = 1f;
	}

	/// <summary>
	/// Self-draw test: the extended rules keep the flag in bit 20 of win[0], classic rules in bit
	/// 19. It is only trusted as extended when win has more than 7 words.
	/// </summary>
	private bool DrawWin(int[] _win)
	{
		if (MainHall.MjPlus && _win.Length > 7)
		{
			return GoUtil.HasBit(_win[0], 20);
		}
		return GoUtil.HasBit(_win[0], 19);
	}

	/// <summary>
	/// Maps a fan count to tai: 0 and 1 give 1; 2 to 8 give 4, 8, 16, 32, 64, 96, 128. Above 8 each
	/// extra fan adds 64, e.g. 10 gives 2 * 64 + 128 = 256. Negative input gives 0.
	/// </summary>
	public static int MjFanToTai(int _point)
	{
		if (_point > -1 && _point < 9)
		{
			switch (_point)
			{
			default:
				return 0;
			case 0:
			case 1:
				return 1;
			case 2:
				return 4;
			case 3:
				return 8;
			case 4:
				return 16;
			case 5:
				return 32;
			case 6:
				return 64;
			case 7:
				return 96;
			case 8:
				return 128;
			}
		}
		if (_point > 8)
		{
			return (_point - 8) * 64 + 128;
		}
		return 0;
	}
}

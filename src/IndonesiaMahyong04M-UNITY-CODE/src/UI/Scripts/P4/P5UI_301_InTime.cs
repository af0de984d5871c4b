/*
 * Charges the entry cost for the current stage, three times its point value in coin, and reports
 * the spend to the server.
 */
using UnityEngine;
using ZallaDexLogin;

public class P5UI_301_InTime : MonoBehaviour
{
	public static int estage;

	public static void payCost()
	{
		// A non-negative extraStage takes priority over activeStage; stage 2 costs 3 × 30 = 90
		// coins.
		estage = MainHall.extraStage >= 0 ? MainHall.extraStage : MainHall.activeStage;
		ItemCost cost = new ItemCost(InGameCurrency.coin, MjConfig.PointValue(estage) * 3);
		MjSave.pay(cost);
		GameServer.statsQuery(new StatsQuery(StatsAction.spend, "coin", (int)cost.amount), GameServer.EmptyCallback);
	}
}

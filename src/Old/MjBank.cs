/*
 * Drives the panel for the coin-producing building held in entry 0 of GameServer.BuildList.
 * OnEnable fills the level, a coin meter, this rank's and the next rank's production, and a
 * cooldown timer that Update keeps ticking. Upgrade either finishes a pending upgrade at once, or
 * prices the next rank from GameServer.BuildReq and, once confirmed and affordable, sends an
 * upgrade query followed by a complete query. Collect asks the server for the stored reward and
 * credits it locally. Each successful server reply reruns OnEnable to refresh the panel.
 */
using ZallaDexLogin;
using UnityEngine;
using SimpleJSON;
using System.Text;
using DarkTonic.MasterAudio;

public class MjBank : MonoBehaviour
{
    public UISprite[] coinSprites = new UISprite[10];
    public UILabel lvLabel;
    public UILabel des;

    public UILabel timerLabel;
    public GameObject upgradeButton;

    /// <summary>
    /// Price picked in Upgrade and reused by OnUpgradeConfirm for the afford check and by
    /// onUpgradeBought for payment, so all three steps see one value.
    /// </summary>
    ItemCost cost;

	void OnEnable()
	{
        Debug.Log("if build list is null?" + GameServer.BuildList.Length);
        lvLabel.text = "Lv" + GameServer.BuildList[0].rank.ToString();
        // One coin fills per 2160 seconds since the cooldown time. For example, 5400 s elapsed
        // gives 2 after truncation, and 21600 s fills all ten sprites.
        SetCoinSprite((int)((GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds / (60 * 36)));

        StringBuilder content = new StringBuilder();
        content.Append(TextLocalization.Language.text("prodRate")).Append("\n");
        content.Append(productionAt(GameServer.BuildList[0].rank).ToString()).Append("\n");
        content.Append(TextLocalization.Language.text("prodRateNext")).Append("\n");
        content.Append(productionAt(GameServer.BuildList[0].rank + 1).ToString());
        des.text = content.ToString();

        // Rank 200 and above hides the upgrade button.
        if (GameServer.BuildList[0].rank > 199)
        {
            upgradeButton.SetActive(false);
        }

        // Seconds left of a 21600-second cooldown; for example, 3600 s after the cooldown time
        // leaves 18000. Zero or less clears the label and stops Update from polling.
        double timeleft = 21600 - (GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds;

        if (timeleft <= 0)
        {
            timerLabel.text = string.Empty;
            countingDown = false;
        }
        else
        {
            timerLabel.text = TextLocalization.Language.timer((int)timeleft);
            countingDown = true;
        }
	}
    /// <summary>
    /// Set by OnEnable and cleared once the cooldown ends; while it is false, Update does nothing.
    /// </summary>
    bool countingDown = false;

    void Update()
    {
        if (!countingDown) return;

        // Refreshes only on frames whose count is a multiple of 4.
        if (Time.frameCount % 4 > 0) return;

        double timeleft = 21600 - (GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds;

        if (timeleft <= 0)
        {
            timerLabel.text = string.Empty;
            countingDown = false;
        }
        else
        {
            timerLabel.text = TextLocalization.Language.timer((int)timeleft);
        }
    }

    /// <summary>
    /// Sprites with an index below filledCount get the filled name and the rest get the empty one.
    /// A count above the array length fills all of them, and zero or a negative count fills none.
    /// </summary>
    public void SetCoinSprite(int filledCount)
    {
        for (int i = 0; i < coinSprites.Length; i++)
        {
            if (i < filledCount)
            {
                coinSprites[i].spriteName = "PIC21104";
            }
            else
            {
                coinSprites[i].spriteName = "PIC21103";
            }
        }
    }

    /// <summary>
    /// Linear scan of BuildReq's array for the coinProd row with this rank; returns -1 when no row
    /// matches.
    /// </summary>
    int GetBrIDX(int rank)
    {
        for (int i = 0; i < GameServer.BuildReq["array"].Count; i++)
        {
            if ((string)GameServer.BuildReq["array"][i]["type"] == "coinProd" && GameServer.BuildReq["array"][i]["rank"].AsInt == rank)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Prices the next rank from its row: a currency field of gem selects gems, any other value
    /// means coin, and the price field gives the amount.
    /// </summary>
    ItemCost Cost()
    {
        int brIdx = GetBrIDX(GameServer.BuildList[0].rank + 1);
        return new ItemCost((string)GameServer.BuildReq["array"][brIdx]["currency"] == "gem" ? InGameCurrency.gem : InGameCurrency.coin, GameServer.BuildReq["array"][brIdx]["price"].AsInt);
    }

    /// <summary>
    /// Ranks below 2 yield a fixed 20. Higher ranks use their row's price divided by 10 with
    /// integer division, so a price of 1250 gives 125.
    /// </summary>
    int productionAt(int rank)
    {
        if (rank < 2) return 20;
        int brIdx = GetBrIDX(rank);
        return GameServer.BuildReq["array"][brIdx]["price"].AsInt / 10;
    }

    public void Upgrade()
    {
        // When upgrade is above zero, no price is asked and the reply goes straight to
        // onUpgradeComplete.
        if (GameServer.BuildList[0].upgrade > 0)
        {
            // instant complete
            GameServer.buildQuery(new BuildQuery(BuildAction.complete, GameServer.BuildList[0].id, 0), onUpgradeComplete);
        }
        else
        {
            cost = Cost();
            ConfirmationWindow.Create(TextLocalization.Language.text("21202"), cost, OnUpgradeConfirm);
        }
    }

    void OnUpgradeConfirm(bool confirm)
    {
        if (!confirm) return;

        // Refuses before any server call, so nothing is sent or charged when the player is short.
        if (!MjSave.canAfford(cost))
        {
            TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
            return;
        }

        Debug.Log("金庫升級");
        Loading.Show();
        // The loading overlay shown here stays up through onUpgradeBought and is hidden only in
        // onUpgradeComplete or on an error.
        GameServer.buildQuery(new BuildQuery(BuildAction.upgrade, GameServer.BuildList[0].id, GameServer.BuildList[0].type, 0), onUpgradeBought);
    }

    void onUpgradeBought(string error, string message)
    {
        if (error != null) { Loading.Hide(); return; }
        // A successful upgrade is followed at once by a complete query. The cost is deducted
        // locally right after sending it, without waiting for that reply.
        GameServer.buildQuery(new BuildQuery(BuildAction.complete, GameServer.BuildList[0].id, 0), onUpgradeComplete);
        MjSave.pay(cost);
    }

    void onUpgradeComplete(string error, string message)
    {
        Loading.Hide();
        if (error != null) { return; }

        // Reruns OnEnable to redraw the rank, production, button and timer from the updated build
        // list.
        OnEnable();

        TextEffect.Notice(TextLocalization.Language.text("21110") + " Lv" + GameServer.BuildList[0].rank.ToString());
    }

    public void Collect()
    {
        Loading.Show();
        GameServer.buildQuery(new BuildQuery(BuildAction.collect, GameServer.BuildList[0].id, 0), onCollect);
    }

    void onCollect(string error, string message)
    {
        Loading.Hide();
        if (error != null) { return; }

        OnEnable();

        // The reply is expected to be a JSON object whose reward field holds the collected coins.
        JSONClass jsonObj = (JSONClass)JSONNode.Parse(message);
        int coin = jsonObj["reward"].AsInt;
        MjSave.earnCurrency(InGameCurrency.coin, coin);
        TextEffect.Notice(TextLocalization.Language.text("getCoin") + coin.ToString("N0"));

        // Collecting changes the cooldown, so the comeback notification is rescheduled from it.
        MjHUD.instance.UpdateLocalNotifications();
    }
}

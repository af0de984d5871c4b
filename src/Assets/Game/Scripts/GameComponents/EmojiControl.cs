/*
 * Shows chat text and emoji over four seats and sends the local player's picks to the server.
 * Codes starting with T map through txtDict to a line of text, and codes starting with E map
 * through emoDict to a sprite name. Each seat keeps one coroutine per kind, so a new message of
 * that kind replaces the one still on screen.
 */
using System.Collections;
using System.Collections.Generic;
using ZalladexConnection;
using UnityEngine;

public class EmojiControl : MBehaviour
{
	public static EmojiControl Instance;
	static Dictionary<string, string> txtDict = new Dictionary<string, string>()
	{{"T01", "請多多指教!"},
	{"T02", "摸不到好牌…"},
	{"T03", "準備聽牌!"},
	{"T04", "感謝各位!"},
	{"T05", "快放槍給我"},
	{"T06", "風水輪流轉!"},
	{"T07", "牌都在我手上"}};
	static Dictionary<string, string> emoDict = new Dictionary<string, string>()
	{{"E01", "Alto_Express_1"},
	{"E02", "Alto_Express_2"},
	{"E03", "Alto_Express_3"},
	{"E04", "Alto_Express_4"},
	{"E05", "Alto_Express_5"},
	{"E06", "Alto_Express_6"},
	{"E07", "Alto_Express_7"},
	{"E08", "Alto_Express_8"},
	{"E09", "Alto_Express_9"},
	{"E10", "Alto_Express_10"},
	{"E11", "Alto_Express_11"},
	{"E12", "Alto_Express_12"},
	{"E13", "Alto_Express_13"},
	{"E14", "Alto_Express_14"},
	{"E15", "Alto_Express_15"},
	{"E16", "Alto_Express_16"},
	{"E17", "Alto_Express_17"},
	{"E18", "Alto_Express_18"},
	{"E19", "Alto_Express_19"},
	{"E20", "Alto_Express_20"},
	{"E21", "Alto_Express_21"},
	{"E22", "Alto_Express_22"},
	{"E23", "Alto_Express_23"},
	{"E24", "Alto_Express_24"},
	{"E25", "Alto_Express_25"},
	{"E26", "Alto_Express_26"},
	{"E27", "Alto_Express_27"},
	{"E28", "Alto_Express_28"},
	{"E29", "Alto_Express_29"},
	{"E30", "Alto_Express_30"}};

	public ButtonSwitchPanel closeButton;

	public UILabel[] chatText = new UILabel[4];
	public UISprite[] chatEmo = new UISprite[4];
	public AnimationCurve emoScale;
	Coroutine[] txtShowing = new Coroutine[4];	// a newer message of a seat stops the older one's fade
	Coroutine[] emoShowing = new Coroutine[4];

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// player indexes the four-slot arrays, so it must be 0 to 3. An empty msg throws at msg[0],
	/// codes with other first letters are ignored, and a code missing from its dictionary throws
	/// once the coroutine runs.
	/// </summary>
	public void ShowMsg(int player, string msg)
	{
		if (msg[0] == 'T')
		{
			if (txtShowing[player] != null)
				StopCoroutine(txtShowing[player]);
			txtShowing[player] = StartCoroutine(showTxt(player, msg));
		}
		else if (msg[0] == 'E')
		{
			if (emoShowing[player] != null)
				StopCoroutine(emoShowing[player]);
			emoShowing[player] = StartCoroutine(showEmo(player, msg));
		}
	}
	IEnumerator showTxt(int player, string msg)
	{
		chatText[player].text = txtDict[msg];
		chatText[player].alpha = 1;
		chatText[player].SetActive(true);
		float timer = 0;
		// The text stays at full alpha for 0.8 s. After that, timer grows by 3.3 per second, so
		// the fade takes about 0.3 s, and unscaled time keeps it running when the time scale is
		// zero.
		while (timer < 0.8F)
		{
			yield return null;
			timer += Time.unscaledDeltaTime;
		}
		timer = 0;
		while (timer < 1F)
		{
			yield return null;
			timer += Time.unscaledDeltaTime * 3.3F;
			chatText[player].alpha = Mathf.Lerp(1F, 0F, timer);
		}
		chatText[player].SetActive(false);
	}
	IEnumerator showEmo(int player, string msg)
	{
		chatEmo[player].spriteName = emoDict[msg];
		chatEmo[player].alpha = 1;
		chatEmo[player].SetActive(true);
		float timer = 0;
		while (timer < 1F)
		{
			// Scale follows emoScale over one second and is evaluated before each yield; the fade
			// that follows matches showTxt.
			timer += Time.unscaledDeltaTime;
			chatEmo[player].transform.localScale = emoScale.Evaluate(timer) * Vector3.one;
			yield return null;
		}
		timer = 0;
		while (timer < 1F)
		{
			yield return null;
			timer += Time.unscaledDeltaTime * 3.3F;
			chatEmo[player].alpha = Mathf.Lerp(1F, 0F, timer);
		}
		chatEmo[player].SetActive(false);
	}
	public void SendMsg(string msg)
	{
		// The code is sent only outside single player, but the close button's release handler runs
		// in either case.
		if (MjGameControl.instance.enabled && MjGameControl.GameMode != GameMode.SinglePlayer)
		{
			TcpFormPlain req = new TcpFormPlain();
			req.AddField("evnt", "chat");
			req.AddField("msg", msg);
			MultiplayerNetwork.instance.Query(req);
		}
		closeButton.OnPress(false);
	}
	public void Toggle(bool active)
	{
		closeButton.targetPanel.SetActive(active);
		closeButton.SetActive(false);
	}
}

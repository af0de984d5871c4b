/*
 * Connects the invite and share buttons to server calls. Sharing builds a one-line summary of
 * level, top coins and top points from saved data and localized labels. Inviting rewards coins for
 * each invited friend. The server is first asked to record the earning, and the same amount is
 * credited locally only when it reports no error; frdInvited carries the friend count between the
 * two callbacks.
 */
using UnityEngine;
using System.Text;
using ZallaDexLogin;

public class P5UI_200 : MonoBehaviour {
	public UITexture                m_HeadTexture;
	public UISprite m_TitleBack;
	public UISprite m_TitleWord1;
	public UISprite m_TitleWord2;
	public UISprite m_TitleWord3;
	public UILabel m_HighestGold;
	public UILabel m_FriendGold;
	public UILabel m_GoldName;
	public UILabel m_HighestTai;
	public UILabel m_FriendTai;
	public UILabel m_TaiName;
	public UISprite m_InviteIcon;
	public UISprite m_ShareIcon;
	public GameObject               m_InviteButton;
	public GameObject               m_ShareButton;

	private int frdInvited;

	void Start () {
		Init();
	}

	public void Init () {
		UIEventListener.Get(m_InviteButton).onClick     = OnInviteClick;
		UIEventListener.Get(m_ShareButton).onClick = OnShareClick;
	}

	void OnInviteClick(GameObject m_Go){
		ZallaDexLogin.GameServer.inviteFB (TextLocalization.Language.text("inviteTitle"), reqCompleted);
	}
	void OnShareClick(GameObject m_Go){
		StringBuilder str = new StringBuilder();
		str.Append(TextLocalization.Language.text("playerLvl"));
		str.Append(MjSave.instance.level.ToString("N0"));
		str.Append(",");
		str.Append(TextLocalization.Language.text("topCoin"));
		str.Append(StringFunction.MjCoinString(MjSave.instance.topCoin));
		str.Append(",");
		str.Append(TextLocalization.Language.text("topPoint"));
		str.Append(MjSave.instance.topPoint.ToString("N0"));
		GameServer.shareToFB("https://play.google.com/store/apps/details?id=com.zalladex.StreetGambler", TextLocalization.Language.text("shareTitle"), TextLocalization.Language.text("shareCaption"), str.ToString(), "http://www.studio-site.example/P5d180x120CH.png");
	}
	
	private void reqCompleted(string err, string[] friends)
	{
		if (err != null) // 邀請沒成功
			return;
		// An error or an empty friend list ends here with no reward; for example, three friends
		// produce a request for 3000 coins.
		if (friends != null && friends.Length > 0) {
			Loading.Show();
			frdInvited = friends.Length;
			GameServer.statsQuery(new StatsQuery(StatsAction.earn, @"coin", frdInvited * 1000), CoinAdded);
		}
	}
	
	private void CoinAdded (string error, string message) {
		// The loading indicator shown before the request is hidden whatever the result.
		Loading.Hide();
		if (error != null)
			return;
		MjSave.earnCurrency(InGameCurrency.coin, frdInvited * 1000);
		TextEffect.Notice(TextLocalization.Language.text("getCoin") + (frdInvited * 1000).ToString("N0"));
	}
}

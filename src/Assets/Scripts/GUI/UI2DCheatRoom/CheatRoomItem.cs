/*
 * Shows one row of the room list. Setup fills the labels from a room's JSON and keeps that JSON
 * for the press handler. The filled name slots n2..n4 decide the player-count text, and a present
 * n4 marks the room full, dimmed and unclickable. Pressing darkens the sprite and dragging cancels
 * the press. A release without a drag joins at once when host is 1 or a friend; otherwise it
 * offers to add the host as a friend.
 */
using UnityEngine;
using SimpleJSON;
using System.Linq;
using ZallaDexLogin;
using DarkTonic.MasterAudio;
using ZalladexConnection;

public class CheatRoomItem : MBehaviour
{
	public UILabel availLable;
	public UILabel roundLabel;
	public UILabel timeLabel;
	public UILabel swapTimeLabel;
	public UILabel playerCountLabel;
	public UISprite dim;

	/// <summary>
	/// Fetches the sprite on first use, so callers work even if they run before Awake.
	/// </summary>
	private UISprite mySprite {
		get {
			if (toGetSprite)
				GetSprite();
			return _mySprite;
		}
	}

	private UISprite _mySprite;
	private bool isDragged = false;
	private bool toGetSprite = true;
	private float origSize;
	private Color origColor, greyColor;
	private SimpleJSON.JSONClass data;

	void Awake()
	{
		if (toGetSprite)
			GetSprite();
	}

	public void Setup(SimpleJSON.JSONClass json)
	{
		data = json;
		// Host id 1 is labelled public; any other host id is labelled private.
		availLable.text = TextLocalization.Language.text(json["host"].AsInt == 1? "public" : "private");
		// Room types 21, 22 and 23 map to 1, 2 and 4 games; any other value leaves the previous
		// text.
		switch(json["roomType"].AsInt){
		case 21:
			roundLabel.text = TextLocalization.Language.text("1game");
			break;
		case 22:
			roundLabel.text = TextLocalization.Language.text("2game");
			break;
		case 23:
			roundLabel.text = TextLocalization.Language.text("4game");
			break;
		}
		// The key is built from the value, e.g. timeLimit 5 gives "5sec".
		timeLabel.text = TextLocalization.Language.text(((string)json["timeLimit"]) + "sec");
		if (json["n4"] != null) {
			dim.enabled = true;
			collider.enabled = false;
			playerCountLabel.text = TextLocalization.Language.text("fullRoom");
		} else {
			dim.enabled = false;
			collider.enabled = true;
			// Assumes slots fill in order: no n2 means three more are needed, no n3 two, otherwise
			// one.
			if (json["n2"] == null) {
				playerCountLabel.text = TextLocalization.Language.text("need3");
			}else if(json["n3"] == null){
				playerCountLabel.text = TextLocalization.Language.text("need2");
			}else{
				playerCountLabel.text = TextLocalization.Language.text("need1");
			}
		}

		swapTimeLabel.enabled = (json["mode"].AsInt & 2) == 2;

		SetActive(true);
	}

	/// <summary>
	/// Stores the base colour and a half-brightness copy with alpha 1, e.g. (1, 0.8, 0.6) becomes
	/// (0.5, 0.4, 0.3).
	/// </summary>
	void GetSprite()
	{
		toGetSprite = false;
		_mySprite = GetComponent<UISprite>();
		origSize = this.transform.localScale.x;
		origColor = mySprite.color;
		greyColor = new Color(origColor.r * 0.5f, origColor.g * 0.5f, origColor.b * 0.5f, 1f);
	}

	public void OnPress(bool pressed)
	{
		if (pressed) {
			mySprite.color = greyColor;
			isDragged = false;
		}
		else {
			// After a drag the release does nothing; OnDrag has already restored the colour.
			if (isDragged) return;
			
			mySprite.color = origColor;
			
			MasterAudio.PlaySoundAndForget("Click");
			// A full room is ignored even if its collider still receives the press.
			if (data["n4"] == null) {
				int i_hostID = data["host"].AsInt;
				MjGameControl.host = i_hostID;
				MainHall.MjTitleUIPlus = swapTimeLabel.enabled;
				if (i_hostID == 1) {
					MjGameControl.PrepareMultiplayer(GameMode.CustomMatch);
					MainHall.godMode = 3;
					MjGameControl.instance.cheatControl.SwitchToMulti();
					MjGameControl.instance.JoinGame(data);
				}
				else {
					// Private rooms are joined only if the host id is in the friend list.
					if (GameServer.FriendList.Any (friend => friend.id == i_hostID)) {
						MjGameControl.PrepareMultiplayer(GameMode.CustomMatch);
						MainHall.godMode = 3;
						MjGameControl.instance.cheatControl.SwitchToMulti();
						MjGameControl.instance.JoinGame(data);
					}else{
						ConfirmationWindow.Create(TextLocalization.Language.text("addHost"), OnAddHost);
					}
				}
			}
		}
	}

	void OnAddHost(bool confirm){
		if (confirm) {
			Loading.Show();
			// Sends the host id as a string. OnInviteSent only hides the loading screen and does
			// not join.
			GameServer.friendQuery(FriendAction.add, (string) data["host"], OnInviteSent);
		}
	}

	void OnInviteSent(string error, string message){
		Loading.Hide();
	}

	void OnDrag(Vector2 delta)
	{
		if (!isDragged)
			mySprite.color = origColor;
		isDragged = true;
	}

	/// <summary>
	/// Joins names n2..n4 with " ; ". If n2 is missing but n3 is set, the text starts with " ; ".
	/// </summary>
	public void ShowPlayers()
	{
		string name = string.Empty;
		if (data["n2"] != null) {
			name = (string) data["n2"];
		}
		if (data["n3"] != null) {
			name += " ; " + (string) data["n3"];
		}
		if (data["n4"] != null) {
			name += " ; " + (string) data["n4"];
		}
		CheatRoomList.instance.showPlayer.Setup((string) data["n1"], name);
	}
}

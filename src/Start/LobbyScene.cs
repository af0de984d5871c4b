/*
 * Builds the lobby in code: a root holding MjHUD with its labels, sprites and menu buttons, hidden
 * feature panels each with a Close button, and the confirm, loading and toast windows, whose
 * components go into their static instance fields. Build must run before the other scenes'
 * builders, since BuildProfile reads MjHUD.instance. Link must run after all of them, because it
 * adds menu buttons for the mall, friends, guild, hall and room panels those builders create. The
 * login object is made last in Build, so every instance its callback reaches already exists.
 */
using UnityEngine;
using static SceneKit;

public static class LobbyScene
{
	public static GameObject lobby;
	public static GameObject buttons;
	/// <summary>
	/// Feature panels, all built inactive; sendMail alone gets no opener here and is handed to the
	/// friends list in Link.
	/// </summary>
	public static GameObject checkin, daily, profile, bank, invite, mail, sendMail;
	public static GameObject confirm, loading, toast;

	public static void Build()
	{
		lobby = Root("Lobby");
		MjHUD hud = lobby.AddComponent<MjHUD>();
		// Set at once, because BuildProfile later writes MjHUD.instance.fbpic.
		MjHUD.instance = hud;

		GameObject info = Node(lobby, "HUD");
		hud.m_PlayerName = Label(info, "Name");
		hud.m_LevelValue = Label(info, "Level");
		hud.m_CoinValue = Label(info, "Coin");
		hud.m_StoneValue = Label(info, "Gem");
		hud.creditLabel = Label(info, "Credit");
		hud.faceimageLobbyHud = Sprite(info, "Face", "FaceImage01");
		hud.profilePic = Texture(info, "Pic");
		hud.m_TitleBack = Sprite(info, "TitleBack", "TLE00000");
		hud.m_TitleWord = Sprite(info, "Title", "TLE00000");
		// The title changer drives the same two title sprites the HUD holds.
		P5UI_125 title = info.AddComponent<P5UI_125>();
		title.titleBack = hud.m_TitleBack;
		title.titleWord = hud.m_TitleWord;
		hud.titleChanger = title;
		hud.background = Node(lobby, "Background");

		buttons = Node(lobby, "Buttons");
		hud.menu = buttons;
		hud.LobbyContents = new GameObject[] { info, buttons };

		checkin = BuildCheckin();
		daily = BuildDaily();
		profile = BuildProfile();
		bank = BuildBank();
		invite = BuildInvite();
		// Mail is only a text label and a Close button, with no component of its own.
		mail = Root("Mail", false);
		Label(mail, "Text", "mail");
		Close(mail);
		sendMail = Root("SendMail", false);
		sendMail.AddComponent<SendMail>();
		Close(sendMail);
		hud.checkinPanel = checkin;
		hud.mailPanel = mail;

		// Each opener shows its panel; the panels' own Close buttons call OpenPanelButton.Open
		// with null.
		Opener(buttons, "Checkin", checkin);
		Opener(buttons, "Daily", daily);
		Opener(buttons, "Profile", profile);
		Opener(buttons, "Bank", bank);
		Opener(buttons, "Invite", invite);
		Opener(buttons, "Mail", mail);
		// Logout is bound by method name, so MjHUD must keep a method called Logout.
		Button(buttons, "Logout", hud, "Logout");

		BuildCommon();

		// Made after the HUD and common windows, whose instances the login callback reaches.
		GameObject login = Root("Login");
		login.AddComponent<MjLogin>().playerName = MjStart.playerName;
	}

	static void BuildCommon()
	{
		confirm = Root("Confirm");
		ConfirmationWindow cw = confirm.AddComponent<ConfirmationWindow>();
		ConfirmationWindow.instance = cw;
		cw.messageLabel = Label(confirm, "Text");
		cw.costLabel = Label(confirm, "Cost");
		// OK and Cancel are labels carrying that text, and their objects are handed over as the
		// window's buttons.
		cw.okButton = Label(confirm, "OK", "OK").gameObject;
		cw.cancelButton = Label(confirm, "Cancel", "Cancel").gameObject;
		loading = Root("Loading");
		Loading loader = loading.AddComponent<Loading>();
		Loading.instance = loader;
		loader.spinner = Sprite(loading, "Spinner", "Loading");
		loader.spinner.gameObject.SetActive(false);
		toast = Root("Toast");
		TextEffect te = toast.AddComponent<TextEffect>();
		TextEffect.instance = te;
		te.label = Label(toast, "Text");
		te.label.gameObject.SetActive(false);
	}

	static GameObject BuildCheckin()
	{
		GameObject panel = Root("Checkin", false);
		CheckinTab tab = panel.AddComponent<CheckinTab>();
		CheckinTab.instance = tab;
		tab.dayLabel = Label(panel, "Day");
		GameObject days = Node(panel, "Days");
		// One cell per slot of CheckinTab's own buttons array, whose length sets how many day
		// cells exist; the loop fills the slots in place.
		for (int i = 0; i < tab.buttons.Length; i++)
		{
			tab.buttons[i] = Cell(days.transform, "day");
		}
		Close(panel);
		return panel;
	}

	static GameObject BuildDaily()
	{
		GameObject panel = Root("Daily", false);
		DailyPanel dp = panel.AddComponent<DailyPanel>();
		// The mission list scrolls; DailyPanel gets both the panel and its transform.
		UIPanel list = ScrollPanel(panel, "List");
		dp.myPanel = list;
		dp.panelTrans = list.transform;

		// One mission row is built and kept in dp.button; its collect button is the sprite made by
		// Button, switched to ui_000c01.
		DailyButt row = Add<DailyButt>(list.transform, "Mission");
		row.rewardSprite = Cell(row.transform, "Reward");
		row.desLabel = Label(row.transform, "Text");
		row.collectButton = Button(row.transform, "Collect", row, "Collect").GetComponent<UISprite>();
		row.collectButton.spriteName = "ui_000c01";
		row.collectLabel = Label(row.collectButton.transform, "Label");
		dp.button = row;
		Close(panel);
		return panel;
	}

	static GameObject BuildProfile()
	{
		GameObject panel = Root("Profile", false);
		MjProfile mp = panel.AddComponent<MjProfile>();
		MjProfile.instance = mp;
		mp.playerStats = Label(panel, "Stats");
		mp.profilePic = Texture(panel, "Pic");
		mp.fbBindButton = Button(panel, "BindFB", mp, "bindFB").gameObject;
		mp.gBindButton = Button(panel, "BindG", mp, "bindG").gameObject;
		mp.faceObject = Node(panel, "Face", false);
		mp.faceimageprofile = Sprite(mp.faceObject, "Image", "FaceImage01");
		// Needs MjHUD.instance from Build; the HUD keeps a texture that lives inside the profile
		// panel.
		MjHUD.instance.fbpic = Texture(panel, "FbPic");
		// The face button gets a sprite and collider but no onClick callback from this builder.
		FaceButton faceButton = Button(panel, "FaceButton").AddComponent<FaceButton>();
		FaceButton.instance = faceButton;
		faceButton.facelabel = Label(faceButton.transform, "Label");
		Close(panel);
		return panel;
	}

	static GameObject BuildBank()
	{
		GameObject panel = Root("Bank", false);
		MjBank mb = panel.AddComponent<MjBank>();
		GameObject coins = Node(panel, "Coins");
		// MjBank's array length decides how many coin sprites are made, all using the same sprite.
		for (int i = 0; i < mb.coinSprites.Length; i++)
		{
			mb.coinSprites[i] = Sprite(coins, "coin", "PIC21103");
		}
		mb.lvLabel = Label(panel, "Level");
		mb.des = Label(panel, "Rate");
		mb.timerLabel = Label(panel, "Timer");
		// Collect is wired to MjBank but not stored; Upgrade is kept so its object can be reached.
		Button(panel, "Collect", mb, "Collect");
		mb.upgradeButton = Button(panel, "Upgrade", mb, "Upgrade").gameObject;
		Close(panel);
		return panel;
	}

	static GameObject BuildInvite()
	{
		GameObject panel = Root("Invite", false);
		P5UI_200 ui = panel.AddComponent<P5UI_200>();
		ui.m_HeadTexture = Texture(panel, "Pic");
		ui.m_TitleBack = Sprite(panel, "TitleBack", "TLE00000");
		ui.m_TitleWord1 = Sprite(panel, "Title1", "");
		ui.m_TitleWord2 = Sprite(panel, "Title2", "");
		ui.m_TitleWord3 = Sprite(panel, "Title3", "");
		ui.m_HighestGold = Label(panel, "TopCoin");
		ui.m_FriendGold = Label(panel, "FriendCoin");
		ui.m_GoldName = Label(panel, "CoinName");
		ui.m_HighestTai = Label(panel, "TopPoint");
		ui.m_FriendTai = Label(panel, "FriendPoint");
		ui.m_TaiName = Label(panel, "PointName");
		ui.m_InviteButton = Button(panel, "Invite");
		ui.m_ShareButton = Button(panel, "Share");
		// The icons are children of the invite and share buttons.
		ui.m_InviteIcon = Sprite(ui.m_InviteButton, "Icon", "inviteIcon");
		ui.m_ShareIcon = Sprite(ui.m_ShareButton, "Icon", "shareIcon");
		Close(panel);
		return panel;
	}

	public static void Link()
	{
		// Each opener's sprite is handed back to the panel it opens as myButton, linking menu
		// button and panel both ways.
		ShopScene.mall.GetComponent<P5UI_210_Mall>().myButton = Opener(buttons, "Mall", ShopScene.mall).GetComponent<UISprite>();
		SocialScene.friends.GetComponent<MjFriend>().myButton = Opener(buttons, "Friends", SocialScene.friends).GetComponent<UISprite>();
		SocialScene.guild.GetComponent<GuildControl>().myButton = Opener(buttons, "Guild", SocialScene.guild).GetComponent<UISprite>();
		Opener(buttons, "MainHall", TableScene.mainHall);
		Opener(buttons, "Rooms", RoomScene.roomList);
		Opener(buttons, "CheatRooms", RoomScene.cheatRoomList);
		Opener(buttons, "CreateRoom", RoomScene.createRoom);
		// Passes true because the friends panel is built inactive, and without it the search skips
		// inactive objects.
		SocialScene.friends.GetComponentInChildren<ExistFriendPanel>(true).sendMail = sendMail;
		MjGameControl game = TableScene.table.GetComponent<MjGameControl>();
		// The face picker edits the table's first name tag, seat 0's.
		ShopScene.faces.GetComponent<P5UI_FaceImageItem>().myMjNameTag00 = game.nameTags[0];
		// The in-game credit and gem labels hang on the table root, so they exist only once
		// TableScene has been built.
		MjHUD.instance.creditLabelInGame = Label(TableScene.table, "Credit");
		MjHUD.instance.m_StoneValue2 = Label(TableScene.table, "Gem");
	}
}

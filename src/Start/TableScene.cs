// The scene objects and prefabs of the main hall and the game table (what the Unity scene would hold).
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static class TableScene
{
	public static GameObject mainHall;
	public static GameObject table;
	public static GameObject scoring;
	/// <summary>
	/// Kept from BuildAssets so BuildPrefabs and BuildTable can read its sprite sets and wall
	/// renderers.
	/// </summary>
	static MjTextureController texture;

	/// <summary>
	/// Tile prefab keys; BuildPrefabs pairs each with the back sprite set at the same index, so
	/// their order matters.
	/// </summary>
	static readonly string[] tileKeys = { "stand", "standL", "standR", "standU", "faceup", "faceupL", "faceupR", "faceupU", "facedown", "facedownU", "facedownLR" };
	/// <summary>
	/// Effect prefab keys, each registered under GFX/ with a label showing the key.
	/// </summary>
	static readonly string[] gfxKeys = { "win", "drawWin", "lose", "pong", "chow", "kong", "reach",
		"SPY001", "SPY002", "SPY003", "SPY004", "SPY005", "SPY006", "DR001", "DR002", "DR003", "DR004", "DR005", "SP001", "SP002", "SP003", "SP004", "SP005" };
	/// <summary>
	/// Start-hand skill keys, one button sprite per key.
	/// </summary>
	static readonly string[] startSkills = { "SH001", "SH002", "SH003", "SH004", "SH005", "SH006" };
	/// <summary>
	/// Chat phrase keys, made into emoji-panel buttons ahead of the 30 emoji.
	/// </summary>
	static readonly string[] phrases = { "T01", "T02", "T03", "T04", "T05", "T06", "T07" };
	/// <summary>
	/// Hand positions by seat: 0 bottom, 1 right, 2 top, 3 left.
	/// </summary>
	static readonly Vector3[] handPos = { new Vector3(0, -4.2f, 0), new Vector3(7.4f, 0.4f, 0), new Vector3(0, 4.2f, 0), new Vector3(-7.4f, 0.4f, 0) };

	public static void Build()
	{
		// Assets come first: BuildPrefabs reads texture's sprite sets and BuildTable its
		// wallpapers, and the field is null until BuildAssets sets it.
		BuildAssets();
		BuildPrefabs();
		BuildMainHall();
		BuildTable();
	}

	static void BuildAssets()
	{
		// A root object holding the object pool; no reference to it is kept here.
		new GameObject("Pool").AddComponent<ObjectPool>();
		GameObject assets = new GameObject("Assets");
		TileSprite ts = assets.AddComponent<TileSprite>();
		// 42 tile face sprites, named tile0 to tile41.
		ts.sprites = Sprites("tile", 42, 0);
		MjTextureController tex = texture = assets.AddComponent<MjTextureController>();
		// Numbered sets start at 01, for example PICITD01 to PICITD10 for the ten wallpapers and
		// faceUp01 to faceUp20.
		tex.wallpapers = Sprites("PICITD", 10, 1);
		tex.faceUp = Sprites("faceUp", 20, 1);
		tex.stand = Sprites("stand", 20, 1);
		tex.faceDown = Sprites("faceDown", 20, 1);
		tex.faceUpH = Sprites("faceUpH", 20, 1);
		tex.standLR = Sprites("standLR", 20, 1);
		tex.faceDownH = Sprites("faceDownH", 20, 1);
		tex.standU = Sprites("standU", 20, 1);
	}

	/// <summary>
	/// Makes count empty sprites named by prefix and number: with from 0 the plain index is used,
	/// as in tile0 and tile1; otherwise i + from in two digits, so Sprites("stand", 20, 1) gives
	/// stand01 to stand20.
	/// </summary>
	static Sprite[] Sprites(string prefix, int count, int from)
	{
		Sprite[] s = new Sprite[count];
		for (int i = 0; i < count; i++)
		{
			s[i] = new Sprite();
			s[i].name = prefix + (from == 0 ? i.ToString() : (i + from).ToString("00"));
		}
		return s;
	}

	static void BuildPrefabs()
	{
		// each tileKeys pool's default back: what SetTile("PICITP01") gives it, as a Unity prefab carries
		Sprite[][] backs = { texture.stand, texture.standLR, texture.standLR, texture.standU, texture.faceUp, texture.faceUpH,
			texture.faceUpH, texture.faceUp, texture.faceDown, texture.faceDown, texture.faceDownH };
		for (int k = 0; k < tileKeys.Length; k++)
		{
			string key = tileKeys[k];
			GameObject go = new GameObject(key);
			SpriteSet set = go.AddComponent<SpriteSet>();
			// Only the left and right standing tiles get a third renderer, named side.
			bool side = key == "standL" || key == "standR";
			set.sprite = new SpriteRenderer[side ? 3 : 2];
			// The front renderer sits on the root with no sprite yet; the back child shows the
			// first sprite of its set.
			set.sprite[0] = go.AddComponent<SpriteRenderer>();
			set.sprite[1] = Add<SpriteRenderer>(go.transform, "back");
			set.sprite[1].sprite = backs[k][0];
			if (side) set.sprite[2] = Add<SpriteRenderer>(go.transform, "side");
			go.AddComponent<BoxCollider>();
			// Registers the tile prefab under Tile/ plus its key, for example Tile/standL.
			Resources.Register("Tile/" + key, go);
		}
		foreach (string key in gfxKeys)
		{
			GameObject go = new GameObject(key);
			go.AddComponent<GFX>();
			Label(go.transform, "Label", key);
			Resources.Register("GFX/" + key, go);
		}
		GameObject dice = new GameObject("dice");
		// The dice prefab shows its face as a label starting at 1.
		dice.AddComponent<DiceRoll>().faceLabel = Label(dice.transform, "Face", "1");
		Resources.Register("GFX/dice", dice);
	}

	static void BuildMainHall()
	{
		mainHall = Root("MainHall", false);
		MainHall hall = mainHall.AddComponent<MainHall>();
		hall.coinUp = Sprite(mainHall.transform, "CoinUp").gameObject;
		hall.xpUP = Sprite(mainHall.transform, "XpUp").gameObject;
		hall.m_ItemList = new MainHallButton[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject go = Node(mainHall.transform, "Stage");
			// Three stages side by side, at x -400, 0 and 400.
			go.transform.localPosition = new Vector3(-400 + 400 * i, 0, 0);
			MainHallButton b = go.AddComponent<MainHallButton>();
			b.buttonSprite = go.AddComponent<UISprite>();
			b.buttonTexture = Add<UITexture>(go.transform, "Picture");
			b.m_TaiValue = Label(go.transform, "Tai");
			b.m_DeValue = Label(go.transform, "Base");
			b.m_Condition = Label(go.transform, "Condition");
			b.m_needCoin = Label(go.transform, "NeedCoin");
			b.m_CoinUp = Node(go.transform, "CoinUp");
			b.m_ExpUp = Node(go.transform, "ExpUp");
			b.grey = Node(go.transform, "Grey");
			Transform tw = Node(go.transform, "Word").transform;
			Transform en = Node(go.transform, "WordEn").transform;
			// Four word sprites under Word and three under WordEn, named w0 upward.
			b.tw_word = new UISprite[4];
			for (int w = 0; w < 4; w++) b.tw_word[w] = Add<UISprite>(tw, "w" + w);
			b.en_word = new UISprite[3];
			for (int w = 0; w < 3; w++) b.en_word[w] = Add<UISprite>(en, "w" + w);
			hall.m_ItemList[i] = b;
		}
		Close(mainHall);
	}

	static void BuildTable()
	{
		// The table is a root of its own and is built active, unlike the panels.
		table = new GameObject("Table");
		Transform t = table.transform;
		MjGameControl gc = table.AddComponent<MjGameControl>();
		SpriteRenderer wall = Add<SpriteRenderer>(t, "Wall");
		wall.sprite = texture.wallpapers[0];
		// The wall renderer is added to the controller's wallrenderers list alongside its
		// wallpapers.
		texture.wallrenderers.Add(wall);

		gc.gameHUD = Add<P5UI_MA2_PlayerInfo>(t, "HUD");
		gc.gameHUD.nameLabel = Label(gc.gameHUD.transform, "Name");
		gc.gameHUD.roundLabel = Label(gc.gameHUD.transform, "Round");
		gc.gameHUD.coinLabel = Label(gc.gameHUD.transform, "Coins");
		// Reads MjGameControl.instance at click time and switches auto on only outside
		// single-player games.
		Button(gc.gameHUD.transform, "Auto", () => { if (MjGameControl.GameMode != GameMode.SinglePlayer) MjGameControl.instance.AutoOn(); });
		gc.gameHUD.gameObject.SetActive(false);

		gc.players = new MjHand[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject go = Node(t, "Hand" + i);
			// Each hand is placed by handPos and knows its seat index; its status markers start
			// hidden.
			go.transform.localPosition = handPos[i];
			MjHand h = go.AddComponent<MjHand>();
			h.seat = i;
			h.chainLabel = Label(go.transform, "Chain");
			h.eastSprite = Node(go.transform, "East", false);
			h.chainSprite = Node(go.transform, "ChainMark", false);
			h.reachSprite = Node(go.transform, "Ready", false);
			h.winThunder = Node(go.transform, "Thunder", false);
			gc.players[i] = h;
		}

		GameObject discard = Node(t, "Discard");
		discard.AddComponent<MjDiscard>().border = Add<SpriteRenderer>(discard.transform, "Border");

		gc.nameTags = new MjNameTag[4];
		// The table's name tags start hidden; Link hands tag 0 to the face picker.
		for (int i = 0; i < 4; i++) gc.nameTags[i] = NameTag(t, "Tag" + i, false);

		gc.roundBanner = Add<UISprite>(t, "Banner");
		gc.roundBanner.spriteName = "roundBanner";
		// The banner starts invisible twice over, with alpha 0 and inactive.
		gc.roundBanner.alpha = 0;
		gc.roundBanner.gameObject.SetActive(false);
		gc.roundSprite = new GameObject[4];
		gc.gameSprite = new GameObject[4];
		// Wind order by index: 0 East, 1 South, 2 West, 3 North, used for both round and game
		// labels, so Round2 reads West wind.
		string[] dir = { "East", "South", "West", "North" };
		for (int i = 0; i < 4; i++)
		{
			gc.roundSprite[i] = Label(gc.roundBanner.transform, "Round" + i, dir[i] + " wind").gameObject;
			gc.roundSprite[i].SetActive(false);
			gc.gameSprite[i] = Label(gc.roundBanner.transform, "Game" + i, dir[i] + " game").gameObject;
			gc.gameSprite[i].SetActive(false);
		}

		Transform meld = Node(t, "Meld").transform;
		gc.CancelMeld = Meld(meld, "cancel");
		gc.Pong = Meld(meld, "pong");
		// Four kong and three chow buttons, named kong0 to kong3 and chow0 to chow2, so each gets
		// its own Meld_ sprite.
		gc.Kong = new MeldButton[4];
		for (int i = 0; i < 4; i++) gc.Kong[i] = Meld(meld, "kong" + i);
		gc.Chow = new MeldButton[3];
		for (int i = 0; i < 3; i++) gc.Chow[i] = Meld(meld, "chow" + i);
		gc.WinButton = Meld(meld, "win");
		gc.SelfWinButton = Meld(meld, "selfWin");
		gc.ReachButton = Meld(meld, "reach");

		gc.tileLeftLabel = Label(t, "TilesLeft");
		gc.tileLeftLabel.gameObject.SetActive(false);

		// The god-mode panel starts hidden, with a cost label at 0 and Change and Start buttons
		// bound by name on MjGameControl.
		gc.godModePanel = Node(t, "GodMode", false);
		gc.gemCostLabel = Label(gc.godModePanel.transform, "Cost", "0");
		Button(gc.godModePanel.transform, "Change", gc, "ChangeTiles");
		gc.godModeStartButton = Button(gc.godModePanel.transform, "Start", gc, "FinishCheat").gameObject;

		// The auto on, auto off and leave buttons start hidden.
		gc.autoOnButton = Button(t, "AutoOn", gc, "AutoOn").gameObject;
		gc.autoOnButton.SetActive(false);
		gc.autoOffButton = Button(t, "AutoOff", gc, "AutoOff").gameObject;
		gc.autoOffButton.SetActive(false);
		gc.leaveRoomButton = Button(t, "Leave", gc, "ReturnToMenu").gameObject;
		gc.leaveRoomButton.SetActive(false);

		// waitPlayers starts at 0 seconds with up set; waitAction gets 8 seconds with up cleared.
		gc.waitPlayers = Timer(t, "WaitPlayers", 0, true);
		gc.waitAction = Timer(t, "WaitAction", 8, false);

		gc.startHandCheat = StartHand(t);
		gc.cheatControl = Cheat(t);
		// Opens the cheat panel through MjGameControl.instance at click time; the button itself
		// starts hidden.
		gc.cheatButton = Button(t, "CheatButton", () => MjGameControl.instance.cheatControl.SetActive(true)).gameObject;
		gc.cheatButton.SetActive(false);
		gc.emojiControl = Emoji(t);

		gc.bountyTab = Node(t, "Bounty", false);
		gc.bountySprites = new UI2DSprite[2];
		for (int i = 0; i < 2; i++) gc.bountySprites[i] = Add<UI2DSprite>(gc.bountyTab.transform, "Tile" + i);

		gc.faceObj = Node(t, "Face");
		gc.bg = Node(t, "Cover", false);
		gc.restartObjOne = Node(t, "Restart1", false);
		gc.restartObjTwo = Node(t, "Restart2", false);
		gc.restartBGBG = Node(t, "RestartBG", false);
		gc.restartCheatRoomOne = Node(t, "RestartCheat1", false);
		gc.restartCheatRoomTwo = Node(t, "RestartCheat2", false);

		// Scoring is built last and also gets the ShowCheckVailText component added to the table
		// root.
		gc.scoring = Scoring(gc, table.AddComponent<ShowCheckVailText>());
	}

	static MjScoring Scoring(MjGameControl gc, ShowCheckVailText check)
	{
		// The scoring root is separate from the table and starts inactive.
		scoring = new GameObject("Scoring");
		scoring.SetActive(false);
		Transform t = scoring.transform;
		MjScoring s = scoring.AddComponent<MjScoring>();
		GameObject items = Node(t, "Items");
		// Item lines use UISyncTextList and score lines a plain UITextList; each draws through a
		// UILabel on its own object.
		s.textList = items.AddComponent<UISyncTextList>();
		s.textList.textLabel = items.AddComponent<UILabel>();
		GameObject scores = Node(t, "Scores");
		s.scoreList = scores.AddComponent<UITextList>();
		s.scoreList.textLabel = scores.AddComponent<UILabel>();
		s.scoreTitle = Label(t, "Title");
		s.scoreLabel = Label(t, "Total");
		s.hand = Node(t, "Hand");
		// Seventeen tile sprites for the shown hand, Tile0 to Tile16.
		s.handSprites = new UI2DSprite[17];
		for (int i = 0; i < 17; i++) s.handSprites[i] = Add<UI2DSprite>(s.hand.transform, "Tile" + i);
		s.nametags = new MjNameTag[4];
		for (int i = 0; i < 4; i++)
		{
			// Scoring name tags start active, unlike the table's, and each also gets a Coins label
			// and a Loser sprite.
			s.nametags[i] = NameTag(t, "Tag" + i, true);
			s.nametags[i].otherLabels = new UILabel[] { Label(s.nametags[i].transform, "Coins") };
			s.nametags[i].otherSprites = new UISprite[] { Add<UISprite>(s.nametags[i].transform, "Loser") };
		}
		s.nextButton = Button(t, "Next", gc, "NextMatch").gameObject;
		s.quitButton = Button(t, "Quit", gc, "ReturnToMenu").gameObject;
		s.checkValidWinButton = Button(t, "Check", () => {
			// Runs the check for seats 1 to 3 only; seat 0 is skipped.
			for (int i = 1; i < 4; i++) MjGameControl.instance.players[i].checkValidWinFunction();
		}).gameObject;
		s.showcheckVailObj = Node(t, "CheckResult", false);
		// The result node is shared: MjScoring and the table's ShowCheckVailText both hold it, and
		// the latter also gets its true and false labels.
		check.checkVailObj = s.showcheckVailObj;
		check.checkVailTextTrue = Label(s.showcheckVailObj.transform, "True", "checkVailTrue").gameObject;
		check.checkVailTextFalse = Label(s.showcheckVailObj.transform, "False", "checkVailFalse").gameObject;
		return s;
	}

	static MjNameTag NameTag(Transform parent, string name, bool active)
	{
		GameObject go = Node(parent, name, active);
		MjNameTag tag = go.AddComponent<MjNameTag>();
		tag.nameLabel = Label(go.transform, "Name");
		tag.windSprite = Add<UISprite>(go.transform, "Wind");
		tag.faceImage = Add<UISprite>(go.transform, "Face");
		tag.faceImageObj = tag.faceImage.gameObject;
		return tag;
	}

	static MeldButton Meld(Transform parent, string name)
	{
		GameObject go = Node(parent, name, false);
		// The sprite is named Meld_ plus the button name, as in Meld_pong; the button starts
		// hidden with three face sprites.
		go.AddComponent<UISprite>().spriteName = "Meld_" + name;
		MeldButton b = go.AddComponent<MeldButton>();
		b.faces = new UI2DSprite[3];
		for (int i = 0; i < 3; i++) b.faces[i] = Add<UI2DSprite>(go.transform, "Face" + i);
		return b;
	}

	/// <summary>
	/// Makes a hidden label whose CountDownLabel holds the given seconds and direction.
	/// </summary>
	static CountDownLabel Timer(Transform parent, string name, int seconds, bool up)
	{
		GameObject go = Node(parent, name, false);
		go.AddComponent<UILabel>();
		CountDownLabel c = go.AddComponent<CountDownLabel>();
		c.seconds = seconds;
		c.up = up;
		return c;
	}

	static StartHandControl StartHand(Transform parent)
	{
		GameObject go = Node(parent, "StartHand", false);
		StartHandControl c = go.AddComponent<StartHandControl>();
		foreach (string key in startSkills)
		{
			// skill is declared inside the loop body, so each lambda captures its own sprite and
			// SelectSkill gets the button that was clicked.
			UISprite skill = Add<UISprite>(go.transform, key);
			skill.spriteName = "TuMiKoMiBtn_Off";
			Wire(skill.gameObject, () => c.SelectSkill(skill));
		}
		c.descrption = Label(go.transform, "Text");
		c.qty = Label(go.transform, "Qty");
		c.useButton = Button(go.transform, "Use", c, "Use").GetComponent<UISprite>();
		// The Use button starts hidden, unlike Cancel.
		c.useButton.gameObject.SetActive(false);
		c.buttonText = Label(c.useButton.transform, "Label", "use");
		Button(go.transform, "Cancel", c, "Cancel");
		return c;
	}

	static CheatControl Cheat(Transform parent)
	{
		GameObject go = Node(parent, "Cheat", false);
		CheatControl c = go.AddComponent<CheatControl>();
		string[] tabs = { "Spy", "Draw", "Special" };
		c.switches = new SubPanelButton[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject tab = Node(go.transform, tabs[i]);
			// Tabs Spy, Draw and Special get indexes 0 to 2 and a sprite named after the tab;
			// SpTab is the Special tab's object.
			SubPanelButton sb = tab.AddComponent<SubPanelButton>();
			sb.control = c;
			sb.idx = i;
			UISprite tabSprite = tab.AddComponent<UISprite>();
			tabSprite.spriteName = tabs[i];
			sb.myWidget = new UIWidget[] { tabSprite };
			c.switches[i] = sb;
		}
		c.SpTab = c.switches[2].gameObject;
		c.buttons = new CheatButton[8];
		UILabel[] qtys = new UILabel[8];
		for (int i = 0; i < 8; i++)
		{
			GameObject item = Node(go.transform, "Item" + i);
			CheatButton cb = item.AddComponent<CheatButton>();
			cb.sprite = item.AddComponent<UISprite>();
			cb.back = Add<UISprite>(item.transform, "Back");
			cb.activated = Add<UISprite>(item.transform, "On");
			qtys[i] = Label(item.transform, "Qty");
			c.buttons[i] = cb;
		}
		// The eight quantity labels go to qtyOne through qtyEight in item order.
		c.qtyOne = qtys[0]; c.qtyTwo = qtys[1]; c.qtyThree = qtys[2]; c.qtyFour = qtys[3];
		c.qtyFive = qtys[4]; c.qtySix = qtys[5]; c.qtySeven = qtys[6]; c.qtyEight = qtys[7];
		c.descrption = Label(go.transform, "Text");
		c.qty = Label(go.transform, "Qty");
		c.useButton = Button(go.transform, "Use", c, "Use").GetComponent<UISprite>();
		c.buttonText = Label(c.useButton.transform, "Label", "use");
		// Hide gives the cheat panel a Close button that only deactivates it; the table's
		// CheatButton activates it again.
		Hide(go);
		return c;
	}

	static EmojiControl Emoji(Transform parent)
	{
		GameObject go = Node(parent, "Emoji");
		EmojiControl e = go.AddComponent<EmojiControl>();
		// Keys at 0, 0.3 and 0.5 make the scale rise from 0 to 1.2 and settle back at 1.
		e.emoScale = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1.2f), new Keyframe(0.5f, 1));
		GameObject open = Node(go.transform, "Open", false);
		GameObject chat = Node(go.transform, "Chat", false);
		// Open and Chat start hidden and each targets the other: Open's switch targets Chat, and
		// the switch on Chat, kept as closeButton, targets Open.
		ButtonSwitchPanel opener = open.AddComponent<ButtonSwitchPanel>();
		opener.targetPanel = chat;
		open.AddComponent<UISprite>().spriteName = "Chat";
		e.closeButton = chat.AddComponent<ButtonSwitchPanel>();
		e.closeButton.targetPanel = open;
		foreach (string msg in phrases) EmojiBtn(chat.transform, msg);
		// 7 phrase buttons come first, then 30 emoji buttons, E01 to E30.
		for (int i = 1; i <= 30; i++) EmojiBtn(chat.transform, "E" + i.ToString("00"));
		e.chatText = new UILabel[4];
		e.chatEmo = new UISprite[4];
		// One speech label and one emoji sprite per seat, all hidden.
		for (int i = 0; i < 4; i++)
		{
			e.chatText[i] = Label(go.transform, "Say" + i);
			e.chatText[i].gameObject.SetActive(false);
			e.chatEmo[i] = Add<UISprite>(go.transform, "Emo" + i);
			e.chatEmo[i].gameObject.SetActive(false);
		}
		return e;
	}

	static void EmojiBtn(Transform parent, string msg)
	{
		// Node name, sprite name and message are all msg, for example T01 or E05.
		GameObject go = Node(parent, msg);
		EmojiButton b = go.AddComponent<EmojiButton>();
		b.mySprite = go.AddComponent<UISprite>();
		b.mySprite.spriteName = msg;
		b.msg = msg;
	}
}

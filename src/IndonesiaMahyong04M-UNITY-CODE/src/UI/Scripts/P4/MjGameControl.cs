/*
 * Runs a four-seat mahjong table in a local single-player mode and a server-driven multiplayer
 * mode, and acts as a scene-wide singleton reached through instance. In single-player, GameFlow
 * deals from the static drawPool of tile ids 1 to 144 and loops over turns. It lets each AI hand
 * act or prompts the local player through the meld and reach buttons, and those choices come back
 * through MeldSequence and DrawKongSequence via the shared melding and lastMeld fields. In
 * multiplayer, EventReceived runs setup events at once from the methods table, moving step from 0
 * to 1 to 2 so StartMulti and MultiFlow can proceed, and queues play events in actionQueue for
 * MultiLoop to animate one at a time. Server seats are turned into local hand indexes by pl, so
 * the local player sits at players[0], and static east, round, game and chain carry the table
 * position from one hand to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MjGameControl : MBehaviour
{
	/// <summary>
	/// Static, so every instance shares one value; it picks which flow NextMatch, ShowMeld, Meld,
	/// FinishCheat and CheckSuit take.
	/// </summary>
	public static GameMode GameMode = GameMode.SinglePlayer;
	/// <summary>
	/// Number of consecutive hands kept by the same east seat. NextMatch adds one when east wins or
	/// the hand is drawn and resets it otherwise, while multiplayer takes it from the server.
	/// </summary>
	public static GameSecurity.safeInt chain = new GameSecurity.safeInt(0);
	/// <summary>
	/// When set, MultiFlow charges the entry cost once all hands have started, then clears it so
	/// the cost is paid once.
	/// </summary>
	public static bool admissionFee = false;
	/// <summary>
	/// Set in Awake; the static wall accessors and the button lambdas reach this object through it.
	/// </summary>
	public static MjGameControl instance;
	
	public P5UI_MA2_PlayerInfo gameHUD;
	public MjScoring scoring;
	
	/// <summary>
	/// Local hand objects by table index; index 0 is the local player in both modes.
	/// </summary>
	public MjHand[] players = new MjHand[4];
	
	/// <summary>
	/// Table index of the last winner, written whenever a win is triggered or scored.
	/// </summary>
	public int winPlayerSeat = 0;
	
	public MjNameTag[] nameTags = new MjNameTag[4];
	/// <summary>
	/// Display names by table index. Single-player fills them from the leaderboard or with
	/// generated names, and multiplayer copies them from pNames.
	/// </summary>
	public static string[] playerNames = new string[4];
	/// <summary>
	/// Voice suffixes. The entry picked by the local name tag's face image index is appended to
	/// every announcement clip name, so each face image has its own voice.
	/// </summary>
	public static string[] soundID = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n" };
	public static string resultSound = "a";
	public int pictureID;
	public UISprite roundBanner;
	public GameObject[] roundSprite = new GameObject[4];
	public GameObject[] gameSprite = new GameObject[4];
	
	/// <summary>
	/// Multiplayer names in join or seat order; each reset re-adds the player's own name first, so
	/// entry 0 is the local player.
	/// </summary>
	public static  List<string> pNames = new List<string>();
	
	/// <summary>
	/// Up to four kong buttons, one per kong face offered at the same time; a kong on a discard
	/// uses only Kong[0].
	/// </summary>
	public MeldButton[] Kong = new MeldButton[4];
	public MeldButton Pong;
	/// <summary>
	/// Chow buttons for the discard as the lowest, middle or highest tile of the run.
	/// </summary>
	public MeldButton[] Chow = new MeldButton[3];
	public MeldButton CancelMeld;
	public MeldButton ReachButton;
	public MeldButton WinButton;
	public MeldButton SelfWinButton;
	
	public UILabel tileLeftLabel;
	
	public GameObject godModePanel;
	public GameObject godModeStartButton;
	public UILabel gemCostLabel;
	
	public GameObject autoOnButton;
	public GameObject autoOffButton;
	/// <summary>
	/// True while the server plays for the local player; AutoOn and AutoOff switch it, and
	/// NextMultiMatch brings the off button back for it.
	/// </summary>
	bool autoing = false;
	
	/// <summary>
	/// Countdown shown while waiting for the other players to join.
	/// </summary>
	public CountDownLabel waitPlayers;
	/// <summary>
	/// Countdown for the local player's decision; on expiry it runs the default set up with it
	/// (DefaultDiscard, DefaultMeld or DefaultReach).
	/// </summary>
	public CountDownLabel waitAction;
	
	public GameObject leaveRoomButton;
	
	public StartHandControl startHandCheat;
	/// <summary>
	/// Scripted opening hand chosen in the god-mode 2 start panel; null deals normally.
	/// </summary>
	public static string startCheat = null;
	
	public GameObject cheatButton;
	public CheatControl cheatControl;

	public EmojiControl emojiControl;
	
	/// <summary>
	/// Countdown length for waitAction; the order and resume events override it, and order falls
	/// back to 8 when no limit is sent.
	/// </summary>
	int actionTime = 8;

	/// <summary>
	/// Offset between table index and wind: pl adds it to server seats, and (4 + index - east) % 4
	/// gives a hand's wind.
	/// </summary>
	public static int east = 0;
	/// <summary>
	/// Round wind index 0 to 3, used with direction and roundSprite.
	/// </summary>
	public static int round = 0;
	/// <summary>
	/// Hand number within the round, 0 to 3, used with direction and gameSprite.
	/// </summary>
	public static int game = 0;
	/// <summary>
	/// Dice-chosen first east in single-player; NextMatch advances round when east rotates back to
	/// it.
	/// </summary>
	public static int firstEast = 0;
	/// <summary>
	/// One counter per face, 34 faces starting at four copies each, reset at every new hand.
	/// </summary>
	public static int[] TileLeft;
	
	/// <summary>
	/// Group boundaries for CheatTile: group s covers ids from suitRange[s] up to but not including
	/// suitRange[s + 1], so group 0 is 1 to 36 and group 3 is 109 to 136.
	/// </summary>
	private static  int[] suitRange = new int[]{1,37,73,109,137};
	
	/// <summary>
	/// Pool that changeSoundID shuffles into soundID.
	/// </summary>
	string[] soundIDs = new string[]{"a","b","c","d","e","f","g","h","i","j","k","l","m","n"};
	public UIAtlas[] UIAtlases;
	public UIAtlas[] MJAtlases;
	
	public GameObject bountyTab;
	public UI2DSprite[] bountySprites = new UI2DSprite[2];

	/// <summary>
	/// Table index of the seat that acts next in GameFlow.
	/// </summary>
	int turn;
	/// <summary>
	/// Table index of the seat that made the last discard; GameFlow leaves it out when checking who
	/// can claim that discard.
	/// </summary>
	int oldTurn;
	[System.NonSerialized]
	public bool melding;
	[System.NonSerialized]
	public int lastMeld;
	/// <summary>
	/// Set once a hand's result is known, so GameFlow stops at its next check.
	/// </summary>
	bool gameEnded;
	/// <summary>
	/// Passed to gameHUD.Setup so that only the first hand of a session is flagged.
	/// </summary>
	bool firstRound;
	public static string xpUp;
	public static string coinUp;
	bool bgmFast;
	bool bgmStart;
	/// <summary>
	/// Multiplayer setup progress: 0 before seating, 1 after the order event, 2 after startHand.
	/// StartMulti waits for 1 and MultiFlow for 2, and nick is ignored once step is above 0.
	/// </summary>
	int step;
	/// <summary>
	/// Tile of the latest multiplayer claim offer or meld; the multiplayer branch of ShowMeld draws
	/// its buttons from it.
	/// </summary>
	public static MjTile LastTile;
	/// <summary>
	/// Nickname by numeric player id, used to rebuild names on drop, order and resume.
	/// </summary>
	Dictionary<int, string> nicks;
	/// <summary>
	/// Own player id: the login id with its dots removed, parsed as an integer.
	/// </summary>
	int pid;
	/// <summary>
	/// Player ids by table index, rotated so that index 0 holds the local player's id.
	/// </summary>
	int[] playersID = new int[4];
	bool gameReady;
	/// <summary>
	/// Events that run as soon as they arrive, keyed by event name; EventReceived queues every
	/// other named event.
	/// </summary>
	Dictionary<string, GenericCallback<SimpleJSON.JSONClass>> methods = new Dictionary<string, GenericCallback<SimpleJSON.JSONClass>>();
	/// <summary>
	/// Play events waiting for MultiLoop, taken from the front one per frame.
	/// </summary>
	List<SimpleJSON.JSONClass> actionQueue = new List<SimpleJSON.JSONClass>();
	public static int host;
	[System.NonSerialized]
	public int[] bountyFace = new int[2];
	public GameObject faceObj;
	public GameObject bg;
	/// <summary>
	/// Set from server data in order or resume for custom matches.
	/// </summary>
	public static int circle;
	/// <summary>
	/// Tiles picked for a god-mode swap since the last paid swap.
	/// </summary>
	GameSecurity.safeInt changeCount;
	/// <summary>
	/// Gem price per tile; it starts at 1 and doubles after each paid swap.
	/// </summary>
	GameSecurity.safeInt changeRound;
	/// <summary>
	/// Price fixed by ChangeTiles and reused by the payment callbacks.
	/// </summary>
	GameSecurity.safeInt gemCost;
	/// <summary>
	/// The single-player wall of shuffled tile ids. It is static so the static draw accessors and
	/// the hands share one wall; createPool builds it and every draw removes from it.
	/// </summary>
	private static List<int> drawPool = new List<int>();
	
	/// <summary>
	/// Maps a server seat to a local hand index. With east = 3, server seats 1 and 2 land on
	/// players[0] and players[1]; order and resume choose east so the local player's own server
	/// seat maps to 0.
	/// </summary>
	private int pl(int pos)
	{
		return (pos + east) % 4;
	}
 
	/// <summary>
	/// Meld button positions keyed by the number of buttons shown times ten plus the button's slot,
	/// so three options use keys 30, 31 and 32; the table covers up to five buttons.
	/// </summary>
	Dictionary<int, Vector3> meldButtonPosition = new Dictionary<int, Vector3>
	{
		{ 10, new Vector3( 142.6f, -136f, 0) },
	 
		{ 20, new Vector3( 142.6f, -136f, 0) },
		{ 21, new Vector3( 142.6f,    0f, 0) },
		 
		{ 30, new Vector3( 142.6f, -136f, 0) },
		{ 31, new Vector3( 142.6f,    0f, 0) },
		{ 32, new Vector3( 142.6f,  136f, 0) },
		 
		{ 40, new Vector3(-117.4f, -136f, 0) },
		{ 41, new Vector3(-117.4f,    0f, 0) },
		{ 42, new Vector3(-117.4f,  136f, 0) },
		{ 43, new Vector3( 402.6f,  -73f, 0) },
		 
		{ 50, new Vector3(-117.4f, -136f, 0) },
		{ 51, new Vector3(-117.4f,    0f, 0) },
		{ 52, new Vector3(-117.4f,  136f, 0) },
		{ 53, new Vector3( 402.6f,  -73f, 0) },
		{ 54, new Vector3( 402.6f,   73f, 0) },
	};
	
	/// <summary>
	/// Prepares static state before a multiplayer StartGame: the mode, god mode 0, and an extra
	/// stage derived from the player's coins.
	/// </summary>
	public static void PrepareMultiplayer(GameMode mode)
	{
		GameMode = mode;
		MainHall.godMode = 0;
		int stage = 0;
		// Climbs one stage while the coins cover fifty times the next stage's point value,
		// stopping at 38; if PointValue(1) * 50 already exceeds the coins, stage stays 0.
		while (stage < 38 && MjSave.instance.coin >= MjConfig.PointValue(stage + 1) * 50.0)
		{
			stage++;
		}
		MainHall.extraStage = stage;
		MainHall.eStageDiff = 19;
		MainHall.xUp = string.Empty;
		MainHall.cUp = string.Empty;
		OpenPanelButton.Open(null);
		MjHUD.instance.SetActive(false);
	}

	/// <summary>
	/// Registers the singleton, builds a first wall, prepares pooled tile sprites and effects, and
	/// fills the event table, which EventReceived needs before any room is joined.
	/// </summary>
	private void Awake()
	{
		instance = this;
        winPlayerSeat = 0;
		createPool();
		
		// The number is how many objects the pool prepares for that key.
		ObjectPool.instance.RegisterObj<SpriteSet>("stand", "Tile/", 17);
		ObjectPool.instance.RegisterObj<SpriteSet>("standL", "Tile/", 17);
		ObjectPool.instance.RegisterObj<SpriteSet>("standR", "Tile/", 17);
		ObjectPool.instance.RegisterObj<SpriteSet>("standU", "Tile/", 17);
		ObjectPool.instance.RegisterObj<SpriteSet>("faceup", "Tile/", 100);
		ObjectPool.instance.RegisterObj<SpriteSet>("faceupL", "Tile/", 25);
		ObjectPool.instance.RegisterObj<SpriteSet>("faceupR", "Tile/", 25);
		ObjectPool.instance.RegisterObj<SpriteSet>("faceupU", "Tile/", 25);
		ObjectPool.instance.RegisterObj<SpriteSet>("facedown", "Tile/", 20);
		ObjectPool.instance.RegisterObj<SpriteSet>("facedownU", "Tile/", 20);
		ObjectPool.instance.RegisterObj<SpriteSet>("facedownLR", "Tile/", 40);
		
		ObjectPool.instance.RegisterObj<DiceRoll>("dice", "GFX/", 3);
		ObjectPool.instance.RegisterObj<GFX>("win", "GFX/", 1);
		ObjectPool.instance.RegisterObj<GFX>("drawWin", "GFX/", 1);
		ObjectPool.instance.RegisterObj<GFX>("lose", "GFX/", 1);
		
		ObjectPool.instance.RegisterObj<GFX>("pong", "GFX/", 4);
		ObjectPool.instance.RegisterObj<GFX>("chow", "GFX/", 4);
		ObjectPool.instance.RegisterObj<GFX>("kong", "GFX/", 4);
		ObjectPool.instance.RegisterObj<GFX>("reach", "GFX/", 4);
		
		// Thirty-four counters, each set to 4.
		TileLeft = GoUtil.Populate<int>(new int[34], 4);

		methods.Add("nick", new GenericCallback<SimpleJSON.JSONClass>(nick));
		methods.Add("drop", new GenericCallback<SimpleJSON.JSONClass>(drop));
		methods.Add("order", new GenericCallback<SimpleJSON.JSONClass>(order));
		methods.Add("startHand", new GenericCallback<SimpleJSON.JSONClass>(startHand));
		methods.Add("endSwap", new GenericCallback<SimpleJSON.JSONClass>(endSwap));
		methods.Add("swap", new GenericCallback<SimpleJSON.JSONClass>(swap));
		methods.Add("next", new GenericCallback<SimpleJSON.JSONClass>(NextMultiMatch));
		methods.Add("resume", new GenericCallback<SimpleJSON.JSONClass>(resume));
		methods.Add("chat", new GenericCallback<SimpleJSON.JSONClass>(chat));
		methods.Add("bounty", new GenericCallback<SimpleJSON.JSONClass>(bounty));

	}
	
	void Start()
	{
		// The table stays hidden until StartGame, CreateGame or JoinGame shows it.
		SetActive(false);
	}

	/// <summary>
	/// Starts the following hand after scoring, but only while the coins reach forty times the
	/// current stage's point value; otherwise it disconnects and stops both countdowns.
	/// </summary>
	public void NextMatch()
	{
		// Uses the extra stage when it is zero or more, otherwise the active stage.
		int stage = ((MainHall.extraStage >= 0) ? MainHall.extraStage : MainHall.activeStage);
		if (stage > 0 && MjSave.instance.coin < MjConfig.PointValue(stage) * 40.0)
		{
			TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
			TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
			TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
			ZalladexConnection.MultiplayerNetwork.instance.Disconnect();
			waitAction.Shutdown();
			waitPlayers.Shutdown();
			return;
		}
		if (GameMode == GameMode.SinglePlayer)
		{
			string playList = "game" + UnityEngine.Random.Range(0,1).ToString();
			MasterAudio.ChangePlaylistByName(playList, true);

			MjDiscard.instance.SetActive(false);
			GoUtil.SetActive(players, false);
			gameEnded = false;
			bgmFast = false;
			bgmStart = false;
			scoring.SetActive(false);


			// East keeps the deal after winning or after a drawn hand (winner -1); otherwise the
			// deal passes. With east 3 and firstEast 0, east wraps to 0 and round advances.
			if (winner == east || winner == -1)
			{
				chain = chain + 1;
			}
			else
			{
				chain = 0;
				east = ++east % 4;
				game = ++game % 4;
				if (east == firstEast)
                {
					round = ++round % 4;
                }
			}
            // When table seat 0 is east with a chain above 3 it gets chain + 1, so chain 4 gives
            // 5; in every other case the value is 0.
            MjHand.winTooMuch = east == 0 && chain > 3 ? chain + 1 : 0;
			createPool();
			TileLeft = GoUtil.Populate<int>(new int[34], 4);
			MjDiscard.instance.Restart();
			for (int i = 0; i < 4; i++)
				players[i].Clear();
		
			// The redeal itself happens inside GameFlow, after the wall and hands are reset here.
			StartCoroutine(GameFlow());
		}
        else
        {
            // Multiplayer asks the server instead; its reply arrives as the next event, handled by
            // NextMultiMatch.
            this.Next();
            this.scoring.nextButton.SetActive(false);
            this.scoring.quitButton.SetActive(false);
            this.scoring.checkValidWinButton.SetActive(false);
            this.scoring.showcheckVailObj.SetActive(false);
            Loading.Show();
        }
	}

	/// <summary>
	/// Handles the server's next event with the same coin check as NextMatch, then resets the table
	/// and runs MultiFlow for the new hand.
	/// </summary>
	private void NextMultiMatch(SimpleJSON.JSONClass json)
    {
		int stage = ((MainHall.extraStage >= 0) ? MainHall.extraStage : MainHall.activeStage);
		if (stage > 0 && MjSave.instance.coin < MjConfig.PointValue(stage) * 40.0)
		{
			ZalladexConnection.MultiplayerNetwork.instance.Disconnect();
			waitAction.Shutdown();
			waitPlayers.Shutdown();
		}
		else
		{
			Loading.Hide();
			gameEnded = false;
			// The server decides the chain. A chain of zero means the deal passed, so east and
			// game advance, and round follows when game wraps past 3.
			chain = json["chain"].AsInt;
			if (chain == 0)
			{
				east = ++east % 4;
				if (++game >= 4)
				{
					game -= 4;
					++round;
				}
			}
            // Resets the multiplayer wall counter for DrawMultiTile.
            multiTileLeft = 144;
            string playList = "game" + UnityEngine.Random.Range(0,1).ToString();
            MasterAudio.ChangePlaylistByName(playList, true);
            MjDiscard.instance.SetActive(false);
            GoUtil.SetActive(players, false);
            scoring.SetActive(false);
            MjDiscard.instance.Restart();
            for (int i=0; i<4; i++)
            {
                players[i].Clear();
            }
            // Auto play stays on across hands, so its off button is shown again.
            if (autoing)
            {
                autoOffButton.SetActive(true);                
            }
            StartCoroutine(MultiFlow());
        }
    }
	
	/// <summary>
	/// Leaves the table: disconnects, hides every table control, rebuilds the wall and clears the
	/// hands. It then resets east, round, game, chain and winner so the next session starts from
	/// the first hand.
	/// </summary>
	public void ReturnToMenu()
	{
		ZalladexConnection.MultiplayerNetwork.instance.Disconnect();
        emojiControl.Toggle(false);
        autoOnButton.SetActive(false);
        autoOffButton.SetActive(false);
        leaveRoomButton.SetActive(false);
        GoUtil.SetActive(nameTags, false);
        MjDiscard.instance.SetActive(false);
        GoUtil.SetActive(players, false);
        createPool();
        TileLeft = GoUtil.Populate<int>(new int[34], 4);
        MjDiscard.instance.Restart();
        for (int i=0; i<4; i++)
        {
            players[i].Clear();
        }
        chain = 0;
        east = 0;
        round = 0;
        game = 0;
        winner = -1;
        gameEnded = false;
        bgmFast = false;
        bgmStart = false;

        scoring.SetActive(false);

        SetActive(false);
        gameHUD.SetActive(false);
        bountyTab.SetActive(false);
        CancelMeld.SetActive(false);
        GoUtil.SetActive(Kong, false);
        Pong.SetActive(false);
        GoUtil.SetActive(Chow, false);
        SelfWinButton.SetActive(false);
        WinButton.SetActive(false);
        ReachButton.SetActive(false);
        tileLeftLabel.SetActive(false);
        godModePanel.SetActive(false);

        cheatButton.SetActive(false);
        cheatControl.SetActive(false);

        if (GameMode != GameMode.SinglePlayer)
        {
            ZalladexConnection.MultiplayerNetwork.instance.Disconnect();
        }

        MjHUD.instance.ReturnToMenu();
        restartObjOne.SetActive(true);
        restartObjTwo.SetActive(true);
        waitAction.Shutdown();
        waitPlayers.Shutdown();
        restartObjTwo.SetActive(false);
        restartObjOne.SetActive(false);


	}
	
	/// <summary>
	/// Creates a custom room. The buttons are bound to server-sending handlers, with SelfWin and
	/// Reach going through Reach as options 6 and 7.
	/// </summary>
	public void CreateGame(int _type, int _numGame, int _timeLimit, int _mode)
    {
		autoing = false;
		autoOffButton.SetActive(false);
		autoOnButton.SetActive(false);

		CancelMeld.action = () => { MjGameControl.instance.Meld(0); };
		Kong[0].action = () => { MjGameControl.instance.Meld(1); };
		Pong.action = () => { MjGameControl.instance.Meld(2); };
		Chow[0].action = () => { MjGameControl.instance.Meld(3); };
		Chow[1].action = () => { MjGameControl.instance.Meld(4); };
		Chow[2].action = () => { MjGameControl.instance.Meld(5); };
		WinButton.action = () => { MjGameControl.instance.Meld(6); };
		SelfWinButton.action = () => { MjGameControl.instance.Reach(6); };
		ReachButton.action = () => { MjGameControl.instance.Reach(7); };
		
        string playList = "game" + UnityEngine.Random.Range(0, 1).ToString();
        MasterAudio.ChangePlaylistByName(playList, true);

        coinUp = MjSave.instance.coinUp;
        xpUp = MjSave.instance.xpUp;
        firstRound = true;
        pNames.Clear();
        pNames.Add(MjSave.instance.playerName);
        pid = System.Int32.Parse(ZallaDexLogin.GameServer.playerInfo.pid.Replace(".", string.Empty));
        nicks = new Dictionary<int, string>();
        nicks.Add(pid, MjSave.instance.playerName);
		
        step = 0;
        round = 0;
        gameReady = false;
        actionQueue.Clear();

		int roomType;
		// Game count choices 0, 1 and 2 give room types 11, 12 and 13; any other value gives 11.
		switch (_numGame)
		{
			case 0:
				roomType = 11;
				break;
			case 1:
				roomType = 12;
				break;
			case 2:
				roomType = 13;
				break;
			default:
				roomType = 11;
				break;
		}
		
		// Mode bit 0 adds 10, giving 21 to 23; RoomJoined later treats room types above 20 as
		// god-mode 3 rooms.
		if ((_mode & 1) == 1)
		{
			roomType += 10;
		}

        if ((_mode & 2) == 2)
        {
            MainHall.MjPlus = true;
        }
        else
        {
            MainHall.MjPlus = false;
            MainHall.MjPlus = true;
        }
		
		int timeLimit;
		// Time choices 0, 1 and 2 give countdowns of 8, 5 and 3; any other value gives 5.
		switch (_timeLimit)
		{
			case 0:
				timeLimit = 8;
				break;
			case 1:
				timeLimit = 5;
				break;
			case 2:
				timeLimit = 3;
				break;
			default:
				timeLimit = 5;
				break;
		}
		
		// CustomRoomJoined runs when the room answers, and every later server event goes to
		// EventReceived.
		ZalladexConnection.MultiplayerNetwork.instance.CreateRoom(CustomRoomJoined, roomType, timeLimit, _mode, _type == 1);
		ZalladexConnection.MultiplayerNetwork.RegisterEventReceiver(EventReceived);

		SetActive(true);
        leaveRoomButton.SetActive(true);

	}

	/// <summary>
	/// Joins an existing custom room from the roomID and port in data, with the same button binding
	/// and session reset as CreateGame.
	/// </summary>
	public void JoinGame(SimpleJSON.JSONClass data)
	{
		autoing = false;
		autoOffButton.SetActive(false);
		autoOnButton.SetActive(false);

		CancelMeld.action = () => { MjGameControl.instance.Meld(0); };
		Kong[0].action = () => { MjGameControl.instance.Meld(1); };
		Pong.action = () => { MjGameControl.instance.Meld(2); };
		Chow[0].action = () => { MjGameControl.instance.Meld(3); };
		Chow[1].action = () => { MjGameControl.instance.Meld(4); };
		Chow[2].action = () => { MjGameControl.instance.Meld(5); };
		WinButton.action = () => { MjGameControl.instance.Meld(6); };
		SelfWinButton.action = () => { MjGameControl.instance.Reach(6); };
		ReachButton.action = () => { MjGameControl.instance.Reach(7); };
		
		string playList = "game" + UnityEngine.Random.Range(0,1).ToString();
        MasterAudio.ChangePlaylistByName(playList, true);

        coinUp = MjSave.instance.coinUp;
        xpUp = MjSave.instance.xpUp;
        firstRound = true;
        pNames.Clear();
        pNames.Add(MjSave.instance.playerName);
        pid = System.Int32.Parse(ZallaDexLogin.GameServer.playerInfo.pid.Replace(".", string.Empty));
        nicks = new Dictionary<int, string>();
        nicks.Add(pid, MjSave.instance.playerName);

        step = 0;
        round = 0;
        gameReady = false;
        actionQueue.Clear();
		
		ZalladexConnection.MultiplayerNetwork.instance.JoinCustomRoom(CustomRoomJoined, data["roomID"].AsInt, data["port"].AsInt);
		ZalladexConnection.MultiplayerNetwork.RegisterEventReceiver(EventReceived);

		SetActive(true);
        leaveRoomButton.SetActive(true);
	}

	/// <summary>
	/// Begins a session. Single-player binds every button to Meld so MeldSequence resolves choices
	/// locally, picks opponent names and boosts, and rolls the dice. Multiplayer binds
	/// server-sending handlers, resets the seating state and joins a room chosen by mode.
	/// </summary>
	public void StartGame()
	{
        MainHall.MjPlus = true;
		
		autoing = false;
		autoOffButton.SetActive(false);
		bountyTab.SetActive(false);
		leaveRoomButton.SetActive(false);

		if (GameMode == GameMode.SinglePlayer)
		{
			autoOnButton.SetActive(false);

			CancelMeld.action = () => { MjGameControl.instance.Meld(0); };
			Kong[0].action = () => { MjGameControl.instance.Meld(1); };
			Pong.action = () => { MjGameControl.instance.Meld(2); };
			Chow[0].action = () => { MjGameControl.instance.Meld(3); };
			Chow[1].action = () => { MjGameControl.instance.Meld(4); };
			Chow[2].action = () => { MjGameControl.instance.Meld(5); };
			WinButton.action = () => { MjGameControl.instance.Meld(6); };
			SelfWinButton.action = () => { MjGameControl.instance.Meld(6); };
			ReachButton.action = () => { MjGameControl.instance.Meld(7); };

            MainHall.MjPlus = false;
            MainHall.MjPlus = true;

            string playList = "game" + UnityEngine.Random.Range(0, 1).ToString();
            MasterAudio.ChangePlaylistByName(playList, true);

			playerNames[0] = MjSave.instance.playerName;
			ZallaDexLogin.Ranking[] leaderboard = ZallaDexLogin.GameServer.readLeaderboard("playerLvl");
			// The Exists check makes sure the leaderboard holds at least one name other than the
			// player's own, so the retry loop below can finish.
			if (leaderboard != null && System.Array.Exists(leaderboard, r => r.nick.Split('|')[0] != MjSave.instance.playerName))
			{
				for (int i = 1; i < 4; i++)
				{
					// Takes the part before the first '|' of a random entry; drawing the player's
					// own name steps i back so that seat is drawn again.
					string[] nickParts = leaderboard[UnityEngine.Random.Range(0, leaderboard.Length)].nick.Split('|');
					playerNames[i] = nickParts[0];
					if (nickParts[0] == MjSave.instance.playerName)
						i--;
				}
			}
			else
			{
				for (int i = 1; i < 4; i++)
					playerNames[i] = "MjPlayer" + UnityEngine.Random.Range(1001, 9999).ToString();
			}

			coinUp = MjSave.instance.coinUp;
			xpUp = MjSave.instance.xpUp;
			// Without an extra stage the stored boosts are used up through the server, and
			// OnItemConsumed refreshes the items; with one, the hall's boosts and stage difficulty
			// are used instead.
			if (MainHall.extraStage < 0)
			{
				if (coinUp != null)
					ZallaDexLogin.GameServer.itemQuery(new ZallaDexLogin.ItemQuery(ZallaDexLogin.ItemAction.use, coinUp, 1), OnItemConsumed);
				if (xpUp != null)
					ZallaDexLogin.GameServer.itemQuery(new ZallaDexLogin.ItemQuery(ZallaDexLogin.ItemAction.use, xpUp, 1), OnItemConsumed);
			}
			else
			{
				coinUp = MainHall.cUp;
				xpUp = MainHall.xUp;
				MainHall.activeStage = MainHall.eStageDiff;
			}
			
			firstRound = true;

			SetActive(true);
			StartCoroutine(StartSequence());
		}
		else
		{
			autoOnButton.SetActive(false);

			CancelMeld.action = () => { MjGameControl.instance.Meld(0); };
			Kong[0].action = () => { MjGameControl.instance.Meld(1); };
			Pong.action = () => { MjGameControl.instance.Meld(2); };
			Chow[0].action = () => { MjGameControl.instance.Meld(3); };
			Chow[1].action = () => { MjGameControl.instance.Meld(4); };
			Chow[2].action = () => { MjGameControl.instance.Meld(5); };
			WinButton.action = () => { MjGameControl.instance.Meld(6); };
			SelfWinButton.action = () => { MjGameControl.instance.Reach(6); };
			ReachButton.action = () => { MjGameControl.instance.Reach(7); };

            pNames.Clear();
            pNames.Add(MjSave.instance.playerName);
            pid = System.Int32.Parse(ZallaDexLogin.GameServer.playerInfo.pid.Replace(".", string.Empty));
            nicks = new Dictionary<int, string>();
            nicks.Add(pid, MjSave.instance.playerName);

            step = 0;
            gameReady = false;
            actionQueue.Clear();

			// God mode 3 asks for room kind 9, four-player modes for 8 and a single match for 6;
			// RoomJoined maps these kinds back to modes when a game resumes.
			if (MainHall.godMode == 3)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 9);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.SingleMatch)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 6);
			}
			else if (GameMode == GameMode.FourMatch_20_50)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch_50_150)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch_100_300)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch_500_1500)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch_1000_3000)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch_5000_15000)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}
			else if (GameMode == GameMode.FourMatch_10000_30000)
			{
				ZalladexConnection.MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 8);
				MainHall.MjPlus = true;
			}

			ZalladexConnection.MultiplayerNetwork.RegisterEventReceiver(EventReceived);

			SetActive(true);
		}
	}

	/// <summary>
	/// Rolls three pooled dice, waits until all three settle, and derives the first east from their
	/// sum before starting GameFlow.
	/// </summary>
	private IEnumerator StartSequence()
	{
		MjDiscard.instance.SetActive(false);
		GoUtil.SetActive(players, false);
		tileLeftLabel.cachedGameObject.SetActive(false);
		
		DiceRoll dice1 = ObjectPool.instance.GetObj<DiceRoll>("dice");
		DiceRoll dice2 = ObjectPool.instance.GetObj<DiceRoll>("dice");
		DiceRoll dice3 = ObjectPool.instance.GetObj<DiceRoll>("dice");
		dice1.roll(new Vector3(0, 10, 2));
		dice2.roll(new Vector3(-2, 10, -1));
		dice3.roll(new Vector3(2, 10, -1));
		while (!dice1.isDone || !dice2.isDone || !dice3.isDone)
			yield return null;
		
		int sum = dice1.face + dice2.face + dice3.face;
		// Sum minus one, modulo four: a roll of 10 gives 9 % 4 = 1, so table index 1 deals first.
		east = (sum - 1) % 4;
		firstEast = east;
		round = 0;
		
		yield return new WaitForSeconds(0.5f);
		dice1.Release();
		dice2.Release();
		dice3.Release();
		StartCoroutine(GameFlow());
	}

	/// <summary>
	/// Shows the own name tag and waits for the order event to raise step to 1, then hands over to
	/// MultiFlow.
	/// </summary>
	private IEnumerator StartMulti()
	{
		pictureID = PlayerPrefs.GetInt("faceimage");
		bountyTab.SetActive(false);
		multiTileLeft = 144;
		MjDiscard.instance.SetActive(false);
		GoUtil.SetActive(players, false);
		tileLeftLabel.cachedGameObject.SetActive(false);

		nameTags[0].Setup(pNames[0], (4 - east) % 4, pictureID);

		waitPlayers.SetActive(true);
		while (step < 1)
		{
			yield return null;
		}
		waitPlayers.SetActive(false);
		StartCoroutine(MultiFlow());
	}

	/// <summary>
	/// Answer to a matchmaking join. A fresh room gets the player's nickname and face image and
	/// runs StartMulti. A resumed room restores mode, god mode and cheat panel from its room type,
	/// then waits for the resume event.
	/// </summary>
	private void RoomJoined(SimpleJSON.JSONClass roomData)
	{
		if (roomData["resume"] == null)
		{
			pictureID = PlayerPrefs.GetInt("faceimage");

			ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
			form.AddField("nick", MjSave.instance.playerName);
			form.AddField("pic", pictureID);
			ZalladexConnection.MultiplayerNetwork.instance.Query(form);

			StartCoroutine(StartMulti());
		}
		else
		{
			switch (roomData["roomType"].AsInt)
			{
				case 0:
					GameMode = GameMode.SingleMatch;
					break;
				case 4:
					GameMode = GameMode.FourMatch;
					break;
				case 5:
					GameMode = GameMode.FourMatch;
					MainHall.godMode = 3;
					cheatControl.SelectPanel(0);
					break;
				case 6:
					GameMode = GameMode.SingleMatch;
					MainHall.godMode = 0;
					MainHall.MjPlus = true;
					break;
				case 7:
					GameMode = GameMode.SingleMatch;
					MainHall.godMode = 3;
					cheatControl.SelectPanel(0);
					MainHall.MjPlus = true;
					break;
				case 8:
					GameMode = GameMode.FourMatch;
					MainHall.godMode = 0;
					MainHall.MjPlus = true;
					break;
				case 9:
					GameMode = GameMode.FourMatch;
					MainHall.godMode = 3;
					cheatControl.SelectPanel(0);
					MainHall.MjPlus = true;
					break;
				default:
					GameMode = GameMode.CustomMatch;
					// Custom room types above 20 carry the mode bit added in CreateGame, so they
					// open the god-mode 3 panel.
					if (roomData["roomType"].AsInt > 20)
					{
						MainHall.godMode = 3;
						cheatControl.SwitchToMulti();
					}
					else
					{
						MainHall.godMode = 0;
					}
					MainHall.MjPlus = (roomData["mode"].AsInt & 2) == 2;
					MainHall.MjPlus = true;
					break;
			}
			waitPlayers.SetActive(true);
		}
		ZalladexConnection.MultiplayerNetwork.RegisterDisconnectCB(OnDisconnect);
	}

	private void CustomRoomJoined(SimpleJSON.JSONClass roomData)
	{
		// Room 0 means the room could not be created or joined, so the table is closed.
		if (roomData["room"].AsInt == 0)
		{
			ReturnToMenu();
			return;
		}

		if (MainHall.MjTitleUIPlus || (roomData["room"].AsInt & 2) == 2)
        {
            MainHall.MjPlus = true;
        }
        else
        {
            MainHall.MjPlus = false;
            MainHall.MjPlus = true;
        }

		pictureID = PlayerPrefs.GetInt("faceimage");
        Debug.Log("pictureID = " + pictureID);
		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("nick", MjSave.instance.playerName);
		form.AddField("pic", pictureID);
		// The nickname and face image reach the other players as nick events.
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		StartCoroutine(StartMulti());
		ZalladexConnection.MultiplayerNetwork.RegisterDisconnectCB(OnDisconnect);
	}

	/// <summary>
	/// Acts only while this component is enabled: it closes the table and offers to rejoin through
	/// OnConfirmResume.
	/// </summary>
	private void OnDisconnect()
	{
		if (!this.enabled)
			return;

		ReturnToMenu();
		ConfirmationWindow.Create(TextLocalization.Language.text("confirmResumeGame"), new GenericCallback<bool>(OnConfirmResume));
	}

	/// <summary>
	/// Closes the table whatever answer the confirmation gives.
	/// </summary>
	public void CheckReturnToMenu(bool confirm)
	{
		ReturnToMenu();
	}

	/// <summary>
	/// On yes, sets god mode for the current mode, recomputes the extra stage the same way
	/// PrepareMultiplayer does, and calls StartGame; its room join delivers the resume data to
	/// RoomJoined.
	/// </summary>
	private void OnConfirmResume(bool confirm)
	{
		if (confirm)
		{
			if (GameMode == GameMode.SingleMatch)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_20_50)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_50_150)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_100_300)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_500_1500)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_1000_3000)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_5000_15000)
				MainHall.godMode = 0;
			else if (GameMode == GameMode.FourMatch_10000_30000)
				MainHall.godMode = 0;
			else if (GameMode != GameMode.FourMatch)	// a four-player match keeps its own: 0, or 3 in a cheat room
				MainHall.godMode = 3;
			
			MainHall.MjPlus = true;

			int stage = 0;
			while (stage < 38 && MjSave.instance.coin >= MjConfig.PointValue(stage + 1) * 50.0)
			{
				stage++;
			}
			MainHall.extraStage = stage;
			MainHall.eStageDiff = 19;
			MainHall.xUp = string.Empty;
			MainHall.cUp = string.Empty;
			
			OpenPanelButton.Open(null);
			MjHUD.instance.SetActive(false);
			instance.StartGame();
		}
	}

	/// <summary>
	/// Routes a server event: a name found in methods runs at once, any other named event waits in
	/// actionQueue for MultiLoop, and an event without an evnt field is dropped. Every event hides
	/// the leave button.
	/// </summary>
	private void EventReceived(SimpleJSON.JSONClass json)
	{
		if (json["evnt"] != null)
		{
			if (methods.ContainsKey(json["evnt"]))
			{
				methods[json["evnt"]].Invoke(json);
			}
			else
			{
				actionQueue.Add(json);
			}
		}
		leaveRoomButton.SetActive(false);
	}

	/// <summary>
	/// Adds a joining player's name tag in join order, with its wind taken from the join index;
	/// with east 0, the joiner at index 1 gets wind 1. Names beyond four tags are ignored, and an
	/// id seen before keeps its first nickname.
	/// </summary>
	private void nick(SimpleJSON.JSONClass json)
	{
		if (step > 0)
			return;
		
		Debug.Log("pNames.Count  = " + pNames.Count + "  nick= " + json["nick"].ToString() + "  pic= " + json["pic"].ToString());
		
		if (nameTags.Length <= pNames.Count)
			return;
		
		nameTags[pNames.Count].Setup((string)json["nick"], (4 + pNames.Count - east) % 4, json["pic"].AsInt);
		pNames.Add(json["nick"]);
		if (!nicks.ContainsKey(json["pid"].AsInt))
			nicks.Add(json["pid"].AsInt, json["nick"]);
	}
	
	/// <summary>
	/// A player left before seating: hides the other tags and rebuilds pNames from the ids still
	/// listed, skipping the own id and keeping each tag's face image.
	/// </summary>
	private void drop(SimpleJSON.JSONClass json)
	{
		for (int i = 1; i < 4; i++)
			nameTags[i].SetActive(false);
		
		string firstPlayer = pNames[0];
		pNames.Clear();
		pNames.Add(firstPlayer);
		
		for (int i = 0; i < json["pid"].Count; i++)
		{
			if (json["pid"][i].AsInt != pid)
			{
				nameTags[pNames.Count].Setup(nicks[json["pid"][i].AsInt], (4 + pNames.Count - east) % 4, nameTags[pNames.Count].faceImageIndex);
				pNames.Add(nicks[json["pid"][i].AsInt]);
			}
		}
	}
	
	/// <summary>
	/// Rejoins a running hand. It records nicknames, finds the own seat in the server order to set
	/// east and rotate ids and names, restores round, game and custom settings, and replays the
	/// logged events silently through resumeEvnt. It then starts MultiLoop directly, skipping
	/// MultiFlow's intro.
	/// </summary>
	private void resume(SimpleJSON.JSONClass json)
	{
		multiTileLeft = 144;
		waitPlayers.SetActive(false);
		GoUtil.SetActive(nameTags, false);
		MjDiscard.instance.SetActive(true);
		GoUtil.SetActive(players, true);
		for (int i=0; i<json["nicks"].Count; i++)
        {
            // The nicks object is keyed by player ids written as strings, so each key is parsed
            // back to an int.
            if (!nicks.ContainsKey(Int32.Parse((json["nicks"] as SimpleJSON.JSONClass).getKeyAt(i))))
            {
                nicks.Add(Int32.Parse((json["nicks"] as SimpleJSON.JSONClass).getKeyAt(i)), json["nicks"][i]);
            }
        }
		pNames.Clear();
		for (int i=0; i<4; i++)
        {
            if (json["order"]["pid"][i].AsInt == pid)
            {
                // If the own id is at server index 2, east becomes 2 and playersID[j] takes server
                // index (2 + j) % 4, so index 0 holds the own id.
                east = (4 - i) % 4;
                for (int j=0; j<4; j++)
                {
                    playersID[j] = json["order"]["pid"][(i + j) % 4].AsInt;
                    pNames.Add(nicks[playersID[j]]);
                }
                break;
            }
        }
		// The hand number is read from the order's east field.
		round = json["order"]["round"].AsInt;
		game = json["order"]["east"].AsInt;
		if (json["order"]["circle"] != null)
		{
			circle = json["order"]["game"].AsInt;
			GameMode = GameMode.CustomMatch;
			actionTime = json["order"]["timeLimit"].AsInt;
		}
		for (int i=0; i<json["queue"].Count; i++)
        {
            resumeEvnt((SimpleJSON.JSONClass)json["queue"][i]);
        }
		for (int i=0; i<4; i++)
		{
			if (pNames.Count > i)
				playerNames[i] = pNames[i];
		}
		string turnString = direction[round];
		turnString += '風';
		turnString += direction[game];
		turnString += '局';
		gameHUD.Setup(MjSave.instance.playerName, turnString, StringFunction.MjCoinString(MjSave.instance.coin), firstRound);
		firstRound = false;
		tileLeftLabel.cachedGameObject.SetActive(true);
		waitPlayers.Shutdown();

		StartCoroutine(MultiLoop());
	}
	
	/// <summary>
	/// Replays one logged event without animation. Draw and meld events also carry every seat's
	/// full hand, flowers, kongs and kong visibility, which SyncHand applies so each hand matches
	/// the server afterwards.
	/// </summary>
	private void resumeEvnt(SimpleJSON.JSONClass json)
	{
		if ((string)json["evnt"] == "startHand")
		{
			for (int i=0; i<4; i++)
			{
				players[pl(i)].SetWind(i);
				players[pl(i)].StartingHand(json["hand"][i]);
			}
			GoUtil.SetActive(players, true);
			for (int i = 0; i<4; i++)
				players[i].BeginSilent();
		}
		if ((string)json["evnt"] == "throw")
		{
			players[pl(json["player"].AsInt)].ThrowSilent((MjTile)json["tile"].AsInt);
		}
		else if ((string)json["evnt"] == "draw")
		{
			players[pl(json["player"].AsInt)].DrawSilent(json["tile"]);

			// The first flagged event turns MjPlus on and shows the two bounty faces; later
			// flagged events leave them unchanged.
			if (json["mjPlus"].AsInt == 1)
			{
				if (!MainHall.MjPlus)
				{
					MainHall.MjPlus = true;
					bountySprites[0].sprite2D = TileSprite.instance.sprites[json["bounty"][0].AsInt];
					bountySprites[1].sprite2D = TileSprite.instance.sprites[json["bounty"][1].AsInt];
					bountyTab.SetActive(true);
				}
			}

			for (int i = 0; i < 4; i++)
			{
				List<MjTile> _tiles = new List<MjTile>();
				List<MjTile> _flowers = new List<MjTile>();
				List<MjTile> _kong = new List<MjTile>();
				List<bool> _kongShow = new List<bool>();
				int _handStart = 0;
				for (int j = 0; j < json["hand"][i].Count; j++)
					_tiles.Add((MjTile)json["hand"][i][j].AsInt);
				for (int j = 0; j < json["flower"][i].Count; j++)
					_flowers.Add((MjTile)json["flower"][i][j].AsInt);
				for (int j = 0; j < json["kong"][i].Count; j++)
					_kong.Add((MjTile)json["kong"][i][j].AsInt);
				for (int j = 0; j < json["kongShow"][i].Count; j++)
					_kongShow.Add(json["kongShow"][i][j].AsBool);
				_handStart = json["handStart"][i].AsInt;

				players[pl(i)].SyncHand(_tiles, _flowers, _kong, _kongShow, _handStart);
			}
		}
		else if ((string)json["evnt"] == "meld")
		{
			LastTile = (MjTile)json["tile"].AsInt;
			players[pl(json["player"].AsInt)].MeldSilent(LastTile, json["meld"].AsInt);
			
			if (json["mjPlus"].AsInt == 1)
			{
				if (!MainHall.MjPlus)
				{
					MainHall.MjPlus = true;
					bountySprites[0].sprite2D = TileSprite.instance.sprites[json["bounty"][0].AsInt];
					bountySprites[1].sprite2D = TileSprite.instance.sprites[json["bounty"][1].AsInt];
					bountyTab.SetActive(true);
				}
			}

			for (int i=0; i<4; i++)
			{
				List<MjTile> _tiles = new List<MjTile>();
				List<MjTile> _flowers = new List<MjTile>();
				List<MjTile> _kong = new List<MjTile>();
				List<bool> _kongShow = new List<bool>();
				int _handStart = 0;
				for (int j = 0; j < json["hand"][i].Count; j++)
					_tiles.Add((MjTile)json["hand"][i][j].AsInt);
				for (int j = 0; j < json["flower"][i].Count; j++)
					_flowers.Add((MjTile)json["flower"][i][j].AsInt);
				for (int j = 0; j < json["kong"][i].Count; j++)
					_kong.Add((MjTile)json["kong"][i][j].AsInt);
				for (int j = 0; j < json["kongShow"][i].Count; j++)
					_kongShow.Add(json["kongShow"][i][j].AsBool);
				_handStart = json["handStart"][i].AsInt;

				players[pl(i)].SyncHand(_tiles, _flowers, _kong, _kongShow, _handStart);
			}
		}
		else if ((string)json["evnt"] == "win")
			players[pl(json["player"].AsInt)].Win();
		else if ((string)json["evnt"] == "reach")
			players[pl(json["player"].AsInt)].Reach();
		else if ((string)json["evnt"] == "drawKong")
			players[pl(json["player"].AsInt)].DrawKong(json["kong"].AsInt);
	}

	/// <summary>
	/// Runs the valid-win check on every hand, starting at _firstTest and wrapping round, and
	/// returns MjHand.realWinner if a check set it, otherwise _firstTest.
	/// </summary>
	private int winTest(int _firstTest)
	{
		players[_firstTest].weldenixCheckValidWinFunction();
		players[(_firstTest + 1) % 4].weldenixCheckValidWinFunction();
		players[(_firstTest + 2) % 4].weldenixCheckValidWinFunction();
		players[(_firstTest + 3) % 4].weldenixCheckValidWinFunction();

		int _winSeat = _firstTest;
		if (MjHand.realWinner != -1)
		{
			_winSeat = MjHand.realWinner;
		}
		return _winSeat;
	}

	/// <summary>
	/// Seats the table: finds the own id among the four server ids to set east, then rotates ids
	/// and nicknames so index 0 is the own seat. It also sets game, the countdown length and the
	/// custom-match data, and setting step to 1 releases StartMulti.
	/// </summary>
	private void order(SimpleJSON.JSONClass json)
	{
		leaveRoomButton.SetActive(false);
		pNames.Clear();
		for (int i=0; i<4; i++)
        {
            if (json["pid"][i].AsInt == pid)
            {
                east = (4 - i) % 4;
                for (int j=0; j<4; j++)
                {
                    playersID[j] = json["pid"][(i + j) % 4].AsInt;
                    pNames.Add(json["nicks"][(i + j) % 4]);
                    if (!nicks.ContainsKey(playersID[j]))
                        nicks.Add(playersID[j], pNames[pNames.Count - 1]);
                }
                break;
            }
        }
        for (int i=0; i<4; i++)
        {
            nameTags[i].Setup(nameTags[i].faceNick, (4 + i - east) % 4, nameTags[i].faceImageIndex);
        }
		game = json["game"].AsInt;
		if (json["timeLimit"] != null)
			actionTime = json["timeLimit"].AsInt;
		else
			actionTime = 8;
		if (json["circle"] != null)
		{
			GameMode = GameMode.CustomMatch;
			circle = json["circle"].AsInt;
		}
        step = 1;
    }
    
    /// <summary>
    /// Deals the server's opening hands; server seat i gets wind i and goes to players[pl(i)], and
    /// step 2 releases MultiFlow.
    /// </summary>
    private void startHand(SimpleJSON.JSONClass json)
    {
		for (int i=0; i<4; i++)
		{
			players[pl(i)].SetWind(i);
			players[pl(i)].StartingHand(json["hand"][i]);
		}
        step = 2;
    }
    
    /// <summary>
    /// Ends the swap phase on all four hands and closes the god-mode panel.
    /// </summary>
    private void endSwap(SimpleJSON.JSONClass json)
    {
		for (int i = 0; i < 4; i++)
		{
			players[i].finishMultiSwapTile();
        }
        FinishCheat();
    }

    /// <summary>
    /// Applies a swap reported by the server, giving the hand at pl(player) the tiles it gave up
    /// and their replacements.
    /// </summary>
    private void swap(SimpleJSON.JSONClass json)
    {
        int[] tile = new int[json["tiles"].Count];
        int[] newTile = new int[json["newTiles"].Count];
        
        for (int i=0; i<tile.Length; i++)
        {
            tile[i] = json["tiles"][i].AsInt;
        }
        
        for (int i=0; i<newTile.Length; i++)
        {
            newTile[i] = json["newTiles"][i].AsInt;
        }
        
		players[pl(json["player"].AsInt)].Swap(tile, newTile);
    }

	/// <summary>
	/// Shows a chat message above the sender's seat.
	/// </summary>
	private void chat(SimpleJSON.JSONClass json)
	{
		emojiControl.ShowMsg(pl(json["player"].AsInt), json["msg"]);
	}

	/// <summary>
	/// Stores the bounty faces, which MultiFlow shows once MjPlus is on.
	/// </summary>
	private void bounty(SimpleJSON.JSONClass json)
	{
        bountyFace[0] = json["faces"][0].AsInt;
        bountyFace[1] = json["faces"][1].AsInt;
	}
	
	void OnItemConsumed(string error, string message)
    {
        MjSave.instance.FetchItem();
    }

    /// <summary>
    /// Shuffles soundIDs and copies the new order into soundID, so each face image index gets a
    /// different voice suffix.
    /// </summary>
    void changeSoundID()
    {
        System.Random rand = new System.Random();
        soundIDs = soundIDs.OrderBy(x => rand.Next()).ToArray<string>();
        for (int i = 0; i < soundID.Length; i++)
        {
            soundID[i] = soundIDs[i];
        }
    }

    /// <summary>
    /// Opens the swap panel with a price of zero. changeRound starts at 1, so the first swap costs
    /// one gem per tile, and allowSkip shows the start button straight away.
    /// </summary>
    public void EnableGodmode(bool allowSkip = false)
    {
        gemCostLabel.text = "0";
        changeCount = 0;
        changeRound = 1;
        godModePanel.SetActive(true);
        godModeStartButton.SetActive(allowSkip);
        TextEffect.Notice(TextLocalization.Language.text("pickTiles"));
    }

    /// <summary>
    /// The price shown is tiles picked times the multiplier: three tiles in the second round
    /// (multiplier 2) show 6.
    /// </summary>
    public void AddChangeTile(int count)
    {
        changeCount += count;
        gemCostLabel.text = (changeCount * changeRound).ToString();
    }
	
	/// <summary>
	/// Id held back for a cheat draw, with 0 meaning none. TopTile and BottomTile step around it,
	/// and ReservedTile hands it out.
	/// </summary>
	static int reserved = 0;
	public static void ReserveTile(int _tile)
	{
		reserved = _tile;
	}

    /// <summary>
    /// Does nothing when no tiles are picked; otherwise it fixes the price and asks for
    /// confirmation only if the gems cover it.
    /// </summary>
    public void ChangeTiles()
    {
        if (changeCount == 0)
        {
            return;
        }
        gemCost = changeCount * changeRound;
        if (MjSave.instance.gem < gemCost)
        {
            TextEffect.Notice(TextLocalization.Language.text("cannotAffordGem"));
            return;
        }
        ConfirmationWindow.Create(TextLocalization.Language.text("confirmSwap"), new ItemCost(InGameCurrency.gem, (float)gemCost), new GenericCallback<bool>(OnConfirmSwap));
    }
	
	
	/// <summary>
	/// In multiplayer the server holds the wall, so the suit request goes out as a drawCheat event.
	/// </summary>
	public static void ReserveTileMulti(int _suit)
	{
		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("evnt", "drawCheat");
		form.AddField("suit", _suit);
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
	}

	/// <summary>
	/// Scans the wall from the front and reserves the first id whose face is in reachFaces, marking
	/// the next cheat draw as a sure win; nothing changes if no face matches.
	/// </summary>
	public static void ReserveTile(List<int> reachFaces)
	{
		foreach (var drawTile in drawPool)
		{
			if (reachFaces.Contains(MjTile.faceDict[drawTile]))
			{
				reserved = drawTile;
				CheatControl.cheatDraw = CheatDraw.sureWin;
				break;
			}
		}
	}

	/// <summary>
	/// On yes, spends the gems on the server first; the swap itself waits for OnSwapCostPaid.
	/// </summary>
	void OnConfirmSwap(bool confirm)
	{
		if (confirm)
		{
            Loading.Show();
            ZallaDexLogin.GameServer.statsQuery(new ZallaDexLogin.StatsQuery(ZallaDexLogin.StatsAction.spend, "gem", gemCost), OnSwapCostPaid);
		}
	}

    /// <summary>
    /// After a successful charge the hand swaps, the gems are deducted locally and the per-tile
    /// price doubles, for example from 1 to 2. On an error nothing changes.
    /// </summary>
    private void OnSwapCostPaid(string error, string message)
    {
        Loading.Hide();
        if (error == null)
        {
            players[0].SwapTiles();
            MjSave.pay(new ItemCost(InGameCurrency.gem, (float)gemCost));
            godModeStartButton.SetActive(true);
            changeCount = 0;
            changeRound = changeRound * 2;
            gemCostLabel.text = "0";
        }
    }

	/// <summary>
	/// Returns at once unless the swap panel is open, so a second call after endSwap has no effect;
	/// in multiplayer it tells the server the swap phase is over.
	/// </summary>
	public void FinishCheat()
	{
		if (!godModePanel.activeSelf)
			return;

		players[0].busyCheating = false;
		godModePanel.SetActive(false);

		if (GameMode != GameMode.SinglePlayer)
		{
			ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
			form.AddField("evnt", "swapEnd");
			ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		}
	}
	
	/// <summary>
	/// Plays the round, wind and hand clips one after another with the local voice suffix, then the
	/// closing clip without waiting.
	/// </summary>
	IEnumerator sayRoundName()
	{
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(round.ToString() + soundID[instance.nameTags[0].faceImageIndex]));
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished("wind" + soundID[instance.nameTags[0].faceImageIndex]));
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(game.ToString() + soundID[instance.nameTags[0].faceImageIndex]));
		MasterAudio.PlaySoundAndForget("round" + soundID[instance.nameTags[0].faceImageIndex]);
	}

    /// <summary>
    /// Runs playList on the singleton so static callers can queue announcements.
    /// </summary>
    public static void playSoundList(List<string> strList)
    {
        instance.StartCoroutine(instance.playList(strList));
    }

    /// <summary>
    /// Plays each clip name in turn and waits for it to finish; every name passes through
    /// hkFixVoice and is removed from the caller's list once played.
    /// </summary>
    IEnumerator playList(List<string> strList)
    {

        string showlist = "";
        for (int j = 0; j < strList.Count; j++)
        {
            showlist = showlist + " , " + strList[j];
        }


        while (strList.Count > 0)
        {
            string gfxName = strList[0];
            string strFixed = hkFixVoice(gfxName);
            yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(strFixed));
            strList.RemoveAt(0);

        }

    }

    /// <summary>
    /// With a chance of 2 in 10 (Random.Range(1, 11) yields 1 to 10), swaps certain clip names for
    /// an alternative clip that keeps the last character, the voice suffix; a two-character name
    /// starting with g, r or w, such as "gb", becomes "hk02b". Names that match no rule, and the
    /// other 8 calls in 10, come back unchanged.
    /// </summary>
    public static string hkFixVoice(string gfxName)
    {
        string toPlay = gfxName;
        if (UnityEngine.Random.Range(1,11) <= 2)
        {
            if (gfxName.IndexOf("wind") > -1 && gfxName.Length == 6)
            {
                toPlay = "hk01" + gfxName.Substring(gfxName.Length - 1);

            }
            else if (gfxName.Length == 2 && (gfxName[0] == 'g' || gfxName[0] == 'r' || gfxName[0] == 'w'))
            {
                toPlay = "hk02" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("1circle") > -1)
            {
                toPlay = "hk05" + gfxName.Substring(gfxName.Length - 1);

            }
            else if (gfxName.IndexOf("2circle") > -1)
            {
                toPlay = "hk06" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("3circle") > -1)
            {
                toPlay = "hk07" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("1bamboo") > -1)
            {
                toPlay = "hk08" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("3bamboo") > -1)
            {
                toPlay = "hk10" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("8bamboo") > -1)
            {
                toPlay = "hk11" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("8circle") > -1)
            {
                toPlay = "hk13" + gfxName.Substring(gfxName.Length - 1);
            }
            else if (gfxName.IndexOf("win") > -1 && gfxName.Length == 4)
            {
                toPlay = "hk14" + gfxName.Substring(gfxName.Length - 1);
            }
        }
            
        return toPlay;
    }
	
	/// <summary>
	/// Intro and start of a multiplayer hand: shows the wind banner and announcement, waits for the
	/// deal, starts all hands and shows HUD and bounty. It charges any entry cost once every hand
	/// has started, then hands over to MultiLoop.
	/// </summary>
	private IEnumerator MultiFlow()
	{
		// 開始遊戲
        // 顯示連風局
		string turnString = direction[round];
		// The label joins the round wind, 風, the hand's wind and 局, so round 0 with game 1 reads
		// 東風南局.
		turnString += '風';
		turnString += direction[game];
		turnString += '局';
		for (int i=0; i<4; i++)
			playerNames[i] = pNames[i];
		for (int i=0; i<4; i++)
			nameTags[i].Setup(nameTags[i].faceNick, (4 + i - east) % 4, nameTags[i].faceImageIndex);
		GoUtil.SetActive(roundSprite, false);
		GoUtil.SetActive(gameSprite, false);
		roundSprite[round].SetActive(true);
		gameSprite[game].SetActive(true);
		yield return new WaitForSeconds(0.5f);
		List<string> strlist = new List<string>();
		strlist.Add(round.ToString() + soundID[instance.nameTags[0].faceImageIndex]);
		strlist.Add("wind" + soundID[instance.nameTags[0].faceImageIndex]);
		strlist.Add(game.ToString() + soundID[instance.nameTags[0].faceImageIndex]);
		strlist.Add("round" + soundID[instance.nameTags[0].faceImageIndex]);
		playSoundList(strlist);
		NguiUtil.FadeIn(roundBanner, 1f);
		yield return new WaitForSeconds(2.5f);
		NguiUtil.FadeOut(roundBanner, 1f);
		yield return new WaitForSeconds(1.5f);
		GoUtil.SetActive(nameTags, false);

        MjDiscard.instance.SetActive(true);
        GoUtil.SetActive(players, true);
        turn = east;
        oldTurn = 0;
		

		yield return null;
		// Waits for startHand, which can arrive during the intro.
		while (step < 2)
        {
            yield return null;
        }
		for (int i = 0; i<4; i++)
			players[i].Begin();
		
		gameHUD.Setup(MjSave.instance.playerName, turnString, StringFunction.MjCoinString(MjSave.instance.coin), firstRound);
		firstRound = false;
		tileLeftLabel.cachedGameObject.SetActive(true);
		emojiControl.Toggle(true);

		if (MainHall.MjPlus)
		{
			bountySprites[0].sprite2D = TileSprite.instance.sprites[bountyFace[0]];
			bountySprites[1].sprite2D = TileSprite.instance.sprites[bountyFace[1]];
			bountyTab.SetActive(true);
		}

		while (!players[0].started || !players[1].started || !players[2].started || !players[3].started)
			yield return null;

		// God modes 2 and 3 pay 60 and 30 credits both locally and through the server, while god
		// mode 0 in the listed modes uses the in-time cost.
		if (admissionFee)
		{
			if (MainHall.godMode == 2)
			{
				ItemCost cost = new ItemCost(InGameCurrency.credit, 60.0);
				MjSave.pay(cost);
				ZallaDexLogin.GameServer.statsQuery(new ZallaDexLogin.StatsQuery(ZallaDexLogin.StatsAction.spend, "credit", 60.0), new ZallaDexLogin.ZallaDexProfileCallback(ZallaDexLogin.GameServer.EmptyCallback));
			}
			else if (MainHall.godMode == 3)
			{
				ItemCost cost = new ItemCost(InGameCurrency.credit, 30.0);
				MjSave.pay(cost);
				ZallaDexLogin.GameServer.statsQuery(new ZallaDexLogin.StatsQuery(ZallaDexLogin.StatsAction.spend, "credit", 30.0), new ZallaDexLogin.ZallaDexProfileCallback(ZallaDexLogin.GameServer.EmptyCallback));
			}
			else
			{
				if (MainHall.godMode == 0 &&
					(GameMode == GameMode.SingleMatch ||
					GameMode == GameMode.FourMatch ||
					GameMode == GameMode.FourMatch_50_150 ||
					GameMode == GameMode.FourMatch_100_300 ||
					GameMode == GameMode.FourMatch_500_1500 ||
					GameMode == GameMode.FourMatch_1000_3000 ||
					GameMode == GameMode.FourMatch_5000_15000 ||
					GameMode == GameMode.FourMatch_10000_30000))
				{
					P5UI_301_InTime.payCost();
				}
			}

			admissionFee = false;
		}
		
		StartCoroutine(MultiLoop());
	}

	/// <summary>
	/// Consumes actionQueue one event per frame until a points event ends the hand. After a return
	/// from pause it waits for the queue to settle, then replays all but the last queued event
	/// silently, so only the newest one is animated or prompts the player.
	/// </summary>
	private IEnumerator MultiLoop()
	{
		while (true)
		{
			yield return null;
			if (resumingFromPause && !resumed)
			{
				// Waits 0.6 s, then until a frame passes with no new events, so the catch-up
				// replay covers the full backlog.
				yield return new WaitForSeconds(0.6f);
				int qCount = actionQueue.Count;
				while (true)
				{
					yield return null;
					if (qCount != actionQueue.Count)
					{
						qCount = actionQueue.Count;
						continue;
					}
					break;
				}
				resumed = true;
			}
			
			// Replay stops once at most one event is left, and that event goes through the normal
			// branch.
			if (resumingFromPause && actionQueue.Count <= 1)
            {
                resumingFromPause = false;
            }
            if (resumingFromPause)
            {
                if ((string)actionQueue[0]["evnt"] == "throw")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].ThrowSilent((MjTile)actionQueue[0]["tile"].AsInt);
                }
                else if ((string)actionQueue[0]["evnt"] == "draw")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].DrawSilent(actionQueue[0]["tile"]);
					
					if (actionQueue[0]["mjPlus"].AsInt == 1)
					{
						if (!MainHall.MjPlus)
						{
							MainHall.MjPlus = true;
							bountySprites[0].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][0].AsInt];
							bountySprites[1].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][1].AsInt];
							bountyTab.SetActive(true);
						}
					}
					
                    for (int i=0; i<4; i++)
                    {
                        List<MjTile> _tiles = new List<MjTile>();
                        List<MjTile> _flowers = new List<MjTile>();
                        List<MjTile> _kong = new List<MjTile>();
                        List<bool> _kongShow = new List<bool>();
                        int _handStart = 0;
                        for (int j=0; j<actionQueue[0]["hand"][i].Count; j++)
                            _tiles.Add((MjTile)actionQueue[0]["hand"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["flower"][i].Count; j++)
                            _flowers.Add((MjTile)actionQueue[0]["flower"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kong"][i].Count; j++)
                            _kong.Add((MjTile)actionQueue[0]["kong"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kongShow"][i].Count; j++)
                            _kongShow.Add(actionQueue[0]["kongShow"][i][j].AsBool);
                        _handStart = actionQueue[0]["handStart"][i].AsInt;
                        
                        players[pl(i)].SyncHand(_tiles, _flowers, _kong, _kongShow, _handStart);
                    }
                }
                else if ((string)actionQueue[0]["evnt"] == "meld")
                {
                    LastTile = (MjTile)actionQueue[0]["tile"].AsInt;
                    players[pl(actionQueue[0]["player"].AsInt)].MeldSilent(LastTile, actionQueue[0]["meld"].AsInt);
					
					if (actionQueue[0]["mjPlus"].AsInt == 1)
					{
						if (!MainHall.MjPlus)
						{
							MainHall.MjPlus = true;
							bountySprites[0].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][0].AsInt];
							bountySprites[1].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][1].AsInt];
							bountyTab.SetActive(true);
						}
					}
					
                    for (int i=0; i<4; i++)
                    {
                        List<MjTile> _tiles = new List<MjTile>();
                        List<MjTile> _flowers = new List<MjTile>();
                        List<MjTile> _kong = new List<MjTile>();
                        List<bool> _kongShow = new List<bool>();
                        int _handStart = 0;
                        
                        for (int j=0; j<actionQueue[0]["hand"][i].Count; j++)
                            _tiles.Add((MjTile)actionQueue[0]["hand"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["flower"][i].Count; j++)
                            _flowers.Add((MjTile)actionQueue[0]["flower"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kong"][i].Count; j++)
                            _kong.Add((MjTile)actionQueue[0]["kong"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kongShow"][i].Count; j++)
                            _kongShow.Add(actionQueue[0]["kongShow"][i][j].AsBool);
                            
                        _handStart = actionQueue[0]["handStart"][i].AsInt;
                        
                        players[pl(i)].SyncHand(_tiles, _flowers, _kong, _kongShow, _handStart);
                    }
                }
                else if ((string)actionQueue[0]["evnt"] == "win")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].Win();
                }
                else if ((string)actionQueue[0]["evnt"] == "reach")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].Reach();
                }
                else if ((string)actionQueue[0]["evnt"] == "drawKong")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].DrawKong(actionQueue[0]["kong"].AsInt);
                }
                actionQueue.RemoveAt(0);
            }
            else if (actionQueue.Count > 0)
            {
                // A throw closes any open prompt and ends the local discard turn before the
                // animation plays.
                if ((string)actionQueue[0]["evnt"] == "throw")
                {
                    waitAction.Shutdown();
                    players[0].discardTurn = false;
                    HideButtons();
                    yield return players[pl(actionQueue[0]["player"].AsInt)].Throw((MjTile)actionQueue[0]["tile"].AsInt);
                }
                else if ((string)actionQueue[0]["evnt"] == "giveDiscard")
                {
                    // Gives the local player the discard and starts the countdown, so
                    // DefaultDiscard discards for them on timeout.
                    waitAction.Shutdown();
                    players[0].GiveDiscardTurn();
                    waitAction.Setup(actionTime, DefaultDiscard);
                    nameTags[0].SetActive(true);
                    for (int i=1; i<nameTags.Length; i++)
                    {
                        nameTags[i].SetActive(false);
                    }
                }
                else if ((string)actionQueue[0]["evnt"] == "draw")
                {
                    waitAction.Shutdown();
                    HideButtons();
                    yield return players[pl(actionQueue[0]["player"].AsInt)].Draw(actionQueue[0]["tile"]);
                    if (actionQueue[0]["mjPlus"].AsInt == 1)
						{
							if (!MainHall.MjPlus)
							{
								MainHall.MjPlus = true;
								bountySprites[0].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][0].AsInt];
								bountySprites[1].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][1].AsInt];
								bountyTab.SetActive(true);
							}
						}
					
                    // Draw events also carry every seat's state, and SyncHand aligns each hand
                    // with the server after the animation.
                    for (int i=0; i<4; i++)
                    {
                        List<MjTile> _tiles = new List<MjTile>();
                        List<MjTile> _flowers = new List<MjTile>();
                        List<MjTile> _kong = new List<MjTile>();
                        List<bool> _kongShow = new List<bool>();
                        int _handStart = 0;
                        
                        for (int j=0; j<actionQueue[0]["hand"][i].Count; j++)
                            _tiles.Add((MjTile)actionQueue[0]["hand"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["flower"][i].Count; j++)
                            _flowers.Add((MjTile)actionQueue[0]["flower"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kong"][i].Count; j++)
                            _kong.Add((MjTile)actionQueue[0]["kong"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kongShow"][i].Count; j++)
                            _kongShow.Add(actionQueue[0]["kongShow"][i][j].AsBool);
                        _handStart = actionQueue[0]["handStart"][i].AsInt;
                        
                        players[pl(i)].SyncHand(_tiles, _flowers, _kong, _kongShow, _handStart);
                    }
                }
                else if ((string)actionQueue[0]["evnt"] == "giveMeld")
                {
                    // The server offers claims on LastTile. meld holds the option bits that
                    // ShowMeld reads, and DefaultMeld cancels on timeout.
                    LastTile = (MjTile)actionQueue[0]["tile"].AsInt;
                    ShowMeld(actionQueue[0]["meld"].AsInt);
                    waitAction.Setup(actionTime, DefaultMeld);
                }
                else if ((string)actionQueue[0]["evnt"] == "meld")
                {
                    waitAction.Shutdown();
                    LastTile = (MjTile)actionQueue[0]["tile"].AsInt;
                    yield return players[pl(actionQueue[0]["player"].AsInt)].Meld(LastTile, actionQueue[0]["meld"].AsInt);
					
					if (actionQueue[0]["mjPlus"].AsInt == 1)
					{
						if (!MainHall.MjPlus)
						{
							MainHall.MjPlus = true;
							bountySprites[0].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][0].AsInt];
							bountySprites[1].sprite2D = TileSprite.instance.sprites[actionQueue[0]["bounty"][1].AsInt];
							bountyTab.SetActive(true);
						}
					}
					
                    for (int i=0; i<4; i++)
                    {
                        List<MjTile> _tiles = new List<MjTile>();
                        List<MjTile> _flowers = new List<MjTile>();
                        List<MjTile> _kong = new List<MjTile>();
                        List<bool> _kongShow = new List<bool>();
                        int _handStart = 0;
                        
                        for (int j=0; j<actionQueue[0]["hand"][i].Count; j++)
                            _tiles.Add((MjTile)actionQueue[0]["hand"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["flower"][i].Count; j++)
                            _flowers.Add((MjTile)actionQueue[0]["flower"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kong"][i].Count; j++)
                            _kong.Add((MjTile)actionQueue[0]["kong"][i][j].AsInt);
                            
                        for (int j=0; j<actionQueue[0]["kongShow"][i].Count; j++)
                            _kongShow.Add(actionQueue[0]["kongShow"][i][j].AsBool);
                            
                        _handStart = actionQueue[0]["handStart"][i].AsInt;
                        
                        players[pl(i)].SyncHand(_tiles, _flowers, _kong, _kongShow, _handStart);
                    }
                    // Meld value 32, bit 5, is a win on a discard, so the winning animation
                    // follows.
                    if (actionQueue[0]["meld"].AsInt == 32)
                    {
                        players[pl(actionQueue[0]["player"].AsInt)].Win();
                    }
                }
                else if ((string)actionQueue[0]["evnt"] == "win")
                {
                    waitAction.Shutdown();
                    players[pl(actionQueue[0]["player"].AsInt)].Win();
                }
                else if ((string)actionQueue[0]["evnt"] == "giveReach")
                {
                    // Offers self-draw win, reach and kong options, with the kong faces listed by
                    // the server; DefaultReach cancels on timeout.
                    ShowReach(actionQueue[0]["reach"].AsInt, actionQueue[0]["kong"]);
                    waitAction.Setup(actionTime, DefaultReach);
                }
                else if ((string)actionQueue[0]["evnt"] == "reach")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].Reach();
                }
                else if ((string)actionQueue[0]["evnt"] == "drawKong")
                {
                    players[pl(actionQueue[0]["player"].AsInt)].DrawKong(actionQueue[0]["kong"].AsInt);
                }
                else if ((string)actionQueue[0]["evnt"] == "points")
                {
                    // Ends the hand. The winner is mapped to a table index while -1, a drawn hand,
                    // stays as it is; then loser, chain and points are read, the rest of the queue
                    // is discarded, and the loop exits while CheckHand shows the result.
                    waitAction.Shutdown();
                    winner = actionQueue[0]["player"].AsInt;
                    if (winner >= 0)
					{
                        winner = pl(winner);
                    }
                    if (actionQueue[0]["loser"] != null)
					{
                        loser = pl(actionQueue[0]["loser"].AsInt);
                    }
                    if (actionQueue[0]["chain"] != null)
					{
                        chain = actionQueue[0]["chain"].AsInt;
                    }
                    int[] win = new int[actionQueue[0]["points"].Count];
                    if (actionQueue[0]["points"] != null)
                    {
                        for (int i=0; i<win.Length; i++)
                        {
                            win[i] = actionQueue[0]["points"][i].AsInt;
                        }
                    }
                    StartCoroutine(CheckHand(win));
                    actionQueue.Clear();
                    yield break;
                }
                
                // Each handled event, and any unknown one, is removed from the front.
                actionQueue.RemoveAt(0);
            }
		}
    }
	
	/// <summary>
	/// Countdown default for a discard: taps slot 16 of the local hand.
	/// </summary>
	private void DefaultDiscard()
	{
		players[0].TapTile(16);
	}
	
	/// <summary>
	/// Countdown default for a claim offer: cancel.
	/// </summary>
	private void DefaultMeld()
	{
		Meld(0);
	}
	
	/// <summary>
	/// Countdown default for reach options: sends the cancel choice.
	/// </summary>
	private void DefaultReach()
	{
		Reach(0);
	}
	
	/// <summary>
	/// Wind characters by index, used for the round label.
	/// </summary>
	string[] direction = new string[4] { "東", "南", "西", "北" };

	/// <summary>
	/// Plays a whole single-player hand: intro, optional scripted start hands and the deal, then a
	/// loop that resolves claims on every new discard and otherwise lets the next seat draw. It
	/// stops with yield break as soon as someone wins or gameEnded is set.
	/// </summary>
	private IEnumerator GameFlow()
	{
        // 開始遊戲
        // 顯示連風局
        string turnString = direction[round];
        turnString += '風';
        turnString += direction[game];
        turnString += '局';
        for (int seat = 0; seat < 4; seat++)
        {
            // In level mode 1, the first hand of a session gives each AI seat a random face from
            // its own block of four ids; seat 2 draws from 5 to 8.
            if (GameMode == GameMode.SinglePlayer && MainHall.instance.levelMode == 1 && !MainHall.gameStartAIFaceInit)
            {
                if (seat == 0)
                    nameTags[0].Setup(MjSave.instance.playerName, (4 - east) % 4, pictureID);
                else
                    nameTags[seat].Setup(playerNames[seat], (4 + seat - east) % 4, UnityEngine.Random.Range(1 + (seat - 1) * 4, 1 + seat * 4));
            }
            else
				nameTags[seat].Setup(playerNames[seat], (4 + seat - east) % 4, nameTags[seat].faceImageIndex);
        }
        MainHall.gameStartAIFaceInit = true;
        GoUtil.SetActive(roundSprite, false);
        GoUtil.SetActive(gameSprite, false);

        roundSprite[round].SetActive(true);
        gameSprite[game].SetActive(true);

        yield return new WaitForSeconds(0.5f);

        List<string> strlist = new List<string>();
        strlist.Add(round.ToString() + soundID[instance.nameTags[0].faceImageIndex]);
        strlist.Add("wind" + soundID[instance.nameTags[0].faceImageIndex]);
        strlist.Add(game.ToString() + soundID[instance.nameTags[0].faceImageIndex]);
        strlist.Add("round" + soundID[instance.nameTags[0].faceImageIndex]);
        playSoundList(strlist);


        NguiUtil.FadeIn(roundBanner, 1.0f);
        yield return new WaitForSeconds(2.5f);
        NguiUtil.FadeOut(roundBanner, 1.0f);
        yield return new WaitForSeconds(1.5f);
        GoUtil.SetActive(nameTags, false);

        // God mode 2 opens the start-hand picker and waits until it closes; the picker may set
        // startCheat.
        if (MainHall.godMode == 2)
        {
            startCheat = null;
            startHandCheat.SetActive(true);
            yield return null;
            while (startHandCheat.gameObject.activeSelf)
            {
                yield return null;
            }
        }
		
        MjDiscard.instance.SetActive(true);
        GoUtil.SetActive(players, true);
        turn = east;
        oldTurn = 0;
        
        // Without a script each hand deals itself, given its wind (4 + i - east) % 4.
        if (startCheat == null)
        {
            for (int i=0; i<4; i++)
            {
                players[i].StartingHand((4 + i - east) % 4);
            }
        }
        else
        {
            // Scripted deals fill 16 tiles per hand; seat 0 gets the pattern and the rest come
            // from the top of the wall.
            MjTile[][] startHands = { new MjTile[16], new MjTile[16], new MjTile[16], new MjTile[16] };

            if (startCheat == "SH001")
            {
                // Nine tiles from one group (0 to 2) through CheatTile, topped up with seven from
                // the wall.
                int suit = UnityEngine.Random.Range(0, 3);
                for (int i=0; i<9; i++)
                {
                    startHands[0][i] = CheatTile(suit);
                }
                for (int i=9; i<16; i++)
                {
                    startHands[0][i] = TopTile;
                }
                Array.Sort(startHands[0]);
            }
            else if (startCheat == "SH002")
            {
                int kong1 = UnityEngine.Random.Range(0, 34);
                int kong2 = UnityEngine.Random.Range(0, 34);
                while (kong1 == kong2)
                {
                    kong2 = UnityEngine.Random.Range(0, 34);
                }
                for (int i=0; i<4; i++)
                {
                    // Index k takes ids 4k+1 to 4k+4, so k = 5 gives 21 to 24; each id is removed
                    // from the wall so it cannot be dealt again.
                    startHands[0][i] = (MjTile)(kong1*4 + 1 + i);
                    drawPool.Remove((int)startHands[0][i]);
                }
                for (int i=0; i<4; i++)
                {
                    startHands[0][4 + i] = (MjTile)(kong2*4 + 1 + i);
                    drawPool.Remove((int)startHands[0][4 + i]);
                }
                for (int i=8; i<16; i++)
                {
                    startHands[0][i] = TopTile;
                }
                Array.Sort(startHands[0]);
            }
            else if (startCheat == "SH003")
            {
                System.Random rnd = new System.Random();
                // Eight of the twelve ids 125 to 136, in random order.
                int[] trinity = Enumerable.Range(125,12).OrderBy(x => rnd.Next()).ToArray();
                for (int i=0; i<8; i++)
                {
                    startHands[0][i] = (MjTile)trinity[i];
                    drawPool.Remove((int)startHands[0][i]);
                }
                for (int i=8; i<16; i++)
                {
                    startHands[0][i] = TopTile;
                }
                Array.Sort(startHands[0]);
            }
            else if (startCheat == "SH004")
            {
                // Fixed ids, each removed from the wall after it is placed.
                int[] fourWind = {109,110,113,114,117,118,121,122};
                for (int i=0; i<8; i++)
                {
                    startHands[0][i] = (MjTile)fourWind[i];
                    drawPool.Remove((int)startHands[0][i]);
                }
                for (int i=8; i<16; i++)
                {
                    startHands[0][i] = TopTile;
                }
                Array.Sort(startHands[0]);
            }
            else if (startCheat == "SH005")
            {
                // Three distinct indexes, each giving consecutive ids from 4k+1: three ids for the
                // first two and two for the third.
                int pair1 = UnityEngine.Random.Range(0, 27);
                int pair2 = UnityEngine.Random.Range(0, 27);
                int pair3 = UnityEngine.Random.Range(0, 27);
                while (pair2 == pair1)
                {
                    pair2 = UnityEngine.Random.Range(0, 26);
                }
                while (pair3 == pair1 || pair3 == pair2)
                {
                    pair3 = UnityEngine.Random.Range(0, 26);
                }
                int[] threePairs = {pair1*4+1, pair1*4+2, pair1*4+3, pair2*4+1, pair2*4+2, pair2*4+3, pair3*4+1, pair3*4+2};
                for (int i=0; i<8; i++)
                {
                    startHands[0][i] = (MjTile)threePairs[i];
                    drawPool.Remove((int)startHands[0][i]);
                }
                for (int i=8; i<16; i++)
                {
                    startHands[0][i] = TopTile;
                }
                Array.Sort(startHands[0]);
            }
            else if (startCheat == "SH006")
            {
                // Start index 0 to 6 plus a group offset of 0, 9 or 18. Each run takes ids 4k+c,
                // 4(k+1)+c and 4(k+2)+c with c from 1 to 4 per run, so a first run starting at 2
                // takes 9, 13 and 17.
                int straight1 = UnityEngine.Random.Range(0, 7) + UnityEngine.Random.Range(0, 3)*9;
                int straight2 = UnityEngine.Random.Range(0, 7) + UnityEngine.Random.Range(0, 3)*9;
                int straight3 = UnityEngine.Random.Range(0, 7) + UnityEngine.Random.Range(0, 3)*9;
                int straight4 = UnityEngine.Random.Range(0, 7) + UnityEngine.Random.Range(0, 3)*9;
                int[] fourStraights = {straight1*4+1, straight1*4+5, straight1*4+9, straight2*4+2, straight2*4+6, straight2*4+10, straight3*4+3, straight3*4+7, straight3*4+11, straight4*4+4, straight4*4+8, straight4*4+12};
                for (int i=0; i<12; i++)
                {
                    startHands[0][i] = (MjTile)fourStraights[i];
                    drawPool.Remove((int)startHands[0][i]);
                }
                for (int i=12; i<16; i++)
                {
                    startHands[0][i] = TopTile;
                }
                Array.Sort(startHands[0]);
            }
            else
            {
                for (int i=0; i<16; i++)
                    startHands[0][i] = TopTile;
            }
            
            for (int i=1; i<4; i++)
            {
                for (int j=0; j<16; j++)
                    startHands[i][j] = TopTile;
            }
            
            for (int i=0; i<4; i++)
            {
                players[i].StartingHand((4 + i - east) % 4, startHands[i]);
            }
        }

		gameHUD.Setup(MjSave.instance.playerName, turnString, StringFunction.MjCoinString(MjSave.instance.coin), firstRound);
		firstRound = false;
		tileLeftLabel.cachedGameObject.SetActive(true);
		
		// All four hands must finish their deal before the wall is reshuffled and play begins.
		while (!players[0].started || !players[1].started || !players[2].started || !players[3].started)
			yield return null;
		
		shufflePool();

		// When the local player deals first, they get the opening reach check and discard before
		// the loop.
		if (turn == 0)
        {
            // 第一輪莊家特殊檢查
            lastMeld = 2;
            // Repeats while lastMeld stays 2. A result with bit 3 wins at once; otherwise the
            // reach buttons are shown and the choice awaited. A kong draw sets lastMeld back to 2
            // so the hand is checked again, and cancel or reach leaves the loop.
            while (lastMeld == 2)
            {
                int reachCheck = players[0].ReachCheck(out gongFace);
                if (reachCheck > 0)
                {
                    if (GoUtil.HasBit(reachCheck, 3))
                    {
                        players[0].Win();
                        winPlayerSeat = 0;
                        yield break;
                    }
                    ShowReach(reachCheck);
                    while (melding)
                        yield return null;

                    if (lastMeld == 6 || gameEnded)
                        yield break;
                }
                else
                {
                    lastMeld = 0;
                }
            }
            
            players[0].GiveDiscardTurn();
            while (players[0].discardTurn)
            {
                yield return null;
            }
            oldTurn = turn;
            turn++;
        }
        
        int[] meldable = new int[4];
        MjTile lastDiscard = MjTile.none;
        while (true)
        {
            // A positive MjDiscard.LastTile means a discard lies on the table, ready to be
            // claimed.
            if ((int)MjDiscard.LastTile > 0)
            {
                lastDiscard = MjDiscard.LastTile;
                
                for (int i=0; i<4; i++)
                {
                    if (i == oldTurn)
                    {
                        meldable[i] = 0;
                        continue;
                    }
                    // The discarder gets 0. The second argument is true for every seat except the
                    // one at turn.
                    meldable[i] = players[i].MeldableCheck(MjDiscard.LastTile, (i != turn));
                }
                
                bool playerCanWin = false;
                // Win claims are checked in seat order after the discarder. A local claim is only
                // noted, to be offered through the buttons. An AI claim ends the hand, unless the
                // local player discarded and CannotLose is set, which uses up the flag and plays
                // an effect instead.
                for (int i = 1; i < 4; i++)
				{
					if (GoUtil.HasBit(meldable[(oldTurn + i) % 4], 5))
					{
						if ((oldTurn + i) % 4 == 0)
						{
							playerCanWin = true;
							break;
						}
						else
                        {
                            if (oldTurn == 0 && CheatControl.CannotLose)
                            {
                                CheatControl.CannotLose = false;
                                players[0].PlayGFX("SP002");
                                break;
                            }
                            turn = i;
                            gameEnded = true;
                            bgmFast = false;
                            bgmStart = false;
                                
                            players[(oldTurn + i) % 4].Win();
                            winPlayerSeat = (oldTurn + i) % 4;
                            yield break;
                        }
					}
				}
				
				// Eat Meld
				if (!playerCanWin)
				{
					// AI claims with bits 0 or 1 come before the local buttons; taking one sets
					// meldable[0] to -1 so the local offer is skipped.
					for (int i = 1; i < 4; i++)
					{
						if (GoUtil.HasBit(meldable[i], 0))
						{
							turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 0);
							oldTurn = turn;
							turn++;
							meldable[0] = -1;
							break;
						}
						else if (GoUtil.HasBit(meldable[i], 1))
						{
							turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 1);
							oldTurn = turn;
							turn++;
							meldable[0] = -1;
							break;
						}
					}
				}
				
				// Shows the local claim buttons and waits until a choice is made.
				if (meldable[0] > 0)
				{
					ShowMeld(meldable[0]);

					while (melding)
					{
						yield return null;
					}
					if (lastMeld == 6 || gameEnded)
					{
						yield break;
					}

					// After a local meld the player gets a reach check and must discard; after a
					// cancel the AI seats may still claim with bits 3, 2 or 4.
					if (lastMeld != 0)
					{
						lastMeld = 2;
						while (lastMeld == 2)
						{
							int reachCheck = players[0].ReachCheck(out gongFace);
							if (reachCheck > 0)
							{
								if (GoUtil.HasBit(reachCheck, 3))
								{
									players[0].Win();
									winPlayerSeat = 0;
									yield break;
								}
								ShowReach(reachCheck);
								while (melding)
								{
									yield return null;
								}
								if (lastMeld == 6 || gameEnded)
								{
									yield break;
								}
							}
							else
							{
								lastMeld = 0;
							}
						}

						players[0].GiveDiscardTurn();
						while (players[0].discardTurn)
						{
							yield return null;
						}
						oldTurn = turn;
						turn++;
					}
					else
					{
						for (int i=1; i<4; i++)
                        {
                            if (GoUtil.HasBit(meldable[i], 3))
                            {
                                turn = i;
                                yield return players[i].AiMeld(MjDiscard.LastTile, 3);
                                oldTurn = turn;
                                turn++;
                                break;
                            }
                            else if (GoUtil.HasBit(meldable[i], 2))
                            {
                                turn = i;
                                yield return players[i].AiMeld(MjDiscard.LastTile, 2);
                                oldTurn = turn;
                                turn++;
                                break;
                            }
                            else if (GoUtil.HasBit(meldable[i], 4))
                            {
                                turn = i;
                                yield return players[i].AiMeld(MjDiscard.LastTile, 4);
                                oldTurn = turn;
                                turn++;
                                break;
                            }
                        }
                    }
				}
				else if (meldable[0] > -1)
				{
                    for (int i=1; i<4; i++)
                    {
                        if (GoUtil.HasBit(meldable[i], 3))
                        {
                            turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 3);
                            oldTurn = turn;
							turn++;
                            break;
                        }
                        else if (GoUtil.HasBit(meldable[i], 2))
                        {
                            turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 2);
                            oldTurn = turn;
							turn++;
                            break;
                        }
                        else if (GoUtil.HasBit(meldable[i], 4))
                        {
                            turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 4);
                            oldTurn = turn;
							turn++;
                            break;
                        }
                    }
				}
			}

            if (gameEnded)
                yield break;

            // No Meld
            if (turn > 3)
                turn = 0;

            // An unchanged discard means nobody claimed, so the seat at turn draws. A claim
            // produces a new discard, and continue evaluates it at once without rotating.
            if ((int)MjDiscard.LastTile == (int)lastDiscard)
            {
                if (turn > 0)
                {
                    yield return new WaitForSeconds(0.5f);
                    // Ai Draw
                    yield return players[turn].AiTurn();
                }
                else
                {
                    yield return players[0].Draw();
                    if (gameEnded)
                    {
                        yield break;
                    }
                    lastMeld = 2;
                    while (lastMeld == 2)
                    {
                        int reachCheck = players[0].ReachCheck(out gongFace);
                        if (reachCheck > 0)
                        {
                            if (GoUtil.HasBit(reachCheck, 3))
                            {
                                players[0].Win();
                                winPlayerSeat = 0;
                                yield break;
                            }
                            ShowReach(reachCheck);
                            while (melding)
                                yield return null;
                                
                            if (lastMeld == 6 || gameEnded)
                                yield break;
                        }
                        else
                        {
                            lastMeld = 0;
                        }
                    }
                    players[0].GiveDiscardTurn();
                    while (players[0].discardTurn)
                        yield return null;
                }
            }
            else
            {
                continue;
            }

            if (gameEnded)
                yield break;

			// Rotates to the next seat, wrapping from 3 to 0.
			oldTurn = turn;
			// Rotate
			turn++;
			if (turn > 3)
			{
				turn = 0;
			}
		}
	}

	/// <summary>
	/// Tells the server to play for the local player and runs the pending countdown action at once.
	/// </summary>
	public void AutoOn()
	{
		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("evnt", "auto");
		form.AddField("status", 1);
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		autoOnButton.SetActive(false);
		autoOffButton.SetActive(true);
		autoing = true;
		waitAction.Execute();
	}
	
	/// <summary>
	/// Hands control back to the local player.
	/// </summary>
	public void AutoOff()
	{
		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("evnt", "auto");
		form.AddField("status", 0);
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		autoOnButton.SetActive(true);
		autoOffButton.SetActive(false);
		autoing = false;
	}

	/// <summary>
	/// Asks the server for the next hand; the reply comes back as the next event.
	/// </summary>
	public void Next()
	{
		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("evnt", "next");
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
	}
	
	/// <summary>
	/// Sends the chosen discard, which the server echoes as a throw event.
	/// </summary>
	public void SendThrow(int t)
	{
		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("evnt", "throw");
		form.AddField("tile", t);
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
	}

	/// <summary>
	/// Checks the other seats in order after the current turn and returns the first one whose reach
	/// faces contain face, or -1.
	/// </summary>
	public int RobKongCheck(int face)
	{
		for (int i = 1; i < 4; i++)
		{
			if (players[(turn + i) % 4].reachFace.Contains(face))
				return (turn + i) % 4;
		}
		return -1;
	}

	/// <summary>
	/// Offers only the win button, bit 5.
	/// </summary>
	public void ShowRobKong()
	{
		ShowMeld(32);
	}

	/// <summary>
	/// Lays out claim buttons for bits 0 to 5 of meldable: 0 kong, 1 pong, 2 to 4 chow with the
	/// tile as lowest, middle or highest, 5 win. Buttons take successive slots, so bits 1 and 3
	/// give two buttons at keys 20 and 21. Single-player takes the tile from MjDiscard, multiplayer
	/// from LastTile.
	/// </summary>
	private void ShowMeld(int meldable)
	{
		if (GameMode == GameMode.SinglePlayer)
		{
            melding = true;
            CancelMeld.SetActive(true);
            int layout = GoUtil.BitCount(meldable) * 10;
            int slot = 0;
            for (int i = 0; i < 6; i++)
            {
                if (GoUtil.HasBit(meldable, i))
                {
                    switch (i)
                    {
                        case 0:
                            Kong[0].SetupPong(meldButtonPosition[layout + slot], MjDiscard.LastTile.sprite);
                            Kong[0].action = () => { MjGameControl.instance.Meld(1); };
                            break;
                        case 1:
                            Pong.SetupPong(meldButtonPosition[layout + slot], MjDiscard.LastTile.sprite);
                            break;
                        case 2:
                            Chow[0].SetupChow(meldButtonPosition[layout + slot], new Sprite[]
                            {
                                MjDiscard.LastTile.sprite,
                                MjDiscard.LastTile.shift(1).sprite,
                                MjDiscard.LastTile.shift(2).sprite
                            });
                            break;
                        case 3:
                            Chow[1].SetupChow(meldButtonPosition[layout + slot], new Sprite[]
                            {
                                MjDiscard.LastTile.shift(-1).sprite,
                                MjDiscard.LastTile.sprite,
                                MjDiscard.LastTile.shift(1).sprite
                            });
                            break;
                        case 4:
                            Chow[2].SetupChow(meldButtonPosition[layout + slot], new Sprite[]
                            {
                                MjDiscard.LastTile.shift(-2).sprite,
                                MjDiscard.LastTile.shift(-1).sprite,
                                MjDiscard.LastTile.sprite
                            });
                            break;
                        case 5:
                            WinButton.SetActive(true);
                            break;
                    }
                    slot++;
                }
            }
        }
		else
		{
			CancelMeld.action = () => { MjGameControl.instance.Meld(0); };
			melding = true;
			CancelMeld.SetActive(true);
			int layout = GoUtil.BitCount(meldable) * 10;
			int slot = 0;
			
			for (int i = 0; i < 6; i++)
			{
				if(GoUtil.HasBit(meldable, i))
				{
					switch (i)
					{
						case 0:
							Kong[0].SetupPong(meldButtonPosition[layout + slot], LastTile.sprite);
							Kong[0].action = () => { MjGameControl.instance.Meld(1); };
							break;
						case 1:
							Pong.SetupPong(meldButtonPosition[layout + slot], LastTile.sprite);
							break;
						case 2:
							Chow[0].SetupChow(meldButtonPosition[layout + slot], new Sprite[] { LastTile.sprite, LastTile.shift(1).sprite, LastTile.shift(2).sprite });
							break;
						case 3:
							Chow[1].SetupChow(meldButtonPosition[layout + slot], new Sprite[] { LastTile.shift(-1).sprite, LastTile.sprite, LastTile.shift(1).sprite });
							break;
						case 4:
							Chow[2].SetupChow(meldButtonPosition[layout + slot], new Sprite[] { LastTile.shift(-2).sprite, LastTile.shift(-1).sprite, LastTile.sprite });
							break;
						case 5:
							WinButton.SetActive(true);
							break;
					}
					slot++;
				}
			}
		}
	}

	/// <summary>
	/// Single-player resolves the choice locally. Multiplayer sends 1 &lt;&lt; (option - 1), so
	/// pong (option 2) sends 2 and win (option 6) sends 32, the value MultiLoop treats as a win.
	/// </summary>
	private void Meld(int option)
	{
		if (GameMode == GameMode.SinglePlayer)
		{
			StartCoroutine(MeldSequence(option));
		}
		else
		{
			HideButtons();

			ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
			form.AddField("evnt", "meld");
			form.AddField("meld", 1 << (option - 1));
			ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		}
	}

	/// <summary>
	/// Sends a reach-prompt choice: the cancel button sends 0, self-win 6 and reach 7.
	/// </summary>
	private void Reach(int option)
	{
		HideButtons();

		ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
		form.AddField("evnt", "reach");
		form.AddField("meld", option);
		ZalladexConnection.MultiplayerNetwork.instance.Query(form);
	}
	
	private void HideButtons()
	{
		CancelMeld.SetActive(false);
		GoUtil.SetActive(Kong, false);
		Pong.SetActive(false);
		GoUtil.SetActive(Chow, false);
		SelfWinButton.SetActive(false);
		WinButton.SetActive(false);
		ReachButton.SetActive(false);
	}

	/// <summary>
	/// Applies a local button choice: 0 cancels, 6 wins, 7 reaches, and 1 to 5 meld the discard
	/// with index option - 1, matching the bit numbers in ShowMeld. melding is lowered last, so
	/// GameFlow resumes only after the meld.
	/// </summary>
	private IEnumerator MeldSequence(int option)
	{
		CancelMeld.SetActive(false);
		GoUtil.SetActive(Kong, false);
		Pong.SetActive(false);
		GoUtil.SetActive(Chow, false);
		SelfWinButton.SetActive(false);
		WinButton.SetActive(false);
		ReachButton.SetActive(false);

		lastMeld = option;
		if (option == 0)
		{
			melding = false;
			yield break;
		}
		if (option == 6)
		{
			melding = false;
			gameEnded = true;
			bgmFast = false;
			bgmStart = false;
			players[0].Win();
			winPlayerSeat = 0;
			yield break;
		}
		if (option == 7)
		{
			melding = false;
			players[0].Reach();
			yield break;
		}
		turn = 0;
		yield return players[0].Meld(MjDiscard.LastTile, option - 1);
		melding = false;
	}

	/// <summary>
	/// In multiplayer a kong choice is sent as a reach event with value 8, bit 3, plus the chosen
	/// face.
	/// </summary>
	private void DrawKong(int option)
	{
		if (GameMode == GameMode.SinglePlayer)
		{
			StartCoroutine(DrawKongSequence(option));
		}
		else
		{
			HideButtons();

			ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
			form.AddField("evnt", "reach");
			Debug.Log(option.ToString() + ":" + (1 << (option - 1)).ToString());
			form.AddField("meld", 8);
			form.AddField("face", gongFace[option].face);
			ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		}
	}

	/// <summary>
	/// Draws the chosen kong for the local player; lastMeld 2 makes GameFlow's reach-check loop run
	/// again for the replacement tile.
	/// </summary>
	private IEnumerator DrawKongSequence(int option)
	{
		CancelMeld.SetActive(false);
		GoUtil.SetActive(Kong, false);
		Pong.SetActive(false);
		GoUtil.SetActive(Chow, false);
		SelfWinButton.SetActive(false);
		WinButton.SetActive(false);
		ReachButton.SetActive(false);

		lastMeld = 2;
		turn = 0;
		yield return players[0].DrawKong(gongFace[option]);
		melding = false;
	}
	
	/// <summary>
	/// Kong faces on offer: filled by ReachCheck in single-player and from the server's list in
	/// multiplayer.
	/// </summary>
	List<MjTile> gongFace;
	/// <summary>
	/// Shows reach options from the reachCheck bits: 0 self-draw win, 1 reach, 2 one kong button
	/// per face in gongFace, placed through meldButtonPosition as in ShowMeld.
	/// </summary>
	private void ShowReach(int reachCheck)
	{
		melding = true;
		CancelMeld.SetActive(true);
		if (GoUtil.HasBit(reachCheck, 0))
		{
			SelfWinButton.SetActive(true);
		}
		if (GoUtil.HasBit(reachCheck, 1))
		{
			ReachButton.SetActive(true);
		}
		if (GoUtil.HasBit(reachCheck, 2))
		{
			int layout = gongFace.Count * 10;
			for (int i = 0; i < gongFace.Count; i++)
			{
				Kong[i].SetupPong(meldButtonPosition[layout + i], gongFace[i].sprite);
			}
			Kong[0].action = () => { MjGameControl.instance.DrawKong(0); };
			Kong[1].action = () => { MjGameControl.instance.DrawKong(1); };
			Kong[2].action = () => { MjGameControl.instance.DrawKong(2); };
			Kong[3].action = () => { MjGameControl.instance.DrawKong(3); };
		}
	}

	/// <summary>
	/// Multiplayer version: it also rebinds cancel to send reach choice 0 and takes the kong faces
	/// from the server's list.
	/// </summary>
	private void ShowReach(int reachCheck, SimpleJSON.JSONNode kong)
	{
		CancelMeld.action = () => { MjGameControl.instance.Reach(0); };

		melding = true;
		CancelMeld.SetActive(true);
		if (GoUtil.HasBit(reachCheck, 0))
		{
			SelfWinButton.SetActive(true);
		}
		if (GoUtil.HasBit(reachCheck, 1))
		{
			ReachButton.SetActive(true);
		}
		if (GoUtil.HasBit(reachCheck, 2))
		{
			int layout = kong.Count * 10;
			gongFace = new List<MjTile>();
			for (int i = 0; i < kong.Count; i++)
			{
				gongFace.Add((MjTile)kong[i].AsInt);
				Kong[i].SetupPong(meldButtonPosition[layout + i], ((MjTile)kong[i].AsInt).sprite);
			}
			Kong[0].action = () => { MjGameControl.instance.DrawKong(0); };
			Kong[1].action = () => { MjGameControl.instance.DrawKong(1); };
			Kong[2].action = () => { MjGameControl.instance.DrawKong(2); };
			Kong[3].action = () => { MjGameControl.instance.DrawKong(3); };
		}
	}

	/// <summary>
	/// Records the result: a winner index is shifted by east to a table index, while -1 marks a
	/// drawn hand. step goes back to 0, and only single-player runs CheckHand from here.
	/// </summary>
	public void endGame(int _winner)
	{
		winner = _winner;
		if (winner >= 0)
		{
			winner = (winner + east) % 4;
		}
		gameEnded = true;
		bgmFast = false;
		bgmStart = false;
		step = 0;
		if (GameMode == GameMode.SinglePlayer)
		{
			StartCoroutine(CheckHand());
		}
	}

	/// <summary>
	/// Table index of the hand's winner, or -1 for a drawn hand.
	/// </summary>
	int winner = 0;
	/// <summary>
	/// Table index of the paying seat, or -1 when there is none.
	/// </summary>
	public int loser = 0;

	/// <summary>
	/// Single-player result screen. A drawn hand marks every seat as losing; otherwise the winner's
	/// points pick the effect and the loser. Both paths wait for a touch or about five seconds of
	/// unscaled time before opening scoring.
	/// </summary>
	private IEnumerator CheckHand()
	{
		yield return null;
		if (winner < 0)
		{
			yield return new WaitForSeconds(1);
			for (int i = 0; i < 4; i++)
			{
				if (winner != i)
				{
					players[i].Lose();
				}
			}
			yield return new WaitForSeconds(.5f);
			float timer = 0f;
			while (Input.touchCount == 0 && timer <= 5f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
			gameHUD.SetActive(false);
			loser = -1;
			scoring.Setup(-1, -1, east, chain, null);
			yield break;
		}
		int[] win = players[winner].GetPoints();
		loser = -1;

		// Bit 19 of the first points word picks the drawWin effect and leaves loser at -1.
		if (GoUtil.HasBit(win[0], 19))
		{
			players[winner].PlayGFX("drawWin");
		}
		else
		{
			winPlayerSeat = winner;
			// Bit 3 of the fifth word makes the holder of exactly one flower pay; otherwise the
			// last discarder pays.
			if (GoUtil.HasBit(win[4], 3))
			{
				loser = oneFlowerHolder;
			}
			else
			{
				loser = oldTurn;
			}
			players[winner].PlayGFX("win");
		}

		yield return new WaitForSeconds(1);
		for (int i = 0; i < 4; i++)
		{
			if (winner != i)
			{
				players[i].Lose();
			}
		}
		yield return new WaitForSeconds(.5f);
		float t = 0f;
		while (Input.touchCount == 0 && t <= 5f)
		{
			t += Time.unscaledDeltaTime;
			yield return null;
		}
		gameHUD.SetActive(false);
		scoring.Setup(winner, loser, east, chain, win);
	}

	/// <summary>
	/// Multiplayer result screen using the winner, loser and points sent by the server; the drawWin
	/// bit is 20 with MjPlus on and 19 otherwise.
	/// </summary>
	private IEnumerator CheckHand(int[] win)
	{
		yield return null;
		if (winner < 0)
		{
			yield return new WaitForSeconds(1);
			for (int i = 0; i < 4; i++)
			{
				if (winner != i)
				{
					players[i].Lose();
				}
			}
			yield return new WaitForSeconds(.5f);
			float timer = 0f;
			while (Input.touchCount == 0 && timer <= 5f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
			gameHUD.SetActive(false);
			scoring.Setup(-1, -1, east, chain, null);
			yield break;
		}
		if (!MainHall.MjPlus && GoUtil.HasBit(win[0], 19) || MainHall.MjPlus && GoUtil.HasBit(win[0], 20))
		{
			players[winner].PlayGFX("drawWin");
		}
		else
		{
			if (winner < players.Length && loser < players.Length)
			{
				players[winner].PlayGFX("win");
				winPlayerSeat = winner;
			}
		}
		yield return new WaitForSeconds(1);
		for (int i = 0; i < 4; i++)
		{
			if (winner != i)
			{
				players[i].Lose();
			}
		}
		yield return new WaitForSeconds(.5f);
		float t = 0f;
		while (Input.touchCount == 0 && t <= 5f)
		{
			t += Time.unscaledDeltaTime;
			yield return null;
		}
		gameHUD.SetActive(false);
		bountyTab.SetActive(false);
		scoring.Setup(winner, loser, east, chain, win);
		autoOffButton.SetActive(false);
	}

	/// <summary>
	/// Fills the wall with ids 1 to 144 in random order.
	/// </summary>
	private void createPool()
	{
		System.Random rnd = new System.Random();
		int[] newPools = Enumerable.Range(1, 144).OrderBy(x => rnd.Next()).ToArray();
		drawPool = new List<int>(newPools);
	}

	/// <summary>
	/// Reorders the remaining wall at random.
	/// </summary>
	private void shufflePool()
	{
		System.Random rnd = new System.Random();
		drawPool = drawPool.OrderBy(x => rnd.Next()).ToList();
	}

	/// <summary>
	/// Ends the hand as a draw.
	/// </summary>
	public void OutOfTile()
	{
		gameEnded = true;
		bgmFast = false;
		bgmStart = false;
		endGame(-1);
	}

	/// <summary>
	/// Reports which id groups still have tiles in the wall and the first such id in each. Ids
	/// below 37 go to slot 0, 37 to 72 to slot 2, 73 to 108 to slot 1, 109 to 136 to slot 3, and
	/// the rest to slot 4. The scan stops once all five are found, and with fewer than five tiles
	/// left every slot reports false. Multiplayer reports all groups available with no ids.
	/// </summary>
	public static void CheckSuit(out bool[] suitAvail, out int[] reservableTile)
	{
		if (GameMode != GameMode.SinglePlayer)
		{
			suitAvail = new bool[] { true, true, true, true, true };
			reservableTile = new int[5] { 0, 0, 0, 0, 0 };
			return;
		}
		int quota = 0;
		bool[] suitChecked = new bool[] { false, false, false, false, false };
		int[] foundTiles = new int[] { 0, 0, 0, 0, 0 };
		if (drawPool.Count < 5)
		{
			suitAvail = suitChecked;
			reservableTile = foundTiles;
			return;
		}
		
		for (int i = 0; i < drawPool.Count; i++)
		{
			if (drawPool[i] < 37)
			{
				if (!suitChecked[0])
				{
					suitChecked[0] = true;
					foundTiles[0] = drawPool[i];
					quota++;
				}
			}
			else if (drawPool[i] < 73)
			{
				if (!suitChecked[2])
				{
					suitChecked[2] = true;
					foundTiles[2] = drawPool[i];
					quota++;
				}
			}
			else if (drawPool[i] < 109)
			{
				if (!suitChecked[1])
				{
					suitChecked[1] = true;
					foundTiles[1] = drawPool[i];
					quota++;
				}
			}
			else if (drawPool[i] < 137)
			{
				if (!suitChecked[3])
				{
					suitChecked[3] = true;
					foundTiles[3] = drawPool[i];
					quota++;
				}
			}
			else
			{
				if (!suitChecked[4])
				{
					suitChecked[4] = true;
					foundTiles[4] = drawPool[i];
					quota++;
				}
			}
			if (quota >= 5)
			{
				suitAvail = suitChecked;
				reservableTile = foundTiles;
				return;
			}
		}
		
		suitAvail = suitChecked;
		reservableTile = foundTiles;
	}

	/// <summary>
	/// Counts the multiplayer wall down by count, never below 0, and updates the label.
	/// </summary>
	public void DrawMultiTile(int count)
	{
		multiTileLeft -= count;
		if (multiTileLeft < 0)
		{
			multiTileLeft = 0;
		}
		tileLeftLabel.text = multiTileLeft.ToString();
		checkFastBGM();
	}

	/// <summary>
	/// True if any hand holds exactly one flower.
	/// </summary>
	public static bool singleFlower
	{
		get
		{
			for (int i = 0; i < 4; i++)
			{
				if (instance.players[i].flowerCount == 1)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// First hand index holding exactly one flower, or 0 when none does.
	/// </summary>
	public static int oneFlowerHolder
	{
		get
		{
			for (int i = 0; i < 4; i++)
			{
				if (instance.players[i].flowerCount == 1)
					return i;
			}
			return 0;
		}
	}

	public static bool isPoolEmpty
	{
		get
		{
			return drawPool.Count == 0;
		}
	}
	
	/// <summary>
	/// Tiles left in a multiplayer wall, reset per hand.
	/// </summary>
	int multiTileLeft = 144;

	/// <summary>
	/// Draws for a hand while steering away from tiles it could claim: up to five times, a front
	/// tile the hand could meld is swapped with a random later tile, then the front is drawn. With
	/// one or two tiles left it draws the front directly, and an empty wall gives MjTile.none.
	/// </summary>
	public static MjTile BadTile(MjHand player)
	{
		if (drawPool.Count < 1)
		{
			return MjTile.none;
		}
		if (drawPool.Count < 3)
		{
			MjTile lastTile = (MjTile)drawPool[0];
			drawPool.RemoveAt(0);
			instance.tileLeftLabel.text = drawPool.Count.ToString();
			instance.checkFastBGM();
			return lastTile;
		}
		for (int i = 0; i < 5; i++)
		{
			if (player.MeldableCheck((MjTile)drawPool[0], false) > 0)
			{
				// Range(1, Count) never returns 0, so the swap always moves the front tile
				// somewhere else.
				int swap = UnityEngine.Random.Range(1, drawPool.Count);
				int temp = drawPool[0];
				drawPool[0] = drawPool[swap];
				drawPool[swap] = temp;
			}
			else
			{
				break;
			}
		}
		MjTile tile = (MjTile)drawPool[0];
		drawPool.RemoveAt(0);
		instance.tileLeftLabel.text = drawPool.Count.ToString();
		instance.checkFastBGM();
		return tile;
	}
	
	/// <summary>
	/// Returns the given tiles to the wall, reshuffles, and draws the same number back while
	/// skipping ids above 136; the old tiles can come back.
	/// </summary>
	public static List<MjTile> SwapTiles(List<MjTile> tileToChange)
	{
		for (int i = 0; i < tileToChange.Count; i++)
		{
			drawPool.Add((int)tileToChange[i]);
		}

		instance.shufflePool();
		
		List<MjTile> newTileSet = new List<MjTile>();
		int drawIndex = 0;
		for (int i = 0; i < tileToChange.Count; i++)
		{
			while (drawPool[drawIndex] > 136)
				drawIndex++;
			newTileSet.Add((MjTile)drawPool[drawIndex]);
			drawPool.RemoveAt(drawIndex);
		}
		
		
		return newTileSet;
	}
	
	/// <summary>
	/// Puts one tile back at the end of the wall and draws from the top.
	/// </summary>
	public static MjTile SwapTile(int oldTile)
	{
		drawPool.Add(oldTile);
		return TopTile;
	}

	/// <summary>
	/// Without a reservation it behaves as TopTile; otherwise it removes the reserved id and clears
	/// both the reservation and the cheat draw.
	/// </summary>
	public static MjTile ReservedTile
	{
		get
		{
			if (reserved == 0)
				return TopTile;
			if (drawPool.Count < 1)
				return MjTile.none;
			MjTile t = (MjTile)reserved;
			drawPool.Remove(reserved);
			reserved = 0;
			CheatControl.cheatDraw = CheatDraw.none;
			instance.tileLeftLabel.text = drawPool.Count.ToString();
			instance.checkFastBGM();
			return t;
		}
	}

	/// <summary>
	/// Draws from the front; if the front id is reserved, the next one is taken instead so the
	/// reservation stays in place.
	/// </summary>
	public static MjTile TopTile
	{
		get
		{
			if (drawPool.Count < 1)
			{
				return MjTile.none;
			}
			MjTile lastTile;
			if (drawPool.Count > 1 && drawPool[0] == reserved)
			{
				lastTile = (MjTile)drawPool[1];
				drawPool.RemoveAt(1);
			}
			else
			{
				lastTile = (MjTile)drawPool[0];
				drawPool.RemoveAt(0);
			}
			instance.tileLeftLabel.text = drawPool.Count.ToString();
			instance.checkFastBGM();
			return lastTile;
		}
	}

	/// <summary>
	/// Draws from the back in the same way, stepping past a reserved last id.
	/// </summary>
	public static MjTile BottomTile
	{
		get
		{
			if (drawPool.Count < 1)
			{
				return MjTile.none;
			}
			MjTile lastTile;
			if (drawPool.Count > 1 && drawPool[drawPool.Count - 1] == reserved)
			{
				lastTile = (MjTile)drawPool[drawPool.Count - 2];
				drawPool.RemoveAt(drawPool.Count - 2);
			}
			else
			{
				lastTile = (MjTile)drawPool[drawPool.Count - 1];
				drawPool.RemoveAt(drawPool.Count - 1);
			}
			instance.tileLeftLabel.text = drawPool.Count.ToString();
			instance.checkFastBGM();
			return lastTile;
		}
	}

	/// <summary>
	/// Draws the id nearest the back that falls in group suit of suitRange; when no such id
	/// remains, the front tile is drawn.
	/// </summary>
	public static MjTile CheatTile(int suit)
	{
		if (drawPool.Count < 1)
		{
			return MjTile.none;
		}
		
		int drawIndex = 0;
		for (int i = drawPool.Count - 1; i >= 0; i--)
		{
			if (drawPool[i] >= suitRange[suit] && drawPool[i] < suitRange[suit + 1])
			{
				drawIndex = i;
				break;
			}
		}
		MjTile lastTile = (MjTile)drawPool[drawIndex];
		drawPool.RemoveAt(drawIndex);

		instance.tileLeftLabel.text = drawPool.Count.ToString();
		instance.checkFastBGM();
		return lastTile;
	}
	
	/// <summary>
	/// Searches from the back for a tile whose face matches one of the targets, removes the matched
	/// target from targets and sets found. With no match found stays false and the front tile is
	/// drawn.
	/// </summary>
	public static MjTile FindTile(List<MjTile> targets, out bool found)
	{
		found = false;
		if (drawPool.Count < 1)
		{
			return MjTile.none;
		}
		
		int drawIndex = 0;
		MjTile lastTile;
		for (int i = drawPool.Count - 1; i >= 0; i--)
		{
			lastTile = (MjTile)drawPool[i];
			
			for (int j = 0; j < targets.Count; j++)
			{
				if (lastTile.face == targets[j].face)
				{
					drawIndex = i;
					targets.RemoveAt(j);
					found = true;
					break;
				}
			}
			
			if (drawIndex > 0)
			{
				break;
			}
		}
		
		lastTile = (MjTile)drawPool[drawIndex];
		drawPool.RemoveAt(drawIndex);

		instance.tileLeftLabel.text = drawPool.Count.ToString();
		instance.checkFastBGM();
		return lastTile;
	}
	
	/// <summary>
	/// Takes the listed ids out of the wall.
	/// </summary>
	public static void RemoveTiles(MjTile[] tiles)
	{
		foreach (MjTile tile in tiles)
		{
			drawPool.Remove((int)tile);
		}
	}
	
	/// <summary>
	/// Called after every draw to refresh the music playlist.
	/// </summary>
	private void checkFastBGM()
	{
		if (GameMode == GameMode.SinglePlayer)
		{
			int RandSubPlaylist = UnityEngine.Random.Range(0, 1);
			if (RandSubPlaylist == 0)
			{
				MasterAudio.ChangePlaylistByName("game0", true);
			}
			else
			{
				MasterAudio.ChangePlaylistByName("gameFast", true);
			}
		}
		else
		{
			int RandSubPlaylist = UnityEngine.Random.Range(0, 1);
			if (RandSubPlaylist == 0)
			{
				MasterAudio.ChangePlaylistByName("game0", true);
			}
			else
			{
				MasterAudio.ChangePlaylistByName("gameFast", true);
			}
		}
	}

	/// <summary>
	/// When focus was lost, used to measure the absence.
	/// </summary>
	DateTime suspendTime;
	/// <summary>
	/// Read by MultiLoop to start the silent catch-up replay.
	/// </summary>
	bool resumingFromPause = false;
	bool resumed = false;
	bool restartInit = false;
	/// <summary>
	/// Unity passes true on gaining focus, so after the flip true means focus was lost. Multiplayer
	/// only: losing focus records the time; regaining it within 30 s starts MultiLoop's catch-up
	/// replay, and a longer absence leads to delayDisconnect.
	/// </summary>
	void OnApplicationFocus(bool pauseStatus)
	{
		if (GameMode == GameMode.SinglePlayer)
		{
			return;
		}
		pauseStatus = !pauseStatus;
		if (pauseStatus)
		{
			restartInit = true;
            suspendTime = System.DateTime.Now;
		}
		else
		{
			if (!restartInit)
				return;
			restartInit = false;
			double timeDif = (System.DateTime.Now - suspendTime).TotalSeconds;
			if (timeDif > 30)
			{
				StartCoroutine(delayDisconnect());
			}
			else
			{
				resumingFromPause = true;
				resumed = false;
			}
		}
	}

	void gorestart()
	{
	}

	/// <summary>
	/// Shows a short loading screen, then the confirmation that closes the table.
	/// </summary>
	IEnumerator delayDisconnect()
	{
		Loading.Show();
		bg.SetActive(true);
		yield return new WaitForSecondsRealtime(0.5f);
		Loading.Hide();
		bg.SetActive(false);
		ConfirmationWindow.Create(TextLocalization.Language.text("confirmResumeGame"), new GenericCallback<bool>(CheckReturnToMenu));
	}
	
	public GameObject restartObjOne;
	public GameObject restartObjTwo;
	public GameObject restartBGBG;
	public GameObject restartCheatRoomOne;
	public GameObject restartCheatRoomTwo;
}

/*
 * Drives the main lobby. On enable it picks three consecutive stake tiers around the player's
 * balance and sets up the three buttons. A click on an enabled button starts a single-player game
 * at that tier, pays an entry cost of three times the tier's point value, reports stats and awards
 * XP. The static fields are shared with other screens such as CustomizeMatch and CheatRoomItem.
 */
using UnityEngine;
using ZalladexConnection;
using DarkTonic.MasterAudio;
using ZallaDexLogin;

public class MainHall : MBehaviour {
	public static MainHall instance;

    public static int godMode = 0;
    public static bool MjPlus = true;
    public static bool MjTitleUIPlus = false;
    
    public static int activeStage;
    public static int extraStage;
    public static int eStageDiff;

	public GameObject coinUp;
	public GameObject xpUP;

    public static string cUp;
    public static string xUp;

    public MainHallButton[] m_ItemList;
    public static bool gameStartAIFaceInit = false;
    public int levelMode = 0;

    static int[] winRequired = new int[] { 0, 1, 2, 5, 8, 16, 32, 64, 128, 168, 200, 256, 512, 1028, 2048, 4198, 9888, 14088, 20188, 28888 };

    void Awake() {
        instance = this;
    }
	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < m_ItemList.Length; i++)
        {
            // OnEnable indexes buttons 0..2, so m_ItemList needs at least three entries.
            m_ItemList[i].d_OnItemClick = OnItemClick;
        }
    }

	void OnEnable () {
        int currentX = 0;
        // Climbs while the balance covers 50 × the next tier's point value, capped at 38, then
        // steps back one so the top affordable tier is centred. Example: tiers up to 4 affordable
        // but not 5 gives 4, then 3, so the buttons show 3, 4, 5.
        while (currentX < 38 && MjSave.instance.coin >= MjConfig.PointValue(currentX + 1) * 50d) {
			currentX++;
		}
		if(currentX>0){
			currentX--;
		}
		for (int i = 0; i < 3; i++)
		{
			double taai = MjConfig.PointValue(currentX + i);
            // Tier 0 is always enabled whatever the balance.
            if (currentX + i == 0) {
                m_ItemList[i].Setup(taai, taai * 3, null, null, currentX + i, null, true);
            }else
            if (MjSave.instance.coin >= taai * 50)
            {
                m_ItemList[i].Setup(taai, taai * 3, null, null, currentX + i, null, true);

            }
            else
            {
                // A locked button shows the 50 × point value the player must hold.
                string s_needCoin = StringFunction.MjCoinString(taai * 50);
                m_ItemList[i].Setup(taai, taai * 3, null, s_needCoin, currentX + i, null, false);
            }
		}

		coinUp.SetActive(MjSave.instance.coinUp != null);
		xpUP.SetActive(MjSave.instance.xpUp != null);
    }

    void OnItemClick(int i_key)
    {
        activeStage = i_key;
        extraStage = -1;
        eStageDiff = -1;
        godMode = 0;
        levelMode = 1;
        MjGameControl.GameMode = GameMode.SinglePlayer;
        MainHall.gameStartAIFaceInit = false;
        OpenPanelButton.Open(null); //关闭上一个打开的ui
        MjHUD.instance.SetActive(false);
        
        // The game is started before the coins are paid.
        MjGameControl.instance.StartGame();
		// The cost matches the de value (tai × 3) shown on the button.
		ItemCost cost = new ItemCost(InGameCurrency.coin, MjConfig.PointValue(activeStage) * 3);
		MjSave.pay(cost);

		GameServer.statsQuery(new StatsQuery(StatsAction.spend, "coin", (int) cost.amount), GameServer.EmptyCallback);
		GameServer.statsQuery(new StatsQuery(StatsAction.earn, "topCoin", 1500), GameServer.EmptyCallback);
		GameServer.statsQuery(new StatsQuery(StatsAction.set, "topCoin", 1500), GameServer.EmptyCallback);

		// Awards 40 XP. OnXP copies level and xp back from server stats only when no error is
		// returned.
		GameServer.addXP(5*8, OnXP);
    }

	void OnXP(string error, string message){
		if (error == null) {
			MjSave.instance.level = (GameSecurity.safeInt) GameServer.playerStats ["playerLvl"].AsInt;
			MjSave.instance.xp = (GameSecurity.safeInt) GameServer.playerStats ["xp"].AsInt;
		}
	}
}

/*
 * Runs the lobby HUD as a static singleton that other classes call into. Init fills the player
 * labels, face image and currency, then opens the check-in panel or fetches mail, queries missions
 * and the level leaderboard, schedules the comeback notification and starts ads. The mail callback
 * opens the mail panel when unread mail exists; otherwise it asks the multiplayer network for an
 * unfinished room, which OnRoomCheck resumes as a single match. ReturnToMenu refreshes the HUD
 * after a game. Focus tracking and logout both end in Restart, which resets the save and reloads a
 * scene.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;
using GameSecurity;
using System.Collections.Generic;
using ZallaDexLogin;
using System.Collections;
using ZallaDexAds;
using SimpleJSON;

public class MjHUD : MBehaviour
{
    /// <summary>
    /// Set in Awake. MjBank, MjProfile and the static inLobby reach the HUD through it, so this
    /// object must have awakened before they use it.
    /// </summary>
    public static MjHUD instance;
   
    public UITexture profilePic;
    public UITexture fbpic;
    public UILabel m_PlayerName;
    public UILabel m_LevelValue;
    public UISprite m_TitleBack;
    public UISprite m_TitleWord;
    public UILabel m_CoinValue;
    public UILabel m_StoneValue;
    public UILabel m_StoneValue2;
    public GameObject background;
    public GameObject menu;
    
    public GameObject mailPanel;
	public P5UI_125 titleChanger;

	public UILabel creditLabel;
	public UILabel creditLabelInGame;
    public GameObject[] LobbyContents;

    public GameObject checkinPanel;
    public UISprite faceimageLobbyHud;

    /// <summary>
    /// Time at which focus was lost; compared on regain to decide whether to call Restart.
    /// </summary>
    DateTime suspendTime;
    /// <summary>
    /// Stays false until focus is first lost, so a regain with no recorded loss does nothing.
    /// </summary>
    bool restartInit = false;

    void OnEnable()
    {
        background.SetActive(true);
    }

    void OnDisable()
    {
        background.SetActive(false);
    }

    void Awake()
    {
        instance = this;
        MjSave.SetGameSpeed(SystemSettings.SettingData.instance.sensitivity);
        OfferwallButton.SetGemCallback(OnOfferwallReward);
        
        // A foc value of 1 shows the face image and 0 hides it; any other stored value leaves its
        // scene state.
        if (PlayerPrefs.GetInt("foc") == 1) {
            faceimageLobbyHud.SetActive(true);
        }
        if (PlayerPrefs.GetInt("foc") == 0) {
            faceimageLobbyHud.SetActive(false);
        }
    }

    void OnOfferwallReward(int gem)
    {
        // Rewards below one gem are ignored without a notice.
        if (gem < 1) { return; }
        TextEffect.Notice(TextLocalization.Language.text("earn") + ' ' + gem.ToString("N0") + ' ' + TextLocalization.Language.text("gem"));
        MjSave.earnCurrency(InGameCurrency.gem, gem);
    }
    
    public void Init()
    {
        gameObject.SetActive(true);

        m_PlayerName.text = MjSave.instance.playerName;
        m_LevelValue.text = MjSave.instance.level.ToString();
	    if (MjSave.instance.playerTitle != null) {
		    titleChanger.ChangeTitle(MjSave.instance.playerTitle);
	    }
        AndroidQuitDialog.SetActive(true);

        updateHUD();

        Texture2D profilePic = GameServer.ProfilePic;
        if (profilePic != null)
        {
            this.profilePic.mainTexture = profilePic;
            fbpic.mainTexture = profilePic;
        }

        // The stored index is shifted up by one and zero-padded to two digits below 10, so index 3
        // gives FaceImage04 and index 9 gives FaceImage10.
        if (PlayerPrefs.GetInt("faceimage")+1 < 10) {
            faceimageLobbyHud.spriteName = "FaceImage0" + (PlayerPrefs.GetInt("faceimage") + 1).ToString();
        } else {
            faceimageLobbyHud.spriteName = "FaceImage" + (PlayerPrefs.GetInt("faceimage") + 1).ToString();
        }
        // The unshifted index is handed to game control.
        MjGameControl.instance.pictureID = (PlayerPrefs.GetInt("faceimage"));

        MjSave.instance.FetchItem();

        MjSave.save();

        // Only one of check-in or mail runs here. The check-in path fetches mail later, from
        // OnFinishCollect or FinishCheckin.
        if (GameServer.playerInfo.canCheckin)
        {
            // dice checkin
            CheckinTab.firstOpen = true;
            OpenPanelButton.Open(checkinPanel);
        }
        else
        {
            GameServer.getMail(this.OnMailReceived);
        }

        GameServer.missionQuery(0, this.OnMissionLoaded);
        GameServer.retreiveLeaderboard("playerLvl", OnLeaderBoardLoaded);
        UpdateLocalNotifications();

        // Falls back to a fixed key when the lookup returns the literal appkey.
        string adsKey = TextLocalization.Language.text("appkey") != "appkey" ? TextLocalization.Language.text("appkey") : "YOUR_ADS_APP_KEY";
        AdsController.init(adsKey);
    }

    void OnLeaderBoardLoaded(string error, string message)
    {

    }

    IEnumerator checkinSequence()
    {
        // Time scale is forced to 1 while the dice roll; OnFinishCollect reapplies the game-speed
        // setting afterwards.
        Time.timeScale = 1;
        menu.SetActive(false);
        
        TextEffect.Notice(TextLocalization.Language.text("checkinReward"));

        DiceRoll dice1 = ObjectPool.instance.GetObj<DiceRoll>("dice");
        DiceRoll dice2 = ObjectPool.instance.GetObj<DiceRoll>("dice");
        DiceRoll dice3 = ObjectPool.instance.GetObj<DiceRoll>("dice");
        dice1.roll(new Vector3(0, 10, -4));
        dice2.roll(new Vector3(-2, 10, -7));
        dice3.roll(new Vector3(2, 10, -7));

        // Polls once per frame until all three dice report done.
        while (!dice1.isDone || !dice2.isDone || !dice3.isDone)
        {
            yield return null;
        }

        // The sum of the three faces is sent to the server. The dice go back to the pool 0.4
        // seconds later, whatever the reply.
        int sum = dice1.face + dice2.face + dice3.face;
        
        GameServer.checkInMJ(sum, OnFinishCollect);
        
        yield return new WaitForSeconds(0.4f);

        dice1.Release();
        dice2.Release();
        dice3.Release();
    }

    void OnFinishCollect(string error, string message)
    {
        // The reward amount is read from playerInfo rather than from the reply. The menu, mail
        // fetch and speed reset happen even on error.
        if (error == null)
        {
            string getCoin = TextLocalization.Language.text("getCoin");
            TextEffect.Notice(getCoin + GameServer.playerInfo.checkinRewardO);
            MjSave.earnCurrency(InGameCurrency.coin, GameServer.playerInfo.checkinRewardO);
        }

        menu.SetActive(true);
        GameServer.getMail(OnMailReceived);
		MjSave.SetGameSpeed(SystemSettings.SettingData.instance.sensitivity);
    }

    /// <summary>
    /// Same closing steps as OnFinishCollect, without any reward.
    /// </summary>
    public void FinishCheckin()
    {
        menu.SetActive(true);
        GameServer.getMail(OnMailReceived);
        MjSave.SetGameSpeed(SystemSettings.SettingData.instance.sensitivity);
    }

    /// <summary>
    /// 更新HUD資訊
    /// </summary>
    public void updateHUD()
    {
        // Coins use the game's coin string format, credit uses thousands separators, and gems use
        // plain digits. The credit and gem values each feed two labels.
        m_CoinValue.text = StringFunction.MjCoinString(MjSave.instance.coin);
		creditLabel.text = MjSave.instance.credit.ToString("N0");
		creditLabelInGame.text = MjSave.instance.credit.ToString("N0");
        m_StoneValue.text = MjSave.instance.gem.ToString();
        m_StoneValue2.text = MjSave.instance.gem.ToString();
    }

    public void ReturnToMenu()
    {
        MasterAudio.ChangePlaylistByName("menuTheme", true);

        // Level is reread from the server stats so that a level gained during the game shows.
        MjSave.instance.level = GameServer.playerStats["playerLvl"].AsInt; // 是否升級

        m_LevelValue.text = MjSave.instance.level.ToString();
        updateHUD();
        gameObject.SetActive(true);
        
        // Uses OnMailRechecked, which never checks for an unfinished room, unlike the path from
        // Init.
        GameServer.getMail(OnMailRechecked);
        GameServer.missionQuery(0, this.OnMissionLoaded);
    }

    void OnMailRechecked(string error, string message)
    {
        Texture2D profilePic = GameServer.ProfilePic;
        if (profilePic != null)
        {
            this.profilePic.mainTexture = profilePic;
            fbpic.mainTexture = profilePic;
        }

        // Opens the mail panel at most once, on the first unread message.
        for (int i = 0; i < GameServer.Mail.Length; i++)
        {
            if (!GameServer.Mail[i].isRead)
            {
                OpenPanelButton.Open(mailPanel);
                break;
            }
        }
    }

    void OnMailReceived(string error, string message)
    {
        Texture2D profilePic = GameServer.ProfilePic;
        if (profilePic != null)
        {
            this.profilePic.mainTexture = profilePic;
            fbpic.mainTexture = profilePic;
        }

        // An unread message opens the mail panel and ends here; only when no mail is unread is an
        // unfinished room looked for.
        for (int i = 0; i < GameServer.Mail.Length; i++)
        {
            if (!GameServer.Mail[i].isRead)
            {
                OpenPanelButton.Open(mailPanel);
                return;
            }
        }
        
        ZalladexConnection.MultiplayerNetwork.instance.CheckForUnfinishedRoom(OnRoomCheck);
    }

    void OnRoomCheck(JSONClass response)
    {
        // An action of 1 resumes the unfinished game as a single match; any other value leaves the
        // lobby as it is.
        if (response["action"].AsInt == 1)
        {
            MjGameControl.GameMode = GameMode.SingleMatch;

            // God Mode
            MainHall.godMode = 0;
            int eStage = 0;
            // Counts up to 38 stages while the coin total covers 50 times the next stage's point
            // value, stopping at the first stage it can't cover. For example, coins of exactly
            // PointValue(1)*50 but less than PointValue(2)*50 give 1.
            while (eStage < 38 && MjSave.instance.coin >= MjConfig.PointValue(eStage + 1) * 50)
            {
                eStage++;
            }
            MainHall.extraStage = eStage;
            MainHall.eStageDiff = 19;
            MainHall.xUp = string.Empty;
            MainHall.cUp = string.Empty;

            // Closes any open panel and hides the HUD before starting the game.
            OpenPanelButton.Open(null);
            instance.SetActive(false);
            MjGameControl.instance.StartGame();
        }
    }

    void OnMissionLoaded(string error, string message)
    {

    }

    public void UpdateLocalNotifications()
    {
        try
        {
            // If cancelling throws, the two stored notification keys are deleted.
            SA_Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications();
        }
        catch
        {
            if (PlayerPrefs.HasKey("AndroidNotificationManagerKey")) PlayerPrefs.DeleteKey("AndroidNotificationManagerKey");
            if (PlayerPrefs.HasKey("AndroidNotificationManagerKey_ID")) PlayerPrefs.DeleteKey("AndroidNotificationManagerKey_ID");
        }

        try
        {
            // Seconds until the 21600-second building cooldown ends, capped at 21600 and replaced
            // by 1800 when already over; 7200 s elapsed schedules 14400 s. Any failure here is
            // swallowed, so no notification is set.
            double timeleft = 21600 - (GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds;
            if (timeleft > 21600) timeleft = 21600;
            else if (timeleft <= 0) timeleft = 60.0 * 30;
            
            SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(TextLocalization.Language.text("gameName"), TextLocalization.Language.text("comeBack"), (int)timeleft);
        }
        catch
        {
        }
    }

    void OnApplicationFocus(bool pauseStatus)
    {
        // Inverted so that true means focus was lost.
        pauseStatus = !pauseStatus;
        if (pauseStatus)
        {
            restartInit = true;
            suspendTime = System.DateTime.Now;
        }
        else
        {
            if (!restartInit) return;
            double spanMinutes = (DateTime.Now - suspendTime).TotalMinutes;
            // Regaining focus after more than 15 minutes away restarts the game; shorter absences
            // keep the session.
            if (spanMinutes > 15f)
            {
                Restart();
            }
        }
    }

    public void Logout()
    {
        // A Google or Facebook ID longer than one character picks the confirmLogout text,
        // otherwise confirmLogout2. Either way, the answer goes to OnConfirmLogout.
        if ((GameServer.playerInfo.googleID.Length > 1) || (GameServer.playerInfo.fbID.Length > 1))
        {
            ConfirmationWindow.Create(TextLocalization.Language.text("confirmLogout"),(bool Confirm) => { OnConfirmLogout(Confirm);});
            
        }
        else
        {
            ConfirmationWindow.Create(TextLocalization.Language.text("confirmLogout2"), (bool Confirm) => { OnConfirmLogout(Confirm); });
        }
        // Written as soon as the dialog opens, whether or not the logout is confirmed.
        PlayerPrefs.SetString("LeaderBoardCheck", "false");
    }

    void OnConfirmLogout(bool confirm)
    {
        if (confirm)
        {
            // Removes the stored log key before restarting; cancelling leaves everything as it is.
            if (PlayerPrefs.HasKey("log"))
            {
                PlayerPrefs.DeleteKey("log");
            }
            Restart();
        }
    }

    void Restart()
    {
        // Releases text effects and resets the save before loading scene index 2.
        TextEffect.Release();
        MjSave.Reset();
		Application.LoadLevel(2);
    }

    public static void inLobby(bool enable)
    {
        // Needs instance set by Awake; every entry of LobbyContents is switched to the same state.
        for (int i = 0; i < instance.LobbyContents.Length; i++)
        {
            instance.LobbyContents[i].SetActive(enable);
        }
    }

    public void OncheckVail(string error, string message)//檢查領取第幾次  校正
    {

        // On success the stored check counter goes up by one; errors leave it unchanged.
        if (error == null)
            MjSave.OnSetCheckVail(MjSave.instance.checkVail + 1);

    }

}

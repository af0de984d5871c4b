/*
 * Fills the profile panel with the player's name, level, experience, best coin and point records
 * and win count, and manages linking the account to Facebook or Google. The face sprite is copied
 * from MjHUD at Start, so the lobby HUD must already exist. Facebook linking goes to the server,
 * and on success a second stats query grants 1000 coins, which are credited locally only when that
 * query succeeds. Google linking just hides its button.
 */
using UnityEngine;
using ZallaDexLogin;
using SimpleJSON;
using System.Text;

public class MjProfile : MonoBehaviour
{
    public static MjProfile instance;
    public UILabel playerStats;
    public UITexture profilePic;
    public GameObject fbBindButton;
    public GameObject gBindButton;
    public GameObject faceObject;
    public UISprite faceimageprofile;

    void Awake()
    {
        instance = this;
        // Only a foc value of 1 changes the face object here; otherwise it keeps its scene state.
        if (PlayerPrefs.GetInt("foc") == 1)
        {
            faceObject.SetActive(true);
        }
        Debug.Log("PlayerPrefs.GetInt(foc) = "+PlayerPrefs.GetInt("foc"));
        
    }

    void Start()
    {
        changeFaceimageProfile();
    }

    /// <summary>
    /// Copies the sprite name the lobby HUD already chose, so both views show the same face.
    /// </summary>
    public void changeFaceimageProfile()
    {
        faceimageprofile.spriteName = MjHUD.instance.faceimageLobbyHud.spriteName;
    }

	void OnEnable()
	{
        // Bind buttons for accounts already linked are hidden; an empty ID leaves the button as it
        // is.
        if (GameServer.playerInfo.fbID.Length > 0)
        {
            fbBindButton.SetActive(false);
        }
        if (GameServer.playerInfo.googleID.Length > 0)
        {
            gBindButton.SetActive(false);
        }

        Texture2D profilePic = GameServer.ProfilePic;
        if (profilePic != null)
        {
            // The server picture also replaces the HUD's fbpic texture.
            this.profilePic.mainTexture = profilePic;
            MjHUD.instance.fbpic.mainTexture = profilePic;
        }

        // Each stat is a localized heading line followed by its value on the next line, indented
        // by three spaces.
        StringBuilder builder = new StringBuilder();
        
        builder.Append(TextLocalization.Language.text("playerName"));
        builder.Append("\n   ");
        builder.Append(MjSave.instance.playerName);
        
        builder.Append("\n");
        builder.Append(TextLocalization.Language.text("playerLvl"));
        builder.Append("\n   ");
        builder.Append(MjSave.instance.level.ToString("N0"));
        
        builder.Append("\n");
        builder.Append(TextLocalization.Language.text("xp"));
        builder.Append("\n   ");
        // The experience line reads xp from the save and xphi from the server stats, shown as
        // xp/xphi.
        int xphi = GameServer.playerStats["xphi"].AsInt;
        builder.Append(MjSave.instance.xp.ToString("N0"));
        builder.Append('/');
        builder.Append(xphi.ToString("N0"));
        
        builder.Append("\n");
        builder.Append(TextLocalization.Language.text("topCoin"));
        builder.Append("\n   ");
        builder.Append(StringFunction.MjCoinString(MjSave.instance.topCoin));
        
        builder.Append("\n");
        builder.Append(TextLocalization.Language.text("topPoint"));
        builder.Append("\n   ");
        builder.Append(MjSave.instance.topPoint.ToString("N0"));
        
        builder.Append("\n");
        builder.Append(TextLocalization.Language.text("winCount"));
        builder.Append("\n   ");
        builder.Append(MjSave.instance.win.ToString("N0"));
        
        playerStats.text = builder.ToString();
	}

    public void bindFB()
    {
        Loading.instance.Show(5);
        GameServer.bindFB(this.fbBound);
    }

    void fbBound(string error, string message)
    {
        if (error != null)
        {
            OutLog.MyLog("FB Err: " + error);
            Debug.Log(error);
            
            // This error text posts the bind-error notice three times in a row.
            if (error.IndexOf("FB ID already in use") > -1)
            {
                TextEffect.Notice(TextLocalization.Language.text("fbBindError"));
                TextEffect.Notice(TextLocalization.Language.text("fbBindError"));
                TextEffect.Notice(TextLocalization.Language.text("fbBindError"));
            }
        }

        if (message != null)
        {
            OutLog.MyLog("FB MSG: " + message);
            Debug.Log(message);
        }
        
        // On success, loading stays up until CoinAdded hides it.
        if (error != null) { Loading.Hide(); return; }

        fbBindButton.SetActive(false);
        // The 1000-coin bind reward is requested from the server first.
        GameServer.statsQuery(new StatsQuery(StatsAction.earn, "coin", 1000), CoinAdded);
    }

    void CoinAdded(string error, string message)
    {
        Loading.Hide();
        if (error != null) { return; }
        // The local balance gets the same 1000 only after the server has accepted it.
        MjSave.earnCurrency(InGameCurrency.coin, 1000);
        TextEffect.Notice(TextLocalization.Language.text("getCoin") + 1000);
    }

    public void bindG()
    {
        Loading.instance.Show(5);
        GameServer.bindG(this.GBound);
    }

    /// <summary>
    /// Google linking grants nothing; success only hides its button.
    /// </summary>
    void GBound(string error, string message)
    {
        Loading.Hide();
        if (error != null) { return; }
        gBindButton.SetActive(false);
    }
}

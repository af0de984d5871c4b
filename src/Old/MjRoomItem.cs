/*
 * Shows one room from the room list and turns a tap into joining it. Setup fills the labels from
 * the room's JSON, dims full rooms and keeps the JSON for later taps. Pressing greys the sprite,
 * any drag cancels the tap, and a release without a drag joins public rooms or friends' rooms, or
 * else offers to send the host a friend request. The sprite and its colours are cached lazily on
 * first use.
 */
using UnityEngine;
using SimpleJSON;
using ZalladexConnection;
using Random = UnityEngine.Random;
using System.Linq;
using ZallaDexLogin;
using DarkTonic.MasterAudio;

public class MjRoomItem : MBehaviour
{
    public UILabel availLable;
    public UILabel roundLabel;
    public UILabel timeLabel;
    public UILabel playerCountLabel;
    public UILabel plus;
    public UISprite dim;

    /// <summary>
    /// The sprite to change color.
    /// </summary>
    UISprite _mySprite;

    /// <summary>
    /// Caches on first read, so the colours exist even if Awake hasn't run.
    /// </summary>
    UISprite mySprite
    {
        get
        {
            if (toGetSprite) GetSprite();
            return _mySprite;
        }
    }

    bool isDragged = false;
    float origSize;
    Color origColor;
    Color greyColor;

    JSONClass data;
    private bool toGetSprite = true;

    void Awake()
    {
        if (toGetSprite) GetSprite();

    }

    public void Setup(JSONClass json)
    {
        data = json;

        // A host of 1 marks the room public. Any other host value shows private and is matched
        // against friend ids on tap.
        availLable.text = TextLocalization.Language.text(json["host"].AsInt == 1 ? "public" : "private");

        // Only room types 11, 12 and 13 set the round label; other types keep whatever a previous
        // room left in it.
        switch (json["roomType"].AsInt)
        {
            case 11:
                roundLabel.text = TextLocalization.Language.text("1game");
                break;
            case 12:
                roundLabel.text = TextLocalization.Language.text("2game");
                break;
            case 13:
                roundLabel.text = TextLocalization.Language.text("4game");
                break;
        }

        // The key is the time limit followed by sec, so a limit of 5 looks up 5sec.
        timeLabel.text = TextLocalization.Language.text((string)data["timeLimit"] + "sec");

        // A present n4 slot means the room is full, so the row is dimmed and its collider
        // disabled.
        if (json["n4"] != null)
        {
            dim.enabled = true;
            collider.enabled = false;
            playerCountLabel.text = TextLocalization.Language.text("fullRoom");
        }
        else
        {
            dim.enabled = false;
            collider.enabled = true;
            // The first empty slot sets the missing count: no n2 needs 3, no n3 needs 2, otherwise
            // 1.
            if (json["n2"] == null) playerCountLabel.text = TextLocalization.Language.text("need3");
            else if (json["n3"] == null) playerCountLabel.text = TextLocalization.Language.text("need2");
            else playerCountLabel.text = TextLocalization.Language.text("need1");
        }

        // Bit value 2 of mode shows the plus marker, so mode 3 shows it and mode 1 hides it.
        plus.enabled = (json["mode"].AsInt & 2) == 2;

        SetActive(true);
    }

    void GetSprite()
    {
        // Cleared first so that reading mySprite below doesn't call back into GetSprite.
        toGetSprite = false;
        _mySprite = GetComponent<UISprite>();
        origSize = transform.localScale.x;
        origColor = mySprite.color;
        // Grey is the original colour at half brightness, with full alpha.
        greyColor = new Color(origColor.r * 0.5f, origColor.g * 0.5f, origColor.b * 0.5f, 1);
    }

    void OnDrag(Vector2 delta)
    {
        // The first drag restores the colour; after it, the release no longer counts as a tap.
        if (!isDragged)
            mySprite.color = origColor;
        isDragged = true;
    }

    public void OnPress(bool pressed)
    {
        if (pressed)
        {
            mySprite.color = greyColor;
            isDragged = false;
        }
        else if (!isDragged)
        {
            mySprite.color = origColor;
            MasterAudio.PlaySoundAndForget("Click");

            // Taps on a full room do nothing beyond the click sound.
            if (data["n4"] == null)
            {
                int host = data["host"].AsInt;
                MjGameControl.host = host;
                // Public rooms and rooms hosted by a friend both join at once with the stored room
                // JSON.
                if (host == 1)
                {
                    Debug.Log("MjRoomItem host == 1");
                    MjGameControl.PrepareMultiplayer(GameMode.CustomMatch);
                    MjGameControl.instance.JoinGame(data);
                }
                else if (GameServer.FriendList.Any(friend => friend.id == host))
                {
                    MjGameControl.PrepareMultiplayer(GameMode.CustomMatch);
                    MjGameControl.instance.JoinGame(data);
                }
                else
                {
                    ConfirmationWindow.Create(TextLocalization.Language.text("addHost"), OnAddHost);
                }
            }
        }
    }

    void OnAddHost(bool confirm)
    {
        if (confirm)
        {
            Loading.Show();
            // Sends a friend request to the host. The reply only hides loading, so the player
            // doesn't join here.
            GameServer.friendQuery(FriendAction.add, (string)data["host"], OnInviteSent);
        }
    }

    void OnInviteSent(string error, string message)
    {
        Loading.Hide();
    }

    public void ShowPlayers()
    {
        // Other players are joined with ' ; ' in slot order, so n2 A and n3 B give 'A ; B'; n1
        // goes to the host label.
        string players = string.Empty;
        if (data["n2"] != null)
        {
            players = (string)data["n2"];
        }
        if (data["n3"] != null)
        {
            players = players + " ; " + (string)data["n3"];
        }
        if (data["n4"] != null)
        {
            players = players + " ; " + (string)data["n4"];
        }
        MjRoomList.instance.showPlayer.Setup((string)data["n1"], players); 
    }
}

/*
 * Requests the room list each time it is enabled and shows one MjRoomItem per room, reusing rows
 * from earlier lists and creating rows from the template only when more are needed. After each
 * refresh, the scroll position and panel clip offset return to those saved in Awake.
 */
using UnityEngine;
using ZallaDexLogin;
using ZalladexConnection;
using SimpleJSON;
using Random = UnityEngine.Random;
using System;

public class MjRoomList : MBehaviour
{
    public static MjRoomList instance;
    public UIPanel panel;
    public MjRoomItem template;
    public MjShowPlayer showPlayer;

    MjRoomItem[] roomList = new MjRoomItem[0];
    Vector3 startPos;
    Vector2 startOffset;

    void Awake()
    {
        instance = this;
        startPos = transform.localPosition;
        startOffset = panel.clipOffset;
    }

    public void OnEnable()
    {
        Loading.Show();
        // Mode is reset before each listing.
        CustomizeMatch.Mode = 0;
        MultiplayerNetwork.instance.ListRoom("11,12,13","3,5,8","0,2", OnRoomRetreived);
    }

    public void OnRoomRetreived(JSONClass json)
    {
        Loading.Hide();

        // An empty list only hides the existing rows and returns, leaving the scroll position as
        // it was.
        if (json["rooms"].Count == 0 && this.roomList.Length > 0)
        {
            GoUtil.SetActive(this.roomList, false);
            return;
        }

        // the items past a shorter list stay in it, hidden, for a later longer one
        MjRoomItem[] roomList = new MjRoomItem[Math.Max(json["rooms"].Count, this.roomList.Length)];
        for (int i = 0; i < json["rooms"].Count; i++)
        {
            if (i < this.roomList.Length)
            {
                roomList[i] = this.roomList[i];
            }
            else
            {
                roomList[i] = Instantiate(template);
                roomList[i].transform.parent = this.template.transform.parent;
                roomList[i].transform.localScale = this.template.transform.localScale;
                // New rows stack 120 units apart below the template, so index 2 sits 240 units
                // lower.
                roomList[i].transform.localPosition = template.transform.localPosition + Vector3.up * -120 * i;
            }
            roomList[i].Setup((JSONClass)json["rooms"][i]);
        }
        // Rows beyond the new count are hidden but carried into the new array.
        for (int i = json["rooms"].Count; i < this.roomList.Length; i++)
        {
            this.roomList[i].SetActive(false);
            roomList[i] = this.roomList[i];
        }
        this.roomList = roomList;

        if (transform != null)
        {
            transform.localPosition = startPos;
            panel.clipOffset = startOffset;
        }
    }
}

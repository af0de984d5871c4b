/*
 * Lists custom rooms each time it is enabled. It requests rooms from the server, reuses existing
 * rows and clones the template for extra ones, stacking them 120 units apart. Enabling it also
 * sets CustomizeMatch.Mode to 1 for matches created afterwards. The static instance lets rows
 * reach showPlayer.
 */
using UnityEngine;

public class CheatRoomList : MBehaviour
{
    public static CheatRoomList instance;
    public UIPanel panel;
    public CheatRoomItem template;
    public MjShowPlayer showPlayer;
    private CheatRoomItem[] roomList = new CheatRoomItem[0];

    private Vector3 startPos;
    private Vector2 startOffset;

    void Awake()
    {
        instance = this;
        this.startPos = this.transform.localPosition;
        this.startOffset = this.panel.clipOffset;
    }

    public void OnEnable()
    {
        Loading.Show();
        CustomizeMatch.Mode = 1;
        // The filter strings go out unchanged; the room types 21, 22 and 23 match the cases
        // CheatRoomItem labels.
        ZalladexConnection.MultiplayerNetwork.instance.ListRoom("21,22,23", "3,5,8", "1,3", OnRoomRetreived);
    }

    void OnRoomRetreived(SimpleJSON.JSONClass json)
    {
        Loading.Hide();

        // An empty result hides all rows and keeps roomList. If roomList is also empty, the code
        // falls through and the loops do nothing.
        if (json["rooms"].Count == 0 && roomList.Length > 0)
        {
            GoUtil.SetActive(roomList, false);
            return;
        }

        // the items past a shorter list stay in it, hidden, for a later longer one
        CheatRoomItem[] newRoomList = new CheatRoomItem[System.Math.Max(json["rooms"].Count, roomList.Length)];

        for (int i = 0; i < json["rooms"].Count; i++)
        {
            if (i < roomList.Length)
            {
                newRoomList[i] = roomList[i];
            } else {
                newRoomList[i] = Instantiate(template);

                newRoomList[i].transform.parent = template.transform.parent;
                newRoomList[i].transform.localScale = template.transform.localScale;
                // Row i sits 120·i below the template, e.g. row 3 is 360 units down.
                newRoomList[i].transform.localPosition = template.transform.localPosition + Vector3.up * -120f * i;
            }
            newRoomList[i].Setup((SimpleJSON.JSONClass) json["rooms"][i]);
        }

        for (int j = json["rooms"].Count; j < roomList.Length; j++)
        {
            roomList[j].SetActive(false);
            newRoomList[j] = roomList[j];
        }

        roomList = newRoomList;
        // Resets the scroll to its Awake position so the new list starts at the top.
        transform.localPosition = this.startPos;
        panel.clipOffset = this.startOffset;
    }
}

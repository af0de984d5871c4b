/*
 * Lists the server's guilds as rows cloned from one template row under this panel, and refills
 * them each time the panel is enabled. A join request shows the loading indicator; success
 * switches the GuildControl instance from its guild list to its own-guild view, while failure
 * posts the error and refills the list.
 */
using System.Collections.Generic;
using UnityEngine;
using ZallaDexLogin;
using TextLocalization;

public class GuildListPanel : MonoBehaviour
{
	public static GuildListPanel Instance;

	public UILabel detailsLabel;
	public float rowHeight = 90;

	GuildListItem template;
	List<GuildListItem> items = new List<GuildListItem>();

	void Awake()
	{
		Instance = this;
		// Searching inactive children too lets the template start hidden; it becomes the first
		// row, so the first guild reuses it.
		template = GetComponentInChildren<GuildListItem>(true);
		if (template != null)
			items.Add(template);
	}

	void OnEnable()
	{
		Refresh();
	}

	void Refresh()
	{
		detailsLabel.text = string.Empty;
		if (template == null)
			return;
		Guild[] guilds = GameServer.GuildList ?? new Guild[0];
		// Joining is offered when there is no player info, a guild ID of zero or less, or a role
		// outside 1 to 98.
		bool canJoin = GameServer.playerInfo == null || GameServer.playerInfo.guildID <= 0 || GameServer.playerInfo.guildRole <= 0 || GameServer.playerInfo.guildRole >= 99;
		// Rows only grow: with 5 rows and 3 guilds, rows 4 and 5 get SetActive(false) and are kept
		// for a longer list.
		while (items.Count < guilds.Length)
			items.Add(Clone(items.Count));
		for (int i = 0; i < items.Count; i++)
		{
			if (i < guilds.Length)
				items[i].Setup(guilds[i], canJoin, i + 1);
			else
				items[i].SetActive(false);
		}
	}

	GuildListItem Clone(int index)
	{
		GuildListItem item = Object.Instantiate(template);
		item.name = template.name;
		item.transform.parent = template.transform.parent;
		item.transform.localScale = template.transform.localScale;
		// Row n sits n times rowHeight below the template, so row 3 is 270 lower with the default
		// 90.
		item.transform.localPosition = template.transform.localPosition - new Vector3(0, rowHeight * index, 0);
		return item;
	}

	public void JoinGuild(int guildID)
	{
		Loading.Show();
		GameServer.joinGuild(guildID, OnJoined);
	}

	void OnJoined(string error, string message)
	{
		Loading.Hide();
		if (error != null)
		{
			TextEffect.Notice(Language.text(error));
			Refresh();
			return;
		}
		TextEffect.Notice(Language.text("joinGuild") + " " + message);
		if (GuildControl.Instance != null)
		{
			GuildControl.Instance.MyGuild.SetActive(true);
			GuildControl.Instance.GuildList.SetActive(false);
		}
	}

	public void ShowGuildDetails(Guild guild)
	{
		detailsLabel.text = guild.guildName + "\n" + Language.text("guildMaster") + " " + guild.guildMaster.Split('|')[0]
			+ "\n" + Language.text("weekly") + " " + guild.weekly.ToString("N0")
			+ "\n" + Language.text("members") + " " + guild.memberCount + "/36";
	}
}

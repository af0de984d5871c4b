/*
 * Builds the friends and guild panels, both inactive roots with Close buttons. The friends panel
 * holds a list page and a search page, switched by two radio tab buttons. Each page fills its own
 * preallocated array of friend rows. FriendSearchPage refreshes whenever it is enabled, listing
 * bot players who are not yet friends.
 */
using System.Linq;
using UnityEngine;
using ZallaDexLogin;
using static SceneKit;

public static class SocialScene
{
	public static GameObject friends, guild;

	public static void Build()
	{
		friends = BuildFriends();
		guild = BuildGuild();
	}

	static GameObject BuildFriends()
	{
		GameObject panel = Root("Friends", false);
		MjFriend mf = panel.AddComponent<MjFriend>();
		// A blank 90 by 90 texture named portrait serves as the default picture.
		mf.defaultPortrait = new Texture2D(90, 90);
		mf.defaultPortrait.name = "portrait";

		GameObject listPage = Node(panel, "List");
		GameObject searchPage = Node(panel, "Search", false);

		GameObject tabs = Node(panel, "Tabs");
		ButtonRadioSwitchPanel toList = Button(tabs, "List").AddComponent<ButtonRadioSwitchPanel>();
		ButtonRadioSwitchPanel toSearch = Button(tabs, "Search").AddComponent<ButtonRadioSwitchPanel>();
		toList.targetPanel = listPage;
		toSearch.targetPanel = searchPage;

		ExistFriendPanel efp = listPage.AddComponent<ExistFriendPanel>();
		// FriendRows fills efp.buttons in place and returns the scroll panel, stored as panel,
		// transform and object.
		UIPanel rows = FriendRows(listPage, efp.buttons);
		efp.myPanel = rows;
		efp.panelTrans = rows.transform;
		efp.m_DataScrollView = rows.gameObject;
		efp.m_emptyDataMessage = Label(listPage, "Empty", "noFriend").gameObject;
		efp.m_CahngePageButton = toSearch;
		Button(listPage, "ToSearch", efp, "OnToSearchButtonClick");

		FriendSearchPage search = searchPage.AddComponent<FriendSearchPage>();
		FriendRows(searchPage, search.buttons);
		// Search rows hide their mail button; rows on the list page keep it.
		foreach (FriendButt row in search.buttons)
			row.mailButton.SetActive(false);
		Close(panel);
		return panel;
	}

	static UIPanel FriendRows(GameObject page, FriendButt[] buttons)
	{
		UIPanel rows = ScrollPanel(page, "Rows");
		for (int i = 0; i < buttons.Length; i++)
			buttons[i] = FriendRow(rows.transform, page, i);
		return rows;
	}

	static FriendButt FriendRow(Transform parent, GameObject manager, int i)
	{
		FriendButt row = Add<FriendButt>(parent, "row");
		// Rows stack 90 units apart downward: row 0 at y 0, row 3 at y -270.
		row.transform.localPosition = new Vector3(0, -90 * i, 0);
		row.m_nickName = Label(row.transform, "Name");
		row.m_level = Label(row.transform, "Level");
		row.m_cooldown = Label(row.transform, "LastLogin");
		row.m_playerPic = Texture(row.transform, "Pic");
		row.m_petIcon = Add<UI2DSprite>(row.transform, "Pet");
		row.titleBack = Sprite(row.transform, "TitleBack", "TLE00000");
		row.titleSprite = Sprite(row.transform, "Title", "TLE00000");
		row.m_deleteButton = Button(row.transform, "Delete", row, "OnDelButtonClick").gameObject;
		row.m_inviteButton = Button(row.transform, "Invite", row, "OnInviteButtonClick").gameObject;
		row.m_acceptButton = Button(row.transform, "Accept", row, "OnAcceptButtonClick").gameObject;
		row.m_refuseButton = Button(row.transform, "Refuse", row, "OnRefuseButtonClick").gameObject;
		row.m_cancelButton = Button(row.transform, "Cancel", row, "OnCancelButtonClick").gameObject;
		row.mailButton = Button(row.transform, "Mail", row, "OnMailButtonClick").gameObject;
		row.m_ManagerPanel = manager;
		// Rows start hidden and all share the name row; the manager is the page that owns them.
		row.gameObject.SetActive(false);
		return row;
	}

	static GameObject BuildGuild()
	{
		GameObject panel = Root("Guild", false);
		GuildControl gc = panel.AddComponent<GuildControl>();
		GuildControl.Instance = gc;
		gc.subject = Label(panel, "Subject", "guild");

		GameObject mine = Node(panel, "Mine", false);
		gc.MyGuild = mine;
		// GuildChat sits under the hidden Mine node; its text list draws through a UILabel on the
		// same object.
		GuildChat chat = Add<GuildChat>(mine, "Chat");
		UITextList log = Add<UITextList>(chat.transform, "Log");
		log.textLabel = log.gameObject.AddComponent<UILabel>();
		chat.textList = log;
		UIInput input = Add<UIInput>(chat.transform, "Input");
		// The input's collider starts disabled; submit and change events go to GuildChat methods
		// bound by name.
		input.gameObject.AddComponent<BoxCollider>().enabled = false;
		input.onSubmit.Add(new EventDelegate(chat, "OnInputSubmit"));
		input.onChange.Add(new EventDelegate(chat, "OnInputChange"));
		chat.myInput = input;

		GameObject list = Node(panel, "List", false);
		gc.GuildList = list;
		GuildListPanel glp = list.AddComponent<GuildListPanel>();
		GuildListPanel.Instance = glp;
		glp.detailsLabel = Label(list, "Details");
		UIPanel items = ScrollPanel(list, "Items");
		// One list item is built under the scroll panel; its Join button calls ApplytoJoin, and a
		// click on the item root calls ShowDetails.
		GuildListItem item = Add<GuildListItem>(items.transform, "Item");
		item.guildName = Label(item.transform, "Name");
		item.guildMaster = Label(item.transform, "Master");
		item.score = Label(item.transform, "Score");
		item.memberCount = Label(item.transform, "Members");
		item.rank = Label(item.transform, "Rank");
		item.joinButton = Button(item.transform, "Join", item, "ApplytoJoin").gameObject;
		// Wire adds a UIButton on the item root itself; the Join child keeps its own.
		Wire(item.gameObject, item, "ShowDetails");
		Close(panel);
		return panel;
	}
}

public class FriendSearchPage : MonoBehaviour
{
	public FriendButt[] buttons = new FriendButt[8];

	void OnEnable()
	{
		OnDataModify();
	}

	public void OnDataModify()
	{
		// Keeps bots whose id matches no friend's id, in server order; for example 10 bots with 3
		// already friends give 7, filling rows 0 to 6 and disabling row 7.
		Friend[] found = GameServer.BotPlayers.Where(b => !GameServer.FriendList.Any(f => f.id == b.id)).ToArray();
		for (int i = 0; i < buttons.Length; i++)
		{
			// Results beyond the eighth are not shown; rows without a result are disabled rather
			// than left with old data.
			if (i < found.Length)
				buttons[i].Setup(found[i], FriendPanelType.Search);
			else
				buttons[i].disable();
		}
	}
}

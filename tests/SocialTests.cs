/*
 * Plays the friend list, its search page, the guild list and the guild chat from a fresh start,
 * checking row labels and active buttons by path along with the account's friends dictionary,
 * guild id and sent chats. Friends are keyed by id: an accepted request holds 2, and a request
 * sent from the search page holds 1. The friend list has eight row objects, so with more than
 * eight friends a drag changes which friends the rows hold rather than adding rows.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// The friend list and its search page, the guild list, the guild chat, played from the start.
public class SocialTests
{
	/// <summary>
	/// Path of the friend rows; an index in brackets picks one row.
	/// </summary>
	const string Rows = "Friends/List/Rows/row";

	static void OpenFriends()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Friends");
	}

	static string[] Buttons(int row)
	{
		// Names come back in this fixed order, so tests compare ordered arrays.
		return new[] { "Delete", "Invite", "Accept", "Refuse", "Cancel", "Mail" }.Where(b => Game.Active(Rows + "[" + row + "]/" + b)).ToArray();
	}

	[Fact]
	public void FriendListShowsEachFriendAndAcceptingReloadsIt()
	{
		OpenFriends();
		Game.Run("wait 0.5");
		Assert.Equal("AhLong", Game.Show(Rows + "[0]/Name"));
		Assert.Equal(new[] { "Accept", "Refuse" }, Buttons(0));
		Assert.Equal(new[] { "Budi", "9", "lastLogin1daysAgo", "TLE00004", "TLE00004" },
			new[] { "Name", "Level", "LastLogin", "TitleBack", "Title" }.Select(n => Game.Show(Rows + "[4]/" + n)));
		Assert.Equal(new[] { "Delete", "Mail" }, Buttons(4));
		Assert.Equal("portrait", Game.Show(Rows + "[2]/Pic"));   // Kenji has a Facebook id but no picture
		// Row 6 is inactive, so six friends fill rows 0 to 5, the count checked after the
		// cancelled refusal below.
		Assert.False(Game.Active(Rows + "[6]"));
		Assert.False(Game.Active("Friends/List/Empty"));

		// Accepting sets the friend's value to 2 and reloads the list, which moves AhLong below
		// MeiLing and swaps Accept and Refuse for Delete and Mail.
		Game.Run("tap " + Rows + "[0]/Accept\nwait 0.5");
		Assert.Equal(2, GameServer.account.friends[201]);
		Assert.Equal("MeiLing", Game.Show(Rows + "[0]/Name"));   // the list reloaded: AhLong is a friend now
		Assert.Equal("AhLong", Game.Show(Rows + "[1]/Name"));
		Assert.Equal(new[] { "Delete", "Mail" }, Buttons(1));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void MailRefuseAndDeleteThenNoFriendsShowsTheEmptyMessage()
	{
		OpenFriends();
		Game.Run("tap " + Rows + "[2]/Mail");
		// Mail stores the row's friend id for the send-mail panel, which replaces the friend list.
		Assert.Equal(203, SendMail.sendID);
		Assert.True(Game.Active("SendMail"));
		Assert.False(Game.Active("Friends"));

		Game.Run("tap Lobby/Buttons/Friends\ntap " + Rows + "[0]/Refuse");
		Assert.Equal("askDeleteFriend", Game.Show("Confirm/Text"));
		// Cancelling keeps all six friends and the row order.
		Game.Run("tap Confirm/Cancel\nwait 0.5");
		Assert.Equal(6, GameServer.account.friends.Count);
		Assert.Equal("AhLong", Game.Show(Rows + "[0]/Name"));

		// Refusing with OK removes 201; deleting row 1 then removes 203 and moves Siti up into
		// that row.
		Game.Run("tap " + Rows + "[0]/Refuse\ntap Confirm/OK\nwait 0.5");
		Assert.False(GameServer.account.friends.ContainsKey(201));
		Assert.Equal("MeiLing", Game.Show(Rows + "[0]/Name"));
		Game.Run("tap " + Rows + "[1]/Delete\ntap Confirm/OK\nwait 0.5");
		Assert.False(GameServer.account.friends.ContainsKey(203));
		Assert.Equal("Siti", Game.Show(Rows + "[1]/Name"));

		// Four remain, six less the two removed: the first needs Refuse, the other three Delete,
		// each confirmed.
		for (int i = 0; i < 4; i++)
			Game.Run("tap " + Rows + "[0]/" + (i == 0 ? "Refuse" : "Delete") + "\ntap Confirm/OK\nwait 0.5");
		Assert.Empty(GameServer.account.friends);
		// With no friends left, the empty message replaces the rows.
		Assert.True(Game.Active("Friends/List/Empty"));
		Assert.False(Game.Active("Friends/List/Rows"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SearchPageInvitesAndMoreThanEightFriendsScrollByRows()
	{
		OpenFriends();
		Game.Run("tap Friends/List/ToSearch");
		Assert.False(Game.Active("Friends/List"));
		Assert.Equal("Wei", Game.Show("Friends/Search/Rows/row[0]/Name"));
		Assert.Equal(new[] { "Invite" }, new[] { "Delete", "Invite", "Accept", "Refuse", "Mail" }
			.Where(b => Game.Active("Friends/Search/Rows/row[0]/" + b)));
		// Each invite takes the first search row away, so six taps on row 0 invite six players in
		// turn, ids 207 to 212, after which row 0 is gone.
		for (int i = 0; i < 6; i++)
			Game.Run("tap Friends/Search/Rows/row[0]/Invite\nwait 0.5");
		Assert.Equal(Enumerable.Range(207, 6), GameServer.account.friends.Where(f => f.Value == 1).Select(f => f.Key).OrderBy(id => id));
		Assert.False(Game.Active("Friends/Search/Rows/row[0]"));

		Game.Run("tap Friends/Tabs/List");
		Assert.False(Game.Active("Friends/Search"));
		Assert.Equal("Wei", Game.Show(Rows + "[2]/Name"));   // a request sent: only the invite button
		Assert.Equal(new[] { "Invite" }, Buttons(2));
		// Twelve friends now, but only rows 0 to 7 exist.
		Assert.Equal("Tomas", Game.Show(Rows + "[6]/Name"));
		Assert.Equal("Yuki", Game.Show(Rows + "[7]/Name"));

		// A drag of 200 moves the window one friend down, so MeiLing, second in the list, reaches
		// row 0.
		Game.Run("drag Friends/List/Rows 0 200");
		Assert.Equal("MeiLing", Game.Show(Rows + "[0]/Name"));
		Assert.Equal("Kenji", Game.Show(Rows + "[7]/Name"));
		Game.Run("drag Friends/List/Rows 0 600\nwait 0.5");
		Assert.Equal("Rizal", Game.Show(Rows + "[0]/Name"));   // rows 4..11: no further than the last friend
		Assert.Equal("Hana", Game.Show(Rows + "[7]/Name"));
		// A large drag the other way stops at the top, back at AhLong.
		Game.Run("drag Friends/List/Rows 0 -1000\nwait 0.5");
		Assert.Equal("AhLong", Game.Show(Rows + "[0]/Name"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void GuildListShowsTheGuildsAndJoiningShowsThePlayersGuild()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Guild");
		Assert.False(Game.Active("Guild/Mine"));
		// Labels are formatted: the score with a thousands comma, members as count over capacity,
		// and the rank with a trailing dot.
		Assert.Equal(new[] { "Red Phoenix", "Wei", "88,040", "21/36", "2." },
			new[] { "Name", "Master", "Score", "Members", "Rank" }.Select(n => Game.Show("Guild/List/Items/Item[1]/" + n)));
		Assert.Equal("36/36", Game.Show("Guild/List/Items/Item[0]/Members"));
		// A guild at 36/36 hides its Join button.
		Assert.False(Game.Active("Guild/List/Items/Item[0]/Join"));   // full
		Assert.True(Game.Active("Guild/List/Items/Item[3]/Join"));

		Game.Run("tap Guild/List/Items/Item[1]");
		Assert.StartsWith("Red Phoenix\nguildMaster Wei", Engine.Find("Guild/List/Details").GetComponent<UILabel>().text);

		Game.Run("tap Guild/List/Items/Item[2]/Join\nwait 0.5");
		// Joining swaps the list for the player's guild view, and reopening the guild button goes
		// straight there.
		Assert.Equal(3, GameServer.account.guildID);
		Assert.True(Game.Active("Guild/Mine"));
		Assert.False(Game.Active("Guild/List"));
		Game.Run("tap Guild/Close\ntap Lobby/Buttons/Guild");
		Assert.True(Game.Active("Guild/Mine"));   // a member sees the guild straight away
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void GuildChatShowsRecentMessagesSendsAndRefreshes()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Guild\ntap Guild/List/Items/Item[3]/Join\nwait 0.5");
		UILabel log = Engine.Find("Guild/Mine/Chat/Log").GetComponent<UILabel>();
		string[] start = log.text.Split('\n');
		// The log opens with the greeting key wrapped in a red colour code, then the three recent
		// messages.
		Assert.Equal("[FF0000]guildChatGreet[-]", start[0]);
		Assert.Equal(new[] { "AhLong: Hello everyone!", "MeiLing: Anyone up for a game?", "Kenji: Nice win yesterday." }, start.Skip(1));

		// Colour codes are stripped from typed text: hello is what is sent and logged, and the
		// input is cleared.
		Game.Run("type Guild/Mine/Chat/Input [FF0000]hello[-]");
		Assert.Equal("hello", GameServer.account.sentChats.Last());
		Assert.EndsWith("\n" + Game.playerName + ": hello", log.text);
		Assert.Equal("", Engine.Find("Guild/Mine/Chat/Input").GetComponent<UIInput>().value);

		Game.Run("wait 8");
		string[] lines = log.text.Split('\n');
		// Six lines: the greeting, three messages, the player's line and one bot answer.
		Assert.Equal(6, lines.Length);   // the bot's answer, and not the player's own line again
		Assert.Equal(1, lines.Count(l => l.EndsWith(": hello")));

		Game.Run("type Guild/Mine/Chat/Input [00FF00][-]\ntype Guild/Mine/Chat/Input " + new string('x', 150));
		// Text made only of colour codes is not sent; 150 characters are cut to 140 before being
		// sent and logged.
		Assert.Equal(2, GameServer.account.sentChats.Count);   // the colour codes alone are not sent
		Assert.EndsWith(": " + new string('x', 140), log.text);   // cut to 140 as typed

		Account me = GameServer.account;
		// A null account makes one four-second refresh fail; restoring it shows that the refresh
		// goes on, since another message still brings two new lines.
		GameServer.account = null;   // one refresh fails
		Game.Run("wait 4");
		GameServer.account = me;
		Game.Run("wait 4");
		int before = log.text.Split('\n').Length;
		Game.Run("type Guild/Mine/Chat/Input again\nwait 8");
		Assert.Equal(before + 2, log.text.Split('\n').Length);   // the refresh goes on: the bot's answer comes
		Assert.Empty(Engine.errors);
	}
}

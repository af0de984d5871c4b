using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZallaDexLogin;
using ZalladexConnection;

// The room lists, a created room, an online hand, chat, cheat items, the tile swap and the way back
// into a hand left by a disconnect, played from the start against the room-server stand-in.
public class OnlineTests
{
	// lets game time pass in half seconds until done, at most that long
	static bool Until(Func<bool> done, float seconds)
	{
		// Checks `done` once more after the last step, so a condition met on the final wait still
		// counts.
		for (float t = 0; t < seconds && !done(); t += 0.5f) Game.Run("wait 0.5");
		return done();
	}

	/// <summary>
	/// Players[0] is the local player's hand.
	/// </summary>
	static MjHand Me { get { return MjGameControl.instance.players[0]; } }

	// opens a room list ("Rooms" or "CheatRooms") and taps its k-th room
	static void Join(string list, int k)
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/" + list + "\nwait 1\ntap " + list + "/List/Room(Clone)[" + k + "]");
	}

	/// <summary>
	/// Row 0 is room 101, a public room with one bot seated: 4 seats − 1 gives "need3".
	/// </summary>
	[Fact]
	public void RoomListShowsTheRoomsAndJoinsAPublicOne()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Rooms\nwait 1");
		Assert.Equal(new[] { "public", "1game", "8sec", "need3", "plus" },
			new[] { "Type", "Games", "Time", "Need", "Plus" }.Select(n => Game.Show("Rooms/List/Room(Clone)[0]/" + n)));
		Assert.Equal("private", Game.Show("Rooms/List/Room(Clone)[2]/Type"));
		Assert.Null(Game.Show("Rooms/List/Room(Clone)[1]/Plus"));
		// Five rows match the five normal seeded rooms, since the cheat types 21–23 are filtered
		// out.
		Assert.Equal(5, Game.Lines("Rooms/List", "/Need:").Length);   // the cheat rooms are not listed

		Game.Run("tap Rooms/List/Room(Clone)[1]/Players");
		Assert.Equal("MeiLing", Game.Show("Rooms/Players/Host"));
		Assert.Equal("Dewi", Game.Show("Rooms/Players/Guests"));

		// JoinCustomRoom puts the client into room 101 beside its waiting bot.
		Game.Run("tap Rooms/List/Room(Clone)[0]\nwait 4");
		Assert.False(Game.Active("Rooms"));
		Assert.Equal(101, MultiplayerNetwork.instance.current.id);
		Assert.Equal(Game.playerName, Game.Show("Table/Tag0/Name"));
		Assert.Equal("AhLong", Game.Show("Table/Tag1/Name"));   // the one already waiting
		Assert.True(Until(() => Game.Lines("Table/Hand0", "/stand").Length >= 16, 20));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void FullRoomsCannotBeJoinedAndAStrangersRoomAsksToAddTheHost()
	{
		Game.Start();
		// Row 4 is room 105, whose four bot seats fill it, so the tap is refused.
		string said = Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Rooms\nwait 1\ntap Rooms/List/Room(Clone)[4]\nwait 1");
		Assert.Equal("fullRoom", Game.Show("Rooms/List/Room(Clone)[4]/Need"));
		Assert.Equal("dim", Game.Show("Rooms/List/Room(Clone)[4]/Dim"));
		Assert.Contains("disabled: Rooms/List/Room(Clone)[4]", said);
		Assert.Null(MultiplayerNetwork.instance.current);

		// Row 3 is room 104, private and hosted by a bot outside the friend list.
		Game.Run("tap Rooms/List/Room(Clone)[3]");   // private, hosted by 209, no friend
		Assert.Equal("addHost", Game.Show("Confirm/Text"));
		Game.Run("tap Confirm/OK\nwait 1");
		// Nothing is joined, but the spinner is gone, so the request got its answer.
		Assert.False(Game.Active("Loading/Spinner"));   // the request is answered
		Assert.Null(MultiplayerNetwork.instance.current);
		Game.Run("tap Lobby/Buttons/Friends\nwait 1");
		Assert.Single(Game.Lines("Friends/List", "Name: Rizal"));   // 209, asked

		// Cheat row 1 is room 107, and its host is a friend, so the join goes through.
		Game.Run("tap Friends/Close\ntap Lobby/Buttons/CheatRooms\nwait 1\ntap CheatRooms/List/Room(Clone)[1]\nwait 1");   // private, hosted by friend 205
		Assert.Equal(107, MultiplayerNetwork.instance.current.id);
		Assert.Equal(Game.playerName, Game.Show("Table/Tag0/Name"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void CheatRoomListJoinsInGodMode()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/CheatRooms\nwait 1");
		Assert.Equal(3, Game.Lines("CheatRooms/List", "/Need:").Length);   // the normal rooms are not listed
		// Row 2 is room 108, with four seats taken.
		Assert.Equal("fullRoom", Game.Show("CheatRooms/List/Room(Clone)[2]/Need"));
		Assert.Contains("disabled", Game.Run("tap CheatRooms/List/Room(Clone)[2]"));
		Game.Run("tap CheatRooms/List/Room(Clone)[0]");
		// Row 0 is room 106 with mode 3, and the table starts in god mode 3.
		Assert.Equal(106, MultiplayerNetwork.instance.current.id);
		Assert.Equal(3, MainHall.godMode);
		Assert.True(Until(() => Game.Active("Table/GodMode"), 30));   // the swap at the deal
		Assert.False(Engine.Find("Table/Cheat/Special").activeSelf);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void CreateRoomWaitsForPlayersThenDeals()
	{
		Game.Start();
		// Stake6 is picked before confirming, to check that an unaffordable stake starts no room.
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Rooms\nwait 1\ntap Rooms/Create\ntap CreateRoom/Private\ntap CreateRoom/Games2\ntap CreateRoom/Time3\ntap CreateRoom/Standard\ntap CreateRoom/Stake6");
		Assert.Equal("SetBtn_On", Game.Show("CreateRoom/Games2"));
		Assert.Equal("SetBtn_Off", Game.Show("CreateRoom/Games1"));
		Assert.True(Game.Active("CreateRoom/Shop"));   // 300000 coins are more than the wallet
		Assert.Equal("300000", Game.Show("CreateRoom/Need/Coins300000"));

		Game.Run("tap CreateRoom/Confirm\nwait 0.5");
		Assert.Null(MultiplayerNetwork.instance.current);   // a stake the wallet cannot pay starts nothing
		Assert.True(Game.Active("CreateRoom/Shop"));

		Game.Run("tap CreateRoom/Stake1\ntap CreateRoom/Confirm\nwait 0.5");
		GameRoom room = MultiplayerNetwork.instance.current;
		// Private, 2 games, 3 s, standard: CreateRoom gets type 12, limit 3 and mode 0.
		Assert.Equal(new[] { 12, 3, 0 }, new[] { room.roomType, room.timeLimit, room.mode });
		// A private room is hosted by the client's pid with its dots removed, as ClientPid builds
		// it.
		Assert.Equal(int.Parse(GameServer.playerInfo.pid.Replace(".", "")), room.host);
		Assert.True(Game.Active("Table/WaitPlayers"));
		Assert.True(Game.Active("Table/Leave"));

		// The room starts empty but for the client, and bots fill it until Tag3 has a name.
		Assert.True(Until(() => Game.Show("Table/Tag3/Name") != null, 20));   // three bots came
		Assert.True(Until(() => Game.Lines("Table/Hand0", "/stand").Length >= 16, 30));
		Assert.False(Game.Active("Table/WaitPlayers"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LeavingWhileWaitingClosesTheRoom()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/CreateRoom\ntap CreateRoom/Confirm\nwait 0.5");
		GameRoom room = MultiplayerNetwork.instance.current;
		// The room is not seeded, so Close removes it from the list instead of resetting it.
		Game.Run("tap Table/Leave\nwait 3");
		Assert.True(Game.Active("Lobby"));
		Assert.Null(MultiplayerNetwork.instance.current);
		Assert.DoesNotContain(room, MultiplayerNetwork.instance.rooms);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void OnlineHandPlaysToTheScoringAndTheNextHand()
	{
		Join("Rooms", 0);
		Assert.True(Until(() => Me.discardTurn, 60));
		string tile = Game.Lines("Table/Hand0", "/stand")[0];
		string face = tile.Substring(tile.IndexOf(": ") + 2);
		int before = Game.Lines("Table/Discard", ": " + face).Length;
		// The tile's path is the part of its `show` line before ": ".
		Game.Run("tap " + tile.Substring(0, tile.IndexOf(": ")) + "\nwait 1.5");
		Assert.False(Me.discardTurn);
		Assert.Equal(before + 1, Game.Lines("Table/Discard", ": " + face).Length);

		Game.Run("tap Table/HUD/Auto");
		Assert.True(Game.Active("Table/AutoOff"));
		// Auto play can take many turns, so the wait allows up to 400 s.
		Assert.True(Until(() => Game.Active("Scoring"), 400));
		Game.Run("wait 3");
		Assert.NotEmpty(Game.Show("Scoring/Items"));
		Assert.True(Game.Active("Scoring/Next"));

		Game.Run("tap Scoring/Next\nwait 3");
		Assert.False(Game.Active("Scoring"));
		Assert.True(Until(() => Game.Lines("Table/Hand0", "/stand").Length >= 16, 20));
		Game.Run("tap Table/AutoOff");
		Assert.True(Game.Active("Table/AutoOn"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheTimerDiscardsForALatePlayer()
	{
		Join("Rooms", 0);
		Assert.True(Until(() => Me.discardTurn, 60));
		int before = Game.Lines("Table/Discard", "faceup").Length;
		// The timer discards for the player within the 10 s allowed.
		Assert.True(Until(() => !Me.discardTurn, 10));   // 8 s to play
		Game.Run("wait 1.5");
		Assert.Equal(before + 1, Game.Lines("Table/Discard", "faceup").Length);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ChatShowsABubbleThatFades()
	{
		Join("Rooms", 0);
		Assert.True(Until(() => Game.Active("Table/Emoji/Open"), 30));
		// A text chat and an emoji each show their own bubble and close the picker.
		Game.Run("tap Table/Emoji/Open\ntap Table/Emoji/Chat/T03\nwait 0.2");
		Assert.Equal("準備聽牌!", Game.Show("Table/Emoji/Say0"));
		Assert.False(Game.Active("Table/Emoji/Chat"));
		Game.Run("tap Table/Emoji/Open\ntap Table/Emoji/Chat/E05\nwait 0.2");
		Assert.Equal("Alto_Express_5", Game.Show("Table/Emoji/Emo0"));
		// Both bubbles are gone after 3 s.
		Game.Run("wait 3");
		Assert.False(Game.Active("Table/Emoji/Say0"));
		Assert.False(Game.Active("Table/Emoji/Emo0"));
		Assert.Empty(Engine.errors);
	}

	// a cheat room, the swap skipped, up to the player's first discard turn
	static void CheatRoomTurn()
	{
		Join("CheatRooms", 0);
		// Waits until the deal is done and the swap panel is open. Start then skips the swap.
		Assert.True(Until(() => Me.started && Game.Active("Table/GodMode"), 30));
		Game.Run("tap Table/GodMode/Start");
		Assert.True(Until(() => Game.Active("Table/CheatButton"), 120));
	}

	static string[] Faces()
	{
		// Sorted, so two calls can be compared by counting faces.
		return Game.Lines("Table/Hand0", "/stand").Select(l => l.Substring(l.IndexOf(": ") + 2)).OrderBy(f => f).ToArray();
	}

	[Fact]
	public void CheatItemSpendsOneAndSpiesAndOneNotOwnedCannotBeUsed()
	{
		CheatRoomTurn();
		Game.Run("tap Table/CheatButton");
		// The account's 3 SPY001 show as "03".
		Assert.Equal("03", Game.Show("Table/Cheat/SPY001/Qty"));

		Game.Run("tap Table/Cheat/SPY003");   // none owned
		Assert.Equal("qty0", Game.Show("Table/Cheat/Qty"));
		// The Use button is disabled while an item with 0 owned is picked.
		Assert.Contains("disabled: Table/Cheat/Use", Game.Run("tap Table/Cheat/Use\nwait 1"));
		Assert.True(Game.Active("Table/Cheat"));

		Assert.Empty(Game.Lines("Table/Hand1", "standL"));
		Game.Run("tap Table/Cheat/SPY001\ntap Table/Cheat/Use\nwait 1");
		// One used: 3 → 2.
		Assert.Equal(2, GameServer.ItemList["SPY001"].AsInt);
		Assert.False(Game.Active("Table/Cheat"));
		Assert.InRange(Game.Lines("Table/Hand1", "standL").Length, 1, 8);   // up to 8 of each opponent's tiles
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void DrawItemMakesTheNextDrawOfThatSuit()
	{
		CheatRoomTurn();
		// DR001 is spent now but only takes effect on the next draw, after the discard below.
		Game.Run("tap Table/CheatButton\ntap Table/Cheat/Draw\ntap Table/Cheat/DR001\ntap Table/Cheat/Use\nwait 1");
		Assert.Equal(1, GameServer.ItemList["DR001"].AsInt);
		Game.Run("tap Table/Hand0/stand[0]\nwait 1.5");
		string[] before = Faces();
		Assert.True(Until(() => Me.discardTurn, 60));
		// The drawn face is the one that now appears more often than before the discard.
		string face = Faces().GroupBy(f => f).First(g => g.Count() > before.Count(b => b == g.Key)).Key;   // the drawn one
		// Faces 0–8 are the characters suit, matching the numbering in MjAITests' Face.
		Assert.InRange(int.Parse(face.Substring(4)), 0, 8);   // characters
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TileSwapPaysGemsAndDoublesThePrice()
	{
		Join("CheatRooms", 0);
		Assert.True(Until(() => Me.started && Game.Active("Table/GodMode"), 30));   // dealt, flowers replaced
		string[] hand = Game.Lines("Table/Hand0", "/stand");
		Game.Run("tap Table/Hand0/stand[0]\ntap Table/Hand0/stand[1]");
		// Two tiles picked in the first round cost 2 gems, 1 each.
		Assert.Equal("2", Game.Show("Table/GodMode/Cost"));
		Game.Run("tap Table/GodMode/Change");
		Assert.Equal("2 gem", Game.Show("Confirm/Cost"));
		Game.Run("tap Confirm/OK\nwait 1");
		// 50 − 2 = 48 gems.
		Assert.Equal(48, (int)MjSave.instance.gem);
		Assert.Equal("48", Game.Show("Table/Gem"));
		Assert.NotEqual(hand.Take(2), Game.Lines("Table/Hand0", "/stand").Take(2));

		Game.Run("tap Table/Hand0/stand[3]");
		// A single tile in the second round costs 2: double the 1 per tile.
		Assert.Equal("2", Game.Show("Table/GodMode/Cost"));   // the second round costs double
		Game.Run("tap Table/GodMode/Start\nwait 1");
		Assert.False(Game.Active("Table/GodMode"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ADisconnectOffersTheGameBackAndRebuildsTheTable()
	{
		Join("Rooms", 0);
		Assert.True(Until(() => Game.Lines("Table/Discard", "faceup").Length >= 2, 60));
		// 60 s away is more than the 30 s timeout. The playing room is kept as unfinished, and the
		// disconnect callback returns the player to the lobby.
		Game.Run("focus off\nwait 60\nfocus on");   // longer than the server's timeout
		Assert.True(Game.Active("Lobby"));
		Assert.Equal("confirmResumeGame", Game.Show("Confirm/Text"));
		Assert.Empty(Game.Lines("Table/Discard", "faceup"));
		Assert.NotNull(MultiplayerNetwork.instance.unfinished);   // the server keeps the hand

		// OK resumes through JoinCreateRoom, which rebuilds the table from the kept room.
		Game.Run("tap Confirm/OK\nwait 3");
		Assert.False(Game.Active("Lobby"));
		Assert.True(Game.Lines("Table/Discard", "faceup").Length >= 2);
		Assert.True(Game.Lines("Table/Hand0", "/stand").Length >= 16);
		Assert.True(Until(() => Me.discardTurn || Game.Active("Scoring"), 60));   // the hand goes on
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AShortPauseReplaysWhatHappenedMeanwhile()
	{
		Join("Rooms", 0);
		Assert.True(Until(() => Game.Lines("Table/Discard", "faceup").Length >= 2, 60));
		int before = Game.Lines("Table/Discard", "faceup").Length;
		// 20 s is under the timeout, so events wait in the inbox and nothing is drawn meanwhile.
		Game.Run("focus off\nwait 20");
		int away = Game.Lines("Table/Discard", "faceup").Length;
		Game.Run("focus on\nwait 3");
		Assert.Equal(before, away);   // the app was paused
		// The queued events are delivered once focus returns.
		Assert.True(Game.Lines("Table/Discard", "faceup").Length > before);
		Assert.False(Game.Active("Confirm"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ADeclinedGameIsOfferedAgainAtTheNextLogin()
	{
		Join("Rooms", 0);
		Assert.True(Until(() => Game.Lines("Table/Discard", "faceup").Length >= 2, 60));
		// Cancel leaves the hand as unfinished on the connection.
		Game.Run("focus off\nwait 60\nfocus on\ntap Confirm/Cancel\nwait 1");
		Assert.True(Game.Active("Lobby"));
		// The same account logs in again, so Session keeps the hand and the login resumes it.
		Game.Run("tap Lobby/Buttons/Logout\ntap Confirm/OK\nwait 5");
		Assert.False(Game.Active("Lobby"));
		Assert.True(Game.Lines("Table/Discard", "faceup").Length >= 2);
		Assert.Null(MultiplayerNetwork.instance.unfinished);
		Assert.Empty(Engine.errors);
	}
}

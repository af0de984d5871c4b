using UnityEngine;
using Xunit;

// The start: the scene loads through the start code, logs in and shows the lobby; every panel opens with a tap.
public class StartTests
{
	[Fact]
	public void TheStartShowsTheLobbyAndEveryPanelOpensWithATap()
	{
		Game.Start();
		Assert.True(MjLogin.loggedIn);
		Assert.Equal(Game.playerName, Game.Show("Lobby/HUD/Name"));
		Assert.Equal("1", Game.Show("Lobby/HUD/Level"));
		Assert.Equal("30,250", Game.Show("Lobby/HUD/Coin"));   // 30,000 and the first day's check-in
		Assert.Equal("50", Game.Show("Lobby/HUD/Gem"));
		Assert.Equal("10", Game.Show("Lobby/HUD/Credit"));
		Assert.True(Game.Active("Checkin"));   // a new day
		Assert.Equal("tick", Game.Show("Checkin/Days/day[0]/Tick"));

		// Each tap replaces the open panel. Checkin comes last, so the next tap tests that its own
		// button closes it.
		string[] panels = { "Daily", "Profile", "Bank", "Invite", "Mail", "Mall", "Friends", "Guild",
			"MainHall", "Rooms", "CheatRooms", "CreateRoom", "Checkin" };
		foreach (string p in panels)
		{
			Game.Run("tap Lobby/Buttons/" + p + "\nwait 1");
			Assert.True(Game.Active(p), p);
		}
		Assert.False(Game.Active("CreateRoom"));   // one panel at a time
		Game.Run("tap Lobby/Buttons/Checkin");
		Assert.False(Game.Active("Checkin"));   // its button closes it again

		foreach (string tab in new[] { "Tables", "TileBacks", "Faces", "Titles" })
		{
			// The mall is opened again each round because the open tab replaced it.
			Game.Run("tap Lobby/Buttons/Mall\ntap Mall/Tabs/" + tab);
			Assert.True(Game.Active(tab), tab);
		}
		Game.Run("tap Titles/Close");
		Assert.False(Game.Active("Titles"));
		Assert.Empty(Engine.errors);
	}
}

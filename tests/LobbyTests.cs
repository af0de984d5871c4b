/*
 * Plays the launch and lobby screens through Game.Start and Game.Run, then checks both what the
 * scene shows and the server-side account in GameServer.account. Days and hours are moved forward
 * with GameServer.timeOffsetSeconds, which each test puts back to 0 in a finally block. A test
 * logs out and in again with Relogin to see what a new session shows. Every test ends by asserting
 * that Engine.errors stayed empty.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using ZallaDexAds;
using ZallaDexLogin;
using ZalladexConnection;

// Launch and lobby, daily check-in, daily missions, profile, bank, invite and share, log out,
// played from the start with the player's commands.
public class LobbyTests
{
	/// <summary>
	/// Reads the sprite name straight from the UISprite component, for objects whose `show` line
	/// does not give it.
	/// </summary>
	static string Sprite(string path)
	{
		return Engine.Find(path).GetComponent<UISprite>().spriteName;
	}

	// seconds of the last come-back notification ("title|message|seconds")
	static int Notified()
	{
		// The latest scheduled entry is the one that counts, because each bank change schedules a
		// new notice.
		string[] parts = SA_Singleton<UM_NotificationController>.Instance.scheduled.Last().Split('|');
		Assert.Equal("gameName|comeBack", parts[0] + "|" + parts[1]);
		return int.Parse(parts[2]);
	}

	/// <summary>
	/// Logs out, confirms, and waits a second so the new login and the lobby are built before the
	/// next command.
	/// </summary>
	const string Relogin = "tap Lobby/Buttons/Logout\ntap Confirm/OK\nwait 1";

	/// <summary>
	/// A launch with a new account sets the ads key, schedules exactly one come-back notice, and
	/// shows face 0 as FaceImage01.
	/// </summary>
	[Fact]
	public void LaunchInitialisesAdsAndSchedulesTheComeBackNoticeForAFullBank()
	{
		// Cleared first, so the assert below can only pass if the launch itself set the key.
		AdsController.appKey = null;
		Game.Start();
		Assert.Equal("YOUR_ADS_APP_KEY", AdsController.appKey);
		// 3 hours is 10800 s, and the lower bound of 10790 allows a few seconds of game time
		// between scheduling and reading.
		Assert.InRange(Notified(), 10790, 10800);   // the new bank is half full: 3 of its 6 hours left
		Assert.Single(SA_Singleton<UM_NotificationController>.Instance.scheduled);
		Assert.Equal("FaceImage01", Sprite("Lobby/HUD/Face"));
		Assert.Equal(0, MjGameControl.instance.pictureID);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Priority at launch is check-in first, then an unread mail, and only then the unfinished
	/// online hand.
	/// </summary>
	[Fact]
	public void LaunchOpensCheckinElseAnUnreadMailElseOffersTheUnfinishedGame()
	{
		Game.Start();
		Assert.True(Game.Active("Checkin"));
		Game.Run("tap Checkin/Close\nwait 1\n" + Relogin);   // the same day, no mail, no game
		Assert.False(Game.Active("Checkin"));
		Assert.False(Game.Active("Mail"));
		Assert.True(Game.Active("Lobby"));

		// the app ends in an online hand, and an unread mail waits: at the next start the mail wins
		Game.Run("tap Lobby/Buttons/Rooms\nwait 1\ntap Rooms/List/Room(Clone)[0]\nwait 10");
		// Room.playing is true after 10 s in room 101, which is why Disconnect below keeps the
		// room as the unfinished hand instead of closing it.
		GameRoom room = MultiplayerNetwork.instance.current;
		Assert.True(room.playing);
		MultiplayerNetwork.instance.Disconnect();
		GameServer.account.mail.Add(new MailItem { id = 1, from = "AhLong", msg = "hi" });
		// The same player name means the same account, so the connection's Session check keeps the
		// unfinished hand.
		MjStart.Load(Game.playerName);
		Game.Run("wait 1");
		Assert.True(Game.Active("Mail"));
		Assert.True(Game.Active("Lobby"));
		Assert.NotNull(MultiplayerNetwork.instance.unfinished);

		// With the mail read, nothing outranks the unfinished hand, and JoinCreateRoom resumes it
		// about 0.4 s after its reply.
		GameServer.account.mail[0].isRead = true;
		MjStart.Load(Game.playerName);
		Game.Run("wait 3");
		Assert.False(Game.Active("Mail"));
		Assert.False(Game.Active("Lobby"));   // back at the table
		Assert.Null(MultiplayerNetwork.instance.unfinished);
		// The resumed table is the very GameRoom object that was left, not a new room.
		Assert.Same(room, MultiplayerNetwork.instance.current);
		Assert.True(Game.Lines("Table/Hand0", "/stand").Length >= 16);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// A new account starts on check-in day 1. Collecting 250 coins takes the 30000 opening balance
	/// to 30250.
	/// </summary>
	[Fact]
	public void CheckinCollectsEachDaysRewardOnceAndClosingGoesOnWithTheMail()
	{
		Game.Start();
		Assert.Equal("earn 250 coin", TextEffect.lastNotice);
		Assert.Equal(30250, MjSave.instance.coin);
		Assert.Equal("x250", Game.Show("Checkin/Days/day[0]/Qty"));
		Assert.Equal("gold1", Game.Show("Checkin/Days/day[0]/Item"));
		Assert.Equal(28, Game.Lines("Checkin/Days", "/Item: ").Length);

		int sounds = MasterAudio.played.Count;
		// Neither tapping a later day nor tapping today again pays anything or plays a sound.
		Game.Run("tap Checkin/Days/day[1]\nwait 1\ntap Checkin/Days/day[0]\nwait 1");   // another day, today again
		Assert.Equal(sounds, MasterAudio.played.Count);
		Assert.Equal(30250, MjSave.instance.coin);
		Assert.Equal(1, GameServer.account.checkinRow);

		// The finally block puts the clock back even if an assert fails, so later tests run on
		// real time.
		try
		{
			for (int d = 1; d < 5; d++)   // days 2-5: coins, credit, coins, an item
			{
				// 86400 s is one day, so each relogin opens the next day's check-in.
				GameServer.timeOffsetSeconds += 86400;
				if (d == 4) GameServer.account.mail.Add(new MailItem { id = 1, from = "AhLong", msg = "hi" });
				Game.Run(Relogin);
				Assert.True(Game.Active("Checkin"));
			}
		}
		finally { GameServer.timeOffsetSeconds = 0; }
		// Days 2 and 4 paid coins, together 700: 30250 + 700 = 30950.
		Assert.Equal(30950, MjSave.instance.coin);
		Assert.Equal(30, (int)MjSave.instance.credit);
		Assert.Equal("30", Game.Show("Lobby/HUD/Credit"));
		Assert.Equal(4, GameServer.account.Item("SPY001"));
		Assert.Equal("earn [0000D4]SPY001", TextEffect.lastNotice);
		Assert.Equal("tick", Game.Show("Checkin/Days/day[4]/Tick"));
		// Day 6 has not come yet, so it has no tick.
		Assert.Null(Game.Show("Checkin/Days/day[5]/Tick"));
		Assert.False(Game.Active("Mail"));

		// The mail added on day 5 waits behind the check-in and opens only when check-in closes.
		Game.Run("tap Checkin/Close\nwait 1");
		Assert.True(Game.Active("Mail"));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Mission D001 is still 0/1, while D005, checking in today, is already done and can be
	/// collected.
	/// </summary>
	[Fact]
	public void DailyMissionShowsProgressAndCollectsOnce()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Daily\nwait 1");
		Assert.Equal("D001", Game.Show("Daily/List/Mission/Text"));
		Assert.Equal("0/1", Game.Show("Daily/List/Mission/Collect/Label"));
		Assert.Equal("D005", Game.Show("Daily/List/Mission(Clone)[3]/Text"));   // the check-in today
		Assert.Equal("x300", Game.Show("Daily/List/Mission(Clone)[3]/Reward/Qty"));
		Assert.Equal("collect", Game.Show("Daily/List/Mission(Clone)[3]/Collect/Label"));
		// The tap is refused while the mission is unfinished.
		Assert.Contains("disabled", Game.Run("tap Daily/List/Mission/Collect"));

		Game.Run("tap Daily/List/Mission(Clone)[3]/Collect\nwait 1");
		// 30250 + 300 from D005. The local save and the account must agree.
		Assert.Equal(30550, MjSave.instance.coin);
		Assert.Equal(30550, GameServer.account.coin);
		Assert.Equal("earn 300 coin", TextEffect.lastNotice);
		Assert.Equal("tick", Game.Show("Daily/List/Mission(Clone)[3]/Reward/Tick"));
		Assert.Equal("collected", Game.Show("Daily/List/Mission(Clone)[3]/Collect/Label"));

		// Reopening the list and tapping again must not pay twice.
		Game.Run("tap Daily/Close\ntap Lobby/Buttons/Daily\ntap Daily/List/Mission(Clone)[3]/Collect\nwait 1");
		Assert.Equal("collected", Game.Show("Daily/List/Mission(Clone)[3]/Collect/Label"));
		Assert.Equal(30550, GameServer.account.coin);

		Game.Run("tap Daily/Close");
		GameServer.Daily = GameServer.Daily.Take(2).ToArray();   // the server's list is shorter now
		Game.Run("tap Lobby/Buttons/Daily");
		// Only the first clone is active, so rows left over from the longer list are hidden.
		Assert.True(Game.Active("Daily/List/Mission(Clone)[0]") && !Game.Active("Daily/List/Mission(Clone)[1]"));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Stats are seeded straight on the account, then a relogin makes the profile read them.
	/// </summary>
	[Fact]
	public void ProfileShowsTheStatsAndFaceAndFacebookBindingPaysOnce()
	{
		Game.Start();
		Account a = GameServer.account;
		a.level = 2; a.xp = 40; a.topCoin = 45000; a.topPoint = 12; a.win = 3;
		PlayerPrefs.SetInt("foc", 1);   // a face chosen in the face tab
		PlayerPrefs.SetInt("faceimage", 4);
		Game.Run("tap Checkin/Close\nwait 1\n" + Relogin + "\ntap Lobby/Buttons/Profile");
		// Each "\\n" is a literal backslash-n in the shown text. xp reads 40 of the 200 that level
		// 2 needs.
		Assert.Equal("playerName\\n   " + Game.playerName + "\\nplayerLvl\\n   2\\nxp\\n   40/200\\ntopCoin\\n   45,000"
			+ "\\ntopPoint\\n   12\\nwinCount\\n   3", Game.Show("Profile/Stats"));
		// Saved face index 4 shows as FaceImage05, just as index 0 showed FaceImage01 at launch.
		Assert.Equal("FaceImage05", Game.Show("Profile/Face/Image"));
		Assert.Equal("FaceImage05", Game.Show("Lobby/HUD/Face"));

		// The Facebook binding pays 1000 coins: 30250 + 1000 = 31250.
		Game.Run("tap Profile/BindFB\nwait 1");
		Assert.False(Game.Active("Profile/BindFB"));
		Assert.Equal(31250, MjSave.instance.coin);
		Assert.Equal(31250, a.coin);
		Assert.Equal("31,250", Game.Show("Lobby/HUD/Coin"));
		Assert.NotEqual("", a.fbID);

		// After a relogin the binding is still on the account, so the button stays hidden.
		Game.Run("tap Profile/Close\n" + Relogin + "\ntap Lobby/Buttons/Profile");
		Assert.False(Game.Active("Profile/BindFB"));   // not offered again
		// The Google binding sets googleID but leaves the coins at 31250.
		Game.Run("tap Profile/BindG\nwait 1");
		Assert.False(Game.Active("Profile/BindG"));
		Assert.NotEqual("", a.googleID);
		Assert.Equal(31250, a.coin);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// The level 1 bank makes 20 coins every 36 minutes and is full after 6 hours.
	/// </summary>
	[Fact]
	public void BankCollectsByTimeAndUpgradesWhenAffordable()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Bank");
		Assert.Equal("Lv1", Game.Show("Bank/Level"));
		Assert.Equal("PIC21104", Game.Show("Bank/Coins/coin[4]"));   // 3 of 6 hours: 5 of 10 coins
		Assert.Equal("PIC21103", Game.Show("Bank/Coins/coin[5]"));
		Assert.Equal("prodRate\\n20\\nprodRateNext\\n30", Game.Show("Bank/Rate"));
		// One second has already passed since the bank opened, which is why the timer shows
		// 2:59:59.
		Assert.Equal("2:59:59", Game.Show("Bank/Timer"));
		Game.Run("wait 60");
		Assert.Equal("2:58:59", Game.Show("Bank/Timer"));
		// 60 s of waiting plus 3540 s of offset makes one more hour, so the bank has been filling
		// for 4 hours.
		GameServer.timeOffsetSeconds += 3540;
		try { Game.Run("tap Bank/Collect\nwait 1"); }
		finally { GameServer.timeOffsetSeconds = 0; }
		// 4 h is 240 min, and 240 / 36 × 20 = 133.3, which pays 133.
		Assert.Equal(30250 + 133, MjSave.instance.coin);   // 20 coins every 36 minutes
		Assert.Equal(30250 + 133, GameServer.account.coin);
		Assert.Equal("getCoin133", TextEffect.lastNotice);
		Assert.Equal("PIC21103", Game.Show("Bank/Coins/coin[0]"));
		// The emptied bank needs the full 6 hours, 21600 s, to fill again.
		Assert.InRange(Notified(), 21590, 21600);

		Game.Run("tap Bank/Upgrade");
		Assert.Equal("21202", Game.Show("Confirm/Text"));
		Assert.Equal("300 coin", Game.Show("Confirm/Cost"));
		// Cancelling the confirm must leave the rank at 1.
		Game.Run("tap Confirm/Cancel\nwait 1");
		Assert.Equal(1, GameServer.account.bank.rank);
		Game.Run("tap Bank/Upgrade\ntap Confirm/OK\nwait 1");
		Assert.Equal("Lv2", Game.Show("Bank/Level"));
		Assert.Equal("prodRate\\n30\\nprodRateNext\\n40", Game.Show("Bank/Rate"));
		Assert.Equal(2, GameServer.account.bank.rank);
		// 30383 − 300 for the upgrade = 30083.
		Assert.Equal(30083, MjSave.instance.coin);
		Assert.Equal(30083, GameServer.account.coin);

		// Both the save and the account are lowered, so the check cannot pass on one of them
		// alone.
		MjSave.instance.coin = GameServer.account.coin = 300;   // the next costs 400
		Game.Run("tap Bank/Upgrade\ntap Confirm/OK\nwait 1");
		Assert.Equal("cannotAfford", TextEffect.lastNotice);
		Assert.Equal("Lv2", Game.Show("Bank/Level"));
		Assert.Equal(2, GameServer.account.bank.rank);
		Assert.Equal(300, GameServer.account.coin);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Invite pays for each bot that is not yet a friend, and a second tap finds nobody left.
	/// </summary>
	[Fact]
	public void InvitePaysPerFriendInvitedAndShareSendsTheRecords()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Invite\ntap Invite/Invite\nwait 1");
		Assert.Equal(6, GameServer.account.invited.Count);   // the bots not yet friends
		// 6 invited × 1000 coins = 6000: 30250 + 6000 = 36250.
		Assert.Equal(36250, MjSave.instance.coin);
		Assert.Equal(36250, GameServer.account.coin);
		Assert.Equal("getCoin6,000", TextEffect.lastNotice);
		Game.Run("tap Invite/Invite\nwait 1");   // nobody left to invite
		Assert.Equal(36250, GameServer.account.coin);

		Game.Run("tap Invite/Share");
		// Only the first three '|' fields are compared: the title, the caption and the player's
		// records.
		Assert.Equal("shareTitle|shareCaption|playerLvl1,topCoin30,000,topPoint0", string.Join("|", GameServer.account.shares.Single().Split('|').Take(3)));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Logging out asks first, wipes the local save, and logs back in with the account's own
	/// values.
	/// </summary>
	[Fact]
	public void LogoutConfirmsClearsTheSaveAndLogsInAgain()
	{
		Game.Start();
		// A saved key, set so the test can check that the logout removes it.
		PlayerPrefs.SetString("log", "1");
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Logout");
		// confirmLogout2 is the text for an account with no binding. After BindG, confirmLogout is
		// shown instead.
		Assert.Equal("confirmLogout2", Game.Show("Confirm/Text"));
		MjHUD hud = MjHUD.instance;
		Game.Run("tap Confirm/Cancel\nwait 1");
		// Cancelling keeps the same HUD instance, so nothing was reloaded.
		Assert.Same(hud, MjHUD.instance);

		MjSave.instance.coin = 5;   // only in the save: the login brings the account's back
		MjSave.instance.coinUp = "ITC00";
		Game.Run(Relogin);
		// The login built a new HUD, and the coin value comes from the account, not from the local
		// 5.
		Assert.NotSame(hud, MjHUD.instance);
		Assert.False(PlayerPrefs.HasKey("log"));
		Assert.Null(MjSave.instance.coinUp);
		Assert.Equal(30250, MjSave.instance.coin);
		Assert.Equal("30,250", Game.Show("Lobby/HUD/Coin"));
		Assert.Equal(Game.playerName, Game.Show("Lobby/HUD/Name"));

		Game.Run("tap Lobby/Buttons/Profile\ntap Profile/BindG\nwait 1\ntap Lobby/Buttons/Logout");
		Assert.Equal("confirmLogout", Game.Show("Confirm/Text"));   // a bound account
		Assert.Empty(Engine.errors);
	}
}

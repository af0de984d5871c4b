using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// Stage select, a hand against the AI, scoring, checking the winner's hand, and the rules they rest on.
// The wall is shuffled by System.Random, so a played hand may end in any way: the tests check what holds for every end.
public class TableTests
{
	const double NewCoins = 30250, Entry = 900;	// a new account after its check-in; stage 9 (tai 300, base 900) is Stage[0]

	static MjGameControl Table { get { return MjGameControl.instance; } }
	/// <summary>
	/// Parses labels such as "+4,500"; an empty label counts as zero.
	/// </summary>
	static double Coins(string label) { return string.IsNullOrEmpty(label) ? 0 : double.Parse(label.Replace(",", "")); }

	/// <summary>
	/// Polls in 0.1-second steps, at most 300 times, so a state that is never reached ends in the
	/// caller's asserts instead of a hang.
	/// </summary>
	static void Until(Func<bool> done, string taps = "")
	{
		for (int i = 0; i < 300 && !done(); i++)
			Game.Run(taps + "wait 0.1");
	}

	static void StartStage(string stage = "Stage[0]")
	{
		// The long wait covers the opening and the deal.
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/MainHall\ntap MainHall/" + stage + "\nwait 12");
	}

	// taps for the player as a user would: any win offered, else cancel a claim, else discard the first tile
	static void PlayHand()
	{
		// Taps that do not apply at the moment change nothing. The loop runs at most 400 rounds of
		// 2 seconds.
		for (int i = 0; i < 400 && !Game.Active("Scoring"); i++)
			Game.Run("tap Table/Meld/win\ntap Table/Meld/selfWin\ntap Table/Meld/cancel\ntap Table/Hand0/stand[0]\nwait 2");
		// Lets the scoring screen finish so its buttons are shown.
		Game.Run("wait 15");
		Assert.True(Game.Active("Scoring/Quit"));
	}

	// plays hands until another player wins (the check button shows)
	static void PlayUntilAnotherWins()
	{
		StartStage();
		PlayHand();
		// The shuffle decides who wins, so up to twelve hands are tried.
		for (int i = 0; i < 12 && !Game.Active("Scoring/Check"); i++)
		{
			Game.Run("tap Scoring/Next");
			PlayHand();
		}
		Assert.True(Game.Active("Scoring/Check"));
	}

	[Fact]
	public void StageSelectPaysEntryAndStartsTheGame()
	{
		Game.Start();
		int xp = GameServer.account.xp, walletXp = MjSave.instance.xp;
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/MainHall");
		Assert.Equal("300", Game.Show("MainHall/Stage[0]/Tai"));
		Assert.Equal("900", Game.Show("MainHall/Stage[0]/Base"));
		Assert.Equal("PICCmn08i", Game.Show("MainHall/Stage[0]/Word/w2"));	// "9"
		Assert.Equal("40,000", Game.Show("MainHall/Stage[2]/NeedCoin"));
		foreach (Ranking r in GameServer.readLeaderboard("playerLvl"))
			r.nick = Game.playerName;	// no other player on the board: the AI players get made-up names
		Game.Run("tap MainHall/Stage[0]\nwait 1");
		Assert.StartsWith("MjPlayer", MjGameControl.playerNames[1]);
		// 30,250 − 900 = 29,350, and the entry adds 40 xp in both copies.
		Assert.Equal(NewCoins - Entry, MjSave.instance.coin);
		Assert.Equal(NewCoins - Entry, GameServer.account.coin);
		Assert.Equal(xp + 40, GameServer.account.xp);
		Assert.Equal(walletXp + 40, (int)MjSave.instance.xp);
		Assert.True(Game.Active("Table") && !Game.Active("MainHall") && !Game.Active("Lobby/HUD"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LockedStageDoesNothing()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/MainHall\ntap MainHall/Stage[2]\nwait 1");
		Assert.Equal(Color.grey, Engine.Find("MainHall/Stage[2]").GetComponent<UISprite>().color);
		Assert.Equal(NewCoins, MjSave.instance.coin);
		Assert.True(Game.Active("MainHall") && !Game.Active("Table"));
	}

	[Fact]
	public void HandAgainstTheAIIsDealtAndPlayedToItsEnd()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/MainHall\ntap MainHall/Stage[0]\nwait 3");
		Assert.Equal(MjSave.instance.playerName, Game.Show("Table/Tag0/Name"));
		for (int seat = 1; seat < 4; seat++)	// the AI players carry names from the leaderboard
			Assert.Contains(GameServer.BotPlayers, b => b.nick.Split('|')[0] == Game.Show("Table/Tag" + seat + "/Name"));
		Assert.True(Game.Active("Table/Banner"));
		Until(() => Table.players.All(h => h.started));
		foreach (MjHand hand in Table.players)	// dealt: 16 tiles, the dealer 17, flowers replaced
		{
			// The dealer seat (east) holds 17 tiles, the others 16.
			Assert.Equal(hand.seat == MjGameControl.east ? 17 : 16, hand.Hand.Count(t => t != 0));
			Assert.DoesNotContain(hand.Hand, t => t.isFlower);
		}
		Assert.Equal("standLR01", Game.Show("Table/Hand1/standL[0]/back"));	// the right seat's concealed tiles show the default back
		// 30,250 − 900 after the entry fee.
		Assert.Equal("29,350", Game.Show("Table/HUD/Coins"));
		UILabel tilesLeft = Engine.Find("Table/TilesLeft").GetComponent<UILabel>();
		int left = int.Parse(tilesLeft.text);
		MjHand me = Table.players[0];
		// Claims offered by others are cancelled until the player must discard.
		Until(() => me.discardTurn, "tap Table/Meld/cancel\n");
		int count = me.Hand.Count(t => t != 0);
		string face = Game.Show("Table/Hand0/stand[0]");
		Game.Run("tap Table/Hand0/stand[0]");
		// The sprite shown on stand[0] is the tile that was thrown.
		Assert.Equal(face, "tile" + MjDiscard.LastTile.face);
		Game.Run("wait 1");
		Assert.Equal(count - 1, me.Hand.Count(t => t != 0));
		PlayHand();
		Assert.True(int.Parse(tilesLeft.text) < left);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TapOutOfTurnDoesNothing()
	{
		Game.Start();
		StartStage();
		MjHand me = Table.players[0];
		// Waits for a moment after the deal when the player neither discards nor melds. Tapping
		// stand[0] meanwhile keeps the hand moving.
		Until(() => me.started && !me.discardTurn && !Table.melding, "tap Table/Meld/cancel\ntap Table/Hand0/stand[0]\n");
		List<MjTile> before = me.Hand.Where(t => t != 0).ToList();
		Game.Run("tap Table/Hand0/stand[0]\ntap Table/Hand0/stand[1]");
		Assert.All(before, t => Assert.Contains(t, me.Hand));
	}

	// the player's coin change on the scoring screen
	static double PlayersChange()
	{
		// The tags start at the winner, so the player's tag is found by name.
		int tag = Enumerable.Range(0, 4).First(i => Game.Show("Scoring/Tag" + i + "/Name") == MjSave.instance.playerName);
		return Coins(Game.Show("Scoring/Tag" + tag + "/Coins"));
	}

	[Fact]
	public void ScoringPaysTheWalletAndNextOrQuitFollow()
	{
		Game.Start();
		StartStage();
		double wallet = NewCoins - Entry;
		int hands = 1;
		PlayHand();
		// Hands with no change for the player are skipped; hands counts every hand played.
		for (; hands < 12 && PlayersChange() == 0; hands++)	// until a hand the player wins or pays for
		{
			Game.Run("tap Scoring/Next");
			PlayHand();
		}
		Assert.NotEqual("", Game.Show("Scoring/Items"));
		wallet += PlayersChange();
		Assert.NotEqual(NewCoins - Entry, wallet);
		Assert.Equal(wallet, MjSave.instance.coin);
		Assert.Equal(wallet, GameServer.account.coin);
		Assert.Equal(hands, GameServer.account.played);
		Game.Run("tap Scoring/Next\nwait 12");
		Assert.True(!Game.Active("Scoring") && Game.Active("Table/Hand0/stand"));
		PlayHand();
		Game.Run("tap Scoring/Quit");
		Assert.True(Game.Active("Lobby/HUD") && !Game.Active("Table") && !Game.Active("Scoring"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void NextWithTooFewCoinsShowsTheNotice()
	{
		Game.Start();
		StartStage();
		PlayHand();
		// Only the local save's wallet is lowered, and that alone brings the notice.
		MjSave.instance.coin = 1000;
		Game.Run("tap Scoring/Next");
		Assert.Equal("cannotAfford", Game.Show("Toast/Text"));
		Assert.True(Game.Active("Scoring") && !Game.Active("Table/Hand0"));
	}

	[Fact]
	public void CheckShowsFalseWhenTheWinnerReallyWon()
	{
		Game.Start();
		PlayUntilAnotherWins();
		Game.Run("tap Scoring/Check\nwait 1");
		Assert.True(Game.Active("Scoring/CheckResult/False") && !Game.Active("Scoring/CheckResult/True") && !Game.Active("Scoring/Check"));
		Assert.Equal(0, MjSave.instance.checkVail);
		Assert.Equal(0, GameServer.account.checkVail);
	}

	[Fact]
	public void CheckPaysWhenNoHandWins()
	{
		Game.Start();
		PlayUntilAnotherWins();
		// Only the other seats are checked, and their winning hand loses its last tile.
		foreach (MjHand hand in Table.players.Skip(1).Where(h => h.checkValidWin()))
			hand.Hand[16] = 0;	// the winner's hand without its winning tile: a false win
		Game.Run("tap Scoring/Check\nwait 1");
		Assert.True(Game.Active("Scoring/CheckResult/True") && !Game.Active("Scoring/CheckResult/False") && !Game.Active("Scoring/Check"));
		Assert.Equal(1, MjSave.instance.checkVail);
		Assert.Equal(1, GameServer.account.checkVail);
	}

	[Fact]
	public void NextMatchMovesTheDealerOnlyWhenTheDealerDidNotWin()
	{
		Game.Start();
		StartStage();
		// Seat 1 deals. The chain counts the hands the dealer keeps and resets when the deal moves
		// on.
		MjGameControl.east = 1;
		MjGameControl.chain = 0;
		Next(0);	// wind 0: the dealer wins
		Assert.Equal(1, MjGameControl.east);
		Assert.Equal(1, (int)MjGameControl.chain);
		Next(-1);	// no winner
		Assert.Equal(1, MjGameControl.east);
		Assert.Equal(2, (int)MjGameControl.chain);
		Next(2);	// another seat wins
		Assert.Equal(2, MjGameControl.east);
		Assert.Equal(0, (int)MjGameControl.chain);
	}

	static void Next(int winnerWind)
	{
		Table.endGame(winnerWind);
		Table.StopAllCoroutines();	// no scoring screen: straight to the next hand
		Table.NextMatch();
	}

	// --- MjScoring.Setup: the coin change of each seat, in the wallet and on the name tags (tags start at the winner) ---

	static string[] Score(int winner, int loser, int east, int chain, int points, bool plus = false)
	{
		MainHall.activeStage = 8;	// tai 300, base 900
		MainHall.extraStage = -1;
		MainHall.MjPlus = plus;
		MjGameControl.coinUp = null;
		MjGameControl.east = east;
		MjGameControl.chain = chain;
		// The plus rules take eight point words and the standard rules six; only the first word is
		// set here.
		Table.scoring.Setup(winner, loser, east, chain, plus ? new int[] { points, 0, 0, 0, 0, 0, 0, 0 } : new int[] { points, 0, 0, 0, 0, 0 });
		// Gives the scoring screen time to write the tags.
		Game.Run("wait 10");
		return Enumerable.Range(0, 4).Select(i => Game.Show("Scoring/Tag" + i + "/Coins")).ToArray();
	}

	[Fact]
	public void ScoringSelfDrawnWinEachOfThreePays()
	{
		Game.Start();
		string[] tags = Score(0, -1, 2, 1, 1 << 19);	// self-drawn (1 tai): (300 + 900) from each, the dealer 3 × 300 more for a chain of 1
		// Each of the three pays 300 + 900 = 1,200, and the dealer pays 900 more (2,100), so the
		// winner gets 4,500.
		Assert.Equal(new[] { "+4,500", "-1,200", "-2,100", "-1,200" }, tags);
		Assert.Equal(NewCoins + 4500, MjSave.instance.coin);
		Assert.Equal(NewCoins + 4500, GameServer.account.coin);
		Assert.Equal(1, GameServer.account.win);
	}

	[Fact]
	public void ScoringWinOnThePlayersDiscard()
	{
		Game.Start();
		string[] tags = Score(3, 0, 1, 0, 1 << 20);	// concealed (1 tai), the player threw the tile
		// 900 + 300 = 1,200 comes from the thrower only; the others pay nothing and no win is
		// counted.
		Assert.Equal(new[] { "+1,200", "-1,200", "0", "0" }, tags);
		Assert.Equal(NewCoins - 1200, MjSave.instance.coin);
		Assert.Equal(NewCoins - 1200, GameServer.account.coin);
		Assert.Equal(0, GameServer.account.win);
		Assert.Equal(0, (int)MjSave.instance.win);
	}

	[Fact]
	public void ScoringPlusAllPongsWithoutFiveTripletsPaysNothingForIt()
	{
		Game.Start();
		string[] tags = Score(0, 1, 2, 0, 1 << 14, true);	// 碰碰胡 flagged, but the winner's hand holds no triplet
		Assert.Equal("屁胡", Game.Show("Scoring/Items"));
		// Only the base of 900 is paid.
		Assert.Equal(new[] { "+900", "-900", "0", "0" }, tags);
		Assert.Equal(NewCoins + 900, MjSave.instance.coin);
		Assert.Equal(NewCoins + 900, GameServer.account.coin);
	}

	[Fact]
	public void ScoringDealerChainBonus()
	{
		Game.Start();
		string[] tags = Score(0, 1, 0, 2, 1 << 20);	// the dealer on a chain of 2: 1 + 1 + 2 × 2 tai
		Assert.Equal(@"RESULT01\nRESULT02\nRESULT04\nRESULT05", Game.Show("Scoring/Items"));
		Assert.Equal(@"１台\n２台\n２台\n１台", Game.Show("Scoring/Scores"));
		// Six tai: 900 + 6 × 300 = 2,700, paid by the thrower alone.
		Assert.Equal(new[] { "+2,700", "-2,700", "0", "0" }, tags);
		Assert.Equal(NewCoins + 2700, MjSave.instance.coin);
	}

	// --- MjHand.GetPoints: seat 0 dealt as the online table deals it (wind 0 draws the 17th tile), laid out by SyncHand ---

	// "1m".."9m", "1s".."9s", "1p".."9p", E S W N r g w; f1..f8 the flowers (ids 137..144)
	static List<MjTile> Tiles(string s)
	{
		// Four copies per face, with ids from face × 4 + 1. used gives repeated faces distinct
		// ids: the first "5s" is face 13, id 53. Flowers add their digit to 136.
		int[] used = new int[34];
		List<MjTile> list = new List<MjTile>();
		foreach (string t in s.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			if (t[0] == 'f') { list.Add((MjTile)(136 + t[1] - '0')); continue; }
			int f = t.Length == 1 ? 27 + "ESWNrgw".IndexOf(t[0]) : "msp".IndexOf(t[1]) * 9 + t[0] - '1';
			list.Add((MjTile)(f * 4 + 1 + used[f]++));
		}
		return list;
	}

	// the last tile is the winning one: drawn when wind is 0, else taken from a discard
	static int[] Points(int wind, string melds, string concealed, string flowers = "")
	{
		MjHand h = Table.players[0];
		h.Clear();
		JSONArray deal = new JSONArray();
		// A placeholder 17-tile deal (ids 1, 5, … 65) only seats the hand; SyncHand then replaces
		// it.
		for (int i = 0; i < 17; i++) deal.Add(new JSONData(i * 4 + 1));
		h.StartingHand(deal);
		h.SetWind(wind);
		h.BeginSilent();
		List<MjTile> tiles = Tiles(melds + " " + concealed);
		// The first 16 tiles go in, and the meld count marks how many of them lead as melds.
		h.SyncHand(tiles.Take(16).ToList(), Tiles(flowers), new List<MjTile>(), new List<bool>(), Tiles(melds).Count);
		h.Hand[16] = tiles[16];
		int[] points = h.GetPoints();
		if (wind != 0) h.Hand[16] = 0;	// the discard was laid in without a sprite of its own
		return points;
	}

	static bool Bit(int value, int bit) { return GoUtil.HasBit(value, bit); }

	/// <summary>
	/// Five runs and a pair of 9p, with a 9p last as the winning tile.
	/// </summary>
	const string Concealed = "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 2s 3s 4s 5s 6s 9p 9p";

	[Fact]
	public void GetPointsSelfDrawnAndDiscardWins()
	{
		Game.Start();
		int[] self = Points(0, "", Concealed);
		Assert.True(Bit(self[0], 19) && Bit(self[0], 20) && Bit(self[0], 21));	// self-drawn, concealed, both
		int[] discard = Points(1, "", Concealed);
		Assert.True(Bit(discard[0], 20));
		Assert.False(Bit(discard[0], 19) || Bit(discard[0], 21));
	}

	[Fact]
	public void GetPointsSeatFlowers()
	{
		Game.Start();
		int[] r = Points(1, "", Concealed, "f1 f2 f6");	// wind 1 (south): f2 and f6 are its own
		Assert.True(Bit(r[0], 10) && Bit(r[0], 14));
		Assert.False(Bit(r[0], 9) || Bit(r[0], 13));
		r = Points(1, "", Concealed, "f1 f2 f3 f4");	// a whole set of four
		Assert.True(Bit(r[1], 2));
		// A whole set of four scores on its own and no longer counts as the seat flower.
		Assert.False(Bit(r[0], 10));
	}

	[Fact]
	public void GetPointsAllPongsOnlyWithNoChowMelded()
	{
		Game.Start();
		string rest = "2m 2m 2m 5s 5s 5s 7p 7p 7p 8s 8s 8s 9p 9p";
		// A melded pong keeps all-pongs; a melded chow rules it out.
		Assert.True(Bit(Points(1, "1m 1m 1m", rest)[2], 2));
		Assert.False(Bit(Points(1, "1m 2m 3m", rest)[2], 2));
	}

	// --- god mode 2 (no entry in the game's scripts): the start-hand skill, then tile picking at the deal ---

	[Fact]
	public void GodModeStartHandAndTilePicking()
	{
		Game.Start();
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/MainHall");
		MainHall.godMode = 2;	// as the missing entry would set it and start the table
		MainHall.activeStage = 0;
		MainHall.extraStage = -1;
		OpenPanelButton.Open(null);
		MjHUD.instance.SetActive(false);
		Table.StartGame();
		Game.Run("wait 7");
		Assert.True(Game.Active("Table/StartHand"));
		Game.Run("tap Table/StartHand/SH001");
		Assert.Equal("qty2", Game.Show("Table/StartHand/Qty"));
		Game.Run("tap Table/StartHand/Use");
		Assert.Equal(1, GameServer.account.items["SH001"]);
		Until(() => Game.Active("Table/GodMode"));
		Assert.True(Game.Active("Table/GodMode"));
		MjHand me = Table.players[0];
		// The start-hand skill deals at least nine tiles of one suit, and its count goes from 2 to
		// 1.
		Assert.Contains(Enumerable.Range(0, 3), s => me.Hand.Count(t => t != 0 && t.suit == s) >= 9);	// nine of one suit
		Game.Run("tap Table/Hand0/stand[0]\ntap Table/Hand0/stand[1]");
		Assert.Equal("2", Game.Show("Table/GodMode/Cost"));
		Game.Run("tap Table/GodMode/Change\ntap Confirm/OK\nwait 1");
		// Changing tiles cost 2 gems: 50 − 2 = 48.
		Assert.Equal(48, (int)MjSave.instance.gem);
		Assert.Equal(48, GameServer.account.gem);
		Game.Run("tap Table/Hand0/stand[0]");
		Assert.Equal("2", Game.Show("Table/GodMode/Cost"));	// the second round costs double
		Game.Run("tap Table/GodMode/Start\nwait 3");
		Assert.False(Game.Active("Table/GodMode"));
		Assert.True(me.started);
		PlayHand();
		Assert.Equal(NewCoins, MjSave.instance.coin);	// god mode plays for credit
		Assert.Empty(Engine.errors);
	}
}

/*
 * Builds 17-slot hands from short tile names and checks MjAI's hand analysis. It covers complete
 * hands, the waits of a ready hand, which tile to discard, and meldable groups. Each hand goes
 * through Hand to get its tile ids and through Analyze to run the analysis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeRia;
using Xunit;

// The hand rules the table rests on, through MjAI as MjHand calls it:
// a 17-slot array, exposed melds (groups of 3) before handStart, slot 16 the drawn tile or 0.
public class MjAITests {
	// "1m".."9m" characters, "1s".."9s" bamboo, "1p".."9p" circles, E S W N r g w honours
	static int Face (string s) {
		// Honours follow the suits: "E" is 27 and "w" is 33.
		if (s.Length == 1) { return 27 + "ESWNrgw".IndexOf (s[0]); }
		// Suit index × 9 + rank − 1: "5p" = 2 × 9 + 4 = 22.
		return "msp".IndexOf (s[1]) * 9 + (s[0] - '1');
	}

	static MjTile[] Hand (string melds, string concealed, string drawn = null) {
		// Counts the copies of each face handed out so far, so a repeated name gets the next id.
		int[] used = new int[34];
		// The id is face × 4 + 1 + copy. The first "E" is 109 and the second is 110, so up to four
		// copies of one face stay distinct.
		Func<string, MjTile> tile = s => { int f = Face (s); return (MjTile)(f * 4 + 1 + used[f]++); };
		List<MjTile> slots = melds.Split (' ', StringSplitOptions.RemoveEmptyEntries).Select (tile).ToList ();
		List<MjTile> hand = concealed.Split (' ', StringSplitOptions.RemoveEmptyEntries).Select (tile).ToList ();
		// Only the concealed part is sorted. The melds keep their order ahead of handStart.
		hand.Sort ();
		slots.AddRange (hand);
		// Empty slots hold 0 up to slot 15, and slot 16 is the drawn tile or 0.
		while (slots.Count < 16) { slots.Add (0); }
		slots.Add (drawn == null ? (MjTile)0 : tile (drawn));
		return slots.ToArray ();
	}

	/// <summary>
	/// The last two constructor arguments stay fixed for every hand here.
	/// </summary>
	static MjAI Analyze (MjTile[] tiles, int handStart) {
		MjAI ai = new MjAI (tiles, handStart, 1, 0);
		ai.Analyze ();
		return ai;
	}

	static int[] Faces (params string[] names) {
		return names.Select (Face).ToArray ();
	}

	[Fact]
	public void CompleteAndIncompleteHands () {
		// Sixteen tiles plus the drawn E make four sequences, the 1s pong, and the E pair.
		MjAI ai = Analyze (Hand ("", "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 1s 1s 5p 6p 7p E", "E"), 0);
		Assert.NotEmpty (ai.complete);
		MjAiSet best = ai.GetBestSet (false, false);
		Assert.Equal (5, best.Count (g => g.Length == 3));
		Assert.Equal (1, best.Count (g => g.Length == 2));

		// With handStart 6 the two melds sit outside the analysis. The concealed 5s6s7s, 9p pong,
		// 1p2p3p and NN pair give the 4 groups.
		ai = Analyze (Hand ("2m 3m 4m W W W", "5s 6s 7s 9p 9p 9p 1p 2p 3p N", "N"), 6);
		Assert.NotEmpty (ai.complete);
		Assert.Equal (4, ai.GetBestSet (true, true).Count);

		// 5p 6p 8p cannot form a set, and the drawn S does not pair E.
		Assert.Empty (Analyze (Hand ("", "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 1s 1s 5p 6p 8p E", "S"), 0).complete);
	}

	[Fact]
	public void WaitsOfAReadyHand () {
		// With no drawn tile the waits are read under key 999. The lone E waits on a second E.
		Assert.Equal (Faces ("E"), Analyze (Hand ("", "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 1s 1s 5p 6p 7p E"), 0).callingFace[999]);
		Assert.Empty (Analyze (Hand ("", "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 1s 5s 5p 6p 8p E"), 0).callingFace);
		// edge, middle and two-sided waits, with a melded pong before handStart
		Assert.Equal (Faces ("3m"), Analyze (Hand ("E E E", "1m 2m 4s 5s 6s 9p 9p 9p 7m 8m 9m S S"), 3).callingFace[999]);
		// A middle wait: 4p and 6p need 5p.
		Assert.Equal (Faces ("5p"), Analyze (Hand ("E E E", "4p 6p 4s 5s 6s 9p 9p 9p 7m 8m 9m S S"), 3).callingFace[999]);
		// A two-sided wait: 5p 6p take 4p or 7p.
		Assert.Equal (Faces ("4p", "7p"), Analyze (Hand ("E E E", "5p 6p 4s 5s 6s 9s 9s 9s 7m 8m 9m S S"), 3).callingFace[999]);
	}

	[Fact]
	public void ReachDiscardAndTileToThrowKeepTheHandReady () {
		// Seventeen tiles are held here, so every candidate discard is keyed by its face.
		MjAI ai = Analyze (Hand ("", "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 1s 1s 5p 6p E E", "N"), 0);
		Assert.Contains (ai.reachDiscard, t => t.face == Face ("N"));
		Assert.Equal (Faces ("4p", "7p"), ai.callingFace[Face ("N")]);
		// Throwing 1m breaks the sequence, so it leaves the hand not ready and gets no entry.
		Assert.False (ai.callingFace.ContainsKey (Face ("1m")));
		Assert.Equal (Face ("N"), ai.TileToThrow.face);
	}

	[Fact]
	public void TileToThrowIsNeverAnExposedTile () {
		// Melded N take copies 0–2 and the drawn N gets copy 3, a different tile from the melded
		// ones.
		MjTile[] tiles = Hand ("N N N", "1m 2m 3m 4m 5m 6m 7m 8m 9m 1s 1s 5p 6p", "N");
		MjAI ai = Analyze (tiles, 3);
		// The index must be past the three melded slots, so the thrown N is the drawn one.
		Assert.True (Array.IndexOf (tiles, ai.TileToThrow) >= 3);
		Assert.Equal (Face ("N"), ai.TileToThrow.face);
	}

	[Fact]
	public void MeldableGroups () {
		// Asks for the groups the hand could form with its own chosen discard. Each list in the
		// result holds exactly one group here.
		MjAI ai = Analyze (Hand ("7p 8p 9p", "1s 1s 1s E E 3m 5m 1p 2p 5s 6s 9m N"), 3);
		List<MjTile[]>[] groups = ai.GetMeldable (ai.TileToThrow);
		Assert.Equal (Face ("1s"), groups[0].Single ()[0].face);
		Assert.Equal (Face ("E"), groups[1].Single ()[0].face);
		Assert.Equal (Faces ("3m", "5m"), groups[2].Single ().Select (t => t.face));
		Assert.Equal (Faces ("1p", "2p"), groups[3].Single ().Select (t => t.face));
		Assert.Equal (Faces ("5s", "6s"), groups[4].Single ().Select (t => t.face));

		// four of a kind in hand: a concealed kong group of four
		ai = Analyze (Hand ("", "2s 2s 2s 2s 1m 2m 3m 4m 5m 6m 7m 8m 9m 5p 6p E", "W"), 0);
		// The concealed four of 2s comes first and keeps all four tiles.
		MjTile[] kong = ai.GetMeldable (ai.TileToThrow)[0].Single ();
		Assert.Equal (4, kong.Length);
		Assert.Equal (Face ("2s"), kong[0].face);
	}
}

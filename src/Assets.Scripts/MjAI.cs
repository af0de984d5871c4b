/*
 * Scores a mahjong hand for a computer player. It counts the faces (0–33) of the tiles from
 * handStart on and measures how many tiles the hand is from ready (shanten) with a memoized
 * per-suit decomposition table. It then ranks the possible discards. Analyze must run first: it
 * fills shanten, the discard order that TileToThrow and NoLoseThrow read, the wait lists, and the
 * finished decompositions that GetBestSet picks from. Shanten, Waits and Ukeire all read the
 * counts array, which Analyze lowers and restores around each trial discard.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeRia {
	public class MjAI {
		/// <summary>
		/// Maps each discard face that leaves the hand ready to the faces it would then wait on;
		/// key 999 holds the waits of a hand that is ready with no discard due.
		/// </summary>
		public Dictionary<int, List<int>> callingFace = new Dictionary<int, List<int>>();
		/// <summary>
		/// Finished-hand decompositions as real tile groups, filled only when Analyze sees a
		/// drawn-size hand at shanten -1.
		/// </summary>
		public List<MjAiSet> complete = new List<MjAiSet>();
		/// <summary>
		/// Decompositions reaching the current shanten, fewest groups first, at most 32.
		/// </summary>
		public List<MjAiSet> combo = new List<MjAiSet>();
		public List<MjTile> reachDiscard = new List<MjTile>();
		/// <summary>
		/// Stays 99 until Analyze computes it.
		/// </summary>
		public int shanten = 99;

		private MjTile[] tiles;
		/// <summary>
		/// Index of the first hand tile in tiles; each full three tiles before it lowers need by
		/// one.
		/// </summary>
		private int handStart;
		/// <summary>
		/// 0 skips acceptance counting, 1 counts improving faces, 2 weights them by unseen copies.
		/// </summary>
		private int aimode;
		/// <summary>
		/// Only GetMeldable reads this: at 0 or below it keeps just the first decomposition.
		/// </summary>
		private int aggressive;
		/// <summary>
		/// Groups of three still to form: 5 with handStart 0, 3 with handStart 6, never below 0.
		/// </summary>
		private int need;
		private List<MjTile> hand = new List<MjTile>();
		/// <summary>
		/// Copies of each face in the hand, capped at 4; outside Analyze's trial discards it equals
		/// the per-face size of hand, which ToSets relies on.
		/// </summary>
		private int[] counts = new int[34];
		/// <summary>
		/// Copies of each face anywhere in tiles, hand included.
		/// </summary>
		private int[] seen = new int[34];
		/// <summary>
		/// Faces in discard preference order, best discard first.
		/// </summary>
		private List<int> throwOrder = new List<int>();
		private MjTile tileToThrow = MjTile.none;

		/// <summary>
		/// The partition search stops after this many results.
		/// </summary>
		private const int PartitionCap = 32;
		/// <summary>
		/// Guards suitCache and honorCache, which SuitTable reads and fills while it recurses;
		/// Table holds it for all four suit lookups.
		/// </summary>
		private static object cacheLock = new object ();
		/// <summary>
		/// Maps a base-5 key of nine suited counts to a 12-slot table: slot p*6+m holds the most
		/// partial groups possible with p eyes and m sets, or -1 if that state is unreachable.
		/// </summary>
		private static Dictionary<int, int[]> suitCache = new Dictionary<int, int[]>();
		private static Dictionary<int, int[]> honorCache = new Dictionary<int, int[]>();
		/// <summary>
		/// Digit weights for the keys; each count is 0–4, so the largest nine-digit key is 1953124.
		/// </summary>
		private static int[] pow5 = { 1, 5, 25, 125, 625, 3125, 15625, 78125, 390625 };
		/// <summary>
		/// Table of an empty suit: no eye, no sets and no partials is its only reachable state. It
		/// is shared, so it must never be written.
		/// </summary>
		private static int[] identity = { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

		/// <summary>
		/// Copies tiles, then counts every face 0–33 into seen and, from handStart on, into counts
		/// and hand; id 0 and faces outside 0–33 are skipped, and a fifth copy of a face never
		/// enters the hand.
		/// </summary>
		public MjAI (MjTile[] tiles, int handStart, int aimode, int aggressive) {
			this.tiles = (MjTile[])tiles.Clone ();
			this.handStart = handStart;
			this.aimode = aimode;
			this.aggressive = aggressive;
			need = Math.Max (0, 5 - handStart / 3);
			for (int i = 0; i < this.tiles.Length; i++) {
				MjTile t = this.tiles[i];
				if (t == 0 || t.face < 0 || t.face >= 34) { continue; }
				seen[t.face]++;
				if (i >= handStart && counts[t.face] < 4) {
					counts[t.face]++;
					hand.Add (t);
				}
			}
		}

		public MjTile TileToThrow {
			get { return tileToThrow; }
		}

		/// <summary>
		/// Recomputes every result from counts. A hand holding 2 mod 3 tiles has one tile to
		/// discard and gets a ranked discard order; any other hand gets only its waits, and only
		/// when ready.
		/// </summary>
		public void Analyze () {
			callingFace.Clear ();
			complete.Clear ();
			combo.Clear ();
			reachDiscard.Clear ();
			throwOrder.Clear ();
			tileToThrow = MjTile.none;
			shanten = Shanten (counts, need);
			if (hand.Count % 3 == 2) {
				// Only a drawn-size hand can be finished, so complete is filled only here.
				if (shanten == -1) {
					complete = ToSets (Partitions (counts, -1), hand);
				}
				List<int[]> ranks = new List<int[]>();
				for (int f = 0; f < 34; f++) {
					if (counts[f] == 0) { continue; }
					// Trial discard: counts is lowered in place and restored below, so Shanten,
					// Waits and Ukeire all see the hand without this face.
					counts[f]--;
					int s = Shanten (counts, need);
					if (s == 0) {
						List<int> waits = Waits (counts);
						if (waits.Count > 0) {
							callingFace[f] = waits;
							reachDiscard.Add (TileOfFace (f));
						} else {
							// A ready shape whose winning faces are all used up is ranked as one
							// step further, behind live waits.
							s = 1;
						}
					}
					int uk = aimode >= 1 ? Ukeire (counts, s) : 0;
					counts[f]++;
					// Rank row: face, shanten after the discard, acceptance, connectivity, value,
					// and 1 if all four copies are held; these are read after counts is restored.
					ranks.Add (new int[] { f, s, uk, Connectivity (f), Value (f), counts[f] == 4 ? 1 : 0 });
				}
				ranks.Sort (CompareRank);
				for (int i = 0; i < ranks.Count; i++) { throwOrder.Add (ranks[i][0]); }
				if (throwOrder.Count > 0) { tileToThrow = TileOfFace (throwOrder[0]); }
			} else if (shanten == 0) {
				List<int> waits = Waits (counts);
				if (waits.Count > 0) { callingFace[999] = waits; }
			}
			combo = BestPartitions (counts, hand, shanten);
		}

		/// <summary>
		/// Lists groups formed from the hand without tile, which is removed only if held. rc[0]
		/// gets all copies of each face held three or more times. From the decompositions at the
		/// hand's shanten, rc[1] gets pairs, rc[2] gapped runs such as 3-5, rc[3] adjacent runs at
		/// an end (1-2 or 8-9) and rc[4] other adjacent runs.
		/// </summary>
		public List<MjTile[]>[] GetMeldable (MjTile tile) {
			List<MjTile[]>[] rc = new List<MjTile[]>[5];
			for (int i = 0; i < 5; i++) { rc[i] = new List<MjTile[]>(); }
			List<MjTile> h = new List<MjTile>(hand);
			int[] c = (int[])counts.Clone ();
			// The count drops only if the tile really left the list, so c and h stay in step for
			// ToSets.
			if (tile != 0 && h.Remove (tile)) { c[tile.face]--; }
			List<MjTile>[] byFace = ByFace (h);
			for (int f = 0; f < 34; f++) {
				if (c[f] >= 3) { rc[0].Add (byFace[f].ToArray ()); }
			}
			List<MjAiSet> parts = BestPartitions (c, h, Shanten (c, need));
			if (aggressive <= 0 && parts.Count > 1) { parts.RemoveRange (1, parts.Count - 1); }
			HashSet<int> done = new HashSet<int>();
			foreach (MjAiSet part in parts) {
				foreach (MjTile[] g in part) {
					if (g.Length != 2) { continue; }
					int a = g[0].face;
					int b = g[1].face;
					int kind;
					if (a == b) {
						kind = 1;
					} else if (b - a == 2) {
						kind = 2;
					} else if (a % 9 == 0 || a % 9 == 7) {
						kind = 3;
					} else {
						kind = 4;
					}
					// A pair of a face already listed in rc[0] is skipped.
					if (kind == 1 && c[a] >= 3) { continue; }
					// The key kind*100+face drops repeats across decompositions: a pair of face 12
					// is 112, and an open run starting at 12 is 412.
					if (done.Add (kind * 100 + a)) { rc[kind].Add (g); }
				}
			}
			return rc;
		}

		/// <summary>
		/// Returns the best-ranked discard whose face is not in forbiddenFaces (null forbids none),
		/// or MjTile.none if every face is forbidden or no order was built.
		/// </summary>
		public MjTile NoLoseThrow (List<int> forbiddenFaces) {
			for (int i = 0; i < throwOrder.Count; i++) {
				if (forbiddenFaces == null || !forbiddenFaces.Contains (throwOrder[i])) {
					return TileOfFace (throwOrder[i]);
				}
			}
			return MjTile.none;
		}

		/// <summary>
		/// Scores each finished decomposition by its triplets, plus 100 when hasMeld is false and
		/// it has no runs, plus 50 when hasPair is false and it has no triplets; five triplets with
		/// hasMeld false score 105. Ties keep the earlier set, and the result is a copy, empty when
		/// complete is empty.
		/// </summary>
		public MjAiSet GetBestSet (bool hasPair, bool hasMeld) {
			MjAiSet best = null;
			int bestScore = int.MinValue;
			foreach (MjAiSet set in complete) {
				int pongs = 0;
				int chows = 0;
				foreach (MjTile[] g in set) {
					// The two-tile eye counts as neither triplet nor run.
					if (g.Length != 3) { continue; }
					if (g[0].face == g[1].face) { pongs++; } else { chows++; }
				}
				int score = pongs;
				if (!hasMeld && chows == 0) { score += 100; }
				if (!hasPair && pongs == 0) { score += 50; }
				if (score > bestScore) {
					bestScore = score;
					best = set;
				}
			}
			return best == null ? new MjAiSet () : new MjAiSet (best);
		}

		/// <summary>
		/// Orders discards by lower shanten first, then faces not held four times, then more
		/// acceptance, lower connectivity and lower value, and last by the higher face.
		/// </summary>
		private int CompareRank (int[] a, int[] b) {
			if (a[1] != b[1]) { return a[1].CompareTo (b[1]); }
			if (a[5] != b[5]) { return a[5].CompareTo (b[5]); }
			if (a[2] != b[2]) { return b[2].CompareTo (a[2]); }
			if (a[3] != b[3]) { return a[3].CompareTo (b[3]); }
			if (a[4] != b[4]) { return a[4].CompareTo (b[4]); }
			return b[0].CompareTo (a[0]);
		}

		/// <summary>
		/// Counts 4 per extra copy, 2 per copy one rank away and 1 per copy two ranks away in the
		/// same suit; honors count copies only. Face 4 held once, with one copy of face 3 and two
		/// of face 6, scores 0+2+2 = 4.
		/// </summary>
		private int Connectivity (int f) {
			int k = (counts[f] - 1) * 4;
			if (f < 27) {
				int r = f % 9;
				for (int d = -2; d <= 2; d++) {
					if (d == 0 || r + d < 0 || r + d > 8) { continue; }
					k += counts[f + d] * (d == 1 || d == -1 ? 2 : 1);
				}
			}
			return k;
		}

		/// <summary>
		/// Honors give 0, ranks 1 and 9 give 1, ranks 2 and 8 give 2, and middle ranks give 3.
		/// </summary>
		private static int Value (int f) {
			if (f >= 27) { return 0; }
			int r = f % 9;
			if (r == 0 || r == 8) { return 1; }
			if (r == 1 || r == 7) { return 2; }
			return 3;
		}

		/// <summary>
		/// Returns the first tile at or after handStart with face f, or none.
		/// </summary>
		private MjTile TileOfFace (int f) {
			for (int i = handStart; i < tiles.Length; i++) {
				if (tiles[i] != 0 && tiles[i].face == f) { return tiles[i]; }
			}
			return MjTile.none;
		}

		/// <summary>
		/// True if g is held, or is suited and within two ranks of a held tile of its own suit;
		/// Waits and Ukeire try only these faces.
		/// </summary>
		private static bool Near (int[] c, int g) {
			if (c[g] > 0) { return true; }
			if (g >= 27) { return false; }
			int r = g % 9;
			for (int d = -2; d <= 2; d++) {
				if (d != 0 && r + d >= 0 && r + d <= 8 && c[g + d] > 0) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Adds each face to c in turn and keeps the faces that finish the hand, restoring c after
		/// each try. A face is skipped when c holds four of it, or when c plus the copies seen
		/// outside counts reaches four.
		/// </summary>
		private List<int> Waits (int[] c) {
			List<int> waits = new List<int>();
			for (int g = 0; g < 34; g++) {
				if (c[g] >= 4 || c[g] + seen[g] - counts[g] >= 4 || !Near (c, g)) { continue; }
				c[g]++;
				if (Shanten (c, need) == -1) { waits.Add (g); }
				c[g]--;
			}
			return waits;
		}

		/// <summary>
		/// Sums over the faces that would bring shanten below s: 1 per face, or at aimode 2 and up
		/// the unseen copies (a face seen once adds 3).
		/// </summary>
		private int Ukeire (int[] c, int s) {
			int uk = 0;
			for (int g = 0; g < 34; g++) {
				if (c[g] >= 4 || seen[g] >= 4 || !Near (c, g)) { continue; }
				c[g]++;
				if (Shanten (c, need) < s) { uk += aimode >= 2 ? 4 - seen[g] : 1; }
				c[g]--;
			}
			return uk;
		}

		// shanten: -1 complete, 0 ready, n tiles away from ready
		private static int Formula (int need, int m, int t, int p) {
			int mm = Math.Min (m, need);
			int tt = Math.Min (t, need - mm);
			return 2 * need - 2 * mm - tt - p;
		}

		/// <summary>
		/// Takes the lowest formula value over every reachable (eye, sets) slot of the combined
		/// table.
		/// </summary>
		public static int Shanten (int[] c, int need) {
			int[] acc = Table (c);
			int best = 99;
			for (int p = 0; p < 2; p++) {
				for (int m = 0; m < 6; m++) {
					int t = acc[p * 6 + m];
					if (t >= 0) { best = Math.Min (best, Formula (need, m, t, p)); }
				}
			}
			return best;
		}

		// best t for each (eye p, sets m) over the whole count vector
		private static int[] Table (int[] c) {
			lock (cacheLock) {
				int[] acc = SuitTable (Key (c, 0, 9), false);
				acc = Merge (acc, SuitTable (Key (c, 9, 9), false));
				acc = Merge (acc, SuitTable (Key (c, 18, 9), false));
				// Honors use seven counts and no runs, so they have their own cache.
				return Merge (acc, SuitTable (Key (c, 27, 7), true));
			}
		}

		/// <summary>
		/// Encodes len counts as base-5 digits; counts 1,1,1 give 1+5+25 = 31.
		/// </summary>
		private static int Key (int[] c, int start, int len) {
			int key = 0;
			for (int i = 0; i < len; i++) { key += c[start + i] * pow5[i]; }
			return key;
		}

		/// <summary>
		/// For every pair of reachable slots it adds the partial counts into the slot of the summed
		/// eyes and sets, keeping the maximum; sums above one eye or five sets are dropped.
		/// </summary>
		private static int[] Merge (int[] a, int[] b) {
			int[] r = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
			for (int pa = 0; pa < 2; pa++) {
				for (int ma = 0; ma < 6; ma++) {
					int ta = a[pa * 6 + ma];
					if (ta < 0) { continue; }
					for (int pb = 0; pb + pa < 2; pb++) {
						for (int mb = 0; mb + ma < 6; mb++) {
							int tb = b[pb * 6 + mb];
							if (tb < 0) { continue; }
							int idx = (pa + pb) * 6 + ma + mb;
							if (ta + tb > r[idx]) { r[idx] = ta + tb; }
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Recurses on the lowest held rank i. Each branch removes a group containing i and shifts
		/// the remaining counts' table by the sets and partials gained; the groups are a lone tile,
		/// a triplet, a pair as partial or eye, and for suits a run or a two-tile partial. Every
		/// branch lowers the key, so recursion ends at key 0.
		/// </summary>
		private static int[] SuitTable (int key, bool honor) {
			if (key == 0) { return identity; }
			Dictionary<int, int[]> cache = honor ? honorCache : suitCache;
			int[] r;
			if (cache.TryGetValue (key, out r)) { return r; }
			int[] c = new int[9];
			int k = key;
			for (int j = 0; j < 9; j++) { c[j] = k % 5; k /= 5; }
			int i = 0;
			while (c[i] == 0) { i++; }
			r = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
			// Branch where one copy of i joins nothing.
			Shift (r, SuitTable (key - pow5[i], honor), 0, 0);
			if (c[i] >= 3) { Shift (r, SuitTable (key - 3 * pow5[i], honor), 1, 0); }
			if (c[i] >= 2) {
				int[] sub = SuitTable (key - 2 * pow5[i], honor);
				Shift (r, sub, 0, 1);
				// Pair as the eye: the no-eye row of the remaining counts moves into the eye row,
				// so at most one eye is counted.
				for (int m = 0; m < 6; m++) {
					if (sub[m] > r[6 + m]) { r[6 + m] = sub[m]; }
				}
			}
			if (!honor) {
				if (i <= 6 && c[i + 1] > 0 && c[i + 2] > 0) { Shift (r, SuitTable (key - pow5[i] - pow5[i + 1] - pow5[i + 2], honor), 1, 0); }
				if (i <= 7 && c[i + 1] > 0) { Shift (r, SuitTable (key - pow5[i] - pow5[i + 1], honor), 0, 1); }
				if (i <= 6 && c[i + 2] > 0) { Shift (r, SuitTable (key - pow5[i] - pow5[i + 2], honor), 0, 1); }
			}
			cache[key] = r;
			return r;
		}

		/// <summary>
		/// Raises r[p][m+dm] to sub[p][m]+dt where that is larger, skipping unreachable slots and
		/// sets past five.
		/// </summary>
		private static void Shift (int[] r, int[] sub, int dm, int dt) {
			for (int p = 0; p < 2; p++) {
				for (int m = 0; m + dm < 6; m++) {
					int t = sub[p * 6 + m];
					if (t >= 0 && t + dt > r[p * 6 + m + dm]) { r[p * 6 + m + dm] = t + dt; }
				}
			}
		}

		// partitions of the counts into groups of 3/2/1 (faces) reaching the target shanten
		private List<List<int[]>> Partitions (int[] c, int target) {
			List<List<int[]>> rc = new List<List<int[]>>();
			// Searches on a copy, so c is unchanged.
			Dfs ((int[])c.Clone (), 0, 0, new List<int[]>(), 0, 0, 0, target, rc);
			return rc;
		}

		/// <summary>
		/// The first pair is the eye; any others count as partials.
		/// </summary>
		private int LeafShanten (int m, int pairs, int partials) {
			int p = pairs > 0 ? 1 : 0;
			return Formula (need, m, partials + pairs - p, p);
		}

		/// <summary>
		/// Best shanten still reachable: groups already taken plus the table of the remaining
		/// counts w, with the eye from an existing pair or from the rest but not both. Dfs drops a
		/// branch when this exceeds target.
		/// </summary>
		private int Bound (int[] w, int m, int pairs, int partials) {
			int[] rest = Table (w);
			int best = 99;
			for (int pr = 0; pr < 2; pr++) {
				for (int mr = 0; mr < 6; mr++) {
					int tr = rest[pr * 6 + mr];
					if (tr < 0) { continue; }
					for (int pe = 0; pe < 2; pe++) {
						if ((pe == 1 && pairs == 0) || pe + pr > 1) { continue; }
						best = Math.Min (best, Formula (need, m + mr, partials + pairs - pe + tr, pe + pr));
					}
				}
			}
			return best;
		}

		/// <summary>
		/// At the lowest remaining face i it tries a triplet, run, pair, adjacent partial, gapped
		/// partial and then a single. For each it removes the group from w, recurses and then
		/// undoes the change. minOpt keeps the options at one face in non-decreasing order so no
		/// group mix is listed twice, and it resets when i moves on.
		/// </summary>
		private void Dfs (int[] w, int i, int minOpt, List<int[]> stack, int m, int pairs, int partials, int target, List<List<int[]>> rc) {
			if (rc.Count >= PartitionCap) { return; }
			while (i < 34 && w[i] == 0) { i++; minOpt = 0; }
			if (i == 34) {
				// Only decompositions whose own shanten equals target are kept, each as a copy of
				// the stack.
				if (LeafShanten (m, pairs, partials) == target) { rc.Add (new List<int[]>(stack)); }
				return;
			}
			if (Bound (w, m, pairs, partials) > target) { return; }
			bool suited = i < 27;
			int r = i % 9;
			for (int opt = minOpt; opt < 6; opt++) {
				int[] g = null;
				switch (opt) {
				case 0: if (w[i] >= 3) { g = new int[] { i, i, i }; } break;
				case 1: if (suited && r <= 6 && w[i + 1] > 0 && w[i + 2] > 0) { g = new int[] { i, i + 1, i + 2 }; } break;
				case 2: if (w[i] >= 2) { g = new int[] { i, i }; } break;
				case 3: if (suited && r <= 7 && w[i + 1] > 0) { g = new int[] { i, i + 1 }; } break;
				case 4: if (suited && r <= 6 && w[i + 2] > 0) { g = new int[] { i, i + 2 }; } break;
				default: g = new int[] { i }; break;
				}
				if (g == null) { continue; }
				foreach (int f in g) { w[f]--; }
				stack.Add (g);
				Dfs (w, i, opt, stack, m + (g.Length == 3 ? 1 : 0), pairs + (opt == 2 ? 1 : 0), partials + (opt == 3 || opt == 4 ? 1 : 0), target, rc);
				stack.RemoveAt (stack.Count - 1);
				foreach (int f in g) { w[f]++; }
			}
		}

		private List<MjAiSet> BestPartitions (int[] c, List<MjTile> source, int target) {
			List<MjAiSet> sets = ToSets (Partitions (c, target), source);
			// OrderBy is stable, so sets of equal size keep their search order.
			return sets.OrderBy (x => x.Count).ToList ();
		}

		private static List<MjTile>[] ByFace (List<MjTile> source) {
			List<MjTile>[] byFace = new List<MjTile>[34];
			for (int f = 0; f < 34; f++) { byFace[f] = new List<MjTile>(); }
			foreach (MjTile t in source) { byFace[t.face].Add (t); }
			return byFace;
		}

		/// <summary>
		/// Gives out each face's tiles in order, separately for each decomposition; source must
		/// hold at least as many copies of each face as the groups use.
		/// </summary>
		private static List<MjAiSet> ToSets (List<List<int[]>> parts, List<MjTile> source) {
			List<MjTile>[] byFace = ByFace (source);
			List<MjAiSet> rc = new List<MjAiSet>();
			foreach (List<int[]> part in parts) {
				int[] used = new int[34];
				MjAiSet set = new MjAiSet ();
				foreach (int[] g in part) {
					MjTile[] group = new MjTile[g.Length];
					for (int j = 0; j < g.Length; j++) {
						group[j] = byFace[g[j]][used[g[j]]++];
					}
					set.Add (group);
				}
				rc.Add (set);
			}
			return rc;
		}
	}
}

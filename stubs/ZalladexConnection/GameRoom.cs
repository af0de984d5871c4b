// stand-in for the maker's room server: one room, its seats and the hands played in it
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DradeRia;
using SimpleJSON;

namespace ZalladexConnection
{
	public class RoomSeat
	{
		public int pid;
		public string nick = "";
		public int pic;
	}

	// one seat's tiles in a hand; melds hold 3 tiles a set (a kong's 4th tile is in kongs)
	public class RoomHand
	{
		public List<int> tiles = new List<int>(), melds = new List<int>(), kongs = new List<int>(), flowers = new List<int>();
		public List<bool> kongShow = new List<bool>();
		public int drawn;
		public bool reached;

		public List<int> Shown()
		{
			List<int> c = tiles.Where(t => t != drawn).OrderBy(t => t).ToList();
			if (drawn != 0) c.Add(drawn);
			return melds.Concat(c).ToList();
		}
	}

	// players in events are positions from the dealer (0 = dealer); order.pid lists the seats at the first hand
	public class GameRoom
	{
		static System.Random rng { get { return MultiplayerNetwork.rng; } }
		public int id, port, roomType, timeLimit, mode, host, circle;
		public List<RoomSeat> seats = new List<RoomSeat>();
		List<RoomSeat> baseSeats;
		public bool seeded, started, playing;
		public int token;
		MultiplayerNetwork net;
		RoomSeat me;
		RoomSeat[] order;
		int dealer, chain, round, game;
		RoomHand[] hands;
		List<int> wall;
		List<int>[] feeds;
		int[] bounty = new int[2];
		List<string> queue = new List<string>();
		string wait, give;   // what the server waits for: discard, reach, meld (the client), swap, next
		int offered, waitSeq, lastTile, lastFrom, throws, lastWinner, cheatSuit = -1;
		bool auto, afterKong;
		Action pending;

		public GameRoom(MultiplayerNetwork net, int id, int roomType, int timeLimit, int mode, int host)
		{
			this.net = net; this.id = id; port = 7000 + id;
			this.roomType = roomType; this.timeLimit = timeLimit; this.mode = mode; this.host = host;
			int k = roomType % 10;
			circle = roomType > 10 ? (k == 3 ? 4 : k) : (roomType == 0 || roomType == 6 || roomType == 7 ? 0 : 1);
		}

		bool custom { get { return roomType > 10; } }
		bool cheat { get { return roomType > 20 || roomType == 5 || roomType == 7 || roomType == 9; } }
		int cp { get { return (Array.IndexOf(order, me) - dealer + 4) % 4; } }
		bool Asking { get { return wait == "discard" || wait == "reach" || wait == "meld"; } }
		static int Next(int p) { return (p + 1) % 4; }
		static int Face(int t) { return ((MjTile)t).face; }
		static int Suit(int t) { return ((MjTile)t).suit; }
		static bool IsFlower(int t) { return ((MjTile)t).isFlower; }

		public void Seed(List<RoomSeat> s) { seeded = true; baseSeats = s; Reset(); }

		public void Reset()
		{
			seats = baseSeats.ToList();
			started = playing = auto = false;
			me = null; wait = null; pending = null;
			token++;
		}

		public string ListJson()
		{
			List<object> kv = new List<object> { "roomID", id, "port", port, "host", host, "roomType", roomType, "timeLimit", timeLimit, "mode", mode };
			for (int i = 0; i < seats.Count; i++) { kv.Add("n" + (i + 1)); kv.Add(seats[i].nick); }
			return RoomJson.Obj(kv.ToArray());
		}

		public void AddClient()
		{
			me = new RoomSeat { pid = MultiplayerNetwork.ClientPid };
			seats.Add(me);
		}

		void Send(string json, bool record)
		{
			if (record) queue.Add(json);
			net.Deliver(this, json);
		}

		// the next step of the room (one at a time; kept for a resume), and plain timers
		void Step(float s, Action a)
		{
			pending = a;
			int t = token;
			Engine.Schedule(() => { if (t == token && ReferenceEquals(pending, a)) { pending = null; a(); } }, s);
		}

		void Timer(float s, Action a)
		{
			int t = token;
			Engine.Schedule(() => { if (t == token) a(); }, s);
		}

		public void Form(TcpFormPlain f)
		{
			switch (f.Get("evnt"))
			{
			case null: Arrive(f.Get("nick"), f.GetInt("pic")); break;
			case "chat": if (order != null) Send(RoomJson.Obj("evnt", "chat", "player", cp, "msg", f.Get("msg") ?? ""), false); break;
			case "auto":
				auto = f.GetInt("status") == 1;
				int w = waitSeq;
				if (auto && Asking) Timer(0.3f, () => { if (w == waitSeq) Late(); });
				break;
			case "next": if (wait == "next") NextHand(); break;
			case "throw":
				int t = f.GetInt("tile");
				if (wait == "discard" && hands[cp].tiles.Contains(t)) { Answered(); Throw(cp, t); }
				break;
			case "meld": if (wait == "meld") Claim(f.GetInt("meld")); break;
			case "reach": if (wait == "reach") SelfAction(f.GetInt("meld"), f.GetInt("face")); break;
			case "swap": if (wait == "swap") Swap(f.Get("tiles") ?? ""); break;
			case "swapEnd": if (wait == "swap") EndSwap(); break;
			case "drawCheat": if (cheat && playing) cheatSuit = f.GetInt("suit"); break;
			}
		}

		// ---- gathering the players ----

		void Arrive(string nick, int pic)
		{
			me.nick = nick ?? ""; me.pic = pic;
			if (started) return;
			float t = 0.3f;
			foreach (RoomSeat s in seats.Where(x => x != me).ToList())
			{
				Timer(t, () => SendNick(s));
				t += 0.3f;
			}
			Step(t + 0.7f, Fill);
		}

		void SendNick(RoomSeat s) { Send(RoomJson.Obj("evnt", "nick", "nick", s.nick, "pic", s.pic, "pid", s.pid), false); }

		void Fill()
		{
			if (seats.Count >= 4) { Step(1f, Begin); return; }
			RoomSeat b = net.FreeBot(seats);
			seats.Add(b);
			SendNick(b);
			Step(0.8f, Fill);
		}

		void Begin()
		{
			started = true;
			List<RoomSeat> ring = new List<RoomSeat> { me };
			ring.AddRange(seats.Where(x => x != me));   // in the order the client heard of them
			int r = rng.Next(4);
			order = Enumerable.Range(0, 4).Select(i => ring[(i + r) % 4]).ToArray();
			dealer = chain = round = game = 0;
			List<object> kv = new List<object> { "evnt", "order", "pid", order.Select(s => s.pid), "nicks", order.Select(s => s.nick), "game", 0, "timeLimit", timeLimit };
			if (custom) { kv.Add("circle"); kv.Add(circle); }
			Send(RoomJson.Obj(kv.ToArray()), false);
			Step(1f, StartHand);
		}

		// ---- the hand ----

		void StartHand()
		{
			wall = Enumerable.Range(1, 144).OrderBy(x => rng.Next()).ToList();
			hands = new RoomHand[4];
			feeds = new List<int>[4];
			int rounds = 0;
			for (int p = 0; p < 4; p++)
			{
				hands[p] = new RoomHand();
				feeds[p] = new List<int>();
				for (int i = p == 0 ? 17 : 16; i > 0; i--) { int t = Front(); hands[p].tiles.Add(t); feeds[p].Add(t); }
			}
			for (int p = 0; p < 4; p++) rounds = Math.Max(rounds, ReplaceFlowers(p));
			bounty = new int[] { rng.Next(34), 0 };
			do bounty[1] = rng.Next(34); while (bounty[1] == bounty[0]);
			queue = new List<string> { null };   // [0] = startHand, written when asked (swaps change it)
			playing = true; throws = 0; lastTile = 0; afterKong = false; cheatSuit = -1; wait = null;
			Send(RoomJson.Obj("evnt", "bounty", "faces", bounty), false);
			Send(StartHandJson(), false);
			float delay = 7f + 1.5f * rounds;   // the client's banner, deal and flower replacing
			if (!cheat) { Step(delay, () => Turn(0)); return; }
			wait = "swap";
			int w = ++waitSeq;
			Timer(delay + 22f, () => { if (wait == "swap" && w == waitSeq) EndSwap(); });
		}

		string StartHandJson() { return RoomJson.Obj("evnt", "startHand", "hand", feeds); }
		int Front() { int t = wall[0]; wall.RemoveAt(0); return t; }
		int Back() { int t = wall[wall.Count - 1]; wall.RemoveAt(wall.Count - 1); return t; }

		// the deal's flowers go aside, replaced from the back of the wall, round after round as the client does
		int ReplaceFlowers(int p)
		{
			RoomHand h = hands[p];
			for (int rounds = 0; ; rounds++)
			{
				List<int> fl = h.tiles.Where(IsFlower).ToList();
				if (fl.Count == 0) return rounds;
				foreach (int f in fl) { h.tiles.Remove(f); h.flowers.Add(f); int t = Back(); h.tiles.Add(t); feeds[p].Add(t); }
			}
		}

		void Swap(string list)
		{
			RoomHand h = hands[cp];
			List<int> olds = new List<int>(), news = new List<int>();
			foreach (string s in list.Split(','))
			{
				int t;
				if (!int.TryParse(s, out t) || !h.tiles.Contains(t) || olds.Contains(t)) continue;
				int k;
				do k = rng.Next(wall.Count); while (IsFlower(wall[k]));
				int n = wall[k];
				wall[k] = t;
				h.tiles[h.tiles.IndexOf(t)] = n;
				feeds[cp][feeds[cp].IndexOf(t)] = n;
				olds.Add(t); news.Add(n);
			}
			if (olds.Count > 0)
				Send(RoomJson.Obj("evnt", "swap", "player", cp, "tiles", olds, "newTiles", news), false);
		}

		void EndSwap()
		{
			wait = null; waitSeq++;
			Send(RoomJson.Obj("evnt", "endSwap"), false);
			Step(1f, () => Turn(0));
		}

		void Draw(int p)
		{
			if (wall.Count == 0) { Exhausted(); return; }
			if (p == cp && cheatSuit >= 0)
			{
				int k = wall.FindIndex(x => Suit(x) == cheatSuit);
				if (k > 0) { int x = wall[k]; wall.RemoveAt(k); wall.Insert(0, x); }
				cheatSuit = -1;
			}
			afterKong = false;
			Take(p, Front());
		}

		void KongDraw(int p)
		{
			if (wall.Count == 0) { Exhausted(); return; }
			afterKong = true;
			Take(p, Back());
		}

		// a drawn tile; flowers go aside and are replaced from the back
		void Take(int p, int first)
		{
			RoomHand h = hands[p];
			List<int> got = new List<int> { first };
			while (IsFlower(got[got.Count - 1]) && wall.Count > 0) got.Add(Back());
			int t = got[got.Count - 1];
			h.flowers.AddRange(got.Where(IsFlower));
			h.drawn = IsFlower(t) ? 0 : t;
			if (h.drawn != 0) h.tiles.Add(t);
			List<object> kv = new List<object> { "evnt", "draw", "player", p, "tile", got };
			kv.AddRange(Sync());
			Send(RoomJson.Obj(kv.ToArray()), true);
			if (h.drawn == 0) Step(1f * got.Count, Exhausted);
			else Step(0.4f + 1f * (got.Count - 1), () => Turn(p));
		}

		object[] Sync()
		{
			return new object[] { "mjPlus", (mode & 2) == 2 ? 1 : 0, "bounty", bounty,
				"hand", hands.Select(h => h.Shown()), "flower", hands.Select(h => h.flowers), "kong", hands.Select(h => h.kongs),
				"kongShow", hands.Select(h => h.kongShow), "handStart", hands.Select(h => h.melds.Count) };
		}

		// position p holds 17 tiles: a bot wins or throws what it drew, the client is asked
		void Turn(int p)
		{
			RoomHand h = hands[p];
			if (p != cp)
			{
				Step(0.8f, () => { if (Analyse(h, 0).complete.Count > 0) SelfWin(p); else Throw(p, h.drawn != 0 ? h.drawn : h.tiles.Max()); });
				return;
			}
			MjAI ai = Analyse(h, 0);
			List<int> kongs = h.reached || wall.Count == 0 ? new List<int>() : KongTiles(h);
			int mask = (ai.complete.Count > 0 ? 1 : 0) | (!h.reached && ai.reachDiscard.Count > 0 ? 2 : 0) | (kongs.Count > 0 ? 4 : 0);
			if (mask != 0) Ask("reach", RoomJson.Obj("evnt", "giveReach", "reach", mask, "kong", kongs), mask);
			else AskDiscard();
		}

		void AskDiscard() { Ask("discard", RoomJson.Obj("evnt", "giveDiscard"), 0); }

		void Ask(string kind, string json, int mask)
		{
			wait = kind; give = json; offered = mask;
			int w = ++waitSeq;
			if (auto) { Timer(0.5f, () => { if (w == waitSeq) Late(); }); return; }
			Send(json, false);
			Timer(timeLimit + 2f, () => { if (w == waitSeq) Late(); });
		}

		void Answered() { wait = null; waitSeq++; }

		// the server acts for a late or auto-playing client: throws the drawn tile, passes every claim
		void Late()
		{
			if (!Asking) return;
			string k = wait;
			Answered();
			RoomHand h = hands[cp];
			if (k == "discard") Throw(cp, h.drawn != 0 ? h.drawn : h.tiles.Max());
			else if (k == "reach") AskDiscard();
			else Step(0.3f, () => Draw(Next(lastFrom)));
		}

		void Throw(int p, int t)
		{
			RoomHand h = hands[p];
			h.tiles.Remove(t);
			h.drawn = 0;
			lastTile = t; lastFrom = p; throws++; afterKong = false;
			Send(RoomJson.Obj("evnt", "throw", "player", p, "tile", t), true);
			int mask = p == cp ? 0 : ClaimMask(hands[cp], t, Next(p) == cp);
			if (mask != 0) Step(1.2f, () => Ask("meld", RoomJson.Obj("evnt", "giveMeld", "tile", t, "meld", mask), mask));
			else Step(1.2f, () => Draw(Next(p)));
		}

		// 1 kong, 2 pong, 4/8/16 chow with the tile lowest/middle/highest (from the left seat only), 32 win
		int ClaimMask(RoomHand h, int t, bool left)
		{
			int m = Analyse(h, t).complete.Count > 0 ? 32 : 0;
			if (h.reached) return m;
			int f = Face(t);
			Func<int, int> n = x => h.tiles.Count(y => Face(y) == x);
			if (n(f) >= 3 && wall.Count > 0) m |= 1;
			if (n(f) >= 2) m |= 2;
			if (left && f < 27)
			{
				int r = f % 9;
				if (r <= 6 && n(f + 1) > 0 && n(f + 2) > 0) m |= 4;
				if (r >= 1 && r <= 7 && n(f - 1) > 0 && n(f + 1) > 0) m |= 8;
				if (r >= 2 && n(f - 2) > 0 && n(f - 1) > 0) m |= 16;
			}
			return m;
		}

		void Claim(int m)
		{
			Answered();
			if (m <= 0 || (m & offered) == 0) { Step(0.3f, () => Draw(Next(lastFrom))); return; }
			RoomHand h = hands[cp];
			int t = lastTile, f = Face(t);
			if (m == 32)
			{
				h.tiles.Add(t); h.drawn = t;
				SendMeld(m);
				Step(1.5f, () => Points(cp, lastFrom));
				return;
			}
			if (m == 1)
			{
				h.melds.AddRange(TakeFace(h, f, 3)); h.kongs.Add(t); h.kongShow.Add(true);
				SendMeld(m);
				Step(0.8f, () => KongDraw(cp));
				return;
			}
			List<int> set = m == 2 ? new List<int> { TakeFace(h, f, 1)[0], TakeFace(h, f, 1)[0], t }
				: m == 4 ? new List<int> { t, TakeFace(h, f + 1, 1)[0], TakeFace(h, f + 2, 1)[0] }
				: m == 8 ? new List<int> { TakeFace(h, f - 1, 1)[0], t, TakeFace(h, f + 1, 1)[0] }
				: new List<int> { TakeFace(h, f - 2, 1)[0], TakeFace(h, f - 1, 1)[0], t };
			h.melds.AddRange(set);
			SendMeld(m);
			Step(0.8f, AskDiscard);
		}

		void SendMeld(int m)
		{
			List<object> kv = new List<object> { "evnt", "meld", "player", cp, "tile", lastTile, "meld", m };
			kv.AddRange(Sync());
			Send(RoomJson.Obj(kv.ToArray()), true);
		}

		List<int> TakeFace(RoomHand h, int face, int n)
		{
			List<int> got = h.tiles.Where(x => Face(x) == face).Take(n).ToList();
			foreach (int x in got) h.tiles.Remove(x);
			return got;
		}

		// the client's answer to giveReach: 0 pass, 6 self-drawn win, 7 reach, 8 kong (with face)
		void SelfAction(int m, int face)
		{
			RoomHand h = hands[cp];
			if (m == 6 && (offered & 1) != 0) { Answered(); SelfWin(cp); }
			else if (m == 7 && (offered & 2) != 0)
			{
				Answered();
				h.reached = true;
				Send(RoomJson.Obj("evnt", "reach", "player", cp), true);
				Step(0.5f, AskDiscard);
			}
			else if (m == 8 && (offered & 4) != 0 && KongTiles(h).Any(x => Face(x) == face)) { Answered(); Kong(cp, face); }
			else if (m == 0) { Answered(); AskDiscard(); }
		}

		// four of a face in hand (concealed kong) or the fourth of a pong (added kong); at most 4 buttons
		List<int> KongTiles(RoomHand h)
		{
			List<int> ids = new List<int>();
			foreach (IGrouping<int, int> g in h.tiles.GroupBy(Face))
			{
				bool pong = Enumerable.Range(0, h.melds.Count / 3).Any(i => Face(h.melds[3 * i]) == g.Key && Face(h.melds[3 * i + 1]) == g.Key)
					&& !h.kongs.Any(k => Face(k) == g.Key);
				if (g.Count() == 4 || pong) ids.Add(g.First());
			}
			return ids.Take(4).ToList();
		}

		void Kong(int p, int face)
		{
			RoomHand h = hands[p];
			bool added = Enumerable.Range(0, h.melds.Count / 3).Any(i => Face(h.melds[3 * i]) == face && Face(h.melds[3 * i + 1]) == face);
			if (added) { h.kongs.Add(TakeFace(h, face, 1)[0]); h.kongShow.Add(true); }
			else
			{
				List<int> four = TakeFace(h, face, 4);
				h.melds.AddRange(four.Take(3)); h.kongs.Add(four[3]); h.kongShow.Add(false);
			}
			h.drawn = 0;
			Send(RoomJson.Obj("evnt", "drawKong", "player", p, "kong", face), true);
			Step(0.8f, () => KongDraw(p));
		}

		static MjAI Analyse(RoomHand h, int extra)
		{
			List<int> c = h.tiles.ToList();
			if (extra != 0) c.Add(extra);
			c.Sort();
			MjTile[] a = new MjTile[17];
			int i = 0;
			foreach (int t in h.melds.Concat(c))
				if (i < 17) a[i++] = t;
			MjAI ai = new MjAI(a, h.melds.Count, 1, 0);
			ai.Analyze();
			return ai;
		}

		// ---- end of the hand ----

		void SelfWin(int p)
		{
			Send(RoomJson.Obj("evnt", "win", "player", p), true);
			Step(1.5f, () => Points(p, -1));
		}

		void Points(int p, int loser)
		{
			List<object> kv = new List<object> { "evnt", "points", "player", p, "chain", chain, "points", Score(p, loser < 0) };
			if (loser >= 0) { kv.Add("loser"); kv.Add(loser); }
			EndHand(p, RoomJson.Obj(kv.ToArray()));
		}

		void Exhausted() { EndHand(-1, RoomJson.Obj("evnt", "points", "player", -1, "chain", chain, "points", new int[0])); }

		void EndHand(int winner, string json)
		{
			playing = false;
			lastWinner = winner;
			wait = "next"; waitSeq++;
			Send(json, false);
		}

		// the plus layout (MjScoring): [0] fan bits, [1] small fan bits, [2] bounty tiles, [3] flowers,
		// [4] seat/round wind sets, [5] dragon sets, [6] open kongs, [7] concealed kongs
		int[] Score(int p, bool self)
		{
			RoomHand h = hands[p];
			List<int> all = h.melds.Concat(h.kongs).Concat(h.tiles).ToList();
			int[] n = new int[34];
			foreach (int t in all) n[Face(t)]++;
			int[] w = new int[8];
			int hidden = h.kongShow.Count(s => !s);
			if (self) w[0] |= 1 << 20;                                   // self-drawn
			if (h.melds.Count / 3 == hidden) w[0] |= 1 << 21;            // concealed hand
			if (self && p == 0 && throws == 0) w[0] |= 1 << 1;           // heavenly hand
			if (self && afterKong) w[0] |= 1 << 24;                      // win on a kong's replacement
			if (wall.Count == 0) w[0] |= 1 << (self ? 25 : 26);          // last tile
			List<int> suits = all.Select(Suit).Distinct().ToList();
			int numbered = suits.Count(s => s < 3);
			if (numbered == 0) w[0] |= 1 << 29;                          // all honours
			else if (numbered == 1) w[0] |= 1 << (suits.Contains(3) ? 13 : 9);   // half / full flush
			bool pongs = Enumerable.Range(0, h.melds.Count / 3).All(i => Face(h.melds[3 * i]) == Face(h.melds[3 * i + 1]));
			List<int> counts = h.tiles.GroupBy(Face).Select(g => g.Count()).ToList();
			if (pongs && counts.All(c => c == 2 || c == 3) && counts.Count(c => c == 2) == 1) w[0] |= 1 << 14;   // all pongs
			if (h.reached) w[1] |= 1 << 1;                               // ready declared
			if (!suits.Contains(3) && h.flowers.Count == 0) w[1] |= 1 << 2;   // no honours, no flowers
			w[2] = all.Count(t => bounty.Contains(Face(t)));
			w[3] = h.flowers.Count;
			for (int f = 27; f <= 30; f++)
				if (n[f] >= 3) w[4] += (f - 27 == p ? 1 : 0) + (f - 27 == round ? 1 : 0);
			for (int f = 31; f <= 33; f++)
				if (n[f] >= 3) w[5]++;
			w[6] = h.kongShow.Count(s => s);
			w[7] = hidden;
			return w;
		}

		// dealer keeps the deal on a win or a drawn hand (chain + 1), else it moves (chain 0)
		void NextHand()
		{
			wait = null;
			if (lastWinner <= 0) chain++;
			else
			{
				chain = 0;
				dealer = (dealer + 1) % 4;
				if (++game == 4) { game = 0; round++; }
			}
			if (circle == 0 || round >= circle) return;   // the room's games are played
			Send(RoomJson.Obj("evnt", "next", "chain", chain), false);
			Step(1f, StartHand);
		}

		// ---- back into a hand left by a disconnect ----

		public void Resume()
		{
			queue[0] = StartHandJson();
			JSONClass nicks = new JSONClass();
			foreach (RoomSeat s in order) nicks.Add(s.pid.ToString(), new JSONData(s.nick));
			List<object> o = new List<object> { "pid", Enumerable.Range(0, 4).Select(p => order[(dealer + p) % 4].pid), "round", round, "east", game, "timeLimit", timeLimit };
			if (custom) o.AddRange(new object[] { "circle", circle, "game", circle });
			Send(RoomJson.Obj("evnt", "bounty", "faces", bounty), false);
			Send(RoomJson.Obj("evnt", "resume", "nicks", nicks, "order", RoomJson.Node(o.ToArray()),
				"queue", JSONNode.Parse("[" + string.Join(",", queue) + "]")), false);
			string k = wait, g = give;
			int m = offered;
			if (k == "swap") Step(1.5f, EndSwap);
			else if (Asking) Step(1.5f, () => Ask(k, g, m));
			else if (pending != null) Step(1.5f, pending);
		}
	}
}

// stand-in for the maker's account server SDK: answers every call from the in-memory account, on a later frame
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace ZallaDexLogin
{
	public static class GameServer
	{
		// caches, as the SDK keeps them (rebuilt from the account before every reply)
		public static PlayerInfo playerInfo;
		public static JSONClass playerStats;
		public static JSONClass ItemList;
		public static JSONClass Achieve;
		public static JSONClass BuildReq;
		public static Friend[] FriendList;
		public static DailyMission[] Daily;
		public static DailyMission[] Trophy;
		public static Reward[] CheckinList;
		public static ZallaDexLogin.ExchangeRate[] ExchangeRate;
		public static Building[] BuildList;
		public static MailItem[] Mail;
		public static Guild[] GuildList;

		public static Account account;
		public static Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		public static double timeOffsetSeconds;
		static readonly DateTime startDate = DateTime.Today.AddHours(10);

		public static DateTime ServerTime { get { return startDate.AddSeconds(Engine.time + timeOffsetSeconds); } }
		public static Texture2D ProfilePic { get { return null; } }

		public static readonly Friend[] BotPlayers = MakeBots();
		static Friend[] MakeBots()
		{
			int[] botLevels = { 12, 7, 25, 18, 9, 31, 4, 15, 22, 6, 11, 3 };
			string[] names = { "AhLong", "MeiLing", "Kenji", "Siti", "Budi", "Hana", "Wei", "Dewi", "Rizal", "Lan", "Tomas", "Yuki" };
			Friend[] bots = new Friend[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				bots[i] = new Friend {
					id = 201 + i, nick = names[i] + "|TLE0000" + (i % 6), level = botLevels[i],
					hero = new FriendHero { type = "hero0" + (i % 3 + 1) },
					fbid = (i % 3 == 2) ? "fb" + (201 + i) : "",
					lastSeen = startDate.AddHours(-7 * i - 0.5)
				};
			}
			return bots;
		}

		static readonly Guild[] guilds = {
			new Guild { guildID = 1, guildName = "Dragon Gate", guildMaster = BotPlayers[0].nick, weekly = 152300, memberCount = 36 },
			new Guild { guildID = 2, guildName = "Red Phoenix", guildMaster = BotPlayers[6].nick, weekly = 88040, memberCount = 21 },
			new Guild { guildID = 3, guildName = "Bamboo Club", guildMaster = BotPlayers[8].nick, weekly = 40210, memberCount = 9 },
			new Guild { guildID = 4, guildName = "Lucky Seven", guildMaster = BotPlayers[10].nick, weekly = 12000, memberCount = 3 }
		};

		// the shop: items for coins, gems or credit, gems for coins or credit
		static readonly ZallaDexLogin.ExchangeRate[] exchanges = MakeExchanges();
		static ZallaDexLogin.ExchangeRate[] MakeExchanges()
		{
			List<ZallaDexLogin.ExchangeRate> l = new List<ZallaDexLogin.ExchangeRate>();
			Action<string, string, double, int> add = (f, t, p, r) => l.Add(new ZallaDexLogin.ExchangeRate { from = f, to = t, pay = p, receive = r });
			add("gem", "coin", 10, 10000); add("gem", "coin", 30, 33000); add("gem", "coin", 100, 120000);
			add("gem", "credit", 10, 100); add("gem", "credit", 50, 550);
			for (int i = 2; i <= 14; i++) add(i <= 7 ? "coin" : "gem", "FaceImage" + i.ToString("00"), i <= 7 ? 20000 : 30, 1);
			for (int i = 1; i <= 6; i++) add("gem", "SPY00" + i, 4 + i, 1);
			for (int i = 1; i <= 5; i++) add("gem", "DR00" + i, 8, 1);
			for (int i = 1; i <= 5; i++) add("gem", "SP00" + i, 12, 1);
			for (int i = 1; i <= 6; i++) add("credit", "SH00" + i, 20, 1);
			for (int i = 2; i <= 10; i++) add(i <= 5 ? "coin" : "gem", "PICITD" + i.ToString("00"), i <= 5 ? 15000 : 20, 1);
			for (int i = 2; i <= 20; i++) add(i <= 10 ? "coin" : "gem", "PICITP" + i.ToString("00"), i <= 10 ? 10000 : 15, 1);
			for (int i = 0; i <= 8; i++) add(i < 3 ? "coin" : "gem", "ITE0" + i, i < 3 ? 5000 * (i + 1) : 5 * i, 1);
			for (int i = 0; i <= 8; i++) add(i < 3 ? "coin" : "gem", "ITC0" + i, i < 3 ? 5000 * (i + 1) : 5 * i, 1);
			return l.ToArray();
		}

		// 28 days: gems every 7th day, credit on day 3 of each week, an item on day 5, coins otherwise
		static readonly Reward[] checkins = MakeCheckins();
		static Reward[] MakeCheckins()
		{
			string[] itemCycle = { "SPY001", "DR001", "SH001", "SP001" };
			Reward[] r = new Reward[28];
			for (int d = 1; d <= 28; d++)
			{
				if (d % 7 == 0) r[d - 1] = new Reward { rewardType = 0, rewardEnum = 2, amount = 5 * d / 7 };
				else if (d % 7 == 3) r[d - 1] = new Reward { rewardType = 0, rewardEnum = 1, amount = 20 };
				else if (d % 7 == 5) r[d - 1] = new Reward { rewardType = 1, item = itemCycle[d / 7], amount = 1 };
				else r[d - 1] = new Reward { rewardType = 0, rewardEnum = 0, amount = 200 + 50 * d };
			}
			return r;
		}

		class Mission
		{
			public string name, counter;
			public int goal;
			public Reward reward;
		}
		static readonly Mission[] dailies = {
			new Mission { name = "D001", counter = "play", goal = 1, reward = new Reward { rewardEnum = 0, amount = 500 } },
			new Mission { name = "D002", counter = "win", goal = 1, reward = new Reward { rewardEnum = 0, amount = 1000 } },
			new Mission { name = "D003", counter = "play", goal = 5, reward = new Reward { rewardEnum = 2, amount = 2 } },
			new Mission { name = "D004", counter = "selfDraw", goal = 1, reward = new Reward { rewardEnum = 1, amount = 5 } },
			new Mission { name = "D005", counter = "checkin", goal = 1, reward = new Reward { rewardEnum = 0, amount = 300 } }
		};
		// trophies: lifetime counters; the reward is the title item of the trophy's name
		static readonly Mission[] trophies = {
			new Mission { name = "TLE00001", counter = "win", goal = 1 },
			new Mission { name = "TLE00002", counter = "win", goal = 10 },
			new Mission { name = "TLE00003", counter = "level", goal = 5 },
			new Mission { name = "TLE00004", counter = "topCoin", goal = 100000 },
			new Mission { name = "TLE00005", counter = "coinBuy", goal = 1 }
		};

		class ChatLine { public int chatID; public string nick, msg; }
		static int lastChatID;
		static Dictionary<int, List<ChatLine>> chats = new Dictionary<int, List<ChatLine>>();
		static string[] botLines = { "Hello everyone!", "Anyone up for a game?", "Nice win yesterday.", "Good luck today!" };

		static Dictionary<string, Ranking[]> leaderboards = new Dictionary<string, Ranking[]>();

		// ---- login and caches ----

		public static void login(string playerName, ZallaDexProfileCallback cb)
		{
			if (!accounts.TryGetValue(playerName, out account))
			{
				account = new Account { name = playerName, pid = "1." + (accounts.Count + 1).ToString("0000") };
				for (int i = 0; i < 6; i++) account.friends[BotPlayers[i].id] = i < 2 ? 0 : 2;
				account.bank.cooldown = ServerTime.AddSeconds(-10800);
				accounts[playerName] = account;
			}
			leaderboards.Clear();
			Sync();
			Reply(cb, null, account.pid);
		}

		static void Sync()
		{
			Account a = account;
			if (a == null) return;
			RollDay(a);
			DateTime now = ServerTime;
			playerInfo = new PlayerInfo {
				pid = a.pid, nick = a.name, fbID = a.fbID, googleID = a.googleID, guildID = a.guildID, guildRole = a.guildRole,
				canCheckin = a.lastCheckin.Date < now.Date, checkinRow = CheckinRow(a), checkinRewardO = a.checkinRewardO
			};
			playerStats = Stats(a);
			ItemList = new JSONClass();
			foreach (KeyValuePair<string, int> kv in a.items) ItemList[kv.Key].AsInt = kv.Value;
			Achieve = new JSONClass();
			Achieve["gemBought"].AsInt = a.gemBought;
			Achieve["win"].AsInt = a.win;
			Achieve["played"].AsInt = a.played;
			if (BuildReq == null)
			{
				BuildReq = new JSONClass();
				for (int r = 2; r <= 200; r++)
				{
					JSONClass req = new JSONClass();
					req["type"] = "coinProd";
					req["rank"].AsInt = r;
					req["currency"] = "coin";
					req["price"].AsInt = UpgradePrice(r);
					BuildReq["array"].Add(req);
				}
			}
			BuildList = new Building[] { new Building { id = a.bank.id, type = a.bank.type, rank = a.bank.rank, upgrade = a.bank.upgrade, cooldown = a.bank.cooldown } };
			FriendList = a.friends.OrderBy(kv => kv.Value).ThenBy(kv => kv.Key)
				.Select(kv => Bot(kv.Key).Copy(kv.Value)).ToArray();
			Daily = dailies.Select(m => MakeMission(m, a.Today(m.counter), a.dailyCollected.Contains(m.name))).ToArray();
			Trophy = trophies.Select(m => MakeMission(m, Lifetime(a, m.counter), a.trophiesCollected.Contains(m.name))).ToArray();
			CheckinList = checkins.Select(r => Copy(r)).ToArray();
			ExchangeRate = exchanges.Select(e => new ZallaDexLogin.ExchangeRate { from = e.from, to = e.to, pay = e.pay, receive = e.receive }).ToArray();
			Mail = a.mail.Select(m => new MailItem { id = m.id, from = m.from, msg = m.msg, isRead = m.isRead }).ToArray();
			GuildList = guilds.Select(g => new Guild {
				guildID = g.guildID, guildName = g.guildName, guildMaster = g.guildMaster, weekly = g.weekly,
				memberCount = Math.Min(36, g.memberCount + (a.guildID == g.guildID ? 1 : 0)) }).ToArray();
		}

		static JSONClass Stats(Account a)
		{
			JSONClass stats = new JSONClass();
			stats["playerLvl"].AsInt = a.level;
			stats["xp"].AsInt = a.xp;
			stats["xphi"].AsInt = XpFor(a.level);
			stats["topPoint"].AsInt = a.topPoint;
			stats["win"].AsInt = a.win;
			stats["coin"].AsDouble = a.coin;
			stats["topCoin"].AsDouble = a.topCoin;
			stats["gem"].AsInt = a.gem;
			stats["credit"].AsInt = a.credit;
			stats["checkVail"].AsInt = a.checkVail;
			return stats;
		}

		static DailyMission MakeMission(Mission m, int count, bool collected)
		{
			Reward r = m.reward != null ? Copy(m.reward) : new Reward { rewardType = 1, item = m.name, amount = 1 };
			return new DailyMission { TrophyName = m.name, reward = r, collected = collected, achieved = count >= m.goal,
				progress = Math.Min(count, m.goal).ToString("N0") + "/" + m.goal.ToString("N0") };
		}

		static Reward Copy(Reward r) { return new Reward { rewardType = r.rewardType, rewardEnum = r.rewardEnum, amount = r.amount, item = r.item }; }

		static int Lifetime(Account a, string counter)
		{
			switch (counter)
			{
			case "win": return a.win;
			case "level": return a.level;
			case "topCoin": return (int)Math.Min(a.topCoin, int.MaxValue);
			case "coinBuy": return a.coinBuys;
			}
			return 0;
		}

		static void RollDay(Account a)
		{
			if (a.dailyDate == ServerTime.Date) return;
			a.dailyDate = ServerTime.Date;
			a.today.Clear();
			a.dailyCollected.Clear();
		}

		static int CheckinRow(Account a)
		{
			DateTime today = ServerTime.Date;
			if (a.lastCheckin.Date < today.AddDays(-1)) return 0;
			if (a.lastCheckin.Date < today && a.checkinRow >= 28) return 0;
			return a.checkinRow;
		}

		static Friend Bot(int id) { return BotPlayers.FirstOrDefault(b => b.id == id); }
		static int XpFor(int level) { return 100 * level; }
		static int UpgradePrice(int rank) { return 100 * (rank + 1); }
		static int Production(int rank) { return rank < 2 ? 20 : UpgradePrice(rank) / 10; }

		static void Reply(ZallaDexProfileCallback cb, string error, string message)
		{
			Engine.Schedule(() => { Sync(); if (cb != null) cb(error, message); });
		}

		static void ReplyJson(ZallaDexJsonCallback cb, string error, JSONClass json)
		{
			Engine.Schedule(() => { Sync(); if (cb != null) cb(error, json); });
		}

		static void Count(Account a, string counter)
		{
			RollDay(a);
			a.today[counter] = a.Today(counter) + 1;
		}

		// the stats a query may name; coin, gem and credit are also the wallet's currencies
		static readonly string[] statKeys = { "coin", "topCoin", "gem", "credit", "checkVail" };

		static double Stat(Account a, string key)
		{
			switch (key)
			{
			case "coin": return a.coin;
			case "topCoin": return a.topCoin;
			case "gem": return a.gem;
			case "credit": return a.credit;
			case "checkVail": return a.checkVail;
			}
			return 0;
		}

		static void SetStat(Account a, string key, double value)
		{
			switch (key)
			{
			case "coin": a.coin = value; break;
			case "topCoin": a.topCoin = value; break;
			case "gem": a.gem = (int)value; break;
			case "credit": a.credit = (int)value; break;
			case "checkVail": a.checkVail = (int)value; break;
			}
			if (a.coin > a.topCoin) a.topCoin = a.coin;
		}

		static void Earn(Account a, string currency, double n)
		{
			if (currency == "coin" || currency == "gem" || currency == "credit") SetStat(a, currency, Stat(a, currency) + n);
			else a.AddItem(currency, (int)n);
		}

		static void GiveReward(Account a, Reward r)
		{
			if (r.rewardType == 1) a.AddItem(r.item, r.amount);
			else Earn(a, CurrencyName(r.rewardEnum), r.amount);
		}

		static string CurrencyName(int rewardEnum) { return rewardEnum == 2 ? "gem" : rewardEnum == 1 ? "credit" : "coin"; }

		static void AddXp(Account a, int n)
		{
			a.xp += n;
			while (a.xp >= XpFor(a.level))
			{
				a.xp -= XpFor(a.level);
				a.level++;
			}
		}

		static bool LoggedIn(ZallaDexProfileCallback cb)
		{
			if (account != null) return true;
			Reply(cb, "not logged in", null);
			return false;
		}

		// ---- calls ----

		public static void EmptyCallback(string error, string message) { }

		public static void statsQuery(StatsQuery query, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			string k = query.key;
			double n = query.amount;
			if (Array.IndexOf(statKeys, k) < 0) { Reply(cb, "unknown stat " + k, null); return; }
			double have = Stat(a, k);
			if (n < 0) { Reply(cb, "bad amount", null); return; }
			if (query.action == StatsAction.spend)
			{
				if (n > have) { Reply(cb, "not enough " + k, null); return; }
				have -= n;
			}
			else if (query.action == StatsAction.earn) have += n;
			else have = (k == "topCoin") ? Math.Max(have, n) : n;
			SetStat(a, k, have);
			Reply(cb, null, have.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void itemQuery(ItemQuery query, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			string item = query.item;
			int n = Math.Max(1, query.amount);
			if (query.action == ItemAction.use)
			{
				if (a.Item(item) < n) { Reply(cb, "item not owned: " + item, null); return; }
				a.AddItem(item, -n);
				Reply(cb, null, a.Item(item).ToString());
				return;
			}
			ZallaDexLogin.ExchangeRate ex = exchanges.FirstOrDefault(e => e.to == item && e.receive == 1);
			if (ex == null) { Reply(cb, "not for sale: " + item, null); return; }
			double price = ex.pay * n;
			if (Stat(a, ex.from) < price) { Reply(cb, "not enough " + ex.from, null); return; }
			Earn(a, ex.from, -price);
			a.AddItem(item, n);
			if (ex.from == "coin") a.coinBuys++;
			Reply(cb, null, a.Item(item).ToString());
		}

		public static void currencyExchange(string from, string to, double pay, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			ZallaDexLogin.ExchangeRate ex = exchanges.FirstOrDefault(e => e.from == from && e.to == to && Math.Abs(e.pay - pay) < 1e-6);
			if (ex == null) { Reply(cb, "no such exchange", null); return; }
			if (Stat(a, from) < pay) { Reply(cb, "not enough " + from, null); return; }
			Earn(a, from, -pay);
			Earn(a, to, ex.receive);
			Reply(cb, null, ex.receive.ToString());
		}

		public static void buildQuery(BuildQuery query, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			Building b = a.bank;
			if (query.buildID != b.id) { Reply(cb, "no such building", null); return; }
			DateTime now = ServerTime;
			switch (query.action)
			{
			case BuildAction.collect:
				double secs = Math.Min(21600, Math.Max(0, (now - b.cooldown).TotalSeconds));
				int reward = (int)(Production(b.rank) * secs / 2160);
				b.cooldown = now;
				Earn(a, "coin", reward);
				Reply(cb, null, "{\"reward\":" + reward + "}");
				return;
			case BuildAction.upgrade:
				if (b.upgrade > 0) { Reply(cb, "upgrade in progress", null); return; }
				if (b.rank >= 200) { Reply(cb, "top rank", null); return; }
				int price = UpgradePrice(b.rank + 1);
				if (a.coin < price) { Reply(cb, "not enough coin", null); return; }
				Earn(a, "coin", -price);
				b.upgrade = b.rank + 1;
				Reply(cb, null, "{\"upgrade\":" + b.upgrade + "}");
				return;
			default:
				if (b.upgrade <= 0) { Reply(cb, "no upgrade to complete", null); return; }
				b.rank = b.upgrade;
				b.upgrade = 0;
				Reply(cb, null, "{\"rank\":" + b.rank + "}");
				return;
			}
		}

		public static void friendQuery(FriendAction action, string target, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			int id;
			if (!int.TryParse(target, out id) || Bot(id) == null) { Reply(cb, "no such player: " + target, null); return; }
			int state;
			bool known = a.friends.TryGetValue(id, out state);
			switch (action)
			{
			case FriendAction.add:
				if (known) { Reply(cb, state == 2 ? "already friends" : "request pending", null); return; }
				a.friends[id] = 1;
				break;
			case FriendAction.confirm:
				if (!known || state != 0) { Reply(cb, "no request to confirm", null); return; }
				a.friends[id] = 2;
				break;
			case FriendAction.cxlAdd:
				if (!known || state != 1) { Reply(cb, "no request to cancel", null); return; }
				a.friends.Remove(id);
				break;
			default:
				if (!known) { Reply(cb, "not a friend", null); return; }
				a.friends.Remove(id);
				break;
			}
			Reply(cb, null, target);
		}

		public static void dailyQuery(string trophyName, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			RollDay(a);
			Mission m = dailies.FirstOrDefault(d => d.name == trophyName);
			if (m == null) { Reply(cb, "no such mission", null); return; }
			if (a.dailyCollected.Contains(m.name)) { Reply(cb, "already collected", null); return; }
			if (a.Today(m.counter) < m.goal) { Reply(cb, "not achieved", null); return; }
			a.dailyCollected.Add(m.name);
			GiveReward(a, m.reward);
			Reply(cb, null, m.name);
		}

		public static void trophyQuery(string trophyName, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			Mission m = trophies.FirstOrDefault(d => d.name == trophyName);
			if (m == null) { Reply(cb, "no such trophy", null); return; }
			if (a.trophiesCollected.Contains(m.name)) { Reply(cb, "already collected", null); return; }
			if (Lifetime(a, m.counter) < m.goal) { Reply(cb, "not achieved", null); return; }
			a.trophiesCollected.Add(m.name);
			a.AddItem(m.name, 1);
			Reply(cb, null, m.name);
		}

		public static void achieveQuery(ZallaDexProfileCallback cb) { if (LoggedIn(cb)) Reply(cb, null, string.Empty); }
		public static void dailyDoneQuery(ZallaDexProfileCallback cb) { if (LoggedIn(cb)) Reply(cb, null, string.Empty); }
		public static void missionQuery(int type, ZallaDexProfileCallback cb) { if (LoggedIn(cb)) Reply(cb, null, string.Empty); }

		public static void addXP(int xp, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			AddXp(account, Math.Max(0, xp));
			Reply(cb, null, account.level.ToString());
		}

		public static void getMail(ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Reply(cb, null, account.mail.Count.ToString());
		}

		public static void checkIn(ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			DateTime now = ServerTime;
			if (a.lastCheckin.Date >= now.Date) { Reply(cb, "already checked in today", null); return; }
			a.checkinRow = CheckinRow(a) + 1;
			a.lastCheckin = now;
			GiveReward(a, checkins[a.checkinRow - 1]);
			Count(a, "checkin");
			Reply(cb, null, a.checkinRow.ToString());
		}

		public static void checkInMJ(int diceSum, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Account a = account;
			DateTime now = ServerTime;
			if (a.lastDiceCheckin.Date >= now.Date) { Reply(cb, "already checked in today", null); return; }
			if (diceSum < 3 || diceSum > 18) { Reply(cb, "bad dice", null); return; }
			a.lastDiceCheckin = now;
			a.checkinRewardO = diceSum * 100;
			Earn(a, "coin", a.checkinRewardO);
			Reply(cb, null, a.checkinRewardO.ToString());
		}

		public static void bindFB(ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			if (account.fbID.Length > 0) { Reply(cb, "already bound to FB", null); return; }
			account.fbID = "fb" + account.pid.Replace(".", "");
			Reply(cb, null, account.fbID);
		}

		public static void bindG(ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			if (account.googleID.Length > 0) { Reply(cb, "already bound to Google", null); return; }
			account.googleID = "g" + account.pid.Replace(".", "");
			Reply(cb, null, account.googleID);
		}

		public static void retreiveLeaderboard(string board, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			if (board != "playerLvl") { Reply(cb, "no such leaderboard", null); return; }
			Account a = account;
			leaderboards[board] = BotPlayers.Select(b => new Ranking { nick = b.nick, score = b.level })
				.Concat(new[] { new Ranking { nick = a.name + "|TLECMN00", score = a.level } })
				.OrderByDescending(r => r.score).ToArray();
			Reply(cb, null, board);
		}

		public static Ranking[] readLeaderboard(string board)
		{
			Ranking[] r;
			return leaderboards.TryGetValue(board, out r) ? r : null;
		}

		public static void reportBattle(JSONClass result, ZallaDexJsonCallback cb)
		{
			Account a = account;
			if (a == null || result == null) { ReplyJson(cb, a == null ? "not logged in" : "no result", null); return; }
			int winner = result["winner"].AsInt;
			string mode = result["gameMode"];
			double coin = result["coin"].AsDouble;
			if (mode == "cheatExpert" || mode == "cheatAdv") a.credit = Math.Max(0, a.credit + (int)Math.Round(coin));
			else a.coin = Math.Max(0, a.coin + coin);
			if (a.coin > a.topCoin) a.topCoin = a.coin;
			a.played++;
			Count(a, "play");
			bool won = winner == 1 || winner == 2;
			if (won)
			{
				a.win++;
				Count(a, "win");
				if (winner == 2) Count(a, "selfDraw");
				a.topPoint = Math.Max(a.topPoint, result["point"].AsInt);
			}
			float xpUp = result["xpUp"].AsFloat;
			AddXp(a, (int)((won ? 20 : 5) * (xpUp > 0 ? xpUp : 1)));
			ReplyJson(cb, null, Stats(a));
		}

		// guild chat: the player's guild, or the open lobby channel (0) when in none
		static List<ChatLine> Chat()
		{
			int g = account != null ? account.guildID : 0;
			List<ChatLine> log;
			if (!chats.TryGetValue(g, out log))
			{
				chats[g] = log = new List<ChatLine>();
				for (int i = 0; i < 3; i++)
					log.Add(new ChatLine { chatID = ++lastChatID, nick = BotPlayers[(g * 3 + i) % BotPlayers.Length].nick, msg = botLines[(g + i) % botLines.Length] });
			}
			return log;
		}

		public static void readChat(ZallaDexJsonCallback cb, ChatChannel channel, int lastID = 0)
		{
			if (account == null) { ReplyJson(cb, "not logged in", null); return; }
			JSONClass json = new JSONClass();
			json["array"] = new JSONArray();
			foreach (ChatLine l in Chat().Where(c => c.chatID > lastID).OrderByDescending(c => c.chatID).Take(20))
			{
				JSONClass line = new JSONClass();
				line["chatID"].AsInt = l.chatID;
				line["nick"] = l.nick;
				line["msg"] = l.msg;
				json["array"].Add(line);
			}
			ReplyJson(cb, null, json);
		}

		public static void sendChat(string msg, ChatChannel channel, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			if (string.IsNullOrEmpty(msg)) { Reply(cb, "empty message", null); return; }
			if (msg.Length > 140) msg = msg.Substring(0, 140);
			List<ChatLine> log = Chat();
			ChatLine line = new ChatLine { chatID = ++lastChatID, nick = account.name + "|TLECMN00", msg = msg };
			log.Add(line);
			account.sentChats.Add(msg);
			// a guild mate answers a little later
			Friend bot = BotPlayers[line.chatID % BotPlayers.Length];
			Engine.Schedule(() => log.Add(new ChatLine { chatID = ++lastChatID, nick = bot.nick, msg = botLines[line.chatID % botLines.Length] }), 2f);
			Reply(cb, null, line.chatID.ToString());
		}

		public static void joinGuild(int guildID, ZallaDexProfileCallback cb)
		{
			if (!LoggedIn(cb)) return;
			Guild g = guilds.FirstOrDefault(x => x.guildID == guildID);
			if (g == null) { Reply(cb, "no such guild", null); return; }
			if (account.guildID > 0) { Reply(cb, "already in a guild", null); return; }
			if (g.memberCount >= 36) { Reply(cb, "guild full", null); return; }
			account.guildID = guildID;
			account.guildRole = 1;
			Reply(cb, null, g.guildName);
		}

		public static void inviteFB(string title, ZallaDexInviteCallback cb)
		{
			Account a = account;
			if (a == null) { Engine.Schedule(() => { if (cb != null) cb("not logged in", null); }); return; }
			Friend[] invited = BotPlayers.Where(b => !a.friends.ContainsKey(b.id) && !a.invited.Contains(b.id)).ToArray();
			a.invited.AddRange(invited.Select(b => b.id));
			string[] names = invited.Select(b => b.nick.Split('|')[0]).ToArray();
			Engine.Schedule(() => { Sync(); if (cb != null) cb(null, names); });
		}

		public static void shareToFB(string link, string title, string caption, string description, string picture)
		{
			if (account != null) account.shares.Add(title + "|" + caption + "|" + description + "|" + link + "|" + picture);
		}

		public static void LoadFbProfilePic(string fbid, ZallaDexPictureCallback cb)
		{
			Engine.Schedule(() => { if (cb != null) cb("no picture for " + fbid, null); });
		}
	}
}

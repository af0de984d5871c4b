// stand-in for the maker's account server: one player's record as the server keeps it
using System;
using System.Collections.Generic;

namespace ZallaDexLogin
{
	public class Account
	{
		public string name;
		public string pid;
		public string fbID = "";
		public string googleID = "";
		public double coin = 30000;
		public double topCoin = 30000;
		public int gem = 50;
		public int credit = 10;
		public int level = 1;
		public int xp;
		public int topPoint;
		public int win;
		public int played;
		public int checkVail;
		public int gemBought;
		public int coinBuys;
		public int guildID;
		public int guildRole;
		// item key -> count (keys with no count are removed)
		public Dictionary<string, int> items = new Dictionary<string, int> {
			{"SPY001", 3}, {"SPY002", 1}, {"DR001", 2}, {"SP001", 1}, {"SH001", 2},
			{"FaceImage02", 1}, {"PICITD02", 1}, {"PICITP02", 1}
		};
		// bot id -> friendship: 0 request received, 1 request sent, 2 friends
		public Dictionary<int, int> friends = new Dictionary<int, int>();
		public List<int> invited = new List<int>();
		public Building bank = new Building { id = 1, type = "coinProd", rank = 1 };
		public DateTime lastCheckin = DateTime.MinValue;
		public int checkinRow;
		public DateTime lastDiceCheckin = DateTime.MinValue;
		public int checkinRewardO;
		// daily counters ("play", "win", "selfDraw", "checkin") of dailyDate, and the dailies collected that day
		public DateTime dailyDate;
		public Dictionary<string, int> today = new Dictionary<string, int>();
		public List<string> dailyCollected = new List<string>();
		public List<string> trophiesCollected = new List<string>();
		public List<MailItem> mail = new List<MailItem>();
		public List<string> shares = new List<string>();
		public List<string> sentChats = new List<string>();

		public int Today(string counter)
		{
			int n;
			return today.TryGetValue(counter, out n) ? n : 0;
		}

		public int Item(string key)
		{
			int n;
			return key != null && items.TryGetValue(key, out n) ? n : 0;
		}

		public void AddItem(string key, int n)
		{
			int left = Item(key) + n;
			if (left > 0) items[key] = left; else items.Remove(key);
		}
	}
}

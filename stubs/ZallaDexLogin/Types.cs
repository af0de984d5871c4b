// stand-in for the maker's account server SDK: its callbacks, actions, queries and the records it caches
using System;

namespace ZallaDexLogin
{
	public delegate void ZallaDexProfileCallback(string error, string message);
	public delegate void ZallaDexJsonCallback(string error, SimpleJSON.JSONClass json);
	public delegate void ZallaDexInviteCallback(string error, string[] friends);
	public delegate void ZallaDexPictureCallback(string error, UnityEngine.Texture2D picture);

	public enum StatsAction { earn = 0, spend = 1, set = 2 }
	public enum ItemAction { use = 0, buy = 1 }
	public enum FriendAction { add = 0, delete = 1, confirm = 2, cxlAdd = 3 }
	public enum BuildAction { complete = 0, upgrade = 1, collect = 2 }
	public enum ChatChannel { Guild = 0 }

	public class StatsQuery
	{
		public StatsAction action;
		public string key;
		public double amount;
		public StatsQuery(StatsAction action, string key, double amount) { this.action = action; this.key = key; this.amount = amount; }
	}

	public class ItemQuery
	{
		public ItemAction action;
		public string item;
		public int amount;
		public ItemQuery(ItemAction action, string item, int amount) { this.action = action; this.item = item; this.amount = amount; }
	}

	public class BuildQuery
	{
		public BuildAction action;
		public int buildID;
		public string buildType;
		public int param;
		public BuildQuery(BuildAction action, int buildID, int param) { this.action = action; this.buildID = buildID; this.param = param; }
		public BuildQuery(BuildAction action, int buildID, string buildType, int param) : this(action, buildID, param) { this.buildType = buildType; }
	}

	public class PlayerInfo
	{
		public string pid;
		public string nick;
		public string fbID = "";
		public string googleID = "";
		public int guildID;
		public int guildRole;
		public bool canCheckin;
		public int checkinRow;
		public int checkinRewardO;
	}

	public class FriendHero
	{
		public string type;
	}

	public class Friend
	{
		public int id;
		public string fbid = "";
		public int friendship;
		public FriendHero hero;
		public string nick;
		public int level;
		public DateTime lastSeen;

		public Friend Copy(int friendship)
		{
			Friend f = (Friend)MemberwiseClone();
			f.friendship = friendship;
			return f;
		}
	}

	public class Guild
	{
		public int guildID;
		public string guildName;
		public string guildMaster;
		public int weekly;
		public int memberCount;
	}

	public class Reward
	{
		public int rewardType;
		public int rewardEnum;
		public int amount;
		public string item;
	}

	public class DailyMission
	{
		public string TrophyName;
		public Reward reward;
		public bool collected;
		public bool achieved;
		public string progress;
	}

	public class ExchangeRate
	{
		public string from;
		public string to;
		public double pay;
		public int receive;
	}

	public class Ranking
	{
		public string nick;
		public int score;
	}

	public class Building
	{
		public int id;
		public string type;
		public int rank;
		public int upgrade;
		public DateTime cooldown;
	}

	public class MailItem
	{
		public int id;
		public string from;
		public string msg;
		public bool isRead;
	}
}

// stand-in for the maker's room server: the rooms, the room list and the client's connection
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using ZallaDexLogin;

namespace ZalladexConnection
{
	public class MultiplayerNetwork
	{
		static MultiplayerNetwork _instance;
		public static MultiplayerNetwork instance { get { if (_instance == null) _instance = new MultiplayerNetwork(); return _instance; } }

		static NetworkJsonCallback receiver;
		static NetworkDisconnectCallback disconnectCB;
		public static void RegisterEventReceiver(NetworkJsonCallback cb) { receiver = cb; }
		public static void RegisterDisconnectCB(NetworkDisconnectCallback cb) { disconnectCB = cb; }

		internal static System.Random rng = new System.Random(1);
		public List<GameRoom> rooms = new List<GameRoom>();
		public GameRoom current;     // the room the client sits in
		public GameRoom unfinished;  // a hand left by Disconnect, offered back
		int nextRoomID = 101;

		// the connection: events wait in the inbox while the app is in the background; its heartbeat stops then,
		// and after `timeout` seconds the server drops the client (the disconnect callback runs when the app is back)
		public const float timeout = 30f;
		readonly List<string> inbox = new List<string>();
		bool dropped, beating;
		int clientPid;
		float lastBeat, awaySince = -1;
		int beatGen;

		MultiplayerNetwork()
		{
			// normal rooms: open public, two players public, private hosted by a friend, private hosted by a stranger, full
			Seed(11, 8, 2, -1, 0);
			Seed(12, 5, 0, -1, 1, 7);
			Seed(13, 3, 2, 2, 2);
			Seed(12, 8, 0, 8, 8, 9);
			Seed(11, 5, 0, -1, 6, 10, 11, 7);
			// cheat rooms: open public, private hosted by a friend, full
			Seed(21, 8, 3, -1, 10);
			Seed(22, 5, 1, 4, 4, 5);
			Seed(23, 3, 1, -1, 0, 1, 9, 11);
		}

		internal static int ClientPid { get { return Int32.Parse(GameServer.playerInfo.pid.Replace(".", "")); } }

		// the connection belongs to the logged-in account: another account's room and unfinished hand are closed
		void Session()
		{
			if (clientPid == ClientPid) return;
			LeaveAll();
			clientPid = ClientPid;
		}

		void Seed(int type, int limit, int mode, int hostBot, params int[] bots)
		{
			Friend[] all = GameServer.BotPlayers;
			GameRoom r = new GameRoom(this, nextRoomID++, type, limit, mode, hostBot < 0 ? 1 : all[hostBot % all.Length].id);
			r.Seed(bots.Select(i => BotSeat(all[i % all.Length])).ToList());
			rooms.Add(r);
		}

		internal static RoomSeat BotSeat(Friend f) { return new RoomSeat { pid = f.id, nick = f.nick.Split('|')[0], pic = f.id % 14 }; }

		internal RoomSeat FreeBot(List<RoomSeat> taken)
		{
			List<Friend> free = GameServer.BotPlayers.Where(b => !taken.Any(s => s.pid == b.id)).ToList();
			if (free.Count > 0) return BotSeat(free[rng.Next(free.Count)]);
			int n = 900 + taken.Count;
			return new RoomSeat { pid = n, nick = "Bot" + n, pic = n % 14 };
		}

		public void ListRoom(string roomTypes, string timeLimits, string modes, NetworkJsonCallback cb)
		{
			Session();
			Func<string, List<int>> ints = s => (s ?? "").Split(',').Select(x => { int n; return int.TryParse(x.Trim(), out n) ? n : -1; }).ToList();
			List<int> types = ints(roomTypes), limits = ints(timeLimits), ms = ints(modes);
			IEnumerable<string> list = rooms.Where(r => !r.started && types.Contains(r.roomType) && limits.Contains(r.timeLimit) && ms.Contains(r.mode)).Select(r => r.ListJson());
			Reply(cb, "{\"rooms\":[" + string.Join(",", list) + "]}");
		}

		public void CheckForUnfinishedRoom(NetworkJsonCallback cb)
		{
			Session();
			if (current != null && current.playing)
				Disconnect();   // asked from the lobby: the table is gone
			Reply(cb, RoomJson.Obj("action", unfinished != null ? 1 : 0));
		}

		public void CreateRoom(NetworkJsonCallback cb, int roomType, int timeLimit, int mode, bool isPrivate)
		{
			Session();
			LeaveAll();
			bool ok = (roomType >= 11 && roomType <= 13 || roomType >= 21 && roomType <= 23) && (timeLimit == 3 || timeLimit == 5 || timeLimit == 8);
			if (!ok) { Reply(cb, RoomJson.Obj("room", 0)); return; }
			GameRoom r = new GameRoom(this, nextRoomID++, roomType, timeLimit, mode, isPrivate ? ClientPid : 1);
			rooms.Add(r);
			Enter(r, cb);
		}

		public void JoinCustomRoom(NetworkJsonCallback cb, int roomID, int port)
		{
			Session();
			LeaveAll();
			GameRoom r = rooms.FirstOrDefault(x => x.id == roomID && x.port == port && !x.started && x.seats.Count < 4);
			if (r == null) { Reply(cb, RoomJson.Obj("room", 0)); return; }
			Enter(r, cb);
		}

		void Enter(GameRoom r, NetworkJsonCallback cb)
		{
			Connect(r);
			r.AddClient();
			Reply(cb, RoomJson.Obj("room", 1 | (r.mode & 2), "roomID", r.id, "port", r.port));
		}

		public void JoinCreateRoom(NetworkJsonCallback cb, int roomType)
		{
			Session();
			if (unfinished != null)
			{
				GameRoom u = unfinished;
				unfinished = null;
				Connect(u);
				Reply(cb, RoomJson.Obj("resume", 1, "roomType", u.roomType, "mode", u.mode, "roomID", u.id));
				Engine.Schedule(() => { if (current == u) u.Resume(); }, 0.4f);
				return;
			}
			LeaveAll();
			int mode = 2 | (roomType == 5 || roomType == 7 || roomType == 9 ? 1 : 0);
			Connect(new GameRoom(this, nextRoomID++, roomType, 8, mode, 1));
			current.AddClient();
			Reply(cb, RoomJson.Obj("roomType", roomType, "mode", mode, "roomID", current.id));
		}

		public void Query(TcpFormPlain form)
		{
			GameRoom r = current;
			if (r != null)
				Engine.Schedule(() => { if (current == r) r.Form(form); }, 0.05f);
		}

		// a new connection: the room's dice come from the game's seeded Random, so a run can be repeated
		void Connect(GameRoom r)
		{
			rng = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
			current = r;
			dropped = false;
			awaySince = -1;
			inbox.Clear();
			Beat();
		}

		public void Disconnect()
		{
			GameRoom r = current;
			inbox.Clear();
			if (r == null) return;
			current = null;
			r.token++;
			if (r.playing) unfinished = r;
			else Close(r);
		}

		void LeaveAll()
		{
			if (unfinished != null) Close(unfinished);
			if (current != null) Close(current);
			unfinished = current = null;
			inbox.Clear();
			dropped = false;
		}

		void Close(GameRoom r)
		{
			r.token++;
			if (r.seeded) r.Reset();
			else rooms.Remove(r);
		}

		internal void Deliver(GameRoom r, string json)
		{
			if (current != r) return;
			if (Engine.focused && inbox.Count == 0) { if (receiver != null) receiver(JSONNode.Parse(json) as JSONClass); return; }
			inbox.Add(json);
			Beat();
		}

		// the heartbeat, every frame while connected (restarted if a scene load dropped it)
		void Beat()
		{
			if (beating && Engine.time - lastBeat < 0.2f) return;
			beating = true;
			lastBeat = Engine.time;
			int g = ++beatGen;
			Engine.Schedule(() => Beat(g));
		}

		void Beat(int g)
		{
			if (g != beatGen) return;
			lastBeat = Engine.time;
			if (!Engine.focused)
			{
				if (awaySince < 0) awaySince = Engine.time;
				if (current != null && Engine.time - awaySince >= timeout) { Disconnect(); dropped = true; }
			}
			else
			{
				awaySince = -1;
				if (dropped) { dropped = false; if (disconnectCB != null) disconnectCB(); }
				while (inbox.Count > 0 && current != null)
				{
					string json = inbox[0];
					inbox.RemoveAt(0);
					if (receiver != null) receiver(JSONNode.Parse(json) as JSONClass);
				}
			}
			if (current != null || dropped || inbox.Count > 0) Engine.Schedule(() => Beat(g));
			else beating = false;
		}

		static void Reply(NetworkJsonCallback cb, string json)
		{
			Engine.Schedule(() => { if (cb != null) cb(JSONNode.Parse(json) as JSONClass); }, 0.2f);
		}
	}

	// events are written as JSON text (SimpleJSON's writer) and parsed for each delivery, so the resume queue keeps them as text
	static class RoomJson
	{
		public static string Obj(params object[] kv) { return Node(kv).ToString(); }

		public static JSONClass Node(params object[] kv)
		{
			JSONClass o = new JSONClass();
			for (int i = 0; i + 1 < kv.Length; i += 2)
				o.Add((string)kv[i], Value(kv[i + 1]));
			return o;
		}

		static JSONNode Value(object v)
		{
			if (v == null) return new JSONData((string)null);
			if (v is JSONNode) return (JSONNode)v;
			if (v is string) return new JSONData((string)v);
			if (v is bool) return new JSONData((bool)v);
			if (v is IEnumerable)
			{
				JSONArray a = new JSONArray();
				foreach (object x in (IEnumerable)v) a.Add(Value(x));
				return a;
			}
			return new JSONData(Convert.ToInt32(v, CultureInfo.InvariantCulture));
		}
	}
}

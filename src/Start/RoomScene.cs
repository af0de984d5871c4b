// The scene objects of the online rooms: room lists, the players popup, the create-room panel.
using UnityEngine;
using static SceneKit;

public static class RoomScene
{
	public static GameObject roomList;
	public static GameObject cheatRoomList;
	public static GameObject createRoom;

	public static void Build()
	{
		// Create-room comes first: both list builders add a Create opener pointing at createRoom,
		// which would still be null otherwise.
		BuildCreateRoom();
		BuildRoomList();
		BuildCheatRoomList();
	}

	static void BuildRoomList()
	{
		roomList = Root("Rooms", false);
		Transform t = roomList.transform;
		GameObject list = Node(t, "List");
		MjRoomList rl = list.AddComponent<MjRoomList>();
		rl.panel = list.AddComponent<UIPanel>();
		list.AddComponent<UIScrollView>();
		// The players popup is a sibling of the list under the panel root, built hidden.
		rl.showPlayer = ShowPlayer(t);

		// The inactive room row is the list's template; it has a sprite, a collider for clicks,
		// labels and a Players button bound to ShowPlayers by name.
		GameObject item = Node(list.transform, "Room", false);
		MjRoomItem ri = item.AddComponent<MjRoomItem>();
		item.AddComponent<UISprite>().spriteName = "RoomItem";
		item.AddComponent<BoxCollider>();
		ri.availLable = Label(item.transform, "Type");
		ri.roundLabel = Label(item.transform, "Games");
		ri.timeLabel = Label(item.transform, "Time");
		ri.playerCountLabel = Label(item.transform, "Need");
		// The Plus label shows the text plus; the cheat-room row assigns a node of that name to
		// its swap-time label instead.
		ri.plus = Label(item.transform, "Plus", "plus");
		ri.dim = Add<UISprite>(item.transform, "Dim");
		ri.dim.spriteName = "dim";
		Button(item.transform, "Players", ri, "ShowPlayers");
		rl.template = ri;

		Opener(t, "Create", createRoom);
		Close(roomList);
	}

	/// <summary>
	/// Same layout as BuildRoomList, with CheatRoomList and CheatRoomItem in place of the normal
	/// list and row.
	/// </summary>
	static void BuildCheatRoomList()
	{
		cheatRoomList = Root("CheatRooms", false);
		Transform t = cheatRoomList.transform;
		GameObject list = Node(t, "List");
		CheatRoomList rl = list.AddComponent<CheatRoomList>();
		rl.panel = list.AddComponent<UIPanel>();
		list.AddComponent<UIScrollView>();
		rl.showPlayer = ShowPlayer(t);

		GameObject item = Node(list.transform, "Room", false);
		CheatRoomItem ri = item.AddComponent<CheatRoomItem>();
		item.AddComponent<UISprite>().spriteName = "RoomItem";
		item.AddComponent<BoxCollider>();
		ri.availLable = Label(item.transform, "Type");
		ri.roundLabel = Label(item.transform, "Games");
		ri.timeLabel = Label(item.transform, "Time");
		ri.swapTimeLabel = Label(item.transform, "Plus", "plus");
		ri.playerCountLabel = Label(item.transform, "Need");
		ri.dim = Add<UISprite>(item.transform, "Dim");
		ri.dim.spriteName = "dim";
		Button(item.transform, "Players", ri, "ShowPlayers");
		rl.template = ri;

		Opener(t, "Create", createRoom);
		Close(cheatRoomList);
	}

	/// <summary>
	/// Builds a hidden popup with host and guest labels; its Close button comes from Hide, so it
	/// deactivates only the popup and leaves the room list open.
	/// </summary>
	static MjShowPlayer ShowPlayer(Transform parent)
	{
		GameObject go = Node(parent, "Players", false);
		MjShowPlayer sp = go.AddComponent<MjShowPlayer>();
		sp.host = Label(go.transform, "Host");
		sp.players = Label(go.transform, "Guests");
		Hide(go);
		return sp;
	}

	static void BuildCreateRoom()
	{
		createRoom = Root("CreateRoom", false);
		Transform t = createRoom.transform;
		CustomizeMatch cm = createRoom.AddComponent<CustomizeMatch>();
		// Button groups in display order; the index matches the name, so numGameButtons[2] is
		// Games4 and m_setTaiDeiButtons holds seven stake buttons.
		cm.typeButtons = Generics(t, "Public", "Private");
		cm.numGameButtons = Generics(t, "Games1", "Games2", "Games4");
		cm.timeLimitButtons = Generics(t, "Time8", "Time5", "Time3");
		cm.ruleButtons = Generics(t, "Standard", "Plus");
		cm.m_setTaiDeiButtons = Generics(t, "Stake0", "Stake1", "Stake2", "Stake3", "Stake4", "Stake5", "Stake6");
		// Coin hints, one hidden label per amount, for example Coins5000 showing 5000.
		Transform hint = Node(t, "Need").transform;
		cm.lable0 = Hint(hint, "0");
		cm.lable1000 = Hint(hint, "1000");
		cm.lable5000 = Hint(hint, "5000");
		cm.lable10000 = Hint(hint, "10000");
		cm.lable20000 = Hint(hint, "20000");
		cm.lable100000 = Hint(hint, "100000");
		cm.lable300000 = Hint(hint, "300000");
		cm.gotoshop = Node(t, "Shop", false);
		Label(cm.gotoshop.transform, "Label", "gotoShop");
		Button(t, "Confirm", cm, "Confirm");
		Close(createRoom);
	}

	/// <summary>
	/// Makes one active node per name with a ButtonGeneric and its sprite, starting at SetBtn_Off;
	/// an empty names list gives an empty array.
	/// </summary>
	static ButtonGeneric[] Generics(Transform parent, params string[] names)
	{
		ButtonGeneric[] b = new ButtonGeneric[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			GameObject go = Node(parent, names[i]);
			b[i] = go.AddComponent<ButtonGeneric>();
			b[i].sprite = go.AddComponent<UISprite>();
			b[i].sprite.spriteName = "SetBtn_Off";
		}
		return b;
	}

	static UILabel Hint(Transform parent, string coins)
	{
		UILabel l = Label(parent, "Coins" + coins, coins);
		l.gameObject.SetActive(false);
		return l;
	}
}

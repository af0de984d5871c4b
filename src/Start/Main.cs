/*
 * Starts the program: MjStart builds every scene through the engine, then runs frames until the
 * login is done or a frame limit is reached. Program plays through the console only if the login
 * succeeded. MjLogin owns the login flag: it clears it when it wakes, asks the game server on
 * Start, and on success copies the player's stats into MjSave before setting it.
 */
using System;
using UnityEngine;
using ZallaDexLogin;
using SimpleJSON;

public static class MjStart
{
	public static string playerName = "Player";

	public static void Load(string name)
	{
		playerName = string.IsNullOrEmpty(name) ? "Player" : name;
		Engine.sceneBuilder = BuildScene;
		Engine.LoadScene();
		// At most 300 frames; stops early once logged in and the loading window is hidden.
		for (int i = 0; i < 300 && (!MjLogin.loggedIn || Loading.isShowing); i++)
		{
			Engine.Frame();
		}
	}

	static void BuildScene()
	{
		LobbyScene.Build();
		ShopScene.Build();
		SocialScene.Build();
		TableScene.Build();
		RoomScene.Build();
		LobbyScene.Link();
	}
}

class Program
{
	static void Main(string[] args)
	{
		MjStart.Load(args.Length > 0 ? args[0] : "Player");
		if (!MjLogin.loggedIn)
		{
			Environment.ExitCode = 1;	// the login failed (its error is printed): there is no lobby to play
			return;
		}
		Player.Run(Console.In, Console.Out);
	}
}

public class MjLogin : MonoBehaviour
{
	public static bool loggedIn;
	public string playerName;

	void Awake()
	{
		loggedIn = false;
	}

	void Start()
	{
		GameServer.login(playerName, OnLogin);
	}

	void OnLogin(string error, string message)
	{
		// On error only a log line is written; loggedIn stays false, so the frame loop runs out
		// and Main exits with code 1.
		if (error != null)
		{
			Debug.Log("login: " + error);
			return;
		}
		MjSave save = MjSave.instance;
		JSONNode stats = GameServer.playerStats;
		// A nick such as "Ann|X" gives name Ann and title X; without a bar the title is null, and
		// a null nick falls back to playerName.
		string[] nick = (GameServer.playerInfo.nick ?? playerName).Split('|');
		save.playerName = nick[0];
		save.playerTitle = nick.Length > 1 ? nick[1] : null;
		save.level = stats["playerLvl"].AsInt;
		save.xp = stats["xp"].AsInt;
		save.win = stats["win"].AsInt;
		save.topPoint = stats["topPoint"].AsInt;
		save.credit = stats["credit"].AsInt;
		save.gem = stats["gem"].AsInt;
		save.coin = stats["coin"].AsDouble;
		save.topCoin = stats["topCoin"].AsDouble;
		save.checkVail = stats["checkVail"].AsInt;
		foreach (ExchangeRate ex in GameServer.ExchangeRate)
		{
			// Exchange targets lacking sprite info get a 40 by 40 entry; existing entries are
			// kept.
			if (!CheckinTab.itemSpriteInfo.ContainsKey(ex.to))
				CheckinTab.itemSpriteInfo[ex.to] = new SpriteInfo(ex.to, 40, 40);
		}
		loggedIn = true;
		MjHUD.instance.Init();
	}
}

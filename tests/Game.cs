using System.Linq;
using UnityEngine;
using Xunit;

// Statics live for the whole process, as in one run of the game: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the start's scene with a new account, as `dotnet run` does, and drives it with the player's commands.
static class Game
{
	static int count;
	public static string playerName;

	public static void Start()
	{
		// Each test starts from a new account, so no save left by an earlier test is loaded.
		PlayerPrefs.DeleteAll();
		// A fixed seed makes the deals and the bots' play repeat from run to run.
		Random.InitState(7);
		MainHall.godMode = 0;
		// These statics outlive a test; a cheat room sets godMode to 3.
		MjGameControl.GameMode = GameMode.SinglePlayer;
		playerName = "Tester" + (++count);
		MjStart.Load(playerName);
		// Only errors raised after loading count in the tests' final checks.
		Engine.errors.Clear();
	}

	public static string Run(string commands)
	{
		return Player.Run(commands);
	}

	public static bool Active(string path)
	{
		GameObject g = Engine.Find(path);
		// The cast makes this a plain reference check, so the overloaded == of Unity objects is
		// not used.
		return (object)g != null && g.activeInHierarchy;
	}

	// the lines of `show PATH` that hold part, but for tiles' backs
	public static string[] Lines(string path, string part)
	{
		return Player.Run("show " + path).Split('\n').Where(l => l.Contains(part) && !l.Contains("/back: ")).Select(l => l.TrimEnd('\r')).ToArray();
	}

	// what `show PATH` prints for the object itself
	public static string Show(string path)
	{
		foreach (string line in Player.Run("show " + path).Split('\n'))
		{
			if (line.StartsWith(path + ": "))
				return line.Substring(path.Length + 2).TrimEnd('\r');
		}
		return null;
	}
}

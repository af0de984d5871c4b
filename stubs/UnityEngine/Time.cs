// Unity engine stand-in: Time (game time from the frame loop), Debug, Input, Application.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
		public static float deltaTime { get { return Engine.frameTime * scale; } }
		public static float unscaledDeltaTime { get { return Engine.frameTime; } }
		public static float time { get { return (float)Engine.scaledTime; } }
		public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
	}

	// No touch screen or keyboard: the Player drives the game through messages instead.
	public static class Input
	{
		public static int touchCount { get { return 0; } }
	}

	public static class Application
	{
		// There is one scene (the start's): every level index reloads it at the end of the current frame.
		public static void LoadLevel(int index) { Engine.loadRequested = true; }
	}
}

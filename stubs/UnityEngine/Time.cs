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
		public static void LogWarning(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	// No touch screen or keyboard: the Player drives the game through messages instead.
	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public static class Application
	{
		internal static bool quitRequested;
		public static string openedURL;
		// There is one scene (the start's): every level index reloads it at the end of the current frame.
		public static void LoadLevel(int index) { Engine.loadRequested = true; }
		public static void LoadLevel(string name) { Engine.loadRequested = true; }
		public static void Quit() { quitRequested = true; }
		public static void OpenURL(string url) { openedURL = url; }
	}
}

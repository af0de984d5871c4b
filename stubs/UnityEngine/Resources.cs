// Unity engine stand-in: Resources (the asset database the start registers) and the asset types Sprite, Texture, Texture2D.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Stand-in only: the object becomes an asset (out of the scene, no lifecycle of its own); Load(path) returns it.
		public static void Register(string path, GameObject prefab)
		{
			prefab.asset = true;
			prefab.transform.Move(null);
			assets[Key(path)] = prefab;
			Engine.Sync(prefab);
		}

		public static Object Load(string path) { return assets.TryGetValue(Key(path), out Object o) ? o : null; }
		public static T Load<T>(string path) where T : Object
		{
			Object o = Load(path);
			if (o is T t) return t;
			return o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T)) ? g.GetComponent<T>() : null;
		}

		internal static IEnumerable<GameObject> Prefabs()
		{
			foreach (Object o in assets.Values) if (o is GameObject g && !g.destroyed) yield return g;
		}

		static string Key(string path) { return path.Trim().Trim('/'); }
	}

	/// <summary>
	/// Sprite carries no data here, unlike Unity's, which has a texture, rect and pivot.
	/// </summary>
	public class Sprite : Object { }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}

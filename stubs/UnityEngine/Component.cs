// Unity engine stand-in: Component, Behaviour, Collider, BoxCollider, Renderer, SpriteRenderer.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name
		{
			get { return (object)go != null ? go.name : base.name; }
			set { if ((object)go != null) go.name = value; else base.name = value; }
		}
		// Unity 4 shortcut: the object's Collider, null when it has none.
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				// While Engine is deferring, OnEnable or OnDisable waits for its next Sync; Unity
				// calls it as soon as enabled changes.
				if (this is MonoBehaviour b && !Engine.deferring) Engine.Refresh(b);
			}
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}

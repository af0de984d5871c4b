// Unity engine stand-in: UnityEngine.GameObject (components, active state, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, asset, isRoot;
		readonly Transform t;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool sceneRoot)
		{
			this.name = name;
			t = new Transform();
			Attach(t);
			if (sceneRoot) Engine.AddRoot(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!active || destroyed) return false;
				Transform p = t.parentT;
				return (object)p != null ? p.gameObject.activeInHierarchy : isRoot;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Sync(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour b) Engine.behaviours.Add(b);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return t;
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			// While Engine is deferring, Awake and OnEnable wait for a later Sync; Unity calls
			// them inside AddComponent on an active object.
			Engine.Sync(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T found && !c.destroyed) return found;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T found && !c.destroyed) list.Add(found);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (g.destroyed || !includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (c is T found && !c.destroyed) list.Add(found);
			foreach (Transform child in g.t.children.ToArray()) Collect(child.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			// Inactive objects are searched too; Unity's parameterless GetComponentInParent
			// returns only components on active objects.
			for (Transform p = t; (object)p != null; p = p.parentT)
			{
				T found = p.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { Send(methodName, null); }
		public void SendMessage(string methodName, object value) { Send(methodName, new object[] { value }); }
		void Send(string methodName, object[] args)
		{
			// Components without a matching method are skipped silently; Unity's SendMessage by
			// default logs an error when no component receives it.
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Engine.Message(b, methodName, args);
		}
	}
}

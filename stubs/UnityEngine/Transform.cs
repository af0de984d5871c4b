// Unity engine stand-in: Transform (hierarchy and positions; position = parent's position + localPosition).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 position
		{
			get { return (object)parentT != null ? parentT.position + localPosition : localPosition; }
			set { localPosition = (object)parentT != null ? value - parentT.position : value; }
		}

		// Setting parent keeps the world position, as in Unity.
		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			Move(p);
			if (worldPositionStays) position = world;
			Engine.Sync(gameObject);
		}

		// Re-links without lifecycle: null makes the object a scene root (unless it is an asset).
		internal void Move(Transform p)
		{
			if ((object)parentT != null) parentT.children.Remove(this);
			else Engine.RemoveRoot(gameObject);
			Link(p);
		}
		internal void Link(Transform p)
		{
			parentT = p;
			if ((object)p != null) p.children.Add(this);
			else if (!gameObject.asset) Engine.AddRoot(gameObject);
		}

		public Transform root { get { return (object)parentT != null ? parentT.root : this; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public int GetSiblingIndex() { return (object)parentT != null ? parentT.children.IndexOf(this) : Engine.roots.IndexOf(gameObject); }
		public void SetAsLastSibling() { if ((object)parentT != null) { parentT.children.Remove(this); parentT.children.Add(this); } }
		public void SetAsFirstSibling() { if ((object)parentT != null) { parentT.children.Remove(this); parentT.children.Insert(0, this); } }

		// Direct child by name; "a/b" descends.
		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.children) if (c.gameObject.name == part && !c.gameObject.destroyed) { next = c; break; }
				if ((object)next == null) return null;
				cur = next;
			}
			return cur;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}

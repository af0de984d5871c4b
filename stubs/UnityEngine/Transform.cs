// Unity engine stand-in: Transform (hierarchy and positions; position = parent's position + localPosition).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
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
		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 world = position;
				Move(value);
				position = world;
				Engine.Sync(gameObject);
			}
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

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
	}
}

// Unity engine stand-in: UnityEngine.Object (names, Unity-style null, Instantiate with field remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object exists) { return (object)exists != null && !exists.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return (T)(Object)CloneTree(g, NewMap());
			if (original is Component c)
			{
				var map = NewMap();
				CloneTree(c.gameObject, map);
				return (T)map[c];
			}
			// Other objects get a shallow member-wise copy that shares arrays and referenced
			// objects and keeps the original name, whereas Unity copies serialised data into new
			// arrays and appends (Clone) to the name.
			var copy = (Object)original.MemberwiseClone();
			copy.destroyed = false;
			return (T)copy;
		}

		static Dictionary<object, object> NewMap() { return new Dictionary<object, object>(ReferenceEqualityComparer.Instance); }

		// Clones a GameObject tree: a new scene root, fields remapped into the copy, lifecycle as on Instantiate.
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var pairs = new List<Component>();
			GameObject dst = CopyObjects(src, map, pairs);
			foreach (Component c in pairs) CopyFields(c, (Component)map[c], map);
			dst.name = src.name + "(Clone)";
			dst.transform.Move(null);
			Engine.Sync(dst);
			return dst;
		}

		static GameObject CopyObjects(GameObject src, Dictionary<object, object> map, List<Component> pairs)
		{
			var dst = new GameObject(src.name, false);
			dst.active = src.active;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(n);
				map[c] = n;
				pairs.Add(c);
			}
			foreach (Transform child in src.transform.children)
				if (!child.gameObject.destroyed) CopyObjects(child.gameObject, map, pairs).transform.Link(dst.transform);
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && !Engine.IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, Remap(f.GetValue(src), map));
			if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object) return map.TryGetValue(v, out object n) ? n : v;
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
				return na;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (object x in (IList)v) nl.Add(Remap(x, map));
				return nl;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate))
			{
				// serialised plain objects (e.g. EventDelegate) are copied, their references remapped, as Unity's clone does
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, Remap(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
	}
}

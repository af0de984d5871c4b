// Unity engine stand-in: the deterministic frame loop (1 frame = 1/30 s), lifecycle, coroutines, Schedule, Fill, Find, LoadScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float frameTime = 1f / 30f;
		public static Action sceneBuilder;
		public static readonly List<string> errors = new List<string>();	// exceptions caught in messages, coroutines and scheduled actions
		public static bool focused = true;	// false while the app is in the background (`focus off`): frames run only the Schedule'd actions of the outside world
		public static float time { get { return (float)unscaledTime; } }

		internal class Timed { public double due; public int frame, seq; public bool scaled; public Action action; public MonoBehaviour owner; public string method; }

		internal static int frameCount, seq;
		internal static double unscaledTime, scaledTime;
		internal static bool deferring, loadRequested;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timed> schedules = new List<Timed>(), invokes = new List<Timed>();
		static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static bool IsEngineBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(Transform) || t == typeof(object);
		}
		internal static void AddRoot(GameObject g) { if (!g.isRoot) { g.isRoot = true; roots.Add(g); } }
		internal static void RemoveRoot(GameObject g) { if (g.isRoot) { g.isRoot = false; roots.Remove(g); } }

		// ---- frame loop ----
		public static void Frame()
		{
			frameCount++;
			unscaledTime = frameCount / 30.0;
			if (focused) scaledTime += frameTime * (double)Time.timeScale;
			RunDue(schedules);
			if (focused)
			{
				RunStarts();
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (b.isOn && b.started) Message(b, "Update", null);
				RunDue(invokes);
				foreach (Coroutine c in coroutines.ToArray())
					if (!c.done && c.waitingOn == null && Ready(c)) Step(c);
				coroutines.RemoveAll(c => c.done);
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (b.isOn && b.started) Message(b, "LateUpdate", null);
			}
			behaviours.RemoveAll(b => b.destroyed);
			if (loadRequested) LoadScene();
		}

		// Start for every behaviour switched on since the last frame
		internal static void RunStarts()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.isOn && !b.started) { b.started = true; Message(b, "Start", null); }
		}

		public static void Wait(float seconds)
		{
			int n = (int)Math.Ceiling(seconds * 30.0 - 1e-4);
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Schedule(Action action, float seconds = 0)
		{
			schedules.Add(new Timed { action = action, due = unscaledTime + seconds, frame = frameCount, seq = seq++ });
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new Timed { owner = owner, method = method, due = scaledTime + delay, frame = frameCount, seq = seq++, scaled = true });
		}

		static void RunDue(List<Timed> list)
		{
			List<Timed> due = list.FindAll(t => t.frame < frameCount && (t.scaled ? scaledTime : unscaledTime) >= t.due - 1e-6);
			due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
			foreach (Timed t in due)
			{
				if (!list.Remove(t)) continue;
				if (t.action != null) { Guard("scheduled action", t.action); continue; }
				if (!t.owner) continue;
				if (!Message(t.owner, t.method, null)) Report(t.owner.GetType().Name + ".Invoke", new MissingMethodException(t.owner.GetType().Name, t.method));
			}
		}

		// ---- messages ----
		// Calls an instance method by name (any visibility, declared on the class or a base); IEnumerator results run as coroutines.
		internal static bool Message(MonoBehaviour b, string name, object[] args)
		{
			Type type = b.GetType();
			int argc = args == null ? 0 : args.Length;
			var key = (type, name, argc);
			if (!messageCache.TryGetValue(key, out MethodInfo m))
				messageCache[key] = m = FindMessage(type, name, argc);
			if (m == null) return false;
			object result = null;
			try { result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Report(type.Name + "." + name, e.InnerException); }
			catch (ArgumentException e) { Report(type.Name + "." + name, e); }
			if (result is IEnumerator routine) b.StartCoroutine(routine);
			return true;
		}

		static MethodInfo FindMessage(Type type, string name, int argc)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				MethodInfo fallback = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethod) continue;
					int n = m.GetParameters().Length;
					if (n == argc) return m;
					if (n == 0) fallback = m;
				}
				if (fallback != null) return fallback;
			}
			return null;
		}

		internal static void Report(string where, Exception e)
		{
			errors.Add(where + ": " + e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(where + ": " + e);
		}
		static void Guard(string where, Action action)
		{
			try { action(); } catch (Exception e) { Report(where, e); }
		}

		// ---- lifecycle ----
		internal static List<GameObject> Tree(GameObject g, List<GameObject> list = null)
		{
			list = list ?? new List<GameObject>();
			list.Add(g);
			foreach (Transform c in g.transform.children.ToArray()) Tree(c.gameObject, list);
			return list;
		}
		internal static List<GameObject> SceneObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Tree(r, list);
			return list;
		}

		internal static void Sync(GameObject g) { if (!deferring) Sync(Tree(g)); }
		// Awake for every newly active object first, then OnEnable/OnDisable where the state changed.
		internal static void Sync(List<GameObject> list)
		{
			foreach (GameObject g in list)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b && !b.awoken && !b.destroyed && g.activeInHierarchy) { b.awoken = true; Message(b, "Awake", null); }
			foreach (GameObject g in list)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b) Refresh(b);
		}
		internal static void Refresh(MonoBehaviour b)
		{
			bool live = !b.destroyed && b.gameObject.activeInHierarchy;
			bool on = live && b.awoken && b.enabledFlag;
			if (on != b.isOn) { b.isOn = on; Message(b, on ? "OnEnable" : "OnDisable", null); }
			if (!live && b.routines.Count > 0) b.StopAllCoroutines();
		}

		static void End(List<GameObject> list)
		{
			foreach (GameObject g in list)
				foreach (Component c in g.components)
					if (c is MonoBehaviour b && b.isOn) { b.isOn = false; Message(b, "OnDisable", null); }
			foreach (GameObject g in list)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour b) End(b);
					c.destroyed = true;
				}
				g.destroyed = true;
			}
		}
		static void End(MonoBehaviour b)
		{
			if (b.isOn) { b.isOn = false; Message(b, "OnDisable", null); }
			if (b.awoken && !b.destroyed) Message(b, "OnDestroy", null);
			b.destroyed = true;
			b.StopAllCoroutines();
			invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			// An inactive or destroyed owner gets a coroutine that is already done and nothing
			// runs; Unity also refuses to start it on an inactive object but logs an error, which
			// this stub does not.
			if (routine == null || !owner || !owner.gameObject.activeInHierarchy) { co.done = true; return co; }
			owner.routines.Add(co);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static bool Ready(Coroutine c)
		{
			if (frameCount <= c.lastFrame) return false;
			if (c.wait is WaitForSeconds) return scaledTime >= c.resumeAt - 1e-6;
			if (c.wait is WaitForSecondsRealtime) return unscaledTime >= c.resumeAt - 1e-6;
			return true;
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = frameCount;
			bool more = false;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(co.owner.GetType().Name + " coroutine", e); }
			if (co.done) return;
			if (!more) { Finish(new List<Coroutine> { co }); return; }
			object y = co.routine.Current;
			co.wait = y;
			if (y is WaitForSeconds w) co.resumeAt = scaledTime + w.seconds;
			else if (y is WaitForSecondsRealtime r) co.resumeAt = unscaledTime + r.waitTime;
			else if (y is Coroutine || y is IEnumerator)
			{
				Coroutine child = y as Coroutine ?? co.owner.StartCoroutine((IEnumerator)y);
				if (!child.done) { co.waitingOn = child; child.waiters.Add(co); }
			}
		}

		// Ends the coroutines, then resumes (this frame) whoever waited for them.
		internal static void Finish(List<Coroutine> list)
		{
			var wake = new List<Coroutine>();
			foreach (Coroutine c in list)
			{
				if (c.done) continue;
				c.done = true;
				c.owner.routines.Remove(c);
				wake.AddRange(c.waiters);
			}
			foreach (Coroutine w in wake)
			{
				if (w.done || w.waitingOn == null || !w.waitingOn.done) continue;
				w.waitingOn = null;
				Step(w);
			}
		}

		// ---- scenes ----
		public static void LoadScene()
		{
			loadRequested = false;
			var old = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Tree(r, old);
			End(old);
			foreach (GameObject g in old) if (g.isRoot) RemoveRoot(g);
			coroutines.RemoveAll(c => c.done);
			schedules.Clear();
			invokes.RemoveAll(i => !i.owner);
			behaviours.RemoveAll(b => b.destroyed);
			bool was = deferring;
			deferring = true;
			try
			{
				if (sceneBuilder != null) Guard("sceneBuilder", sceneBuilder);
				var all = SceneObjects();
				foreach (GameObject a in Resources.Prefabs()) Tree(a, all);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray()) FillFields(c, 0, new HashSet<Type>());
			}
			finally { deferring = was; }
			if (!deferring) Sync(SceneObjects());
		}

		// Scene filling: null public Component/GameObject fields (and null elements of such arrays/lists) get a blank child.
		public static void Fill(Component c)
		{
			bool was = deferring;
			deferring = true;
			try { FillFields(c, 0, new HashSet<Type>()); }
			finally { deferring = was; }
			Sync(c.gameObject);
		}

		static bool Fillable(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !IsEngineBase(t) || t == typeof(Transform);
		}

		static void FillFields(Component c, int depth, HashSet<Type> chain)
		{
			// Only public instance fields are read, so a private field marked SerializeField is
			// never filled, though Unity serializes it. Unity leaves an unassigned object
			// reference null; here a null GameObject or Component field gets a new child named
			// after the field, or the scene's own instance of a singleton type, and null strings,
			// arrays, lists and curves become empty ones.
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), true)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(c);
				Type elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (Fillable(ft)) { if (v == null) f.SetValue(c, Blank(c, f.Name, ft, depth, chain)); }
				else if (v is IList list && elem != null && Fillable(elem))
				{
					for (int i = 0; i < list.Count; i++)
						if (list[i] == null) list[i] = Blank(c, f.Name + i, elem, depth, chain);
				}
				else if (v == null)
				{
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(elem, 0));
					else if (elem != null || ft == typeof(AnimationCurve)) f.SetValue(c, Activator.CreateInstance(ft));
				}
			}
		}

		static object Blank(Component owner, string name, Type type, int depth, HashSet<Type> chain)
		{
			if (IsSingleton(type))
				foreach (GameObject g in SceneObjects())
				{
					Component found = g.GetComponent(type);
					if (found != null && found.GetType() == type) return found;
				}
			// A type already being filled higher up, or a blank past seven nested levels, stays
			// null, which ends self-referencing fills.
			if (depth > 6 || chain.Contains(type)) return null;
			var blank = new GameObject(name, false);
			blank.transform.Link(owner.transform);
			if (type == typeof(GameObject)) return blank;
			Component comp = blank.AddComponent(type);
			chain.Add(type);
			FillFields(comp, depth + 1, chain);
			chain.Remove(type);
			return comp;
		}

		// A class with a static "instance" of its own type: a scene links the one in the scene instead of a blank.
		static bool IsSingleton(Type type)
		{
			FieldInfo f = type.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
			if (f != null) return f.FieldType.IsAssignableFrom(type);
			PropertyInfo p = type.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
			return p != null && p.PropertyType.IsAssignableFrom(type);
		}

		// PATH: names joined by '/', "name[k]" = the k-th sibling of that name (from 0); active or not.
		public static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			GameObject cur = null;
			foreach (string part in path.Trim().Trim('/').Split('/'))
			{
				string n = part;
				int k = 0, open = part.LastIndexOf('[');
				if (part.EndsWith("]") && open > 0 && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out k)) n = part.Substring(0, open);
				GameObject next = null;
				foreach (GameObject g in Kids(cur))
					if (g.name == n && k-- == 0) { next = g; break; }
				if ((object)next == null) return null;
				cur = next;
			}
			return cur;
		}

		internal static List<GameObject> Kids(GameObject g)
		{
			if ((object)g == null) return roots.FindAll(r => !r.destroyed);
			var list = new List<GameObject>();
			foreach (Transform c in g.transform.children) if (!c.gameObject.destroyed) list.Add(c.gameObject);
			return list;
		}

		public static string PathOf(GameObject g)
		{
			Transform p = g.transform.parentT;
			List<GameObject> sibs = Kids((object)p == null ? null : p.gameObject);
			List<GameObject> same = sibs.FindAll(s => s.name == g.name);
			string seg = same.Count > 1 ? g.name + "[" + same.IndexOf(g) + "]" : g.name;
			return (object)p == null ? seg : PathOf(p.gameObject) + "/" + seg;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}

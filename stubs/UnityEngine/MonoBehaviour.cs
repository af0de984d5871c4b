// Unity engine stand-in: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, isOn, started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			for (Type t = GetType(); t != null && !Engine.IsEngineBase(t); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return StartCoroutine((IEnumerator)m.Invoke(this, null));
			}
			return null;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.Stop(new List<Coroutine> { routine }); }
		public void StopCoroutine(IEnumerator routine) { Engine.Stop(routines.FindAll(c => c.routine == routine)); }
		public void StopAllCoroutines() { if (routines.Count > 0) Engine.Stop(new List<Coroutine>(routines)); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	// The handle StartCoroutine returns; yielding it waits for that coroutine to end.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int lastFrame;
		internal object wait;
		internal double resumeAt;
		internal Coroutine waitingOn;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime;
		double until = -1;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Engine.unscaledTime + waitTime;
				if (Engine.unscaledTime < until - 1e-6) return true;
				until = -1;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
}

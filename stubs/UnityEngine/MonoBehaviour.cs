// Unity engine stand-in: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, isOn, started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		/// <summary>
		/// Only these overloads exist here. Unity can also start and stop coroutines by method
		/// name, and it offers InvokeRepeating and CancelInvoke.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { Engine.Finish(new List<Coroutine> { routine }); }
		public void StopAllCoroutines() { if (routines.Count > 0) Engine.Finish(new List<Coroutine>(routines)); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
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

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
	}
}

// Stands in for NGUI's EventDelegate: an Inspector-style callback, either a delegate or a target + method name.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate {
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName { get; set; }
	Callback mCallback;

	public EventDelegate(Callback call) {
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName) {
		this.target = target;
		this.methodName = methodName;
	}

	// Target + method name: looked up by the current name on every call (callers retarget it at run time), as the engine sends a message.
	public void Execute() {
		if (target != null && !string.IsNullOrEmpty(methodName)) {
			if (!Engine.Message(target, methodName, null))
				Debug.Log("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
		}
		else if (mCallback != null) {
			mCallback();
		}
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		for (int i = 0; i < list.Count; ) {
			EventDelegate del = list[i];
			if (del != null) {
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
			}
			++i;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call) {
		if (list == null) return null;
		// A repeated callback is added again; NGUI returns the one already listed.
		EventDelegate del = new EventDelegate(call);
		list.Add(del);
		return del;
	}
}

// Stands in for NGUI's UIEventListener: the click handler the Player's tap calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

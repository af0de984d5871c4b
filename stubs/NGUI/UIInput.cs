// Stands in for NGUI's UIInput: a text field whose value changes fire onChange; the Player's type submits it.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
	public static UIInput current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public bool isSelected { get; set; }
	string mValue = "";

	public string value {
		get { return mValue; }
		set {
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			// As NGUI: a change made inside a change handler does not fire again.
			if (current == null) {
				current = this;
				try {
					EventDelegate.Execute(onChange);
				}
				finally {
					current = null;
				}
			}
		}
	}
}

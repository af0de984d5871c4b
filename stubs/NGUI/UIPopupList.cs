// Stands in for NGUI's UIPopupList: a drop-down whose picked value fires onChange with current set.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour {
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isLocalized;
	string mSelectedItem;

	public string value {
		get { return mSelectedItem; }
		set {
			// Fires on an unchanged value too, unlike NGUI.
			mSelectedItem = value;
			UIPopupList old = current;
			current = this;
			try {
				EventDelegate.Execute(onChange);
			}
			finally {
				current = old;
			}
		}
	}

	public void Clear() {
		items.Clear();
	}

	public void AddItem(string text) {
		items.Add(text);
	}
}

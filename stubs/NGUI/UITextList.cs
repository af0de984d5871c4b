// Stands in for NGUI's UITextList: keeps the added lines and writes them into its label.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour {
	public UILabel textLabel;
	public List<string> paragraphs = new List<string>();
	float mScroll;

	public float scrollValue {
		get { return mScroll; }
		set { mScroll = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}

	public void Clear() {
		paragraphs.Clear();
		UpdateLabel();
	}

	public void Add(string text) {
		paragraphs.Add(text ?? "");
		UpdateLabel();
	}

	void UpdateLabel() {
		if (textLabel != null) textLabel.text = string.Join("\n", paragraphs);
	}
}

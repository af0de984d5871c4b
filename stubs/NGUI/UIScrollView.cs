// Stands in for NGUI's UIScrollView: moves its panel's content (position and clip offset together).
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	public float scrollStep = 250f;

	public UIPanel panel {
		get {
			UIPanel p = GetComponent<UIPanel>();
			if (p == null && transform.parent != null) p = transform.parent.GetComponent<UIPanel>();
			return p;
		}
	}

	// A positive delta (wheel down / right arrow) moves the content left by one step.
	public void Scroll(float delta) {
		MoveRelative(new Vector3(-delta * scrollStep, 0f, 0f));
	}

	public void MoveRelative(Vector3 relative) {
		UIPanel p = panel;
		Transform t = p != null ? p.transform : transform;
		t.localPosition += relative;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}
}

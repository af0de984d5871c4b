// Stands in for NGUI's UIWidget: colour, alpha, depth and size held as state, nothing drawn.
using UnityEngine;

public class UIWidget : UIRect {
	Color mColor = new Color(1f, 1f, 1f, 1f);
	public int depth;
	public int width = 100;
	public int height = 100;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha {
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>
	/// Does nothing here; NGUI rounds the widget's position to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect() {
	}
}

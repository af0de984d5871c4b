// Stands in for NGUI's UIPanel: a clipping area whose clip offset scrolls its content.
using UnityEngine;

public class UIPanel : UIRect {
	float mAlpha = 1f;
	public Vector2 clipOffset { get; set; }

	public override float alpha {
		get { return mAlpha; }
		// Kept unclamped; NGUI's panel clamps alpha to 0..1.
		set { mAlpha = value; }
	}
}

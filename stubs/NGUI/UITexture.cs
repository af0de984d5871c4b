// Stands in for NGUI's UITexture: holds the texture it would show.
using UnityEngine;

public class UITexture : UIWidget {
	public Texture mainTexture { get; set; }
}

// Stands in for NGUI's UI2DSprite: holds the Unity sprite it would show.
using UnityEngine;

public class UI2DSprite : UIWidget {
	public Sprite sprite2D { get; set; }
}

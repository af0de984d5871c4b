/*
 * Exposes the sprite array through instance, the last awakened TileSprite.
 */
using UnityEngine;

public class TileSprite : MonoBehaviour
{
	public static TileSprite instance;
	public Sprite[] sprites;

	void Awake()
	{
		instance = this;
	}

	
}

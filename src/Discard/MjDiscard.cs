/*
 * Holds the discard pile as parallel lists of tiles and their pooled sprites, laid out in rows of
 * 15. Discard adds a visible tile and decrements MjGameControl.TileLeft for its face. DiscardInvis
 * adds a hidden tile without that decrement. RemoveLast and Restart release sprites back to the
 * pool. Every method here keeps the two lists the same length.
 */
using System.Collections.Generic;
using UnityEngine;

public class MjDiscard : MBehaviour
{
	public static MjDiscard instance;
	public SpriteRenderer border;
	private List<MjTile> discardPile = new List<MjTile>();
	private List<SpriteSet> pileSprites = new List<SpriteSet>();

	public static MjTile LastTile
	{
		get {
			// An empty pile yields MjTile.none instead of throwing.
			if (instance.discardPile.Count == 0) {
				return MjTile.none;
			}

			return instance.discardPile[instance.discardPile.Count - 1];
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void Discard(MjTile tile)
	{
		discardPile.Add(tile);
		pileSprites.Add(DiscardTile.SetFace(tile.sprite, transform, pilePosition(discardPile.Count - 1)));
		MjGameControl.TileLeft[tile.face]--;
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("tile");
	}

	public void DiscardInvis(MjTile tile)
	{
		discardPile.Add(tile);
		pileSprites.Add(DiscardTile.SetFace(tile.sprite, transform, pilePosition(discardPile.Count - 1)));
		pileSprites[pileSprites.Count - 1].gameObject.SetActive(false);
	}

	/// <summary>
	/// Expects a non-empty pile; with empty lists, index -1 throws.
	/// </summary>
	public void RemoveLast()
	{
		pileSprites[pileSprites.Count - 1].Release();
		pileSprites.RemoveAt(pileSprites.Count - 1);
		discardPile.RemoveAt(discardPile.Count - 1);
	}

	Vector3 pilePosition(int idx)
	{
		// Column 7 is centred at x 0. Example: idx 17 gives row 1 and column 2, so x = -5 × 0.966
		// = -4.83 and y = 1.98 - 1.042 = 0.938.
		int row = idx / 15;
		int column = idx % 15;
		return new Vector3((column - 7) * 0.966f, 1.98f - row * 1.042f, 0);
	}

	SpriteSet DiscardTile {
		get {
			SpriteSet tile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
			tile.transform.localScale = Vector3.one * 0.65f;
			// Read after the tile has been added to discardPile, so Count already includes it.
			// Example: Count 1 gives order 3 for the face and 2 for the backing sprite.
			tile.sprite[0].sortingOrder = (discardPile.Count + 1) / 15 + 3;
			tile.sprite[1].sortingOrder = tile.sprite[0].sortingOrder - 1;
			return tile;
		}
	}

	public void Restart()
	{
		for (int i = 0; i < pileSprites.Count; i++) {
			pileSprites[i].Release();
		}
		
		discardPile.Clear();
		pileSprites.Clear();
	}
}

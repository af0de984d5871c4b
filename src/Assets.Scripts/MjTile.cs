/*
 * Wraps a tile id. Id 0 is no tile, ids 1–136 are four copies each of faces 0–33, and ids 137–144
 * are faces 34–41 in suit 4. Implicit int conversions let code compare tiles with 0 and build them
 * from ids.
 */
using System;
using UnityEngine;

public struct MjTile : IComparable<MjTile> {
	public static MjTile none = new MjTile (0);
	public static int[] faceDict = BuildFaceDict ();
	private int id;

	public MjTile (int id) {
		this.id = id;
	}

	static int[] BuildFaceDict () {
		int[] dict = new int[145];
		dict[0] = -1;
		for (int i = 1; i < 145; i++) {
			// Ids 1–4 give face 0, id 136 gives 33 and id 137 gives 34.
			dict[i] = i <= 136 ? (i - 1) / 4 : 34 + (i - 137);
		}
		return dict;
	}

	public int face {
		get { return id > 0 && id < 145 ? faceDict[id] : -1; }
	}

	public int suit {
		get {
			if (id <= 0) { return -1; }
			if (id <= 36) { return 0; }
			if (id <= 72) { return 1; }
			if (id <= 108) { return 2; }
			if (id <= 136) { return 3; }
			// Every id above 136 counts as suit 4.
			return 4;
		}
	}

	public bool isFlower { get { return suit == 4; } }
	public bool isWind { get { return suit == 3; } }
	public bool isCharacter { get { return suit == 0; } }
	public bool isCircle { get { return suit == 2; } }

	public Sprite sprite {
		get {
			int f = face;
			// Null when the face is -1 or the sprite list is missing or too short.
			if (f < 0 || TileSprite.instance == null || TileSprite.instance.sprites == null || f >= TileSprite.instance.sprites.Length) { return null; }
			return TileSprite.instance.sprites[f];
		}
	}

	/// <summary>
	/// Moves by whole faces and keeps the copy index: id 5 (face 1) shifted by 1 is id 9 (face 2).
	/// The id is not range-checked.
	/// </summary>
	public MjTile shift (int offset) {
		return new MjTile (id + 4 * offset);
	}

	/// <summary>
	/// Ids ascend, and the empty tile sorts after every real tile.
	/// </summary>
	public int CompareTo (MjTile other) {
		if (id == other.id) { return 0; }
		if (id == 0) { return 1; }
		if (other.id == 0) { return -1; }
		return id.CompareTo (other.id);
	}

	public override string ToString () {
		return id.ToString ();
	}

	public static implicit operator int (MjTile t) {
		return t.id;
	}

	public static implicit operator MjTile (int id) {
		return new MjTile (id);
	}
}

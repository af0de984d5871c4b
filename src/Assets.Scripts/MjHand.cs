/*
 * Holds and draws one seat's mahjong hand. The hand is a 17-slot tile array with a parallel array
 * of pooled sprites, plus flower and kong lists, laid out at seat-dependent positions. Dealing
 * (openSequence locally, or Begin/BeginSilent from the server-fed tileFeed), drawing, flower
 * replacement, discards, melds and kongs all edit these arrays, then call AlignTile and SortTile
 * to close gaps and reorder the concealed part. An MjAI analysis built from the current tiles
 * chooses AI discards, answers the claim and turn checks (MeldableCheck, ReachCheck) and feeds
 * scoring in GetPoints. Single-player paths animate with coroutine delays, while network paths
 * send throws and swaps and apply tiles received as JSON; static fields share turn, rob-kong and
 * win-check state across all four seats.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DradeRia;
using DarkTonic.MasterAudio;
using ZalladexConnection;

public class MjHand : MBehaviour {
	/// <summary>
	/// Static, so all four hands share it. While it is above zero, seat 0's ordinary draws in
	/// drawSequence may be replaced by MjGameControl.BadTile, and the chance rises as the hand
	/// nears completion.
	/// </summary>
	public static float winTooMuch = 0.0f;
	/// <summary>
	/// Static flag shared by all hands. DrawKongSequence sets it when a kong is robbed, GetPoints
	/// of the winning hand reads it, and Clear resets it.
	/// </summary>
	private static bool robKongWin = false;
	/// <summary>
	/// Slot layout: [0, handStart) holds meld groups of three, [handStart, 16) the concealed tiles,
	/// and slot 16 the freshly drawn or claimed tile. A value of 0 marks an empty slot throughout
	/// the class.
	/// </summary>
	private MjTile[] tiles = new MjTile[17];
	private List<MjTile> flowers = new List<MjTile>();
	private List<MjTile> kongs = new List<MjTile>();
	/// <summary>
	/// Runs parallel to kongs. It is true for a kong made openly (claimed, or promoted from a pong)
	/// and false for a concealed kong from DrawKong; GetPoints counts the false entries.
	/// </summary>
	private List<bool> kongShow = new List<bool>();
	/// <summary>
	/// One pooled sprite set per tile slot, using the same indices as tiles. A slot's sprite is
	/// released before it is replaced or emptied, so the pool object goes back.
	/// </summary>
	private SpriteSet[] sprites = new SpriteSet[17];
	private List<SpriteSet> flowerSprites = new List<SpriteSet>();
	private List<SpriteSet> kongSprites = new List<SpriteSet>();
	/// <summary>
	/// Static turn counter. It is reset when the east hand opens and raised once per east discard.
	/// During the first go-round it therefore reads 0 on east's turn and 1 on the other seats'
	/// turns (see Reach and GetPoints).
	/// </summary>
	private static int round;
	/// <summary>
	/// Static scratch reference used only inside the sprite getters, to set up the pooled object
	/// before returning it.
	/// </summary>
	private static SpriteSet newTile;
	public GameObject eastSprite;
	public GameObject chainSprite;
	public GameObject reachSprite;
	public UILabel chainLabel;
	public GameObject winThunder;
	/// <summary>
	/// True while this hand may discard; TapTile ignores taps otherwise. In single player it is
	/// cleared at the end of discardSequence.
	/// </summary>
	public bool discardTurn;
    public int seat;
	public int cheat;
	public bool auto;
	public int aimode;
	public int aggressive;
	private int wind;
	[System.NonSerialized]
	public bool started;
	/// <summary>
	/// Number of slots taken by meld groups, including concealed kongs. It grows by three per meld
	/// and marks the start of the concealed range in every loop.
	/// </summary>
	private int handStart;
	/// <summary>
	/// Counter that the side-seat sprite getters read for sortingOrder and then advance. Callers
	/// set it to the slot about to get a sprite, so stacking follows slot order.
	/// </summary>
	private int poolIdx;
	/// <summary>
	/// Per-slot local positions built by Awake. Meld code nudges the meld slots in place, so Awake
	/// must run again (as in Clear, SyncHand and BeginSilent) to drop those offsets.
	/// </summary>
	private Vector3[] tilePos;
	private Vector3 gfxPos;
	/// <summary>
	/// Analysis of the tiles as they were when it was built. It is rebuilt after draws, on each AI
	/// turn and in scoring, so it goes stale after any change to tiles until the next rebuild.
	/// </summary>
	private MjAI ai;
	/// <summary>
	/// Set at random at the start of each hand from the stage number. When true, an AI seat never
	/// declares reach and steers its discards away from opponents' winning faces.
	/// </summary>
	private bool aiNoReach;
	/// <summary>
	/// Result of MjAI.GetMeldable for the AI's intended discard, grouped by category. MeldableCheck
	/// maps each group to a claim code, and ReachCheck looks in group 0 for four-tile entries.
	/// </summary>
	private List<MjTile[]>[] aiMeldPairs;
	/// <summary>
	/// Guards TapTile against a second discard on the same turn. Only GiveDiscardTurn clears it.
	/// </summary>
	private bool clicked = true;
	/// <summary>
	/// True when slot 16 came from the wall this turn rather than from a claimed discard.
	/// discardSequence clears it; ReachCheck and GetPoints use it for self-drawn cases.
	/// </summary>
	private bool justDrawn;
	/// <summary>
	/// Marks that the current drawn tile was a replacement after a kong or meld; GetPoints adds a
	/// flag for it.
	/// </summary>
	private bool afterKong;
	/// <summary>
	/// Reach state: 0 is none, 1 is declared but the declaring discard is not yet made, and 2 is
	/// locked in. At 2, slot 16 is discarded automatically unless it wins.
	/// </summary>
	private int reached;
	/// <summary>
	/// Reach sets this when the declaration falls in the first go-round with no melds.
	/// </summary>
	private bool turnOneReach;
	[System.NonSerialized]
	public List<int> reachFace = new List<int>();
	/// <summary>
	/// Faces this hand may not discard on the turn right after a single-player pong or chow.
	/// MeldSequence fills it, GiveDiscardTurn greys those tiles out, and the next ordinary draw
	/// clears it.
	/// </summary>
	private List<int> frozenFace = new List<int>();
	/// <summary>
	/// Queue of tile-value lists fed from JSON in network modes. fetchTile pops from the head of
	/// the first list, and Clear drops that list.
	/// </summary>
	private List<List<int>> tileFeed = new List<List<int>>();
	/// <summary>
	/// Tile values revealed by Spy. RevealHand shows every concealed tile whose value is listed, so
	/// revealing one value uncovers all its copies.
	/// </summary>
	private List<int> exposedTiles = new List<int>();
	private GFX gfx;

	/// <summary>
	/// Per-slot deal plan from openSequence: either a category for MjGameControl.CheatTile, or -1
	/// for an ordinary wall tile.
	/// </summary>
	private List<int> chTile = new List<int>();
    [System.NonSerialized]
    public bool busyCheating = false;

    public static int realWinner;

    /// <summary>
    /// Static handles to each seat's tiles array, set by Awake for that seat. They refer to the
    /// live array, which Awake's assignment does not copy.
    /// </summary>
    public static MjTile[] playerTiles;
    public static MjTile[] playerLeftTiles;
    public static MjTile[] playerUpTiles;
    public static MjTile[] playerRightTiles;

    private static int testWinTime=0;
    private static int testWinner = 0;
    public static double ptscoreVail = 0;

    /// <summary>
    /// Number of numbered voice clips per category. PlayGFX and playDiscardTile pick one from 01 up
    /// to the maximum, formatted with two digits.
    /// </summary>
    public static int wintalkMax = 6;
    public static int losetalkMax = 7;
    public static int fqMax = 6;
    public static int waitMax = 5;
    public static int pushMax = 8;


    public MjHand() {	}

	public MjTile[] Hand {
		get { return tiles; }
	}
	public int flowerCount {
		get { return flowers.Count; }
	}
	void OnDisable () {
		chainLabel.text = string.Empty;
	}

	/// <summary>
	/// Returns the position of the idx-th flower for this seat. Callers pass flowers.Count after
	/// adding, so the first flower uses idx 1. Seat 0 example: idx 1 gives x = 0.97 - 7.59 = -6.62
	/// at y = 2.99, and each further flower steps 0.97 to the right.
	/// </summary>
	private Vector3 flowerPos (int idx) {
		switch (seat) {
		case 0:
			return Vector3.up * 2.99f + Vector3.right * (0.97f * idx - 7.59f);
		case 1:
			return Vector3.right * 1.54f + Vector3.up * (-0.684f * idx + 1.684f);
		case 2:
			return Vector3.up * -1.54f + Vector3.right * (-1.07f * idx + 6f);
		default:
			return Vector3.right * -1.54f + Vector3.up * (0.684f * idx - 1f);
		}
	}

	/// <summary>
	/// Places a kong's fourth tile over the middle tile of meld group idx (slot idx*3+1), raised by
	/// a seat-specific amount.
	/// </summary>
	private Vector3 kongPos (int idx) {
		switch (seat) {
		case 0:
			return Vector3.up * 0.79f + tilePos[idx * 3 + 1];
		case 1:
		case 3:
			return Vector3.up * 0.444f + tilePos[idx * 3 + 1];
		default:
			return Vector3.up * 0.47f + tilePos[idx * 3 + 1];
		}
	}

	/// <summary>
	/// Builds the 17 slot positions for this seat. Sixteen slots are evenly spaced around slot 8,
	/// and slot 16 is pushed slightly further out to set the drawn tile apart. Seat 0 example with
	/// d0 = 1.64: slot 0 is at x = -13.24, slot 15 at 11.36 and slot 16 at 13.53. Running it again
	/// resets any meld offsets.
	/// </summary>
	void Awake () {
		switch (seat) {
		case 0:
			gfxPos = transform.position + Vector3.up * 3f;
			float d0 = 1.64f;
			tilePos = new Vector3[]{
				Vector3.right * (d0 * -8f - 0.12f), 
				Vector3.right * (d0 * -7f - 0.12f), 
				Vector3.right * (d0 * -6f - 0.12f), 
				Vector3.right * (d0 * -5f - 0.12f), 
				Vector3.right * (d0 * -4f - 0.12f),
				Vector3.right * (d0 * -3f - 0.12f), 
				Vector3.right * (d0 * -2f - 0.12f), 
				Vector3.right * (d0 * -1f - 0.12f), 
				Vector3.right * (d0 * 0f - 0.12f),
				Vector3.right * (d0 * 1f - 0.12f), 
				Vector3.right * (d0 * 2f - 0.12f), 
				Vector3.right * (d0 * 3f - 0.12f), 
				Vector3.right * (d0 * 4f - 0.12f),
				Vector3.right * (d0 * 5f - 0.12f), 
				Vector3.right * (d0 * 6f - 0.12f), 
				Vector3.right * (d0 * 7f - 0.12f), 
				Vector3.right * (d0 * 8f + 0.41f)
			};
            // Publishes this seat's live array through the matching static field.
            playerTiles = tiles;
			break;
		case 1:
			gfxPos = transform.position + Vector3.right * 3f;
			d0 = -0.667f;
			tilePos = new Vector3[]{
				Vector3.up * (d0 * -8f), 
				Vector3.up * (d0 * -7f), 
				Vector3.up * (d0 * -6f), 
				Vector3.up * (d0 * -5f), 
				Vector3.up * (d0 * -4f),
				Vector3.up * (d0 * -3f), 
				Vector3.up * (d0 * -2f), 
				Vector3.up * (d0 * -1f), 
				Vector3.up * (d0 * 0f),
				Vector3.up * (d0 * 1f), 
				Vector3.up * (d0 * 2f), 
				Vector3.up * (d0 * 3f), 
				Vector3.up * (d0 * 4f),
				Vector3.up * (d0 * 5f), 
				Vector3.up * (d0 * 6f), 
				Vector3.up * (d0 * 7f), 
				Vector3.up * (d0 * 8f - 0.2f)
			};
			// Side seats also shift the whole column by 0.1 along x, in opposite directions for
			// seats 1 and 3.
			for (int i = 0; i < tilePos.Length; i++) {
				tilePos[i] += Vector3.right * 0.1f;
			}
            playerLeftTiles = tiles;
			break;
		case 2:
			gfxPos = transform.position - Vector3.up * 3f;
			d0 = -0.95f;
			tilePos = new Vector3[]{
				Vector3.right * (d0 * -8f), 
				Vector3.right * (d0 * -7f), 
				Vector3.right * (d0 * -6f), 
				Vector3.right * (d0 * -5f), 
				Vector3.right * (d0 * -4f),
				Vector3.right * (d0 * -3f), 
				Vector3.right * (d0 * -2f), 
				Vector3.right * (d0 * -1f), 
				Vector3.right * (d0 * 0f),
				Vector3.right * (d0 * 1f), 
				Vector3.right * (d0 * 2f), 
				Vector3.right * (d0 * 3f), 
				Vector3.right * (d0 * 4f),
				Vector3.right * (d0 * 5f), 
				Vector3.right * (d0 * 6f), 
				Vector3.right * (d0 * 7f), 
				Vector3.right * (d0 * 8f - 0.35f)
			};
            playerUpTiles = tiles;
			break;
		case 3:
			gfxPos = transform.position - Vector3.right * 3f;
			d0 = 0.667f;
			tilePos = new Vector3[]{
				Vector3.up * (d0 * -8f), 
				Vector3.up * (d0 * -7f), 
				Vector3.up * (d0 * -6f), 
				Vector3.up * (d0 * -5f), 
				Vector3.up * (d0 * -4f),
				Vector3.up * (d0 * -3f), 
				Vector3.up * (d0 * -2f), 
				Vector3.up * (d0 * -1f), 
				Vector3.up * (d0 * 0f),
				Vector3.up * (d0 * 1f), 
				Vector3.up * (d0 * 2f), 
				Vector3.up * (d0 * 3f), 
				Vector3.up * (d0 * 4f),
				Vector3.up * (d0 * 5f), 
				Vector3.up * (d0 * 6f), 
				Vector3.up * (d0 * 7f), 
				Vector3.up * (d0 * 8f + 0.2f)
			};
			for (int i = 0; i < tilePos.Length; i++) {
				tilePos[i] -= Vector3.right * 0.1f;
			}
            playerRightTiles = tiles;
			break;
		}
	}

	/// <summary>
	/// Resets the hand for a new round: releases every sprite in use, empties all lists and flags,
	/// and rebuilds slot positions. Sprites are released only for non-empty slots, since an empty
	/// slot has no live sprite.
	/// </summary>
	public void Clear () {
		// Only seat 0 resets the cheat-control state.
		if (seat == 0) { CheatControl.Reset (); }
		for (int i = 0; i < 17; i++) {
			if (tiles[i] != 0) {
				sprites[i].Release ();
			}
			tiles[i] = 0;
		}
		winThunder.SetActive (false);
		discardTurn = false;
		started = false;
		justDrawn = false;
		afterKong = false;
		robKongWin = false;
		turnOneReach = false;
		reached = 0;
		handStart = 0;
        poolIdx = 0;
		this.flowers.Clear ();
		this.kongs.Clear ();
		this.kongShow.Clear ();
		this.chTile.Clear ();
		this.exposedTiles.Clear ();
		// The first feed list belonged to the finished round, so it is dropped and the next queued
		// list becomes the head.
		if (tileFeed.Count > 0) { tileFeed.RemoveAt (0); }
		for (int i = 0; i < flowerSprites.Count; i++) {
			flowerSprites[i].Release ();
		}
		for (int i = 0; i < kongSprites.Count; i++) {
			kongSprites[i].Release ();
		}
		flowerSprites.Clear ();
		kongSprites.Clear ();
		eastSprite.SetActive (false);
		chainSprite.SetActive (false);
		reachSprite.SetActive (false);
		chainLabel.text = string.Empty;
		Awake ();
	}

	/// <summary>
	/// Rebuilds this hand from a server snapshot. It copies the tiles, takes the given flower, kong
	/// and kongShow lists by reference, resets positions and redraws every meld group and concealed
	/// tile. _tiles must fit in the 17 slots, and _kongShow must run parallel to _kong.
	/// </summary>
	public void SyncHand (List<MjTile> _tiles, List<MjTile> _flowers, List<MjTile> _kong, List<bool> _kongShow, int _handStart) {
        int i = 0;
        int j = 0;
		for (i = 0; i < _tiles.Count; i++) {
			tiles[i] = _tiles[i];
			sprites[i].Release ();
		}
		flowers = _flowers;
		kongs = _kong;
		kongShow = _kongShow;
		handStart = _handStart;

		for (i = 0; i < kongSprites.Count; i++) {
			kongSprites[i].Release ();
		}
		kongSprites.Clear ();

		Awake ();
		poolIdx = 0;

		// Draws each meld group of three face up, or face down for a concealed kong, and adds a
		// fourth kong sprite when the group's face appears in kongs. poolIdx is set to the group
		// start for side-seat stacking.
		for (i = 0; i < handStart; i += 3) {
			poolIdx = i;
			int kongSet = -1;
			for (j = 0; j < kongs.Count; j++) {
				if (kongs[j].face == tiles[i].face) {
					kongSet = j;
					break;
				}
			}
			if (kongSet > -1) {
				// The offset pulls the group toward the hand. On seat 0, group 0 gets (2.2 - 0) *
				// -0.1 = -0.22 along x, and group 2 gets -0.02; i / 3 is integer division.
				Vector3 offset;
				switch (seat) {
				case 0:
					offset = (2.2f - i / 3) * -0.1f * Vector3.right;
					break;
				case 1:
					offset = (5 - i / 3) * 0.1f * Vector3.up;
					break;
				case 2:
					offset = (5 - i / 3) * 0.1f * Vector3.right;
					break;
				default:
					offset = (5 - i / 3) * -0.1f * Vector3.up;
					break;
				}
				for (j = i; j < i + 3; j++) {
					tilePos[j] += offset;
					// On seat 0 the outer tiles of a group move 0.12 toward the middle one,
					// closing the gaps inside the meld.
					if (seat == 0) {
						if (j % 3 == 2) {
							tilePos[j] += Vector3.right * -0.12f;
						} else if (j % 3 == 0) {
							tilePos[j] += Vector3.right * 0.12f;
						}
					}
					if (kongShow[kongSet]) {
						sprites[j] = PongTile.SetFace (tiles[j].sprite, transform, tilePos[j]);
					} else {
						sprites[j] = DownTile.SetFace (tiles[j].sprite, transform, tilePos[j]);
					}
				}
				// Seat 0 always sees its own kong face; other seats show it only for an open kong.
				if (seat == 0 || kongShow[kongSet]) {
					kongSprites.Add (KongTile.SetFace (tiles[i].sprite, transform, kongPos (i / 3)));
				} else {
					kongSprites.Add (KongHideTile.SetFace (tiles[i].sprite, transform, kongPos (i / 3)));
				}
			} else {
				Vector3 offset;
				switch (seat) {
				case 0:
					offset = (2.2f - i / 3) * -0.1f * Vector3.right;
					break;
				case 1:
					offset = (5 - i / 3) * 0.1f * Vector3.up;
					break;
				case 2:
					offset = (5 - i / 3) * 0.1f * Vector3.right;
					break;
				default:
					offset = (5 - i / 3) * -0.1f * Vector3.up;
					break;
				}
				for (j = i; j < i + 3; j++) {
					tilePos[j] += offset;
					if (seat == 0) {
						if (j % 3 == 2) {
							tilePos[j] += Vector3.right * -0.12f;
						} else if (j % 3 == 0) {
							tilePos[j] += Vector3.right * 0.12f;
						}
					}
					sprites[j] = PongTile.SetFace (tiles[j].sprite, transform, tilePos[j]);
				}
			}
		}
		// The remaining slots are concealed tiles and stay tappable for seat 0.
		for (i = handStart; i < _tiles.Count; i++) {
			sprites[i] = StandTile.SetFace (tiles[i].sprite, transform, tilePos[i], GetTapTrigger (i));
		}
	}

	/// <summary>
	/// Single-player deal from the wall through openSequence. Wind 0 makes this hand east, which
	/// gets the 17th tile.
	/// </summary>
	public void StartingHand (int _wind) {
		enabled = true;
		wind = _wind;
		StartCoroutine (openSequence (wind == 0));
	}

	/// <summary>
	/// Same as above, but the first 16 tiles come from _tiles in order.
	/// </summary>
	public void StartingHand (int _wind, MjTile[] _tiles) {
		enabled = true;
		wind = _wind;
		StartCoroutine (openSequence (wind == 0, _tiles));
	}

	public void SetWind (int _wind) {
		this.wind = _wind;
		this.eastSprite.SetActive (wind == 0);
	}

	/// <summary>
	/// Pops the next value from the head feed list. It returns 0 when that list is exhausted, which
	/// callers treat as an empty slot or the end of tiles.
	/// </summary>
	private int fetchTile () {
		if (tileFeed[0].Count < 1) { return 0; }
		int tile = tileFeed[0][0];
		tileFeed[0].RemoveAt (0);
		return tile;
	}

	/// <summary>
	/// Network deal. The server's tile values are appended to the first feed list, and the game
	/// control is told how many tiles left the wall; Begin or BeginSilent then consumes them.
	/// </summary>
	public void StartingHand (SimpleJSON.JSONNode hand) {
		tileFeed.Add (new List<int>());
		for (int i = 0; i < hand.Count; i++) {
			tileFeed[0].Add (hand[i].AsInt);
		}
		MjGameControl.instance.DrawMultiTile (hand.Count);
	}

	/// <summary>
	/// Deals from the feed without animation: four batches of four, then slot 16 for east only,
	/// then flowers are set aside and the hand is sorted. Awake runs first to reset positions.
	/// </summary>
	public void BeginSilent () {
		this.Awake ();
		for (int i = 0; i < 4; i++) {
			for (int j = i * 4; j < i * 4 + 4; j++) {
				tiles[j] = (MjTile)fetchTile ();
				sprites[j] = StandTile.SetFace (tiles[j].sprite, transform, tilePos[j], GetTapTrigger (j));
			}
		}
		if (wind == 0) {
			justDrawn = true;
			tiles[16] = (MjTile)fetchTile ();
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
		} else {
			tiles[16] = 0;
		}
		ReplaceFlowerSilent ();
		SortTile ();
		started = true;
	}

	public void Begin () {
		StartCoroutine (openMulti ());
	}

	/// <summary>
	/// Animated network deal, 0.4 s per batch of four, followed by flower replacement and a sort.
	/// In god mode 3 every tile becomes pickable, and a 20-unit wait action ends the pick through
	/// FinishCheat.
	/// </summary>
	IEnumerator openMulti () {
		for (int j = 0; j < 4; j++) {
			for (int i = j * 4; i < j * 4 + 4; i++) {
				tiles[i] = (MjTile)fetchTile ();
				sprites[i] = StandTile.SetFace (tiles[i].sprite, transform, tilePos[i], GetTapTrigger (i));
			}
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
			yield return new WaitForSeconds (0.4f);
		}
		if (wind == 0) {
			justDrawn = true;
			tiles[16] = (MjTile)fetchTile ();
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		} else {
			tiles[16] = 0;
		}
		yield return StartCoroutine (ReplaceFlower ());
		SortTile ();
		if (MainHall.godMode == 3) {
			MjGameControl.instance.EnableGodmode (true);
			// A non-east hand has no tile in slot 16, so only 16 slots are made pickable.
			int end = tiles[16] == 0 ? 16 : 17;
			for (int i = 0; i < end; i++) {
				sprites[i].SetAction (GetCheatPicker (i));
			}
			MjGameControl.instance.waitAction.Setup (20, new GenericTrigger (MjGameControl.instance.FinishCheat));
		}
		started = true;
	}

	/// <summary>
	/// Called after a network swap completes. It re-sorts the hand, then for seat 0 turns tile taps
	/// back into discards and clears the yellow pick tint.
	/// </summary>
	public void finishMultiSwapTile () {
		SortTile ();
		if (seat != 0) { return; }
		int end = tiles[16] == 0 ? 16 : 17;
		for (int i = 0; i < end; i++) {
			sprites[i].SetAction (GetTapTrigger (i));
				sprites[i].sprite[1].color = Color.white;
		}
	}

	/// <summary>
	/// Single-player opening. For seat 0 it may bias the deal according to the stage's cheat cases.
	/// It then deals four animated batches, gives east slot 16, replaces flowers, sorts, may run a
	/// god-mode pick, and finally builds the AI analysis that fills reachFace for a non-east hand.
	/// </summary>
	IEnumerator openSequence (bool east) {
        // AI seats take their play style from the stage configuration.
        if (seat > 0) { aimode = MjConfig.Instance.GetAI(MainHall.activeStage); }
		if (east) {
			eastSprite.SetActive (true);
			if (MjGameControl.chain > 0) {
				chainSprite.SetActive (true);
				chainLabel.text = MjGameControl.chain.ToString ();
			}
			round = 0;
		}
		List<MjCheat> chCases = new List<MjCheat>();
		int cheatPairs = 0;
		bool onlyPairs = false;
		// Random.Range(9, 20) on ints gives 9..19, so stages 19 and up always set aiNoReach and
		// stages below 9 never do.
		aiNoReach = MainHall.activeStage >= UnityEngine.Random.Range(9, 20);
		if (seat == 0) {
			chCases = MjConfig.Instance.getCheatByStage(MainHall.activeStage);
			if (chCases.Count > 0) {
				int chCase = 0;
				// Picks a case by cumulative weights, subtracting each case's percent until the
				// draw falls inside one. Example: percents 0.5, 0.3, 0.2 and a draw of 0.7 leave
				// 0.2 after case 0, which fits case 1. If no case absorbs the draw, case 0 is
				// used.
				float percent = UnityEngine.Random.Range(0f, 1f);
				for (int i = 0; i < chCases.Count; i++) {
					if (percent > chCases[i].percent) {
						percent -= chCases[i].percent;
					} else {
						chCase = i;
						break;
					}
				}
				int cheatType = 0;
				int cheatTypeCount = 0;
				int cheatWinds = 0;
				int cheatCount = 0;
				// A type below 0 means no suit bias, 0..2 picks that category, and 3 or more picks
				// one of 0..2 at random. Counts are inclusive ranges, hence the + 1 on the
				// exclusive integer upper bound.
				if (chCases[chCase].type >= 0) {
					if (chCases[chCase].type < 3) {
						cheatType = chCases[chCase].type;
					} else {
						cheatType = UnityEngine.Random.Range(0, 3);
					}
					if (chCases[chCase].typeMax > 0) {
						cheatTypeCount = UnityEngine.Random.Range(chCases[chCase].typeMin, chCases[chCase].typeMax + 1);
					} else {
						cheatTypeCount = chCases[chCase].typeMin;
					}
				}
				if (chCases[chCase].windMin >= 0) {
					if (chCases[chCase].windMax > 0) {
						cheatWinds = UnityEngine.Random.Range(chCases[chCase].windMin, chCases[chCase].windMax + 1);
					} else {
						cheatWinds = chCases[chCase].windMin;
					}
				}
				// The total of biased slots is fixed here, before pairs are taken out, so slots
				// freed for pairs become -1 entries below.
				cheatCount = cheatTypeCount + cheatWinds;
				// Pairs are subtracted from the biased counts, with a random split when both kinds
				// exist. Example: type 4, winds 2, pairs 3 and a split of 1 leave type at 3 and
				// winds at 0, since 2 are taken from winds.
				cheatPairs = UnityEngine.Random.Range(chCases[chCase].pairMin, chCases[chCase].pairMax + 1);
				if (cheatPairs > 0) {
					int cheatPairsA = 0;
					int cheatPairsB = 0;
					if (cheatTypeCount > 0 && cheatWinds > 0) {
						cheatPairsA = UnityEngine.Random.Range(0, cheatPairs + 1);
						cheatTypeCount -= cheatPairsA;
						cheatPairsB = cheatPairs - cheatPairsA;
						cheatWinds -= cheatPairsB;
					} else if (cheatTypeCount > 0) {
						cheatTypeCount -= cheatPairs;
					} else if (cheatWinds > 0) {
						cheatWinds -= cheatPairs;
					} else {
						// With no suit or wind bias, pairs are built from plain wall tiles, which
						// are then recorded as pairing candidates.
						onlyPairs = true;
					}
				}
				for (int i = 0; i < cheatCount; i++) {
					if (cheatTypeCount > 0) {
						chTile.Add (cheatType);
						cheatTypeCount--;
					} else if (cheatWinds > 0) {
						chTile.Add (3);
						cheatWinds--;
					} else {
						chTile.Add (-1);
					}
				}
				// Pads the plan to 16 slots and shuffles it with random sort keys, so biased tiles
				// can land anywhere in the hand.
				for (int i = cheatCount; i < 16; i++) {
					chTile.Add (-1);
				}
				System.Random rnd = new System.Random ();
				chTile = chTile.OrderBy (x => rnd.Next ()).ToList ();
			}
		}
		List<MjTile> cheatedTiles = new List<MjTile>();
		for (int j = 0; j < 4; j++) {
			for (int i = j * 4; i < j * 4 + 4; i++) {
				// Fills each slot in turn. A planned category is served by CheatTile. Otherwise,
				// once enough biased tiles exist and pairs remain, FindTile tries to match one of
				// them and reports whether it paired. Failing both, the top wall tile is used.
				if (chTile.Count > i && chTile[i] > -1) {
					tiles[i] = MjGameControl.CheatTile (chTile[i]);
					cheatedTiles.Add (tiles[i]);
				} else if (cheatPairs > 0 && cheatedTiles.Count >= cheatPairs) {
					bool paired = false;
					tiles[i] = MjGameControl.FindTile (cheatedTiles, out paired);
					if (paired) { cheatPairs--; }
				} else {
					tiles[i] = MjGameControl.TopTile;
					if (onlyPairs) { cheatedTiles.Add (tiles[i]); }
				}
				sprites[i] = StandTile.SetFace (tiles[i].sprite, transform, tilePos[i], GetTapTrigger (i));
			}
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
			yield return new WaitForSeconds (0.4f);
		}
		if (east) {
			justDrawn = true;
			tiles[16] = MjGameControl.TopTile;
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		} else {
			tiles[16] = 0;
		}
		yield return StartCoroutine (ReplaceFlower ());
		SortTile ();
		// God modes 1 and 2 let seat 0 pick tiles to swap, blocking until busyCheating is cleared.
		// The extra frame lets the swap land before the hand is re-sorted and taps are restored.
		if (seat == 0) {
			if (MainHall.godMode == 1 || MainHall.godMode == 2) {
				busyCheating = true;
				MjGameControl.instance.EnableGodmode (false);
				int end = east ? 17 : 16;
				for (int i = 0; i < end; i++) {
					sprites[i].SetAction (GetCheatPicker (i));
				}
				while (busyCheating) {
					yield return null;
				}
				yield return null;
				SortTile ();
				for (int i = 0; i < end; i++) {
					sprites[i].SetAction (GetTapTrigger (i));
					sprites[i].sprite[1].color = Color.white;
				}
			}
		}
		// Seat 0 gets its analysis here to drive reach prompts and scoring. Without a drawn tile,
		// the entry under key 999 is taken as this hand's winning faces.
		started = true;
		if (this.seat == 0) {
			ai = new MjAI (tiles, handStart, aimode, aggressive);
			ai.Analyze ();
			if (!east) {
				if (ai.callingFace.ContainsKey(999)) {
					reachFace = ai.callingFace[999];
				} else {
					reachFace.Clear ();
				}
			}
		}
		// A non-east AI seat prepares its claim data now, because its first action is on another
		// seat's discard.
		if (seat > 0 && !east) {
			ai = new MjAI (tiles, handStart, aimode, aggressive);
			ai.Analyze ();
			aiMeldPairs = ai.GetMeldable (ai.TileToThrow);
			if (ai.callingFace.ContainsKey(999)) {
				reachFace = ai.callingFace[999];
			} else {
				reachFace.Clear ();
			}
		}
	}
	
	/// <summary>
	/// Same opening flow, but with a fixed starting hand taken in order from startTiles (at least
	/// 16 entries) and no deal bias. The pick step runs only in god mode 2.
	/// </summary>
	IEnumerator openSequence (bool east, MjTile[] startTiles) {
        if (seat > 0) { aimode = MjConfig.Instance.GetAI(MainHall.activeStage); }
		if (east) {
			eastSprite.SetActive (true);
			if (MjGameControl.chain > 0) {
				chainSprite.SetActive (true);
				chainLabel.text = MjGameControl.chain.ToString ();
			}
			round = 0;
		}
		aiNoReach = MainHall.activeStage >= UnityEngine.Random.Range(9, 20);
		int tileIdx = 0;
		for (int j = 0; j < 4; j++) {
			for (int i = j * 4; i < j * 4 + 4; i++) {
				tiles[i] = startTiles[tileIdx];
                tileIdx++;
				sprites[i] = StandTile.SetFace (tiles[i].sprite, transform, tilePos[i], GetTapTrigger (i));
			}
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
			yield return new WaitForSeconds (0.4f);
		}

		if (east) {
			justDrawn = true;
			tiles[16] = MjGameControl.TopTile;
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		} else {
			tiles[16] = 0;
		}
		yield return StartCoroutine (ReplaceFlower ());
		SortTile ();
		if (seat == 0 && MainHall.godMode == 2) {
            busyCheating = true;
			MjGameControl.instance.EnableGodmode (true);
			int end = east ? 17 : 16;
			for (int i = 0; i < end; i++) {
				sprites[i].SetAction (GetCheatPicker (i));
			}
            while (busyCheating)
            {
                yield return null;
            }
            yield return null;
			SortTile ();
			for (int i = 0; i < end; i++) {
				sprites[i].SetAction (GetTapTrigger (i));
				sprites[i].sprite[1].color = Color.white;
			}

		}
		started = true;
		if (this.seat == 0) {
			ai = new MjAI (tiles, handStart, aimode, aggressive);
			ai.Analyze ();
			if (!east) {
				if (ai.callingFace.ContainsKey(999)) {
					reachFace = ai.callingFace[999];
				} else {
					reachFace.Clear ();
				}
			}
		}
		if (seat > 0 && !east) {
			ai = new MjAI (tiles, handStart, aimode, aggressive);
			ai.Analyze ();
			aiMeldPairs = ai.GetMeldable (ai.TileToThrow);
			if (ai.callingFace.ContainsKey(999)) {
				reachFace = ai.callingFace[999];
			} else {
				reachFace.Clear ();
			}
		}
	}

	/// <summary>
	/// Starts this hand's discard turn. In network modes it either throws slot 16 at once when
	/// reach is locked, or waits for a tap. In single player, a locked reach discards slot 16 after
	/// 0.5 s and an auto hand discards the AI's choice. A human hand has its frozen faces greyed
	/// and made untappable.
	/// </summary>
	public void GiveDiscardTurn() {
        MjGameControl.instance.nameTags[0].SetActive(true);
        for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
        {
            MjGameControl.instance.nameTags[i].SetActive(false);
        }
		if (MjGameControl.GameMode != GameMode.SinglePlayer) {
			if (MainHall.godMode == 3 && reached == 0) {
                MjGameControl.instance.cheatButton.SetActive(true);
                MjGameControl.instance.nameTags[0].SetActive(true);
                for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
                {
                    MjGameControl.instance.nameTags[i].SetActive(false);
                }
			}
			if (reached == 2) {
				MjGameControl.instance.SendThrow (tiles[16]);
				discardTurn = false;
			} else {
				discardTurn = true;
				clicked = false;
			}
			return; 
		}
		discardTurn = true;
		if (reached == 2) {
			Invoke ("delayedDiscard", 0.5f);
		} else if (this.auto) {
			MjTile discard = this.ai.TileToThrow;
			int thrwIdx = handStart;
			// Linear search from the concealed start; if the AI's tile is not found before slot
			// 16, slot 16 is discarded.
			while (tiles[thrwIdx] != discard && thrwIdx < 16) {
				thrwIdx++;
			}
			this.TapTile (thrwIdx);
		} else {
			// A pending reach (1) keeps the grey pattern set by Reach instead.
			if (reached != 1) {
				for (int i = handStart; i < 17; i++) {
					if (frozenFace.Contains (tiles[i].face)) {
						sprites[i].sprite[0].color = Color.grey;
						sprites[i].sprite[1].color = Color.grey;
						sprites[i].collider.enabled = false;
					}
				}
			}
			clicked = false;
			if (MainHall.godMode == 2 && reached == 0) {
				if (CheatControl.ShowDanger) { ShowLosingTiles (); }
                MjGameControl.instance.cheatButton.SetActive(true);
                MjGameControl.instance.nameTags[0].SetActive(true);
                for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
                {
                    MjGameControl.instance.nameTags[i].SetActive(false);
                }
			}
		}
	}

	/// <summary>
	/// Called by name through Invoke.
	/// </summary>
	private void delayedDiscard () { StartCoroutine (discardSequence (16)); }
	/// <summary>
	/// Moves every flower in the concealed range to the flower row and refills the gaps from the
	/// feed or wall, repeating while refills bring more flowers. Slot 16 is refilled only if it
	/// held a tile, so a non-east hand stays at 16 tiles.
	/// </summary>
	private void ReplaceFlowerSilent () {
		// A hand without a drawn tile disables this component.
		if (tiles[16] == 0) { enabled = false; }
		int flowerCount = 0;
		for (int i = handStart; i < 17; i++) { if (tiles[i].isFlower) { flowerCount++; } }
		if (flowerCount == 0) { return; }
		int end = tiles[16] == 0 ? 16 : 17;
		while (true) {
			flowerCount = 0;
			if (tiles[16] == 0) { enabled = false; }
			for (int i = handStart; i < 17; i++) {
				if (tiles[i].isFlower) {
					flowers.Add (tiles[i]);
					flowerSprites.Add (FlowerTile.SetFace (flowers[flowers.Count-1].sprite, transform, flowerPos (flowers.Count)));
					flowerCount++;
					tiles[i] = MjTile.none;
					sprites[i].Release ();
				}
			}
			if (flowerCount == 0) { return; }
			AlignTile ();
			FillHand (end);
		}
	}

	/// <summary>
	/// Animated version of ReplaceFlowerSilent, with 0.5 s pauses between removing flowers, closing
	/// the gaps and refilling. It exits at once when no flowers are present.
	/// </summary>
	private IEnumerator ReplaceFlower () {
		if (tiles[16] == 0) { enabled = false; }
		int flowerCount = 0;
		for (int i = handStart; i < 17; i++) { if (tiles[i].isFlower) { flowerCount++; } }
		if (flowerCount == 0) { yield break; }
		yield return new WaitForSeconds (0.5f);
		int end = tiles[16] == 0 ? 16 : 17;
		while (true) {

			flowerCount = 0;
			if (tiles[16] == 0) { enabled = false; }
			for (int i = handStart; i < 17; i++) {
				if (tiles[i].isFlower) {
					flowers.Add (tiles[i]);
					flowerSprites.Add (FlowerTile.SetFace (flowers[flowers.Count-1].sprite, transform, flowerPos (flowers.Count)));
					flowerCount++;
					tiles[i] = MjTile.none;
					sprites[i].Release ();
				}
			}
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
			if (flowerCount == 0) { yield break; }
			yield return new WaitForSeconds (0.5f);
			AlignTile ();
			yield return new WaitForSeconds (0.5f);
			FillHand (end);
			yield return new WaitForSeconds (0.5f);
		}
	}

	/// <summary>
	/// Closes empty slots in the concealed range by shifting every later tile and sprite one slot
	/// left, moving each sprite and retargeting its tap trigger. Example: [A, 0, 0, B] becomes [A,
	/// 0, B, 0]; because i steps back when something moved, it is rechecked and becomes [A, B, 0,
	/// 0]. When nothing non-empty follows the gap, the loop moves on.
	/// </summary>
	private void AlignTile () {
		int redraw = 0;
		for (int i = handStart; i < 16; i++) {
			if (tiles[i] == 0) {
				redraw = 0;
				for (int j = i + 1; j < 17; j++) {
					sprites[j - 1] = sprites[j];
					tiles[j - 1] = tiles[j];
					if (tiles[j] != 0) {
						sprites[j - 1].transform.localPosition = tilePos[j - 1];
						sprites[j - 1].action = GetTapTrigger (j - 1);
						redraw = 1;
					}
				}
				// Slot 16 always ends empty after a shift.
				tiles[16] = 0;
				i -= redraw;
			}
		}
	}

	/// <summary>
	/// Ordinary draw for single player; any danger highlight from the previous turn is turned off.
	/// </summary>
	public Coroutine Draw () {
		if (CheatControl.ShowDanger) { CheatControl.ShowDanger = false; }
		return StartCoroutine (drawSequence ());
	}

	/// <summary>
	/// Draws into slot 16. With afterMeld, a replacement comes from MjGameControl.BottomTile (or
	/// the reserved tile for a cheat draw) only if slot 16 is empty. That holds after a kong but
	/// not after a pong or chow. Otherwise a normal draw is made, possibly biased. A 0 tile ends
	/// the hand through OutOfTile. Flowers are then replaced and seat 0's analysis is rebuilt.
	/// </summary>
	private IEnumerator drawSequence (bool afterMeld = false) {
		if (afterMeld) {
			if (tiles[16] == 0) {
				yield return new WaitForSeconds (0.5f);
				if (seat == 0 && CheatControl.cheatDraw != CheatDraw.none) {
					tiles[16] = MjGameControl.ReservedTile;
				} else {
					tiles[16] = MjGameControl.BottomTile;
				}
				if (tiles[16] == 0) { MjGameControl.instance.OutOfTile (); yield break; }
				poolIdx = 16;
				sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
				justDrawn = true;
				afterKong = true;
			}
		} else {
			// Frozen faces apply only to the turn right after a claim.
			frozenFace.Clear ();
			// Random.value > 0.2 applies this bias about 80% of the time. The bad-tile chance
			// depends on combo[0].Count plus meld groups: 7 gives 0.97 and 8 gives 0.95, falling
			// to 0.8 at 11; any other total keeps 0.6.
			if (seat == 0 && winTooMuch > 0 && UnityEngine.Random.value > 0.2f) {
				float badLuck = 0.6f;
				if (this.ai != null) {
					switch (this.ai.combo[0].Count + handStart / 3) {
                    case 7: badLuck = 0.97f; break;
                    case 8: badLuck = 0.95f; break;
					case 9: badLuck = 0.9f; break;
					case 10: badLuck = 0.85f; break;
					case 11: badLuck = 0.8f; break;
					}
				}
				if (CheatControl.cheatDraw != CheatDraw.none) {
					tiles[16] = MjGameControl.ReservedTile;
				} else if (UnityEngine.Random.value < badLuck) {
					tiles[16] = MjGameControl.BadTile (this);
				} else {
					tiles[16] = MjGameControl.TopTile;
				}
			} else if (seat == 0 && CheatControl.cheatDraw != CheatDraw.none) {
				tiles[16] = MjGameControl.ReservedTile;
			} else {
				tiles[16] = MjGameControl.TopTile;
			}
			
			// A positive cheat value forces the next drawn tile once and is then cleared.
			if (cheat > 0) {
				tiles[16] = (MjTile)cheat;
				cheat = 0;
			}
			if (tiles[16] == 0) { MjGameControl.instance.OutOfTile (); yield break; }
			// Slot 16 is the next sprite slot for side-seat stacking.
			poolIdx = 16;
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
			justDrawn = true;
			afterKong = false;
		}
		yield return StartCoroutine (ReplaceFlower ());
		if (seat == 0) {
			ai = new MjAI (tiles, handStart, aimode, aggressive);
			ai.Analyze ();
		}
	}

	/// <summary>
	/// Network draw without animation. Each received value goes into slot 16 in turn, and flowers
	/// move to the flower row at once, so only the final non-flower stays. A 0 value ends the loop
	/// early and skips DrawMultiTile.
	/// </summary>
	public void DrawSilent (SimpleJSON.JSONNode newTile) {
		// A pending cheat draw is cancelled once the first received tile has the requested suit.
		// Suits 0..4 match character, bamboo, circle, wind and flower, in that order.
		if (seat == 0 && CheatControl.cheatDraw != CheatDraw.none) {
			int _suit = ((MjTile)newTile[0].AsInt).suit;
			switch (CheatControl.cheatDraw) {
				case CheatDraw.character: if (_suit == 0) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.bamboo: if (_suit == 1) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.circle: if (_suit == 2) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.wind: if (_suit == 3) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.flower: if (_suit == 4) { CheatControl.cheatDraw = CheatDraw.none; } break;
			}
		}
		for (int i = 0; i < newTile.Count; i++) {
			tiles[16] = (MjTile)newTile[i].AsInt;
			poolIdx = 16;
			if (tiles[16] == 0) { return; }
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));

			if (tiles[16].isFlower) {
				flowers.Add (tiles[16]);
				flowerSprites.Add (FlowerTile.SetFace (flowers[flowers.Count-1].sprite, transform, flowerPos (flowers.Count)));
				tiles[16] = MjTile.none;
				sprites[16].Release ();
			}
		}
		MjGameControl.instance.DrawMultiTile (newTile.Count);
	}

	public Coroutine Draw (SimpleJSON.JSONNode newTile) { return StartCoroutine (drawSeq (newTile)); }
	/// <summary>
	/// Animated network draw. It reports each tile to the game control and pauses 0.5 s before and
	/// after setting a flower aside.
	/// </summary>
	IEnumerator drawSeq (SimpleJSON.JSONNode newTile) {
		if (seat == 0 && CheatControl.cheatDraw != CheatDraw.none) {
			int _suit = ((MjTile)newTile[0].AsInt).suit;
			switch (CheatControl.cheatDraw) {
				case CheatDraw.character: if (_suit == 0) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.bamboo: if (_suit == 1) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.circle: if (_suit == 2) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.wind: if (_suit == 3) { CheatControl.cheatDraw = CheatDraw.none; } break;
				case CheatDraw.flower: if (_suit == 4) { CheatControl.cheatDraw = CheatDraw.none; } break;
			}
		}
		for (int i = 0; i < newTile.Count; i++) {
            MjGameControl.instance.DrawMultiTile(1);
			tiles[16] = (MjTile)newTile[i].AsInt;
			poolIdx = 16;
			if (tiles[16] == 0) { yield break; }
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));

			if (tiles[16].isFlower) {
				yield return new WaitForSeconds (0.5f);
				flowers.Add (tiles[16]);
				flowerSprites.Add (FlowerTile.SetFace (flowers[flowers.Count-1].sprite, transform, flowerPos (flowers.Count)));
				tiles[16] = MjTile.none;
				sprites[16].Release ();
				yield return new WaitForSeconds (0.5f);
			}
		}
	}

	public Coroutine AiTurn () { return StartCoroutine (AiTurnSequence ()); }
	/// <summary>
	/// Runs an AI seat's whole turn. It highlights the seat's tag, draws if slot 16 is empty, and
	/// with a locked reach either wins on a winning face or discards. Otherwise it rebuilds the
	/// analysis, asks ReachCheck, and then, in this order, wins, declares reach, makes a kong,
	/// promotes a pong, or discards.
	/// </summary>
	IEnumerator AiTurnSequence (bool afterMeld = false) {
		MjGameControl.instance.nameTags[0].SetActive(false);
        for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
        {
            if (i == seat)
            {
                MjGameControl.instance.nameTags[i].SetActive(true);
            }
            else
            {
                MjGameControl.instance.nameTags[i].SetActive(false);
            }
        }
		if (tiles[16] == 0) { yield return StartCoroutine (drawSequence (afterMeld)); }
		yield return new WaitForSeconds (0.5f);
		// Slot 16 still empty after drawing means the wall ran out and the hand ended.
		if (tiles[16] == 0) { yield break; }
		if (reached == 2) {
			if (reachFace.Contains (tiles[16].face)) {
				Win ();
			} else {
				yield return StartCoroutine (discardSequence (16));
			}
			yield break;
		}
		ai = new MjAI (tiles, handStart, aimode, aggressive);
		ai.Analyze ();
		MjTile TileToKill = ai.TileToThrow;
		int thrwIdx = handStart;
		// The slot search falls back to slot 16 when the chosen tile is not in slots 0..15.
		while (tiles[thrwIdx] != TileToKill && thrwIdx < 16) { thrwIdx++; }
		aiMeldPairs = ai.GetMeldable (TileToKill);
		List<MjTile> gongList;
		// For an AI seat, ReachCheck answers 1 (win), 2 (reach), 4 + face << 4 (kong) or 0, so
		// bits 0, 1 and 2 tell the cases apart.
		int reachCheck = ReachCheck (out gongList);
		if (GoUtil.HasBit (reachCheck, 0)) { Win (); yield break; }
		if (aiNoReach) {
			// Collects the winning faces of every other player and asks the AI for a discard
			// outside them. A result of 0 or less keeps the original choice.
			List<int> forbidden = new List<int>();
			for (int i = 0; i < 4; i++) {
				if (MjGameControl.instance.players[i] != this && MjGameControl.instance.players[i].reachFace.Count > 0) {
					forbidden.AddRange (MjGameControl.instance.players[i].reachFace);
				}
			}
			if (forbidden.Count > 0) {
				TileToKill = ai.NoLoseThrow (forbidden);
				if (TileToKill > 0) {
					thrwIdx = handStart;
					while (tiles[thrwIdx] != TileToKill && thrwIdx < 16) { thrwIdx++; }
				}
			}
		}
		if (GoUtil.HasBit (reachCheck, 1) && !aiNoReach) {
			Reach ();
			yield return StartCoroutine (discardSequence (thrwIdx));
		} else if (GoUtil.HasBit (reachCheck, 2)) {
			yield return DrawKong (gongList[0]);
		} else {
			// If the discard would match an exposed pong, the tile promotes that pong to a kong
			// instead.
			for (int i = 0; i < handStart; i += 3) {
				if (tiles[i].face == tiles[i+1].face && tiles[i].face == TileToKill.face) { yield return DrawKong (TileToKill); yield break; }
			}
			yield return StartCoroutine (discardSequence (thrwIdx));
		}
		if (MainHall.godMode == 2) { RevealHand (); }
	}

	/// <summary>
	/// Refills empty concealed slots up to end: from the feed in network modes, or from
	/// MjGameControl.BottomTile in single player. It stops at the first 0 value. In single player
	/// an empty wall ends the hand, and a filled slot 16 counts as a fresh replacement draw.
	/// </summary>
	private void FillHand (int end = 17) {
		if (MjGameControl.GameMode != GameMode.SinglePlayer) {
			for (int i = handStart; i < end; i++) {
				if (tiles[i] == 0) {
					tiles[i] = (MjTile)fetchTile ();
					poolIdx = i;
					if (tiles[i] == 0) { return; }
					sprites[i] = StandTile.SetFace (tiles[i].sprite, transform, tilePos[i], GetTapTrigger (i));
				}
			}
		} else {
			for (int i = handStart; i < end; i++) {
				if (tiles[i] == 0) {
                tiles[i] = MjGameControl.BottomTile;
                poolIdx = i;
					if (tiles[i] == 0) { MjGameControl.instance.OutOfTile (); return; }
					sprites[i] = StandTile.SetFace (tiles[i].sprite, transform, tilePos[i], GetTapTrigger (i));
					if (i == 16) {
						justDrawn = true;
						afterKong = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sorts the concealed range, including slot 16, with Array.Sort on MjTile, then repaints faces
	/// in slot order. Sprite objects stay at their slots; only their face images change. Side seats
	/// get new sortingOrder values so overlapping tiles stack consistently: 2 + i on seat 1 and 22
	/// - i on seat 3.
	/// </summary>
	private void SortTile () {
		MjTile[] target = new MjTile[17 - handStart];
		for (int i = handStart; i < 17; i++) {
			target[i - handStart] = tiles[i];
		}
		Array.Sort (target);
		for (int i = handStart; i < 17; i++) {
			tiles[i] = target[i - handStart];
			if (tiles[i] != 0) {
				sprites[i].sprite[0].sprite = tiles[i].sprite;
			}
		}
		if (seat == 1) {
			for (int i = handStart; i < 17; i++) {
				if (tiles[i] != 0) {
					sprites[i].sprite[1].sortingOrder = 2 + i;
				}
			}
		} else if (seat == 3) {
			for (int i = handStart; i < 17; i++) {
				if (tiles[i] != 0) {
					sprites[i].sprite[1].sortingOrder = 22 - i;
				}
			}
		}
	}

	/// <summary>
	/// Only seat 0 gets tap handlers; the closure captures this idx value.
	/// </summary>
	GenericTrigger GetTapTrigger (int idx) {
        if (seat > 0) { return null; }
		return delegate () { TapTile (idx); };
	}
	GenericTrigger GetCheatPicker (int idx) { return delegate () { PickTile (idx); }; }

	/// <summary>
	/// Pick tint. Tiles whose second sprite is not white count as picked in SwapTiles.
	/// </summary>
	private static Color yellow = new Color (1f, 0.9843f, 0.61718f);
	/// <summary>
	/// Toggles a tile's pick state and tells the game control that the picked count changed by +1
	/// or -1.
	/// </summary>
	private void PickTile (int idx) {
        if (sprites[idx].sprite[1].color == Color.white)
        {
            sprites[idx].sprite[1].color = yellow;
            MjGameControl.instance.AddChangeTile(1);
        }
        else
        {
            sprites[idx].sprite[1].color = Color.white;
            MjGameControl.instance.AddChangeTile(-1);
        }
    }

	/// <summary>
	/// Applies a server swap result. Each old value in tilesToSwap is replaced, in the first slot
	/// holding it, by the value at the same index in newTiles, so both arrays must have equal
	/// length.
	/// </summary>
	public void Swap (int[] tilesToSwap, int[] newTiles) {
		for (int m = 0; m < tilesToSwap.Length; m++) {
			for (int n = 0; n < tiles.Length; n++) {
				if (tiles[n] == tilesToSwap[m]) {
					tiles[n] = (MjTile)newTiles[m];
					sprites[n].sprite[0].sprite = tiles[n].sprite;
                    sprites[n].sprite[1].color = Color.white;
					break;
				}
			}
		}
	}

    /// <summary>
    /// Swaps every picked (non-white) tile. Network modes send the values as a comma list such as
    /// "12,15,27". Single player gets replacements from MjGameControl.SwapTiles in the same order
    /// and redraws those slots.
    /// </summary>
    public void SwapTiles() {
		if (MjGameControl.GameMode != GameMode.SinglePlayer) {
			string tilesStr = string.Empty;
			for (int i = 0; i < 17; i++) {
				if (tiles[i] != 0 && sprites[i].sprite[1].color != Color.white) {
					if (tilesStr == string.Empty) {
						tilesStr = ((int)tiles[i]).ToString ();
					} else {
						tilesStr += ',' + ((int)tiles[i]).ToString ();
					}
				}
			}
			TcpFormPlain swap = new TcpFormPlain ();
			swap.AddField ("evnt", "swap");
			swap.AddField ("tiles", tilesStr);
			MultiplayerNetwork.instance.Query (swap);
		} else {
			List<MjTile> tilesToSwap = new List<MjTile>();
			List<int> tilePos = new List<int>();
			for (int i = 0; i < 17; i++) {
				if (tiles[i] != 0 && sprites[i].sprite[1].color != Color.white) {
					tilesToSwap.Add (tiles[i]);
					tilePos.Add (i);
				}
			}
			tilesToSwap = MjGameControl.SwapTiles (tilesToSwap);
			for (int i = 0; i < tilePos.Count; i++) {
				tiles[tilePos[i]] = tilesToSwap[i];
				sprites[tilePos[i]].SetFace (tiles[tilePos[i]].sprite, transform, this.tilePos[tilePos[i]]);
				sprites[tilePos[i]].sprite[1].color = Color.white;
			}
		}
	}

	/// <summary>
	/// Seat 0's discard entry. It is ignored outside the discard turn, after a click already landed
	/// (unless auto), or with a locked reach. With a pending reach, only a tile whose face is a key
	/// of callingFace can be thrown, and that throw locks the reach. Single player discards
	/// locally; network modes hide the turn UI and send the tile.
	/// </summary>
	public void TapTile (int idx) {
		if (!discardTurn || (clicked && !auto)) { return; }
		if (reached == 2) { return; }
		if (reached == 1) {
			if (!ai.callingFace.ContainsKey(tiles[idx].face)) { return; }
			reached = 2;
			if (this.seat == 0) {
				for (int i = handStart; i < 17; i++) {
					sprites[i].sprite[0].color = Color.white;
					sprites[i].sprite[1].color = Color.white;
				}
			}
		}
		if (frozenFace.Count > 0) {
			for (int i = handStart; i < 17; i++) {
				sprites[i].sprite[0].color = Color.white;
				sprites[i].sprite[1].color = Color.white;
				sprites[i].collider.enabled = true;
			}
		}
		clicked = true;
		if (MjGameControl.GameMode == GameMode.SinglePlayer) {
			playDiscardTile (idx);
			StartCoroutine (discardSequence (idx));
		} else {
			this.discardTurn = false;
            MjGameControl.instance.cheatButton.SetActive(false);
            MjGameControl.instance.nameTags[0].SetActive(false);
            for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
            {
                if (MjGameControl.instance.nameTags[i] == MjGameControl.instance.nameTags[this.seat])
                {
                    Debug.Log("全部顯示~~~~~~~~~");
                    MjGameControl.instance.nameTags[i].SetActive(true);
                }
                else {
                    MjGameControl.instance.nameTags[i].SetActive(false);
                }

            }
			MjGameControl.instance.SendThrow (tiles[idx]);
		}
	}

	private void playDiscardTile (int idx) { playDiscardTile (tiles[idx]); }

	/// <summary>
	/// Queues a voice clip for a thrown tile. Faces 27..33 use fixed prefixes; number tiles say
	/// rank face % 9 + 1 with their suit, so face 13 gives rank 5. Flowers get no tile clip.
	/// Range(1, 11) &lt; 2 adds a random push clip one time in ten. Every clip name ends with the
	/// voice id of this seat's face image.
	/// </summary>
	private void playDiscardTile (MjTile tile) {
		if (tile == 0) { return; }
		List<string> soundQue = new List<string>();
		if (tile.isWind && !tile.isFlower) {
			switch (tile.face) {
				case 27: {
					soundQue.Add ("ewind" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
                    break;
				}
				case 28: {
					soundQue.Add ("swind" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
                    break;
				}
				case 29: {
					soundQue.Add ("wwind" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
					break;
				}
				case 30: {
					soundQue.Add ("nwind" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
					break;
				}
				case 31: {
					soundQue.Add ("r" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
					break;
				}
				case 32: {
					soundQue.Add ("g" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
					break;
				}
				case 33: {
					soundQue.Add ("w" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
					break;
				}
			}
		} else if (!tile.isFlower) {
			string rank = (tile.face % 9 + 1).ToString ();
			if (tile.isCharacter) {
				soundQue.Add (rank + "word" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
			} else if (tile.isCircle) {
				soundQue.Add (rank + "circle" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
			} else {
				soundQue.Add (rank + "bamboo" + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
			}
		}
		if (UnityEngine.Random.Range(1, 11) < 2) {
			string push = UnityEngine.Random.Range(1, MjHand.pushMax + 1).ToString("D2");
			soundQue.Add ("push" + push + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
		}
		MjGameControl.playSoundList (soundQue);
	}

	/// <summary>
	/// Network removal of a discard. The first matching concealed slot takes slot 16's tile and
	/// slot 16 is cleared. The gap is then closed and the hand re-sorted, which repaints the moved
	/// tile's sprite.
	/// </summary>
	public void ThrowSilent (MjTile tile) {
		MjDiscard.instance.Discard (tile);
		int idx = handStart;
		while (tiles[idx] != tile && idx < 16) { idx++; }
		tiles[idx] = tiles[16];
		tiles[16] = MjTile.none;
		sprites[16].Release ();
		this.AlignTile ();
		this.SortTile ();
	}

	/// <summary>
	/// Removes a tile announced by the game. Seat 0 uses the plain removal; other seats use the
	/// animated one with a voice clip.
	/// </summary>
	public Coroutine Throw (MjTile tile) {
        MjGameControl.instance.cheatButton.SetActive(false);
        MjGameControl.instance.nameTags[0].SetActive(false);
        for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
        {
            if (MjGameControl.instance.nameTags[i])
            {
                MjGameControl.instance.nameTags[seat].SetActive(true);
            }
        }
		if (this.seat == 0) {
			return StartCoroutine (discardSequence (tile));
		} else {
			return StartCoroutine (throwSequence (tile));
		}
	}

	/// <summary>
	/// Waits a random 0.2..0.5 s, removes the tile as ThrowSilent does and voices it. After a
	/// further 0.5 s it realigns, sorts and hides this seat's tag.
	/// </summary>
	private IEnumerator throwSequence (MjTile tile) {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
		MjDiscard.instance.Discard (tile);
		int idx = handStart;
		while (tiles[idx] != tile && idx < 16) { idx++; }
		tiles[idx] = tiles[16];
		tiles[16] = MjTile.none;
		sprites[16].Release ();
		playDiscardTile (tile);
		yield return new WaitForSeconds (0.5f);
		this.AlignTile ();
		this.SortTile ();

        for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i)
        {
            if (MjGameControl.instance.nameTags[i])
            {
                MjGameControl.instance.nameTags[seat].SetActive(false);
            }
        }

    }

	/// <summary>
	/// Removes the first slot holding t, searching from slot 0. It releases that slot's sprite,
	/// voices the tile and closes the gap after 0.5 s.
	/// </summary>
	private IEnumerator discardSequence (MjTile t) {
		int idx = 0;
		while (tiles[idx] != t && idx < 16) { idx++; }
		MjDiscard.instance.Discard (tiles[idx]);
		tiles[idx] = MjTile.none;
		sprites[idx].Release ();
		playDiscardTile (t);
		yield return new WaitForSeconds (0.5f);
		this.AlignTile ();
		this.SortTile ();
	}

	/// <summary>
	/// Single-player discard of slot idx. East raises round. For seat 0, or any seat whose reach is
	/// not locked, reachFace is refreshed from callingFace for the discarded face, and a pending
	/// reach becomes locked. With SureWin, seat 0's new winning faces are reserved. The slot is
	/// emptied; after 0.5 s the hand is realigned and sorted and the turn ends.
	/// </summary>
	private IEnumerator discardSequence (int idx) {
		MjGameControl.instance.cheatButton.SetActive(false);
		if (wind == 0) { round++; }
		justDrawn = false;
		if (tiles[idx] == 0) { yield break; }
		MjDiscard.instance.Discard (tiles[idx]);
		if (seat != 0) { playDiscardTile (tiles[idx]); }
		if (this.seat == 0 || reached < 2) {
			if (this.ai.callingFace.ContainsKey (tiles[idx].face)) {
				reachFace = this.ai.callingFace[tiles[idx].face];
			} else {
				reachFace.Clear ();
			}
			if (reached == 1) { reached = 2; }

			if (CheatControl.SureWin && seat == 0 && reached == 2) {
				CheatControl.SureWin = false;
				PlayGFX ("SP003");
				MjGameControl.ReserveTile (reachFace);
			}
		}
		tiles[idx] = MjTile.none;
		sprites[idx].Release ();
		yield return new WaitForSeconds (0.5f);
		this.AlignTile ();
		this.SortTile ();
        discardTurn = false;
    }

    /// <summary>
    /// Counts calls across all hands through static counters, checking this hand for a complete win
    /// on each call. On the third call it shows the false text if any checked hand was complete.
    /// Otherwise it shows the true text and grants rewards: one checkVail, a stats update and
    /// ptscoreVail coins. It then resets the counters.
    /// </summary>
    public void checkValidWinFunction()
    {
        if (testWinTime == 0) { realWinner = -1; }
        bool checkVailwinHand = checkValidWin();
        testWinTime++;

        if (checkVailwinHand == true)
        {
            
            testWinner++;
        }
        
        if (testWinTime >= 3)
        {
            if (testWinner > 0)
            {
                ShowCheckVailText.instance.checkVailObj.SetActive(true);
                ShowCheckVailText.instance.checkVailTextTrue.SetActive(false);
                ShowCheckVailText.instance.checkVailTextFalse.SetActive(true);
            }
            else
            {
                ShowCheckVailText.instance.checkVailObj.SetActive(true);
                ShowCheckVailText.instance.checkVailTextTrue.SetActive(true);
                ShowCheckVailText.instance.checkVailTextFalse.SetActive(false);

                MjSave.earnCurrency(InGameCurrency.checkVail, 1);
                ZallaDexLogin.GameServer.statsQuery(new ZallaDexLogin.StatsQuery(ZallaDexLogin.StatsAction.set, "checkVail", MjSave.instance.checkVail + 1), MjHUD.instance.OncheckVail);
                MjSave.earnCurrency(InGameCurrency.coin, ptscoreVail);
                
            }
            if (ShowCheckVailText.instance.checkVailObj.activeSelf == true)
            {
               MjScoring.instance.checkValidWinButton.SetActive(false);
            }
            
            testWinTime = 0;
            testWinner = 0;
        }
    }

    /// <summary>
    /// Variant run before a win. Each call tests this hand with the last discard added and records
    /// the first complete seat in realWinner; the counters reset after the fourth call.
    /// </summary>
    public void weldenixCheckValidWinFunction()
    {
        if (testWinTime == 0) { realWinner = -1; }
        bool checkVailwinHand = checkValidBeforeWin();

        testWinTime++;

        if (checkVailwinHand == true)
        {
            if (realWinner == -1)
            {
                realWinner = seat;
            }
            testWinner++;
        }

        if (testWinTime > 3)
        {
            testWinTime = 0;
            testWinner = 0;
        }
    }

    /// <summary>
    /// The hand counts as complete when the analysis finds a finished arrangement, or four kongs
    /// are held, or eight flowers are held, or seven flowers are held with
    /// MjGameControl.singleFlower set.
    /// </summary>
    public bool checkValidWin()
    {
        bool valiWin = false;
        MjAI ai = new MjAI(tiles, handStart, 1, 0);
        ai.Analyze();

        if (ai.complete.Count > 0 || this.kongs.Count >= 4 || this.flowers.Count == 8
            || (this.flowers.Count == 7 && MjGameControl.singleFlower))
        {
            
            valiWin = true;
        }
        else
        {
            valiWin = false;
        }

        return valiWin;
    }

    /// <summary>
    /// Borrows the last discard into an empty slot 16 for the test, then clears it again so the
    /// hand is unchanged.
    /// </summary>
    public bool checkValidBeforeWin()
    {
        bool valiWin = false;
        bool havenT = false;
        if (tiles[16] == 0)
        {
            tiles[16] = MjDiscard.LastTile;
            havenT = true;
        }
        MjAI ai = new MjAI(tiles, handStart, 1, 0);
        ai.Analyze();

        if (ai.complete.Count > 0 || this.kongs.Count >= 4 || this.flowers.Count == 8
            || (this.flowers.Count == 7 && MjGameControl.singleFlower))
        {
            valiWin = true;
        }
        else
        {
            valiWin = false;
        }

        if (havenT)
        {
            tiles[16] = MjTile.none;
        }
        return valiWin;
    }

    /// <summary>
    /// Reports the actions available on this hand's turn. For seat 0 these are bits: 1 self-drawn
    /// win, 2 reach, 4 kong (faces in gongList, repeats possible), 8 special win by kongs or
    /// flowers. With a locked reach only bit 1 is reported. AI seats return a single code instead
    /// (see AiTurnSequence).
    /// </summary>
    public int ReachCheck (out List<MjTile> gongList) {
		gongList = new List<MjTile>();
		if (seat > 0) {
			if (ai.complete.Count > 0 || this.kongs.Count >= 4 || this.flowers.Count == 8
				|| (this.flowers.Count == 7 && MjGameControl.singleFlower)) { return 1; }
			if (reached == 2) { return 0; }
			if (ai.reachDiscard.Count > 0) { return 2; }
			if (aiMeldPairs == null) { return 0; }
			for (int i = 0; i < aiMeldPairs[0].Count; i++) {
				if (aiMeldPairs[0][i].Length == 4) {
					gongList.Add (aiMeldPairs[0][i][0]);
					return 4 + ((int)aiMeldPairs[0][i][0] << 4);
				}
			}
			return 0;
		}
		
		int RC = 0;
		if (justDrawn && ai.complete.Count > 0) { RC++; }

		if (reached == 2) { return RC; }
		if (ai.reachDiscard.Count > 0) { RC += 2; }
		// Kong with the drawn tile. In the sorted concealed range, three equal faces start at
		// same, so a match at tiles[same + 2] means four copies counting slot 16. Example: face 5
		// in slots 6..8 and a drawn 5 give same = 6. A value of same above 13 leaves no room for
		// three.
		int same = MjStatic.FindIndexOfFace (tiles, tiles[16].face, handStart);
		if (same <= 13 && tiles[same + 2].face == tiles[16].face) {
			RC |= 4;
			gongList.Add (tiles[16]);
		}
		// Four equal faces already concealed show up as tiles[i] equal to tiles[i - 3] in sorted
		// order.
		for (int i = 15; i >= handStart + 3; i--) {
			if (tiles[i].face == tiles[i - 3].face) {
				RC |= 4;
				gongList.Add (tiles[i]);
			}
		}
		// An exposed pong (first two tiles equal) with a matching concealed tile can be promoted
		// to a kong.
		for (int i = 0; i < handStart; i += 3) {
			if (tiles[i].face == tiles[i + 1].face && MjStatic.FindIndexOfFace (tiles, tiles[i].face, handStart) > -1) {
				RC |= 4;
				gongList.Add (tiles[i]);
			}
		}
		if (kongs.Count == 4 || this.flowers.Count == 8
			|| (this.flowers.Count == 7 && MjGameControl.singleFlower)) { RC += 8; }
		return RC;
	}

	/// <summary>
	/// Lists the claim options for another seat's discard as bits: 1 kong, 2 pong, 4 chow with the
	/// tile lowest, 8 chow with it in the middle, 16 chow with it highest, 32 win. Seat 0 may get
	/// several bits. AI seats return a single code from aiMeldPairs, with win checked first.
	/// </summary>
	public int MeldableCheck (MjTile tile, bool pongOnly = false) {
		if (seat > 0) {
			if (aiMeldPairs == null) { return 0; }
			if (reachFace.Contains (tile.face)) { return 32; }
			if (reached == 2) { return 0; }
			if (!pongOnly) {
				for (int i = 0; i < aiMeldPairs[2].Count; i++) {
					if (aiMeldPairs[2][i][0].face + 1 == tile.face) { return 8; }
				}
				for (int i = 0; i < aiMeldPairs[3].Count; i++) {
					if (aiMeldPairs[3][i][0].face % 9 == 0) {
						if (aiMeldPairs[3][i][0].face + 2 == tile.face) { return 16; }
					} else {
						if (aiMeldPairs[3][i][0].face - 1 == tile.face) { return 4; }
					}
				}
				for (int i = 0; i < aiMeldPairs[4].Count; i++) {
					if (aiMeldPairs[4][i][0].face + 2 == tile.face) { return 16; }
					if (aiMeldPairs[4][i][0].face - 1 == tile.face) { return 4; }
				}
			}
			for (int i = 0; i < aiMeldPairs[0].Count; i++) {
				if (aiMeldPairs[0][i][0].face == tile.face) { return 1; }
			}
			for (int i = 0; i < aiMeldPairs[1].Count; i++) {
				if (aiMeldPairs[1][i][0].face == tile.face) { return 2; }
			}
			return 0;
		}
		
		// ChowAll lets seat 0 chow from any seat.
		if (CheatControl.ChowAll) { pongOnly = false; }
		
		int RC = 0;
		if (reachFace.Contains (tile.face)) { RC += 32; }
		if (reached == 2) { return RC; }
		// The concealed range is sorted, so a match at same+2 means three copies in hand and a
		// match at same+1 means two. Three equal tiles set both bits.
		int same = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);

		if (same >= 0) {
			if (same + 2 < tiles.Length && tiles[same + 2].face == tile.face) { RC++; }
			if (same + 1 < tiles.Length && tiles[same + 1].face == tile.face) { RC += 2; }
		}
		if (pongOnly) { return RC; }

		// Chows apply only to non-wind tiles, by rank index face % 9. The tile as lowest needs an
		// index below 7, as middle 1..7, and as highest above 1. Example: face 13 (index 4) with
		// faces 14 and 15 in hand sets 4.
		if (!tile.isWind) {
			if (tile.face % 9 < 7) {
				if (MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart) > -1 && MjStatic.FindIndexOfFace (tiles, tile.face + 2, handStart) > -1) { RC += 4; }
			}
			if (tile.face % 9 < 8 && tile.face % 9 > 0) {
				if (MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart) > -1 && MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart) > -1) { RC += 8; }
			}
			if (tile.face % 9 > 1) {
				if (MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart) > -1 && MjStatic.FindIndexOfFace (tiles, tile.face - 2, handStart) > -1) { RC += 16; }
			}
		}

		return RC;
	}

	/// <summary>
	/// AI claim: waits 0.5 s, builds the meld, then takes the rest of the turn without an ordinary
	/// draw.
	/// </summary>
	public Coroutine AiMeld (MjTile tile, int meldType) { return StartCoroutine (AiMeldSequence (tile, meldType)); }
	IEnumerator AiMeldSequence (MjTile tile, int meldType) {
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (MeldSequence (tile, meldType));
		yield return StartCoroutine (AiTurnSequence (true));
		if (MainHall.godMode == 2) { RevealHand (); }
	}

	/// <summary>
	/// Network meld without animation. Codes are 32 win, 1 kong, 2 pong, and 4/8/16 chow with the
	/// claimed tile lowest, middle or highest. The claimed discard leaves the pool and goes to slot
	/// 16, except for a kong. set names the three slots forming the meld, and TileLeft drops for
	/// tiles now visible.
	/// </summary>
	public void MeldSilent(MjTile tile, int meldType) {
		if (meldType == 32) { Win (); return; }
		MjDiscard.instance.RemoveLast ();
		if (meldType > 1) {
			tiles[16] = tile;
			poolIdx = 16;
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
		}
		int[] set = new int[3];
		switch (meldType) {
			case 1:
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				set[1] = set[0] + 1;
				set[2] = set[0] + 2;
				MjGameControl.TileLeft[tile.face] = 0;
				kongs.Add (tile);
				kongShow.Add (true);
				break;
			case 2:
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				set[1] = set[0] + 1;
				set[2] = 16;
				MjGameControl.TileLeft[tile.face] -= 2;
				break;
			case 4:
				set[0] = 16;
				set[1] = MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart);
				set[2] = MjStatic.FindIndexOfFace (tiles, tile.face + 2, handStart);
				MjGameControl.TileLeft[tile.face + 1]--;
				MjGameControl.TileLeft[tile.face + 2]--;
				break;
			case 8:
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart);
				set[1] = 16;
				set[2] = MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart);
				MjGameControl.TileLeft[tile.face + 1]--;
				MjGameControl.TileLeft[tile.face - 1]-=1;
				break;
			case 16:
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face - 2, handStart);
				set[1] = MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart);
				set[2] = 16;
				MjGameControl.TileLeft[tile.face - 2]--;
				MjGameControl.TileLeft[tile.face - 1]-=1;
				break;
		}
		Vector3 offset;
		switch (seat) {
		case 0:
			offset = (2.2f - handStart / 3) * -0.1f * Vector3.right;
			break;
		case 1:
			offset = (5 - handStart / 3) * 0.1f * Vector3.up;
			break;
		case 2:
			offset = (5 - handStart / 3) * 0.1f * Vector3.right;
			break;
		default:
			offset = (5 - handStart / 3) * -0.1f * Vector3.up;
			break;
		}
		poolIdx = handStart;
		// Swaps the three meld tiles into slots handStart..handStart+2, patching set when a swap
		// moves a tile that a later entry points at. Example (low chow, handStart 0, set {16, 0,
		// 1}): slot 0 swaps with 16, so set[1] becomes 16; slot 1 swaps with 16, so set[2] becomes
		// 16; then slot 2 swaps with 16. The displaced concealed tile ends in slot 16.
		for (int i = handStart; i < handStart + 3; i++) {
			if (i == set[i - handStart]) {
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = PongTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i - handStart]];
				tiles[set[i - handStart]] = tmp;
				if (i == set[0]) { set[0] = set[i - handStart]; }
				if (i == set[1]) { set[1] = set[i - handStart]; }
				if (i == set[2]) { set[2] = set[i - handStart]; }
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = PongTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			}
		}
		// A claimed kong adds its fourth tile sprite above the new group.
		if (meldType == 1) {
			kongSprites.Add (KongTile.SetFace (tile.sprite, transform, kongPos (handStart/3)));
		}
		// The meld group joins the exposed range before sorting, so the sort leaves it alone.
		handStart += 3;
		SortTile ();
	}
	
	/// <summary>
	/// Single player and network use different meldType codes; see MeldSequence and
	/// MeldSequenceMulti.
	/// </summary>
	public Coroutine Meld (MjTile tile, int meldType) {
		if (MjGameControl.GameMode == GameMode.SinglePlayer) {
			return StartCoroutine (MeldSequence (tile, meldType));
		} else {
			return StartCoroutine (MeldSequenceMulti (tile, meldType));
		}
	}

	/// <summary>
	/// Animated copy of MeldSilent with the same codes, plus a meld effect and a 0.5 s pause.
	/// </summary>
	private IEnumerator MeldSequenceMulti (MjTile tile, int meldType) {
		if (meldType == 32) { Win (); yield break; }
		MjDiscard.instance.RemoveLast ();
		if (meldType > 1) {
			tiles[16] = tile;
			poolIdx = 16;
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
		}
		int[] set = new int[3];
		switch (meldType) {
			case 1:
				PlayGFX ("kong");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				set[1] = set[0] + 1;
				set[2] = set[0] + 2;
				MjGameControl.TileLeft[tile.face] = 0;
				kongs.Add (tile);
				kongShow.Add (true);
				break;
			case 2:
				PlayGFX ("pong");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				set[1] = set[0] + 1;
				set[2] = 16;
				MjGameControl.TileLeft[tile.face] -= 2;
				break;
			case 4:
				PlayGFX ("chow");
				set[0] = 16;
				set[1] = MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart);
				set[2] = MjStatic.FindIndexOfFace (tiles, tile.face + 2, handStart);
				MjGameControl.TileLeft[tile.face + 1]--;
				MjGameControl.TileLeft[tile.face + 2]--;
				break;
			case 8:
				PlayGFX ("chow");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart);
				set[1] = 16;
				set[2] = MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart);
				MjGameControl.TileLeft[tile.face + 1]--;
				MjGameControl.TileLeft[tile.face - 1]-=1;
				break;
			case 16:
				PlayGFX ("chow");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face - 2, handStart);
				set[1] = MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart);
				set[2] = 16;
				MjGameControl.TileLeft[tile.face - 2]--;
				MjGameControl.TileLeft[tile.face - 1]-=1;
				break;
		}
		Vector3 offset;
		switch (seat) {
		case 0:
			offset = (2.2f - handStart / 3) * -0.1f * Vector3.right;
			break;
		case 1:
			offset = (5 - handStart / 3) * 0.1f * Vector3.up;
			break;
		case 2:
			offset = (5 - handStart / 3) * 0.1f * Vector3.right;
			break;
		default:
			offset = (5 - handStart / 3) * -0.1f * Vector3.up;
			break;
		}
		poolIdx = handStart;
		for (int i = handStart; i < handStart + 3; i++) {
			if (i == set[i - handStart]) {
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = PongTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i - handStart]];
				tiles[set[i - handStart]] = tmp;
				if (i == set[0]) { set[0] = set[i - handStart]; }
				if (i == set[1]) { set[1] = set[i - handStart]; }
				if (i == set[2]) { set[2] = set[i - handStart]; }
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = PongTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			}
		}
		if (meldType == 1) {
			kongSprites.Add (KongTile.SetFace (tile.sprite, transform, kongPos (handStart/3)));
		}
		handStart += 3;
		SortTile ();
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		yield return new WaitForSeconds (0.5f);
	}

	/// <summary>
	/// Single-player meld with codes 0 kong, 1 pong, and 2/3/4 chow with the claimed tile lowest,
	/// middle or highest. A pong freezes its face. A low chow freezes the tile's face, plus face +
	/// 3 when face % 9 &lt; 6. A high chow freezes the face, plus face - 3 when face % 9 &gt; 2.
	/// Example: claiming face 2 with 3 and 4 freezes 2 and 5. Seat 0 then draws a replacement if
	/// slot 16 is empty.
	/// </summary>
	private IEnumerator MeldSequence (MjTile tile, int meldType) {
		MjDiscard.instance.RemoveLast ();
		// A kong (0) keeps slot 16 empty, and that empty slot triggers the replacement draw at the
		// end.
		if (meldType > 0) {
			tiles[16] = tile;
			poolIdx = 16;
			sprites[16] = StandTile.SetFace (tiles[16].sprite, transform, tilePos[16], GetTapTrigger (16));
		}
		int[] set = new int[3];
		switch (meldType) {
			case 0:
				PlayGFX ("kong");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				set[1] = set[0] + 1;
				set[2] = set[0] + 2;
				MjGameControl.TileLeft[tile.face] = 0;
				kongs.Add (tile);
				kongShow.Add (true);
				break;
			case 1:
				PlayGFX ("pong");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				set[1] = set[0] + 1;
				set[2] = 16;
				frozenFace.Add (tile.face);
				MjGameControl.TileLeft[tile.face] -= 2;
				break;
			case 2:
				PlayGFX ("chow");
				set[0] = 16;
				set[1] = MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart);
				set[2] = MjStatic.FindIndexOfFace (tiles, tile.face + 2, handStart);
				MjGameControl.TileLeft[tile.face + 1]--;
				MjGameControl.TileLeft[tile.face + 2]--;
				frozenFace.Add (tile.face);
				if (tile.face % 9 < 6) { frozenFace.Add (tile.face + 3); }
				break;
			case 3:
				PlayGFX ("chow");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart);
				set[1] = 16;
				set[2] = MjStatic.FindIndexOfFace (tiles, tile.face + 1, handStart);
				MjGameControl.TileLeft[tile.face + 1]--;
				MjGameControl.TileLeft[tile.face - 1]--;
				frozenFace.Add (tile.face);
				break;
			case 4:
				PlayGFX ("chow");
				set[0] = MjStatic.FindIndexOfFace (tiles, tile.face - 2, handStart);
				set[1] = MjStatic.FindIndexOfFace (tiles, tile.face - 1, handStart);
				set[2] = 16;
				MjGameControl.TileLeft[tile.face - 2]--;
				MjGameControl.TileLeft[tile.face - 1]--;
				frozenFace.Add (tile.face);
				if (tile.face % 9 > 2) { frozenFace.Add (tile.face - 3); }
				break;
		}
		Vector3 offset;
		switch (seat) {
		case 0:
			offset = (2.2f - handStart / 3) * -0.1f * Vector3.right;
			break;
		case 1:
			offset = (5 - handStart / 3) * 0.1f * Vector3.up;
			break;
		case 2:
			offset = (5 - handStart / 3) * 0.1f * Vector3.right;
			break;
		default:
			offset = (5 - handStart / 3) * -0.1f * Vector3.up;
			break;
		}
		poolIdx = handStart;
		for (int i = handStart; i < handStart + 3; i++) {
			if (i == set[i - handStart]) {
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = PongTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i - handStart]];
				tiles[set[i - handStart]] = tmp;
				if (i == set[0]) { set[0] = set[i - handStart]; }
				if (i == set[1]) { set[1] = set[i - handStart]; }
				if (i == set[2]) { set[2] = set[i - handStart]; }
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = PongTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			}
		}
		if (meldType == 0) {
			kongSprites.Add (KongTile.SetFace (tile.sprite, transform, kongPos (handStart/3)));
		}
		handStart += 3;
		SortTile ();
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		// AI seats carry on in AiMeldSequence instead.
		if (seat > 0) { yield break; }
		yield return StartCoroutine (drawSequence (true));
	}

	/// <summary>
	/// Network kong on this hand's own turn. If an exposed pong matches face, the concealed copy is
	/// removed and shown above that group. Otherwise the four concealed copies are found: the first
	/// three become a face-down group and the fourth becomes the kong sprite, face up only on seat
	/// 0. No replacement tile is drawn here.
	/// </summary>
	public void DrawKong (int face) {
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		MjGameControl.TileLeft[face] = 0;
		for (int i = 0; i < handStart; i += 3) {
			if (tiles[i].face == face) {
				int idx = MjStatic.FindIndexOfFace (tiles, face, handStart);
				kongs.Add (tiles[idx]);
				kongShow.Add (true);
				kongSprites.Add (KongTile.SetFace (tiles[idx].sprite, transform, kongPos (i / 3)));
				tiles[idx] = MjTile.none;
				sprites[idx].Release ();
				AlignTile ();
				SortTile ();
				return;
			}
		}
		int[] set = new int[3];
		// Each search starts after the previous hit, so set and pickIdx name four distinct slots.
		set[0] = MjStatic.FindIndexOfFace (tiles, face, handStart);
		set[1] = MjStatic.FindIndexOfFace (tiles, face, set[0] + 1);
		set[2] = MjStatic.FindIndexOfFace (tiles, face, set[1] + 1);
		int pickIdx = MjStatic.FindIndexOfFace (tiles, face, set[2] + 1);
		Vector3 offset;
		switch (seat) {
		case 0:
			offset = (2.2f - handStart / 3) * -0.1f * Vector3.right;
			break;
		case 1:
			offset = (5 - handStart / 3) * 0.1f * Vector3.up;
			break;
		case 2:
			offset = (5 - handStart / 3) * 0.1f * Vector3.right;
			break;
		default:
			offset = (5 - handStart / 3) * -0.1f * Vector3.up;
			break;
		}
		poolIdx = handStart;
		for (int i = handStart; i < handStart + 3; i++) {
			if (i == set[i - handStart]) {
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = DownTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i - handStart]];
				tiles[set[i - handStart]] = tmp;
				if (i == set[0]) { set[0] = set[i - handStart]; }
				if (i == set[1]) { set[1] = set[i - handStart]; }
				if (i == set[2]) { set[2] = set[i - handStart]; }
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = DownTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			}
		}
		kongs.Add (tiles[pickIdx]);
		kongShow.Add (false);
		if (seat == 0) {
			kongSprites.Add (KongTile.SetFace (tiles[pickIdx].sprite, transform, kongPos (handStart/3)));
		} else {
			kongSprites.Add (KongHideTile.SetFace (tiles[pickIdx].sprite, transform, kongPos (handStart/3)));
		}
		tiles[pickIdx] = MjTile.none;
		sprites[pickIdx].Release ();
		handStart += 3;
		AlignTile ();
		SortTile ();
	}
	
	public Coroutine DrawKong (MjTile tile) { return StartCoroutine (DrawKongSequence (tile)); }
	/// <summary>
	/// Single-player kong, with a rob check when a pong is promoted. RobKongCheck returns a seat.
	/// Above 0, an AI robs and wins with the tile. At 0, seat 0 is offered the rob and the code
	/// waits while melding; lastMeld 0 means it declined, and the hidden discard is taken back.
	/// Otherwise the hand realigns, and either the AI carries on or seat 0 draws a replacement.
	/// </summary>
	IEnumerator DrawKongSequence (MjTile tile) {
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		MjGameControl.TileLeft[tile.face] = 0;
		for (int i = 0; i < handStart; i += 3) {
			if (tiles[i].face == tile.face) {
				int idx = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
				kongs.Add (tiles[idx]);
				kongShow.Add (true);
				kongSprites.Add (KongTile.SetFace (tiles[idx].sprite, transform, kongPos (i / 3)));
				tiles[idx] = MjTile.none;
				sprites[idx].Release ();
				int robber = MjGameControl.instance.RobKongCheck (tile.face);
				if (robber > 0) {
					yield return new WaitForSeconds (0.5f);
					// The kong tile is put in the pool invisibly so the robber's Win can take it
					// as the last discard.
					MjDiscard.instance.DiscardInvis (kongs[kongs.Count - 1]);
					kongSprites[kongSprites.Count - 1].Release ();
					robKongWin = true;
					MjGameControl.instance.players[robber].Win ();
					yield break;
				}
				if (robber == 0) {
					MjDiscard.instance.DiscardInvis (kongs[kongs.Count - 1]);
					MjGameControl.instance.ShowRobKong ();
					while (MjGameControl.instance.melding) { yield return null; }
					if (MjGameControl.instance.lastMeld == 0) {
						MjDiscard.instance.RemoveLast ();
					} else {
						robKongWin = true;
						kongSprites[kongSprites.Count - 1].Release ();
						yield break;
					}
				}
				AlignTile ();
				SortTile ();
				if (seat > 0) {
					yield return AiTurnSequence ();
				} else {
					yield return StartCoroutine (drawSequence (true));
				}
				yield break;
			}
		}
		int[] set = new int[3];
		set[0] = MjStatic.FindIndexOfFace (tiles, tile.face, handStart);
		set[1] = MjStatic.FindIndexOfFace (tiles, tile.face, set[0] + 1);
		set[2] = MjStatic.FindIndexOfFace (tiles, tile.face, set[1] + 1);
		int pickIdx = MjStatic.FindIndexOfFace (tiles, tile.face, set[2] + 1);
		Vector3 offset;
		switch (seat) {
		case 0:
			offset = (2.2f - handStart / 3) * -0.1f * Vector3.right;
			break;
		case 1:
			offset = (5 - handStart / 3) * 0.1f * Vector3.up;
			break;
		case 2:
			offset = (5 - handStart / 3) * 0.1f * Vector3.right;
			break;
		default:
			offset = (5 - handStart / 3) * -0.1f * Vector3.up;
			break;
		}
		poolIdx = handStart;
		for (int i = handStart; i < handStart + 3; i++) {
			if (i == set[i - handStart]) {
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = DownTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i - handStart]];
				tiles[set[i - handStart]] = tmp;
				if (i == set[0]) { set[0] = set[i - handStart]; }
				if (i == set[1]) { set[1] = set[i - handStart]; }
				if (i == set[2]) { set[2] = set[i - handStart]; }
				tilePos[i] += offset;
				if (seat == 0) {
					if (i % 3 == 2) {
						tilePos[i] += Vector3.right * -0.12f;
					} else if (i % 3 == 0) {
						tilePos[i] += Vector3.right * 0.12f;
					}
				}
				sprites[i].Release ();
				sprites[i] = DownTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
			}
		}
		kongs.Add (tiles[pickIdx]);
		kongShow.Add (false);
		if (seat == 0) {
			kongSprites.Add (KongTile.SetFace (tile.sprite, transform, kongPos (handStart/3)));
		} else {
			kongSprites.Add (KongHideTile.SetFace (tile.sprite, transform, kongPos (handStart/3)));
		}
		tiles[pickIdx] = MjTile.none;
		sprites[pickIdx].Release ();
		handStart += 3;
		AlignTile ();
		SortTile ();
		if (seat > 0) {
			yield return AiTurnSequence ();
		} else {
			yield return StartCoroutine (drawSequence (true));
		}
	}

	/// <summary>
	/// Ends the game with this hand as winner and shows the concealed tiles face up. An empty slot
	/// 16 means a win on a discard, so the last discard is taken from the pool into slot 16.
	/// </summary>
	public void Win () {
        MjGameControl.instance.cheatButton.SetActive(false);
        MjGameControl.instance.nameTags[0].SetActive(false);
        for (int i = 1; i < MjGameControl.instance.nameTags.Length; ++i) {
            MjGameControl.instance.nameTags[i].SetActive(false);
        }
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("tile");
		winThunder.SetActive(false);
		MjGameControl.instance.endGame (wind);
		reached = 0;
		poolIdx = handStart;
		for (int i = handStart; i < 16; i++) {
			sprites[i].Release ();
			sprites[i] = WinTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
		}
		if (tiles[16] != 0) {
			sprites[16].Release ();
		} else {
			tiles[16] = MjDiscard.LastTile;
			MjDiscard.instance.RemoveLast ();
		}
		sprites[16] = WinTile.SetFace (tiles[16].sprite, transform, tilePos[16]);
	}

	/// <summary>
	/// Shows the concealed tiles face up, including slot 16 only if it holds a tile.
	/// </summary>
	public void Lose () {
		poolIdx = handStart;
		for (int i = handStart; i < 16; i++) {
			sprites[i].Release ();
			sprites[i] = WinTile.SetFace (tiles[i].sprite, transform, tilePos[i]);
		}
		if (tiles[16] != 0) {
			if (sprites[16] != null) { sprites[16].Release (); }
			sprites[16] = WinTile.SetFace (tiles[16].sprite, transform, tilePos[16]);
		}
	}

	/// <summary>
	/// Declares reach (state 1). It counts as first-turn when there are no melds and round is 0 for
	/// east or 1 for the others, since east's first discard already raised round. On seat 0, tiles
	/// that cannot be discarded while keeping the hand ready are greyed; if none qualifies, all are
	/// restored to white.
	/// </summary>
	public void Reach () {
		this.reachSprite.SetActive (true);
		reached = 1;
		PlayGFX ("reach");
		if (wind == 0) {
			if (handStart == 0 && round == 0) { turnOneReach = true; }
		} else {
			if (handStart == 0 && round == 1) { turnOneReach = true; }
		}
		if (seat == 0) {
			if (MjGameControl.GameMode != GameMode.SinglePlayer) {
				ai = new MjAI (tiles, handStart, 1, 0);
				ai.Analyze ();
			}
			bool stop = false;
			for (int i = handStart; i < 17; i++) {
				if (!ai.callingFace.ContainsKey (tiles[i].face)) {
					sprites[i].sprite[0].color = Color.grey;
					sprites[i].sprite[1].color = Color.grey;
				} else {
					stop = true;
				}
			}

			if (!stop) {
				for (int i = handStart; i < 17; i++) {
					sprites[i].sprite[0].color = Color.white;
					sprites[i].sprite[1].color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// Builds six bit-mask words of scoring flags for this hand. The flower and four-kong special
	/// wins return early unless the tiles also form a complete hand. The other flags cover single
	/// wait, self draw, concealed hand, last tile, robbed kong, flowers, first-turn reach and the
	/// set structure from ai.GetBestSet.
	/// </summary>
	public int[] GetPoints () {
		int[] rc = new int[6];
		ai = new MjAI (tiles, handStart, 1, 0);
		ai.Analyze ();
		if (this.flowers.Count == 8) {
			rc[4] |= 4;
			if (this.ai.complete.Count == 0) {
				return rc;
			}
		}
		if (this.flowers.Count == 7) {
			rc[4] |= 8;
			if (this.ai.complete.Count == 0) {
				return rc;
			}
		}
		if (this.kongs.Count == 4) {
			rc[4] |= 2;
			if (this.ai.complete.Count == 0) {
				return rc;
			}
		}
		if (reachFace.Count == 1) { rc[0] |= 32; }
		// Open meld groups are all groups minus concealed kongs. Example: handStart 9 with one
		// concealed kong gives 2.
		int kongSet = handStart / 3 - kongShow.Count (x => !x);
		if (justDrawn) {
			rc[0] |= 524288;
			if (afterKong) { rc[0] |= 8; }
		}
		if (kongSet == 0) {
			rc[0] |= 1048576;
			if (justDrawn) { rc[0] |= 2097152; }
			if (wind == 0 && round == 0) { rc[5] |= 2; }
			if (wind > 0 && round == 1) { rc[5] |= 4; }
		}
		// Five open groups means every set was claimed.
		if (kongSet == 5) {
			if (justDrawn) { rc[0] |= 16; } else { rc[1] |= 8; }
		}
		if (MjGameControl.isPoolEmpty) {
			if (justDrawn) { rc[0] |= 2; } else { rc[0] |= 4; }
		}
		if (robKongWin) { rc[0] |= 4194304; }
		if (!GoUtil.HasBit (rc[4], 2) && !GoUtil.HasBit (rc[4], 3)) {
			if (flowers.Contains ((MjTile)137) && flowers.Contains ((MjTile)138)
				&& flowers.Contains ((MjTile)139) && flowers.Contains ((MjTile)140)) {
				rc[1] |= 4;
			} else if (flowers.Contains ((MjTile)(137 + wind))) {
				// + binds tighter than &, so the shift is (9 + wind) & 31; wind 2 sets bit 11.
				rc[0] |= 1 << (9 + wind & 0x1f);
			}
			if (flowers.Contains ((MjTile)141) && flowers.Contains ((MjTile)142)
				&& flowers.Contains ((MjTile)143) && flowers.Contains ((MjTile)144)) {
				rc[1] |= 4;
			} else if (flowers.Contains ((MjTile)(141 + wind))) {
				rc[0] |= 1 << (13 + wind & 0x1f);
			}
		}
		if (turnOneReach) {
			if (wind == 0) { rc[4] |= 256; } else { rc[2] |= 2; }
		}

		bool hasPair = false;
		bool hasMeld = false;
		int kongSuitM = 0;
		int[] windComb = new int[7];
		// For each exposed group, its suit bit goes into kongSuitM. Equal first two tiles mark a
		// triplet, and honour triplets record 3 in windComb at face - 27; any other group marks a
		// sequence. Here hasPair tracks triplets.
		for (int i = 0; i < handStart; i += 3) {
			kongSuitM |= 1 << (tiles[i].suit & 0x1f);
			if (tiles[i].face == tiles[i+1].face) {
				hasPair = true;
				if (tiles[i].isWind) {
					windComb[tiles[i].face - 27] = 3;
				}
			} else {
				hasMeld = true;
			}
		}
		MjAiSet callSet = ai.GetBestSet (hasPair, hasMeld);
		int faceToAdd = 0;
		for (int i = 0; i < callSet.Count; i++) {
			kongSuitM |= 1 << (callSet[i][0].suit & 0x1f);
			if (callSet[i][0].isWind) {
				windComb[callSet[i][0].face - 27] = callSet[i].Length;
				if (callSet[i].Length == 3) {
					hasPair = true;
					// A concealed triplet counts unless a claimed discard in slot 16 completed it.
					if (justDrawn || callSet[i][0].face != tiles[16].face) {
						faceToAdd++;
					}
				}
			} else if (callSet[i].Length == 3) {
				if (callSet[i][0].face == callSet[i][1].face) {
					hasPair = true;
					if (justDrawn || callSet[i][0].face != tiles[16].face) {
						faceToAdd++;
					}
				} else {
					hasMeld = true;
				}
			}
		}
		if (windComb[4] > 2) { rc[0] |= 64; }
		if (windComb[5] > 2) { rc[0] |= 128; }
		if (windComb[6] > 2) { rc[0] |= 256; }
		// Flags for a triplet of the round's wind and for a triplet of this seat's wind.
		if (windComb[MjGameControl.round] > 2) { rc[0] |= 131072; }
		if (windComb[wind] > 2) { rc[0] |= 262144; }
		faceToAdd += kongShow.Count (x => !x);
		// windComb holds 3 per triplet and 2 per pair. So for winds, 12 means four triplets and 11
		// means three triplets plus a wind pair; for dragons, 9 and 8 work the same way.
		int windCount = windComb[0] + windComb[1] + windComb[2] + windComb[3];
		int dragonCount = windComb[4] + windComb[5] + windComb[6];
		if (windCount > 11) {
			rc[5] |= 8;
		} else if (windCount == 11) {
			rc[4] |= 64;
		}
		if (dragonCount > 8) {
			rc[4] |= 128;
		} else if (dragonCount == 8) {
			rc[2] |= 8;
		}
		// faceToAdd counts concealed triplets plus concealed kongs; totals of 3, 4 and 5 each set
		// a flag.
		switch (faceToAdd) {
		case 3: rc[1] |= 2; break;
		case 4: rc[3] |= 2; break;
		case 5: rc[4] |= 512; break;
		}
		// kongSuitM of 8 means only suit 3 is present; a single bit means one suit; two bits
		// including suit 3 means one suit plus suit 3.
		if (kongSuitM == 8) {
			rc[4] |= 16;
		} else if (GoUtil.BitCount (kongSuitM) == 1) {
			rc[4] |= 32;
		} else if (GoUtil.BitCount (kongSuitM) == 2 && GoUtil.HasBit (kongSuitM, 3)) {
			rc[2] |= 16;
		}
		// No sequences at all sets one flag; otherwise, no triplets sets another.
		if (!hasMeld) {
			rc[2] |= 4;
		} else if (!hasPair) {
			rc[1] |= 16;
		}
		return rc;
	}

	/// <summary>
	/// Replaces the current effect with a pooled one at gfxPos and queues voice clips. The first
	/// clip is the effect name plus this seat's voice id, except for "lose". Win effects add a
	/// random wintalk line. When a loser exists and it is not a draw win, the loser also says a
	/// losetalk or fq line, depending on MjInit.FQ_MODE_Enable.
	/// </summary>
	public void PlayGFX(string gfxName) {
		if (gfx != null && gfx.gameObject.activeSelf) {
			gfx.Release ();
		}
		gfx = ObjectPool.instance.GetObj<GFX> (gfxName);
		if (gfx != null) {
			gfx.Setup (gfxPos);
		}
		List<string> soundQue = new List<string>();
		if (gfxName != "lose") {
			soundQue.Add(gfxName+MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
			if (gfxName == "win" || gfxName == "drawWin") {
				string randNumb = UnityEngine.Random.Range (1, wintalkMax+1).ToString ("D2");
				soundQue.Add ("wintalk" + randNumb+MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
				if (MjGameControl.instance.loser != -1 && gfxName != "drawWin" && MjInit.FQ_MODE_Enable == false)
				{
					gfxName = "losetalk" + UnityEngine.Random.Range (1, losetalkMax+1).ToString("D2");
					soundQue.Add (gfxName+MjGameControl.soundID[MjGameControl.instance.nameTags[MjGameControl.instance.loser].faceImageIndex]);
				} else if (MjGameControl.instance.loser != -1  && gfxName != "drawWin" && MjInit.FQ_MODE_Enable == true) {
					gfxName = "fq" + UnityEngine.Random.Range (1, fqMax+1).ToString("D2");
					soundQue.Add (gfxName+MjGameControl.soundID[MjGameControl.instance.nameTags[MjGameControl.instance.loser].faceImageIndex]);
				}
			}
		}
		MjGameControl.playSoundList (soundQue);
	}

    public void PlayGFXNoSound(string gfxName) {
        if (gfx != null && gfx.gameObject.activeSelf) {
            gfx.Release();
        }
        gfx = ObjectPool.instance.GetObj<GFX>(gfxName);
        if (gfx != null) {
            gfx.Setup(gfxPos);
        }
    }

	/// <summary>
	/// Reveals count random concealed tiles, or all of them when count is -1, by adding their
	/// values to exposedTiles and refreshing the display.
	/// </summary>
	public void Spy(int count = -1) {
		List<int> tsList = new List<int>();
		for (int i = handStart; i < 16; i++) {
			tsList.Add ((int)tiles[i]);
		}
		if (count > -1) {
			while (tsList.Count > count) {
				tsList.RemoveAt (UnityEngine.Random.Range (0, tsList.Count));
			}
		}
		foreach (int t in tsList) {
			if (!exposedTiles.Contains (t)) {
				exposedTiles.Add (t);
			}
		}
		RevealHand ();
	}

	/// <summary>
	/// Enables the face sprite of each concealed tile whose value is exposed, plus the side seats'
	/// extra sprite layer.
	/// </summary>
	private void RevealHand() {
		for (int i = handStart; i < 16; i++) {
			sprites[i].sprite[0].enabled = exposedTiles.Contains ((int)tiles[i]);
			if (seat == 1 || seat == 3) {
				sprites[i].sprite[2].enabled = exposedTiles.Contains ((int)tiles[i]);
			}
		}
	}

	/// <summary>
	/// Exchanges the drawn tile through the game control and re-analyzes the hand.
	/// </summary>
	public void SwapDraw () {
		tiles[16] = MjGameControl.SwapTile ((int)tiles[16]);
		sprites[16].sprite[0].sprite = tiles[16].sprite;
		this.ai = new MjAI (tiles, handStart, this.aimode, this.aggressive);
		this.ai.Analyze ();
	}

	/// <summary>
	/// Highlights tiles in this hand whose face is a winning face of seats 1..3.
	/// </summary>
	public void ShowLosingTiles () {
		List<int> losingFaces = new List<int>();
		for (int i = 1; i < 4; i++) {
			losingFaces.AddRange (MjGameControl.instance.players[i].reachFace);
		}
		for (int i = 0; i < 17; i++) {
			if (losingFaces.Contains (tiles[i].face)) {
				sprites[i].sprite[1].color = yellow;
				sprites[i].sprite[0].color = Color.white;
			}
		}
	}

	/// <summary>
	/// Pooled standing tile. Seats 1..3 hide the face sprite, and side seats stack by poolIdx and
	/// advance it. Any pool exception returns to the menu and yields null.
	/// </summary>
	private SpriteSet StandTile {
		get {
			switch (seat) {
			case 0:
				try {
					return ObjectPool.instance.GetObj<SpriteSet> ("stand");
				} catch (Exception) {
					MjGameControl.instance.ReturnToMenu ();
					return null;
				}
			case 1:
				try {
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("standL");
					newTile.sprite[0].enabled = false;
					newTile.sprite[1].sortingOrder = 2 + poolIdx;
					newTile.sprite[2].enabled = false;
					poolIdx++;
					return newTile;
				} catch (Exception) {
					MjGameControl.instance.ReturnToMenu ();
					return null;
				}
			case 2:
				try {
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("standU");
					newTile.sprite[0].enabled = false;
					return newTile;
				} catch (Exception) {
					MjGameControl.instance.ReturnToMenu ();
					return null;
				}
			default:
				try {
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("standR");
					newTile.sprite[0].enabled = false;
					newTile.sprite[1].sortingOrder = 22 - poolIdx;
					newTile.sprite[2].enabled = false;
					poolIdx++;
					return newTile;
				} catch (Exception) {
					MjGameControl.instance.ReturnToMenu ();
					return null;
				}
			}
		}
	}

	/// <summary>
	/// Face-up meld tile; side seats stack by poolIdx and advance it.
	/// </summary>
	private SpriteSet PongTile {
		get {
			switch (seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupL");
				newTile.sprite[0].sortingOrder = 3 + poolIdx;
				newTile.sprite[1].sortingOrder = 2 + poolIdx;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupR");
				newTile.sprite[0].sortingOrder = 23 - poolIdx;
				newTile.sprite[1].sortingOrder = 22 - poolIdx;
				poolIdx++;
				return newTile;
			}
		}
	}

	/// <summary>
	/// Face-up reveal tile; seat 0's is scaled to 1.1.
	/// </summary>
	private SpriteSet WinTile {
		get {
			switch (seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceup");
				newTile.transform.localScale = new Vector3 (1.1f, 1.1f, 1.1f);
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupL");
				newTile.sprite[0].sortingOrder = 3 + poolIdx;
				newTile.sprite[1].sortingOrder = 2 + poolIdx;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupR");
				newTile.sprite[0].sortingOrder = 23 - poolIdx;
				newTile.sprite[1].sortingOrder = 22 - poolIdx;
				poolIdx++;
				return newTile;
			}
		}
	}

	/// <summary>
	/// Face-down tile for concealed kong groups.
	/// </summary>
	private SpriteSet DownTile {
		get {
			switch (seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedown");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedownLR");
				newTile.sprite[0].sortingOrder = 3 + poolIdx;
				newTile.sprite[1].sortingOrder = 2 + poolIdx;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedownU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedownLR");
				newTile.sprite[0].sortingOrder = 23 - poolIdx;
				newTile.sprite[1].sortingOrder = 22 - poolIdx;
				poolIdx++;
				return newTile;
			}
		}
	}

	/// <summary>
	/// Fourth kong tile, face up, with sorting orders above the meld tiles beneath it.
	/// </summary>
	private SpriteSet KongTile {
		get {
			switch (seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupL");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupU");
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			}
		}
	}

	/// <summary>
	/// Fourth tile of a concealed kong: face up on seat 0, face down elsewhere.
	/// </summary>
	private SpriteSet KongHideTile {
		get {
			switch (seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedownLR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedownU");
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet> ("facedownLR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			}
		}
	}

	/// <summary>
	/// Flower-row tile, scaled to 0.65 on seat 0. Side seats order it by flowers.Count, which
	/// already includes the new flower.
	/// </summary>
	private SpriteSet FlowerTile {
		get {
			switch (seat) {
				case 0:
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceup");
					newTile.transform.localScale = Vector3.one * 0.65f;
					return newTile;
				case 1:
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupL");
					newTile.sprite[1].sortingOrder = 2 + flowers.Count;
					newTile.sprite[0].sortingOrder = newTile.sprite[1].sortingOrder + 1;
					return newTile;
				case 2:
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupU");
					return newTile;
				default:
					newTile = ObjectPool.instance.GetObj<SpriteSet> ("faceupR");
					newTile.sprite[1].sortingOrder = 6 - flowers.Count;
					newTile.sprite[0].sortingOrder = newTile.sprite[1].sortingOrder + 1;
					return newTile;
			}
		}
	}

    }

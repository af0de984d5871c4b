/*
 * Switches the table wallpaper and the tile skin by key. Awake builds the lookups: wallpapers
 * keyed "PICITD" plus a two-digit 1-based index, and tile skins keyed "PICITP" plus an index into
 * the tile sprite arrays. SetWallpaper puts one sprite on every wall renderer. SetTile rewrites
 * sprite slot 1 of each pooled tile object in every orientation list. Both save the key to MjSave
 * only when it is known.
 */
using System.Collections.Generic;
using UnityEngine;

public class MjTextureController : MonoBehaviour {
	public List<SpriteRenderer> wallrenderers = new List<SpriteRenderer>();

	public static MjTextureController instance;
	private Dictionary<string,Sprite> wallpaperDict = new Dictionary<string, Sprite>();

	public Sprite[] wallpapers = new Sprite[5];

	private Dictionary<string, int> tileDict = new Dictionary<string, int>();

	public Sprite[] faceUp = new Sprite[5];
	public Sprite[] stand;
	public Sprite[] faceDown = new Sprite[5];

	public Sprite[] faceUpH = new Sprite[5];
	public Sprite[] standLR;
	public Sprite[] faceDownH = new Sprite[5];

	public Sprite[] standU;

	void Awake() {
		for (int i = 0; i < wallpapers.Length; i++) {
			string key = string.Empty;
			// Pads to two digits, e.g. i = 0 gives "01" and i = 9 gives "10".
			if (i + 1 < 10) {
				key = "0";
			}
			key += (i + 1).ToString();
			wallpaperDict.Add("PICITD" + key, wallpapers[i]);
		}

		// The number of tile keys follows stand.Length, so faceUp, faceDown, the H arrays, standLR
		// and standU need at least as many entries.
		for (int i = 0; i < stand.Length; i++) {
			string key = string.Empty;
			if (i + 1 < 10) {
				key = "0";
			}
			key += (i + 1).ToString();
			tileDict.Add("PICITP" + key, i);
		}

		instance = this;
	}

	public void SetWallpaper(string key) {
		if (key != null && wallpaperDict.ContainsKey(key)) {
			// "PICITD01" shows the last wallpaper when the "evnt" text is "xmas", otherwise the
			// first; the saved key is "PICITD01" either way.
			if (key == "PICITD01") {
				if (TextLocalization.Language.text("evnt") == "xmas") {
					changeWallPaper(wallpapers[wallpapers.Length-1]);
				} else {
					changeWallPaper(wallpapers[0]);
				}
			} else {
				changeWallPaper(wallpaperDict[key]);
			}
			MjSave.instance.wallpaper = key;
		}
	}

	void changeWallPaper(Sprite img) {
		for(int i = 0; i < wallrenderers.Count; i++){
			wallrenderers[i].sprite = img;
		}
	}

	/// <summary>
	/// Each pool list gets the sprite for its view: L and R share standLR, faceupL and faceupR
	/// share faceUpH, and the U lists reuse faceUp and faceDown. Only objects returned by the pool
	/// are updated. A null or unknown key changes and saves nothing.
	/// </summary>
	public void SetTile(string key) {
		if (key != null && tileDict.ContainsKey(key)) {
			int id = tileDict[key];

			object[] temp;
			temp = ObjectPool.instance.GetList("faceup");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceUp[id];
			}
			temp = ObjectPool.instance.GetList("faceupU");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceUp[id];
			}

			temp = ObjectPool.instance.GetList("stand");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = stand[id];
			}

			temp = ObjectPool.instance.GetList("facedown");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceDown[id];
			}
			temp = ObjectPool.instance.GetList("facedownU");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceDown[id];
			}

			temp = ObjectPool.instance.GetList("standU");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = standU[id];
			}

			temp = ObjectPool.instance.GetList("standL");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = standLR[id];
			}
			temp = ObjectPool.instance.GetList("standR");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = standLR[id];
			}

			temp = ObjectPool.instance.GetList("faceupL");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceUpH[id];
			}
			temp = ObjectPool.instance.GetList("faceupR");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceUpH[id];
			}
			temp = ObjectPool.instance.GetList("facedownLR");
			for(int i = 0; i < temp.Length; i++){
				((SpriteSet)temp[i]).sprite[1].sprite = faceDownH[id];
			}

			MjSave.instance.tileback = key;
		}
	}
}

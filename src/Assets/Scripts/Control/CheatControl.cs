/*
 * Runs a three-tab panel of consumable items during a game: tab 0 spies on the other three seats,
 * tab 1 reserves a tile group for a coming draw, and tab 2 sets static flags or acts on player 0.
 * SelectPanel fills up to eight buttons from itemList for the chosen tab and shows the owned
 * counts from GameServer.ItemList. SelectSkill highlights one button and enables Use only when the
 * count is positive and the tab's rules allow it. Use sends a server query, and OnItemUsed applies
 * the effect when it succeeds. The static effect fields outlive the panel's openings until Reset
 * clears them.
 */
using UnityEngine;
using TapjoyUnity;
using TextLocalization;
using DarkTonic.MasterAudio;
using ZallaDexLogin;


public class CheatControl : SubPanelControl
{
	public static CheatControl Instance = null;
	
	/// <summary>
	/// SelectPanel indexes slots 0 to 7, so this array must hold at least eight assigned buttons.
	/// </summary>
	public CheatButton[] buttons = new CheatButton[8];
	public UILabel descrption;
	public UILabel qty;
	public UILabel qtyOne;
	public UILabel qtyTwo;
	public UILabel qtyThree;
	public UILabel qtyFour;
	public UILabel qtyFive;
	public UILabel qtySix;
	public UILabel qtySeven;
	public UILabel qtyEight;
	public UISprite useButton;
	public UILabel buttonText;
	public GameObject SpTab;
	private CheatButton lastbutton = null;
	/// <summary>
	/// Item ids per tab, indexed by idx. Each id serves as the button name, sprite name, pool key,
	/// localization key and server item key. The row lengths of 6, 5 and 5 set how many buttons
	/// each tab shows.
	/// </summary>
	private string[][] itemList = {
		new string[] {"SPY001", "SPY002", "SPY003", "SPY004", "SPY005", "SPY006"},
		new string[] {"DR001", "DR002", "DR003", "DR004", "DR005"},
		new string[] {"SP001", "SP002", "SP003", "SP004", "SP005"}
	};
	
	/// <summary>
	/// Highlight sprites per tab, indexed by idx, so ON and OFF need one entry per itemList row.
	/// </summary>
	private string[] ON = {"SeeBtn_On", "DrawBtn_On", "SpecBtn_On"};
	private string[] OFF = {"SeeBtn_Off", "DrawBtn_Off", "SpecBtn_Off"};
	/// <summary>
	/// Current tab, set only by SelectPanel; it also picks which branch OnItemUsed applies.
	/// </summary>
	private int idx;
	/// <summary>
	/// Tile group reserved by a draw item. While it is anything but none, SelectSkill blocks every
	/// draw item.
	/// </summary>
	public static CheatDraw cheatDraw = CheatDraw.none;
	/// <summary>
	/// Set when the flower draw item is used, and cleared only by Reset. DR005 stays blocked until
	/// then, whatever cheatDraw holds.
	/// </summary>
	private static bool flowerDrawn = false;
	public static bool ShowDanger = false;
	public static bool SureWin = false;
	public static bool CannotLose = false;
	public static bool ChowAll = false;
	/// <summary>
	/// Filled by MjGameControl.CheckSuit on each enable. Entries 0 to 4 line up with DR001 to DR005
	/// in SelectSkill.
	/// </summary>
	private bool[] availableSuit;
	/// <summary>
	/// Also filled by CheckSuit. The single-player branch of OnItemUsed passes entries 0 to 4 to
	/// ReserveTile.
	/// </summary>
	private int[] reservableTile;
	/// <summary>
	/// On the first enable, Unity runs OnEnable before SubPanelControl.Start, and Start already
	/// selects tab 0, so SelectPanel is skipped that time. Later enables redraw the remembered tab
	/// so that counts and markers are current.
	/// </summary>
	private bool opened = false;

	/// <summary>
	/// Clears every static item effect. Instance state such as idx and the current selection is
	/// left as it is.
	/// </summary>
	public static void Reset()
	{
		cheatDraw = CheatDraw.none;
		flowerDrawn = false;
		ShowDanger = false;
		SureWin = false;
		ChowAll = false;
		CannotLose = false;
	}

	void Awake()
	{
		Instance = this;
		
		// Registers one pooled GFX per item id under "GFX/". OnItemUsed later passes the same id
		// to PlayGFXNoSound.
		foreach (string item in itemList [0]) {
			ObjectPool.instance.RegisterObj<GFX>(item, "GFX/", 1);
		}
		foreach (string item in itemList [1]) {
			ObjectPool.instance.RegisterObj<GFX>(item, "GFX/", 1);
		}
		foreach (string item in itemList [2]) {
			ObjectPool.instance.RegisterObj<GFX>(item, "GFX/", 1);
		}
	}

	void OnEnable()
	{
		// Recomputed on each enable, so the draw checks in SelectSkill use the state from when the
		// panel was shown.
		MjGameControl.CheckSuit(out availableSuit, out reservableTile);
		
		if (opened) {
			SelectPanel(idx);
		}
		else {
			opened = true;
		}
	}
	
	public void Use()
	{
		if (lastbutton == null) {
			return;
		}
		
		// Loading stays up until OnItemUsed hides it. The selected id is sent with a quantity of
		// 1.
		Loading.Show();
		GameServer.itemQuery(new ItemQuery(ItemAction.use, lastbutton.name, 1), OnItemUsed);
	}
	
	/// <summary>
	/// Server callback. A non-null error leaves every effect unapplied and the panel open. The
	/// effect is chosen from idx and lastbutton as they stand when the reply arrives, not as they
	/// stood when Use was called.
	/// </summary>
	void OnItemUsed(string error, string message)
	{
		Loading.Hide();
		
		if (error != null) {
			return;
		}
		
		if (idx == 0) {
			if (lastbutton.name == "SPY001") {
				// Players 1 to 3 are the seats other than player 0. The three spy-all items differ
				// only in the value passed: 8, 4 or 2.
				for (int p = 1; p < 4; p++) {
					MjGameControl.instance.players[p].Spy(8);
				}
			}
			else if (lastbutton.name == "SPY002") {
				for (int p = 1; p < 4; p++) {
					MjGameControl.instance.players[p].Spy(4);
				}
			}
			else if (lastbutton.name == "SPY003") {
				for (int p = 1; p < 4; p++) {
					MjGameControl.instance.players[p].Spy(2);
				}
			}
			else if (lastbutton.name == "SPY004") {
				// Integer Random.Range excludes its maximum, so this picks player 1, 2 or 3.
				MjGameControl.instance.players[Random.Range(1, 4)].Spy(-1);
			}
			else if (lastbutton.name == "SPY005") {
				MjGameControl.instance.players[Random.Range(1, 4)].Spy(12);
			}
			else if (lastbutton.name == "SPY006") {
				MjGameControl.instance.players[Random.Range(1, 4)].Spy(6);
			}
		}
		else if (idx == 1) {
			// Single player reserves a concrete tile from reservableTile. Other modes pass a group
			// index instead, where circle is 2 and bamboo is 1, the reverse of their order in
			// availableSuit.
			if (MjGameControl.GameMode == GameMode.SinglePlayer) {
				if (lastbutton.name == "DR001") {
					cheatDraw = CheatDraw.character;
					MjGameControl.ReserveTile(reservableTile[0]);
				}
				else if (lastbutton.name == "DR002") {
					cheatDraw = CheatDraw.circle;
					MjGameControl.ReserveTile(reservableTile[1]);
				}
				else if (lastbutton.name == "DR003") {
					cheatDraw = CheatDraw.bamboo;
					MjGameControl.ReserveTile(reservableTile[2]);
				}
				else if (lastbutton.name == "DR004") {
					cheatDraw = CheatDraw.wind;
					MjGameControl.ReserveTile(reservableTile[3]);
				}
				else {
					cheatDraw = CheatDraw.flower;
					MjGameControl.ReserveTile(reservableTile[4]);
					flowerDrawn = true;
				}
			}
			else {
				if (lastbutton.name == "DR001") {
					cheatDraw = CheatDraw.character;
					MjGameControl.ReserveTileMulti(0);
				}
				else if (lastbutton.name == "DR002") {
					cheatDraw = CheatDraw.circle;
					MjGameControl.ReserveTileMulti(2);
				}
				else if (lastbutton.name == "DR003") {
					cheatDraw = CheatDraw.bamboo;
					MjGameControl.ReserveTileMulti(1);
				}
				else if (lastbutton.name == "DR004") {
					cheatDraw = CheatDraw.wind;
					MjGameControl.ReserveTileMulti(3);
				}
				else {
					cheatDraw = CheatDraw.flower;
					MjGameControl.ReserveTileMulti(4);
					flowerDrawn = true;
				}
			}
		}
		else if (idx == 2) {
			// SP001, SP002, SP003 and SP005 set static flags. SP004 acts at once on player 0 and
			// sets no flag, so SelectSkill never blocks it.
			if (lastbutton.name == "SP001") {
				ShowDanger = true;
				MjGameControl.instance.players[0].ShowLosingTiles();
			}
			else if (lastbutton.name == "SP002") {
				CannotLose = true;
			}
			else if (lastbutton.name == "SP003") {
				SureWin = true;
			}
			else if (lastbutton.name == "SP004") {
				MjGameControl.instance.players[0].SwapDraw();
			}
			else if (lastbutton.name == "SP005") {
				ChowAll = true;
			}
		}
		
		// Runs after every successful use, whatever the tab.
		MjGameControl.instance.players[0].PlayGFXNoSound(lastbutton.name);
		MjGameControl.instance.cheatButton.SetActive(true);
		SetActive(false);
	}

	/// <summary>
	/// Clicking the button that is already selected does nothing. Otherwise the previous button
	/// returns to the tab's OFF sprite, and the description becomes the localized id, a newline,
	/// then the localized id + "Des".
	/// </summary>
	public void SelectSkill(CheatButton skill)
	{
		if (lastbutton == skill) {
			return;
		}

		if (lastbutton != null) {
			lastbutton.back.spriteName = OFF[idx];
		}

		lastbutton = skill;
		descrption.text = Language.text(skill.name) + '\n' + Language.text(skill.name + "Des");
		skill.back.spriteName = ON[idx];
		useButton.SetActive(true);

		// A missing or non-positive count shows 0 and greys and disables Use. Otherwise the raw
		// count is shown and the tab rules decide; tab 0 has no extra rule.
		if ((GameServer.ItemList[skill.name] == null) || (GameServer.ItemList[skill.name].AsInt <= 0)) {
			qty.text = Language.text("qty") + "0";
			useButton.collider.enabled = false;
			useButton.color = Color.grey;
			buttonText.color = Color.grey;
		}
		else {
			qty.text = Language.text("qty") + (string)GameServer.ItemList[skill.name];
			bool canUse = true;

			if (idx == 1) {
				// A draw item is usable only when no draw is pending, the flower item has not been
				// used since Reset, and the item's own group is available. Example: after DR002
				// sets cheatDraw to circle, every DR button is greyed.
				canUse = ((cheatDraw == CheatDraw.none) && (!flowerDrawn || (skill.name != "DR005")) &&
					((availableSuit[0] && (skill.name == "DR001")) ||
					(availableSuit[1] && (skill.name == "DR002")) ||
					(availableSuit[2] && (skill.name == "DR003")) ||
					(availableSuit[3] && (skill.name == "DR004")) ||
					(availableSuit[4] && (skill.name == "DR005"))));
			}
			else if (idx == 2) {
				// Tab 2 blocks an item only when its own flag is already on.
				canUse = !(ShowDanger && (skill.name == "SP001") ||
					SureWin && (skill.name == "SP003") ||
					CannotLose && (skill.name == "SP002") ||
					ChowAll && (skill.name == "SP005"));
			}

			// The collider is what stops clicks; the grey colours only show that state.
			useButton.collider.enabled = canUse;
			useButton.color = canUse ? Color.white : Color.grey;
			buttonText.color = canUse ? Color.white : Color.grey;
		}
	}

	/// <summary>
	/// Hides the special tab and forces tab 0, so the panel is not left on the hidden tab.
	/// </summary>
	public void SwitchToMulti()
	{
		SpTab.SetActive(false);
		SelectPanel(0);
	}

	/// <summary>
	/// Only shows the tab again; the current tab stays selected.
	/// </summary>
	public void SwitchToSingle()
	{
		SpTab.SetActive(true);
	}

	public void openclose()
	{
	}

	/// <summary>
	/// Rebuilds the buttons for tab _idx. Each visible button takes its id as its name and sprite,
	/// the tab's OFF back, and a count label and activated marker for its tab. It ends with no
	/// selection, so the description is empty and Use is hidden.
	/// </summary>
	public override void SelectPanel(int _idx)
	{
		idx = _idx;
		
		for (int i = 0; i < 8; i++) {
			// Slots past the tab's item count are hidden; for example, tab 1 has five items, so
			// buttons 5 to 7 are turned off.
			if (i >= itemList[_idx].Length) {
				buttons[i].SetActive(false);
				continue;
			}

			buttons[i].SetActive(false);
			buttons[i].SetActive(true);
			buttons[i].sprite.spriteName = itemList[_idx][i];
			buttons[i].back.spriteName = OFF[_idx];
			// The name links the button to its item: SelectSkill, Use and OnItemUsed all read the
			// id from it.
			buttons[i].name = itemList[_idx][i];
			
			// Tab 0 count labels. A missing or zero count writes "0" and leaves the label's active
			// state as it is; a positive count shows the label with two digits, so 3 becomes "03".
			if (buttons[i].name == "SPY001") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtyOne.text = "0";
				}else{
					qtyOne.SetActive(true);
					qtyOne.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}else if (buttons[i].name == "SPY002") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtyTwo.text = "0";
				}else{
					qtyTwo.SetActive(true);
					qtyTwo.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}else if (buttons[i].name == "SPY003") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtyThree.text = "0";
				}else{
					qtyThree.SetActive(true);
					qtyThree.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}
			else if (buttons[i].name == "SPY004") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtyFour.text = "0";
				}else{
					qtyFour.SetActive(true);
					qtyFour.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}
			else if (buttons[i].name == "SPY005") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtyFive.text = "0";
				}else{
					qtyFive.SetActive(true);
					qtyFive.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}
			else if (buttons[i].name == "SPY006") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtySix.text = "0";
				}else{
					qtySix.SetActive(true);
					qtySix.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}
			else if (buttons[i].name == "SPY007") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtySeven.text = "0";
				}else{
					qtySeven.SetActive(true);
					qtySeven.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}
			else if (buttons[i].name == "SPY008") {
				if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
					qtyEight.text = "0";
				}else{
					qtyEight.SetActive(true);
					qtyEight.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
				}
			}




			// Tab 1 reuses the first five count labels. It lights the activated marker only on the
			// button that matches the pending cheatDraw.
			if (idx == 1) {
				buttons[i].SetActive(false);
				buttons[i].SetActive(true);
				
				if (buttons[i].name == "DR001") {
					buttons[i].activated.enabled = (cheatDraw == CheatDraw.character);
					if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
						qtyOne.text = "0";
					}else{
						qtyOne.SetActive(true);
						qtyOne.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
					}
				}
				else if (buttons[i].name == "DR002") {
					buttons[i].activated.enabled = (cheatDraw == CheatDraw.circle);
					if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
						qtyTwo.text = "0";
					}else{
						qtyTwo.SetActive(true);
						qtyTwo.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
					}
				}
				else if (buttons[i].name == "DR003") {
					buttons[i].activated.enabled = (cheatDraw == CheatDraw.bamboo);
					if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
						qtyThree.text = "0";
					}else{
						qtyThree.SetActive(true);
						qtyThree.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
					}
				}
				else if (buttons[i].name == "DR004") {
					buttons[i].activated.enabled = (cheatDraw == CheatDraw.wind);
					if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
						qtyFour.text = "0";
					}else{
						qtyFour.SetActive(true);
						qtyFour.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
					}
				}
				else if (buttons[i].name == "DR005") {
					buttons[i].activated.enabled = (cheatDraw == CheatDraw.flower);
					if(GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0 ){
						qtyFive.text = "0";
					}else{
						qtyFive.SetActive(true);
						qtyFive.text = GameServer.ItemList[buttons[i].name].AsInt.ToString("00");
					}
				}else {
					buttons[i].activated.enabled = false;
				}
			}
			else if (idx == 2) {
				buttons[i].SetActive(false);
				buttons[i].SetActive(true);
				// The label is picked by slot index, so this relies on tab 2 having at most five
				// items. Unlike tabs 0 and 1, it never changes the label's active state.
				UILabel[] qtys = {qtyOne, qtyTwo, qtyThree, qtyFour, qtyFive};
				qtys[i].text = (GameServer.ItemList[buttons[i].name] == null || GameServer.ItemList[buttons[i].name].AsInt <= 0) ? "0" : GameServer.ItemList[buttons[i].name].AsInt.ToString("00");

				// Markers follow the static flags; SP004 and any other id get none.
				if (buttons[i].name == "SP001") {
					buttons[i].activated.enabled = ShowDanger;
				}
				else if (buttons[i].name == "SP002") {
					buttons[i].activated.enabled = CannotLose;
				}
				else if (buttons[i].name == "SP003") {
					buttons[i].activated.enabled = SureWin;
				}
				else if (buttons[i].name == "SP005") {
					buttons[i].activated.enabled = ChowAll;
				}else {
					buttons[i].activated.enabled = false;
				}
			}
			else {
				// Tab 0 shows no activated markers.
				buttons[i].activated.enabled = false;
			}
		}
		
		// lastbutton is nulled first, so Clear resets no back sprite; every back was already set
		// to OFF above.
		lastbutton = null;
		Clear();
	}
	
	/// <summary>
	/// Resets the selection UI: the previous button goes back to OFF, the description and quantity
	/// are emptied, and Use is hidden.
	/// </summary>
	void Clear()
	{
		if (lastbutton != null) {
			lastbutton.back.spriteName = OFF[idx];
		}
		
		lastbutton = null;
		descrption.text = string.Empty;
		qty.text = string.Empty;
		useButton.SetActive(false);
	}
}

/*
 * Drives the mall and its four look tabs through scripted taps, picks and waits passed to
 * Game.Run, then checks each outcome in several places at once: the account held by GameServer,
 * the saved wallet in MjSave.instance, PlayerPrefs, and the labels or sprites read back with
 * Game.Show. Each test calls Game.Start and then closes the check-in panel through OpenMall or
 * OpenTab before reaching the mall. Most tests finish by asserting Engine.errors is empty, so an
 * error logged anywhere during the taps fails them even when every value matched.
 */
using System;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// The mall, the table tab, the tile-back tab, the face tab, the title tab and the mall's branches.
// A new account after its check-in: 30,250 coins, 50 gems, 10 credit; it owns FaceImage02, PICITD02 and PICITP02.
public class ShopTests
{
	static void OpenMall(string category)
	{
		// The category is either a name such as FaceImage, credit or cheatItem, or a numeric id
		// such as 21005; both forms go through the same pick command.
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Mall\npick Mall/Category " + category);
	}

	// opens a look tab from the mall and lets its carousel centre on the first cell
	static void OpenTab(string tab)
	{
		Game.Run("tap Checkin/Close\ntap Lobby/Buttons/Mall\ntap Mall/Tabs/" + tab + "\nwait 1");
	}

	/// <summary>
	/// The item argument is a path under Mall/Items, where Item is the row's first cell and
	/// Item(Clone)[n] is the cell n + 1 places after it, so Item(Clone)[0] is the second cell.
	/// </summary>
	static void Buy(string item)
	{
		Game.Run("tap Mall/Items/" + item + "\ntap Confirm/OK\nwait 1");
	}

	[Fact]
	public void MallBuysAnItemForCoins()
	{
		Game.Start();
		OpenMall("FaceImage");
		Assert.Equal("FaceImage03", Game.Show("Mall/Items/Item(Clone)[0]/Name"));
		Game.Run("tap Mall/Items/Item(Clone)[0]");
		Assert.Equal("FaceImage03 confirmBuy", Game.Show("Confirm/Text"));
		Assert.Equal("20,000 coin", Game.Show("Confirm/Cost"));
		Game.Run("tap Confirm/OK\nwait 1");
		// 20,000 coins taken from 30,250 leave the 10,250 that both wallets and both coin labels
		// must show.
		Assert.Equal(10250, GameServer.account.coin);
		Assert.Equal(10250, MjSave.instance.coin);
		Assert.Equal(1, GameServer.ItemList["FaceImage03"].AsInt);
		Assert.Equal("FaceImage03 x1", Game.Show("Mall/Items/Item(Clone)[0]/Name"));
		Assert.Equal("10,250", Game.Show("Mall/Coin"));
		Assert.Equal("10,250", Game.Show("Lobby/HUD/Coin"));
		Assert.False(Game.Active("Mall/GemBuy"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void CategoriesFillTheRowAndArrowsPageIt()
	{
		Game.Start();
		OpenMall("21005");
		Assert.Equal("PICITD02 x1", Game.Show("Mall/Items/Item/Name"));
		// PICITD02 through PICITD09 fill eight cells: the first cell plus clones 0 to 6.
		Assert.Equal("PICITD09", Game.Show("Mall/Items/Item(Clone)[6]/Name"));
		Game.Run("pick Mall/Category 21003");
		Assert.Equal("100 gem", Game.Show("Mall/Items/Item/Name"));
		Assert.Equal("sg.gem.850", Game.Show("Mall/Items/Item(Clone)[4]/Price"));
		// Clone 5 is inactive, so the gem-pack row holds six cells, and its price label shows a
		// store product id rather than an amount.
		Assert.False(Game.Active("Mall/Items/Item(Clone)[5]"));
		Game.Run("pick Mall/Category 21010");
		Assert.Equal("FaceImage02 x1", Game.Show("Mall/Items/Item/Name"));
		// Five Right taps land on FaceImage04, but four Left taps are enough to return to
		// FaceImage02; change either count and the expected first name changes too.
		Game.Run("tap Mall/Right\ntap Mall/Right\ntap Mall/Right\ntap Mall/Right\ntap Mall/Right");
		Assert.Equal("FaceImage04", Game.Show("Mall/Items/Item/Name"));
		Game.Run("tap Mall/Left\ntap Mall/Left\ntap Mall/Left\ntap Mall/Left");
		Assert.Equal("FaceImage02 x1", Game.Show("Mall/Items/Item/Name"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void GemsExchangeBuyItemsAndGemPacksGoToTheStore()
	{
		Game.Start();
		OpenMall("21004");
		Game.Run("tap Mall/Items/Item");
		Assert.Equal("10 gem", Game.Show("Confirm/Cost"));
		Game.Run("tap Confirm/OK\nwait 1\npick Mall/Category credit");
		Buy("Item");
		// Together the 10-gem exchange and the credit item take 20 of the 50 gems and add 10,000
		// coins and 100 credit: 30,250 becomes 40,250, and credit 10 becomes 110.
		Assert.Equal(40250, GameServer.account.coin);
		Assert.Equal(110, GameServer.account.credit);
		Assert.Equal(30, GameServer.account.gem);
		Assert.Equal(110, (int)MjSave.instance.credit);
		int spies = GameServer.ItemList["SPY001"].AsInt;
		// Cleared so that the later check proves the gem-pack tap set it.
		ZalladexIAP.IapController.instance.lastSku = null;
		Game.Run("pick Mall/Category cheatItem\ntap Mall/Items/Item");
		// Read straight from the confirmation window: the item's description key, a newline, then
		// confirmBuy.
		Assert.Equal("SPY001Des\nconfirmBuy", ConfirmationWindow.instance.messageLabel.text);
		Game.Run("tap Confirm/OK\nwait 1");
		// The cheat item costs five gems, 30 becoming 25, and its count grows by one over whatever
		// the account held before.
		Assert.Equal(25, GameServer.account.gem);
		Assert.Equal(25, (int)MjSave.instance.gem);
		Assert.Equal("25", Game.Show("Mall/Gem"));
		Assert.Equal(spies + 1, GameServer.ItemList["SPY001"].AsInt);
		Game.Run("pick Mall/Category 21003\ntap Mall/Items/Item(Clone)[1]\nwait 1");
		// A gem pack hands its product id to the store controller and opens no confirmation.
		Assert.Equal("sg.gem.120", ZalladexIAP.IapController.instance.lastSku);
		Assert.False(Game.Active("Confirm"));
		Assert.Equal(25, GameServer.account.gem);	// the store never pays here
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void WhatTheWalletCannotPayOpensBuyGemsAndChangesNothing()
	{
		Game.Start();
		OpenMall("21004");
		Buy("Item(Clone)[1]");	// 120,000 coins for 100 gems
		// The wallet falls short, so the buy-gems panel opens and neither coins nor gems move.
		Assert.True(Game.Active("Mall/GemBuy"));
		Assert.Equal(30250, GameServer.account.coin);
		Assert.Equal(50, GameServer.account.gem);
		Game.Run("tap Mall/GemBuy/Close\npick Mall/Category FaceImage");
		Buy("Item(Clone)[5]");	// FaceImage08 for 30 gems
		// The first buy takes 30 of the 50 gems; the repeat finds only 20, opens the buy-gems
		// panel and leaves the gems and the single copy as they are.
		Buy("Item(Clone)[5]");
		Assert.True(Game.Active("Mall/GemBuy"));
		Assert.Equal(20, GameServer.account.gem);
		Assert.Equal(20, (int)MjSave.instance.gem);
		Assert.Equal(1, GameServer.ItemList["FaceImage08"].AsInt);
		// Cancel on the confirmation must spend nothing and open no panel.
		Game.Run("tap Mall/GemBuy/Close\ntap Mall/Items/Item\ntap Confirm/Cancel\nwait 1");
		Assert.Equal(30250, GameServer.account.coin);
		Assert.False(Game.Active("Mall/GemBuy"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TableTabAppliesTheChosenWallpaper()
	{
		Game.Start();
		OpenTab("Tables");
		Assert.Equal("PICITD02", Game.Show("Tables/List/Item(Clone)/Icon"));
		// Left, then Apply, selects the PICITD02 clone and takes the mark off the first cell.
		Game.Run("tap Tables/Left\ntap Tables/Apply");
		Assert.True(Game.Active("Tables/List/Item(Clone)/Selected") && !Game.Active("Tables/List/Item/Selected"));
		// The choice lands in three places: the table's wall sprite, the saved wallpaper and the
		// wallpaper key in PlayerPrefs.
		Assert.Equal("PICITD02", Engine.Find("Table/Wall").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("PICITD02", MjSave.instance.wallpaper);
		Assert.Equal("PICITD02", PlayerPrefs.GetString("wallpaper"));
		// Choosing the first cell brings back PICITD01, so applying the default overwrites the
		// stored choice rather than clearing it.
		Game.Run("tap Tables/List/Item\ntap Tables/Apply");
		Assert.Equal("PICITD01", Engine.Find("Table/Wall").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("PICITD01", PlayerPrefs.GetString("wallpaper"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BoughtTableJoinsTheTab()
	{
		Game.Start();
		OpenMall("21005");
		Buy("Item(Clone)[0]");	// PICITD03
		Game.Run("tap Mall/Tabs/Tables\nwait 1");
		// The bought table takes the second clone, after the PICITD02 already owned.
		Assert.Equal("PICITD03", Game.Show("Tables/List/Item(Clone)[1]/Icon"));
	}

	[Fact]
	public void TileBackTabReskinsEveryPooledTile()
	{
		Game.Start();
		OpenTab("TileBacks");
		Game.Run("tap TileBacks/Right\ntap TileBacks/Apply");
		Assert.Equal("PICITP01", MjSave.instance.tileback);	// Right on the first does nothing: the default stays
		Game.Run("tap TileBacks/Left\ntap TileBacks/Apply");
		object[] down = ObjectPool.instance.GetList("facedown");
		// Guards the next check, since Assert.All passes on an empty list.
		Assert.NotEmpty(down);
		// Index 1 of each pooled sprite set must show the 02 art, in both the face-down and the
		// standing-left pools.
		Assert.All(down, t => Assert.Equal("faceDown02", ((SpriteSet)t).sprite[1].sprite.name));
		Assert.All(ObjectPool.instance.GetList("standL"), t => Assert.Equal("standLR02", ((SpriteSet)t).sprite[1].sprite.name));
		Assert.Equal("PICITP02", MjSave.instance.tileback);
		Assert.Equal("PICITP02", PlayerPrefs.GetString("tileback"));

		Game.Run("tap TileBacks/Close");
		// Zeroing both the account's item count and the item list removes ownership; the reopened
		// tab then shows only the first cell and marks it selected, although PICITP02 was the last
		// one applied.
		GameServer.account.items["PICITP02"] = GameServer.ItemList["PICITP02"].AsInt = 0;   // no longer owned
		Game.Run("tap Lobby/Buttons/Mall\ntap Mall/Tabs/TileBacks\nwait 1");
		Assert.True(!Game.Active("TileBacks/List/Item(Clone)") && Game.Active("TileBacks/List/Item/Selected"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void FaceTabPlaysTheVoiceAndSetsTheFaceEverywhere()
	{
		Game.Start();
		OpenTab("Faces");
		Game.Run("tap Faces/Apply");	// the default face
		Assert.Equal("FaceImage01", Game.Show("Lobby/HUD/Face"));
		// The stored face index is the image number less one: FaceImage01 is 0, and FaceImage02
		// below is 1.
		Assert.Equal(0, PlayerPrefs.GetInt("faceimage"));
		Assert.False(Game.Active("Faces"));
		// Tapping a cell plays one sound and Apply another; the face is then set on the lobby HUD,
		// the profile and the table.
		Game.Run("tap Lobby/Buttons/Mall\ntap Mall/Tabs/Faces\nwait 1\ntap Faces/List/Item(Clone)");
		Assert.Equal("b11", MasterAudio.lastSound);
		Game.Run("tap Faces/Apply");
		Assert.Equal("FaceImage02", Game.Show("Lobby/HUD/Face"));
		Assert.Equal("FaceImage02", MjProfile.instance.faceimageprofile.spriteName);
		Assert.True(MjProfile.instance.faceObject.activeSelf && MjGameControl.instance.faceObj.activeSelf);
		Assert.Equal(1, MjGameControl.instance.pictureID);
		Assert.Equal(1, PlayerPrefs.GetInt("faceimage"));
		Assert.Equal("wintalk06b", MasterAudio.lastSound);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TitleTabCentresOneOfSixAndReportsItsKey()
	{
		Game.Start();
		OpenTab("Titles");
		// Six cells: the first plus clones 0 to 4.
		Assert.True(Game.Active("Titles/List/Item(Clone)[4]") && !Game.Active("Titles/List/Item(Clone)[5]"));
		// After clone 2 is tapped, Right moves the mark back to clone 1.
		Game.Run("tap Titles/List/Item(Clone)[2]\ntap Titles/Right");
		Assert.True(Game.Active("Titles/List/Item(Clone)[1]/Selected") && !Game.Active("Titles/List/Item(Clone)[2]/Selected"));
		// The key only goes to the console, so output is captured in a StringWriter; the finally
		// restores the console even if the tap throws.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { Game.Run("tap Titles/Apply"); }
		finally { Console.SetOut(console); }
		Assert.Contains("Now TitleItem Key = TLECMN00", log.ToString());
		Assert.Empty(Engine.errors);
	}
}

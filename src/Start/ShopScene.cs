using UnityEngine;
using static SceneKit;

public static class ShopScene
{
	public static GameObject mall, tables, tileBacks, faces, titles;

	public static void Build()
	{
		mall = BuildMall();
		tables = BuildTables();
		tileBacks = BuildTileBacks();
		faces = BuildFaces();
		titles = BuildTitles();
		GameObject tabs = Node(mall, "Tabs");
		Opener(tabs, "Tables", tables);
		Opener(tabs, "TileBacks", tileBacks);
		Opener(tabs, "Faces", faces);
		Opener(tabs, "Titles", titles);
	}

	static GameObject BuildMall()
	{
		GameObject panel = Root("Mall", false);
		P5UI_210_Mall shop = panel.AddComponent<P5UI_210_Mall>();
		P5UI_210_Mall.Instance = shop;
		shop.m_coin_ = Label(panel, "Coin");
		shop.m_gem_ = Label(panel, "Gem");
		shop.m_cread_ = Label(panel, "Credit");
		shop.m_OptionUI = Add<UIPopupList>(panel, "Category");
		shop.m_OptionUI.onChange.Add(new EventDelegate(shop, "OnOptionSelect"));
		shop.m_LeftArrowButton = Button(panel, "Left");
		shop.m_RightArrowButton = Button(panel, "Right");
		UIPanel items = ScrollPanel(panel, "Items");
		items.transform.localPosition = new Vector3(-410, 0, 0);
		shop.m_ScrollPanel = items;
		shop.m_ScrollView = items.GetComponent<UIScrollView>();
		MallItem item = Add<MallItem>(items.transform, "Item");
		item.icon = Sprite(item.transform, "Icon");
		item.nameLabel = Label(item.transform, "Name");
		item.priceLabel = Label(item.transform, "Price");
		item.currencyLabel = Label(item.transform, "Currency");
		shop.buttonTemplate = item;
		shop.m_GoGemBuy = Node(panel, "GemBuy", false);
		Label(shop.m_GoGemBuy, "Text", "buyGem");
		Hide(shop.m_GoGemBuy);
		shop.bnakNoCoin = Node(panel, "NoCoin", false);
		Close(panel);
		return panel;
	}

	static GameObject Carousel(string name, out UIScrollView view, out UICenterOnChild center)
	{
		GameObject panel = Root(name, false);
		UIPanel list = ScrollPanel(panel, "List");
		view = list.GetComponent<UIScrollView>();
		center = list.gameObject.AddComponent<UICenterOnChild>();
		return panel;
	}

	static GameObject BuildTables()
	{
		UIScrollView view;
		UICenterOnChild center;
		GameObject panel = Carousel("Tables", out view, out center);
		P5UI_DeskTab tab = panel.AddComponent<P5UI_DeskTab>();
		tab.m_ScrollView = view;
		tab.m_ScrollCenter = center;
		DeskItem item = Add<DeskItem>(view.transform, "Item");
		item.icon = Sprite(item.transform, "Icon", "PICITD01");
		item.selectMark = Sprite(item.transform, "Selected", "selected");
		tab.m_ItemList = new DeskItem[] { item };
		tab.m_LeftButton = Button(panel, "Left");
		tab.m_RightButton = Button(panel, "Right");
		tab.m_ApplyButton = Button(panel, "Apply");
		Close(panel);
		return panel;
	}

	static GameObject BuildTileBacks()
	{
		UIScrollView view;
		UICenterOnChild center;
		GameObject panel = Carousel("TileBacks", out view, out center);
		P5UI_FlowerTab tab = panel.AddComponent<P5UI_FlowerTab>();
		tab.m_ScrollView = view;
		tab.m_ScrollCenter = center;
		FlowerItem item = Add<FlowerItem>(view.transform, "Item");
		item.icon = Sprite(item.transform, "Icon", "PICITP01");
		item.selectMark = Sprite(item.transform, "Selected", "selected");
		tab.m_ItemList = new FlowerItem[] { item };
		tab.m_LeftButton = Button(panel, "Left");
		tab.m_RightButton = Button(panel, "Right");
		tab.m_ApplyButton = Button(panel, "Apply");
		Close(panel);
		return panel;
	}

	static GameObject BuildFaces()
	{
		UIScrollView view;
		UICenterOnChild center;
		GameObject panel = Carousel("Faces", out view, out center);
		P5UI_FaceImageItem tab = panel.AddComponent<P5UI_FaceImageItem>();
		P5UI_FaceImageItem.instance = tab;
		tab.m_ScrollView = view;
		tab.m_ScrollCenter = center;
		FaceImageItem item = Add<FaceImageItem>(view.transform, "Item");
		item.m_FaceImageItemIcon = Sprite(item.transform, "Icon", "FaceImage01");
		item.selectMark = Sprite(item.transform, "Selected", "selected");
		tab.m_ItemList = new FaceImageItem[] { item };
		tab.m_LeftButton = Button(panel, "Left");
		tab.m_RightButton = Button(panel, "Right");
		tab.m_ApplyButton = Button(panel, "Apply");
		tab.facepanel = panel;
		Close(panel);
		return panel;
	}

	static GameObject BuildTitles()
	{
		UIScrollView view;
		UICenterOnChild center;
		GameObject panel = Carousel("Titles", out view, out center);
		P5UI_125_TitleTab tab = panel.AddComponent<P5UI_125_TitleTab>();
		tab.m_ScrollView = view;
		tab.m_ScrollCenter = center;
		TitleItem item = Add<TitleItem>(view.transform, "Item");
		item.icon = Sprite(item.transform, "Icon", "TLECMN00");
		item.selectMark = Sprite(item.transform, "Selected", "selected");
		tab.m_ItemList = new TitleItem[] { item };
		tab.m_LeftButton = Button(panel, "Left");
		tab.m_RightButton = Button(panel, "Right");
		tab.m_ApplyButton = Button(panel, "Apply");
		Close(panel);
		return panel;
	}
}

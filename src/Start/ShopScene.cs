/*
 * Builds the mall panel and the four look tabs (tables, tile backs, faces, titles) in code through
 * SceneKit, keeping each root in a static field. The openers under the mall's Tabs node are added
 * last because they need the tab panels. Look<T> makes each tab's shared parts and hands them to
 * the tab component by field name; Faces also registers its tab as the static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static class ShopScene
{
	public static GameObject mall, tables, tileBacks, faces, titles;

	public static void Build()
	{
		mall = BuildMall();
		tables = new Look<DeskItem>("Tables", "PICITD01").Tab<P5UI_DeskTab>().gameObject;
		tileBacks = new Look<FlowerItem>("TileBacks", "PICITP01").Tab<P5UI_FlowerTab>().gameObject;
		faces = BuildFaces();
		titles = new Look<TitleItem>("Titles", "TLECMN00").Tab<P5UI_125_TitleTab>().gameObject;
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
		// The instance is assigned right after AddComponent, so code reaching
		// P5UI_210_Mall.Instance finds this panel.
		P5UI_210_Mall.Instance = shop;
		shop.m_coin_ = Label(panel, "Coin");
		shop.m_gem_ = Label(panel, "Gem");
		shop.m_cread_ = Label(panel, "Credit");
		shop.m_OptionUI = Add<UIPopupList>(panel, "Category");
		// NGUI's EventDelegate finds the handler only by this name, so OnOptionSelect on
		// P5UI_210_Mall must keep it.
		shop.m_OptionUI.onChange.Add(new EventDelegate(shop, "OnOptionSelect"));
		shop.m_LeftArrowButton = Button(panel, "Left");
		shop.m_RightArrowButton = Button(panel, "Right");
		UIPanel items = ScrollPanel(panel, "Items");
		items.transform.localPosition = new Vector3(-410, 0, 0);
		shop.m_ScrollPanel = items;
		shop.m_ScrollView = items.GetComponent<UIScrollView>();
		// The one item built here becomes the shop's buttonTemplate.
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

	// what the four look tabs share: a centring list holding the one cell the tab clones, the arrows, Apply and Close
	class Look<T> where T : CarouselItem
	{
		public GameObject panel;
		/// <summary>
		/// Each key must match a public field name on every tab class passed to Tab, because Tab
		/// looks the fields up by name.
		/// </summary>
		Dictionary<string, object> parts = new Dictionary<string, object>();

		public Look(string name, string iconKey)
		{
			panel = Root(name, false);
			UIPanel list = ScrollPanel(panel, "List");
			T item = Add<T>(list.transform, "Item");
			item.icon = Sprite(item.transform, "Icon", iconKey);
			item.selectMark = Sprite(item.transform, "Selected", "selected");
			parts["m_ScrollView"] = list.GetComponent<UIScrollView>();
			parts["m_ScrollCenter"] = list.gameObject.AddComponent<UICenterOnChild>();
			// A one-cell T array, so the tab's field must accept T[], for instance DeskItem[] for
			// P5UI_DeskTab, or SetValue throws ArgumentException.
			parts["m_ItemList"] = new T[] { item };
			parts["m_LeftButton"] = Button(panel, "Left");
			parts["m_RightButton"] = Button(panel, "Right");
			parts["m_ApplyButton"] = Button(panel, "Apply");
			Close(panel);
		}

		// the four tab classes name these fields alike but share no base class: set them by name, as a scene file does
		public TTab Tab<TTab>() where TTab : MonoBehaviour
		{
			TTab tab = panel.AddComponent<TTab>();
			foreach (KeyValuePair<string, object> part in parts)
				typeof(TTab).GetField(part.Key).SetValue(tab, part.Value);
			return tab;
		}
	}

	static GameObject BuildFaces()
	{
		Look<FaceImageItem> look = new Look<FaceImageItem>("Faces", "FaceImage01");
		P5UI_FaceImageItem tab = look.Tab<P5UI_FaceImageItem>();
		// Faces is the only tab whose static instance and panel field are set here.
		P5UI_FaceImageItem.instance = tab;
		tab.facepanel = look.panel;
		return look.panel;
	}
}

/*
 * Helpers that build the scene graph in code: each element is a GameObject made by Root or Node,
 * with NGUI components added. Buttons are sprites with a BoxCollider, and UIButton callbacks are
 * attached by Wire. Most helpers come in a Transform and a GameObject overload, the latter passing
 * parent.transform on.
 */
using UnityEngine;

public static class SceneKit
{
	public static GameObject Root(string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		// New objects start active, so only the inactive case needs a call.
		if (!active) go.SetActive(false);
		return go;
	}

	public static GameObject Node(Transform parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		// Parent first, then reset local position and scale so the child sits on its parent
		// whatever the parent's own transform.
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		if (!active) go.SetActive(false);
		return go;
	}

	public static GameObject Node(GameObject parent, string name, bool active = true)
	{
		return Node(parent.transform, name, active);
	}

	public static T Add<T>(Transform parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Add<T>(parent.transform, name);
	}

	public static UILabel Label(Transform parent, string name, string text = "")
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		return Label(parent.transform, name, text);
	}

	public static UISprite Sprite(Transform parent, string name, string spriteName = null)
	{
		UISprite sprite = Add<UISprite>(parent, name);
		// A null spriteName falls back to the node name, so Sprite(p, "CoinUp") uses sprite
		// CoinUp; any non-null value is used as given.
		sprite.spriteName = spriteName ?? name;
		return sprite;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName = null)
	{
		return Sprite(parent.transform, name, spriteName);
	}

	public static UITexture Texture(Transform parent, string name)
	{
		return Add<UITexture>(parent, name);
	}

	public static UITexture Texture(GameObject parent, string name)
	{
		return Texture(parent.transform, name);
	}

	public static GameObject Button(Transform parent, string name)
	{
		UISprite sprite = Sprite(parent, name);
		// The collider lets NGUI's click raycasts hit the sprite; without it the button gets no
		// clicks.
		sprite.gameObject.AddComponent<BoxCollider>();
		return sprite.gameObject;
	}

	public static GameObject Button(GameObject parent, string name)
	{
		return Button(parent.transform, name);
	}

	public static UIButton Button(Transform parent, string name, MonoBehaviour target, string method)
	{
		return Wire(Button(parent, name), target, method);
	}

	public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		return Button(parent.transform, name, target, method);
	}

	public static UIButton Button(Transform parent, string name, EventDelegate.Callback call)
	{
		return Wire(Button(parent, name), call);
	}

	public static UIButton Button(GameObject parent, string name, EventDelegate.Callback call)
	{
		return Button(parent.transform, name, call);
	}

	public static UIButton Wire(GameObject go, MonoBehaviour target, string method)
	{
		// Reuses an existing UIButton, so wiring the same object twice appends a second callback
		// instead of adding another component.
		UIButton button = go.GetComponent<UIButton>();
		if (button == null) button = go.AddComponent<UIButton>();
		// Binds by method name, so the target must have a method of exactly that name.
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	public static UIButton Wire(GameObject go, EventDelegate.Callback call)
	{
		UIButton button = go.GetComponent<UIButton>();
		if (button == null) button = go.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(call));
		return button;
	}

	public static OpenPanelButton Opener(Transform parent, string name, GameObject panel)
	{
		OpenPanelButton opener = Button(parent, name).AddComponent<OpenPanelButton>();
		opener.panel = panel;
		return opener;
	}

	public static OpenPanelButton Opener(GameObject parent, string name, GameObject panel)
	{
		return Opener(parent.transform, name, panel);
	}

	public static UIButton Close(GameObject panel)
	{
		// Close goes through OpenPanelButton.Open with null, while Hide deactivates only the panel
		// captured by its lambda.
		return Button(panel.transform, "Close", () => OpenPanelButton.Open(null));
	}

	public static UIButton Hide(GameObject panel)
	{
		return Button(panel.transform, "Close", () => panel.SetActive(false));
	}

	public static UIPanel ScrollPanel(Transform parent, string name)
	{
		UIPanel panel = Add<UIPanel>(parent, name);
		// The scroll view sits on the same object as the panel.
		panel.gameObject.AddComponent<UIScrollView>();
		return panel;
	}

	public static UIPanel ScrollPanel(GameObject parent, string name)
	{
		return ScrollPanel(parent.transform, name);
	}

	public static CheckinButt Cell(Transform parent, string name)
	{
		CheckinButt cell = Add<CheckinButt>(parent, name);
		cell.itemSprite = Sprite(cell.transform, "Item", "box1");
		cell.qtyLabel = Label(cell.transform, "Qty");
		cell.tick = Sprite(cell.transform, "Tick", "tick");
		// Only the tick's renderer is disabled; its object stays active.
		cell.tick.enabled = false;
		return cell;
	}
}

// Stands in for NGUI's UISprite: holds the atlas sprite name it would show.
public class UISprite : UIWidget {
	public string spriteName { get; set; }
}

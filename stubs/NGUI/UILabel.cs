// Stands in for NGUI's UILabel: holds the text it would show.
public class UILabel : UIWidget {
	string mText = "";

	public string text {
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

/// <summary>
/// A carousel cell that also exposes its icon under another name.
/// </summary>
public class FaceImageItem : CarouselItem
{
	public UISprite m_FaceImageItemIcon
	{
		get { return icon; }
	}
}

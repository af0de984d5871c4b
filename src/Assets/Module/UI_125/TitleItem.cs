/// <summary>
/// A separate carousel item type that adds nothing to CarouselItem.
/// </summary>
public class TitleItem : CarouselItem
{
}

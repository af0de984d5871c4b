/// <summary>
/// The tile-back carousel cell; it adds nothing to CarouselItem.
/// </summary>
public class FlowerItem : CarouselItem
{
}

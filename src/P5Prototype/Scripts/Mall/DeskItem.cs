/// <summary>
/// The table carousel cell; it adds nothing to CarouselItem.
/// </summary>
public class DeskItem : CarouselItem
{
}

/// <summary>
/// A UITextList subtype that adds nothing; the scoring screen's item list uses it.
/// </summary>
public class UISyncTextList : UITextList
{
}

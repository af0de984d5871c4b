/// <summary>
/// Holds one global flag, false until other code sets it.
/// </summary>
public class MjInit {
	public static bool FQ_MODE_Enable = false;
}

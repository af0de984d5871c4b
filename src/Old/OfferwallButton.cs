using UnityEngine;

public class OfferwallButton : MonoBehaviour
{
	static GenericCallback<int> gemCallback;

	public static void SetGemCallback(GenericCallback<int> callback)
	{
		gemCallback = callback;
	}
}

// The offer wall is an ad service: a plain stand-in that keeps the game's reward callback and never pays.
using UnityEngine;

public class OfferwallButton : MonoBehaviour
{
	static GenericCallback<int> gemCallback;

	public static void SetGemCallback(GenericCallback<int> callback)
	{
		gemCallback = callback;
	}
}

/*
 * Passes a message straight to Unity's Debug.Log.
 */
using UnityEngine;

public class OutLog
{
	public static void MyLog(string message)
	{
		Debug.Log(message);
	}
}

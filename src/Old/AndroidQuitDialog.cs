/*
 * Keeps a static flag that SetActive sets; it shows nothing itself.
 */
using UnityEngine;

public class AndroidQuitDialog : MonoBehaviour
{
	public static bool isActive;

	public static void SetActive(bool active)
	{
		isActive = active;
	}
}

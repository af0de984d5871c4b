/*
 * All buttons share one static open panel: a click opens this button's panel and closes the
 * previous one, or closes its own if already open.
 */
using UnityEngine;

public class OpenPanelButton : MonoBehaviour
{
	public GameObject panel;

	static GameObject current;

	void OnClick()
	{
		if (panel != null && current == panel && panel.activeSelf)
			Open(null);
		else
			Open(panel);
	}

	public static void Open(GameObject panel)
	{
		if (current != null && current != panel)
			current.SetActive(false);
		current = panel;
		if (panel != null)
			panel.SetActive(true);
	}
}

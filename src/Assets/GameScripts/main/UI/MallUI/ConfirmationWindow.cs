/*
 * Drives one yes/no dialog, held in a static instance set by Awake. Create fills the message and
 * an optional cost, stores the callback and shows the window. OK or Cancel closes it and passes
 * true or false to that callback once.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour
{
	public static ConfirmationWindow instance;

	public UILabel messageLabel;
	public UILabel costLabel;
	public GameObject okButton;
	public GameObject cancelButton;

	GenericCallback<bool> callback;

	void Awake()
	{
		instance = this;
		UIEventListener.Get(okButton).onClick = delegate(GameObject go) { OnOK(); };
		UIEventListener.Get(cancelButton).onClick = delegate(GameObject go) { OnCancel(); };
	}

	void Start()
	{
		// Hides the window at start unless Create already gave it a callback.
		if (callback == null)
			gameObject.SetActive(false);
	}

	public static void Create(string message, GenericCallback<bool> callback)
	{
		Create(message, null, callback);
	}

	public static void Create(string message, ItemCost cost, GenericCallback<bool> callback)
	{
		// With no window in the scene, the request is only logged and the callback never runs.
		if (instance == null)
		{
			Debug.Log("ConfirmationWindow missing: " + message);
			return;
		}
		instance.callback = callback;
		instance.messageLabel.text = message;
		if (cost != null)
		{
			// N0 adds group separators, so 12500 shows as 12,500 under a comma culture, followed
			// by the currency name.
			instance.costLabel.text = cost.amount.ToString("N0") + " " + TextLocalization.Language.text(cost.currency.ToString());
			instance.costLabel.gameObject.SetActive(true);
		}
		else
		{
			instance.costLabel.text = string.Empty;
			instance.costLabel.gameObject.SetActive(false);
		}
		instance.gameObject.SetActive(true);
	}

	public void OnOK()
	{
		Close(true);
	}

	public void OnCancel()
	{
		Close(false);
	}

	void Close(bool confirm)
	{
		// The callback is cleared before it runs, so a callback that opens another confirmation
		// keeps the new callback.
		GenericCallback<bool> cb = callback;
		callback = null;
		gameObject.SetActive(false);
		if (cb != null)
			cb(confirm);
	}
}

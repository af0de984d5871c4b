/*
 * Shows a label ticking once per unscaled second, down from seconds to zero or, when up is set, up
 * from zero without end. Counting starts in OnEnable, so up and seconds must be set first, as
 * Setup does. At zero the callback runs and the object deactivates 0.2 seconds later; Execute runs
 * the callback early, and Shutdown stops without running it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CountDownLabel : MBehaviour
{
	UILabel label;
	public int seconds;
	int timer;
	public bool up = false;

	GenericTrigger callback;
	public void Setup(int sec, GenericTrigger cb)
	{
		seconds = sec;
		callback = cb;
		SetActive(true);
	}
	public void Shutdown()
	{
		if (!enabled) return;
		SetActive(false);
		callback = null;
	}
	public void Execute()
	{
		if (!enabled) return;
		SetActive(false);
		if (callback != null)
		{
			callback();
			callback = null;
		}
	}
	void Awake()
	{
		label = GetComponent<UILabel>();
	}
	void OnEnable()
	{
		if (up)
		{
			timer = 0;
			label.text = "0";
			StartCoroutine(countup());
		}
		else
		{
			timer = seconds;
			label.text = seconds.ToString();
			StartCoroutine(countdown());
		}
	}
	IEnumerator countup()
	{
		while (true)
		{
			float t = 0;
			while (t < 1f)
			{
				yield return null;
				t += Time.unscaledDeltaTime;
			}
			timer ++;
			label.text = timer.ToString();
		}
	}
	IEnumerator countdown()
	{
		while (timer > 0)
		{
			float t = 0;
			while (t < 1f)
			{
				yield return null;
				t += Time.unscaledDeltaTime;
			}
			timer--;
			label.text = timer.ToString();
			if (timer == 3)
			{
				// Int Random.Range excludes its max, so seat is 1 to 3 and the voice number is 1
				// to waitMax, with 3 formatted as 03.
				int seat = Random.Range(1, 4);
				string waitVoice = Random.Range(1, MjHand.waitMax + 1).ToString("D2");
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("wait" + waitVoice + MjGameControl.soundID[MjGameControl.instance.nameTags[seat].faceImageIndex]);
			}
		}
		if (callback != null)
		{
			callback();
		}
		float elapsed = 0;
		while (elapsed < 0.2F)
		{
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		gameObject.SetActive(false);
	}

	
}

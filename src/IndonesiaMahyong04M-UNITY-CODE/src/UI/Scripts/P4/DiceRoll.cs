/*
 * Shows a die at a position and flickers random faces every frame for rollTime seconds of unscaled
 * time. It then settles on a final face and sets isDone, which callers can poll.
 */
using System.Collections;
using UnityEngine;

public class DiceRoll : MBehaviour
{
	public bool isDone = true;
	public int face = 1;
	public float rollTime = 1f;
	public UILabel faceLabel;

	public void roll(Vector3 position)
	{
		transform.position = position;
		isDone = false;
		gameObject.SetActive(true);
		StartCoroutine(Rolling());
	}

	IEnumerator Rolling()
	{
		float timer = 0;
		while (timer < rollTime)
		{
			// Random.Range with int bounds excludes 7, giving 1–6.
			ShowFace(Random.Range(1, 7));
			yield return null;
			timer += Time.unscaledDeltaTime;
		}
		ShowFace(Random.Range(1, 7));
		isDone = true;
	}

	void ShowFace(int value)
	{
		face = value;
		if (faceLabel != null)
			faceLabel.text = value.ToString();
	}
}

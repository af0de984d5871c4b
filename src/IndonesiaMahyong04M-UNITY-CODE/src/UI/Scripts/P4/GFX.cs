/*
 * Shows an effect at a position and returns it to the object pool after duration seconds of scaled
 * time.
 */
using System.Collections;
using UnityEngine;

public class GFX : MBehaviour
{
	public float duration = 1f;

	public void Setup(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
		StartCoroutine(Show());
	}

	IEnumerator Show()
	{
		yield return new WaitForSeconds(duration);
		Release();
	}
}

/*
 * Base for pooled UI objects: SetActive toggles the GameObject, and Release hands it back to
 * ObjectPool.
 */
using UnityEngine;

public class MBehaviour : MonoBehaviour
{
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void Release()
	{
		ObjectPool.instance.Return(this);
	}
}

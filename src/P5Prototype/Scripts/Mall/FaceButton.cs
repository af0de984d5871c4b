/*
 * Stores itself as the static instance on Awake; otherwise holds data.
 */
using UnityEngine;

public class FaceButton : MonoBehaviour
{
	public static FaceButton instance;

	public bool openandclose;
	public UILabel facelabel;

	void Awake()
	{
		instance = this;
	}
}

/*
 * A tile sprite that SetFace reparents, positions and shows, and that runs action when tapped
 * without a drag. A tap throws unless an action came from SetFace or SetAction.
 */
using UnityEngine;

public class SpriteSet : MBehaviour
{
	public GenericTrigger action;

	bool isDragged;

	public SpriteRenderer[] sprite = new SpriteRenderer[2];

	public SpriteSet SetFace(Sprite face, Transform parent, Vector3 _localposition, GenericTrigger _action)
	{
		// Setting transform.parent keeps world scale, so the local scale is saved and restored to
		// stay unchanged under a parent with a different scale.
		Vector3 tempVector = transform.localScale;
		sprite[0].sprite = face;
		transform.parent = parent;
		transform.localPosition = _localposition;
		action = _action;
		gameObject.SetActive(true);
		transform.localScale = tempVector;
		return this;
	}
	public void SetAction(GenericTrigger _action)
	{
		action = _action;
	}
	
	public SpriteSet SetFace(Sprite face, Transform parent, Vector3 _localposition)
	{
		Vector3 tempVector = transform.localScale;
		sprite[0].sprite = face;
		transform.parent = parent;
		transform.localPosition = _localposition;
		gameObject.SetActive(true);
		transform.localScale = tempVector;
		return this;
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
	void OnDrag(Vector2 delta)
	{
		isDragged = true;
	}
	public void OnPress(bool pressed)
	{
		if (pressed)
		{
			isDragged = false;
		}
		else
		{
			if (!isDragged)
			{
				action();
			}
		}
	}
}

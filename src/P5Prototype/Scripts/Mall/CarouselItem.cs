using UnityEngine;

// The look tabs' carousel cell (DeskItem, FlowerItem, FaceImageItem, TitleItem): shows its key as the icon and a mark when selected.
public class CarouselItem : MonoBehaviour
{
	public UISprite icon;
	public UISprite selectMark;

	string key;
	bool selected;

	public void Setup(string key, bool selected)
	{
		this.key = key;
		this.selected = selected;
		icon.spriteName = key;
	}

	public void Setup(string iconKey, string key, bool selected)
	{
		Setup(key, selected);
	}

	public void Init()
	{
		transform.localScale = Vector3.one;
		SetSelect(selected);
	}

	public void SetSelect(bool selected)
	{
		this.selected = selected;
		selectMark.gameObject.SetActive(selected);
	}

	public string GetKeyText()
	{
		return key;
	}
}

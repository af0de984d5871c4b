/*
 * Shows a seat's name and wind, plus either a face portrait or a score label depending on the
 * Setup overload. wind indexes four sprites, 0 to 3, and face indexes fourteen, 0 to 13.
 * CountDownLabel reads faceImageIndex to pick a seat's voice.
 */
using UnityEngine;

public class MjNameTag : MBehaviour
{
	public static MjNameTag instance;
	static string[] sprites = new string[] { "PICmaj58", "PICmaj59", "PICmaj60", "PICmaj61" };
	static string[] faceSpritesAI = new string[] { "faceIce", "faceFire"};
	public static string[] faceSprites = new string[] { "FaceImage01","FaceImage02","FaceImage03","FaceImage04","FaceImage05","FaceImage06","FaceImage07","FaceImage08","FaceImage09", "FaceImage10", "FaceImage11", "FaceImage12", "FaceImage13", "FaceImage14" };

	public UISprite windSprite, faceImage;
	public GameObject faceImageObj;
	public int faceImageIndex;
	public string faceNick;
	public UILabel nameLabel;
	public UISprite[] otherSprites = new UISprite[0];
	public UILabel[] otherLabels = new UILabel[0];


	void Awake()
	{
		instance = this;
	}
	void Start()
	{

	}
	public void Setup(string name, int wind)
	{
		nameLabel.text = name;
		windSprite.spriteName = sprites[wind];
		gameObject.SetActive(true);
		// A foc value of 1 shows the portrait, and 0, which is also returned for a missing key,
		// hides it; any other value leaves it unchanged.
		if (PlayerPrefs.GetInt("foc") == 1) {
			faceImageObj.SetActive(true);
		} else if (PlayerPrefs.GetInt("foc") == 0) {
			faceImageObj.SetActive(false);
		}
		Debug.Log("PlayerPrefs.GetInt(foc)"+PlayerPrefs.GetInt("foc"));
		
	}
	public void Setup(string name, int wind, int face)
	{
		nameLabel.text = name;
		windSprite.spriteName = sprites[wind];
		gameObject.SetActive(true);
		faceNick = name;
		faceImageIndex = face;
		faceImage.spriteName = faceSprites[face];
		if (PlayerPrefs.GetInt("foc") == 1) {
			faceImageObj.SetActive(true);
		} else if (PlayerPrefs.GetInt("foc") == 0) {
			faceImageObj.SetActive(false);
		}
		
	}
	public void Setup(string name, string score, int wind, bool showPic)
	{
		nameLabel.text = name;
		windSprite.spriteName = sprites[wind];
		gameObject.SetActive(true);
		// otherLabels and otherSprites start empty, so this overload throws unless each array
		// holds an element.
		otherLabels[0].text = score;
		otherSprites[0].enabled = (showPic);
	}
}

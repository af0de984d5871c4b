/*
 * Exposes a static default portrait and, while enabled, enlarges myButton to 1.25 scale and raises
 * its depth by one, undoing both on disable.
 */
using UnityEngine;
using ZallaDexLogin;
using SimpleJSON;

public class MjFriend : MonoBehaviour
{
    private static MjFriend instance;
    
    public UIWidget myButton;
    public Texture defaultPortrait;

    public static Texture DefaultPortrait
    {
        get
        {
            // Returns null when no instance has awakened or no portrait is set.
            if (instance == null || instance.defaultPortrait == null) return null;
            return instance.defaultPortrait;
        }
    }

    void Awake()
    {
        instance = this;
    }

	void OnEnable ()
    {
        NguiUtil.TweenSize(myButton, 1.25f, 8);
        myButton.depth++;
	}

    void OnDisable()
    {
        NguiUtil.TweenSize(myButton, 1f, 8);
        myButton.depth--;
    }
}

/*
 * Shows the player's owned face images in a centering scroll strip and applies the chosen one to
 * the HUD, the profile and the game controller. Each enable rebuilds m_ItemList from the default
 * FaceImage01 entry plus every key in P5UI_210_Mall.faceimage that the server item list counts
 * above zero, reusing or cloning item objects. Arrow and item clicks request centering, and the
 * OnItemCenter callback moves the selection; item clicks also play a voice clip chosen from the
 * selected sprite. Apply maps the selected sprite name to a pictureID, updates the displays
 * through showFaceImage, stores the ID in PlayerPrefs and hides facepanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZallaDexLogin;
using DarkTonic.MasterAudio;

public class P5UI_FaceImageItem : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it holds the most recently awakened instance.
	/// </summary>
	public static P5UI_FaceImageItem instance;
    public GameObject m_RightButton;			//右選項紐
    public GameObject m_LeftButton;				//左選項紐
    public GameObject m_ApplyButton;			//選用紐

    public UIScrollView m_ScrollView;
    public UICenterOnChild m_ScrollCenter;				//ScrollView裡面的Center
    public FaceImageItem[] m_ItemList;						//面板上的道具清單

    public MjNameTag myMjNameTag00;		//名牌模組

    public int m_NowSelectIndex;			//目前被選的東西
    public int m_NowCenterIndex;			//目前中間的東西
 
    private bool inited = false;		//初始化與否
	/// <summary>
	/// Deactivated at the end of every face branch in OnApplyClick.
	/// </summary>
	public GameObject facepanel;
	
	private void Awake()
	{
	instance = this;	
	}

   
    //剛Enable的處理
    void OnEnable()
    {

        // Init only wires callbacks, so it runs once per component; the item list below is rebuilt
        // on every enable so it follows current ownership.
        if (!inited)
            Init();

        // Slot 0 must exist in the inspector list, because it is both the default entry and the
        // template for clones.
        FaceImageItem p_OriItem = m_ItemList[0];

        // 先拿擁有的
        List<string> p_cellList = new List<string>();

        p_cellList.Add("FaceImage01");
        // A key counts as owned only when the server item list returns a non-null value whose
        // AsInt is above zero. FaceImage01 is added first regardless.
        for (int i = 0; i < P5UI_210_Mall.faceimage.Count; i++){
            if (GameServer.ItemList[P5UI_210_Mall.faceimage[i]] != null &&
                GameServer.ItemList[P5UI_210_Mall.faceimage[i]].AsInt > 0)
                p_cellList.Add(P5UI_210_Mall.faceimage[i]);
        }
        int p_FullIndex = p_cellList.Count;
        FaceImageItem[] m_FullItems = new FaceImageItem[p_FullIndex];
        // Slot 0 is the scene's original item and is reset to the default key. The first Setup
        // argument is the same constant for every slot.
        m_FullItems[0] = p_OriItem;

        // 第一個還原預設值
        m_FullItems[0].Setup("PICITC00", "FaceImage01", false);

        // 剩下的Loop
        for (int i = 1; i < p_FullIndex; i++)
        {
            // Existing scene objects are reused by index. Once they run out, copies of slot 0 are
            // instantiated and parented under the scroll view.
            GameObject tmp = m_ItemList.Length > i ? m_ItemList[i].gameObject :
            Object.Instantiate(p_OriItem.gameObject);
            tmp.transform.parent = m_ScrollView.transform;
            tmp.transform.localScale = Vector3.one;
            // Spacing is 270 units per slot measured from slot 0, so slot 3 lands at slot 0's
            // position plus (810, 0, 0).
            tmp.transform.localPosition = new Vector3(270 * i, 0f, 0f) + m_ItemList[0].transform.localPosition;

            m_FullItems[i] = tmp.GetComponent<FaceImageItem>();
            m_FullItems[i].Setup("PICITC00", p_cellList[i], false);
        }

        // 不再擁有的隱藏
        for (int i = p_FullIndex; i < m_ItemList.Length; i++)
            m_ItemList[i].gameObject.SetActive(false);

        // Objects beyond the owned count were deactivated just above, so from here on m_ItemList
        // holds only the owned slots.
        m_ItemList = m_FullItems;

        for (int i = 0; i < m_ItemList.Length; i++)
        {
            m_ItemList[i].Init();
            // Click handlers are registered again on every enable, which also covers slots cloned
            // in this pass.
            UIEventListener.Get(m_ItemList[i].gameObject).onClick = OnItemClick;
        }

        // A selection kept from an earlier enable falls back to the default entry when the rebuilt
        // list no longer reaches it.
        if (m_NowSelectIndex >= m_ItemList.Length)
            m_NowSelectIndex = 0;
        // Centering on the selection happens 0.3 s later through SetItemCetner, which triggers
        // OnItemCenter and highlights the item.
        StartCoroutine(SetItemCetner(0.3f, m_ItemList[m_NowSelectIndex].transform));
    }

    //初始化
    public void Init()
    {
        // Marks the wiring as done so OnEnable does not call this again.
        inited = true;

        //設定Center Callback
        m_ScrollCenter.onCenter = OnItemCenter;

        //設定各種按鈕

        UIEventListener.Get(m_LeftButton).onClick = OnLeftArrowClick;
        UIEventListener.Get(m_RightButton).onClick = OnRightArrowClick;
        UIEventListener.Get(m_ApplyButton).onClick = OnApplyClick;
    }   

    //在Button被移動到中心
    void OnItemCenter(GameObject i_Go)
    {
        // The centered object must carry a FaceImageItem that is in m_ItemList, otherwise IndexOf
        // returns -1 and the indexing below fails. The old item is unhighlighted before the index
        // moves, so one item stays highlighted.
        m_NowCenterIndex = System.Array.IndexOf(m_ItemList, i_Go.GetComponent<FaceImageItem>());
        m_ItemList[m_NowSelectIndex].SetSelect(false);
        m_NowSelectIndex = m_NowCenterIndex;
        m_ItemList[m_NowSelectIndex].SetSelect(true);
    }

    //向左點時
    void OnLeftArrowClick(GameObject i_Go)
    {
        // The left arrow moves to index + 1 and the right arrow to index - 1. Both do nothing at
        // their end of the list.
        if (m_NowCenterIndex < m_ItemList.Length - 1)
        {
            m_ScrollCenter.CenterOn(m_ItemList[m_NowCenterIndex + 1].transform);
        }
    }

    //向右點時
    void OnRightArrowClick(GameObject i_Go)
    {
        if (m_NowCenterIndex > 0)
        {
            m_ScrollCenter.CenterOn(m_ItemList[m_NowCenterIndex - 1].transform);
        }
    }

    //選取Item時
    void OnItemClick(GameObject i_Go)
    {
        // The voice clip below depends on m_NowSelectIndex as it stands after CenterOn returns,
        // not directly on the clicked object.
        m_ScrollCenter.CenterOn( i_Go.transform);
        int face = 0;
		string sound = string.Empty;
		// Only the item at m_NowSelectIndex can match. Its sprite name FaceImageNN picks face NN -
		// 1 and plays MjGameControl.soundID[face] + "11"; for example, FaceImage03 plays
		// soundID[2] + "11". Names outside FaceImage01 to FaceImage14 play nothing.
		for (int i = 0; i < m_ItemList.Length; i++)
        { 		
            face = 0;
			if(m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage01")
			{ face = 0; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null);}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage02")
			{ face = 1; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage03")
			{ face = 2; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage04")
			{ face = 3; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage05")
			{ face = 4; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage06")
			{ face = 5; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage07")
			{ face = 6; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage08")
			{ face = 7; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage09")
			{ face = 8; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage10")
			{ face = 9; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage11")
			{ face = 10; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage12")
			{ face = 11; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage13")
			{ face = 12; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage14")
			{ face = 13; sound = MjGameControl.soundID[face]+"11"; MasterAudio.PlaySoundAndForget(MjGameControl.soundID[face]+"11", 1f, null, 0f,null); }
		}
	}

    //決定選項時
    void OnApplyClick(GameObject i_Go)
    {
		// This uses the same sprite-name mapping as OnItemClick: FaceImageNN sets pictureID to NN
		// - 1, so FaceImage10 gives 9. Each branch sets the HUD sprite, refreshes the profile,
		// stores pictureID, calls showFaceImage, plays the clips, hides facepanel and returns.
		for (int i = 0; i < m_ItemList.Length; i++)
        { 
			if(m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage01")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage01";
			MjProfile.instance.changeFaceimageProfile();
			// pictureID must be set before showFaceImage, which writes it to PlayerPrefs, and
			// before the clip name is built from soundID[pictureID].
			MjGameControl.instance.pictureID = 0;
			showFaceImage();
			// The click plays first, then "wintalk06" followed by the soundID entry of the new
			// pictureID.
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage02")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage02";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 1;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage03")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage03";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 2;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage04")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage04";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 3;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage05")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage05";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 4;
			// Only this branch clears openandclose before showFaceImage, which clears it again.
			FaceButton.instance.openandclose = false;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage06")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage06";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 5;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage07")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage07";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 6;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage08")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage08";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 7;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage09")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage09";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 8;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage10")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage10";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 9;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage11")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage11";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 10;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage12")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage12";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 11;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage13")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage13";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 12;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
			else if (m_NowSelectIndex == i && m_ItemList[i].m_FaceImageItemIcon.spriteName == "FaceImage14")
			{
			MjHUD.instance.faceimageLobbyHud.spriteName = "FaceImage14";
			MjProfile.instance.changeFaceimageProfile();
			MjGameControl.instance.pictureID = 13;
			showFaceImage();
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f,null);
			MasterAudio.PlaySoundAndForget("wintalk06" + MjGameControl.soundID[MjGameControl.instance.pictureID], 1f, null, 0f,null);
			facepanel.SetActive(false);
			return;
			}
		}

		// Reached only when the selected item's sprite name matches none of the fourteen names
		// above, because every matching branch returns.
		MjTextureController.instance.SetTile(m_ItemList[m_NowSelectIndex].GetKeyText());

        // Saving happens only on this path; the face branches return before it.
        MjSave.save();
    }
	
	
	public void showFaceImage()
	{
		// Stores the current pictureID under "faceimage" and sets "foc" to 1 in PlayerPrefs. It
		// also makes the face objects on the lobby HUD, the profile and the game controller
		// visible and sets the button label.
		UnityEngine.PlayerPrefs.SetInt("faceimage", MjGameControl.instance.pictureID);
		FaceButton.instance.openandclose = false;
		MjHUD.instance.faceimageLobbyHud.SetActive(true);
        FaceButton.instance.facelabel.text = "顯示FB頭像";
        MjProfile.instance.faceObject.SetActive(true);
        MjGameControl.instance.faceObj.SetActive(true);
		UnityEngine.PlayerPrefs.SetInt("foc", 1);
	}


    //剛開始顯示中央UI時
    IEnumerator SetItemCetner(float i_Time, Transform i_Tran)
    {
        // Waits the given delay before centering; OnEnable passes 0.3 s.
        yield return new WaitForSeconds(i_Time);
        m_ScrollCenter.CenterOn(i_Tran);
    }
}

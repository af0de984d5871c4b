/*
 * Builds a horizontal strip of owned wallpaper items each time the panel is enabled, then lets the
 * player browse the strip and apply one item. OnEnable reuses or clones item objects for the
 * default key and for every key in P5UI_210_Mall.wallpaper that the server item list counts above
 * zero, then swaps them into m_ItemList. The arrow buttons and item clicks only ask m_ScrollCenter
 * to center a child. The selection index changes only in OnItemCenter, which the center component
 * calls back. Apply passes the selected item's key text to the texture controller and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class P5UI_DeskTab : MonoBehaviour
{

    public GameObject m_RightButton;			//右選項紐
    public GameObject m_LeftButton;				//左選項紐
    public GameObject m_ApplyButton;			//選用紐

    public UIScrollView m_ScrollView;
    public UICenterOnChild m_ScrollCenter;				//ScrollView裡面的Center
    public DeskItem[] m_ItemList;						//面板上的道具清單

    /// <summary>
    /// Kept across enables so the last choice is centered again, and reset to 0 in OnEnable when
    /// the rebuilt list is shorter.
    /// </summary>
    public int m_NowSelectIndex;			//目前被選的東西
    public int m_NowCenterIndex;			//目前中間的東西
 
    private bool inited = false;		//初始化與否

    //初始化
    private void Init()
    {
        inited = true;

        //設定Center Callback
        m_ScrollCenter.onCenter = OnItemCenter;

        //設定各種按鈕
        UIEventListener.Get(m_LeftButton).onClick = OnLeftArrowClick;
        UIEventListener.Get(m_RightButton).onClick = OnRightArrowClick;
        UIEventListener.Get(m_ApplyButton).onClick = OnApplyClick;
    }

    //剛Enable的處理
    void OnEnable()
    {

        if (!inited)
            Init();

        // Slot 0 must exist in the inspector list. It always gets the default key, and it is the
        // template cloned when the scene has fewer objects than owned items.
        DeskItem p_OriItem = m_ItemList[0];

        // 先拿擁有的
        List<string> p_cellList = new List<string>();
        p_cellList.Add("PICITD01");
        for (int i = 0; i < P5UI_210_Mall.wallpaper.Count; i++){
            if (ZallaDexLogin.GameServer.ItemList[P5UI_210_Mall.wallpaper[i]] != null &&
                ZallaDexLogin.GameServer.ItemList[P5UI_210_Mall.wallpaper[i]].AsInt > 0)
                p_cellList.Add(P5UI_210_Mall.wallpaper[i]);
        }
        int p_FullIndex = p_cellList.Count;
        DeskItem[] m_FullItems = new DeskItem[p_FullIndex];
        m_FullItems[0] = p_OriItem;

        // 第一個還原預設值
        m_FullItems[0].Setup("PICITD01", false);

        // 剩下的Loop
        for (int i = 1; i < p_FullIndex; i++)
        {
            // Slot i is placed 270 units right of slot 0. For example, with two owned wallpapers
            // the list has 3 entries and slot 2 sits at slot 0's position plus 540 on x.
            GameObject tmp = m_ItemList.Length > i ? m_ItemList[i].gameObject :
            Object.Instantiate(p_OriItem.gameObject);
            tmp.transform.parent = m_ScrollView.transform;
            tmp.transform.localScale = Vector3.one;
            tmp.transform.localPosition = new Vector3(270 * i, 0f, 0f) + m_ItemList[0].transform.localPosition;

            m_FullItems[i] = tmp.GetComponent<DeskItem>();
            m_FullItems[i].Setup(p_cellList[i], false);
        }

        // 不再擁有的隱藏
        for (int i = p_FullIndex; i < m_ItemList.Length; i++)
            m_ItemList[i].gameObject.SetActive(false);

        m_ItemList = m_FullItems;

        for (int i = 0; i < m_ItemList.Length; i++)
        {
            m_ItemList[i].Init();
            UIEventListener.Get(m_ItemList[i].gameObject).onClick = OnItemClick;
        }

        if (m_NowSelectIndex >= m_ItemList.Length)
            m_NowSelectIndex = 0;
        // Centering is delayed 0.3 s by the coroutine, and the resulting OnItemCenter callback
        // highlights the item.
        StartCoroutine(SetItemCetner(0.3f, m_ItemList[m_NowSelectIndex].transform));
    }

    //在Button被移動到中心
    void OnItemCenter(GameObject i_Go)
    {
        m_NowCenterIndex = System.Array.IndexOf(m_ItemList, i_Go.GetComponent<DeskItem>());
        m_ItemList[m_NowSelectIndex].SetSelect(false);
        m_NowSelectIndex = m_NowCenterIndex;
        m_ItemList[m_NowSelectIndex].SetSelect(true);
    }

    //向左點時
    void OnLeftArrowClick(GameObject i_Go)
    {
        // The left button steps to the next higher index and does nothing at the last item.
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
        m_ScrollCenter.CenterOn( i_Go.transform);
    }


    //決定選項時
    void OnApplyClick(GameObject i_Go)
    {
        MjTextureController.instance.SetWallpaper(m_ItemList[m_NowSelectIndex].GetKeyText());

        MjSave.save();
    }
  
    //剛開始顯示中央UI時
    IEnumerator SetItemCetner(float i_Time, Transform i_Tran)
    {
        yield return new WaitForSeconds(i_Time);
        m_ScrollCenter.CenterOn(i_Tran);
    }

}

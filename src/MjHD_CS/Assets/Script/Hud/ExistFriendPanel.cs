/*
 * Shows the friend list with a fixed pool of buttons that are recycled while scrolling. start is
 * the index of the friend shown in button 0. When the panel is dragged far enough, the window
 * shifts by one friend, the panel moves back one row and the clip offset moves the other way, so
 * the view stays put. The static SendMail lets FriendButt open the mail panel. FriendButt sends
 * OnDataModify after a change, which rebuilds the list from the top.
 */
using UnityEngine;
using ZallaDexLogin;

public class ExistFriendPanel : MonoBehaviour
{
	public FriendButt[] buttons = new FriendButt[8];
	public static GameObject SendMail;
	private float rowHeight = 90;

	public UIPanel myPanel;
	public Transform panelTrans;

	private int start = 0;
	public GameObject m_DataScrollView;
	public GameObject m_emptyDataMessage;
	public GameObject sendMail;
	public ButtonRadioSwitchPanel m_CahngePageButton;
	private bool m_IsHaveData = false;

	private void Awake() {
		SendMail = sendMail;
	}

	private void OnEnable()
	{
		OpenScrollView(GameServer.FriendList.Length > 0);
	}
	
	void OnDisable()
	{
		UITooltip.Hide();
	}


	void Update ()
	{
		if( !m_IsHaveData )
		{
			return;
		}
		// With rowHeight 90, a y above 162 shifts down; a y below 45 shifts up, but only when
		// start is above 0.
		if(panelTrans.localPosition.y > rowHeight * 1.8f)
			flipDown();
		else if(panelTrans.localPosition.y < rowHeight * .5f && start > 0)
			flipUp();
	}

	void flipDown()
	{
		// Stops once the last friend is in the last button, e.g. 10 friends with 8 buttons allow
		// start values up to 2.
		if(start + buttons.Length >= GameServer.FriendList.Length)
			return;

		start++;

		SetDataToButton();
		// Position and clip offset change by one row in opposite directions, so the visible rows
		// do not jump.
		panelTrans.localPosition -= new Vector3(0, rowHeight, 0);
		myPanel.clipOffset +=  new Vector2(0, rowHeight);
	}

	void flipUp()
	{
		start--;

		SetDataToButton();
		panelTrans.localPosition += new Vector3(0, rowHeight, 0);
		myPanel.clipOffset -= new Vector2(0, rowHeight);
	}

	void SetDataToButton()
	{
		for(int i = 0; i < buttons.Length; i++)
		{
			if(start + i < GameServer.FriendList.Length)
			{
				Friend friend = GameServer.FriendList[start + i];
				buttons[i].Setup(friend,FriendPanelType.Friend);
			}
			else
				buttons[i].disable();
		}
	}

	public void OnDataModify()
	{
		OpenScrollView(GameServer.FriendList.Length > 0);
	}

	private void OpenScrollView( bool iOpen ) {
		if( iOpen ) {
			m_IsHaveData = true;

			m_DataScrollView.SetActive(true);
			m_emptyDataMessage.SetActive(false);

			start = 0;
			SetDataToButton();
			// A rebuild always returns to the top of the list.
			panelTrans.localPosition = new Vector3(0,0,0);
			myPanel.clipOffset = new Vector2(0,0);
		} else {
			m_IsHaveData = false;

			m_DataScrollView.SetActive(false);
			m_emptyDataMessage.SetActive(true);
		}
	}

	public void OnToSearchButtonClick() {
		m_CahngePageButton.OnPress(true);
	}
}

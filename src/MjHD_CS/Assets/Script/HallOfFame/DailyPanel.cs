/*
 * Lists the daily missions. On enable, it keeps the GameServer.Daily entries whose name starts
 * with 'D' in the static Trophy array. It then makes sure there is one DailyButt per mission: the
 * template row is slot 0, and clones are stacked below it rowHeight apart. Rows beyond the current
 * mission count are hidden and kept for later.
 */
using UnityEngine;
using ZallaDexLogin;
using System.Linq;
using System;

public class DailyPanel : MBehaviour 
{
	public DailyButt button;
	public float rowHeight = 90;

	int buttonCount = 0;
	DailyButt[] buttons;
	public UIPanel myPanel;
	public Transform panelTrans;
	
	int start = 0;


	static public DailyMission[] Trophy;
	void OnEnable()
	{
		// Keeps only missions whose name begins with 'D'; DailyButt reads this shared array by
		// index.
		Trophy = GameServer.Daily.Where(x => x.TrophyName[0] == 'D').ToArray();

		buttonCount = Trophy.Length;

		// The array holds at least one slot so the template has a place even with no missions. It
		// only ever grows, so clones made on earlier opens are reused.
		if(buttons == null)
			buttons = new DailyButt[Math.Max(buttonCount, 1)];
		else if(buttons.Length < buttonCount)
			System.Array.Resize<DailyButt>(ref buttons, buttonCount);

		buttons[0] = button;
		button.gameObject.SetActive(buttonCount > 0);
		if(buttonCount > 0)
			buttons[0].Setup(0);

		for(int i = 1; i < buttons.Length; i++)
		{
			if(buttons[i] == null)
			{
				buttons[i] = Instantiate(button);
				buttons[i].transform.parent  = button.transform.parent;
				buttons[i].transform.localScale = button.transform.localScale;
				// Row i sits i rowHeights below the template, e.g. row 2 at -180 with the default
				// 90.
				buttons[i].transform.localPosition = button.transform.localPosition + Vector3.up * rowHeight * -i;
			}
			// rows past a shorter list are hidden
			buttons[i].gameObject.SetActive(i < buttonCount);
			if(i < buttonCount)
				buttons[i].Setup(start+i);
		}
	}
	
	void OnDisable()
	{
		UITooltip.Hide();
	}
}

/*
 * Fills the name, round and coin labels with the given text and shows the panel.
 */
using UnityEngine;

public class P5UI_MA2_PlayerInfo : MBehaviour
{
	public UILabel nameLabel;
	public UILabel roundLabel;
	public UILabel coinLabel;

	public void Setup(string playerName, string roundText, string coinText, bool firstRound)
	{
		nameLabel.text = playerName;
		roundLabel.text = roundText;
		coinLabel.text = coinText;
		SetActive(true);
	}
}

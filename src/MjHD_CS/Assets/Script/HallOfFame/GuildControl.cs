/*
 * Switches the guild tab between the player's own guild view and the guild list. MyGuild is shown
 * when guildID is positive and guildRole is between 1 and 98; otherwise GuildList is shown. While
 * open, the tab button is enlarged to 1.25 and raised one depth step, and OnDisable undoes both.
 */
using UnityEngine;
using ZallaDexLogin;
using CatLabs.QuickSqlDB;

public class GuildControl : MonoBehaviour {

	public GameObject MyGuild;
	public GameObject GuildList;	

	static public GuildControl Instance;
	public UILabel subject;
	public UIWidget myButton;
	void OnDisable()
	{
		NguiUtil.TweenSize(myButton,1,8,true);
		myButton.depth--;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnEnable() 
	{
		NguiUtil.TweenSize(myButton,1.25f,8,true);
		myButton.depth++;

		if(GameServer.playerInfo.guildID > 0 && GameServer.playerInfo.guildRole > 0 && GameServer.playerInfo.guildRole < 99)
		{
			MyGuild.SetActive(true);
			GuildList.SetActive(false);
		}
		else
		{
			MyGuild.SetActive(false);
			GuildList.SetActive(true);
		}
	}
}

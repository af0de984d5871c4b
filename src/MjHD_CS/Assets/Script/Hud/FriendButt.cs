/*
 * Drives one friend row, used on the friend list, search results, sent invites and battle panels.
 * Setup stores the player id, fb id and friendship value, then fills in name, level, title
 * sprites, last-seen text and portrait. It then shows the action buttons for the panel type and
 * friendship value. Each action sends a friendQuery with the player id. OnModifyFinish then hides
 * loading and sends OnDataModify to m_ManagerPanel so the owning panel rebuilds, whatever the
 * result.
 */
using UnityEngine;
using System;
using ZallaDexLogin;

public class FriendButt : MonoBehaviour
{
	public UILabel m_nickName;
	public UILabel m_level;
	public UILabel m_cooldown;
	public UITexture m_playerPic;
	public UI2DSprite m_petIcon;
	public UISprite titleBack;
	public UISprite titleSprite;

	public GameObject m_deleteButton;
	public GameObject m_inviteButton;
	public GameObject m_acceptButton;
	public GameObject m_refuseButton;
	public GameObject m_cancelButton;
	public GameObject mailButton;
	public GameObject m_ManagerPanel;
	private int m_playerID;
	private string m_FbID;
	private int m_friendship;
	private string m_HeroType;
	private string m_PetType;
	private int m_PetLevel;

	public void Setup(Friend iData, FriendPanelType iType)
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		m_playerID = iData.id;
		m_FbID = iData.fbid;
		m_friendship = iData.friendship;

		m_HeroType = iData.hero.type;

		// Nicknames have the form "name|titleID"; without a second part, the title defaults to
		// TLE00000.
		string[] nickData = iData.nick.Split('|');
		m_nickName.text = nickData[0];

		m_level.text = iData.level.ToString();

		string titleID = "TLE00000";
		if(nickData.Length > 1)
		{
			titleID = nickData[1];
		}
		
		// Any exception from the title lookup, such as a missing key, logs it and falls back to
		// TLE00000 for both title sprites.
		try
		{
			titleBack.spriteName = MjConfig.Instance.titleBack[titleID];
		}
		catch
		{
			Debug.Log("error title: " + titleID + "   nick:" + iData.nick);
			titleID = "TLE00000";
			titleBack.spriteName = "TLE00000";
		}
		titleSprite.spriteName = titleID;

		// Ages over a day show rounded whole days (e.g. 2.6 days gives 3). Over an hour shows
		// rounded hours. Otherwise a minutes part above 1 shows minutes (e.g. 45). Anything
		// shorter shows the "less than a minute" text.
		if(GameServer.ServerTime > iData.lastSeen)
		{
			TimeSpan timeDif = GameServer.ServerTime - iData.lastSeen;
			if(timeDif.TotalDays > 1)
			{
				int day = Convert.ToInt32(timeDif.TotalDays);
				m_cooldown.text = TextLocalization.Language.text("lastLogin")+day+TextLocalization.Language.text("daysAgo");
			}
			else if(timeDif.TotalHours > 1)
			{
				int hour = Convert.ToInt32(timeDif.TotalHours);
				m_cooldown.text = TextLocalization.Language.text("lastLogin")+hour+TextLocalization.Language.text("hoursAgo");
			}
			else if(timeDif.Minutes > 1)
			{
				int min = timeDif.Minutes;
				m_cooldown.text = TextLocalization.Language.text("lastLogin")+min+TextLocalization.Language.text("minutesAgo");
			}
			else
			{
				m_cooldown.text = TextLocalization.Language.text("lastLogin")+TextLocalization.Language.text("lessMinutes");
			}
		}
		else
		{
			// A lastSeen equal to or later than the server time also shows the shortest text.
			m_cooldown.text = TextLocalization.Language.text("lastLogin")+TextLocalization.Language.text("lessMinutes");
		}

		// The default portrait is set first, so a recycled row never keeps the previous friend's
		// picture while the new one loads.
		m_playerPic.mainTexture = MjFriend.DefaultPortrait;
		if(!string.IsNullOrEmpty(iData.fbid))
		{
			// a late picture is shown only while this button still holds that friend
			GameServer.LoadFbProfilePic(iData.fbid, (error, pic) => { if (m_FbID == iData.fbid) OnLoadFbPicture(error, pic); });
		}
		
		if(iType == FriendPanelType.Friend)
		{
			// On the friend panel, friendship 0 shows accept and refuse. 1 shows the invite button
			// wired to accept. 2 shows delete and mail. Any other value leaves the buttons as they
			// were.
			if(iData.friendship == 0)
			{
				m_deleteButton.SetActive(false);
				m_inviteButton.SetActive(false);
				m_acceptButton.SetActive(true);
				m_refuseButton.SetActive(true);
				m_cancelButton.SetActive(false);
				mailButton.SetActive(false);
			}
			else if(iData.friendship == 1)
			{
				m_deleteButton.SetActive(false);
				m_inviteButton.SetActive(true);
				m_acceptButton.SetActive(false);
				m_refuseButton.SetActive(false);
				m_cancelButton.SetActive(false);
				mailButton.SetActive(false);
				// The same invite button serves two actions, so its first onClick handler is
				// renamed for each use; the search branch sets it back to OnInviteButtonClick.
				m_inviteButton.GetComponent<UIButton>().onClick[0].methodName = "OnAcceptButtonClick";
			}
			else if(iData.friendship == 2)
			{
				m_deleteButton.SetActive(true);
				m_inviteButton.SetActive(false);
				m_acceptButton.SetActive(false);
				m_refuseButton.SetActive(false);
				m_cancelButton.SetActive(false);
				mailButton.SetActive(true);
			}				
		}
		else if(iType == FriendPanelType.Search)
		{
			m_deleteButton.SetActive(false);
			m_inviteButton.SetActive(true);
			m_acceptButton.SetActive(false);
			m_refuseButton.SetActive(false);
			m_cancelButton.SetActive(false);
			m_inviteButton.GetComponent<UIButton>().onClick[0].methodName = "OnInviteButtonClick";
		}
		else if(iType == FriendPanelType.Invite)
		{
			m_deleteButton.SetActive(false);
			m_inviteButton.SetActive(false);
			m_acceptButton.SetActive(false);
			m_refuseButton.SetActive(false);
			m_cancelButton.SetActive(true);
		}
		else if(iType == FriendPanelType.Battle)
		{
			m_deleteButton.SetActive(false);
			m_inviteButton.SetActive(false);
			m_acceptButton.SetActive(false);
			m_refuseButton.SetActive(false);
			m_cancelButton.SetActive(false);
		}
	}
	
	public void disable()
	{
		gameObject.SetActive(false);
	}
	
	public void OnMailButtonClick()
	{
        SendMail.sendID = m_playerID;
		OpenPanelButton.Open(ExistFriendPanel.SendMail);
	}
	
	public void OnDelButtonClick ()
	{
		// The chosen answer is passed to OnDeleteCheck; nothing is sent unless it confirms.
		ConfirmationWindow.Create(TextLocalization.Language.text("askDeleteFriend"), OnDeleteCheck);
	}

	public void OnDeleteCheck(bool confirm)
	{
		if(confirm)
		{
			Loading.Show();
			GameServer.friendQuery(FriendAction.delete, m_playerID.ToString(), OnModifyFinish);
		}
	}
	
	public void OnInviteButtonClick ()
	{
        Loading.Show();
		GameServer.friendQuery(FriendAction.add, m_playerID.ToString(), OnModifyFinish);
    }
	
	public void OnAcceptButtonClick ()
	{
        Loading.Show();
		GameServer.friendQuery(FriendAction.confirm, m_playerID.ToString(), OnModifyFinish);
    }
	
	public void OnRefuseButtonClick ()
	{
		// Refusing a request asks the same question and sends the same delete query as removing a
		// friend.
		ConfirmationWindow.Create(TextLocalization.Language.text("askDeleteFriend"), OnDeleteCheck);
	}
	
	public void OnCancelButtonClick ()
	{
        Loading.Show();
		GameServer.friendQuery(FriendAction.cxlAdd, m_playerID.ToString(), OnModifyFinish);
	}

	public void OnPetIconClick ()
	{
		// The pet's localized name and level, then the description found under the pet type key
		// plus "des".
		UITooltip.Show(TextLocalization.Language.text(m_PetType) + " (Lv" + m_PetLevel.ToString() +")\n" + TextLocalization.Language.text(m_PetType + "des"));
	}

	void OnModifyFinish(string error, string message)
	{
		Loading.Hide();
		// Runs on errors too, so the owning panel rebuilds from the server lists after each
		// attempt.
		m_ManagerPanel.SendMessage("OnDataModify");
	}
	void OnLoadFbPicture(string error, Texture2D pic)
	{
		// On a failed load, the default portrait stays.
		if(error == null)
		{
			m_playerPic.mainTexture = pic;
		}
		else
		{
			m_playerPic.mainTexture = MjFriend.DefaultPortrait;
		}
	}
}

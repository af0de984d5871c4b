/// <summary>
/// Four friend-panel modes, Friend through Battle, numbered 0 to 3.
/// </summary>
public enum FriendPanelType {
	Friend = 0,
	Search = 1,
	Invite = 2,
	Battle = 3
}

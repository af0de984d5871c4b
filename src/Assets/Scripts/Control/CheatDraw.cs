/// <summary>
/// Draw options numbered from none (0) to sureWin (6).
/// </summary>
public enum CheatDraw {
	none = 0,
	character = 1,
	circle = 2,
	bamboo = 3,
	wind = 4,
	flower = 5,
	sureWin = 6
}

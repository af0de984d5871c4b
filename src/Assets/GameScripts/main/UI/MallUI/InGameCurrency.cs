/// <summary>
/// Currency kinds; MjSave.earnCurrency and canAfford act only on coin, credit and gem.
/// </summary>
public enum InGameCurrency {
	coin = 0,
	credit = 1,
	gem = 2,
	tickC = 3,
	tickR = 4,
	tickG = 5,
	checkVail = 6
}

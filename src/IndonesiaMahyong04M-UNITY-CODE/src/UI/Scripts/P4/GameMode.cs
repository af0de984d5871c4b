/// <summary>
/// Game modes; Normal shares value 0 with SinglePlayer, and no member uses 4.
/// </summary>
public enum GameMode {
	SinglePlayer = 0,
	SingleMatch = 1,
	FourMatch = 2,
	CustomMatch = 3,
	Normal = SinglePlayer,
	FourMatch_20_50 = 5,
	FourMatch_50_150 = 6,
	FourMatch_100_300 = 7,
	FourMatch_500_1500 = 8,
	FourMatch_1000_3000 = 9,
	FourMatch_5000_15000 = 10,
	FourMatch_10000_30000 = 11
}

/// <summary>
/// Shop categories; MallItem formats Stone, Coin and Credit differently from the rest.
/// </summary>
public enum MallItemType {
	ALL = 0,
	CheatItem = 1,
	FaceImage = 2,
	Coin = 3,
	Credit = 4,
	Stone = 5,
	Desk = 6,
	Flower = 7,
	ExpUP = 8,
	GoldUp = 9
}

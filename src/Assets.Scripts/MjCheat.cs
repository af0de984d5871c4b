/// <summary>
/// One configured entry: a percent weight and min/max bounds named type, wind and pair, all set
/// once by the constructor.
/// </summary>
public class MjCheat {
	public float percent;
	public int type;
	public int typeMin;
	public int typeMax;
	public int windMin;
	public int windMax;
	public int pairMin;
	public int pairMax;

	public MjCheat (float percent, int type, int typeMin, int typeMax, int windMin, int windMax, int pairMin, int pairMax) {
		this.percent = percent;
		this.type = type;
		this.typeMin = typeMin;
		this.typeMax = typeMax;
		this.windMin = windMin;
		this.windMax = windMax;
		this.pairMin = pairMin;
		this.pairMax = pairMax;
	}
}

/*
 * A lazily created singleton of game tables: coin point values per stage, title ids, AI level
 * thresholds and per-stage cheat entries. Out-of-range stages are clamped for point values and get
 * an empty list for cheats.
 */
using System.Collections.Generic;

public class MjConfig {
	private static MjConfig instance;
	private static double[] pointValues = {
		10, 20, 30, 50, 80, 100, 150, 200, 300, 500,
		800, 1000, 1500, 2000, 3000, 5000, 8000, 10000, 15000, 20000,
		30000, 50000, 80000, 100000, 150000, 200000, 300000, 500000, 800000, 1000000,
		1500000, 2000000, 3000000, 5000000, 8000000, 10000000, 15000000, 20000000, 30000000, 50000000
	};
	public Dictionary<string, string> titleBack = new Dictionary<string, string>();
	/// <summary>
	/// Forty stage slots; only stages 0–5 get entries, three each, and each stage's percents add up
	/// to 1.
	/// </summary>
	private List<MjCheat>[] cheats = new List<MjCheat>[40];

	public static MjConfig Instance {
		get {
			if (instance == null) { instance = new MjConfig (); }
			return instance;
		}
	}

	public MjConfig () {
		for (int i = 0; i <= 30; i++) {
			// Keys TLE00000 through TLE00030, each mapped to itself.
			string id = "TLE" + i.ToString ("00000");
			titleBack[id] = id;
		}
		for (int i = 0; i < cheats.Length; i++) { cheats[i] = new List<MjCheat>(); }
		for (int i = 0; i < 3; i++) {
			cheats[i].Add (new MjCheat (0.4f, 3, 8, 10, -1, 0, 1, 2));
			cheats[i].Add (new MjCheat (0.3f, -1, 0, 0, 3, 5, 1, 2));
			cheats[i].Add (new MjCheat (0.3f, -1, 0, 0, -1, 0, 2, 3));
		}
		for (int i = 3; i < 6; i++) {
			cheats[i].Add (new MjCheat (0.3f, 3, 6, 8, -1, 0, 0, 1));
			cheats[i].Add (new MjCheat (0.2f, -1, 0, 0, -1, 0, 1, 2));
			cheats[i].Add (new MjCheat (0.5f, -1, 0, 0, -1, 0, 0, 0));
		}
	}

	public static double PointValue (int stage) {
		if (stage < 0) { stage = 0; }
		// Stage -3 gives 10, and stage 50 gives 50000000.
		if (stage >= pointValues.Length) { stage = pointValues.Length - 1; }
		return pointValues[stage];
	}

	/// <summary>
	/// Returns 0 below stage 5, 1 for stages 5–14 and 2 from 15 on.
	/// </summary>
	public int GetAI (int stage) {
		if (stage < 5) { return 0; }
		if (stage < 15) { return 1; }
		return 2;
	}

	public List<MjCheat> getCheatByStage (int stage) {
		if (stage < 0 || stage >= cheats.Length) { return new List<MjCheat>(); }
		// A copy, so callers can't change the stored list; the MjCheat objects themselves are
		// shared.
		return new List<MjCheat>(cheats[stage]);
	}
}

/*
 * Keeps an int stored XORed with a key taken from a shared linear congruential sequence that
 * advances on each construction; Value XORs it back, and implicit conversions let it stand in for
 * int.
 */
namespace GameSecurity {
	public struct safeInt {
		private static int nextKey = 0x5A3C96E1;
		private int key;
		private int hidden;

		public safeInt (int value) {
			nextKey = nextKey * 1103515245 + 12345;
			key = nextKey;
			hidden = value ^ key;
		}

		public int Value {
			get { return hidden ^ key; }
		}

		public override string ToString () {
			return Value.ToString ();
		}

		public string ToString (string format) {
			return Value.ToString (format, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static implicit operator int (safeInt v) {
			return v.Value;
		}

		public static implicit operator safeInt (int v) {
			return new safeInt (v);
		}
	}
}

/*
 * Returns the index of the first tile at or after start with the given face, or -1; a negative
 * start reads from 0.
 */
namespace DradeRia {
	public static class MjStatic {
		public static int FindIndexOfFace (MjTile[] tiles, int face, int start) {
			if (tiles == null || face < 0) { return -1; }
			for (int i = start < 0 ? 0 : start; i < tiles.Length; i++) {
				if (tiles[i] != 0 && tiles[i].face == face) { return i; }
			}
			return -1;
		}
	}
}

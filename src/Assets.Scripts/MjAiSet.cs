/*
 * A hand decomposition as a list of tile groups.
 */
using System.Collections.Generic;

namespace DradeRia {
	public class MjAiSet : List<MjTile[]> {
		public MjAiSet () { }
		public MjAiSet (IEnumerable<MjTile[]> groups) : base (groups) { }
	}
}

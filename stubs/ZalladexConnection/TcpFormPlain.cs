// stand-in for the maker's room server: a form the client sends to its room
using System.Collections.Generic;

namespace ZalladexConnection
{
	public class TcpFormPlain
	{
		public Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string key, string value) { fields[key] = value; }
		public void AddField(string key, int value) { fields[key] = value.ToString(); }

		public string Get(string key) { string v; return fields.TryGetValue(key, out v) ? v : null; }
		public int GetInt(string key) { int n; return int.TryParse(Get(key), out n) ? n : 0; }
	}
}

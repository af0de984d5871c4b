// stand-in for the SimpleJSON library (old API: JSONClass, AsInt ..., plus getKeyAt), written from its callers
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public enum JSONKind { String, Number, Bool, Null }

	public class JSONNode
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// The base indexers return a parentless JSONLazyCreator, so reads through any value can be
		/// chained without null checks; the library's JSONNode returns null here.
		/// </summary>
		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(null, null); } set { } }
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(null, null); } set { } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } set { Assign(value, value == null ? JSONKind.Null : JSONKind.String); } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		protected internal virtual void Assign(string text, JSONKind kind) { }

		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, inv, out v) ? v : 0; }
			set { Assign(value.ToString("R", inv), JSONKind.Number); }
		}
		public virtual float AsFloat { get { return (float)AsDouble; } set { Assign(value.ToString("R", inv), JSONKind.Number); } }
		/// <summary>
		/// This truncates the parsed double, so "2.7" gives 2, where the library's int.TryParse
		/// gives 0.
		/// </summary>
		public virtual int AsInt { get { return (int)AsDouble; } set { Assign(value.ToString(inv), JSONKind.Number); } }
		public virtual bool AsBool
		{
			// Text that is neither true nor false counts as true only when it parses to a non-zero
			// number, so "0" or "yes" read false; the library treats any non-empty text as true.
			get { bool v; if (bool.TryParse(Value, out v)) return v; return AsDouble != 0; }
			set { Assign(value ? "true" : "false", JSONKind.Bool); }
		}

		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }
		public static implicit operator JSONNode(string s) { return new JSONData(s); }

		public static bool operator ==(JSONNode a, object b)
		{
			// In the library, only a JSONLazyCreator equals null. Here a JSONData of kind Null
			// also equals null, and a JSONData equals a string with the same text.
			if (b == null) return ReferenceEquals(a, null) || a is JSONLazyCreator || (a is JSONData && ((JSONData)a).kind == JSONKind.Null);
			if (b is string && !ReferenceEquals(a, null) && a is JSONData) return a.Value == (string)b;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		public virtual void Write(StringBuilder sb) { sb.Append("null"); }

		protected static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}

		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			JSONNode n = ParseValue(aJSON, ref i);
			Skip(aJSON, ref i);
			if (i < aJSON.Length) throw new System.FormatException("JSON: trailing text at " + i);
			return n;
		}

		static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static JSONNode ParseValue(string s, ref int i)
		{
			Skip(s, ref i);
			if (i >= s.Length) throw new System.FormatException("JSON: unexpected end");
			char c = s[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++; Skip(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					Skip(s, ref i);
					string key = ParseString(s, ref i);
					Skip(s, ref i);
					Expect(s, ref i, ':');
					obj.Add(key, ParseValue(s, ref i));
					Skip(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++; Skip(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add(ParseValue(s, ref i));
					Skip(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref i));
			int start = i;
			while (i < s.Length && ",:]} \t\r\n".IndexOf(s[i]) < 0) i++;
			string word = s.Substring(start, i - start);
			if (word == "null") return new JSONData((string)null);
			if (word == "true" || word == "false") return new JSONData(word, JSONKind.Bool);
			double d;
			if (!double.TryParse(word, NumberStyles.Float, inv, out d)) throw new System.FormatException("JSON: bad value '" + word + "' at " + start);
			return new JSONData(word, JSONKind.Number);
		}

		static void Expect(string s, ref int i, char c)
		{
			if (i >= s.Length || s[i] != c) throw new System.FormatException("JSON: '" + c + "' expected at " + i);
			i++;
		}

		static string ParseString(string s, ref int i)
		{
			Expect(s, ref i, '"');
			StringBuilder sb = new StringBuilder();
			while (i < s.Length && s[i] != '"')
			{
				char c = s[i++];
				if (c != '\\') { sb.Append(c); continue; }
				c = s[i++];
				switch (c)
				{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
				default: sb.Append(c); break;
				}
			}
			Expect(s, ref i, '"');
			return sb.ToString();
		}
	}

	// a value: string, number, bool or null (numbers and bools are kept as their text)
	public class JSONData : JSONNode
	{
		string value;
		public JSONKind kind;

		public JSONData(string aData) { value = aData; kind = aData == null ? JSONKind.Null : JSONKind.String; }
		public JSONData(string aText, JSONKind aKind) { value = aText; kind = aKind; }
		public JSONData(int aData) { AsInt = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(bool aData) { AsBool = aData; }

		public override string Value { get { return value; } set { base.Value = value; } }
		protected internal override void Assign(string text, JSONKind k) { value = text; kind = k; }

		public override void Write(StringBuilder sb)
		{
			// Numbers and bools are written bare, while the library's JSONData quotes every value.
			if (kind == JSONKind.String) Quote(sb, value);
			else sb.Append(kind == JSONKind.Null ? "null" : value);
		}
	}

	// an object: ordered keys
	public class JSONClass : JSONNode
	{
		List<string> keys = new List<string>();
		Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

		public JSONClass() { }

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return aKey != null && dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return (aIndex >= 0 && aIndex < keys.Count) ? dict[keys[aIndex]] : new JSONLazyCreator(null, null); }
			set { if (aIndex >= 0 && aIndex < keys.Count) dict[keys[aIndex]] = value; }
		}
		public override int Count { get { return keys.Count; } }
		public string getKeyAt(int index) { return keys[index]; }
		public override string Value { get { return ToString(); } set { } }

		public override void Add(string aKey, JSONNode aItem)
		{
			// A null key becomes the current count, for example "0" for the first item. The
			// library makes a fresh GUID key instead, and treats an empty key the same way.
			if (aKey == null) aKey = keys.Count.ToString();
			if (ReferenceEquals(aItem, null)) aItem = new JSONData((string)null);
			if (!dict.ContainsKey(aKey)) keys.Add(aKey);
			dict[aKey] = aItem;
		}

		public override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, keys[i]);
				sb.Append(':');
				dict[keys[i]].Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return (aIndex >= 0 && aIndex < list.Count) ? list[aIndex] : new JSONLazyCreator(this, null); }
			set { if (aIndex >= 0 && aIndex < list.Count) list[aIndex] = value; else Add(value); }
		}
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, null); } set { Add(value); } }
		public override int Count { get { return list.Count; } }
		public override string Value { get { return ToString(); } set { } }
		public override void Add(string aKey, JSONNode aItem) { list.Add(aItem ?? new JSONData((string)null)); }

		public override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	// what a missing key or index yields: equals null, reads as empty / 0, and adds itself to its parent when assigned
	public class JSONLazyCreator : JSONNode
	{
		JSONNode parent;
		string key;
		JSONNode made;

		public JSONLazyCreator(JSONNode aParent, string aKey) { parent = aParent; key = aKey; }

		T Make<T>(T node) where T : JSONNode
		{
			made = node;
			if (!ReferenceEquals(parent, null))
			{
				if (key == null) parent.Add(node); else parent[key] = node;
			}
			return node;
		}

		public override JSONNode this[string aKey]
		{
			get { return !ReferenceEquals(made, null) ? made[aKey] : new JSONLazyCreator(this, aKey); }
			set { (!ReferenceEquals(made, null) ? made : Make(new JSONClass()))[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { return !ReferenceEquals(made, null) ? made[aIndex] : new JSONLazyCreator(this, null); }
			set { (!ReferenceEquals(made, null) ? made : Make(new JSONArray()))[aIndex] = value; }
		}
		public override int Count { get { return ReferenceEquals(made, null) ? 0 : made.Count; } }
		public override string Value { get { return ReferenceEquals(made, null) ? "" : made.Value; } set { base.Value = value; } }
		public override void Add(string aKey, JSONNode aItem)
		{
			if (ReferenceEquals(made, null)) Make(aKey == null ? (JSONNode)new JSONArray() : new JSONClass());
			made.Add(aKey, aItem);
		}
		protected internal override void Assign(string text, JSONKind kind)
		{
			if (ReferenceEquals(made, null)) Make(new JSONData(text, kind));
			else made.Assign(text, kind);
		}
		public override void Write(StringBuilder sb) { if (ReferenceEquals(made, null)) sb.Append("null"); else made.Write(sb); }
	}
}

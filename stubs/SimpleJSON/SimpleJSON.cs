// Stands in for SimpleJSON: JSON nodes that keep their values as text, parsed and written as the game uses them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		static readonly CultureInfo IC = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string key] { get { return new JSONLazy(this, key, 0); } set { } }
		public virtual JSONNode this[int i] { get { return new JSONLazy(this, null, i); } set { } }
		public virtual int Count { get { return 0; } }
		/// <summary>
		/// A JSONClass or JSONArray gives its own JSON text as Value here, where SimpleJSON's
		/// containers give an empty string.
		/// </summary>
		public virtual string Value { get { return this is JSONLazy ? null : ToString(); } set { Put(value, true); } }
		internal virtual void Put(string v, bool quoted) { }

		public int AsInt
		{
			get { int r; return int.TryParse(Value, NumberStyles.Integer, IC, out r) ? r : (int)AsFloat; }
			set { Put(value.ToString(IC), false); }
		}
		public float AsFloat
		{
			get { float r; return float.TryParse(Value, NumberStyles.Float, IC, out r) ? r : 0f; }
			set { Put(float.IsFinite(value) ? value.ToString(IC) : "0", false); }
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s, true); }
		public static implicit operator string(JSONNode n) { return (object)n == null ? null : n.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null) return (object)a == null || a is JSONLazy || a is JSONData && a.Value == null;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal virtual void Write(StringBuilder sb) { }
		internal static JSONNode Fix(JSONNode n) { return (object)n == null || n is JSONLazy ? new JSONData(null, false) : n; }
		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s ?? "")
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
				}
			sb.Append('"');
		}

		public static JSONNode Parse(string s)
		{
			int p = 0;
			JSONNode n = Read(s, ref p);
			Ws(s, ref p);
			if (p < s.Length) throw Bad(p);
			return n;
		}
		static Exception Bad(int p) { return new FormatException("JSON parse error at " + p); }
		static void Ws(string s, ref int p) { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }
		static JSONNode Read(string s, ref int p)
		{
			Ws(s, ref p);
			if (p >= s.Length) throw Bad(p);
			char c = s[p];
			if (c == '"') return new JSONData(Str(s, ref p), true);
			if (c == '{' || c == '[')
			{
				JSONNode n = c == '{' ? new JSONClass() : new JSONArray();
				char end = c == '{' ? '}' : ']';
				p++;
				Ws(s, ref p);
				if (p < s.Length && s[p] == end) { p++; return n; }
				while (true)
				{
					if (c == '{')
					{
						Ws(s, ref p);
						string k = Str(s, ref p);
						Ws(s, ref p);
						if (p >= s.Length || s[p++] != ':') throw Bad(p);
						n[k] = Read(s, ref p);
					}
					else n[n.Count] = Read(s, ref p);
					Ws(s, ref p);
					if (p >= s.Length) throw Bad(p);
					char d = s[p++];
					if (d == end) return n;
					if (d != ',') throw Bad(p);
				}
			}
			int b = p;
			while (p < s.Length && ",:]}\"{[".IndexOf(s[p]) < 0 && !char.IsWhiteSpace(s[p])) p++;
			string t = s.Substring(b, p - b);
			double x;
			// A bare token that is not true, false, null or a number throws FormatException here,
			// where SimpleJSON's parser keeps such a token as a string value.
			if (t != "true" && t != "false" && t != "null" && !double.TryParse(t, NumberStyles.Float, IC, out x)) throw Bad(b);
			return new JSONData(t == "null" ? null : t, false);
		}
		static string Str(string s, ref int p)
		{
			if (p >= s.Length || s[p] != '"') throw Bad(p);
			var sb = new StringBuilder();
			for (p++; p < s.Length; p++)
			{
				char c = s[p];
				if (c == '"') { p++; return sb.ToString(); }
				if (c == '\\' && ++p < s.Length)
				{
					c = s[p];
					switch (c)
					{
						case 'n': c = '\n'; break;
						case 'r': c = '\r'; break;
						case 't': c = '\t'; break;
						case 'b': c = '\b'; break;
						case 'f': c = '\f'; break;
						case 'u':
							if (p + 4 >= s.Length) throw Bad(p);
							c = (char)int.Parse(s.Substring(p + 1, 4), NumberStyles.HexNumber);
							p += 4;
							break;
					}
				}
				sb.Append(c);
			}
			throw Bad(p);
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string s) { return JSONNode.Parse(s); }
	}

	class JSONData : JSONNode
	{
		string v;
		bool q;
		public JSONData(string v, bool quoted) { this.v = v; q = quoted; }
		public override string Value { get { return v; } }
		internal override void Put(string s, bool quoted) { v = s; q = quoted; }
		internal override void Write(StringBuilder sb)
		{
			if (v == null) sb.Append("null");
			else if (q) Quote(sb, v);
			else sb.Append(v);
		}
	}

	class JSONLazy : JSONNode
	{
		JSONNode p;
		string k;
		int i;
		public JSONLazy(JSONNode p, string k, int i) { this.p = p; this.k = k; this.i = i; }
		JSONNode Make(JSONNode n)
		{
			if (k != null) p[k] = n; else p[i] = n;
			return n;
		}
		public override JSONNode this[string key] { set { Make(new JSONClass())[key] = value; } }
		public override JSONNode this[int j] { set { Make(new JSONArray())[j] = value; } }
		internal override void Put(string v, bool quoted) { Make(new JSONData(v, quoted)); }
	}

	public class JSONClass : JSONNode
	{
		List<string> keys = new List<string>();
		List<JSONNode> vals = new List<JSONNode>();
		public override JSONNode this[string k]
		{
			get { int i = keys.IndexOf(k); return i < 0 ? base[k] : vals[i]; }
			set
			{
				int i = keys.IndexOf(k);
				if (i < 0) { keys.Add(k); vals.Add(Fix(value)); }
				else vals[i] = Fix(value);
			}
		}
		public override JSONNode this[int i]
		{
			get { return i >= 0 && i < vals.Count ? vals[i] : base[i]; }
			set { if (i >= 0 && i < vals.Count) vals[i] = Fix(value); else this[i.ToString()] = value; }
		}
		public override int Count { get { return vals.Count; } }
		public string getKeyAt(int i) { return keys[i]; }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < vals.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, keys[i]);
				sb.Append(':');
				vals[i].Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> list = new List<JSONNode>();
		public override JSONNode this[int i]
		{
			get { return i >= 0 && i < list.Count ? list[i] : base[i]; }
			set { if (i >= 0 && i < list.Count) list[i] = Fix(value); else list.Add(Fix(value)); }
		}
		public override int Count { get { return list.Count; } }
		internal override void Write(StringBuilder sb)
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
}

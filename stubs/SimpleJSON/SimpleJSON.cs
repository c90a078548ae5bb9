// Stand-in for the SimpleJSON library: a lenient JSON reader (trailing commas, quoted numbers) with the
// node members the scripts use. A missing key gives a node that equals null and reads as a null string.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// Reads JSON text recursively from one shared index into nodes that each hold an object map,
	/// an array list or a scalar string, with the literal null kept as no value. Scalars convert to
	/// numbers in the invariant culture and give 0 when they do not parse. A missing key or an
	/// out-of-range index gives a fresh empty node rather than failing.
	/// </summary>
	public class JSONNode
	{
		Dictionary<string, JSONNode> obj;
		List<JSONNode> arr;
		string value;

		public JSONNode this[string key]
		{
			get { JSONNode n; return obj != null && obj.TryGetValue(key, out n) ? n : new JSONNode(); }
		}

		public JSONNode this[int index]
		{
			get { return arr != null && index >= 0 && index < arr.Count ? arr[index] : new JSONNode(); }
		}

		public int Count { get { return obj != null ? obj.Count : arr != null ? arr.Count : 0; } }

		public IEnumerable<string> Keys { get { return obj != null ? obj.Keys : new string[0]; } }

		public int AsInt { get { return (int)AsDouble; } }

		public float AsFloat { get { return (float)AsDouble; } }

		public bool AsBool { get { bool b; return bool.TryParse(value, out b) ? b : AsDouble != 0; } }

		double AsDouble
		{
			get { double d; return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
		}

		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.value;
		}

		/// <summary>A missing key or a JSON null equals null.</summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null) return (object)a == null || (a.obj == null && a.arr == null && a.value == null);
			return (object)a == b;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal static JSONNode Read(string s, ref int i)
		{
			JSONNode node = new JSONNode();
			Skip(s, ref i);
			char c = s[i];
			if (c == '{' || c == '[')
			{
				if (c == '{') node.obj = new Dictionary<string, JSONNode>(); else node.arr = new List<JSONNode>();
				char end = c == '{' ? '}' : ']';
				i++;
				while (true)
				{
					Skip(s, ref i);
					if (s[i] == end) { i++; return node; }
					if (node.obj != null)
					{
						string key = Read(s, ref i).value;
						Skip(s, ref i);
						i++; // ':'
						node.obj[key] = Read(s, ref i);
					}
					else node.arr.Add(Read(s, ref i));
					Skip(s, ref i);
					if (s[i] == ',') i++;
				}
			}
			if (c == '"')
			{
				StringBuilder sb = new StringBuilder();
				for (i++; s[i] != '"'; i++)
				{
					if (s[i] != '\\') { sb.Append(s[i]); continue; }
					char e = s[++i];
					switch (e)
					{
						case 'n': sb.Append('\n'); break;
						case 't': sb.Append('\t'); break;
						case 'r': sb.Append('\r'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u': sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; break;
						default: sb.Append(e); break;
					}
				}
				i++;
				node.value = sb.ToString();
				return node;
			}
			int start = i;
			while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
			string literal = s.Substring(start, i - start);
			node.value = literal == "null" ? null : literal;
			return node;
		}

		static void Skip(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			int i = 0;
			return JSONNode.Read(text, ref i);
		}
	}
}

// Stand-in for the SimpleJSON library: a small JSON tree with a parser and a writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public enum JSONNodeType
	{
		Array,
		Object,
		String,
		Number,
		NullValue,
		Boolean
	}

	public abstract class JSONNode : IEnumerable
	{
		public abstract JSONNodeType Tag { get; }

		public virtual JSONNode this[int index]
		{
			// On a node that is neither an array nor an object, this stub returns a new JSONNull
			// for both indexers, whereas SimpleJSON's base node returns null.
			get { return new JSONNull(); }
			set { }
		}

		public virtual JSONNode this[string key]
		{
			get { return new JSONNull(); }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public bool IsArray { get { return Tag == JSONNodeType.Array; } }
		public bool IsObject { get { return Tag == JSONNodeType.Object; } }
		public bool IsString { get { return Tag == JSONNodeType.String; } }
		public bool IsNumber { get { return Tag == JSONNodeType.Number; } }
		public bool IsBoolean { get { return Tag == JSONNodeType.Boolean; } }
		public bool IsNull { get { return Tag == JSONNodeType.NullValue; } }

		public virtual IEnumerable<JSONNode> Children
		{
			get { yield break; }
		}

		public virtual IEnumerable<string> Keys
		{
			get { yield break; }
		}

		public virtual void Add(string key, JSONNode item)
		{
		}

		public void Add(JSONNode item)
		{
			Add(null, item);
		}

		public virtual JSONNode Remove(string key)
		{
			return null;
		}

		public virtual bool HasKey(string key)
		{
			return false;
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public int AsInt
		{
			get { return (int)AsDouble; }
			set { AsDouble = value; }
		}

		public long AsLong
		{
			get
			{
				long v;
				return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)AsDouble;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public float AsFloat
		{
			get { return (float)AsDouble; }
			set { AsDouble = value; }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
			}
			set { Value = value ? "true" : "false"; }
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONObject AsObject
		{
			get { return this as JSONObject; }
		}

		public IEnumerator GetEnumerator()
		{
			return Children.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal abstract void Write(StringBuilder sb);

		public static implicit operator JSONNode(string s)
		{
			return s == null ? (JSONNode)new JSONNull() : new JSONString(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return d is null || d is JSONNull ? null : d.Value;
		}

		public static implicit operator JSONNode(double n)
		{
			return new JSONNumber(n);
		}

		public static implicit operator double(JSONNode d)
		{
			return d == null ? 0 : d.AsDouble;
		}

		public static implicit operator JSONNode(float n)
		{
			return new JSONNumber(n);
		}

		public static implicit operator float(JSONNode d)
		{
			return d == null ? 0 : d.AsFloat;
		}

		public static implicit operator JSONNode(int n)
		{
			return new JSONNumber(n);
		}

		public static implicit operator int(JSONNode d)
		{
			return d == null ? 0 : d.AsInt;
		}

		public static implicit operator JSONNode(long n)
		{
			return new JSONNumber(n);
		}

		public static implicit operator long(JSONNode d)
		{
			return d == null ? 0 : d.AsLong;
		}

		public static implicit operator JSONNode(bool b)
		{
			return new JSONBool(b);
		}

		public static implicit operator bool(JSONNode d)
		{
			return d != null && d.AsBool;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			return (a is null || a is JSONNull) && (b is null || b is JSONNull);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static JSONNode Parse(string json)
		{
			return JSONParser.Parse(json);
		}

		internal static void WriteString(StringBuilder sb, string s)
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
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> _list = new List<JSONNode>();

		public override JSONNodeType Tag
		{
			get { return JSONNodeType.Array; }
		}

		public override JSONNode this[int index]
		{
			// An index out of range gives a detached JSONNull, so a write through it is lost.
			// SimpleJSON instead returns a lazy placeholder that appends to the array on first
			// write.
			get { return index >= 0 && index < _list.Count ? _list[index] : new JSONNull(); }
			set
			{
				if (index < 0 || index >= _list.Count)
				{
					_list.Add(value ?? new JSONNull());
				}
				else
				{
					_list[index] = value ?? new JSONNull();
				}
			}
		}

		public override JSONNode this[string key]
		{
			get { return new JSONNull(); }
			set { _list.Add(value ?? new JSONNull()); }
		}

		public override int Count
		{
			get { return _list.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get { return _list; }
		}

		public override void Add(string key, JSONNode item)
		{
			_list.Add(item ?? new JSONNull());
		}

		public JSONNode Remove(int index)
		{
			if (index < 0 || index >= _list.Count)
			{
				return null;
			}
			JSONNode removed = _list[index];
			_list.RemoveAt(index);
			return removed;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				_list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONObject : JSONNode
	{
		private List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNodeType Tag
		{
			get { return JSONNodeType.Object; }
		}

		private int IndexOf(string key)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				if (_items[i].Key == key)
				{
					return i;
				}
			}
			return -1;
		}

		public override JSONNode this[string key]
		{
			get
			{
				int i = IndexOf(key);
				// A missing key gives a new JSONNull that belongs to no object, so a chained write
				// such as obj["a"]["b"] = 1 is dropped. SimpleJSON returns a lazy placeholder here
				// that adds "a" to obj on the first write.
				return i < 0 ? new JSONNull() : _items[i].Value;
			}
			set { Add(key, value); }
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < _items.Count ? _items[index].Value : new JSONNull(); }
			set
			{
				if (index >= 0 && index < _items.Count)
				{
					_items[index] = new KeyValuePair<string, JSONNode>(_items[index].Key, value ?? new JSONNull());
				}
			}
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> item in _items)
				{
					yield return item.Value;
				}
			}
		}

		public override IEnumerable<string> Keys
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> item in _items)
				{
					yield return item.Key;
				}
			}
		}

		public override bool HasKey(string key)
		{
			return IndexOf(key) >= 0;
		}

		public override void Add(string key, JSONNode item)
		{
			if (key == null)
			{
				key = Guid.NewGuid().ToString();
			}
			item = item ?? new JSONNull();
			int i = IndexOf(key);
			if (i < 0)
			{
				_items.Add(new KeyValuePair<string, JSONNode>(key, item));
			}
			else
			{
				_items[i] = new KeyValuePair<string, JSONNode>(key, item);
			}
		}

		public override JSONNode Remove(string key)
		{
			int i = IndexOf(key);
			if (i < 0)
			{
				return null;
			}
			JSONNode removed = _items[i].Value;
			_items.RemoveAt(i);
			return removed;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _items.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				WriteString(sb, _items[i].Key);
				sb.Append(':');
				_items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONString : JSONNode
	{
		private string _data;

		public JSONString(string data)
		{
			_data = data ?? string.Empty;
		}

		public override JSONNodeType Tag
		{
			get { return JSONNodeType.String; }
		}

		public override string Value
		{
			get { return _data; }
			set { _data = value ?? string.Empty; }
		}

		internal override void Write(StringBuilder sb)
		{
			WriteString(sb, _data);
		}
	}

	public class JSONNumber : JSONNode
	{
		private double _data;

		public JSONNumber(double data)
		{
			_data = data;
		}

		public override JSONNodeType Tag
		{
			get { return JSONNodeType.Number; }
		}

		public override string Value
		{
			get { return _data.ToString("R", CultureInfo.InvariantCulture); }
			// If the text does not parse, TryParse sets _data to 0 here. SimpleJSON keeps the old
			// number in that case.
			set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _data); }
		}

		public override double AsDouble
		{
			get { return _data; }
			set { _data = value; }
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Value);
		}
	}

	public class JSONBool : JSONNode
	{
		private bool _data;

		public JSONBool(bool data)
		{
			_data = data;
		}

		public override JSONNodeType Tag
		{
			get { return JSONNodeType.Boolean; }
		}

		public override string Value
		{
			get { return _data ? "true" : "false"; }
			// If the text is not "true" or "false", TryParse sets _data to false here. SimpleJSON
			// keeps the old value in that case.
			set { bool.TryParse(value, out _data); }
		}

		public override bool AsBool
		{
			get { return _data; }
			set { _data = value; }
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Value);
		}
	}

	public class JSONNull : JSONNode
	{
		public override JSONNodeType Tag
		{
			get { return JSONNodeType.NullValue; }
		}

		public override string Value
		{
			get { return string.Empty; }
			set { }
		}

		public override bool AsBool
		{
			get { return false; }
			set { }
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append("null");
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string json)
		{
			return JSONParser.Parse(json);
		}
	}

	internal class JSONParser
	{
		private string _text;
		private int _pos;

		public static JSONNode Parse(string json)
		{
			if (json == null)
			{
				return null;
			}
			JSONParser parser = new JSONParser();
			parser._text = json;
			parser.SkipSpace();
			if (parser._pos >= json.Length)
			{
				return null;
			}
			JSONNode node = parser.ReadValue();
			parser.SkipSpace();
			if (parser._pos < json.Length)
			{
				throw parser.Error("unexpected text after the value");
			}
			return node;
		}

		private Exception Error(string what)
		{
			return new FormatException("JSON parse error at " + _pos + ": " + what);
		}

		private void SkipSpace()
		{
			while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
			{
				_pos++;
			}
		}

		private char Peek()
		{
			SkipSpace();
			if (_pos >= _text.Length)
			{
				throw Error("unexpected end");
			}
			return _text[_pos];
		}

		private void Expect(char c)
		{
			if (Peek() != c)
			{
				throw Error("expected '" + c + "'");
			}
			_pos++;
		}

		private JSONNode ReadValue()
		{
			char c = Peek();
			if (c == '{')
			{
				JSONObject obj = new JSONObject();
				_pos++;
				if (Peek() == '}')
				{
					_pos++;
					return obj;
				}
				while (true)
				{
					string key = ReadString();
					Expect(':');
					obj.Add(key, ReadValue());
					char next = Peek();
					_pos++;
					if (next == '}')
					{
						return obj;
					}
					if (next != ',')
					{
						throw Error("expected ',' or '}'");
					}
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				_pos++;
				if (Peek() == ']')
				{
					_pos++;
					return arr;
				}
				while (true)
				{
					arr.Add(ReadValue());
					char next = Peek();
					_pos++;
					if (next == ']')
					{
						return arr;
					}
					if (next != ',')
					{
						throw Error("expected ',' or ']'");
					}
				}
			}
			if (c == '"')
			{
				return new JSONString(ReadString());
			}
			int start = _pos;
			while (_pos < _text.Length && ",:]} \t\r\n".IndexOf(_text[_pos]) < 0)
			{
				_pos++;
			}
			string word = _text.Substring(start, _pos - start);
			switch (word)
			{
				case "true": return new JSONBool(true);
				case "false": return new JSONBool(false);
				case "null": return new JSONNull();
			}
			double number;
			if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return new JSONNumber(number);
			}
			// This throws on a bare word that is not true, false, null or a number, where
			// SimpleJSON keeps such an unquoted word as a string node.
			throw Error("bad value '" + word + "'");
		}

		private string ReadString()
		{
			Expect('"');
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (_pos >= _text.Length)
				{
					throw Error("unterminated string");
				}
				char c = _text[_pos++];
				if (c == '"')
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (_pos >= _text.Length)
				{
					throw Error("unterminated string");
				}
				char e = _text[_pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (_pos + 4 > _text.Length)
						{
							throw Error("bad escape");
						}
						sb.Append((char)int.Parse(_text.Substring(_pos, 4), NumberStyles.HexNumber));
						_pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}

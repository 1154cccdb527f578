// Stand-in for the JSONObject library bundled with Soomla: a JSON value with fields, read and written as text.
using SimpleJSON;

public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	private JSONNode _node;

	public JSONObject(string json)
	{
		_node = JSONNode.Parse(json) ?? new JSONNull();
	}

	private JSONObject(JSONNode node)
	{
		_node = node ?? new JSONNull();
	}

	public Type type
	{
		get
		{
			switch (_node.Tag)
			{
				case JSONNodeType.String: return Type.STRING;
				case JSONNodeType.Number: return Type.NUMBER;
				case JSONNodeType.Object: return Type.OBJECT;
				case JSONNodeType.Array: return Type.ARRAY;
				case JSONNodeType.Boolean: return Type.BOOL;
				// Any other SimpleJSON tag reads as NULL; unlike the library's enum, this Type has
				// no BAKED member.
				default: return Type.NULL;
			}
		}
	}

	public string str
	{
		get { return _node.Value; }
	}

	public bool HasField(string name)
	{
		return _node.HasKey(name);
	}

	public JSONObject this[string name]
	{
		get { return _node.HasKey(name) ? new JSONObject(_node[name]) : null; }
		set { _node[name] = value == null ? new JSONNull() : value._node; }
	}

	public override string ToString()
	{
		return _node.ToString();
	}
}

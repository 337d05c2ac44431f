/******************************************************************************
 * Replacement (not the original library) for JSONObject, the outside Unity
 * JSON class the game's server saves use. Only the members GameController
 * and ServerRecorder call: an object or array built with AddField / Add and
 * written by ToString, or a text parsed into type, keys, list, str and n.
 * Parsing and writing go through System.Text.Json; numbers are written
 * culture-invariant.
 *****************************************************************************/
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool b;

	public JSONObject(Type t)
	{
		type = t;
		if(t == Type.OBJECT || t == Type.ARRAY) list = new List<JSONObject>();
		if(t == Type.OBJECT) keys = new List<string>();
	}

	// Parses the text; a text that is not JSON gives a NULL object. The depth and
	// strictness arguments of the original are accepted and not needed here.
	public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
	{
		try
		{
			using(JsonDocument document = JsonDocument.Parse(text ?? ""))
			{
				Read(document.RootElement);
			}
		}
		catch(JsonException)
		{
			type = Type.NULL;
		}
	}

	private JSONObject(JsonElement element)
	{
		Read(element);
	}

	private void Read(JsonElement element)
	{
		switch(element.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach(JsonProperty property in element.EnumerateObject())
				{
					keys.Add(property.Name);
					list.Add(new JSONObject(property.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach(JsonElement child in element.EnumerateArray()) list.Add(new JSONObject(child));
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = element.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = element.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = element.GetBoolean();
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public int Count { get { return list != null ? list.Count : 0; } }

	public JSONObject this[int index] { get { return list[index]; } }

	public void AddField(string name, int value)
	{
		JSONObject number = new JSONObject(Type.NUMBER);
		number.n = value;
		AddField(name, number);
	}

	public void AddField(string name, JSONObject value)
	{
		if(type != Type.OBJECT)
		{
			type = Type.OBJECT;
			list = list ?? new List<JSONObject>();
			keys = keys ?? new List<string>();
		}
		keys.Add(name);
		list.Add(value);
	}

	public void Add(int value)
	{
		JSONObject number = new JSONObject(Type.NUMBER);
		number.n = value;
		if(type != Type.ARRAY && type != Type.OBJECT)
		{
			type = Type.ARRAY;
			list = new List<JSONObject>();
		}
		list.Add(number);
	}

	public override string ToString()
	{
		using(MemoryStream stream = new MemoryStream())
		{
			using(Utf8JsonWriter writer = new Utf8JsonWriter(stream))
			{
				Write(writer);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private void Write(Utf8JsonWriter writer)
	{
		switch(type)
		{
			case Type.OBJECT:
				writer.WriteStartObject();
				for(int i = 0; i < list.Count; i++)
				{
					writer.WritePropertyName(keys[i]);
					list[i].Write(writer);
				}
				writer.WriteEndObject();
				break;
			case Type.ARRAY:
				writer.WriteStartArray();
				foreach(JSONObject child in list) child.Write(writer);
				writer.WriteEndArray();
				break;
			case Type.STRING:
				writer.WriteStringValue(str);
				break;
			case Type.NUMBER:
				writer.WriteRawValue(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				writer.WriteBooleanValue(b);
				break;
			default:
				writer.WriteNullValue();
				break;
		}
	}
}

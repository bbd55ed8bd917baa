// Stand-in for Unity's JsonUtility: reads JSON into an object's fields and writes an object's fields as JSON (System.Text.Json with fields included).
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_options); }
	}
}

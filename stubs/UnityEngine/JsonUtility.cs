// Stand-in for Unity's JsonUtility: reads JSON into an object's fields (System.Text.Json with fields included).
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
	}
}

using UnityEngine;

namespace lemon
{
	public static class GameObjectUtils
	{
		/// <summary>
		/// A new game object holding one new T, named after T unless a name is given.
		/// </summary>
		public static T GenerateObjectWithComponent<T>(string name = null) where T : Component
		{
			GameObject go = new GameObject(name ?? typeof(T).Name);
			return go.AddComponent<T>();
		}
	}
}

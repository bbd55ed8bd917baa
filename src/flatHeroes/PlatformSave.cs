using System;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// One platform of a level: its centre, the side it faces (up) and its length.
	/// </summary>
	[Serializable]
	public class PlatformSave
	{
		public Vector3 position;
		public Vector3 upVector = Vector3.up;
		public float length = 1f;
	}
}

namespace lemon
{
	/// <summary>
	/// Small conversions between bools, signs and directions.
	/// </summary>
	public static class Utils
	{
		public static int BoolToInt(bool value) { return value ? 1 : 0; }
		public static float BoolToFloat(bool value) { return value ? 1f : 0f; }
		public static bool IntToBool(int value) { return value != 0; }

		/// <summary>
		/// true gives 1, false gives -1.
		/// </summary>
		public static int BoolToSign(bool value) { return value ? 1 : -1; }
		public static float BoolToSignf(bool value) { return value ? 1f : -1f; }

		/// <summary>
		/// Zero counts as positive.
		/// </summary>
		public static int FloatToSign(float value) { return value >= 0f ? 1 : -1; }

		public static int SideToSign(Horizontal side) { return side == Horizontal.Right ? 1 : -1; }
		/// <summary>
		/// Top gives -1: ScenarioArea's corner for (Top, Left) is the arena's bottom left one, where its callers lay platforms from.
		/// </summary>
		public static int VerticalToSign(Vertical vertical) { return vertical == Vertical.Top ? -1 : 1; }

		public static Direction OppositeDirection(Direction direction)
		{
			switch (direction)
			{
				case Direction.North: return Direction.South;
				case Direction.South: return Direction.North;
				case Direction.West: return Direction.East;
				case Direction.East: return Direction.West;
				default: return direction;
			}
		}

		public static UnityEngine.Vector3 DirectionToVector3(Direction direction)
		{
			switch (direction)
			{
				case Direction.North: return UnityEngine.Vector3.up;
				case Direction.South: return UnityEngine.Vector3.down;
				case Direction.West: return UnityEngine.Vector3.left;
				case Direction.East: return UnityEngine.Vector3.right;
				default: return UnityEngine.Vector3.zero;
			}
		}

		/// <summary>
		/// A hash of the text that is the same on every run and machine, in 0..modulo-1.
		/// </summary>
		public static int NumericHash(string text, int modulo)
		{
			ulong hash = 14695981039346656037UL;
			for (int i = 0; i < text.Length; ++i)
			{
				hash ^= text[i];
				hash *= 1099511628211UL;
			}
			return (int)(hash % (ulong)modulo);
		}
	}
}

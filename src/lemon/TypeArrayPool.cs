using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Reuses arrays by exact length, so per-frame mesh buffers don't make garbage. GetArray
	/// hands out a cleared array; ReturnArray gives it back for a later GetArray of that length.
	/// </summary>
	public class TypeArrayPool<T>
	{
		public static readonly TypeArrayPool<T> instance = new TypeArrayPool<T>();

		private Dictionary<int, Stack<T[]>> m_free = new Dictionary<int, Stack<T[]>>();

		public T[] GetArray(int length)
		{
			Stack<T[]> stack;
			if (m_free.TryGetValue(length, out stack) && stack.Count > 0)
			{
				T[] array = stack.Pop();
				System.Array.Clear(array, 0, length);
				return array;
			}
			return new T[length];
		}

		public void ReturnArray(T[] array)
		{
			if (array == null)
				return;
			Stack<T[]> stack;
			if (!m_free.TryGetValue(array.Length, out stack))
			{
				stack = new Stack<T[]>();
				m_free.Add(array.Length, stack);
			}
			stack.Push(array);
		}
	}
}

using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Picks one of several options with chances proportional to their weights:
	/// WeightedRandomizer.From(weights).TakeOne().
	/// </summary>
	public static class WeightedRandomizer
	{
		public static Picker<T> From<T>(Dictionary<T, int> weights)
		{
			return new Picker<T>(weights);
		}

		public class Picker<T>
		{
			private Dictionary<T, int> m_weights;

			public Picker(Dictionary<T, int> weights)
			{
				m_weights = weights;
			}

			/// <summary>
			/// Options with a weight of zero or less are never taken; with no positive weight the
			/// default of T is returned.
			/// </summary>
			public T TakeOne()
			{
				int total = 0;
				foreach (KeyValuePair<T, int> pair in m_weights)
					total += System.Math.Max(0, pair.Value);
				if (total <= 0)
					return default(T);
				int roll = UnityEngine.Random.Range(0, total);
				foreach (KeyValuePair<T, int> pair in m_weights)
				{
					if (pair.Value <= 0)
						continue;
					if (roll < pair.Value)
						return pair.Key;
					roll -= pair.Value;
				}
				return default(T);
			}
		}
	}
}

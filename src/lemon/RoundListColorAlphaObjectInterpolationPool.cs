namespace lemon
{
	/// <summary>
	/// Alpha fades that start from the object's alpha when they run.
	/// </summary>
	public class RoundListColorAlphaObjectInterpolationPool : RoundListPool<LemonObject.ColorAlphaObjectInterpolation>
	{
		public RoundListColorAlphaObjectInterpolationPool(int size) : base(size, () => new LemonObject.ColorAlphaObjectInterpolation()) { }

		public LemonObject.ColorAlphaObjectInterpolation GetInstance(LemonObject target, float end, float time, Ease style)
		{
			LemonObject.ColorAlphaObjectInterpolation interpolation = Next();
			interpolation.Set(target, end, time, style);
			return interpolation;
		}
	}
}

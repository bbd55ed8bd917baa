using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Pool of the dash speed lines (InstancePoolManager&lt;SpeedLine&gt;.Get()); a line back in the
	/// pool is hidden.
	/// </summary>
	public class SpeedLinePoolManager : InstancePoolManager<SpeedLine>
	{
		protected override void BeforeDeactivate(SpeedLine obj)
		{
			base.BeforeDeactivate(obj);
			obj.ActivateRenderer(false);
		}
	}
}

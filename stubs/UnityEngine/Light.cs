// Stand-in for Unity's Light: colour and intensity kept; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}
}

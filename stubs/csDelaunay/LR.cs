// Stand-in for csDelaunay's LR: names the two ends of an edge.
namespace csDelaunay
{
	public enum LR
	{
		LEFT,
		RIGHT
	}
}

// Stand-in for csDelaunay's Rectf: an axis-aligned rectangle given by its corner and size.
namespace csDelaunay
{
	public class Rectf
	{
		public float x, y, width, height;

		public Rectf(float x, float y, float width, float height)
		{
			this.x = x; this.y = y; this.width = width; this.height = height;
		}
	}
}

/*
 * Contract for anything exposing a readable and writable 2D coordinate as a Vector2.
 */
using UnityEngine;

namespace csDelaunay
{
	public interface ICoord
	{
		Vector2 Coord { get; set; }
	}
}

/*
 * An empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;

namespace flatHeroes
{
	public class PlayerCursor : MonoBehaviour
	{

	}
}

/*
 * MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace flatHeroes
{
	public class SwitchLeaderboards : MonoBehaviour
	{
	}
}

/*
 * Saves game stats every saveTimePeriod seconds of real time, counting from Start and from each
 * save.
 */
using UnityEngine;

namespace flatHeroes 
{
	public class TestSession : MonoBehaviour 
	{
		float lastTimeSaved = 0f;
		public float saveTimePeriod = 1800f;

		void Start () 
		{
			lastTimeSaved = Time.realtimeSinceStartup;			
		}
		
		void Update () 
		{
			if(Time.realtimeSinceStartup > saveTimePeriod + lastTimeSaved) 
			{
				GameStats.SaveStats();
				lastTimeSaved = Time.realtimeSinceStartup;
			}
		}
	}
}

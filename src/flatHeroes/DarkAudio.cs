/*
 * Holds reverb and echo filter references and an on/off flag that SetDarkAudio records; Awake
 * clears the flag.
 */
using UnityEngine;


namespace flatHeroes
{
	public class DarkAudio : MonoBehaviour 
	{
		public AudioReverbFilter reverbFilter;
		public AudioEchoFilter echoFilter;

		private bool m_currentlyActive = false;

		void Awake()
		{
			SetDarkAudio(false);
		}

		public void SetDarkAudio(bool newValue)
		{
			m_currentlyActive = newValue;
		}

	}
}

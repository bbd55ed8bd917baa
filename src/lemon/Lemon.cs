/*
 * Stores itself as the singleton on every Awake and creates build settings and debug tools. When
 * createGamePad is set, it also initializes GamePad and forwards each LateUpdate to it.
 */
using UnityEngine;

namespace lemon {
	public class Lemon : MonoBehaviour {
		
		static Lemon ms_lemon;
		
		public bool createGamePad = true;
	
		
		public static Lemon Get ()
		{
			return ms_lemon;
		}


		void Awake()
		{
			ms_lemon = this;
			Create ();
		}


		void Create()
		{	
			BuildSettings.Create();
			DebugTools.Create ();

			if(createGamePad)
			{
				GamePad.Init();
			}
		}

		// Update is called once per frame
		void Update () {
		
		}

        void LateUpdate()
        {
            if (createGamePad)
            {
                GamePad.LateUpdate();
            }
        }
	}
	
}

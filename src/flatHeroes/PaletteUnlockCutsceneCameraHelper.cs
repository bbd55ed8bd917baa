/*
 * Applies the animation palette's shader values just before the attached camera renders, then
 * restores the game palette's values right after, so only this camera's image uses the animation
 * colors.
 */
using UnityEngine;

namespace flatHeroes
{
	public class PaletteUnlockCutsceneCameraHelper: MonoBehaviour
	{
		//private member items
		private Palette m_gamePalette;
		private Palette m_animationPalette;
		private Camera m_camera;

	    public PaletteUnlockCutsceneCameraHelper()
	    {
	    }
		//--- Unity MonoBehaviour Methods	

		void Awake()
		{
			m_camera = GetComponent<Camera>();
		}
		
		//--- End Unity MonoBehaviour Methods

		//--- Methods
		public void SetPalettes(Palette gamePalette, Palette animationPalette)
		{
			// Call this before the camera first renders, since both render callbacks read these
			// fields.
			m_gamePalette = gamePalette;
			m_animationPalette = animationPalette; 
		}

		void OnPreRender()
		{
			m_animationPalette.SetShaderValues();
		}
		
		void OnEnable()
		{
		}
		
		void OnPostRender()
		{
			m_gamePalette.SetShaderValues();
		}
		
		void OnDisable()
		{

		}
		//--- End Methods
	}
}

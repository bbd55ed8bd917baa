/*
 * Rank marker that is parented to a menu option. On show it slides up from half a unit below its
 * resting point while fading in, and on hide it slides back down and fades out. Init must run
 * before AttachToOption, since it creates the move interpolations that OnAttachToOption retargets.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	public class MenuLevelCompleteRank : MenuMiniRank {
	    public Renderer m_renderer;

		PositionInterpolation m_moveIn;
		PositionInterpolation m_moveOut;

		Vector3 m_movementOffset = Vector3.down * 0.5f;

		public void Init()
		{
			// The base show/hide contents are replaced. Start values are read at run time, so an
			// interrupted show or hide carries on from where it is.
			m_show.Clear();
			m_hide.Clear();
		
			m_moveIn = new PositionInterpolation(this.transform, Vector3.zero, 0.2f, Ease.OutBackLight);
		    m_moveIn.useLocalValues = true;
			m_moveIn.useCurrentValueAsStart = true;
			m_show.Add(m_moveIn);

		    m_moveOut = new PositionInterpolation(this.transform, m_movementOffset, 0.1f, Ease.InCirc);
		    m_moveOut.useLocalValues = true;
			m_moveOut.useCurrentValueAsStart = true;
			m_hide.Add(m_moveOut);

		    float timeShow = 0.2f;
		    Ease easeShow = Ease.OutBack;
		    float timeHide = 0.1f;
		    Ease easeHide = Ease.InCirc;
		    ColorAlphaObjectInterpolation alphaShow = new ColorAlphaObjectInterpolation(this, 1.0f, timeShow, easeShow);
		    alphaShow.useCurrentValueAsStart = true;
            m_show.Add(alphaShow);
            ColorAlphaObjectInterpolation alphaHide = new ColorAlphaObjectInterpolation(this, 0.0f, timeHide, easeHide);
		    alphaHide.useCurrentValueAsStart = true;
            m_hide.Add(alphaHide);

		    // Starts hidden: lowered and fully transparent in the special colour.
		    this.transform.localPosition = m_movementOffset;

		    Color specialColor = StyleManager.Get().GetSpecialColor();
		    color = new Color(specialColor.r, specialColor.g, specialColor.b, 0.0f);



        }

	    protected override void OnAttachToOption(Transform option, Vector3 offset)
	    {
            this.transform.parent = option;
			// Base (0.1,0.25,0) plus offset (0.3,0,0) puts the resting point at (0.4,0.25,0) and
			// the hidden point at (0.4,-0.25,0).
			this.transform.localPosition = m_baseOffset + offset + m_movementOffset;
			m_moveIn.Set(m_baseOffset + offset);
			m_moveOut.Set(m_baseOffset + offset + m_movementOffset);
	    }

	    public override void SetColor(Color color)
	    {
	        base.SetColor(color);

            m_renderer.material.color = color;
	    }
	}
}

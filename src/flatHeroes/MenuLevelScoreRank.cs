/*
 * Score-rank marker built from rounded quads turned into diamonds. Rank 4 gives one large filled
 * diamond; any other rank gives three small diamonds in an arc, with the first scoreRank of them
 * filled and the rest hollow. GenerateObject creates the GameObject and runs the private Init.
 * Init also sets up the same slide-and-fade show and hide as the level-complete marker and starts
 * the marker lowered and transparent. SetColor recolours every quad.
 */
using UnityEngine;
using flatHeroes;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	public class MenuLevelScoreRank : MenuMiniRank {
		lemon.flat.RoundedQuad[] m_quads;

		PositionInterpolation m_moveIn;
		PositionInterpolation m_moveOut;

		Vector3 m_movementOffset = Vector3.down * 0.5f;

		public static MenuLevelScoreRank GenerateObject(int scoreRank)
		{
			GameObject go = new GameObject("MenuLevelCompleteRank");
			
			MenuLevelScoreRank milevelScoreRank = go.AddComponent<MenuLevelScoreRank>();
			milevelScoreRank.Init(scoreRank);
			
			return milevelScoreRank;
		}

		private void Init(int scoreRank)
		{
			// Sets the x of the base offset to 0 instead of 0.1, so this marker sits directly at
			// the text-width offset.
			m_baseOffset = new Vector3(0f, 0.25f, 0f);
			if (scoreRank == 4)
			{
				m_quads = new lemon.flat.RoundedQuad[1];

				RoundedQuad quad = lemon.flat.RoundedQuad.GenerateGameObject();
				quad.numSegmentsPerCorner = 2;
				quad.outWidth = 1.0f;
				quad.outHeight = 1.0f;
				// An inner size of 0 leaves no hole, giving a solid quad.
				quad.inWidth = 0.0f;
				quad.inHeight = 0.0f;
				quad.Init();
			
				quad.transform.parent = this.transform;
				quad.transform.localPosition = Vector3.zero;
				quad.transform.localScale = Vector3.one * 0.18f;
				// An up vector of (1,1) turns the quad 45 degrees about z, so the square shows as
				// a diamond.
				quad.transform.localRotation = Quaternion.LookRotation(Vector3.forward, new Vector3(1.0f, 1.0f));
				quad.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
				quad.name = "levelRankQuad";
				m_quads[0] = quad;
			}
			else
			{
				// Arc points (-1,0), (0,1) and (1,0), scaled by 0.06 below to (-0.06,0), (0,0.06)
				// and (0.06,0).
				float[,] vertexPositions = new float[3,2]{{-1.0f,0.0f},{0.0f,1.0f},{1.0f,0.0f}};

				m_quads = new lemon.flat.RoundedQuad[3];

				for (int i = 0; i < m_quads.Length; ++i)
				{
					RoundedQuad quad = lemon.flat.RoundedQuad.GenerateGameObject();
					quad.numSegmentsPerCorner = 2;
					quad.outWidth = 1.0f;
					quad.outHeight = 1.0f;
					// Quads at index scoreRank and above get a 0.8 hole and show as outlines. Rank
					// 2 fills the first two and hollows the third, rank 0 hollows all three, and
					// rank 3 fills all three.
					if (i >= scoreRank)
					{
						quad.inWidth = 0.8f;
						quad.inHeight = 0.8f;
					}
					else
					{
						quad.inWidth = 0.0f;
						quad.inHeight = 0.0f;
					}
					quad.Init();
					
					quad.transform.parent = this.transform;
					quad.transform.localPosition = new Vector3(vertexPositions[i,0], vertexPositions[i,1],0.0f) * 0.06f;
					quad.transform.localScale = Vector3.one * 0.07f; ;
					quad.transform.localRotation = Quaternion.LookRotation(Vector3.forward, new Vector3(1.0f, 1.0f));
					quad.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
					quad.name = "levelRankQuad";
					m_quads[i] = quad;
				}
			}

			// From here the setup matches MenuLevelCompleteRank.Init. Show moves up to the attach
			// point and fades in, hide drops 0.5 and fades out, and both start from the current
			// values.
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

		    this.transform.localPosition = m_movementOffset;

		    Color specialColor = StyleManager.Get().GetSpecialColor();
		    color = new Color(specialColor.r, specialColor.g, specialColor.b, 0.0f);



        }

	    /// <summary>
	    /// Called from the base AttachToOption; needs Init to have created both interpolations.
	    /// </summary>
	    protected override void OnAttachToOption(Transform option, Vector3 offset)
	    {
            this.transform.parent = option;
			this.transform.localPosition = m_baseOffset + offset + m_movementOffset;
			m_moveIn.Set(m_baseOffset + offset);
			m_moveOut.Set(m_baseOffset + offset + m_movementOffset);
	    }

	    public override void SetColor(Color color)
	    {
	        base.SetColor(color);
            for (int i = 0; i < m_quads.Length; ++i)
            {
                m_quads[i].color = color;
            }
	    }
	}
}

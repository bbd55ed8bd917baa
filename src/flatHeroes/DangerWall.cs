/*
 * Danger wall that adds pulse quads shooting out from the wall when it activates, and a pool of
 * circles that burst where a player is killed while the player's chunks are flung outward. Init
 * creates these child objects first and only then calls base.Init, because the base builds its
 * bundles by calling the GenerateExtra overrides, which read m_quadList. Deactivation switches the
 * quads off at once; hiding drifts them up while fading, then restores them for reuse. Quads and
 * circles share a half-transparent attack color that is refreshed on palette change.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes {
	public class DangerWall : DangerObject {

		/// <summary>
		/// The last quad is animated apart from the others, so this count must stay at least 1.
		/// </summary>
		int m_numQuads = 2;
		float m_moveDistance = 5.0f; 
		float m_moveDuration = 0.9f;
		float m_maxWidth = 1.0f;
		float m_stayDistance = 1.3f;
		float m_stayWidth = 0.3f;
        float m_circleRadius = 0.8f;

		List<Quadrilateral> m_quadList;
		Vector3 m_offset;

        List<Circle> m_circles;
        public override void Init(int colorIndex) {

			// Local start position of every quad: x is half the square of the scenario wall
			// thickness (a thickness of 0.4 gives 0.08), and z is 0.01.
			m_offset = new Vector3(Game.Get().GetScenarioArea().wallThickness * Game.Get().GetScenarioArea().wallThickness * 0.5f, 0.0f, 0.01f );
			m_quadList = new List<Quadrilateral>();
			for ( int i = 0; i < m_numQuads; ++i ) {
				Quadrilateral quad = Quadrilateral.GenerateGameObject();
				quad.name = "dangerWallPulse" + i;
				quad.transform.localScale = Vector3.one;
				quad.transform.parent = transform;
				quad.transform.localPosition = m_offset;
				quad.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
				// Quads start inactive; the activate animation switches both the object and its
				// renderer on.
				quad.gameObject.SetActive(false);
				m_quadList.Add(quad);
			}

            // Generate circle explosion 
            m_circles = new List<Circle>();
            int numCircles = 4; // 2 deadly player, 2 player deceased = 4, do not need more.
            for ( int i = 0; i < numCircles; ++i ) {
                Circle circle = Circle.GenerateGameObject();
                circle.numSegments = 60;
                circle.name = "dangerWall circle";
                circle.transform.ResetLocal();
                circle.transform.localPosition = Vector3.zero;
                circle.space = 0.0f;
                circle.outRadius = 0.0f;
                circle.inRadius = 0.0f;
                // Circles start with zero radii and inactive; an inactive circle counts as free in
                // OnPlayerKilled.
                circle.Init();
                circle.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
                circle.gameObject.SetActive(false );
                m_circles.Add(circle);
            }

            // Colors are set only once both lists exist, since SetupColors walks them.
            SetupColors();
			base.Init(colorIndex);
        }

		protected override Action GenerateExtraActivateAnimation() {
			ActionParallelList result = new ActionParallelList();

			Vector3 up = Vector3.up;
			Vector3 right = Vector3.right;

			// Exponential interpolation.... 
			Vector3 endScale = (Vector3.one + (up) * (-1 + m_maxWidth)) - right * m_moveDistance / 45.0f;
			// Covers all quads but the last. With two quads only index 0 runs: ratio 0.5, so it
			// moves 2.5 units along local -up from m_offset after a 0.2*(1-0.5)=0.1s delay.
			// endScale is about (0.889, 1, 1), from 1-5/45. The scale grows from height 0 to that
			// in 0.2s, then shrinks back to height 0 over 0.9s.
			for ( int i = 0; i < m_quadList.Count - 1; ++i ) {
				float ratio = (i + 1 ) / (float)m_quadList.Count;
				Vector3 pos = -up * m_moveDistance * ratio;
				PositionInterpolation moveInterpolation = new PositionInterpolation(m_quadList[i].transform, m_offset, pos + m_offset, m_moveDuration, Ease.Explosion);
				moveInterpolation.useLocalValues = true;
				ActionList scaleSequence = new ActionList();
				scaleSequence.Add(new ScaleInterpolation( m_quadList[i].transform, Vector3.one - up, endScale, 0.2f, Ease.Explosion));
				scaleSequence.Add(new ScaleInterpolation( m_quadList[i].transform, endScale, endScale - up, m_moveDuration, Ease.Explosion));
				ActionParallelList parallel = new ActionParallelList();
				parallel.Add(new ActivateGameObject(m_quadList[i].gameObject, true));
				parallel.Add(new ActivateRenderer(m_quadList[i].GetComponent<Renderer>(), true));
				parallel.Add(moveInterpolation);
				parallel.Add(scaleSequence);
				result.Add( new DelayedAction(parallel, 0.2f * (1 - ratio)));
			}
			// Last one slight wider
			int lastIndex = m_quadList.Count - 1;
			// The last quad stops at m_stayDistance, 1.3 units out, after a fixed 0.2s delay. Its
			// scale only grows, to about (0.967, 0.3, 1) from 1-5/150, and never collapses, so it
			// stays shown until deactivate or hide.
			Vector3 lastPos = -up * m_stayDistance;
			PositionInterpolation lastPosInterpolation = new PositionInterpolation( m_quadList[lastIndex].transform, m_offset, lastPos + m_offset, m_moveDuration, Ease.Explosion);
			lastPosInterpolation.useLocalValues = true;
			Vector3 lastEndScale = (Vector3.one + (up) * (-1 + m_stayWidth)) - right * m_moveDistance / 150.0f;
			ActionParallelList lastParallel = new ActionParallelList();
			lastParallel.Add( new ActivateGameObject(m_quadList[lastIndex].gameObject, true));
			lastParallel.Add( new ActivateRenderer(m_quadList[lastIndex].GetComponent<Renderer>(), true));
			lastParallel.Add( lastPosInterpolation ); 			
			lastParallel.Add( new ScaleInterpolation( m_quadList[lastIndex].transform, Vector3.one - up, lastEndScale, 0.2f, Ease.Explosion));
			result.Add( new DelayedAction(lastParallel, 0.2f));

			return result;
		}

		/// <summary>
		/// Switches every quad off immediately, with no fade.
		/// </summary>
		protected override Action GenerateExtraDeactivateAnimation() {
			ActionParallelList result = new ActionParallelList();
			for ( int i = 0; i < m_quadList.Count; ++i ) {
				result.Add(new ActivateGameObject(m_quadList[i].gameObject, false));
			}
			return result;
		}

		protected override Action GenerateExtraHideAnimation() {
			ActionParallelList result = new ActionParallelList();

			// Move up and fade away, slowly
			float time = 1.2f;
			Vector3 sideMove = Vector3.up * 0.4f;

			// For each quad, alpha fades to 0 over 1.6s while it moves 0.4 up over 1.2s.
			// Afterwards it is deactivated, its alpha is reset to 1 and it is moved back by 0.4,
			// so the next activation starts from the original look.
			for ( int i = 0; i < m_quadList.Count; ++i ) {
				ActionParallelList parallel = new ActionParallelList();
				parallel.Add( new LemonObject.ColorAlphaObjectInterpolation( m_quadList[i], 0.0f, time + 0.4f, Ease.OutQuad ));
				parallel.Add( new PositionInterpolationRelative( m_quadList[i].transform, sideMove, time, Ease.InBackLight ));

				ActionParallelList initValues = new ActionParallelList(); 
				initValues.Add(new ActivateGameObject( m_quadList[i].gameObject, false));
				initValues.Add( new LemonObject.SetColorAlphaObjectAction( m_quadList[i], 1.0f ));
				initValues.Add( new SetPositionRelativeAction( m_quadList[i].transform, -sideMove));

				ActionList sequence = new ActionList();
				sequence.Add( parallel );
				sequence.Add( initValues ); 

				result.Add( sequence );

			}

			return result;
		}

		public override void OnPaletteChange() {
			base.OnPaletteChange();
            // The base refreshes the activate animation; this call re-tints the quads and circles.
            SetupColors();                   
		}

        protected override void OnPlayerKilled( PlayerStats player ) {

            // Uses the first inactive circle; if all four are busy, this kill gets neither the
            // chunk fling nor the burst.
            for ( int i = 0; i < m_circles.Count; ++i ) {
                if ( m_circles[i].gameObject.activeInHierarchy == false ) {
                    // Fling parts of the player !
                    GameObject[] parts = player.c_dieAndRespawn.chunks;
                    // Chunks fly away from a point 0.2 along the wall's up axis from the player,
                    // with ±0.1 jitter and z dropped, at speed 7.
                    Vector3 origin = player.transform.position + transform.up * 0.2f;
                    for ( int j = 0; j < parts.Length; ++j ) {
                        Rigidbody rb = parts[j].GetComponent<Rigidbody>();
                        Vector3 dir = rb.transform.position - origin;
                        dir = new Vector3(dir.x + Random.Range(-0.1f, 0.1f), dir.y + Random.Range(-0.1f, 0.1f), 0.0f );
                        rb.velocity = dir.normalized * 7.0f;
                    }

                    // Play explosion animation
                    ActionList sequence = new ActionList();
                    m_circles[i].gameObject.SetActive(true);
                    // The burst is placed at z 0.1, shifted 0.6 along the wall's up axis from the
                    // player.
                    m_circles[i].transform.position = new Vector3(player.transform.position.x, player.transform.position.y, 0.1f);
                    m_circles[i].transform.position +=  transform.up * 0.6f;
                    sequence.Add( m_circles[i].Expand(0.0f, 0.0f, m_circleRadius, m_circleRadius, 0.5f, 0.9f, 0.1f, Ease.Explosion ));
                    sequence.Add( new ActivateGameObject(m_circles[i].gameObject, false));
                    // The sequence ends by deactivating the circle, which returns it to the pool.
                    sequence.Execute();

                    break;
                }
            }

            base.OnPlayerKilled(player);            
        }

        void SetupColors() {

            Color col = StyleManager.Get().GetAttackColor();
            Color semiTransparentCol = new Color(col.r, col.g, col.b, 0.5f);

            for ( int i = 0; i < m_quadList.Count; ++i ) { 
                m_quadList[i].color = semiTransparentCol;
            }
            for ( int i = 0; i < m_circles.Count; ++i ) {
                m_circles[i].color = semiTransparentCol;
            }
        }
	}

}

/*
 * Drives the square marker that follows a target. GenerateGameObject builds it around a rounded
 * two-sided quad, and Init must then run to reset it and build the kill and gamepad-light
 * animations. SetTarget attaches it to a transform, showing it and flashing that player's gamepad
 * light, or hides it when given null. Update then trails the target with an offset scaled by the
 * current size. Hide, Show and AddKill return actions for callers to execute. The two small action
 * classes set the target and followPlayer from inside action sequences.
 */
using lemon;
using lemon.flat;
using UnityEngine;
using flatHeroes;

namespace flatHeroes
{
    public class WinerSquare : MonoBehaviour
	{	
		public Transform m_target;
        public TwoSidedRoundedQuadrillateral sidedMesh;

		/// <summary>
		/// Stays 1. Offsets and kill scaling use m_currentScale divided by it.
		/// </summary>
		private float m_defaultScale = 1f;
		private float m_currentScale = 1f;
		
		private bool m_isHidden;

		private ScaleInterpolation m_scaleOnKillAction;
		private ScaleInterpolation m_scaleToDefaultAction;
		private ActionList m_addKillAction;

		/// <summary>
		/// Starts as Action.dummy so that Stop and isActive have an object before any animation is
		/// played.
		/// </summary>
		private Action m_currentAnimation = Action.dummy;
		/// <summary>
		/// Reused: Hide clears and refills it on each call.
		/// </summary>
		private ActionList m_hideAction = new ActionList();
		
		public float addKillTime = 0.4f;
		public float scaleOnKill = 1.3f;
		public Vector3 positionOffset = new Vector3(-0.25f, 0.25f, 0);
		public Vector3 defaultOffset = new Vector3(-0.25f, 0.25f, -0.05f);

		public bool attachedToTarget;
		public bool positionToRightSide;
		public bool snapZPos;
		public float followFactor = 16;
		public bool followPlayer = true;
		
		ActionList m_gamepadLightInterpolation;
        GamepadLightInterpolation m_gamepadLightFeedbackIn;
        GamepadLightInterpolation m_gamepadLightFeedbackOut;

        ActionList m_onPlayerGetPow;
        GamepadLightInterpolation m_gamepadAssignedColorLight;

        TwoSidedRoundedQuadrillateral m_twoSidedMeshControl;

        public static WinerSquare GenerateGameObject()
        {
			GameObject mainObject = new GameObject();
			mainObject.name = "WinnerSquare";
            TwoSidedRoundedQuadrillateral winnerQuad = TwoSidedRoundedQuadrillateral.GenerateGameObject(StyleManager.Get().m_powRoundness, 3, false);
			winnerQuad.transform.parent = mainObject.transform;

            WinerSquare powTwoSidedMeshControl = mainObject.AddComponent<WinerSquare>();
			// Both fields refer to the same quad.
			powTwoSidedMeshControl.m_twoSidedMeshControl = winnerQuad;
			powTwoSidedMeshControl.sidedMesh = winnerQuad;

            winnerQuad.roundedQuadrilateralContourA.cornerRadius = StyleManager.powRoundness;
			winnerQuad.roundedQuadrilateralContourA.numSegmentsPerCorner = 3;
			winnerQuad.roundedQuadrilateralContourB.cornerRadius = StyleManager.powRoundness;
			winnerQuad.roundedQuadrilateralContourB.numSegmentsPerCorner = 3;

			// Both contours go into StyleManager's powQuadrilaterals list, after the roundness and
			// segments set above.
			StyleManager.Get().powQuadrilaterals.Add(winnerQuad.roundedQuadrilateralContourA);
			StyleManager.Get().powQuadrilaterals.Add(winnerQuad.roundedQuadrilateralContourB);

            return powTwoSidedMeshControl;
        }
		
		public void Init()
		{
			// Reset uses sidedMesh, so sidedMesh must already be assigned.
			Reset ();
			
			m_addKillAction = new ActionList();
			
			ActionParallelList actionList = new ActionParallelList();
			
			m_addKillAction.Add(actionList);
			
			// With addKillTime 0.4, a half turn in 0.16 s and a scale-up to 1.3 in 0.24 s run
			// together, then the scale returns to default in 0.16 s.
			actionList.Add(new RotationInterpolation(transform, Vector3.forward * 180, addKillTime*0.4f, Ease.OutCirc));
			m_scaleOnKillAction = new ScaleInterpolation (transform, Vector3.one * scaleOnKill, addKillTime*0.6f, Ease.OutCirc);
			// Scales up from whatever scale the square has when the action runs.
			m_scaleOnKillAction.useCurrentValueAsStart = true;
			actionList.Add(m_scaleOnKillAction);
			
			m_scaleToDefaultAction = new ScaleInterpolation(transform, Vector3.one * scaleOnKill, Vector3.one*m_defaultScale, addKillTime*0.4f, Ease.OutCirc);
			m_addKillAction.Add(m_scaleToDefaultAction);

            float timeGamepadLightFeedback = 0.5f;
            // SetTarget fills in the controller index and colors. The light goes to the special
            // color over 0.2 s, then to the player's color over 0.3 s.
            m_gamepadLightFeedbackIn = new GamepadLightInterpolation(0, Color.black, timeGamepadLightFeedback * 0.4f, Ease.Explosion);
            m_gamepadLightFeedbackOut = new GamepadLightInterpolation(0, Color.black, timeGamepadLightFeedback * 0.6f, Ease.OutBack);

            m_onPlayerGetPow = new ActionList();
            m_onPlayerGetPow.Add(m_gamepadLightFeedbackIn);
            m_onPlayerGetPow.Add(m_gamepadLightFeedbackOut);
		}
		
		public void Reset()
		{
			// In the dark coop waves mode the square keeps its current state.
			if (GameMode.current != null && GameMode.current == Game.coopWaves  && Game.coopWaves.mode == CoopWaves.Mode.Dark )
			{
				return;
			}

			transform.rotation = Quaternion.identity;
			sidedMesh.transform.localPosition = Vector3.zero;
			// Shrinks the quad child to a tenth. The root's localScale is left as it is.
			sidedMesh.transform.localScale = Vector3.one*0.1f;
			
			transform.position = Vector3.zero;
			m_currentScale = m_defaultScale;
			m_target = null;
			
			m_isHidden = true;
			SetColor(StyleManager.Get().GetSpecialColor());
			// The square gets the special color but its front is transparent until Show rotates
			// it.
			sidedMesh.SetFrontTransparent();
		}
		
		void Update()
		{
			if(m_target && followPlayer)
			{
				// The offset grows with scale: at m_currentScale 2 the default offset becomes
				// (-0.5, 0.5, 0). The right-side option mirrors x.
				Vector3 posOffset =  positionOffset*(m_currentScale/m_defaultScale);
				
				if(positionToRightSide)
				{
					posOffset.Scale(new Vector3(-1, 1, 1));
				}
				
				Vector3 finalPosition = m_target.position + posOffset;

				PlayerStats player = m_target.GetComponent<PlayerStats>();
				if(player != null)
				{
					// For a player, snapZPos is rewritten every frame from whether their movement
					// mode is Sticky.
					snapZPos = player.c_playerMovement.mode == PlayerMovement.Mode.Sticky;
				}

				if(attachedToTarget)
				{
					transform.position = finalPosition;
				}
				else if(snapZPos)
				{
					// z snaps at once while x and y ease in. A factor of deltaTime × 16 closes
					// about a quarter of the remaining gap per frame at 60 fps.
					transform.position = Vector3.Lerp(new Vector3(transform.position.x, transform.position.y, finalPosition.z), finalPosition,  Time.deltaTime*followFactor);
				}
				else
				{
					transform.position = Vector3.Lerp(transform.position, finalPosition, Time.deltaTime*followFactor);
				}
			}
		}
		
		public TwoSidedRoundedQuadrillateral GetWinnerQuad()
		{
			return m_twoSidedMeshControl;
		}
		
		public bool IsPlayingAnim()
		{
			return m_currentAnimation.isActive;
		}
		
		public void PlaySquareAnimation(Action newAnimation)
		{
			// The previous animation is stopped before it is replaced.
			m_currentAnimation.Stop();
			m_currentAnimation = newAnimation;
			m_currentAnimation.Execute();
		}
		
		public void SetTarget(Transform target)
		{
			// The same target again restarts nothing.
			if(m_target == target)
			{
				return;
			}
			
			m_target = target;
			m_currentAnimation.Stop();
			
			if(target != null)
			{
				if(attachedToTarget)
				{
					Vector3 posOffset =  positionOffset*(m_currentScale/m_defaultScale);
					
					if(positionToRightSide)
					{
						posOffset.Scale(new Vector3(-1, 1, 1));
					}
					
					Vector3 finalPosition = m_target.position + posOffset;
					
					transform.position = finalPosition;
				}
				
				// A new target resets the scale to default and turns following back on.
				transform.localScale = Vector3.one*m_defaultScale;
				m_currentScale = m_defaultScale;
				followPlayer = true;

				Show().Execute();
				
				PlayerStats player = target.gameObject.GetComponent<PlayerStats>();
				if(player != null)
				{
                    // Stops any running light feedback so both steps restart with this player's
                    // values.
                    m_onPlayerGetPow.Stop();
					// The light actions get the player's controller index minus one.
					m_gamepadLightFeedbackIn.controllerIndex = player.GetControllerIndex() - 1;
                    m_gamepadLightFeedbackOut.controllerIndex = player.GetControllerIndex() - 1;
					
					m_gamepadLightFeedbackIn.end = StyleManager.currentPalette.special;
					m_gamepadLightFeedbackOut.end = StyleManager.currentPalette.players[player.GetPlayerIndex()];

                    m_onPlayerGetPow.Execute();
				}
			}
			else
			{
				Hide().Execute();
			}
		}
		
		public Action Hide()
		{
			m_isHidden = true;
			// The list is refilled with a fresh RotateToTransparent on each call, and deactivation
			// runs after it.
			m_hideAction.Clear();
			m_hideAction.Add(sidedMesh.RotateToTransparent());
			m_hideAction.Add(new ActivateGameObject(this.gameObject, false));

			return m_hideAction;
		}
		
		public Action Show()
		{
			// Stopping a pending hide keeps it from deactivating the object after it is shown
			// again.
			m_hideAction.Stop ();
			m_isHidden = false;
            gameObject.SetActive(true);
			
			
			return sidedMesh.RotateToColor(StyleManager.Get().GetSpecialColor());
		}

		public Action Show(Color color)
		{
			m_hideAction.Stop ();
			m_isHidden = false;
            gameObject.SetActive(true);
			
			return sidedMesh.RotateToColor(color);
		}
		
		public bool IsHidden()
		{
			return m_isHidden;
		}

		public Action AddKill()
		{
			// E.g. with m_currentScale 2, the square scales up to 2.6 and then back to 2.
			float targetWinScale = m_currentScale/m_defaultScale;
			m_scaleOnKillAction.Set(Vector3.one*scaleOnKill*targetWinScale, addKillTime*0.6f, Ease.OutCirc);
			
			m_scaleToDefaultAction.Set(Vector3.one*scaleOnKill*targetWinScale, Vector3.one*m_defaultScale*targetWinScale, addKillTime*0.4f, Ease.OutCirc);
			
			return m_addKillAction;
		}

		public void SetColor(Color color)
		{
			sidedMesh.SetFrontColor (color);
			sidedMesh.SetRearColor (color);
		}
		
		public void SetScale(float newScale)
		{
			// Also changes the follow offset and AddKill scaling.
			m_currentScale = newScale;
            transform.localScale = Vector3.one * m_currentScale;
		}
		
		public float GetScale()
		{
			return m_currentScale;
		}
	}

	class WinnerSquareSetFollowPlayerAction : Action
	{
		private WinerSquare m_winnerSquare;
		private bool m_followPlayer;
		
		public WinnerSquareSetFollowPlayerAction(WinerSquare winnerSquare, bool followPlayer)
		{
			m_winnerSquare = winnerSquare;
			m_followPlayer = followPlayer;
		}

		/// <summary>
		/// Applies once and returns Stopped, so inside a list it finishes in a single step.
		/// </summary>
		protected override ActionStatus Step ()
		{
			m_winnerSquare.followPlayer = m_followPlayer;
			return ActionStatus.Stopped;
		}
	}

	class WinnerSquareSetTargetAction : Action
	{
		private WinerSquare m_winnerSquare;
		private Transform m_target;
		
		public WinnerSquareSetTargetAction(WinerSquare winnerSquare, Transform target)
		{
			m_winnerSquare = winnerSquare;
			m_target = target;
		}
		
		/// <summary>
		/// Applies once and returns Stopped, so the target change happens at this point in a
		/// sequence.
		/// </summary>
		protected override ActionStatus Step ()
		{
			m_winnerSquare.SetTarget(m_target);
			return ActionStatus.Stopped;
		}
	}
}

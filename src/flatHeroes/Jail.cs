/*
 * Jail is an enemy that appears on the nearest player, closes a shrinking, turning square around
 * them, and then holds them until they attack their way out. DoUpdate drives a three-state
 * machine. Appearing queues the closing animation in a single frame. Jailed either holds and
 * nudges the player or, in red mode, kills them once the square has closed. Dying waits for the
 * shatter animation and then returns the instance to its pool. When geometry shaders are
 * available, the line and bar renderers are turned off and AddGeometry writes the jail into a
 * shared mesh buffer every frame instead.
 */
using UnityEngine;
using lemon;
using lemon.graphic;

namespace flatHeroes
{
	public class Jail : Enemy 
	{
		/// <summary>
		/// Length of the closing animation in normal mode. m_jailTimeRed replaces it in red mode,
		/// so a red jail closes in 0.6 s instead of 1.5 s.
		/// </summary>
		private float m_jailTime = 1.5f;
		private float m_jailTimeRed = 0.6f;
		/// <summary>
		/// The square starts at scale 1 and ends at 0.35. On the way it passes through 1.2 times
		/// and then 1.3 times the final size before settling.
		/// </summary>
		private float m_initSize = 1f;
		private float m_finalSize = 0.35f;
		/// <summary>
		/// Seconds of held time before the button hint appears. The time is counted only in normal
		/// mode, after the closing animation has finished.
		/// </summary>
		private float m_hintApearTime = 10f;
		private float m_barsWidth = 0.04f;

		private float m_jailedTime = 0f;
		private int m_numBars = 3;
		
		private ActionList m_actionAnimation = new ActionList();
		private SquareLines m_squareLines;
		/// <summary>
		/// Rotation that is sent to the shared geometry buffer. AddGeometry eases it toward the
		/// square's real rotation, so the drawn shape lags slightly behind.
		/// </summary>
		private float draggedRotationZ;
		/// <summary>
		/// Shake that gives feedback while the held player pushes against the bars. Freeze and
		/// Reset stop it.
		/// </summary>
		ShakeVector3Action m_playerFeedbackAction = new ShakeVector3Action(0f, Vector2.zero, Vector2.zero);
		
		private PlayerStats m_targetPlayer;

		private TriangleSplitter[] m_squareLinesSplitters;
		private Quadrilateral[] m_quadBars;

		private LemonObject m_intputHintIcon;

		private enum State{ Appearing, Jailed, Dying }
		State m_currentState;

		/// <summary>
		/// Slow-motion sequence built once in Init and replayed each time a normal-mode jail
		/// breaks.
		/// </summary>
		ActionList m_slowMo;

		/// <summary>
		/// Selects which shared mesh buffer AddGeometry writes into; it is set by SetRedMode.
		/// </summary>
		GeneratedGeometryObject.Type m_geometryDataType;

		public Jail()
		{
		}

		/// <summary>
		/// Builds the child objects once per instance: the square of lines, the bars, one splitter
		/// per side, and the slow-motion sequence. base.Init runs last, after all of these exist.
		/// </summary>
		public override void Init()
		{
			Shader diffuseShader = Shader.Find("Transparent/Diffuse");
			SquareLines squareLinesPrefab = Resources.Load("squareLines", typeof(SquareLines)) as SquareLines;
			m_squareLines = GameObject.Instantiate (squareLinesPrefab) as SquareLines;
			m_squareLines.name = "jail";
			m_squareLines.thickness = 0.2f;
			m_squareLines.generateTime = 0f;
			m_squareLines.Init();
			m_squareLines.ShowInmediate().ExecuteNow();
			m_squareLines.transform.parent = transform;

			// One bar for each of the m_numBars slots that Reset lays out along the bottom edge.
			m_quadBars = new Quadrilateral[m_numBars];
			for(int i=0; i<m_quadBars.Length; i++)
			{
				m_quadBars[i] = Quadrilateral.GenerateGameObject();
				m_quadBars[i].name = "jail quadBar";
				m_quadBars[i].transform.parent = transform;
				m_quadBars[i].transform.localPosition = Vector3.zero;
            	m_quadBars[i].transform.localRotation = Quaternion.identity;
				m_quadBars[i].GetComponent<Renderer>().material.shader = diffuseShader;

				// With geometry shaders the bar renderers stay off, because the shape is drawn
				// through AddGeometry instead.
				if(GeneratedGeometriesManager.geometryShadersAvailable)
				{
					m_quadBars[i].GetComponent<Renderer>().enabled = false;
				}
			}

			GameObject[] sides = m_squareLines.sides;
			Renderer[] sidesRenderer = m_squareLines.sideRenderers;

			m_squareLinesSplitters = new TriangleSplitter[sides.Length];
			for(int i=0; i<sides.Length; i++)
			{
				Renderer r = sidesRenderer[i];
				if(GeneratedGeometriesManager.geometryShadersAvailable)
				{
					r.enabled = false;
				}

				// Each side gets a splitter whose chunk object is parented under that side and
				// kept inactive until DoDieAnimation shatters it.
				m_squareLinesSplitters[i] = r.gameObject.AddComponent<TriangleSplitter>();
				m_squareLinesSplitters[i].Init(r.gameObject, 1, 2);
				m_squareLinesSplitters[i].parent.transform.parent = r.transform;
				m_squareLinesSplitters[i].parent.SetActive(false);
			}

			m_slowMo = new ActionList();
			m_slowMo.Add(new SetMinTimeAction(this, 0.18f));
			m_slowMo.Add(new WaitAction(0.08f));
			m_slowMo.Add(new FinishMinTimeAction(this));

			transform.rotation = Quaternion.identity;
			draggedRotationZ = m_squareLines.transform.eulerAngles.z;
			
			base.Init();
		}

		/// <summary>
		/// Prepares a pooled instance for reuse: the state returns to Appearing, the bars are
		/// flattened, the square is made transparent at full size, and the shattered sides are
		/// rebuilt.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			m_currentState = State.Appearing;
			m_jailedTime = 0f;

			if(m_quadBars != null)
			{
				for(int i=0; i<m_quadBars.Length; i++)
				{
					m_quadBars[i].SetShapeSquare(1f);
					m_quadBars[i].AddOffset(Vector3.up * 1f);
					// A near-zero height hides each bar until the Appearing animation scales it to
					// half the final size.
					m_quadBars[i].transform.localScale = new Vector3(m_barsWidth, 0.0001f, 0.0001f);
					// Spreads the bars evenly along the bottom of the final square. For 0.35 and
					// three bars the x positions are -0.0875, 0 and 0.0875, and y is -0.175.
					m_quadBars[i].transform.localPosition = new Vector3(-m_finalSize*0.5f + m_finalSize*(i+1f)/(m_quadBars.Length+1), -m_finalSize*0.5f, -0.02f);
				}
			}

			if(m_squareLines != null)
			{
				Color c = StyleManager.Get().GetEnemyColour();
				// Zero alpha keeps the jail invisible until the closing animation fades it in.
				c = new Color(c.r, c.g, c.b, 0f);
				SetColor(c);

				m_squareLines.transform.localPosition = Vector3.zero;
				m_squareLines.transform.localScale = Vector3.one * m_initSize;
				for(int i=0; i<m_squareLinesSplitters.Length; i++)
				{
					m_squareLinesSplitters[i].Reconstruct();
					m_squareLinesSplitters[i].parent.SetActive(false);
					// Turns the side renderers back on, reversing DoDieAnimation, unless geometry
					// shaders draw the sides.
					m_squareLines.sideRenderers[i].enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
				}
			}

			m_actionAnimation.Stop();
			m_playerFeedbackAction.Stop();

			transform.rotation = Quaternion.identity;
			draggedRotationZ = 0f;
		}

		public override void SetRedMode(bool enabled)
		{
			if(enabled)
			{
				m_geometryDataType = GeneratedGeometryObject.Type.JailsRedGeometry;
				for(int i=0; i<m_squareLinesSplitters.Length; i++)
				{
					m_squareLinesSplitters[i].colorType = Palette.ColorType.Attack;
				}
			}
			else
			{
				m_geometryDataType = GeneratedGeometryObject.Type.JailsGeometry;
				for(int i=0; i<m_squareLinesSplitters.Length; i++)
				{
					m_squareLinesSplitters[i].colorType = Palette.ColorType.Special;
				}
			}
			base.SetRedMode(enabled);
		}
		
		/// <summary>
		/// Returns false, so the jail does not spawn, when no player is found. Otherwise the jail
		/// is placed centred on the nearest player.
		/// </summary>
		public override bool OnSpawn(float spawnedWithDelay)
		{
			m_targetPlayer = FindClosestPlayer();
			if(m_targetPlayer == null)
			{
				return false;
			}

			if(m_squareLines != null)
			{
				Color c = StyleManager.Get().GetEnemyColour();
				c = new Color(c.r, c.g, c.b, 0f);
				SetColor(c);
			}
			transform.position = m_targetPlayer.transform.position;
			return base.OnSpawn(spawnedWithDelay);
		}

		public override void Freeze ()
		{
			m_actionAnimation.Stop();
			m_playerFeedbackAction.Stop();

			base.Freeze ();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.JailAppear, gameObject);
		}

		public void DoUpdate()
		{
			BasicUpdate();
			// Nothing runs while the jail is hiding, frozen, or not yet initialised.
			if(m_hideAction.IsActive() || m_fronzen || m_squareLines == null) return;

			// If the target dies, the jail goes to Dying from any state. This path passes false,
			// so no hint removal is requested.
			if(!m_targetPlayer.IsAlive() && m_currentState != State.Dying)
			{
				DoDieAnimation(false);
				m_currentState = State.Dying;
			}

			switch(m_currentState)
			{
				case State.Appearing:
					m_actionAnimation.Stop();
					m_actionAnimation.Clear();

					// Red mode shortens every part of the first group: with 0.6 s the trap sound
					// plays at 0.54 s instead of 1.35 s.
					float jailTime = (redMode)? m_jailTimeRed : m_jailTime;

					// The first group scales the square from 1 down to 0.42, turns it 180 degrees
					// and fades it in, all at the same time.
					ActionParallelList ap = new ActionParallelList();
					ap.Add(new ScaleInterpolation(m_squareLines.transform,  Vector3.one * m_initSize,  Vector3.one * m_finalSize * 1.2f, jailTime, Ease.OutCirc));
					ap.Add(new RotationInterpolationEuler(m_squareLines.transform,  Vector3.zero, Vector3.forward * 180, jailTime, Ease.OutCirc));
					ap.Add(new LemonObject.ColorAlphaObjectInterpolation(m_squareLines, 0f, 1f, jailTime, Ease.OutCirc));

					ap.AddWithDelay(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.JailTrap, gameObject), jailTime*0.9f);

					m_actionAnimation.Add(ap);

					// The second group runs after the first: the bars grow after 0.1 s over 0.2 s
					// while the square settles from 0.455 to 0.35.
					ActionParallelList ap2 = new ActionParallelList();
					for(int i=0; i<m_quadBars.Length; i++)
					{
						ap2.AddWithDelay(new ScaleInterpolation(m_quadBars[i].transform, new Vector3(m_barsWidth, m_finalSize * 0.5f, 0.01f), 0.2f, Ease.Explosion), 0.1f);
					}

					ap2.Add(new ScaleInterpolation(m_squareLines.transform, Vector3.one * m_finalSize * 1.3f, Vector3.one * m_finalSize, 0.2f, Ease.InBackSuperLight));

					m_actionAnimation.Add(ap2);
					m_actionAnimation.Execute();

					// Appearing lasts only one frame. Jailed then waits for the queued animation
					// to end.
					m_currentState = State.Jailed;

					m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.JailReduce, gameObject);
					AddGeometry ();
					break;

				case State.Jailed:
					if(!m_actionAnimation.isActive)
					{
						if (redMode) 
						{
							// In red mode the target is killed once the square has closed.
							m_targetPlayer.c_dieAndRespawn.Die(m_targetPlayer, PlayerStats.KillCause.Enemy);
						} 
						else 
						{
							m_jailedTime += Time.deltaTime;

							// At 60 frames per second the lerp factor is 20/60, so the player
							// covers about a third of the remaining gap to the centre each frame.
							m_targetPlayer.transform.position = Vector3.Lerp(m_targetPlayer.transform.position, transform.position, Time.deltaTime * 20f);
							if (!m_targetPlayer.c_playerMovement.IsFrozen()) 
							{
								m_targetPlayer.c_playerMovement.Freeze ();
							}
						
							// The player's input still moves them slowly, at 0.2 units per second
							// in the pushed direction.
							Vector3 direction = m_targetPlayer.c_playerMovement.GetMovementDirection ();
							m_targetPlayer.transform.position += direction * Time.deltaTime * 0.2f;

							if (!m_playerFeedbackAction.isActive) 
							{
								// Starts a short shake along the push direction. Later frames add
								// its offset to the player until it ends, then a new shake starts.
								m_playerFeedbackAction.Set (0.1f, direction, direction * 0.01f);
								m_playerFeedbackAction.Execute ();
							} 
							else 
							{
								m_targetPlayer.transform.position += m_playerFeedbackAction.GetShake ();
							}

							// The hint is created only once, because m_intputHintIcon stays set
							// until HideHint clears it.
							if (m_jailedTime > m_hintApearTime && m_intputHintIcon == null) 
							{
								MenuInput.ControllerType controllerType = m_targetPlayer.c_playerController.type;
								lemon.flat.ButtonIcon ib = lemon.flat.ButtonIcon.Get (GamePad.Xbox360Button.X, "Z", "null");
								ib.mode = lemon.flat.ButtonIcon.Mode.Icon;
								ib.color = StyleManager.currentPalette.special;
								ib.transform.SetParentAndReset (transform);
								ib.transform.localPosition = new Vector3 (0.43f, 0.22f, -0.01f);
								ib.transform.localScale = new Vector3 (0.14f, 0.14f, 0.1f);
								ib.SetSymbol (m_targetPlayer.c_playerController.GetIconSet (), true);
								ib.Show ().Execute ();
								m_intputHintIcon = ib;
							}
						}
					}
					else
					{
						// While the square is still closing it follows the player, so the player
						// can keep moving until the bars are in place.
						transform.position = m_targetPlayer.transform.position;
					}
					// This check runs whether or not the animation has finished, so an attack
					// breaks the jail even while it is still closing.
					if(m_targetPlayer.c_attackCircle.IsAttacking())
					{
						m_targetPlayer.c_playerMovement.ResetDash();
						DoDieAnimation(true);

						m_currentState = State.Dying;
						m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.JailBreak, gameObject);
					}

					AddGeometry ();
				break;

				case State.Dying:
					// Dying waits for the shatter animation. base.Die is then called directly,
					// because this class's own Die does nothing.
					if(!m_actionAnimation.isActive)
					{
						m_playerFeedbackAction.Stop();
						base.Die (null, -1, DieCause.Unknown);
						Remove();
					}
				break;
			}
		}

		void AddGeometry()
		{
			// Alpha is raised by 0.2 and capped at 1, so a square at alpha 0.5 is written as 0.7.
			if(GeneratedGeometriesManager.geometryShadersAvailable)
			{
				float alpha = Mathf.Min(m_squareLines.color.a + 0.2f, 1f);
				GeometryMeshData gm = GeneratedGeometriesManager.Get().GetMeshData(m_geometryDataType);
				// The dragged rotation is divided by 2π, so it is passed as a fraction of a full
				// turn.
				gm.AddPositionXYValuesZValueAB(transform.position,m_squareLines.transform.eulerAngles.z * Mathf.Deg2Rad, draggedRotationZ / (Mathf.PI * 2), m_squareLines.transform.localScale.x * 1.4f, alpha);
				draggedRotationZ = Mathf.Lerp(draggedRotationZ, m_squareLines.transform.eulerAngles.z * Mathf.Deg2Rad, Time.deltaTime * 16f);
			}
		}

		void DoDieAnimation(bool sloMo)
		{
			// The player is released first, so breaking out or dying never leaves their movement
			// frozen.
			m_targetPlayer.c_playerMovement.UnFreeze();

			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			ActionParallelList ap2 = new ActionParallelList();
			// Each side shows its chunk object, hides its solid renderer, then shrinks and
			// scatters the chunks from the jail centre with force 5, and finally hides the chunks.
			for(int i=0; i<m_squareLinesSplitters.Length; i++)
			{
				ChunksExplodeOriginAction eCA = new ChunksExplodeOriginAction(m_squareLinesSplitters[i], transform.position, 5f);
				
				ActionParallelList ap3 = new ActionParallelList();
				ap3.Add(m_squareLinesSplitters[i].GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0f, 0f, 0.5f, 0.6f, Ease.InCubic));
				ap3.Add(eCA);

				ActionList a = new ActionList();
				a.Add(new ActivateGameObject(m_squareLinesSplitters[i].parent, true));
				a.Add(new ActivateRenderer(m_squareLines.sideRenderers[i], false));
				a.Add(ap3);
				a.Add(new ActivateGameObject(m_squareLinesSplitters[i].parent, false));

				ap2.Add(a);
			}

			for(int i=0; i<m_quadBars.Length; i++)
			{
				// The bars fade out over 0.15 s, at the same time as the sides shatter.
				ap2.Add(new LemonObject.ColorAlphaObjectInterpolation(m_quadBars[i], 0f, 0.15f, Ease.InOutSin));
			}

			// Slow motion plays only when a normal-mode jail breaks.
			if (!redMode) 
			{
				m_slowMo.Execute ();
			}
			// The hint is removed here only on an attack break. On target death it is removed
			// later, in Remove.
			if (sloMo) 
			{
				HideHint();
			}
			m_actionAnimation.Add (ap2);
			m_actionAnimation.Execute ();
		}

		public void HideHint()
		{
			if(m_intputHintIcon != null)
			{
				new HideAndDestroyAction(m_intputHintIcon).Execute();
			}
			// The reference is cleared even when no hint exists, so the next hint check starts
			// fresh.
			m_intputHintIcon = null;
		}
		
		/// <summary>
		/// Empty, so damage reports from outside are ignored. The jail ends only through its own
		/// Dying state.
		/// </summary>
		public override void Die (PlayerStats player, int attackID, DieCause dieCause)
		{
			
		}

		public override void SetColor(Color color)
		{
			// Skips colouring until Init has created the square. The bars take the same colour as
			// the square.
			if(m_squareLines == null) return;
			base.SetColor(color);
			m_squareLines.color = color;
			for(int i=0; i<m_quadBars.Length; i++)
			{
				m_quadBars[i].color = color;
			}
		}

		public override void Remove()
		{
			base.Remove();
			// The hint is hidden before the instance returns to the pool, so a reused jail never
			// carries an old icon.
			HideHint();
			InstancePoolManager<Jail>.Get().AddInstanceToPool(this);
		}
	}
}

/*
 * Draws a circular lock over a menu item: a translucent disc, a frame ring, a LOCKED caption, a
 * cost or message line and a player-count line. An optional filling ring lets the player charge a
 * purchase by holding a button. Init builds every object and the show, hide, text-swap, unlock and
 * shake action lists once. UpdateLock is then called every frame with the item id: a new id goes
 * through ReSetup, which rewrites the texts and either plays the show list or swaps texts in
 * place, while the same id drives the filling ring. Releasing on a full ring attempts the purchase
 * and plays the unlock or hide animation.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class MenuStoreLock : LemonObject
	{
		private Circle m_background;
		private TextObject m_lockedText;
		private TextObjectWithLoading m_costText;
		private TextObject m_numPlayersText;

		private Circle m_circleFrame;
		private Circle m_circleFilling;
		private TriangleSplitter m_fillingSplitter;

		/// <summary>
		/// Inner radius of the frame ring. The filling ring spans m_radius+m_frameThickness to
		/// m_radius+m_fillingThickness, that is 5.9 to 6.1.
		/// </summary>
		private float m_radius = 5.8f;
		private float m_frameThickness = 0.1f;
		private float m_fillingThickness = 0.3f;
		/// <summary>
		/// Drives the wobble of a fully charged filling ring; ReSetup resets it.
		/// </summary>
		private float m_boughtPowerTimer = 0f;

		private float m_finalUnlockRadius = 50f;
		private float m_finalUnlockRadiusFrame = 60f;

		/// <summary>
		/// Radians of filling-ring space removed per second while the button is held, so a full 2π
		/// takes about 1.26 s.
		/// </summary>
		private float m_fillingSpeed = 5f;
		/// <summary>
		/// Per-second fraction used by the Lerp back toward 2π after an early release, scaled by
		/// the frame time.
		/// </summary>
		private float m_unfillingSpeed = 10f;

		private float m_boughtPowerSpeed = 25f;
		private float m_boughtPowerAmplitude = 0.05f;

		private int m_cost = 0;

		// Text Action
		private TextMeshSetText m_setCost;
		/// <summary>
		/// These two set-text actions are shared by the show list and m_updateInfo. Calling Set on
		/// them before running either list decides what text that list writes.
		/// </summary>
		private TextMeshSetText m_setNumPlayers;

		private ActionList m_updateInfo;
		private ActionParallelList m_unlockAnimation;
		private ActionParallelList m_shakeErrorAnimation;

		/// <summary>
		/// Fired at the end of the unlock animation, after the lock objects are switched off.
		/// </summary>
		public static Event onUnlocked = new Event();

		/// <summary>
		/// Id of the item the lock currently shows, where -1 means none. Any id change seen by
		/// UpdateLock triggers ReSetup.
		/// </summary>
		private int m_id = -1;

		private AudioSource m_lockHoldAudioSource;

		/// <summary>
		/// One-shot override for the player line, consumed and cleared by the next ReSetup or
		/// same-id UpdateLock.
		/// </summary>
		public string forceExtraTextThisFrame;

		public MenuStoreLock()
		{
		}

		public void Init(bool needFilling)
		{
			// Registers for palette changes, so SetColor recolors the parts when the palette
			// switches.
			ChangeColorPaletteAction.Get().AddLemonObject(this, Palette.ColorType.Special);

			m_background = Circle.GenerateGameObject();
			m_background.numSegments = 64;
			m_background.name = "background";
			m_background.space = 0f;
			m_background.inRadius = 0f;
			m_background.outRadius = m_radius;
			m_background.Init();
			m_background.transform.SetParentAndReset(transform);
			// Zero scale lets the show list grow the disc from nothing, since upScale starts from
			// the current value.
			m_background.transform.localScale = Vector3.zero;
			m_background.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_background.gameObject.SetActive(false);

				m_lockedText = TextObject.GenerateObject(FontType.CorbertRegular);
				m_lockedText.name = "LOCKED";
				m_lockedText.SetOpaqueColor(StyleManager.currentPalette.special);
				m_lockedText.textMesh.text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Locked).stringText;
				LocalizationManager.Get().AddTranslatedTextMesh(m_lockedText.textMesh, LocalizationManager.FlatHeroesText.Locked);
				m_lockedText.textMesh.anchor = TextAnchor.MiddleCenter;
				m_lockedText.transform.SetParentAndReset(transform);
				m_lockedText.transform.localPosition = new Vector3(0f, 0.58f, -0.15f);
				m_lockedText.GenerateFadeMovementShow3(0.3f, 0.1f, Ease.OutBack, Ease.InSin, Vector3.up * 0.5f);
				m_lockedText.gameObject.SetActive(false);

				m_costText = TextObjectWithLoading.GenerateObject(FontType.CorbertRegular, 3.5f, 0.13f);
				m_costText.name = "cost";
				m_costText.SetOpaqueColor(StyleManager.currentPalette.special);
				// Placeholder until m_setCost writes the real text when a show or text swap runs.
				m_costText.textObject.textMesh.text = "0000sp";
				m_costText.textObject.textMesh.anchor = TextAnchor.MiddleCenter;
				m_costText.transform.SetParentAndReset(transform);
				m_costText.transform.localScale = Vector3.one * 0.2f / 0.02f;
				m_costText.transform.localPosition = new Vector3(0f, -1.22f, -0.15f);
				m_costText.gameObject.SetActive(false);
				m_costText.GenerateFadeMovementShow(0.3f, 0.1f, Ease.OutBack, Ease.InSin, Vector3.down * 0.5f);

				m_numPlayersText = TextObject.GenerateObject(FontType.CorbertRegular);
				m_numPlayersText.name = "numPlayers";
				m_numPlayersText.SetOpaqueColor(StyleManager.currentPalette.special);
				m_numPlayersText.textMesh.text = "x players";
				m_numPlayersText.textMesh.anchor = TextAnchor.MiddleCenter;
				m_numPlayersText.transform.SetParentAndReset(transform);
				m_numPlayersText.transform.localScale = Vector3.one * 0.117f;
				m_numPlayersText.transform.localPosition = new Vector3(0f, -3.68f, -0.15f);
				m_numPlayersText.gameObject.SetActive(false);
				m_numPlayersText.GenerateFadeMovementShow(0.3f, 0.1f, Ease.OutBack, Ease.InSin, Vector3.down * 0.5f);

			m_circleFrame = Circle.GenerateGameObject();
			m_circleFrame.numSegments = 64;
			m_circleFrame.name = "frame";
			// The frame starts with a space of 2π. The show list takes it down to 0 over 0.3 s,
			// and the hide list takes it back to 2π.
			m_circleFrame.space = (Mathf.PI*2);
			m_circleFrame.inRadius = m_radius;
			m_circleFrame.outRadius = m_radius + m_frameThickness;
			m_circleFrame.Init();
			m_circleFrame.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_circleFrame.transform.SetParentAndReset(transform);
			m_circleFrame.gameObject.SetActive(false);

			// Only the purchasable variant gets the filling ring, its triangle splitter and the
			// unlock explosion. Later code checks m_circleFilling for null to tell the two
			// variants apart.
			if (needFilling)
			{
				m_circleFilling = Circle.GenerateGameObject();
				m_circleFilling.numSegments = 64;
				m_circleFilling.name = "filling";
				m_circleFilling.space = 0f;
				m_circleFilling.inRadius = m_radius + m_frameThickness;
				m_circleFilling.outRadius = m_radius + m_fillingThickness;
				m_circleFilling.THISISFUCKINGJOSE2 = true;
				m_circleFilling.Init();
				m_circleFilling.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
				m_circleFilling.transform.SetParentAndReset(transform);
				m_circleFilling.transform.localPosition = new Vector3(0f, 0f, 0.15f);
				m_circleFilling.gameObject.SetActive(false);

				// The splitter cuts the filling ring into chunks for the unlock explosion; its
				// parent stays inactive until then.
				m_fillingSplitter = m_circleFilling.gameObject.AddComponent<TriangleSplitter>();
				m_fillingSplitter.name = "peacicos";
				m_fillingSplitter.useGeometryShaders = false;
				m_fillingSplitter.Init(m_circleFilling.gameObject, 1, 2);
				m_fillingSplitter.parent.transform.parent = m_circleFilling.transform;
				m_fillingSplitter.transform.localPosition -= Vector3.forward * 0.5f;
				m_fillingSplitter.parent.SetActive(false);
			}

			ScaleInterpolation upScale = new ScaleInterpolation(m_background.transform, 1f, 0.4f, Ease.InOutBackLight);
			upScale.useCurrentValueAsStart = true;
			Circle.FillCircleAction fillCircleFrame = new Circle.FillCircleAction(m_circleFrame, 0.3f, 0f, 0f);
			fillCircleFrame.useCurrentValueAsStart = true;

			m_setCost = new TextMeshSetText(m_costText.textObject.textMesh, string.Empty);
			m_setNumPlayers = new TextMeshSetText(m_numPlayersText.textMesh, string.Empty);

			// Show timeline: texts and disc at 0 s, LOCKED at 0.2 s, frame at 0.5 s, cost at 0.6 s
			// and player line at 0.7 s.
			float delay = 0f;
			m_show.Clear();
			m_show.Add(m_setCost);
			m_show.Add(m_setNumPlayers);
			if (needFilling)
			{
				// Resets the filling ring to a space of 2π before it becomes visible, so a charge
				// never carries over into a new show.
				m_show.Add(new Circle.SetSpace(m_circleFilling, Mathf.PI*2));
				m_show.AddWithDelay(new ActivateGameObject(m_circleFilling.gameObject, true), delay);
			}
			m_show.Add(new ActivateGameObject(m_background.gameObject, true));
			m_show.Add(upScale);
			delay += 0.2f;
			m_show.AddWithDelay(new ActivateAndShowAction(m_lockedText), delay);
			delay += 0.3f;
			m_show.AddWithDelay(new ActivateGameObject(m_circleFrame.gameObject, true), delay);
			m_show.AddWithDelay(fillCircleFrame, delay);
			delay += 0.100f;
			m_show.AddWithDelay(new ActivateAndShowAction(m_costText), delay);
			delay += 0.100f;
			m_show.AddWithDelay(new ActivateAndShowAction(m_numPlayersText), delay);

			ScaleInterpolation downScale = new ScaleInterpolation(m_background.transform, 0f, 0.1f, Ease.InBackLight);
			downScale.useCurrentValueAsStart = true;
			Circle.FillCircleAction undillCircleFrame = new Circle.FillCircleAction(m_circleFrame, 0.15f, 0f, (Mathf.PI * 2));
			undillCircleFrame.useCurrentValueAsStart = true;
			ActionParallelList hideTextsBlacoUDespc = new ActionParallelList();
			hideTextsBlacoUDespc.Add(new HideAndDeactivateAction(m_numPlayersText));
			hideTextsBlacoUDespc.AddWithDelay(new HideAndDeactivateAction(m_costText), 0.050f);
			ActionParallelList changeTextsBlacoUDespc = new ActionParallelList();
			changeTextsBlacoUDespc.Add(m_setCost);
			changeTextsBlacoUDespc.Add(m_setNumPlayers);
			changeTextsBlacoUDespc.Add(new ActivateAndShowAction(m_costText));
			changeTextsBlacoUDespc.AddWithDelay(new ActivateAndShowAction(m_numPlayersText), 0.100f);
			// Runs when a new id arrives while the lock is already visible. It hides the cost and
			// player lines, then writes and shows the new texts, without replaying the disc and
			// frame.
			m_updateInfo = new ActionList();
			m_updateInfo.Add(hideTextsBlacoUDespc);
			m_updateInfo.Add(changeTextsBlacoUDespc);

			delay = 0f;
			m_hide.Clear();
			// Stops a text swap in progress so it cannot show the texts again while they are being
			// hidden.
			m_hide.Add(new StopAction(m_updateInfo));
			if (needFilling)
			{
				Circle.FillCircleAction fillCircleFilling = new Circle.FillCircleAction(m_circleFilling, 0.15f, 0f, (Mathf.PI *2));
				fillCircleFilling.useCurrentValueAsStart = true;
				m_hide.AddWithDelay(fillCircleFilling, delay);
			}
			m_hide.AddWithDelay(undillCircleFrame, delay);
			m_hide.AddWithDelay(new HideAndDeactivateAction(m_numPlayersText), delay);
			m_hide.AddWithDelay(new HideAndDeactivateAction(m_costText), delay);
			m_hide.AddWithDelay(new HideAndDeactivateAction(m_lockedText), delay);
			delay += 0.1f;
			m_hide.Add(downScale);
			delay += 0.1f;
			if (needFilling)
			{
				m_hide.AddWithDelay(new ActivateGameObject(m_circleFilling.gameObject, false), delay);
			}
			// These objects are switched off only after the 0.2 s delay, so the unfill and shrink
			// animations can still be seen.
			m_hide.AddWithDelay(new ActivateGameObject(m_background.gameObject, false), delay);
			m_hide.AddWithDelay(new ActivateGameObject(m_circleFrame.gameObject, false), delay);

			m_unlockAnimation = new ActionParallelList();
			m_shakeErrorAnimation = new ActionParallelList();
			if (needFilling)
			{
				ChunksExplodeFromReferenceAction explodeFillingChumks = new ChunksExplodeFromReferenceAction(m_fillingSplitter, m_circleFilling.transform, 1f, 0.020f);
				ChunksPreExplodeFromReferenceAction shrinksFillingChumks = new ChunksPreExplodeFromReferenceAction(m_fillingSplitter, m_circleFilling.transform, 0.100f);
				ChunksExplodeFromReferenceAction explodeFillingAmmo = new ChunksExplodeFromReferenceAction(m_fillingSplitter, m_circleFilling.transform, 1f, 4f);
				ActionParallelList fillingChunksExplosion = new ActionParallelList();
				fillingChunksExplosion.Add(explodeFillingChumks);
				fillingChunksExplosion.AddWithDelay(shrinksFillingChumks, 0.8f);
				fillingChunksExplosion.AddWithDelay(explodeFillingAmmo, 1.0f);
				fillingChunksExplosion.AddWithDelay(m_fillingSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0.1f, 0.15f, 0.2f, 0.3f, Ease.InCubic), 1.5f);

				// Runs in sequence: shows the chunks, hides the intact ring, and only after the
				// explosion finishes switches the chunks off again.
				ActionList explodeFilling = new ActionList();
				explodeFilling.Add(new ActivateGameObject(m_fillingSplitter.parent, true));
				explodeFilling.Add(new ActivateRenderer(m_circleFilling.GetComponent<Renderer>(), false));
				explodeFilling.Add(fillingChunksExplosion);
				explodeFilling.Add(new ActivateGameObject(m_fillingSplitter.parent, false));

				Circle.ExpandCircleAction explodeFrame = new Circle.ExpandCircleAction(m_circleFrame, m_radius, m_radius+m_frameThickness, m_radius+m_frameThickness, m_radius+m_frameThickness, 1.1f, 0.95f, 0.010f, Ease.Explosion);

				// Unlock timeline: cost hidden and sound played at 1 s, LOCKED at 1.1 s, player
				// line at 1.2 s, chunks explode at 1.5 s, disc shrinks and frame bursts at 2.5 s.
				// At 3.5 s everything is switched off and onUnlocked fires.
				delay = 1f;
				m_unlockAnimation.AddWithDelay(new HideAndDeactivateAction(m_costText), delay);
				m_unlockAnimation.AddWithDelay(new ExecuteAction(new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.LockExplode)), delay);
				delay += 0.1f;
				m_unlockAnimation.AddWithDelay(new HideAndDeactivateAction(m_lockedText), delay);
				delay += 0.100f;
				m_unlockAnimation.AddWithDelay(new HideAndDeactivateAction(m_numPlayersText), delay);
				delay += 0.300f;
				m_unlockAnimation.AddWithDelay(explodeFilling, delay);

				delay += 1f;
				m_unlockAnimation.AddWithDelay(downScale, delay);
				m_unlockAnimation.AddWithDelay(explodeFrame, delay);

				delay += 1f;
				m_unlockAnimation.AddWithDelay(new Circle.SetSpace(m_circleFilling, Mathf.PI*2), delay);
				m_unlockAnimation.AddWithDelay(new ActivateGameObject(m_circleFilling.gameObject, false), delay);
				m_unlockAnimation.AddWithDelay(new ActivateGameObject(m_background.gameObject, false), delay);
				m_unlockAnimation.AddWithDelay(new ActivateGameObject(m_circleFrame.gameObject, false), delay);
				m_unlockAnimation.AddWithDelay(onUnlocked, delay);

				// Only the filling variant gets the buzz. Without filling the shake list stays
				// empty, so ShakeIt plays nothing.
				m_shakeErrorAnimation = new ActionParallelList();
				m_shakeErrorAnimation.Add(new BuzzAction(transform, 0.5f, 4, Vector3.right, 0.01f, Ease.InOutSin));

				// Applies the same 2π space the show list sets, so the ring starts out in its
				// released state.
				m_circleFilling.space = Mathf.PI * 2;
				m_circleFilling.UpdateVertices();
			}
		}

		public void HideLock()
		{
			// Hide requests are ignored while the unlock animation plays. Once m_id is -1 nothing
			// is restarted, so this can be called every frame.
			if (m_unlockAnimation.isActive) return;
			if (m_id != -1)
			{
				ReSetup (-1, 0, 0, 0, null, false);
			}
		}

		public bool IsUnlockAnimationPlaying()
		{
			return m_unlockAnimation.isActive;
		}

		public void UpdateLock(int id, int cost, int minPlayers, int maxPlayers, bool holdingBuyButton, string customMessage = null)
		{
			UpdateLock(id, cost, minPlayers, maxPlayers, holdingBuyButton, customMessage, false);
		}

		public void UpdateLock(int id, int cost, int minPlayers, int maxPlayers, bool holdingBuyButton, string customMessage, bool loadingBar)
		{
			// Every update is ignored while the unlock animation plays, so the purchased item
			// cannot be charged again.
			if (m_unlockAnimation.isActive) return;

			// A changed id only sets up the lock this frame; charging starts on the next call. If
			// ReSetup skips because an animation is running, m_id keeps its old value and the next
			// call tries again.
			if (m_id != id)
			{
				ReSetup (id, cost, minPlayers, maxPlayers, customMessage, loadingBar);
				return;
			}

			if (forceExtraTextThisFrame!= null)
			{
				m_numPlayersText.text = forceExtraTextThisFrame;
				forceExtraTextThisFrame = null;
			}

			if (m_circleFilling != null)
			{
				if (holdingBuyButton)
				{
					// The hold sound starts once per hold; the reference is dropped on release.
					if (m_lockHoldAudioSource == null)
					{
						m_lockHoldAudioSource = SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.LockHold);
					}
					// Space drops by 5 radians per second and is clamped at 0. Below 0.01 the ring
					// counts as fully charged, and its outer edge wobbles by sin(timer*25)*0.05
					// around 6.1.
					m_circleFilling.space = Mathf.Max(0f, m_circleFilling.space-m_fillingSpeed*Time.deltaTime);
					if (m_circleFilling.space <= 0.01f)
					{
						m_circleFilling.outRadius = m_radius + m_fillingThickness + (Mathf.Sin(m_boughtPowerTimer * m_boughtPowerSpeed))*m_boughtPowerAmplitude;
						m_boughtPowerTimer += Time.deltaTime;
					}
				}
				else
				{
					// Releasing on a full ring attempts the purchase with this id through the
					// challenge mode.
					if (m_circleFilling.space <= 0.01f)
					{
						// Unlocked
						if (!Game.challengeMode.BuySurvivalLevel(id))
						{
							// Clearing m_id in both outcomes makes the next UpdateLock for this
							// item run ReSetup, which rebuilds the ring and splitter.
							m_id = -1;
							Hide().Execute();
						}
						else
						{
							m_id = -1;
							m_unlockAnimation.Execute();
						}
					}
					else
					{
						// After an early release the ring drains back toward 2π. Each frame closes
						// 10×deltaTime of the remaining gap, about a sixth at 60 fps.
						m_circleFilling.space = Mathf.Lerp(m_circleFilling.space, Mathf.PI * 2, m_unfillingSpeed * Time.deltaTime);
						if (m_lockHoldAudioSource != null) m_lockHoldAudioSource.Stop();
					}
					m_lockHoldAudioSource = null;
				}
			}
		}

		public void ShakeIt()
		{
			// A shake already in progress is not restarted.
			if (!m_shakeErrorAnimation.isActive) m_shakeErrorAnimation.Execute();
		}

		private void ReSetup(int id, int cost, int minPlayers, int maxPlayers, string customMessage, bool loadingBar)
		{
			// A negative id means hide. m_id is stored at once so later calls see the lock as
			// empty, and a running show is stopped before the hide plays.
			if (id < 0)
			{
				m_id = id;
				if (Show().isActive) Show().Stop();
				if (!Hide().isActive) Hide().Execute ();
				return;
			}

			// While show or hide plays, the setup is skipped without touching m_id, so the
			// caller's next UpdateLock retries it.
			if (Show().isActive || Hide().isActive) return;


			m_id = id;
			m_cost = cost;
			m_boughtPowerTimer = 0f;
			// Reapplies the special palette color to the lock for the new item.
			color = StyleManager.currentPalette.special;

			m_lockedText.transform.localPosition = new Vector3(0f, 0.58f, -0.15f);
			// Longer captions shrink: 6 characters or fewer keep scale 0.275, and each extra
			// character takes off 0.02, so 10 characters give 0.195.
			m_lockedText.transform.localScale = Vector3.one * (0.275f - Mathf.Max(0, m_lockedText.textMesh.text.Length-6)*0.02f);

			// A null message shows the cost as points at scale 10. An empty one moves LOCKED to
			// the center and leaves the cost text as it was. Any other text replaces the cost at
			// scale 7.5.
			if (customMessage != null)
			{
				if (customMessage.Length == 0)
				{
					m_lockedText.transform.localPosition = new Vector3(0f, 0f, -0.15f);
				}
				else
				{
					m_costText.transform.localScale = Vector3.one * 0.15f / 0.02f;
					m_setCost.Set(customMessage);
				}
			}
			else
			{
				m_costText.transform.localScale = Vector3.one * 0.2f / 0.02f;
				m_setCost.Set(ChallengeMode.GetPointsString(m_cost));
			}
				m_costText.SetUndrlineActive(loadingBar);

				// For the player line, a forced text wins and -1 in either count blanks it.
				// maxPlayers 1 uses the one-player text. Equal counts pass e.g. "3" as the
				// parameter, and a range such as 2 and 4 passes "2-4".
				if (forceExtraTextThisFrame!= null)
				{
					m_setNumPlayers.Set(forceExtraTextThisFrame);
					forceExtraTextThisFrame = null;
				}
				else if (maxPlayers == -1 || minPlayers == -1)
				{
					m_setNumPlayers.Set(string.Empty);
				}
				else if (maxPlayers == 1)
				{
					m_setNumPlayers.Set(LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.SurvivalOnePlayer).stringText);
				}
				else if (minPlayers == maxPlayers)
				{
					m_setNumPlayers.Set(LocalizationManager.Get().GetTranslatedTextWithParameter(LocalizationManager.FlatHeroesText.SurvivalNumPlayers, minPlayers.ToString()).stringText);
				}
				else
				{
					m_setNumPlayers.Set(LocalizationManager.Get().GetTranslatedTextWithParameter(LocalizationManager.FlatHeroesText.SurvivalNumPlayers, minPlayers+"-"+maxPlayers).stringText);
				}

			// Restores the radii that the unlock burst and the charged wobble change.
			m_circleFrame.inRadius = m_radius;
			m_circleFrame.outRadius = m_radius + m_frameThickness;

			if (m_circleFilling != null)
			{
				m_circleFilling.inRadius = m_radius + m_frameThickness;
				m_circleFilling.outRadius = m_radius + m_fillingThickness;
				// The unlock animation hides this renderer and explodes the chunks, so both are
				// rebuilt for the new item.
				m_circleFilling.GetComponent<Renderer>().enabled = true;
				m_fillingSplitter.Reconstruct();
				m_fillingSplitter.parent.SetActive(false);
			}

			// An already visible disc means only the texts need swapping.
			if (m_background.gameObject.activeInHierarchy)
			{
				m_updateInfo.Stop();
				m_updateInfo.Execute();
			}
			else
			{
				Show().Execute();
			}
		}

		public override void SetColor (Color color)
		{
			base.SetColor (color);
			// The parts take fixed palette entries rather than the color passed in. The background
			// disc gets 0.93 alpha, the frame and cost use the attack color, and the caption,
			// player line and filling use the special color.
			Color colorTranslucent = StyleManager.currentPalette.background;
			Color colorSpecial = StyleManager.currentPalette.special;
			Color colorFrame = StyleManager.currentPalette.attack;
			colorTranslucent = new Color(colorTranslucent.r, colorTranslucent.g, colorTranslucent.b, 0.93f);
			Color colorContrast = Color.Lerp(colorTranslucent, colorSpecial, 0.65f);
			m_background.color = colorTranslucent;
			m_circleFrame.color = colorFrame;
			m_lockedText.color = colorSpecial;
			m_costText.color = colorFrame;
			m_numPlayersText.color = colorSpecial;
			if (m_circleFilling != null) m_circleFilling.color = colorSpecial;
		}
	}
}

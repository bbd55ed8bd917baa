/*
 * Draws a shield outline around a player and drives it through prebuilt action sequences. Init
 * builds either four quad sides (V0) or one RoundedQuad (V1) under a node parented to the owner.
 * GenerateActionsBase then creates the empty show, unshow, hide and damage-response lists, and
 * GenerateActions fills them for the chosen version. Callers fetch the show and unshow sequences
 * through Show and UnShow and run them. When a show finishes, DisapearCondition reads mode to
 * decide whether the hide sequence follows, and TakeDamage plays a sound with a colour flash.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class Shield : MonoBehaviour
    {
        /// <summary>
        /// Border width: the outer size is 1 + 0.14 = 1.14 in both versions.
        /// </summary>
        float thickness = 0.14f;
        /// <summary>
        /// Length of the show animation. In V0 each of the four sides grows in a quarter of it
        /// (0.075 s); in V1 the space sweep takes all of it.
        /// </summary>
        float generateTime = 0.3f;
        public float restTime = 0.2f;
        public float exitTime = 0.3f;
        /// <summary>
        /// In V0 the flash spends 30% of this going to responseColor (0.12 s) and 70% going back to
        /// the player colour (0.28 s). V1 uses 30% for each of its two colour steps.
        /// </summary>
        public float reflectTime = 0.4f;

        public Color responseColor = new Color(0f, 1f, 1f, 0f);

        /// <summary>
        /// Read by Init, GenerateActions and SetColor, so set it before Init; those methods only
        /// build the arrays or quad for the version chosen at that time.
        /// </summary>
        public Version version = Version.V1;

        PlayerStats m_owner;
        GameObject m_mainNode;
        GameObject m_quadPrefab;
        GameObject[] m_sides;

        Renderer[] m_renderers;

        RoundedQuad m_roundedQuad;

        /// <summary>
        /// NoShield blocks showing. AutoHide hides after every show. Mantain stays up until Hide is
        /// called. HideAndMantain hides once at the end of the next show and then becomes Mantain.
        /// </summary>
        public enum Mode
        {
            NoShield,
            AutoHide,
            Mantain,
            HideAndMantain
        }

        public Mode mode = Mode.AutoHide;

        /// <summary>
        /// m_show wraps m_showAction so that it only runs when mode allows. All five are created in
        /// GenerateActionsBase and filled in GenerateActions.
        /// </summary>
        private ShowCondition m_show = null;
        private ActionList m_showAction = null;
        private ActionList m_unshow = null;
        private ActionList m_hide = null;
        private ActionList m_avoidDamage = null;

        public bool hidding { get { return m_hide.isActive; } }

        /// <summary>
        /// The weapon from the last TakeDamage call, used so the same weapon cannot retrigger a
        /// flash that is already running.
        /// </summary>
        Component m_lastWeapon = null;
        private ColorMaterialInterpolation[] m_colorResponse;
        private ColorMaterialInterpolation[] m_colorCalmDown;
        private LemonObject.ColorObjectInterpolation m_colorCalmDownRounded;
        /// <summary>
        /// The renderer whose enabled flag IsActive reads: the first V0 side or the V1 quad. It
        /// stays null until GenerateActions runs.
        /// </summary>
        private Renderer m_rendererVisibilityCheck = null;
        public enum Version
        {
            V0,
            V1
        }

        public void Init(flatHeroes.PlayerStats player)
        {
            m_owner = player;

            m_quadPrefab = Resources.Load("PivotedQuad", typeof(GameObject)) as GameObject;

            // Child of the owner at zero local offset and unit scale, so the shield follows and
            // scales with the player; all shield geometry hangs under it.
            m_mainNode = new GameObject("shield_mainNode");
            m_mainNode.transform.parent = m_owner.transform;
            m_mainNode.transform.localPosition = Vector3.zero;
            m_mainNode.transform.localScale = Vector3.one;
            m_mainNode.transform.rotation = Quaternion.identity;

		    switch (version)
		    {
			    case Version.V0:

                    m_sides = new GameObject[4];
                    m_renderers = new Renderer[4];

                    m_colorResponse = new ColorMaterialInterpolation[4];
                    m_colorCalmDown = new ColorMaterialInterpolation[4];

                    for (int i = 0; i < 4; i++)
				    {
					    m_sides[i] = GameObject.Instantiate(m_quadPrefab) as GameObject;
					    m_renderers[i] = m_sides[i].GetComponentInChildren<Renderer>();

						m_sides[i].transform.parent = m_mainNode.transform;
				    }
			        break;
		        case Version.V1:

					m_roundedQuad = RoundedQuad.GenerateGameObject();

					// Inner square 1 x 1 and outer 1.14 x 1.14, so the ring is thickness wide.
					m_roundedQuad.inWidth = 1f;
					m_roundedQuad.inHeight = m_roundedQuad.inWidth;
					m_roundedQuad.outWidth = m_roundedQuad.inWidth + thickness;
					m_roundedQuad.outHeight = m_roundedQuad.outWidth;

					m_roundedQuad.inCornerRadius = StyleManager.Get().playerRoundness;
					m_roundedQuad.inCornerRadius = StyleManager.Get().playerRoundness;

					m_roundedQuad.MakeOutsideRadiusRelativeToInside();

					m_roundedQuad.material.shader = ShaderUtils.diffuse;

					// Starts at -2π, the value the show sequence animates from and resets to, so
					// the quad is already in its pre-show state.
					m_roundedQuad.space = -Mathf.PI * 2f;

                    m_roundedQuad.color = StyleManager.currentPalette.special;

					m_roundedQuad.Init();

					m_roundedQuad.transform.SetParentAndReset(m_mainNode.transform);

			        break;
		    }

            m_lastWeapon = null;

            GenerateActionsBase();
            GenerateActions();
        }

        /// <summary>
        /// Creates fresh empty lists. Calling it again replaces them, and callers that still hold
        /// an earlier Show or UnShow result keep the old objects.
        /// </summary>
        public void GenerateActionsBase()
        {
            m_showAction = new ActionList();
            m_showAction.name = "shield: show core";
            m_show = new ShowCondition(this, m_showAction);
            m_show.name = "shield: show";
            RewindAction unhide = new RewindAction(m_showAction, -0.4f);
            unhide.startTime = 0f;
            // The rewind starts from whatever time m_showAction has reached, so unshowing part-way
            // through goes back from that point.
            unhide.useCurrrentActionTimeAsStart = true;
            unhide.name = "shield: unshow";
            m_unshow = new ActionList();
            m_unshow.Add(unhide);
            m_hide = new ActionList();
            m_hide.name = "shield: hide";
            m_avoidDamage = new ActionList();
            m_avoidDamage.name = "shield: avoid damage";
        }

        /// <summary>
        /// Appends steps to the lists from GenerateActionsBase and uses the geometry Init built for
        /// the current version. Calling it again adds more steps rather than replacing the existing
        /// ones.
        /// </summary>
        public void GenerateActions()
        {
            switch (version)
            {
                case Version.V0:

                    float insideSize = 1f;
                    float fullSize = insideSize + thickness;
                    Vector3 start = new Vector3(thickness, 0f, insideSize);
                    Vector3 end = new Vector3(thickness, fullSize, insideSize);
                    float quarterTime = generateTime / 4f;

                    Color playerColor = StyleManager.Get().GetSpecialColor();
			        
                    ActionParallelList initActionParallel = new ActionParallelList();
                    m_showAction.Add(initActionParallel);
                    initActionParallel.Add(new SetRotationAction(m_mainNode.transform, Quaternion.identity));

                    // Each side sits half the outer size from the centre: (1 + 0.14) / 2 = 0.57
                    // across the border and 0.5 along it.
                    float position = (1 + thickness) / 2f;
                    float half = (1f)/ 2f;
                    float z = -0.02f;

                    initActionParallel.Add(new SetPositionAction(m_sides[0].gameObject.transform, new Vector3(-position, -half, z)));
                    initActionParallel.Add(new SetPositionAction(m_sides[1].gameObject.transform, new Vector3(-half, position, z)));
                    initActionParallel.Add(new SetPositionAction(m_sides[2].gameObject.transform, new Vector3(position, half, z)));
                    initActionParallel.Add(new SetPositionAction(m_sides[3].gameObject.transform, new Vector3(half, -position, z)));

                    // Side 0 keeps zero rotation; sides 1 to 3 turn -90, 180 and -270 degrees, so
                    // each pivoted quad runs along a different edge.
                    initActionParallel.Add(new SetRotationAction(m_sides[1].gameObject.transform, new Vector3(0f, 0f, -90f)));
                    initActionParallel.Add(new SetRotationAction(m_sides[2].gameObject.transform, new Vector3(0f, 0f, 180f)));
                    initActionParallel.Add(new SetRotationAction(m_sides[3].gameObject.transform, new Vector3(0f, 0f, -270f)));

                    m_showAction.Add(new ActivateRenderer(m_mainNode.GetComponent<Renderer>(), true));
                    m_showAction.Add(new SoundLibrary.PlaySoundActionDeprecated(SoundLibrary.EffectList.ShieldShow));

                    for (int i = 0; i < 4; i++) 
                    {
                        GameObject obj = m_sides[i];
                        // Each show resets every side to scale (0.14, 0, 1). The sides then grow
                        // one after another to 1.14 in y, 0.075 s each, in the order they are
                        // added.
                        initActionParallel.Add(new SetScaleAction(obj.gameObject.transform, start));

                        obj.transform.localRotation = Quaternion.identity;
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = start;
                        ScaleInterpolation expandObj = new ScaleInterpolation(obj.transform, end, quarterTime, Ease.InSin);
                        m_showAction.Add(expandObj);

                        m_renderers[i].material.color = playerColor;
                    }
                    m_rendererVisibilityCheck = m_renderers[0];

                    // The exit axis (right or up) and the ±90 degree direction are chosen once
                    // here, so every hide of this shield turns the same way.
                    Vector3 axis = Vector3.right;
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        axis = Vector3.up;
                    }
                    float degrees = 90f * Utils.BoolToSign(UnityEngine.Random.Range(0, 2) == 0);
                    RotationInterpolation rotate = new RotationInterpolation(m_mainNode.transform, axis * degrees, exitTime, Ease.Linear);

                    // Hide sequence: wait restTime, rotate over exitTime, then switch the renderer
                    // off and flatten every side to scale (1, 0, 0).
                    m_hide.Add(new WaitAction(restTime));
                    m_hide.Add(rotate);
                    ActionParallelList hide = new ActionParallelList();
                    m_hide.Add(hide);
                    hide.Add(new ActivateRenderer(m_mainNode.GetComponent<Renderer>(), false));
                    // Added last, so the hide decision is made once the show has finished, using
                    // the mode at that moment.
                    m_showAction.Add(new DisapearCondition(this, m_hide, Action.dummy));

                    ActionParallelList response = new ActionParallelList();
                    ActionParallelList calmDown = new ActionParallelList();
                    for (int i = 0; i < m_sides.Length; i++)
                    {
                        GameObject obj = m_sides[i];
                        Material mat = m_renderers[i].material;
                        // Both colour steps start from the material's current colour, so a hit
                        // during a flash blends on from wherever the colour is.
                        m_colorResponse[i] = new ColorMaterialInterpolation(mat, responseColor, reflectTime * 0.3f, Ease.OutQuad);
                        m_colorResponse[i].useCurrentValueAsStart = true;
                        response.Add(m_colorResponse[i]);

                        m_colorCalmDown[i] = new ColorMaterialInterpolation(mat, responseColor, playerColor, reflectTime * 0.7f, Ease.OutQuad);
                        m_colorCalmDown[i].useCurrentValueAsStart = true;
                        calmDown.Add(m_colorCalmDown[i]);

                        hide.Add(new SetScaleAction(obj.transform, Vector3.right));
                    }

                    m_avoidDamage.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.ShieldAbsorbAttack));
                    m_avoidDamage.Add(response);
                    m_avoidDamage.Add(calmDown);

                    break;
                case Version.V1:
                    m_rendererVisibilityCheck = m_roundedQuad.GetComponent<Renderer>();

                    // Resets the rotation and sets space back to -2π. The same instance is reused
                    // in turnOn, m_hide and m_unshow, so editing it affects all three.
                    ActionParallelList prepareForShow = new ActionParallelList();
                    prepareForShow.Add(new SetRotationAction(m_roundedQuad.transform, Quaternion.identity));
                    prepareForShow.Add(new RoundedQuad.SetSpace(m_roundedQuad, -Mathf.PI * 2f));

                    ActionParallelList turnOn = new ActionParallelList();
                    turnOn.Add(prepareForShow);
                    turnOn.Add(new ActivateRenderer(m_rendererVisibilityCheck, true));
                    turnOn.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.ShieldShow, gameObject));
                    // Reveals the outline by sweeping space from -2π to 0 over 0.3 s. This runs in
                    // parallel with the reset, the renderer switch-on and the sound.
                    turnOn.Add(new RoundedQuad.SpaceInterpolation(m_roundedQuad, -Mathf.PI * 2f, 0f, generateTime, Ease.OutCubic));

                    m_roundedQuad.color = StyleManager.currentPalette.special;
					
                    m_showAction.Add(turnOn);


                    Vector3 axisV1 = Vector3.right;
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        axisV1 = Vector3.up;
                    }
                    float degreesV1 = 90f * Utils.BoolToSign(UnityEngine.Random.Range(0, 2) == 0);

                    RotationInterpolation rotateV1 = new RotationInterpolation(m_roundedQuad.transform, axisV1 * degreesV1, exitTime, Ease.Linear);

                    m_hide.Add(new WaitAction(restTime));
                    m_hide.Add(rotateV1);
                    // Switch off and then reset, so the next show starts unrotated at -2π.
                    m_hide.Add(new ActivateRenderer(m_rendererVisibilityCheck, false));
                    m_hide.Add(prepareForShow);
                    m_showAction.Add(new DisapearCondition(this, m_hide, Action.dummy));

                    // Unshow first rewinds the show, then resets the quad and hides its renderer.
                    m_unshow.Add(prepareForShow);
                    m_unshow.Add(new ActivateRenderer(m_rendererVisibilityCheck, false));

                    m_colorCalmDownRounded = new StyleManager.ColorFHObjectInterpolation(m_roundedQuad, Palette.ColorType.Special, reflectTime * 0.3f, Ease.OutQuad);

					m_avoidDamage.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.ShieldAbsorbAttack, gameObject));
                    // Flashes to the Enemy palette colour over 0.4 × 0.3 = 0.12 s, then goes back
                    // to Special over another 0.12 s.
                    m_avoidDamage.Add(new StyleManager.ColorFHObjectInterpolation(m_roundedQuad, Palette.ColorType.Enemy, reflectTime * 0.3f, Ease.OutQuad));
                    m_avoidDamage.Add(m_colorCalmDownRounded);
                    break;
            }
        }

        public class ShowCondition : ConditionalAction
        {
		    public Shield target;

		    public ShowCondition(Shield target, Action showAction) : base(showAction, dummy)
		    {
			    this.target = target;
		    }

		    protected override bool ConditionCheck()
		    {
			    return target.mode != Shield.Mode.NoShield;
		    }
        }

        public class DisapearCondition : ConditionalAction
        {
		    public Shield target;

		    public DisapearCondition(Shield target, Action actionA, Action actionB) : base(actionA, actionB)
		    {
			    this.target = target;
		    }

		    /// <summary>
		    /// HideAndMantain acts once: this check turns it into Mantain and returns true, so only
		    /// the next finished show hides. AutoHide hides every time, while Mantain and NoShield
		    /// run actionB.
		    /// </summary>
		    protected override bool ConditionCheck()
		    {
			    if (target.mode == Shield.Mode.HideAndMantain)
			    {
				    target.mode = Shield.Mode.Mantain;
				    return true;
			    }
			    return target.mode == Shield.Mode.AutoHide;
		    }
        }

        /// <summary>
        /// If a flash is already running, a hit from a different weapon restarts it through
        /// ExecuteMolon, but repeat hits from the same weapon are ignored. With no flash running,
        /// any hit starts one. For example, A hitting twice in one flash retriggers nothing, then B
        /// restarts it.
        /// </summary>
        public void TakeDamage(Component weapon)
        {
            if (m_avoidDamage.IsActive())
            {
                if (weapon != m_lastWeapon)
                {
                    m_avoidDamage.ExecuteMolon();
                }
            }
            else
            {
                m_avoidDamage.Execute();
            }
            m_lastWeapon = weapon;
        }

        /// <summary>
        /// Only acts in Mantain mode. If the owner is alive, it starts hiding when the shield is
        /// visible and not already hiding. If the owner is dead, it switches to HideAndMantain, so
        /// the next completed show hides once.
        /// </summary>
        public void Hide()
        {
            if (mode == Mode.Mantain)
            {
                if (m_owner.IsAlive())
                {
                    if (IsActive() && !m_hide.isActive)
                    {
                        m_hide.Execute();
                    }
                }
                else
                {
                    mode = Mode.HideAndMantain;
                }
            }
        }

        public Action Show()
        {
            return m_show;
        }

        public Action UnShow()
        {
            return m_unshow;
        }

        /// <summary>
        /// Needs GenerateActions to have run, since it reads m_rendererVisibilityCheck.
        /// </summary>
        public bool IsActive()
        {
            return m_rendererVisibilityCheck.GetComponent<Renderer>().enabled && mode != Mode.NoShield;
        }

        public void Restart()
        {
            m_showAction.Stop();
            m_avoidDamage.Stop();
        }

        /// <summary>
        /// Pauses the show and damage sequences so UnFreeze can resume them from the same point;
        /// the hide sequence is not paused.
        /// </summary>
        public void Freeze()
        {
            m_showAction.Pause();
            m_avoidDamage.Pause();
        }

        public void UnFreeze()
        {
            m_showAction.Resume();
            m_avoidDamage.Resume();
        }

        /// <summary>
        /// V0 retargets each calm-down step, so later flashes settle on the new colour, and also
        /// recolours the side renderers now. V1 only sets the quad colour.
        /// </summary>
        public void SetColor(Color color)
        {
            switch (version)
            {
                case Version.V0:
                    for (int i = 0; i < m_sides.Length; i++)
                    {
                        m_colorCalmDown[i].Set(responseColor, color, reflectTime * 0.7f, Ease.OutQuad);
                    }

                    foreach (GameObject obj in m_sides)
                    {
                        Renderer renderer = obj.GetComponentInChildren(typeof(Renderer)) as Renderer;
                        if (renderer != null)
                        {
                            renderer.material.color = color;
                        }
                    }
                    break;
                case Version.V1:

                    m_roundedQuad.color = color;
                    break;
            }
        }
    }
}

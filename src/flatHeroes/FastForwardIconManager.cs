/*
 * Speeds up gameplay while the Skip input is held and shows an on-screen icon while it does. In
 * Action mode one target action, plus any secondary actions added after it, gets its timeFactor
 * driven by a per-frame ramp between 1 and 4. SetTarget restores their earlier factors when the
 * target changes. In Unity mode the same ramp drives an override of the frame time scale through
 * TimeManager. The nested actions let action sequences set the target or branch on whether fast
 * forward is engaged.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using lemon;
using lemon.flat;
using Rewired;

namespace flatHeroes
{
public class FastForwardIconManager : MonoBehaviour {
	
	private static FastForwardIconManager ms_instance = null;
	
	/// <summary>
	/// The single action being accelerated in Action mode; null means no target.
	/// </summary>
	public Action targetAction { get; private set; }
	/// <summary>
	/// Current speed multiplier, kept between 1 and 4 by Update.
	/// </summary>
	public float timeFactor { get; private set; }

    public enum Mode
    {
        Action,
        Unity
    }

	public Mode mode;
    public FastForwardIcon fastForwardIcon;
    /// <summary>
    /// While true, holding Skip has no effect and the factor decays back toward 1.
    /// </summary>
    public bool block;

    private bool m_isActive;

	/// <summary>
	/// The target's timeFactor recorded when it became the target, restored by SetTarget.
	/// </summary>
	private float m_intitalTimeFactor;
	/// <summary>
	/// Parallel list with the one below: entry i holds the timeFactor that secondary action i had
	/// when it was added.
	/// </summary>
	private List<Action> m_secondaryActions = new List<Action>(8);
	private List<float> m_initialSecondaryActionsTimefactor = new List<float>(8);
    private RewindAction m_rewindShow;

    private Action m_activateAndShowIcon;
    private Action m_hideAndDeactivateIcon;

    void Awake()
	{
		ms_instance = this;
	}
    
    /// <summary>
    /// Must run before SetTarget, because the show and hide actions used there are created here.
    /// </summary>
    public void Init()
    {
        targetAction = null;
        timeFactor = 1f;

        fastForwardIcon.Init(FastForwardIcon.AnimationType.ContinuousShape, FastForwardIcon.IconVersion.v1);
        fastForwardIcon.transform.localScale = Vector3.one * 0.05f;
		fastForwardIcon.transform.parent = transform;
		Renderer[] renderers = fastForwardIcon.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			ChangeColorPaletteAction.Get().AddRenderer(renderers[i]);
		}
		fastForwardIcon.SetColor(StyleManager.Get().GetSpecialColor());

        m_activateAndShowIcon = new ActivateAndShowAction(fastForwardIcon);
        m_hideAndDeactivateIcon = new HideAndDeactivateAction(fastForwardIcon);
    }

    public static FastForwardIconManager Get()
    {
        return FastForwardIconManager.ms_instance;
    }

    /// <summary>
    /// An action step that makes its target the fast-forward target when it runs.
    /// </summary>
    public class SetTargetAction : Action
    {
        public Action target;
        public SetTargetAction(Action target)
        {
            this.target = target;
        }
        protected override ActionStatus Step()
        {
            FastForwardIconManager.Get().SetTarget(target);
            return base.Step();
        }
    }

    public class HasTargetAndActiveConditionalAction : ConditionalAction
    {
        public Action target;
        public float minActiveThreshold;
        public HasTargetAndActiveConditionalAction(Action actionA, Action actionB, Action target, float minActiveThreshold) : base(actionA, actionB)
        {
            this.target = target;
            this.minActiveThreshold = minActiveThreshold;
        }
        /// <summary>
        /// True only when this target is the current one and the factor has reached the threshold.
        /// </summary>
        protected override bool ConditionCheck()
        {
            var ffManager = FastForwardIconManager.Get();
            return ffManager.targetAction == target && ffManager.timeFactor >= minActiveThreshold;
        }
    }

    public class IsActiveAndFFdignConditionalAction : ConditionalAction
    {
        public float minActiveThreshold;
        public IsActiveAndFFdignConditionalAction(Action actionA, Action actionB, float minActiveThreshold) : base(actionA, actionB)
        {
            this.minActiveThreshold = minActiveThreshold;
        }
        protected override bool ConditionCheck()
        {
            var ffManager = FastForwardIconManager.Get();
            // Like the class above, but any non-null target counts.
            return ffManager.targetAction != null && ffManager.timeFactor >= minActiveThreshold;
        }
    }

    public void SetTarget(Action action)
	{
		SetTarget(action, true);
	}

	/// <summary>
	/// Returns early for the current target, so the recorded initial factor is not overwritten with
	/// an already raised value. The old target and secondaries get their recorded factors back only
	/// when restorePreviousTimeFactor is set. The secondary lists are cleared either way.
	/// </summary>
	public void SetTarget(Action action, bool restorePreviousTimeFactor)
	{
		if (action == this.targetAction)
		{
			return;
		}
		if (this.targetAction != null && restorePreviousTimeFactor)
		{
			this.targetAction.timeFactor = this.m_intitalTimeFactor;
			for (int i = 0; i < this.m_secondaryActions.Count; i++)
			{
				this.m_secondaryActions[i].timeFactor = this.m_initialSecondaryActionsTimefactor[i];
			}
		}
		this.m_secondaryActions.Clear();
		this.m_initialSecondaryActionsTimefactor.Clear();
		if (action == null)
		{
            m_hideAndDeactivateIcon.Execute();
			// Zero here lasts one frame at most in Action mode, because Update clamps the factor
			// back up to 1.
			this.timeFactor = 0f;
		}
		else
		{
			Camera mainCamera = CameraUtils.main;
			// The icon show action runs only when going from no target to a target, not when
			// swapping targets.
			if (this.targetAction == null)
			{
                m_activateAndShowIcon.Execute();
			}
			this.m_intitalTimeFactor = action.timeFactor;
			this.fastForwardIcon.SetPosition2D((float)mainCamera.pixelWidth * 0.04f, (float)mainCamera.pixelHeight * 0.05f, 8f);
		}
		this.targetAction = action;
		fastForwardIcon.SetColor(StyleManager.currentPalette.special);
	}

	public void AddSecondaryTarget(Action action)
	{
		// Secondary actions are ignored when there is no primary target.
		if (this.targetAction == null)
		{
			return;
		}
		this.m_secondaryActions.Add(action);
		this.m_initialSecondaryActionsTimefactor.Add(action.timeFactor);
	}
	
	public void SetNoTarget()
	{
		SetTarget(null);
	}
	
	/// <summary>
	/// The rates are per frame, not per second. Rising from 1 to 4 at 2% takes about 70 frames, and
	/// falling from 4 to 1 at 4% takes about 34.
	/// </summary>
	void Update() {
        switch (mode)
        {
            case Mode.Action:
                // Counts as held when the Skip query returns anything other than -1.
                if (targetAction != null && !block && MenuInput.GetButton("Skip") != -1)
                {
                    this.timeFactor *= 1.02f;
                    ShowFFSymbol();
                }
                else
                {
                    this.timeFactor *= 0.96f;
                    HideFFSymbol();
                }
                this.timeFactor = Mathf.Clamp(this.timeFactor, 1f, 4f);
                if (targetAction != null)
                {
                    Camera mainCamera = CameraUtils.main;
                    fastForwardIcon.SetPosition2D((float)mainCamera.pixelWidth * 0.04f, (float)mainCamera.pixelHeight * 0.05f, 8f);
                    targetAction.timeFactor = this.timeFactor;
                    for (int i = 0; i < this.m_secondaryActions.Count; i++)
                    {
                        this.m_secondaryActions[i].timeFactor = this.timeFactor;
                    }
                    // Once the target has finished, SetTarget(null) restores the saved factors and
                    // hides the icon.
                    if (!this.targetAction.IsActive())
                    {
                        SetNoTarget();
                    }
                }
                break;
            case Mode.Unity:
                // Starts from Unity's global time scale rather than from timeFactor.
                float timeSaved = Time.timeScale;
                float currentTimeScale = timeSaved;

                if (targetAction != null && !block && MenuInput.GetButton("Skip") != -1)
                {
                    currentTimeScale *= 1.02f;
                    ShowFFSymbol();
                }
                else
                {
                    // With Skip released at scale 1 or below, nothing is changed and the icon is
                    // not hidden here.
                    if (currentTimeScale > 1)
                    {
                        currentTimeScale *= 0.96f;
                        currentTimeScale = Mathf.Max(currentTimeScale, 1f);
                        HideFFSymbol();
                    }
                }
                currentTimeScale = Mathf.Min(currentTimeScale, 4f);

                // Writes the override only when the scale actually changed this frame.
                if (timeSaved != currentTimeScale)
                {
                    TimeManager.Get().overrideFrameScaleTime = currentTimeScale;
                }

                this.timeFactor = currentTimeScale;
                break;
        }
    }

    /// <summary>
    /// The m_isActive flag ensures the activate animation starts only once per press; any running
    /// deactivate animation is stopped first.
    /// </summary>
    public void ShowFFSymbol()
    {
        if (!m_isActive)
        {
            var cam = CameraUtils.main;
            m_isActive = true;
            fastForwardIcon.SetPosition2D((float)cam.pixelWidth * 0.04f, (float)cam.pixelHeight * 0.05f, 8f);
            fastForwardIcon.DeactivateSymbol().Stop();
            fastForwardIcon.gameObject.SetActive(true);
            fastForwardIcon.ActivateSymbol().ExecuteMolon();
        }
    }

    public void HideFFSymbol()
    {

        if (m_isActive)
        {
            m_isActive = false;
            fastForwardIcon.ActivateSymbol().Stop();
            fastForwardIcon.DeactivateSymbol().ExecuteMolon();
        }
    }

    public bool IsActive()
    {
        return m_isActive;
    }
}
}

/*
 * Runs a timed shooting mode around a player as a ring-shaped Circle component. Init must be
 * called with the owner before anything else: it builds the child circles, the morphing shape and
 * its contours, and the reusable animations. Use, Finish, Deactivate and the player death and
 * revive hooks only request a State through SetState. Update then advances that state each frame,
 * starting or waiting on the prebuilt actions. While the state is Active, Update reads aim or
 * charge input from the PlayerController and fires pooled bullets in bursts of numBullets. The
 * ring's gap shows burst and cooldown progress, and the timer circle's gap shows elapsed time
 * against timeLimit.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
  public class RangeAttack : Circle
  {
    /// <summary>
    /// Parallel action that blends m_scenarioToCircle from 0 to 1 while keeping the scenario-side
    /// contours matched to the current scenario width. animationTime is read only in the
    /// constructor, so changing the field afterwards does not change the blend duration.
    /// </summary>
    public class AwesomeGainAnimation : lemon.ActionParallelList
    {
      private RangeAttack m_target;

      public float animationTime = 0.9f;

      private lemon.Action m_followScenario;

      public AwesomeGainAnimation(RangeAttack target)
      {
        m_target = target;
        this.Add(m_target.m_scenarioToCircle.GenerateBlendInterpolation(0.0f, 1.0f,
              animationTime, lemon.Ease.InSin));

        // The follow action is not added to this list. It is driven by hand from Seek through
        // ExecuteMolon.
        m_followScenario = new FollowScenarioToTheEndOfTheWorldAndBeyond(m_target);
      }

      protected override void OnStart()
      {
        // Resets alpha to fully opaque and keeps the current RGB, so every gain starts visible.
        m_target.m_scenarioToCircle.color = new Color(m_target.m_scenarioToCircle.color.r,
            m_target.m_scenarioToCircle.color.g,
            m_target.m_scenarioToCircle.color.b, 1.0f);
        // The shape is shown only when timeFactor is positive. With zero or negative timeFactor it
        // stays hidden.
        m_target.m_scenarioToCircle.gameObject.SetActive(timeFactor > 0.0f);

        ScenarioArea scenario = Game.Get().GetScenarioArea();

        m_target.m_scenarioToCircle.transform.position = new Vector3(0.0f, 0.0f, 0.001f);
        // Both player contours are moved 1.003 units toward negative Z from the owner's position.
        Vector3 frontOffset = Vector3.back * 1.003f;

        // The current width is doubled, and the inner and outer rectangles sit half a wall either
        // side of it. For example, current width 5 and wallThickness 0.5 give width 10, inner size
        // 9.5 and outer size 10.5.
        float width = scenario.GetCurrentWidth() * 2.0f;

        m_target.m_scenarioIn.size  = width - scenario.wallThickness;
        m_target.m_scenarioOut.size = width + scenario.wallThickness;
        m_target.m_playerCircleOut.transform.position = m_target.m_owner.transform.position + frontOffset;
        m_target.m_playerCircleOut.transform.localScale = m_target.m_owner.transform.localScale;
        // The contours copy the owner's position and scale and are then flagged so their geometry
        // is rebuilt.
        m_target.m_playerCircleOut.SetNeedToUpdate(true);
        m_target.m_playerCircleIn.transform.position = m_target.m_owner.transform.position + frontOffset;
        m_target.m_playerCircleIn.transform.localScale = m_target.m_owner.transform.localScale;
        m_target.m_playerCircleIn.SetNeedToUpdate(true);

        base.OnStart();
      }

      /// <summary>
      /// The gain animation overrides Seek rather than Step. Each seek first steps the follow
      /// action, so the scenario rectangles are resized before the blend advances.
      /// </summary>
      public override ActionStatus Seek(float time, out float timeTaken)
      {
        m_followScenario.ExecuteMolon();
        return base.Seek(time, out timeTaken);
      }

      protected override void OnFinish()
      {
        base.OnFinish();

        m_target.m_scenarioToCircle.gameObject.SetActive(false);
        // Restores the ring to radius ± thickness/2. With the defaults 1.0 and 0.15 this gives
        // outRadius 1.075 and inRadius 0.925.
        m_target.outRadius = m_target.radius + m_target.thickness * 0.5f;
        m_target.inRadius = m_target.radius - m_target.thickness * 0.5f;
      }
    }

    /// <summary>
    /// Action that resizes both scenario rectangles to the current scenario width every step and
    /// marks the shape's vertices for a rebuild.
    /// </summary>
    public class FollowScenarioToTheEndOfTheWorldAndBeyond : lemon.Action
    {
      private RangeAttack m_target;

      public FollowScenarioToTheEndOfTheWorldAndBeyond(RangeAttack target)
      {
        m_target = target;
      }

      protected override ActionStatus Step() {
        ScenarioArea scenario = Game.Get().GetScenarioArea();
        float width = scenario.GetCurrentWidth() * 2.0f;
        // True when the stored inner size already equals the new target within 1e-5, meaning the
        // width has not changed since the last step.
        bool endedDesappear
          = Mathf.Abs(width - scenario.wallThickness - m_target.m_scenarioIn.size) < 0.00001f;

        m_target.m_scenarioIn.size  = width - scenario.wallThickness;
        m_target.m_scenarioOut.size = width + scenario.wallThickness;

        m_target.m_scenarioToCircle.hasToUpdateVertices = true;

        // The || binds before ?:. The action keeps running while the scenario is expanding or its
        // width is unchanged, and stops on a step where the width changed without expanding.
        return scenario.IsExpanding() || endedDesappear ?  
          ActionStatus.Running : ActionStatus.Stopped;
      }

      /// <summary>
      /// Stopping hides the morphing shape, even if the blend that uses it is still running.
      /// </summary>
      protected override void OnFinish()
      {
        m_target.m_scenarioToCircle.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Reverse of the gain. In parallel it plays the loss sound, blends the shape from 1 to 0, and
    /// refills the timer circle. Step drives the follow action.
    /// </summary>
    public class AwesomeLossAnimation : lemon.ActionParallelList
    {
      private RangeAttack m_target;

      public float animationTime = 0.9f;

      private lemon.Action m_followScenario;

      public AwesomeLossAnimation(RangeAttack target)
      {
        m_target = target;

        this.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.AwesomeEffectLost));
        this.Add(m_target.m_scenarioToCircle.GenerateBlendInterpolation(1.0f, 0.0f,
          animationTime, lemon.Ease.OutSin));

        // Runs for half of animationTime, which is 0.45 s with the default 0.9, with both angle
        // arguments at 2π. getCurrentValueAsStart makes it start from the circle's current value.
        lemon.Circle.FillCircleActionCCW timerFill
          = new lemon.Circle.FillCircleActionCCW(m_target.m_timerCircle
          , animationTime * 0.5f, Mathf.PI * 2.0f, Mathf.PI * 2.0f);
        timerFill.getCurrentValueAsStart = true;

        this.Add(timerFill);

        m_followScenario = new FollowScenarioToTheEndOfTheWorldAndBeyond(m_target);
      }

      protected override void OnStart()
      {
        m_target.m_scenarioToCircle.gameObject.SetActive(true);
        ScenarioArea scenario = Game.Get().GetScenarioArea();

        m_target.m_scenarioToCircle.transform.rotation = Quaternion.identity;
        // Unlike the gain path, this uses GetWidth undoubled. The outer rectangle is the full
        // width and the inner one is the width minus one wall.
        m_target.m_scenarioIn.size = scenario.GetWidth() - scenario.wallThickness;
        m_target.m_scenarioOut.size = scenario.GetWidth();
        // The player contours take the owner's position here without the front offset used by the
        // gain animation.
        m_target.m_playerCircleOut.transform.position = m_target.m_owner.transform.position;
        m_target.m_playerCircleOut.transform.localScale = m_target.m_owner.transform.localScale;
        m_target.m_playerCircleOut.SetNeedToUpdate(true);
        m_target.m_playerCircleIn.transform.position = m_target.m_owner.transform.position;
        m_target.m_playerCircleIn.transform.localScale = m_target.m_owner.transform.localScale;
        m_target.m_playerCircleIn.SetNeedToUpdate(true);
        // The ring radii are zeroed while the loss plays. OnFinish calls Restart, which keeps them
        // at zero.
        m_target.outRadius = 0.0f;
        m_target.inRadius = 0.0f;

        base.OnStart();
      }

      /// <summary>
      /// The loss animation drives the follow action from Step, whereas the gain animation does it
      /// in Seek.
      /// </summary>
      protected override ActionStatus Step()
      {
        m_followScenario.ExecuteMolon();
        return base.Step();
      }

      protected override void OnFinish()
      {
        // Restart clears the cooldown, the burst counters, the timer circle and the ring. The
        // shape is then parked at Z = wallDepth + 0.1.
        base.OnFinish();
        m_target.Restart();
        m_target.m_scenarioToCircle.gameObject.SetActive(false);
        m_target.m_scenarioToCircle.transform.position = new Vector3(0.0f, 0.0f
            , Game.Get().GetScenarioArea().wallDepth + 0.1f);
      }
    }
    /// <summary>
    /// One uses the full Showing and Hidding animations. Multiple uses the quick show and quick
    /// hide paths, both in Use and in the Active hide branch.
    /// </summary>
    public enum Mode
    {
      One,
      Multiple,
    };

    /// <summary>
    /// Update advances each state, and SetState runs the entry work for the new one.
    /// </summary>
    public enum State
    {
      Showing,
      Hidding,
      QuickShowing,
      QuickHidding,
      Active,
      Deactivating,
      Deactive
    };

    /// <summary>
    /// In Fixed mode m_totalTime grows while Active and the timer ring is visible. Infinite hides
    /// the timer renderer and does not count time while Active.
    /// </summary>
    public enum TimeMode
    {
      Fixed,
      Infinite
    };

    /// <summary>
    /// True only in Showing, QuickShowing and Active.
    /// </summary>
    public bool isActive
    {
      get { return m_state == State.Showing || m_state == State.QuickShowing
        ||  m_state == State.Active; }
    }
    public Mode mode;
    public TimeMode timeMode;

    /// <summary>
    /// Wait applied after a full burst, or after a burst that was released before it was full.
    /// </summary>
    private float cooldown = 0.7f;
    /// <summary>
    /// Gap between consecutive bullets inside one burst.
    /// </summary>
    public float cooldownBullet = 0.03f;
    public float bulletLimit = 30;
    public int numBullets = 5;
    /// <summary>
    /// Seconds of Active time in Fixed mode before the mode ends itself.
    /// </summary>
    private float timeLimit = 25.0f;

    private PlayerStats m_owner;
    private PlayerController m_playerController;
    public Bullet bulletPrefab;

    private float m_totalBulletsFired;
    /// <summary>
    /// Bullets fired in the current burst, from 0 to numBullets. It returns to 0 when the aim stick
    /// is released.
    /// </summary>
    private int m_firedBullets;

    private float m_totalTime;
    /// <summary>
    /// Counts down only while Active and not frozen. Shooting is allowed once it is at or below
    /// zero.
    /// </summary>
    private float m_cdTimer;
    private float thickness = 0.15f, radius = 1.0f;
    private float timerRadious = 0.868f, timerThickness = 0.056f;
    private State m_state;

    /// <summary>
    /// Deferred requests. The hide flag is read only in Active, and the show flag only in Showing
    /// and QuickShowing.
    /// </summary>
    private bool m_hideWhenItWillBePossible;
    private bool m_showWhenItWillBePossible;

    /// <summary>
    /// Also true in the middle of a burst, while m_cdTimer still holds the short per-bullet gap.
    /// </summary>
    public bool canShootNow { get {return m_cdTimer <= 0
        || m_firedBullets < numBullets;}}
    bool m_frozen;
    bool m_intialized;
    /// <summary>
    /// Last input direction whose squared magnitude exceeded 0.1. It starts as +X, so the first
    /// shot always has a direction.
    /// </summary>
    Vector3 m_lastDirection;

    float m_thicknessTimer;
    public float thicknessRange = 1.0f;
    public float thicknessSpeed = 1.0f;

    /// <summary>
    /// Runs 0 to 1 over 0.2 s. While it is active it scales angleOffset in the Active state, and
    /// Disappear returns it.
    /// </summary>
    FloatInterpolation m_disappearInterplation;


  /// <summary>
  /// Quick hide and quick show actions are built once with zeroed arguments. QuickHide and the
  /// QuickShowing branch fill them in with Set before each run.
  /// </summary>
  ActionParallelList m_quickDissapearAction;
  ExpandCircleAction m_quickDissapearCircleAction;
  ExpandCircleAction m_quickDissapearTimerAction;

  ActionParallelList m_quickAppearAction;
  FillCircleActionCCW m_quickApearFillTimerAction;
  ExpandCircleAction m_quickApearCircleAction;


  ActionParallelList m_fadeOutAnimation;

  /// <summary>
  /// Effect-ring flash that scales up and fades out.
  /// </summary>
  ActionParallelList m_concentricCircle;
  public float l_time = 1.0f;
  public float l_concentricFactor = 1.0f;
  public float l_delay = 0.06f;
  public Ease l_styleA = Ease.OutBack;
  public Ease l_styleB = Ease.OutBack;

  /// <summary>
  /// Action that the Deactivating state waits on. It is null until a deactivation picks one.
  /// </summary>
  Action m_deactivatingAction;
  ActionParallelList m_showAwesome;
  AwesomeLossAnimation m_hideAwesome;
  Action m_unshow;


  public Circle m_effectCircle;
  public Circle m_timerCircle;

  /// <summary>
  /// Shape with two outer contours, the outer scenario rectangle and outer player circle, and two
  /// inner contours, the inner rectangle and inner player circle.
  /// </summary>
  Shape m_scenarioToCircle;
  QuadrilateralContour m_scenarioOut, m_scenarioIn;
  CircleContour m_playerCircleOut, m_playerCircleIn;

  /// <summary>
  /// m_quickHideAfterHide makes Deactivating play one more quick hide after its current action
  /// ends. m_deactivateAfterHide, set by Finish, lets QuickHidding move on to Deactive.
  /// </summary>
  bool m_quickHideAfterHide, m_deactivateAfterHide;

    public void Init(PlayerStats player)
    {
      m_intialized = true;

      // Uses 64 segments above 2000 px of screen width and 32 otherwise. The value is set before
      // base.Init and copied to every child circle and contour.
      numSegments = Screen.currentResolution.width > 2000 ? 64 : 32;

      base.Init();

      m_owner = player;
      m_frozen = false;
      // The owner must carry a PlayerController. Otherwise the as-cast yields null and the
      // RegisterInput call throws.
      m_playerController = m_owner.GetComponent(typeof(PlayerController))
        as PlayerController;

      m_playerController.RegisterInput(this);

      m_lastDirection = new Vector3(1,0,0);
      m_state = State.Deactive;

      Shader trasparentShader = Shader.Find("Transparent/Diffuse");

      m_deactivatingAction = null;

      m_scenarioOut = new QuadrilateralContour();
      m_scenarioOut.Init();
      m_scenarioIn = new QuadrilateralContour();
      m_scenarioIn.Init();

      m_playerCircleOut = new CircleContour();
      m_playerCircleOut.Init();
      m_playerCircleOut.numSegments = numSegments;
      // The player contours match the ring: 1.0 ± 0.075 gives 1.075 outer and 0.925 inner.
      m_playerCircleOut.radious = radius + thickness * 0.5f;

      m_playerCircleIn = new CircleContour();
      m_playerCircleIn.Init();
      m_playerCircleIn.numSegments = numSegments;
      m_playerCircleIn.radious = radius - thickness * 0.5f;

      m_scenarioToCircle = Shape.GenerateGameObject();
      m_scenarioToCircle.name = "scenario to circle";
      m_scenarioToCircle.SetOutContours(m_scenarioOut, m_playerCircleOut);
      m_scenarioToCircle.SetInContours(m_scenarioIn, m_playerCircleIn);
      m_scenarioToCircle.gameObject.SetActive(false);

      // The effect circle is loaded from the "circle" resource and parented to this object at unit
      // scale. It starts with radii 1.28/1.2 and is hidden until the flash plays.
      m_effectCircle =
        Instantiate(Resources.Load("circle", typeof(Circle))) as Circle;
      m_effectCircle.name = "effect circle";
      m_effectCircle.transform.parent = transform;
      m_effectCircle.numSegments = numSegments;
      m_effectCircle.Init();
      m_effectCircle.outRadius = 1.28f;
      m_effectCircle.inRadius = 1.2f;
      m_effectCircle.transform.localPosition = Vector3.zero;
      m_effectCircle.transform.localScale = Vector3.one;
      m_effectCircle.GetComponent<Renderer>().material.shader
        = trasparentShader;
      m_effectCircle.gameObject.SetActive(false);

      m_timerCircle =
        Instantiate(Resources.Load("circle", typeof(Circle))) as Circle;
      m_timerCircle.name = "timer circle";
      m_timerCircle.transform.parent = transform;
      m_timerCircle.numSegments = numSegments;
      m_timerCircle.Init();
      // The timer circle starts with zero radii. The a2 expand action or the QuickShowing branch
      // gives it its size.
      m_timerCircle.outRadius = 0.0f;
      m_timerCircle.inRadius = 0.0f;
      m_timerCircle.transform.localPosition = Vector3.zero;
      m_timerCircle.transform.localScale = Vector3.one;
      m_timerCircle.GetComponent<Renderer>().material.shader
        = trasparentShader;
      m_timerCircle.gameObject.SetActive(false);

      SetColor(StyleManager.Get().GetSpecialColor());

      // Revive is subscribed here. Death arrives through OnPlayerDead, which is called from
      // elsewhere.
      m_owner.c_dieAndRespawn.playerRevive.Subscribe(OnPlayerRevive);

      InitAnimations();
    }

    public void InitAnimations()
    {
      // The flash runs 0.26 s. It scales the effect ring from 1 to 1.5 over that time, fades its
      // alpha to 0 over 0.234 s, and then hides the ring.
      float l_activeTime = 0.26f;
      float l_fadeStartingPoint = 0.8f;

      m_concentricCircle = new ActionParallelList();
      m_concentricCircle.Add(new ActivateGameObject(m_effectCircle.gameObject,true));
      m_concentricCircle.Add(
          new ScaleInterpolation(m_effectCircle.transform, Vector3.one,
            Vector3.one * 1.5f,  l_activeTime,Ease.OutCubic));
      m_concentricCircle.Add(new ColorAlphaMaterialInterpolation(
            m_effectCircle.GetComponent<Renderer>().material,1.0f,0.0f
            , l_activeTime*0.9f, Ease.Linear));
      m_concentricCircle.Add(new DelayedAction(new ActivateGameObject(m_effectCircle.gameObject,false),l_activeTime));

      // a2 shows the timer circle and sets its alpha to 1 instantly, since the duration is 0. It
      // then expands the ring to radius 0.868 ± 0.028, which gives inner 0.84 and outer 0.896. The
      // same a2 instance is used by both the full show and the quick appear.
      ActionParallelList a2 = new ActionParallelList();
      a2.Add(new ActivateGameObject(m_timerCircle.gameObject,true));
      a2.Add(
          new ColorAlphaMaterialInterpolation(m_timerCircle.GetComponent<Renderer>().material,
          0.0f, 1.0f, 0.0f, Ease.Linear));

      a2.Add(new Circle.ExpandCircleAction(m_timerCircle, 0.0f, 0.0f,
            timerRadious - timerThickness * 0.5f, timerRadious + timerThickness * 0.5f,
            0.3f,
            0.5f, 0.15f, Ease.InOutSin));

      // The sound and gain morph start at once. The timer ring starts after 0.8 s, and the flash
      // after l_time·0.2 + 0.8, which is 1.0 s by default.
      m_showAwesome = new ActionParallelList();
      m_showAwesome.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.AwesomeEffectGain));
      m_showAwesome.Add(new AwesomeGainAnimation(this));
      m_showAwesome.Add(new DelayedAction(m_concentricCircle
            , l_time * 0.2f + l_fadeStartingPoint));
      m_showAwesome.Add(new DelayedAction(a2, l_fadeStartingPoint));

      m_hideAwesome = new AwesomeLossAnimation(this);

      m_disappearInterplation = new FloatInterpolation(0.0f, 1.0f,
          0.2f, Ease.OutCirc);

      //Quick Dissapear
      m_quickDissapearAction = new ActionParallelList();


      // The timer shrink starts immediately and the ring shrink 0.05 s later. Their radii are
      // filled in by QuickHide.
      m_quickDissapearTimerAction =
        new Circle.ExpandCircleAction(m_timerCircle,
            0, 0,
            0, 0,
            0,
            0, 0,
            Ease.Linear);

      m_quickDissapearCircleAction =
        new Circle.ExpandCircleAction(this,
            0, 0,
            0, 0,
            0,
            0, 0,
            Ease.Linear);

      m_quickDissapearAction.Add(m_quickDissapearTimerAction);
      m_quickDissapearAction.Add(new DelayedAction(m_quickDissapearCircleAction,0.05f));

      //Quick Apear

      m_quickAppearAction = new ActionParallelList();

      // The ring expand starts at once. The timer fill and a2 both start after 0.12 s.
      m_quickApearFillTimerAction =
        new Circle.FillCircleActionCCW(m_timerCircle, 0.16f, 0, 0);

      m_quickApearCircleAction =
        new Circle.ExpandCircleAction(this,
            0, 0,
            0, 0,
            0,
            0, 0,
            Ease.Linear);

      float l_timerApearDelay = 0.12f;
      m_quickAppearAction.Add(m_quickApearCircleAction);
      m_quickAppearAction.Add(new DelayedAction(m_quickApearFillTimerAction
            , l_timerApearDelay));
      m_quickAppearAction.Add(new DelayedAction(a2, l_timerApearDelay));


      //Fade Out

      lemon.LemonObject.ColorAlphaObjectInterpolation l_fadeOut
        = new lemon.LemonObject.ColorAlphaObjectInterpolation(m_scenarioToCircle, 0.0f, 0.4f,
            Ease.OutCirc);

      l_fadeOut.useCurrentValueAsStart = true;
      // Executed when deactivating from Active or Hidding.
      m_fadeOutAnimation = new ActionParallelList();
      m_fadeOutAnimation.name = "fadeout awesome effect";

      m_unshow = new RewindAction(m_showAwesome, -0.4f);
      m_unshow.name = "unshowRangeAttackShow";
    }

    public void OnPlayerDead()
    {
      // A death in any other state leaves the state unchanged.
      if(m_state == State.Active || m_state == State.Showing)
        SetState(State.QuickHidding);
    }

    public void OnPlayerRevive(lemon.Event caller)
    {
      // Only a quick-hidden mode comes back on revive, and it comes back through QuickShowing.
      if(m_state == State.QuickHidding)
        SetState(State.QuickShowing);
    }

    public void Use()
    {
      // Mode One shows fully if the owner is alive and goes straight to QuickHidding if not.
      // Multiple always uses QuickShowing.
      if(mode == Mode.One)
      {
        if(m_owner.IsAlive())
            SetState(State.Showing);
            else
            SetState(State.QuickHidding);
      }
      else
        SetState(State.QuickShowing);

      // Resets the elapsed time, the pulse phase and the burst. The ring and timer geometry are
      // zeroed before the show animations expand them.
      m_totalTime = 0.0f;
      m_thicknessTimer = 0.0f;
      m_firedBullets = 0;

      m_timerCircle.outRadius = 0.0f;
      m_timerCircle.inRadius = 0.0f;
      m_timerCircle.space = 0.0f;

      space = 0.0f;
      inRadius = 0.0f;
      outRadius = 0.0f;

      GetComponent<Renderer>().enabled = true;

      // Called directly so the zeroed radii reach the mesh in this frame, in the same way Update
      // calls it at its end.
      LateUpdate();

      m_effectCircle.outRadius = 1.28f;
      m_effectCircle.inRadius = 1.2f;
      m_effectCircle.space = 0.0f;

      // Set after SetState because the Showing entry does not set it, yet the Showing branch of
      // Update waits for it. SetState returns early if the state is unchanged, but these flags are
      // still reset.
      m_showWhenItWillBePossible = true;
      m_hideWhenItWillBePossible = false;
    }

    public void Finish()
    {
      // Does nothing once the mode is Deactive or Deactivating.
      if(m_state != State.Deactive
          && m_state != State.Deactivating)
      {
        // The hide is only applied from Active, through Update. The deactivate flag lets
        // QuickHidding continue on to Deactive.
        m_hideWhenItWillBePossible = true;
        m_deactivateAfterHide = true;
      }
    }

    public void Deactivate()
    {
      // Goes through the Deactive branch of SetState, which may pass through Deactivating first.
      SetState(State.Deactive);
    }

    private void SetState(State state)
    {
      // Re-entering the current state runs no entry logic.
      if(state == m_state)
        return;

      switch(state)
      {
        case State.Active:
          {
            gameObject.SetActive(true);
            break;
          }
        case State.Showing:
          {
            gameObject.SetActive(true);
            m_timerCircle.GetComponent<Renderer>().enabled =
              timeMode != TimeMode.Infinite;
            break;
          }
        case State.Hidding:
          {
            // Clears the request so Active cannot trigger it again, then plays the loss animation.
            // Update waits for it to end and then sets Deactive.
            m_hideWhenItWillBePossible = false;
            m_hideAwesome.Execute();
            break;
          }
        case State.QuickShowing:
          {
            // Sets the flag so Update starts the quick appear on the next frame where the owner is
            // alive.
            m_timerCircle.GetComponent<Renderer>().enabled =
              timeMode != TimeMode.Infinite;
            m_showWhenItWillBePossible = true;
            break;
          }
        case State.QuickHidding:
          {
            QuickHide();
            break;
          }
        case State.Deactivating:
          break;
        case State.Deactive:
          {
            // From any state except Deactivating, this chooses an animation to play based on the
            // current state. If one is chosen, it moves to Deactivating and returns, and that
            // recursive call sets m_state. A request while already Deactivating is ignored.
            if(m_state != State.Deactivating)
            {
              m_deactivatingAction = null;

              m_showWhenItWillBePossible = false;
              m_hideWhenItWillBePossible = false;
              m_deactivateAfterHide = false;
              // After the chosen action ends, Update plays one quick hide before finishing.
              m_quickHideAfterHide = true;

              switch(m_state)
              {
                case State.Active:
                  // Starts the quick disappear from the current radii, and that action becomes the
                  // one Update waits on.
                  QuickHide();
                  m_deactivatingAction = m_quickDissapearAction;
                  m_fadeOutAnimation.Execute();
                  break;
                case State.Showing:
                  {
                    // Replaces the forward show with a rewind at factor -2.0. If the delayed flash
                    // was already running, it is started again after the stop.
                    bool wasDelayedAnimationPlaying = false;
                    wasDelayedAnimationPlaying = m_concentricCircle.isActive;
                    m_deactivatingAction = new RewindAction(m_showAwesome, -2.0f);
                    m_deactivatingAction.name = "unshow range attack";

                    m_showAwesome.Stop();
                    m_deactivatingAction.Execute();

                    if(wasDelayedAnimationPlaying)
                      m_concentricCircle.Execute();

                    break;
                  }
                case State.Hidding:
                  m_fadeOutAnimation.Execute();
                  break;

                case State.QuickShowing:
                  // The rewind is started before the forward quick appear is stopped.
                  m_deactivatingAction = new RewindAction(m_quickAppearAction, -0.4f);
                  m_deactivatingAction.Execute();
                  m_quickAppearAction.Stop();
                  break;
                case State.QuickHidding:
                  // Entering QuickHidding already started the quick disappear, so it only needs to
                  // be waited on here.
                  m_deactivatingAction = m_quickDissapearAction;
                  break;
              }

              // From Hidding, or any state that chose no action, execution falls through and the
              // state becomes Deactive directly.
              if(m_deactivatingAction != null)
              {
                SetState(State.Deactivating);
                return;
              }
            }
            else
              return;

            break;
          }
      }

      m_state = state;
    }

    private void QuickHide()
    {
      // The timer ring grows from its current radii until both edges reach outRadius + 0.04, and
      // the main ring until both reach outRadius + 0.3. For example, an outRadius of 1.2 ends with
      // both ring radii at 1.5.
      float circleDesappear = 0.040f;
      m_quickDissapearTimerAction.
        Set(m_timerCircle.inRadius, m_timerCircle.outRadius,
        m_timerCircle.outRadius + circleDesappear,
        m_timerCircle.outRadius + circleDesappear,
        0.5f, 0.3f, 0.1f,
        Ease.OutQuad);

      float circleDisappear = 0.3f;
      m_quickDissapearCircleAction.
        Set(inRadius, outRadius,
        outRadius + circleDisappear,
        outRadius + circleDisappear,
        0.6f, 0.8f, 0.0f,
        Ease.OutQuad);

      // Restarts the shared quick-disappear action each time it is called.
      m_quickDissapearAction.Execute();
    }

    void Update()
    {
      // Squared stick magnitude under which a burst is reset. Between 0.05 and 0.1 the input
      // neither fires nor resets.
      float epsilon = 0.05f;
      switch (m_state)
      {
        case State.Active:
          {
            if(timeMode == TimeMode.Fixed)
              m_totalTime += Time.deltaTime;

            // Pulsing width. With defaults this is 0.18 + sin(t)·1.0, so at the peak outRadius = 1
            // + 1.18/2 = 1.59.
            float thicknessMulti = thickness * 1.2f + Mathf.Sin(m_thicknessTimer
                * thicknessSpeed)* thicknessRange;

            outRadius = radius + thicknessMulti * 0.5f;
            m_thicknessTimer += Time.deltaTime;

            // Points the ring's gap toward the last aim direction, with Y negated, plus π/2 − 0.1.
            angleOffset =
              Mathf.Atan2(-m_lastDirection.y, m_lastDirection.x)
              + Mathf.PI * 0.5f - 0.1f;

            if(m_disappearInterplation.IsActive())
              angleOffset *= m_disappearInterplation.val;

            float cooldownReimaing = 0.1f;

            // Branch for an idle or completed burst: progress = 1 − max(0, m_cdTimer/cooldown),
            // and angleOffset is replaced so the gap rotates with it. For example, 0.35 s left of
            // 0.7 gives 0.5, a half turn.
            if(m_firedBullets == 0 || m_firedBullets >= numBullets)
            {
              cooldownReimaing = Easings.InterpolateEase(Ease.Linear,
                      1.0f - Mathf.Max(0.0f, m_cdTimer/cooldown));

              angleOffset = (1.0f-cooldownReimaing) * 2.0f * Mathf.PI;
            }
            else
            {
              // Mid-burst, this is the fraction of bullets left. With 2 of 5 fired it is 0.6, so
              // space = 0.4·2π.
              cooldownReimaing = 1.0f - (1.0f* m_firedBullets/numBullets);
            }

            space = (1.0f-cooldownReimaing) * 2.0f * Mathf.PI;

            // The timer gap grows with elapsed time. For example, 12.5 s of 25 gives π.
            m_timerCircle.space = m_totalTime / timeLimit * 2.0f * Mathf.PI;

            // After switching state, the rest of this frame still runs the Active logic.
            if(m_hideWhenItWillBePossible)
            {
              if(mode == Mode.One)
                SetState(State.Hidding);
              else
                SetState(State.QuickHidding);
            }

            // No state change happens here. The owner is notified, and the return skips LateUpdate
            // and the rotation for this frame.
            if(m_totalTime >= timeLimit)
            {
              Game.playerManager.SetAwesomePlayer(-1);
              m_owner.YouSucker();
              return;
            }

            // When frozen, the cooldown pauses and input is ignored.
            if(!m_frozen)
            {
              m_cdTimer -= Time.deltaTime;

              bool chargin = false;

              Vector3 newDirection = (Vector3)(m_playerController.GetAiming(this));

              // While charging, the movement direction replaces aim, and each shot also starts
              // levitation.
              if(m_playerController.GetCharge(this))
              {
                newDirection = (Vector3)(m_playerController.GetMovement(this));
                chargin = true;
              }

              if(newDirection.sqrMagnitude > 0.1f)
                m_lastDirection = newDirection;

              bool attacking = false;
              // A shot needs a burst that is not yet full and input above 0.1 squared. It fires
              // only once the timer has run out.
              if(m_firedBullets < numBullets
                  && newDirection.sqrMagnitude > 0.1f)
              {
                attacking = true;
                if(m_cdTimer <= 0.0f)
                {
                  if (chargin)
                  {
                    m_owner.c_playerMovement.StartShootingLevitation();
                  }
                  TriggerAttack(m_lastDirection.normalized);

                  m_firedBullets++;

                  // The last bullet of a burst starts the full cooldown, and the others use the
                  // short gap.
                  if(m_firedBullets >= numBullets)
                    m_cdTimer = cooldown;
                  else
                    m_cdTimer = cooldownBullet;
                }
              }

              // Releasing the stick ends the burst. An unfinished burst is given the full
              // cooldown, while a full one already has it.
              if(!attacking && m_firedBullets > 0
                  && newDirection.sqrMagnitude < epsilon)
              {
                if(m_firedBullets < numBullets)
                  m_cdTimer = cooldown;

                m_firedBullets = 0;
              }
            }

            break;
          }

        case State.Showing:

          // Waits for the owner to be alive to start the show, then waits for the show to finish
          // before becoming Active.
          if(m_showWhenItWillBePossible)
          {
            if(m_owner.IsAlive())
            {
              m_showWhenItWillBePossible = false;
              m_showAwesome.Execute();
            }
          }
          else
          {
            if(!m_showAwesome.IsActive())
              SetState(State.Active);
          }

          break;
        case State.Hidding:
          if(!m_hideAwesome.IsActive())
            SetState(State.Deactive);
          break;

        case State.QuickShowing:
          {
            // The timer starts full at 2π and animates over 0.4 s to the gap for the time already
            // used. The ring grows its outRadius from inRadius to the current pulse width. The
            // local radii shadow the fields.
            if(m_owner.IsAlive())
            {
              if(m_showWhenItWillBePossible)
              {
                m_showWhenItWillBePossible = false;

                space = 0.0f;
                m_timerCircle.space = Mathf.PI * 2.0f;
                m_timerCircle.inRadius = timerRadious - timerThickness * 0.5f;
                m_timerCircle.outRadius = timerRadious + timerThickness * 0.5f;
                m_quickApearFillTimerAction.Set(0.4f,
                      Mathf.PI * 2.0f,
                      m_totalTime / timeLimit * 2.0f * Mathf.PI);

                float thicknessMulti = thickness * 1.2f +
                  Mathf.Sin(m_thicknessTimer * thicknessSpeed)* thicknessRange;

                float inRadius = radius - thickness * 0.5f;
                float outRadius = radius + thicknessMulti * 0.5f;

                m_quickApearCircleAction.Set(inRadius, inRadius, inRadius, outRadius, 0.6f, 1f, 0f, Ease.OutQuartic);

                m_quickAppearAction.Execute();
              }
              else
              {
                if(!m_quickAppearAction.IsActive())
                  SetState(State.Active);
              }
            }
            else
            {
              // A death during the quick appear stops it and switches to quick hiding.
              m_quickAppearAction.Stop();
              SetState(State.QuickHidding);
            }

            break;
          }
        case State.QuickHidding:
          {
            // Time accumulates here whatever the timeMode. The state is left only by revive, or by
            // Deactive once Finish has set m_deactivateAfterHide and the disappear has ended.
            m_totalTime += Time.deltaTime;
            if(!m_quickDissapearAction.IsActive() && m_deactivateAfterHide)
            {
              SetState(State.Deactive);
            }

            break;
          }
        case State.Deactivating:
          if(!m_deactivatingAction.IsActive())
          {
            // First end: plays a quick hide and waits again. Second end: presets Hidding so the
            // Deactive branch runs the fade and then sets Deactive.
            if(m_quickHideAfterHide)
            {
              QuickHide();
              m_deactivatingAction = m_quickDissapearAction;

              m_quickHideAfterHide = false;
            }
            else
            {
              m_state = State.Hidding;
              SetState(State.Deactive);
            }
          }
          break;
        case State.Deactive:
          break;
      }

      LateUpdate();
      // Sets the local rotation to the inverse of the owner's rotation. When this object is
      // parented directly to the owner, that gives identity world rotation.
      transform.localRotation = Quaternion.Inverse(m_owner.transform.rotation);
    }

    public void TriggerAttack(Vector3 direction)
    {
      // Jitters each of X and Y by up to ±0.05 before normalising.
      Vector3 randomOffset = direction
        + new Vector3(Random.Range(-1.0f,1.0f),Random.Range(-1.0f,1.0f))*0.05f;
      randomOffset.Normalize();

      Bullet bullet = InstancePoolManager<Bullet>.Get().GetInstance();

      // Spawns just outside the ring: the owner's position plus the direction times (world
      // scale·radius + 0.05), nudged 0.01 toward positive Z.
      bullet.transform.position = m_owner.transform.position
        + randomOffset.normalized * (transform.lossyScale.x*radius + 0.05f)
        + Vector3.forward * 0.01f;

      bullet.GetComponent<Renderer>().material.color = StyleManager.Get().GetSpecialColor();

      bullet.Init(m_owner, randomOffset);

      m_totalBulletsFired++;

      m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(
          SoundLibrary.EffectList.ShootBullet,bullet.transform.position);

      // Recoil pushes the owner opposite to the shot at 0.4 as an instant velocity change. The
      // owner must have a Rigidbody.
      float force = 0.4f;
      Rigidbody rigidbody = m_owner.GetComponent<Rigidbody>();
      rigidbody.AddForce(-randomOffset * force, ForceMode.VelocityChange);

      ShakeCameraAction l_cameraShake
        = new ShakeCameraAction(0.04f, 5.0f, 0.02f);
      l_cameraShake.Execute();
    }

    public void Freeze()
    {
      // Stops the cooldown and input handling in Active. The state and timer keep advancing.
      m_frozen = true;
    }

    public void UnFreeze()
    {
      m_frozen = false;
    }

    public void Restart()
    {
      // Clears the cooldown and all bullet counters, zeroes both rings and hides the morphing
      // shape.
      m_cdTimer = 0.0f;
      m_firedBullets = 0;

      m_totalBulletsFired = 0.0f;

      m_timerCircle.space = 0.0f;
      m_timerCircle.inRadius = 0.0f;
      m_timerCircle.outRadius = 0.0f;

      inRadius = 0.0f;
      outRadius = 0.0f;

      m_scenarioToCircle.gameObject.SetActive(false);
    }

    public Action Disappear()
    {
      // Returns the same instance each call without executing it.
      return m_disappearInterplation;
    }

    public override void SetColor(Color color)
    {
      // Besides the base class, this colours its own material, both child circles and the morphing
      // shape.
      base.SetColor(color);

      GetComponent<Renderer>().material.color = color;
      m_effectCircle.GetComponent<Renderer>().material.color = color;
      m_timerCircle.GetComponent<Renderer>().material.color = color;


      m_scenarioToCircle.color = color;
    }
  }
}

/*
 * Shows and runs a pause overlay that any registered key or per-player pause button can toggle
 * while the game is in play. Awake stores the singleton, and Create must then call Init. Init
 * builds the bars, the background plane, the three hold buttons and their show/hide action trees
 * once; each later pause reuses them with new positions. Update polls the inputs and calls
 * SetPaused, which hands off to EnterPause (time multiplied by zero, players frozen, m_show run)
 * or ExitPause (players unfrozen, m_hide run). While paused, how far a button is held drives the
 * bar and scenario animations; a full hold starts the skip, retry or menu action chain.
 * m_pausedUser holds the index of the input that owns the pause, and only that input can resume
 * it.
 */
using lemon;
using lemon.flat;

using Rewired;

using UnityEngine;

using System.Collections.Generic;

using Object = UnityEngine.Object;

namespace flatHeroes
{

  /// <summary>
  /// Singleton component; every animation it starts uses real time, so it keeps running while the
  /// game time multiplier is zero.
  /// </summary>
  public class PauseManager : MonoBehaviour
  {

    /// <summary>
    /// How the current pause is being left. EnterPause sets Count to mean "not decided yet". Menu
    /// and SkipLevel stop Update from force-unpausing when the game leaves InGame. Only Game makes
    /// ExitPause resume the countdown.
    /// </summary>
    public enum ExitMode { Game, SkipLevel, Retry, Menu, Count }
    /// <summary>
    /// Static events dispatched at the very end of EnterPause and ExitPause, after the show or hide
    /// action has already been started.
    /// </summary>
    public static lemon.Event onPauseEnter = new lemon.Event();
    public static lemon.Event onPauseExit = new lemon.Event();

    /// <summary>
    /// Assigned in Awake; Get and Create see null until that has run.
    /// </summary>
    private static PauseManager ms_instance;

    private ExitMode m_exitMode;
    /// <summary>
    /// Ordered pause inputs. An index into this list is the user id kept in m_pausedUser and
    /// m_lastPausedUser, so removing an entry shifts every later id down by one.
    /// </summary>
    private List<PauseManager.PauseInput> m_pauseInput;
    /// <summary>
    /// Makes sure the countdown's OnPause action is added to the reused m_show list only once, on
    /// the first EnterPause.
    /// </summary>
    bool addedPauseActions;

    /// <summary>
    /// Seconds for the bars to slide in. The leave slide takes 0.6×, the background fade 0.5× and
    /// the fade-out 0.2×; with 0.2 these are 0.12, 0.1 and 0.04 seconds.
    /// </summary>
    public float barAppearTime = 0.2f;
    /// <summary>
    /// Gap between the two bars in world units. Each bar centre sits (barWidth + gap) / 2 from the
    /// screen centre, so with the defaults that is (0.07 + 0.05) / 2 = 0.06.
    /// </summary>
    public float pauseSeparationSpace = 0.05f;
    public float barWidth = 0.07f;
    public float barHeigth = 0.21f;
    /// <summary>
    /// Only the alpha of this colour is the fade target; Init creates the plane with the same RGB
    /// and alpha 0.
    /// </summary>
    public Color backgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);

    /// <summary>
    /// -1 means no input owns the pause, and then any input can resume it.
    /// </summary>
    int m_pausedUser;
    /// <summary>
    /// The input that paused last. It may pause again even while the bars of the previous unpause
    /// are still sliding out.
    /// </summary>
    int m_lastPausedUser;

    public bool isPaused { get; private set; }
    public bool retrying { get; private set; }
    /// <summary>
    /// Holds the go-to-menu action built when the menu hold completes; it is null until that first
    /// happens.
    /// </summary>
    public ActionParallelList goMenu { get; private set; }
    GameObject m_background;

    /// <summary>
    /// Climbs from 0 to 1 over m_animTime real seconds after each enter or exit. When it reaches 1
    /// while unpausing, the time multiplier is released, so game time comes back 0.1 s after
    /// ExitPause.
    /// </summary>
    float m_pauseBarAlpha;
    float m_animTime = 0.1f;

    ButtonIcon m_skipButton;
    ButtonIcon m_retryButton;
    ButtonIcon m_menuButton;

    /// <summary>
    /// Cleared by skip, retry and menu exits so that ExitPause leaves
    /// MusicManager.gamePlayExperience at 0 instead of restoring the value saved on pause.
    /// </summary>
    bool m_restorePlayerExperiece;
    float m_gamePlayExperienceOnPaused;

    public static PauseManager Get()
    {
      return ms_instance;
    }

    void Awake()
    {
      PauseManager.ms_instance = this;
    }

    /// <summary>
    /// Needs Awake to have run first; otherwise ms_instance is null and this throws.
    /// </summary>
    public static void Create()
    {
      ms_instance.Init();
    }

    void Init()
    {
      // Bars, background and buttons are all parented to the main camera, so they follow it.
      Transform trans = CameraUtils.main.transform;

      // One flag per player, indexed by GetPlayerIndex. The array is sized once here, so indices
      // must stay below the player count that existed at Init.
      m_alreadyFrozenBeforePause = new bool[PlayerManager.main.GetNumPlayer()];
      m_pauseInput = new List<PauseManager.PauseInput>();
      isPaused = false;

      m_pausedUser = -1;
      m_lastPausedUser = -1;

      QuadRoundedCornersContour barDescriptor = new QuadRoundedCornersContour();
      barDescriptor.width = barWidth;
      barDescriptor.height = barHeigth;
      barDescriptor.cornerRadius = 0.012f;

      Shape theShape = Shape.GenerateGameObject();
      theShape.SetOutContour(barDescriptor);
      m_leftBar = theShape.gameObject;
      m_leftBar.transform.parent = trans;
      m_leftBar.GetComponent<Renderer>().material = new Material(ShaderUtils.diffuse);

      m_leftBar.gameObject.SetActive(false);

      // Starts from wherever the bar is, which is the off-screen spot EnterPause places it at, and
      // moves in world space on real time so it still plays while the game is paused.
      m_leftBarPositionShowAction = new PositionInterpolation(m_leftBar.transform, Vector3.zero, barAppearTime, Ease.OutSin);
      m_leftBarPositionShowAction.useCurrentValueAsStart = true;
      m_leftBarPositionShowAction.useLocalValues = false;
      m_leftBarPositionShowAction.timeMode = TimeMode.Real;

      // EnterPause gives this a target off-screen and overwrites its start with the on-screen
      // spot. Update uses that start/end pair as Lerp endpoints to drag the bars out by hand while
      // a button is held.
      m_leftBarPositionLeftAction = new PositionInterpolation(
        m_leftBar.transform, Vector3.zero, barAppearTime * 0.6f, Ease.OutSin);
      m_leftBarPositionLeftAction.useCurrentValueAsStart = true;
      m_leftBarPositionLeftAction.useLocalValues = false;
      m_leftBarPositionLeftAction.timeMode = TimeMode.Real;

      theShape = Shape.GenerateGameObject();
      theShape.SetOutContour(barDescriptor);
      m_rightBar = theShape.gameObject;
      m_rightBar.GetComponent<Renderer>().material = new Material(ShaderUtils.diffuse);
      m_rightBar.gameObject.SetActive(false);
      m_rightBar.transform.parent = trans;

      m_rightBarPositionShowAction = new PositionInterpolation(
        m_rightBar.transform, Vector3.zero, barAppearTime, Ease.OutSin);
      m_rightBarPositionShowAction.useLocalValues = false;
      m_rightBarPositionShowAction.timeMode = TimeMode.Real;
      m_rightBarPositionShowAction.useCurrentValueAsStart = true;

      m_rightBarPositionLeftAction = new PositionInterpolation(m_rightBar.transform,
        Vector3.zero, barAppearTime * 0.6f, Ease.OutSin);
      m_rightBarPositionLeftAction.useLocalValues = false;
      m_rightBarPositionLeftAction.timeMode = TimeMode.Real;
      m_rightBarPositionLeftAction.useCurrentValueAsStart = true;

      // A 50× scaled plane placed 2.5 units in front of the camera. It uses a transparent shader
      // and starts at alpha 0, so the show fade goes from invisible up to backgroundColor.a.
      m_background = (Instantiate(Resources.Load("SimplePlane", typeof(GameObject)), Vector3.one * 10, Quaternion.identity)) as GameObject;
      m_background.transform.localScale = Vector3.one * 50;
      Shader shaderTransparentDiffuse = Shader.Find("Transparent/Diffuse");
      m_background.GetComponent<Renderer>().material.shader = shaderTransparentDiffuse;
      m_background.GetComponent<Renderer>().material.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0);
      m_background.transform.parent = CameraUtils.main.transform;
      m_background.transform.localPosition = Vector3.forward * 2.5f;
      m_background.gameObject.SetActive(false);

      // Both interpolations act on the background material, not on a bar. The first fades alpha up
      // to backgroundColor.a; the second fades from the current alpha down to 0.
      ColorAlphaMaterialInterpolation leftBarAlpha = new ColorAlphaMaterialInterpolation(
        m_background.GetComponent<Renderer>().material, backgroundColor.a, barAppearTime * 0.5f, Ease.InQuad);
      leftBarAlpha.timeMode = TimeMode.Real;
      ColorAlphaMaterialInterpolation leftBarAlphaSnapToBlack = new ColorAlphaMaterialInterpolation(
        m_background.GetComponent<Renderer>().material, 0, barAppearTime * 0.2f, Ease.InQuad);
      leftBarAlphaSnapToBlack.useCurrentValueAsStart = true;
      leftBarAlphaSnapToBlack.timeMode = TimeMode.Real;

      // Each button gets a gamepad button, a keyboard label and an input action name. It starts
      // hidden in Icon mode; EnterPause switches it to Hold mode, where holding for holdTime
      // seconds fills heldPercentage to 1.
      m_skipButton = ButtonIcon.Get(GamePad.Xbox360Button.A, "__", "Next");
      LocalizationManager.TranslatedText localizedStringSkipText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.SkipLevel);
      m_skipButton.SetSideText(localizedStringSkipText.stringText, Horizontal.Left);
      LocalizationManager.Get().AddTranslatedTextMesh(m_skipButton.GetSideText(), LocalizationManager.FlatHeroesText.SkipLevel);

      m_skipButton.SetTimeMode(TimeMode.Real);
      m_skipButton.transform.localScale = Vector3.one * 0.04f;
      m_skipButton.mode = ButtonIcon.Mode.Icon;
      m_skipButton.SetColor(StyleManager.Get().GetSpecialColor());
      m_skipButton.transform.parent = trans;
      m_skipButton.gameObject.SetActive(false);
      m_skipButton.holdTime = 0.4f;
      ChangeColorPaletteAction.Get().AddButton(m_skipButton);

      m_retryButton = ButtonIcon.Get(GamePad.Xbox360Button.X, "R", "Retry");
      LocalizationManager.TranslatedText localizedStringRestartText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Restart);
      m_retryButton.SetSideText(localizedStringRestartText.stringText, Horizontal.Left);

      m_retryButton.SetTimeMode(TimeMode.Real);
      m_retryButton.transform.localScale = Vector3.one * 0.04f;
      m_retryButton.mode = ButtonIcon.Mode.Icon;
      m_retryButton.SetColor(StyleManager.Get().GetSpecialColor());
      m_retryButton.transform.parent = trans;
      m_retryButton.gameObject.SetActive(false);
      m_retryButton.holdTime = 0.4f;
      ChangeColorPaletteAction.Get().AddButton(m_retryButton);

      // The menu hold is 0.6 s, against 0.4 s for skip and retry.
      m_menuButton = ButtonIcon.Get(GamePad.Xbox360Button.Y, "Esc", "Menu");
      LocalizationManager.TranslatedText menuText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Menu);
      m_menuButton.SetSideText(menuText.stringText, Horizontal.Left);
      LocalizationManager.Get().AddTranslatedTextMesh(m_menuButton.GetSideText(), LocalizationManager.FlatHeroesText.Menu);

      m_menuButton.transform.localScale = Vector3.one * 0.04f;
      m_menuButton.SetTimeMode(TimeMode.Real);
      m_menuButton.SetColor(StyleManager.Get().GetSpecialColor());
      m_menuButton.mode = ButtonIcon.Mode.Icon;
      m_menuButton.transform.parent = trans;
      m_menuButton.gameObject.SetActive(false);
      m_menuButton.holdTime = 0.6f;
      ChangeColorPaletteAction.Get().AddButton(m_menuButton);

      // The bars buzz twice sideways over 0.3 s when a player other than the owner presses pause.
      float showButtonsDelay = 0.1f;
      float alertTime = 0.3f;
      int alertTimes = 2;
      Vector3 alertDirection = Vector3.right;
      float alertStrength = 0.02f;
      Ease alertEasing = Ease.OutQuintic;

      m_couldntUnpauseAction = new ActionParallelList();
      m_couldntUnpauseAction.timeMode = TimeMode.Real;
      m_couldntUnpauseAction.Add(new BuzzAction(m_rightBar.transform, alertTime, alertTimes, alertDirection, alertStrength, alertEasing));
      m_couldntUnpauseAction.Add(new BuzzAction(m_leftBar.transform, alertTime, alertTimes, alertDirection, alertStrength, alertEasing));

      // Four staggered button reveals, 0.1 s apart. ShowButtonsSwitchAction chooses between them
      // each time m_show runs, based on which buttons the current mode allows.
      ActionParallelList showAllButtonsAction = new ActionParallelList();
      showAllButtonsAction.Add(new ActivateAndShowAction(m_skipButton));
      showAllButtonsAction.Add(new DelayedAction(new ActivateAndShowAction(m_retryButton), showButtonsDelay));
      showAllButtonsAction.Add(new DelayedAction(new ActivateAndShowAction(m_menuButton), showButtonsDelay * 2));

      ActionParallelList showNoSkipAction = new ActionParallelList();
      showNoSkipAction.Add(new ActivateAndShowAction(m_retryButton));
      showNoSkipAction.Add(new DelayedAction(new ActivateAndShowAction(m_menuButton), showButtonsDelay));

      ActionParallelList showNoRetryAction = new ActionParallelList();
      showNoRetryAction.Add(new ActivateAndShowAction(m_skipButton));
      showNoRetryAction.Add(new DelayedAction(new ActivateAndShowAction(m_menuButton), showButtonsDelay));

      ActionParallelList showMenuOnlyAction = new ActionParallelList();
      showMenuOnlyAction.Add(new ActivateAndShowAction(m_menuButton));

      ShowButtonsSwitchAction showButtonsAction = ShowButtonsSwitchAction.Generate(
        showAllButtonsAction, showNoSkipAction, showNoRetryAction, showMenuOnlyAction);

      // The target is left null here. The skip and speedrun-retry paths set it to the scenario
      // transform and give it a fresh destination before running m_leaveLevelList.
      m_leaveLevelPositionInterpolation = new PositionInterpolation(null, Vector3.zero, Vector3.one, 0.3f, Ease.InQuad);
      m_leaveLevelPositionInterpolation.useCurrentValueAsStart = true;
      m_leaveLevelList = new ActionList();
      m_leaveLevelList.Add(new ScenarioPlatforms.UnPinAllPlatformsAction());
      m_leaveLevelList.Add(m_leaveLevelPositionInterpolation);

      // Runs in parallel: activates the objects, slides both bars in, fades the background (except
      // in presentation), reveals the buttons, and after the first pause also runs the countdown's
      // OnPause.
      m_show = new ActionParallelList();
      m_show.name = "pauseShow";
      m_show.timeMode = TimeMode.Real;

      m_show.Add(new ActivateGameObject(m_leftBar.gameObject, true));
      m_show.Add(new ActivateGameObject(m_rightBar.gameObject, true));
      m_show.Add(new ActivateGameObject(m_background.gameObject, true));

      m_show.Add(m_leftBarPositionShowAction);
      m_show.Add(m_rightBarPositionShowAction);
      
      if(!Game.Get().isPresentation) m_show.Add(leftBarAlpha);

      m_show.Add(showButtonsAction);

      m_hideAllButtons = new ActionParallelList();
      m_hideAllButtons.Add(new HideAndDeactivateAction(m_skipButton));
      m_hideAllButtons.Add(new HideAndDeactivateAction(m_menuButton));
      m_hideAllButtons.Add(new HideAndDeactivateAction(m_retryButton));

      // Hides only what the switch could have shown: skip and retry are wrapped in conditions and
      // fall back to Action.dummy. The buzz is stopped first so it cannot fight the slide-out.
      ActionParallelList hideParallelList = new ActionParallelList();
      hideParallelList.name = "pauseHide";
      hideParallelList.timeMode = TimeMode.Real;
      hideParallelList.Add(new StopAction(m_couldntUnpauseAction));
      hideParallelList.Add(m_leftBarPositionLeftAction);
      hideParallelList.Add(m_rightBarPositionLeftAction);
      if(!Game.Get().isPresentation) hideParallelList.Add(leftBarAlphaSnapToBlack);
      hideParallelList.Add(new ShouldSkipButtonAppear(new HideAndDeactivateAction(m_skipButton), Action.dummy));
      hideParallelList.Add(new HideAndDeactivateAction(m_menuButton));
      hideParallelList.Add(new ShouldRetryButtonAppear(new HideAndDeactivateAction(m_retryButton), Action.dummy));

      // Deactivation is queued after the parallel hide, so the objects disappear only once their
      // animations have finished.
      m_hide = new ActionList();
      m_hide.Add(hideParallelList);
      m_hide.Add(new ActivateGameObject(m_leftBar.gameObject, false));
      m_hide.Add(new ActivateGameObject(m_rightBar.gameObject, false));
      m_hide.Add(new ActivateGameObject(m_background.gameObject, false));
    }

    float m_currentButtonsOffset = 0;
    /// <summary>
    /// Moves the buttons down by 12% of screen height when the bottom-right HUD corner is empty and
    /// the hot-join HUD is off screen. For example, skip goes from 0.416 to 0.296 of the height.
    /// </summary>
    public void PlaceButtonsOnScreen()
    {
      m_currentButtonsOffset = -0.12f;
      if(!Game.gameHUD.IsCornerEmpty(GameHUD.TeamHUDPosition.BOT_RIGHT) || HotJoinHud.Get().onScreen)
        m_currentButtonsOffset = 0;

      PlaceButtonsOnScreen(m_currentButtonsOffset);
    }

    /// <summary>
    /// Positions are in pixels at 95% of the width. Challenge mode has no retry button, so skip
    /// takes retry's slot. At 1080 px height with offset 0, menu sits at 0.205 × 1080 ≈ 221 px.
    /// </summary>
    public void PlaceButtonsOnScreen(float offset)
    {
      Camera cam = CameraUtils.main;
      float w = cam.pixelWidth;
      float h = cam.pixelHeight;

      if (GameMode.current == Game.challengeMode)
      {
        m_skipButton.SetPosition2D(w * 0.95f, h * (0.3105f + offset));
        m_menuButton.SetPosition2D(w * 0.95f, h * (0.205f + offset));
      }
      else
      {
        m_skipButton.SetPosition2D(w * 0.95f, h * (0.416f + offset));
        m_retryButton.SetPosition2D(w * 0.95f, h * (0.3105f + offset));
        m_menuButton.SetPosition2D(w * 0.95f, h * (0.205f + offset));
      }
    }

    /// <summary>
    /// Keys have no player, so a key press always takes the unowned path in Update
    /// (activePlayers.Contains(null) is false).
    /// </summary>
    public void AddPauseKey(KeyCode key, Color color)
    {
      m_pauseInput.Add(new PauseManager.PauseKey(key, color));
    }

    /// <summary>
    /// Returns the new entry so the caller can later pass it to RemovePauseButton.
    /// </summary>
    public PauseManager.PauseButton AddPauseButton(PlayerStats player, Color color)
    {
      PauseManager.PauseButton button = new PauseManager.PauseButton(player, color);
      m_pauseInput.Add(button);
      return button;
    }

    public void AddPauseButton(PauseManager.PauseButton pauseButton)
    {
      m_pauseInput.Add(pauseButton);
    }

    public void RemovePauseButton(PauseManager.PauseButton pauseButton)
    {
      m_pauseInput.Remove(pauseButton);
    }


    ActionList m_leaveLevelList;
    PositionInterpolation m_leaveLevelPositionInterpolation;
    ActionParallelList m_hideAllButtons;
    ActionParallelList m_couldntUnpauseAction;
    GameObject m_leftBar;
    GameObject m_rightBar;

    bool m_unpausing;
    bool[] m_alreadyFrozenBeforePause;
    ActionList m_showHighScore;
    void Update()
    {
      if (Game.Get() != null && Game.Get().GetState() == Game.State.InGame)
      {
        // Pause inputs are ignored while the challenge high-score sequence built below is playing.
        if ((m_showHighScore == null || !m_showHighScore.isActive))
          for (int a = 0; a < m_pauseInput.Count; a++)
          {
            PauseManager.PauseInput pauseInput = m_pauseInput[a];
            if (pauseInput.GetInputDown())
            {
              if (isPaused)
              {
                if (a != -1)
                {
                  // Only the owning input resumes an owned pause. Presses from other players are
                  // answered further down with the bar buzz.
                  if (m_pausedUser == a)
                  {
                    m_exitMode = ExitMode.Game;
                    SetPaused(!isPaused, pauseInput.color, pauseInput.player);
                    m_pausedUser = -1;
                  }
                  else if (m_pausedUser == -1)
                  {
                    m_exitMode = ExitMode.Game;
                    SetPaused(!isPaused, StyleManager.currentPalette.special, null);
                  }
                }
              }
              else
              {
                // A new pause waits until the bars of the previous unpause have left the screen,
                // unless it comes from the same input that paused last. For example, input 1 may
                // pause again at once, while input 2 must wait about 0.12 s.
                if ((a == m_lastPausedUser || !m_leftBarPositionLeftAction.isActive))
                {
                  // Only an active player takes ownership and tints the bars with its own colour;
                  // any other input makes an unowned pause.
                  bool isInActivePlayers = PlayerManager.main.activePlayers.Contains(pauseInput.player);
                  if (isInActivePlayers)
                    SetPaused(!isPaused, pauseInput.color, pauseInput.player);
                  else
                    SetPaused(!isPaused, StyleManager.currentPalette.special, null);
                  m_pausedUser = isInActivePlayers ? a : -1;
                  m_lastPausedUser = a;
                }
              }
            }
          }
      }
      else
      {
        // The game left InGame while a player owned the pause, so the pause is closed here. This
        // is skipped for the menu and skip exits, which run their own transition.
        if (m_pausedUser >= 0 && m_pausedUser < m_pauseInput.Count)
        {
          if (m_exitMode != ExitMode.Menu && m_exitMode != ExitMode.SkipLevel)
            SetPaused(false, m_pauseInput[m_pausedUser].color, m_pauseInput[m_pausedUser].player);
          m_pausedUser = -1;
        }
      }


      // Real time is used because the game time multiplier is zero while paused.
      float dT = TimeManager.realDeltaTime;
      m_pauseBarAlpha = Mathf.Min(m_pauseBarAlpha + dT / m_animTime, 1);
      if (m_unpausing && m_pauseBarAlpha >= 0.9999999f)
      {
        TimeManager.Get().FinishMultiplier(this);
        m_unpausing = false;
      }

      // Keeps the camera frozen while the hide animation runs, as long as no frame offsets are
      // pending.
      if (m_hide != null && m_hide.isActive && CameraManager.numFrameOffsets == 0)
      {
        CameraManager.freezeThisFrame = true;
      }

      if (isPaused)
      {
        ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
        GamePad.StopVibrate();
        CameraManager.freezeThisFrame = true;

        if (m_pausedUser != -1)
        {
          // GetButtonDown gives the index of the controller that pressed Pause, or -1. It is
          // compared with the owner's controller index minus one. The buzz plays only for a
          // different controller, when no buzz is already playing and the bars have finished
          // entering.
          int pauseButtonDownFound = MenuInput.GetButtonDown("Pause");
          int pausedUserInputIndex = m_pauseInput[m_pausedUser].player.GetControllerIndex() - 1;
          if (pauseButtonDownFound != -1 && pauseButtonDownFound != pausedUserInputIndex && !m_couldntUnpauseAction.isActive && !m_leftBarPositionShowAction.isActive)
            m_couldntUnpauseAction.Execute();
        }

        // The strongest of the three holds, from 0 to 1. It is forced to 0 in the demo
        // distribution and in challenge mode, and fed to the music outside the demo.
        float percentage = Mathf.Max(m_skipButton.heldPercentage, m_retryButton.heldPercentage);
        percentage = Mathf.Max(percentage, m_menuButton.heldPercentage);

        if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo || GameMode.current == Game.challengeMode)
          percentage = 0;

        if(Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
          MusicManager.gamePlayExperience = percentage;

        // Eases the buttons toward the offset PlaceButtonsOnScreen would choose. Each frame closes
        // unscaledDeltaTime × 16 of the gap, about 27% at 60 fps.
        if (Game.gameHUD.IsCornerEmpty(GameHUD.TeamHUDPosition.BOT_RIGHT))
        {
          float toffsety = HotJoinHud.Get().onScreen ? 0 : -0.12f;
          if (m_currentButtonsOffset != toffsety)
          {
            m_currentButtonsOffset = Mathf.Lerp(m_currentButtonsOffset, toffsety, Time.unscaledDeltaTime * 16);
            PlaceButtonsOnScreen(m_currentButtonsOffset);
          }
        }

        // Manual bar dragging is allowed only when none of the four bar interpolations is running.
        bool leftBarEnteringOrLeaving = (m_leftBarPositionShowAction.isActive ||
          m_rightBarPositionShowAction.isActive ||
          m_leftBarPositionLeftAction.isActive ||
          m_rightBarPositionLeftAction.isActive);

        if (!leftBarEnteringOrLeaving)
        {
          // While the hold rises, the first half does nothing and the second half drags the bars
          // out: sendOff = clamp01((p − 0.5) × 2). At p = 0.75 the bars are halfway out and the
          // background alpha is capped at 0.5.
          if (m_lastLeftAlpha < percentage)
          {
            float sendOffPercentage = Mathf.Clamp01((percentage - 0.5f) * 2);

            if(!Game.Get().isPresentation)
            {
              float alpha = Mathf.Min(m_background.GetComponent<Renderer>().material.color.a, 1 - sendOffPercentage);
              m_background.GetComponent<Renderer>().material.color = m_background.GetComponent<Renderer>().material.color.CopyWithAlpha(alpha);
            }

            m_leftBar.transform.position = Vector3.Lerp(m_leftBarPositionLeftAction.start, m_leftBarPositionLeftAction.end, sendOffPercentage);
            m_rightBar.transform.position = Vector3.Lerp(m_rightBarPositionLeftAction.start, m_rightBarPositionLeftAction.end, sendOffPercentage);
            m_lastLeftAlpha = percentage;
          }
          else if (!m_couldntUnpauseAction.isActive)
          {
            // After release, m_lastLeftAlpha decays by 0.986 per frame, about 0.43× after 60
            // frames at 60 fps. The bars ease back in with InSin, and the background alpha climbs
            // back toward backgroundColor.a.
            float sendOffPercentage = Mathf.Clamp01((m_lastLeftAlpha - 0.5f) * 2);
            if(!Game.Get().isPresentation)
            {
              float alpha = Mathf.Max(m_background.GetComponent<Renderer>().material.color.a, (1 - sendOffPercentage) * backgroundColor.a);
              m_background.GetComponent<Renderer>().material.color = m_background.GetComponent<Renderer>().material.color.CopyWithAlpha(alpha);
            }

            const Ease interpolType = Ease.InSin;
            float barAppearFactor = Easings.InterpolateEase(interpolType, sendOffPercentage);
            m_leftBar.transform.position = Vector3.Lerp(m_leftBarPositionLeftAction.start, m_leftBarPositionLeftAction.end, barAppearFactor);
            m_rightBar.transform.position = Vector3.Lerp(m_rightBarPositionLeftAction.start, m_rightBarPositionLeftAction.end, barAppearFactor);
            m_lastLeftAlpha *= 0.986f;
          }
        }

        // The scenario's z position becomes Vector3.back × InQuad(s) × −2, that is between 0 and
        // +2 along z.
        float endMoveZ = -2;

        if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo && GameMode.current != Game.challengeMode)
        {
          // In coop speedrun past the first level, the retry hold drives the scenario push instead
          // of the skip hold.
          float currentPercentage = m_skipButton.heldPercentage;
          if (Game.Get().GetMode() == Game.Mode.Coop && Game.coopWaves.speedRunMode && Game.coopWaves.levelSchedulerListWorlds.levelIndex != 1)
            currentPercentage = m_retryButton.heldPercentage;

          if (m_previousNextPercentage < currentPercentage && !leftBarEnteringOrLeaving)
          {
            // Holds from 0.5 to 1 map to 0..1. At 0.75: s = 0.5, InQuad gives 0.25, so z = 0.5.
            float sendOffPercentage = Mathf.Clamp01(Mathf.InverseLerp(0.5f, 1, currentPercentage));
            scenarioArea.transform.position = Vector3.back * Easings.InQuad(sendOffPercentage) * endMoveZ;
            m_lastSendAlpha = sendOffPercentage;
          }
          else
          {
            // Without a rising hold, the push decays by a fraction 12 × dt per frame, 20% at 60
            // fps, back toward z = 0.
            float sendOff = m_lastSendAlpha - m_lastSendAlpha * 12 * TimeManager.realDeltaTime;
            scenarioArea.transform.position = Vector3.back * Easings.InQuad(sendOff) * endMoveZ;
            m_lastSendAlpha = sendOff;
          }
        }

        // A full skip hold first runs a parallel exit: enemies frozen, platforms unpinned,
        // scenario slid left by twice its width in 0.3 s, buttons hidden, players centred,
        // countdown hidden. It then runs the hard reset, which clears add-ons and enemies, exits
        // the pause, skips and starts the next game.
        if (m_skipButton.heldPercentage >= 1)
        {
          if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo && GameMode.current != Game.challengeMode)
          {
            // Set before SetPaused so that neither Update's state-change branch nor ExitPause's
            // countdown resume acts on this exit.
            m_exitMode = PauseManager.ExitMode.SkipLevel;

            MusicManager.gamePlayExperience = 0;
            m_restorePlayerExperiece = false;

            if (!MusicManager.Get().IsCurrentSongInAnyList())
              MusicManager.Get().Next();

            Game.Get().GetScenarioArea().SetGenerateModeGenerate();
            Game.Get().startMode = Game.StartMode.FromMenu;
            Game.Get().quickStart = false;
            Game.Get().ResetObjects();

            PlayerManager.main.HidePlayerHints();
            List<PlayerStats> players = PlayerManager.main.activePlayers;
            for (int a = 0, b = players.Count; a < b; a++)
              players[a].SetDiePosition();

            m_leaveLevelPositionInterpolation.target = scenarioArea.transform;
            m_leaveLevelPositionInterpolation.time = 0.3f;
            m_leaveLevelPositionInterpolation.Set(Vector3.left * scenarioArea.GetWidth() * 2);
            m_leaveLevelPositionInterpolation.timeMode = TimeMode.Real;

            PlacePlayersOnCenter placePlayersAction = new PlacePlayersOnCenter();
            GameMetaMode.centerAction = placePlayersAction;
            placePlayersAction.moveTime = 0.2f;
            placePlayersAction.downOffset = -0.9f;

            ActionParallelList nextLevelAnimationAction = new ActionParallelList();
            nextLevelAnimationAction.Add(new EnemyManager.FreezeAllAction(EnemyManager.main));
            nextLevelAnimationAction.Add(m_leaveLevelList);
            nextLevelAnimationAction.Add(m_hideAllButtons);
            nextLevelAnimationAction.Add(placePlayersAction);
            nextLevelAnimationAction.Add(Game.startCountDown.playCountDownObject.Hide());

            ActionList coreList = new ActionList();
            coreList.Add(Game.Get().SkipGame());
            coreList.Add(new ExecuteAction(Game.Get().StartGame()));

            ActionParallelList hardResetObjects = new ActionParallelList();
            hardResetObjects.Add(AddOnManager.Get().DissapearAction());
            hardResetObjects.Add(AddOnManager.Get().ClearAction());
            hardResetObjects.Add(new DelegateAction(ExitPause));
            hardResetObjects.Add(new EnemyManager.RemoveAllAction(EnemyManager.main));
            hardResetObjects.Add(coreList);

            ActionList wholeAction = new ActionList();
            wholeAction.timeMode = TimeMode.Real;
            wholeAction.Add(nextLevelAnimationAction);
            wholeAction.Add(hardResetObjects);

            Game.coopWaves.SkipLevel();

            wholeAction.Execute();

            GameStats.OnMatchSkipped();
            // isPaused is true here, so this unpauses with black bars.
            SetPaused(!isPaused, Color.black, null);

            FastForwardIconManager.Get().SetTarget(Game.Get().StartGame());
          }
          else if (!CoopFailScreen.Get().scoreBeatenMessage.Show().isActive)
          {
            ActionParallelList failAction = new ActionParallelList();
            failAction.Add(CoopFailScreen.Get().scoreBeatenMessage.ShowFromPause());
            failAction.Add(m_skipButton.Hide());
            if(Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
              failAction.Add(m_menuButton.Hide());

            m_showHighScore = new ActionList();
            m_showHighScore.timeMode = TimeMode.Real;
            m_showHighScore.Add(failAction);
            m_showHighScore.Add(m_skipButton.Show());
            if(Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
              m_showHighScore.Add(m_menuButton.Show());
            m_showHighScore.Execute();
          }
        }

        // Retry in coop speedrun past the first level repeats the skip chain, but slides the
        // scenario right over 0.12 s and restarts the speedrun world. Every other mode unpauses
        // and restarts the current game in place.
        if (m_retryButton.heldPercentage >= 1)
        {
          GameMetaMode.startMode = GameMetaMode.Startmode.RestartFromPause;
          retrying = true;

          m_exitMode = ExitMode.Retry;

          if(Game.Get().GetMode() == Game.Mode.Coop && Game.coopWaves.speedRunMode && Game.coopWaves.levelSchedulerListWorlds.levelIndex != 1)
          {
            MusicManager.gamePlayExperience = 0;
            m_restorePlayerExperiece = false;

            if (!MusicManager.Get().IsCurrentSongInAnyList())
              MusicManager.Get().Next();

            Game.Get().GetScenarioArea().SetGenerateModeGenerate();
            Game.Get().startMode = Game.StartMode.FromMenu;
            Game.Get().quickStart = false;
            Game.Get().ResetObjects();

            PlayerManager.main.HidePlayerHints();
            List<PlayerStats> players = PlayerManager.main.activePlayers;
            for (int a = 0, b = players.Count; a < b; a++)
              players[a].SetDiePosition();

            m_leaveLevelPositionInterpolation.target = scenarioArea.transform;
            m_leaveLevelPositionInterpolation.time = 0.12f;
            m_leaveLevelPositionInterpolation.Set(Vector3.right * scenarioArea.GetWidth() * 2);
            m_leaveLevelPositionInterpolation.timeMode = TimeMode.Real;

            PlacePlayersOnCenter placePlayersAction = new PlacePlayersOnCenter();
            GameMetaMode.centerAction = placePlayersAction;
            placePlayersAction.moveTime = 0.1f;
            placePlayersAction.downOffset = -0.9f;

            ActionParallelList nextLevelAnimationAction = new ActionParallelList();
            nextLevelAnimationAction.Add(new EnemyManager.FreezeAllAction(EnemyManager.main));
            nextLevelAnimationAction.Add(Game.startCountDown.playCountDownObject.Hide());
            nextLevelAnimationAction.Add(m_leaveLevelList);
            nextLevelAnimationAction.Add(m_hideAllButtons);
            nextLevelAnimationAction.Add(placePlayersAction);

            ActionList coreList = new ActionList();
            coreList.Add(Game.Get().SkipGame());
            coreList.Add(new ExecuteAction(Game.Get().StartGame()));

            ActionParallelList hardResetObjects = new ActionParallelList();
            hardResetObjects.Add(AddOnManager.Get().DissapearAction());
            hardResetObjects.Add(AddOnManager.Get().ClearAction());
            hardResetObjects.Add(new DelegateAction(ExitPause));
            hardResetObjects.Add(new EnemyManager.RemoveAllAction(EnemyManager.main));
            hardResetObjects.Add(coreList);

            ActionList wholeAction = new ActionList();
            wholeAction.timeMode = TimeMode.Real;
            wholeAction.Add(nextLevelAnimationAction);
            wholeAction.Add(hardResetObjects);

            Game.coopWaves.RestartSpeedrunWorld();

            wholeAction.Execute();

            SetPaused(!isPaused, Color.black, null);

            FastForwardIconManager.Get().SetNoTarget();
          }
          else
          {
            MusicManager.gamePlayExperience = 0;
            m_restorePlayerExperiece = false;

            Game.Get().GetScenarioArea().SetGenerateModeAdapt();
            Game.startCountDown.playCountDownObject.Hide().Execute();
            SetPaused(!isPaused, Color.black, null);

            GameStats.OnMatchRestarted(true, GameMode.current);
            Game.Get().RestartGame();
            FastForwardIconManager.Get().SetNoTarget();
          }
        }

        // In the demo distribution the menu hold hides the button and opens an external address
        // while staying paused. Otherwise it unpauses with exit mode Menu and runs a freshly built
        // go-to-menu action.
        if (m_menuButton.heldPercentage >= 1)
        {
          if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
          {
            m_menuButton.Hide().Execute();
            Application.OpenURL("http://store.steampowered.com/app/508790/Flat_Heroes/");
          }
          else
          {
            m_exitMode = ExitMode.Menu;

            MusicManager.gamePlayExperience = 0;
            m_restorePlayerExperiece = false;

            PlayerManager.main.HidePlayerHints();

            if (!MusicManager.Get().IsCurrentSongInAnyList())
              MusicManager.Get().Next();

            SetPaused(!isPaused, Color.black, null);
            GameStats.OnMatchAbort(true, GameMode.current);

            goMenu = GenerateGoToMenuAction();

            goMenu.Execute();

            FastForwardIconManager.Get().SetNoTarget();
          }
        }
      }
    }

    /// <summary>
    /// Builds the menu action in parallel: the game is deactivated, the countdown hidden, rotating
    /// platforms and the mode and restart actions stopped. Meanwhile the title-and-players
    /// transition runs and is followed by the game menu action.
    /// </summary>
    public ActionParallelList GenerateGoToMenuAction()
    {
      GoMenuTransitionAction goMenuTransitionAction = new GoMenuTransitionAction(
        Intro.Get().animatedTitleLogo, Game.playerManager.allPlayers, GoMenuTransitionAction.ComeFrom.Game);
      goMenuTransitionAction.titleAppearDelay = 0.3f;
      goMenuTransitionAction.delayBetweenPlayerBring = 0.1f;

      ActionList menuBringAction = new ActionList();
      menuBringAction.Add(goMenuTransitionAction);
      menuBringAction.Add(GameMenu.GetAction());

      ActionParallelList goMenuAction = new ActionParallelList();
      goMenuAction.Add(Game.Get().Deactivate());
      goMenuAction.Add(Game.startCountDown.playCountDownObject.Hide());
      goMenuAction.Add(CoopFailScreen.Get().StopRotatingPlatforms());
      goMenuAction.Add(new StopAction(Game.Get().modeAction));
      goMenuAction.Add(new StopAction(Game.Get().GetRestartAction()));
      goMenuAction.Add(menuBringAction);
      return goMenuAction;
    }

    /// <summary>
    /// Callers toggle by passing !isPaused. The colour only tints the bars when entering; on exit
    /// it is ignored.
    /// </summary>
    public void SetPaused(bool paused, Color color, PlayerStats playerStats)
    {
      isPaused = paused;
      if (isPaused)
      {
        m_rightBar.GetComponent<Renderer>().material.color = color;
        m_leftBar.GetComponent<Renderer>().material.color = color;
        EnterPause(playerStats);
      }
      else
        ExitPause();
    }

    void EnterPause(PlayerStats playerStats)
    {
      GamePad.StopVibrate();

      retrying = false;
      m_exitMode = ExitMode.Count;

      Camera cam = CameraUtils.main;
      float w = cam.pixelWidth;
      float h = cam.pixelHeight;

      SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PauseIn);

      // The zero multiplier is keyed by this component, and Update releases it with
      // FinishMultiplier once the unpause ramp finishes.
      TimeManager.Get().MultiplyTime(this, 0);

      m_pauseBarAlpha = 0;

      // All points are at depth 2 in front of the camera. The bars start barHeigth beyond the left
      // and right screen edges and end either side of the centre.
      Vector3 nextButtonDownOffScreenPosition = cam.ScreenToWorldPoint(new Vector3(w * 0.5f, h * 0.5f, 2));
      Vector3 nextButtonDownBarLeftOffSreenPosition = cam.ScreenToWorldPoint(new Vector3(0, h * 0.5f, 2)) + Vector3.left * barHeigth;
      Vector3 nextButtonDownBarRightOffSreenPosition = cam.ScreenToWorldPoint(new Vector3(w, h * 0.5f, 2)) + Vector3.right * barHeigth;

      Vector3 nextButtonDownLeftBarInScreenPosition = nextButtonDownOffScreenPosition + Vector3.left * (barWidth + pauseSeparationSpace) * 0.5f;
      Vector3 nextButtonDownRightBarInScreenPosition = nextButtonDownOffScreenPosition + Vector3.right * (barWidth + pauseSeparationSpace) * 0.5f;

      m_rightBar.transform.position = nextButtonDownBarRightOffSreenPosition;
      m_leftBar.transform.position = nextButtonDownBarLeftOffSreenPosition;

      m_leftBarPositionShowAction.Set(nextButtonDownLeftBarInScreenPosition);
      m_rightBarPositionShowAction.Set(nextButtonDownRightBarInScreenPosition);

      // The leave actions end where the bars started, so after a pause the bars exit to the side
      // they came from.
      m_leftBarPositionLeftAction.Set(nextButtonDownBarLeftOffSreenPosition);
      m_rightBarPositionLeftAction.Set(nextButtonDownBarRightOffSreenPosition);
      m_leftBarPositionLeftAction.start = nextButtonDownLeftBarInScreenPosition;
      m_rightBarPositionLeftAction.start = nextButtonDownRightBarInScreenPosition;

      if(!addedPauseActions)
      {
        addedPauseActions = true;
        m_show.Add(Game.startCountDown.playCountDownObject.OnPause());
      }

      // A pause without a player is always unowned, even if Update set an owner earlier.
      if(playerStats == null)
        m_pausedUser = -1;

      // Icon set, checked in order: the owner's controller, then the shared gamepad set if any
      // active player uses a gamepad, then keyboard and mouse on desktop, and otherwise the
      // fallback set.
      InterfaceManager.IconSet iconSet;
      if (playerStats != null)
        iconSet = playerStats.c_playerController.GetIconSet();
      else if(PlayerManager.main.AnyActivePlayerUsingGamepad())
        iconSet = InterfaceManager.Get().iconSet;
      else if (PlatformUtils.IsDesktopPlatform())
        iconSet = InterfaceManager.IconSet.KeyboardAndMouse;
      else
        iconSet = InterfaceManager.Get().fallBackIconSet;

      // In challenge mode the skip slot is relabelled to view high scores and the score message
      // gets no menu button.
      if(GameMode.current == Game.challengeMode)
      {
        m_skipButton.SetSideText(LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.ViewHighscores).stringText, Horizontal.Left);
        CoopFailScreen.Get().scoreBeatenMessage.showMenuButton = false;
      }
      else
      {
        LocalizationManager.TranslatedText localizedStringSkipText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.SkipLevel);
        m_skipButton.SetSideText(localizedStringSkipText.stringText, Horizontal.Left);
      }

      if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
        m_menuButton.SetSideText("open Steam!", Horizontal.Left);

      PlaceButtonsOnScreen();
      m_skipButton.mode = ButtonIcon.Mode.Hold;
      m_skipButton.useReactColor = true;
      m_skipButton.SetSymbol(iconSet, true);

      m_retryButton.SetSideText(GameMetaMode.current.GetRestartText(), Horizontal.Left);

      m_retryButton.mode = ButtonIcon.Mode.Hold;
      m_retryButton.useReactColor = true;
      m_retryButton.SetSymbol(iconSet, true);

      m_menuButton.mode = ButtonIcon.Mode.Hold;
      m_menuButton.useReactColor = true;
      m_menuButton.SetSymbol(iconSet, true);

      // An owned pause binds all three buttons to the owner's input player and its reaction
      // colour; an unowned pause binds them with null.
      if(playerStats != null)
      {
        m_skipButton.SetButtonCode("Next", playerStats.c_playerController.rewiredPlayer);
        m_skipButton.defaultColorReactIndex = playerStats.GetControllerIndex() - 1;
        m_retryButton.SetButtonCode("Retry", playerStats.c_playerController.rewiredPlayer);
        m_retryButton.defaultColorReactIndex = playerStats.GetControllerIndex() - 1;
        m_menuButton.SetButtonCode("Menu", playerStats.c_playerController.rewiredPlayer);
        m_menuButton.defaultColorReactIndex = playerStats.GetControllerIndex() - 1;
      }
      else
      {
        m_skipButton.SetButtonCode("Next", null);
        m_retryButton.SetButtonCode("Retry", null);
        m_menuButton.SetButtonCode("Menu", null);
      }

      // Saved so ExitPause can put the music value back, unless an exit path has cleared
      // m_restorePlayerExperiece.
      m_gamePlayExperienceOnPaused = MusicManager.gamePlayExperience;
      m_restorePlayerExperiece = true;

      m_previousNextPercentage = 0;
      m_lastSendAlpha = 0;
      m_lastLeftAlpha = 0;

      // Players that were already frozen when the pause began are recorded, and ExitPause leaves
      // them frozen.
      for (int a = 0; a < m_alreadyFrozenBeforePause.Length; a++)
        m_alreadyFrozenBeforePause[a] = false;
      List<PlayerStats> players = PlayerManager.main.activePlayers;
      foreach (PlayerStats player in players)
      {
        if (player.IsFrozen())
          m_alreadyFrozenBeforePause[player.GetPlayerIndex()] = true;
        else
          new FreezePlayerAction(player).Execute();
      }

      m_unpausing = false;
      // A hide still running from the last unpause is stopped first, so it cannot deactivate the
      // bars after they are shown.
      m_hide.Stop();
      m_show.Execute();
      CameraManager.freezeThisFrame = true;
      GameStats.OnPauseEnter();
      onPauseEnter.Dispatch();

      if(Game.challengeMode == GameMode.current)
        Game.challengeMode.ShowCurrentPointsAction().Execute();
    }
    void ExitPause()
    {
      // The pause-out sound plays unless the right bar already sits at its off-screen end, for
      // example after a full hold dragged it out.
      if(m_rightBar.transform.position != m_rightBarPositionLeftAction.end)
        SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PauseOut);

      m_unpausing = true;
      m_pauseBarAlpha = 0;

      m_retryButton.mode = ButtonIcon.Mode.Icon;
      m_retryButton.mode = ButtonIcon.Mode.Icon;
      m_menuButton.mode = ButtonIcon.Mode.Icon;

      List<PlayerStats> players = PlayerManager.main.activePlayers;
      // Unfreezes at once, and only the players this pause froze.
      foreach (PlayerStats player in players)
        if (!m_alreadyFrozenBeforePause[player.GetPlayerIndex()])
          new UnFreezePlayerAction(player).ExecuteNow();

      // Only a plain resume restarts the countdown; skip, retry and menu handle their own.
      if (m_exitMode == ExitMode.Game)
        Game.startCountDown.playCountDownObject.OnUnpause().Execute();

      m_hide.Execute();
      m_show.Stop();
      CameraManager.freezeThisFrame = true;

      if (m_restorePlayerExperiece)
        MusicManager.gamePlayExperience = m_gamePlayExperienceOnPaused;
      GameStats.OnPauseExit();
      onPauseExit.Dispatch();

      if(Game.challengeMode == GameMode.current)
        Game.challengeMode.HideCurrentPointsAction().Execute();
    }

    /// <summary>
    /// When the window loses focus during play and test settings enable autoPause, the game pauses
    /// with no owner, except in the demo distribution.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
      bool isValidBehaviour = Game.Get() != null && TestSettings.Get() != null;
      if (isValidBehaviour)
        if (!focusStatus && !isPaused && Game.Get().GetState() == Game.State.InGame && TestSettings.Get().autoPause)
          if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
            SetPaused(true, StyleManager.currentPalette.special, null);
    }

    public void SetRetrying(bool status)
    {
      retrying = status;
    }

    float m_lastSendAlpha;
    float m_lastLeftAlpha;

    ActionParallelList m_show;
    ActionList m_hide;
    PositionInterpolation m_rightBarPositionShowAction;
    PositionInterpolation m_leftBarPositionShowAction;
    PositionInterpolation m_rightBarPositionLeftAction;
    PositionInterpolation m_leftBarPositionLeftAction;

    float m_previousNextPercentage = 0;

    void OnGUI()
    {
    }

    /// <summary>
    /// A one-step action: Step re-places the buttons and stops at once.
    /// </summary>
    public class PlaceButtonsAction : Action
    {
      public PlaceButtonsAction()
      {
      }

      protected override ActionStatus Step()
      {
        PauseManager.Get().PlaceButtonsOnScreen();
        return ActionStatus.Stopped;
      }
    }
    #region PauseInputs
    /// <summary>
    /// Base for pause sources. color tints the bars when this input pauses; player stays null for
    /// keys.
    /// </summary>
    public abstract class PauseInput
    {
      public Color color;
      public PlayerStats player;

      protected PauseInput()
      {
      }

      public virtual bool GetInputDown()
      {
        return false;
      }
    }
    public class PauseKey : PauseInput
    {
      public KeyCode keyCode;

      public PauseKey(KeyCode keyCode, Color color)
      {
        this.keyCode = keyCode;
        this.color = color;
      }

      public override bool GetInputDown()
      {
        // True only in the frame the key goes down, so holding the key cannot toggle the pause on
        // every frame.
        return Input.GetKeyDown(keyCode);
      }
    }
    public class PauseButton : PauseInput
    {
      public string button;

      public PauseButton(PlayerStats player, Color color)
      {
        this.player = player;
        this.color = color;
      }

      /// <summary>
      /// Reads the "Pause" action of the player's input player and returns false when it has none.
      /// player must not be null.
      /// </summary>
      public override bool GetInputDown()
      {
        if(player.c_playerController.rewiredPlayer != null)
          return player.c_playerController.rewiredPlayer.GetButtonDown("Pause");
        return false;
      }
    }
    #endregion

    #region Conditional Actions
    /// <summary>
    /// Runs actionA when the condition holds and actionB otherwise; the hide list uses it to hide
    /// skip only when it could have been shown.
    /// </summary>
    class ShouldSkipButtonAppear : ConditionalAction
    {
      public ShouldSkipButtonAppear(Action actionA, Action actionB) : base(actionA, actionB)
      {
      }

      protected override bool ConditionCheck()
      {
        return GetShouldSkipButtonAppear();
      }

      /// <summary>
      /// Challenge mode always shows the slot. Otherwise skip needs coop waves with the next level
      /// unlocked, a mode with levels, a level that is not a boss, and no speedrun.
      /// </summary>
      public static bool GetShouldSkipButtonAppear()
      {
        if(GameMode.current == Game.challengeMode)
          return true;

        bool isNextLevelUnlocked = GameMode.current == Game.coopWaves && Game.coopWaves.IsNextLevelUnlocked();
        return GameMode.current.hasLevels && isNextLevelUnlocked && !LevelManager.current.isBoss && 
          (GameMode.current != Game.coopWaves || !Game.coopWaves.speedRunMode);
      }
    }

    class ShouldRetryButtonAppear : ConditionalAction
    {
      public ShouldRetryButtonAppear(Action actionA, Action actionB) : base(actionA, actionB)
      {
      }

      protected override bool ConditionCheck()
      {
        return GetShouldRetryButtonAppear();
      }

      /// <summary>
      /// Retry is hidden only in challenge mode.
      /// </summary>
      public static bool GetShouldRetryButtonAppear()
      {
        if(GameMode.current == Game.challengeMode)
          return false;

        return true;
      }
    }

    class ShowButtonsSwitchAction : SwitchAction
    {
      private ShowButtonsSwitchAction(List<Action> actions) : base(actions)
      {
      }

      public static ShowButtonsSwitchAction Generate(Action showAllButtons, Action showNoSkip, Action showNoRetry, Action showMenuOnly)
      {
        List<Action> actions = new List<Action>(4);
        actions.Add(showAllButtons);
        actions.Add(showNoSkip);
        actions.Add(showNoRetry);
        actions.Add(showMenuOnly);
        return new ShowButtonsSwitchAction(actions);
      }

      /// <summary>
      /// Index into the list from Generate: 0 shows all buttons, 1 shows no skip, 2 shows no retry,
      /// 3 shows menu only. For example, challenge mode gives skip true and retry false, so the
      /// result is 2: the high-score slot and menu.
      /// </summary>
      protected override int SwitchCheck()
      {
        bool showSkipButton = ShouldSkipButtonAppear.GetShouldSkipButtonAppear();
        bool showRetryButton = ShouldRetryButtonAppear.GetShouldRetryButtonAppear();

        if(showSkipButton && showRetryButton)
          return 0;
        if(showRetryButton)
          return 1;
        if(showSkipButton)
          return 2;
        return 3;
      }
    }
    #endregion
  }
}

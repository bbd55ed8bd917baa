/*
 * Shows press-and-hold join prompts for controllers that no active or ready-to-play player is
 * using, while in game and while a player slot is free. Each frame, Update rebuilds the list of
 * unused controllers from a pool of ControllerInfo records. It then re-points each hot entry at
 * its controller's new position in that list, or drops it. Any button press from an unused
 * controller shows the prompts, and they hide after showTime without presses. A hot entry pairs a
 * controller that pressed join with a button slot switched to Hold mode; completing the hold adds
 * a ready-to-play player bound to that controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using lemon;
using lemon.flat;


namespace flatHeroes
{

  public class HotJoinHud : LemonObject
  {
    /// <summary>
    /// One join attempt in progress; it exists from the join press until the hold completes, is
    /// cancelled, or its controller stops being unused.
    /// </summary>
    public class HotButtonInfo
    {
      /// <summary>
      /// Refreshed every frame from rewiredController, because m_notUsedControllers is rebuilt every
      /// frame.
      /// </summary>
      public int notUsedControllerIndex; //this correspond to an index of the notUsedControllers list
      public Rewired.Player rewiredController; //the controller that owns this hot button
      public int buttonIconIndex; //this correspond to an index of m_buttons
    }

    /// <summary>
    /// Pooled record of one unused controller; controllerIndex is the controller's position in
    /// Rewired's players list.
    /// </summary>
    public class ControllerInfo
    {
      public Rewired.Player rewiredController;
      public int controllerIndex;
    }

    private static HotJoinHud ms_instance = null;

    /// <summary>
    /// Each entry's slot stays in ButtonIcon.Mode.Hold until RemoveHotButton returns it to Icon, so
    /// Icon mode marks a slot as free to claim.
    /// </summary>
    private List<HotButtonInfo> m_hotControllers = new List<HotButtonInfo>(4);

    //This list will hold information about each not used controller. If none use the more than 4 buttons then there will be more than 4 items here...
    private List<ControllerInfo> m_notUsedControllers = new List<ControllerInfo>(16);
    /// <summary>
    /// Lets the per-frame rebuild of m_notUsedControllers reuse records instead of allocating new
    /// ones; GetControllerInfo creates one only when the pool is empty.
    /// </summary>
    private Stack<ControllerInfo> m_controllerInfoDatasPool = new Stack<ControllerInfo>(16);
    private ButtonIcon[] m_buttons;
    private WrapAction[] m_hideButtonsQuick; //this "wrapper" is for increasing the speed when those are executed
    /// <summary>
    /// Per-slot show sequences; UpdateButtonsToShow picks which of them go into m_show.
    /// </summary>
    private lemon.ActionParallelList[] m_showButtons;
    private PlayerManager m_playerManager;

    public float showTime = 3f;
    private bool m_shown;
    private float m_noInputTime = 0f;

    /// <summary>
    /// Also true while the hide animation is still running, not just while shown.
    /// </summary>
    public bool onScreen { get { return m_hide.isActive || m_shown; } }

    public static HotJoinHud Get() { return ms_instance; }

    void Start()
    {
      // Get returns null until this Start has run.
      ms_instance = this;

      Vector3 posToMove = new Vector3(0, -0.1f, 0);

      // One button per player slot; index i stands for player index i in
      // GetNextAvailableButtonIndex and UpdateButtonsToShow.
      int numButtons = PlayerManager.main.numPlayers2;
      m_buttons = new ButtonIcon[numButtons];
      m_showButtons = new lemon.ActionParallelList[numButtons];

      m_hideButtonsQuick = new WrapAction[numButtons];

      for(int i=0; i < numButtons; i++)
      {
        m_buttons[i] = ButtonIcon.Get(GamePad.Xbox360Button.A, "__", "PlayerJoin");
        m_buttons[i].mode = ButtonIcon.Mode.Icon;
        m_buttons[i].transform.localScale = Vector3.one * 0.034f;

        m_buttons[i].transform.parent = this.transform;
        m_buttons[i].gameObject.SetActive(false);
        m_buttons[i].SetTimeMode(TimeMode.Real);
        ChangeColorPaletteAction.Get().AddButton(m_buttons[i]);
        InterfaceManager.Get().RegisterButton(m_buttons[i]);

        // All buttons are hidden together by the single m_hide sequence.
        this.m_hide.Add(new lemon.HideAndDeactivateAction(m_buttons[i]));


        m_showButtons[i] = new lemon.ActionParallelList();

        m_showButtons[i].Add(new lemon.ActivateGameObject(m_buttons[i].gameObject, true));
        // The button snaps 0.1 down and then moves 0.1 back up over 0.2 s, so it slides into its
        // resting position.
        m_showButtons[i].Add(new lemon.SetPositionRelativeAction(m_buttons[i].transform, posToMove));
        m_showButtons[i].Add(new lemon.PositionInterpolationRelative(m_buttons[i].transform, -posToMove, 0.2f, Ease.OutQuad));
        m_showButtons[i].Add(m_buttons[i].Show());

        m_hideButtonsQuick[i] = new WrapAction(m_buttons[i].Hide());
        // Hides this slot 3.2 times faster when a join completes.
        m_hideButtonsQuick[i].timeFactor = 3.2f;
        m_hideButtonsQuick[i].timeMode = TimeMode.Real;
      }

      m_playerManager = PlayerManager.main;



      SetButtonsPosition();
      this.transform.parent = CameraUtils.main.transform;

      SetShowTimeMode(TimeMode.Real);
      SetHideTimeMode(TimeMode.Real);


      // Pre-fills the pool with 8 records; more are created on demand.
      for(int i=0; i < 8; i++)
      {
        m_controllerInfoDatasPool.Push(new ControllerInfo());
      }
    }

    void Update()
    {
      // Join handling runs only in game with fewer active players than slots; otherwise the
      // prompts are hidden.
      if (Game.Get().GetState() == Game.State.InGame && PlayerManager.main.numActivePlayers < PlayerManager.main.numPlayers2)
      {
        // Last frame's records go back to the pool before the list is rebuilt, so hot entries may
        // only keep indexes into it after the refresh below.
        for(int i=0; i < m_notUsedControllers.Count; i++) { ReturnControllerInfo(m_notUsedControllers[i]); }
        m_notUsedControllers.Clear();
        for(int i=0; i < Rewired.ReInput.players.playerCount; i++)
        {
          Rewired.Player rewiredController = Rewired.ReInput.players.Players[i];

          // A controller counts as unused only if it is not the rewiredPlayer of any active or
          // ready-to-play player.
          bool isANotPlayerController = true; //lets think that it is a not player controller

          for(int j=0; j < m_playerManager.activePlayers.Count; j++)
          {
            isANotPlayerController &= rewiredController != m_playerManager.activePlayers[j].c_playerController.rewiredPlayer;
          }

          for(int j=0; j < m_playerManager.readyToPlayPlayers.Count; j++)
          {
            isANotPlayerController &= rewiredController != m_playerManager.readyToPlayPlayers[j].c_playerController.rewiredPlayer;
          }

          if(isANotPlayerController)
          {
            ControllerInfo c = GetControllerInfo();
            c.rewiredController = rewiredController;
            c.controllerIndex = i;
            m_notUsedControllers.Add(c);
          }
        }


        // Re-point each hot entry at its controller's position in the rebuilt list.
        for (int i = 0; i < m_hotControllers.Count; i++)
        {
          Rewired.Player owner = m_hotControllers[i].rewiredController;
          int index = m_notUsedControllers.FindIndex(c => c.rewiredController == owner);
          // The controller is no longer unused, for example because it now belongs to a player;
          // i-- compensates for RemoveAt shifting later entries down.
          if (index < 0) { RemoveHotButton(i); i--; }
          else { m_hotControllers[i].notUsedControllerIndex = index; }
        }

        // A press of any button from an unused controller counts as input and keeps the prompts
        // up.
        bool isAnyInput = false;
        for (int i = 0; i < m_notUsedControllers.Count; i++)
        {
          isAnyInput |= m_notUsedControllers[i].rewiredController.GetAnyButtonDown();
        }


        if (isAnyInput)
        {
          for (int i = 0; i < m_notUsedControllers.Count; i++)
          {
            Rewired.Player rewiredController = m_notUsedControllers[i].rewiredController;

            bool hasJoinButton = false;
            for (int j = 0; j < m_hotControllers.Count; j++)
            {
              // Controllers that already own a hot entry cannot start a second one.
              hasJoinButton |= m_hotControllers[j].notUsedControllerIndex == i;
            }

            if (!hasJoinButton)
            {
              bool pressedAJoinButton = m_notUsedControllers[i].rewiredController.GetButtonDown("PlayerJoin");
              if (pressedAJoinButton)
              {
                int buttonIndex = GetNextAvailableButtonIndex();
                // -1 means every free slot is taken, so the join press is ignored.
                if (buttonIndex >= 0)
                {
                  ButtonIcon btn = m_buttons[buttonIndex];
                  btn.SetButtonCode("PlayerJoin", rewiredController);

                  HotButtonInfo hotButtonInfo = new HotButtonInfo();
                  hotButtonInfo.notUsedControllerIndex = i;
                  hotButtonInfo.rewiredController = rewiredController;
                  hotButtonInfo.buttonIconIndex = buttonIndex;
                  m_hotControllers.Add(hotButtonInfo);
                }
              }
            }
          }


          // Shows only on the transition; UpdateButtonsToShow rebuilds m_show first so only free
          // slots animate in.
          if (m_shown == false)
          {
            UpdateButtonsToShow();
            m_hide.Stop();
            m_show.Execute();

            m_shown = true;
          }
          m_noInputTime = 0f;
        }
        else
        {
          if (m_shown == true)
          {
            // Accumulates scaled Time.deltaTime; with showTime 3 the prompts hide once more than 3
            // s pass without presses.
            m_noInputTime += Time.deltaTime;
            if (m_noInputTime > showTime)
            {
              m_shown = false;
              m_show.Stop();
              m_hide.Execute();
            }
          }

        }

        //Processing valid not used controllers
        for (int i = 0; i < m_hotControllers.Count; i++)
        {
          // The index is valid here because every entry was re-pointed, or created with the
          // current index, earlier this frame.
          ControllerInfo ci = this.m_notUsedControllers[m_hotControllers[i].notUsedControllerIndex];
          float heldPerc = m_buttons[m_hotControllers[i].buttonIconIndex].heldPercentage;
          // heldPerc reaches 1 after the 0.4 s holdTime set when the slot was claimed.
          if (heldPerc >= 1)
          {
            m_hideButtonsQuick[m_hotControllers[i].buttonIconIndex].Execute();

            RemoveHotButton(i);
            i--;

            PlayerStats stats = m_playerManager.AddReadyToPlayPlayer();
            // Rewired index plus one, so Rewired player 0 becomes controller index 1.
            stats.SetControllerIndex(ci.controllerIndex + 1);
            stats.c_playerController.OnControllerAssigned();
            stats.ConvertToSquaredShape(0.2f, PlayerStats.defaultScale).Execute();
          }
          else if (heldPerc <= 0 && ci.rewiredController.GetButton("PlayerJoin") == false)
          {
            RemoveHotButton(i);
            i--;
          }
        }
      }
      else
      {
        // Leaving the game or filling every slot hides the prompts once.
        if (m_shown)
        {
          m_shown = false;
          m_hide.Execute();
        }
      }
    }


    private void ReturnControllerInfo(ControllerInfo controllerInfo) { m_controllerInfoDatasPool.Push(controllerInfo); }

    public ControllerInfo GetControllerInfo()
    {
      if(m_controllerInfoDatasPool.Count == 0)
      {
        m_controllerInfoDatasPool.Push(new ControllerInfo());
      }

      return m_controllerInfoDatasPool.Pop();
    }

    /// <summary>
    /// Claims the lowest slot that no active or ready player uses and whose button is still in Icon
    /// mode, switching it to Hold with a 0.4 s hold. If players hold indexes 0 and 2 and slot 1 is
    /// in Icon mode, it returns 1; it returns -1 when no slot qualifies.
    /// </summary>
    public int GetNextAvailableButtonIndex()
    {
      bool[] availableIndexes = new bool[m_buttons.Length];

      for (int i = 0; i < PlayerManager.main.numPlayers2; i++) { availableIndexes[i] = true; }

      for (int i = 0; i < m_playerManager.numActivePlayers; i++)
      {
        availableIndexes[m_playerManager.activePlayers[i].GetPlayerIndex()] = false;
      }

      for (int i = 0; i < m_playerManager.readyToPlayPlayers.Count; i++)
      {
        availableIndexes[m_playerManager.readyToPlayPlayers[i].GetPlayerIndex()] = false;
      }

      for (int i = 0; i < PlayerManager.main.numPlayers2; i++)
      {
        if (m_buttons[i].mode == ButtonIcon.Mode.Icon && availableIndexes[i] == true)
        {
          m_buttons[i].mode = ButtonIcon.Mode.Hold;
          m_buttons[i].holdTime = 0.4f;
          return i;
        }
      }

      return -1; //did not find any valid index
    }

    /// <summary>
    /// Frees the slot by resetting its mode to Icon; a caller looping over m_hotControllers must
    /// step its index back.
    /// </summary>
    public void RemoveHotButton(int index)
    {
      m_buttons[m_hotControllers[index].buttonIconIndex].mode = ButtonIcon.Mode.Icon;
      this.m_hotControllers.RemoveAt(index);
    }

    /// <summary>
    /// Rebuilds m_show from the free slots below min(game mode max players, slot count), staggered
    /// by 0.06 s: free slots 1 and 3 start at 0 and 0.06 s, each tinted with the palette's special
    /// color.
    /// </summary>
    public void UpdateButtonsToShow()
    {
      bool[] availableIndexes = new bool[m_buttons.Length];

      for (int i = 0; i < PlayerManager.main.numPlayers2; i++) { availableIndexes[i] = true; }

      for (int i = 0; i < m_playerManager.numActivePlayers; i++)
      {
        availableIndexes[m_playerManager.activePlayers[i].GetPlayerIndex()] = false;
      }

      for (int i = 0; i < m_playerManager.readyToPlayPlayers.Count; i++)
      {
        availableIndexes[m_playerManager.readyToPlayPlayers[i].GetPlayerIndex()] = false;
      }

      float delay = 0;
      float delayPerial = 0.06f;
      m_show.Clear();

      int maxNumPlayers = Mathf.Min(GameMode.current.GetMaxNumPlayers(), PlayerManager.main.numPlayers2);

      Color buttonColor = StyleManager.currentPalette.special;
      for (int i = 0; i < maxNumPlayers; i++)
      {
        if(availableIndexes[i])
        {
          m_buttons[i].color = buttonColor;
          m_show.AddWithDelay(m_showButtons[i], delay);
          delay += delayPerial;
        }
      }
    }

    /// <summary>
    /// Margins are 10% of camera height vertically and 10% of camera width times height/width
    /// horizontally, so on a 1920x1080 screen both are 108 pixels; buttons 0 to 3 go to the four
    /// corners.
    /// </summary>
    private void SetButtonsPosition()
    {
      Camera cam = CameraUtils.main;

      float hSpacingRatio = 0.1f; //horizontal spacing ratio
      float hRatio = Screen.height / (float)Screen.width;

      float xPosition = cam.pixelWidth * hSpacingRatio * hRatio;
      float yPosition = cam.pixelHeight * hSpacingRatio;

      m_buttons[0].SetPosition2D(xPosition, Screen.height - yPosition); //up-left
      m_buttons[1].SetPosition2D(Screen.width - xPosition, Screen.height - yPosition); //up-right
      m_buttons[2].SetPosition2D(xPosition, yPosition); //down-left
      m_buttons[3].SetPosition2D(Screen.width - xPosition, yPosition); //down-right
    }
  }
}

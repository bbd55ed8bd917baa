/*
 * Shows a pop-up with body text and, depending on Mode, accept and deny hold-buttons. The mode
 * also chooses the wait step: a fixed timer, a button answer, or a caller-supplied condition. Two
 * wrapper actions sit in the message's in and out sequences. SetMode swaps what they wrap, so the
 * mode can change after Init without rebuilding those sequences. Subclasses react to the answer
 * through OnAccept and OnDeny, which WaitAnswer calls.
 */
using UnityEngine;
using System;
using lemon;
using lemon.flat;

namespace flatHeroes{
public class PopUpMessageText : PopUpMessage{
	public enum Mode{
		WaitTime,
		Accept,
		TwoOptions,
		Custom
	}

	public TextObject 		textBody {get; protected set;}
	public ButtonIcon 		acceptButton {get; protected set;}
	public ButtonIcon 		denyButton {get; protected set;}


	protected WaitAnswer			m_waitAnswer;
	protected WaitAction  			m_waitTime;
	protected WaitUntilSatisfyConditionAction m_waitCustomCondition;
	private Mode 					m_mode = Mode.WaitTime;
	private WrapAction 				m_showAction;
	private WrapAction 				m_hideAction;

	protected ActionParallelList    m_showButtons;
	protected ActionParallelList 	m_hideButtons;
	private BoolDelegate 			continueDelegate;

	/// <summary>
	/// Reads and writes the timer built in Init, so it is only usable after Init.
	/// </summary>
	public float 					waitTime 
	{ 
		get {return m_waitTime.waitTime;} 
		set {m_waitTime.waitTime = value;}
	}

	public Mode mode
	{
		get{return m_mode;}
		set {SetMode (value);}
	}

	public static PopUpMessageText GenerateGameObject(Mode mode)
	{
		GameObject go = new GameObject ();
		PopUpMessageText p = go.AddComponent <PopUpMessageText>();
		p.Init (mode);
		return p;
	}

	/// <summary>
	/// Places the buttons from the camera aspect. At 16:9, hAspect is about 0.539, so accept sits
	/// at about 0.359 and deny at 0.539 in local x. Both need a 0.6 s hold on the real-time clock,
	/// start inactive, and draw at sorting order 4, like the text body. OnDestroy undoes the
	/// registrations made here.
	/// </summary>
	protected virtual void InitButtons()
	{
		float hAspect = CameraUtils.main.aspect / 3.3f;
		
		acceptButton = ButtonIcon.Get (GamePad.Xbox360Button.A, "__", "Select");
		acceptButton.SetSideText ("yes", Horizontal.Left);
		acceptButton.SetColor (StyleManager.Get ().GetSpecialColor ());
		acceptButton.transform.parent = transform;
		acceptButton.transform.localScale = Vector3.one * 0.025f;
		acceptButton.transform.localPosition = new Vector3 (hAspect - 0.18f, -0.11f, -0.01f);
		acceptButton.mode = ButtonIcon.Mode.Hold;
		acceptButton.holdTime = 0.6f;
		acceptButton.SetColor (StyleManager.Get ().GetSpecialColor ());
		acceptButton.SetTimeMode (TimeMode.Real);
		acceptButton.gameObject.SetActive (false);
		InterfaceManager.Get ().RegisterButton (acceptButton);
		ChangeColorPaletteAction.Get ().AddButton (acceptButton);
		
		Renderer[] r = acceptButton.GetComponentsInChildren <Renderer>();
		for(int i = 0; i < r.Length; i++)
		{
			r[i].sortingOrder = 4;
		}
		
		denyButton = ButtonIcon.Get (GamePad.Xbox360Button.B, "Esc", "Cancel");
		denyButton.SetSideText ("no", Horizontal.Left);
		denyButton.SetColor (StyleManager.Get ().GetSpecialColor ());
		denyButton.transform.parent = transform;
		denyButton.transform.localScale = Vector3.one * 0.025f;
		denyButton.transform.localPosition = new Vector3 (hAspect, -0.11f, -0.01f);
		denyButton.mode = ButtonIcon.Mode.Hold;
		denyButton.SetTimeMode (TimeMode.Real);
		denyButton.holdTime = 0.6f;
		denyButton.SetColor (StyleManager.Get ().GetSpecialColor ());
		denyButton.gameObject.SetActive (false);
		InterfaceManager.Get ().RegisterButton (denyButton);
		ChangeColorPaletteAction.Get ().AddButton (denyButton);
		
		r = denyButton.GetComponentsInChildren <Renderer>();
		for(int i = 0; i < r.Length; i++)
		{
			r[i].sortingOrder = 4;
		}
	}
	
	public virtual void Init(Mode mode)
	{
		// Custom mode needs a condition delegate; this overload would pass null.
		DebugTools.Assert (mode != Mode.Custom, "you must use Init(Mode, BoolDelegate) for Custom mode");
		Init (mode, null);
	}

	/// <summary>
	/// Order matters: the base pop-up is built first, the buttons exist before the button lists
	/// reference them, and the wrappers exist before SetMode fills them.
	/// </summary>
	public virtual void Init(Mode mode, BoolDelegate continueDelegate)
	{
		base.Init ();
		textBody = TextObject.GenerateObject (FontType.CorbertRegular);
		textBody.name = "text body";
		textBody.SetOpaqueColor (StyleManager.currentPalette.special);
		textBody.textMesh.text = string.Empty;
		textBody.textMesh.anchor = TextAnchor.MiddleCenter;
		textBody.transform.localScale = Vector3.one * 0.004f;
		textBody.transform.parent = transform;
		textBody.transform.localPosition = new Vector3 (0, -0.0055f, -0.01f);
		textBody.GenerateFadeMovementShow (0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);
		textBody.gameObject.SetActive (false);
		textBody.GetComponent <Renderer>().sortingOrder = 4;

		InitButtons ();


		//default
		m_showButtons = new ActionParallelList();
		
		m_showButtons.Add(new ActivateAndShowAction(acceptButton));
		m_showButtons.Add(new DelayedAction(new ActivateAndShowAction (denyButton), 0.1f));
		
		m_hideButtons = new ActionParallelList();
		m_hideButtons.Add (new HideAndDeactivateAction (acceptButton));
		m_hideButtons.Add (new HideAndDeactivateAction (denyButton));
		
		m_showAction = new WrapAction ();
		m_hideAction = new WrapAction ();
		
		// The body text and the mode's buttons appear at 1.3 times the message-in time.
		messageIn.AddWithDelay (new ActivateAndShowAction (textBody), messageInTime * 1.3f);
		messageIn.AddWithDelay (m_showAction, messageInTime * 1.3f);
		
		messageOut.Add (new HideAndDeactivateAction (textBody));	
		messageOut.Add (m_hideAction);
		

		m_waitTime = new WaitAction (3f);
		m_waitAnswer = new WaitAnswer (this);
		m_waitCustomCondition = new WaitUntilSatisfyConditionAction (continueDelegate);
		SetCustomCondition (continueDelegate);

		SetMode (mode);
	}

	public void SetCustomCondition(BoolDelegate continueDelegate)
	{
		m_waitCustomCondition.conditionDelegate = continueDelegate;
	}

	/// <summary>
	/// Accept mode renames the accept label to "Ok". WaitTime mode sets it back to "yes". WaitTime
	/// and Custom show no buttons, using dummy actions.
	/// </summary>
	protected void SetMode(Mode mode)
	{
		m_mode = mode;
		switch(mode)
		{
			case Mode.WaitTime:
			SetActionMessage (m_waitTime);
			m_showAction.action = lemon.Action.dummy;
			m_hideAction.action = lemon.Action.dummy;
			acceptButton.SetSideText ("yes", Horizontal.Left);
			break;

			case Mode.Accept:
			SetActionMessage (m_waitAnswer);
			acceptButton.SetSideText ("Ok", Horizontal.Left);
			m_showAction.action = new lemon.ActivateAndShowAction (acceptButton);
			m_hideAction.action = new lemon.HideAndDeactivateAction (acceptButton);
			break;

			case Mode.TwoOptions:
			SetActionMessage (m_waitAnswer);
			m_showAction.action = m_showButtons;
			m_hideAction.action = m_hideButtons;
			break;

			case Mode.Custom:
			SetActionMessage (m_waitCustomCondition);
			m_showAction.action = lemon.Action.dummy;
			m_hideAction.action = lemon.Action.dummy;
			break;
		}
	}

	/// <summary>
	/// Reapplies the current palette's special color each time the pop-up becomes active.
	/// </summary>
	public override void OnActive ()
	{
		base.OnActive ();
		textBody.color =StyleManager.currentPalette.special;
		acceptButton.color = StyleManager.currentPalette.special;
		denyButton.color = StyleManager.currentPalette.special;
	}

	protected virtual void OnAccept()
	{
		
	}

	protected virtual void OnDeny()
	{
		
	}

	private void OnDestroy ()
	{
		InterfaceManager.Get ().UnRegisterButton (acceptButton);
		ChangeColorPaletteAction.Get ().RemoveButton (acceptButton);
		
		InterfaceManager.Get ().UnRegisterButton (denyButton);
		ChangeColorPaletteAction.Get ().RemoveButton (denyButton);
	}

	protected class WaitAnswer:lemon.Action
	{
		PopUpMessageText m_message;
		public WaitAnswer(PopUpMessageText message)
		{
			m_message = message;
		}
		/// <summary>
		/// Polled every step until a button is fully held. Accept is checked first, so it wins if
		/// both are full. Returning Stopped ends the wait; Started keeps waiting.
		/// </summary>
		protected override ActionStatus Step ()
		{
			if(m_message.acceptButton.heldPercentage >= 1)
			{
				m_message.OnAccept ();
				return ActionStatus.Stopped;
			}

			if(m_message.denyButton.heldPercentage >= 1)
			{
				m_message.OnDeny ();
				return ActionStatus.Stopped;
			}
			return ActionStatus.Started;
		}
	}
}
}

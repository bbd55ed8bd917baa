/*
 * Creates up to three on-screen buttons (Next, Retry, Menu) chosen by a bit mask and stacks them
 * at the right edge of the screen. It also exposes show and hide action lists. Each step in those
 * lists checks the button's m_show flag when it runs, so SetShowButton can suppress a button after
 * construction. Buttons not in the mask stay null, and every loop skips them.
 */
using UnityEngine;
using System;
using lemon;
using lemon.flat;

namespace flatHeroes{
public class StageButtons
{
	/// <summary>
	/// Runs the wrapped action only if the button's m_show flag is true at run time; otherwise it
	/// runs the dummy action.
	/// </summary>
	public class ShowButtonCondition: ConditionalAction
	{
		public StageButtons target;
		public int index;

		public ShowButtonCondition(StageButtons target, int index, lemon.Action showAction): base(showAction, lemon.Action.dummy)
		{
			this.target = target;
			this.index = index;
		}

		protected override bool ConditionCheck ()
		{
			return target.m_show[index];
		}
	}

	/// <summary>
	/// Next, Retry and Menu are single bits for the constructor mask. Count is the number of
	/// buttons, not a flag.
	/// </summary>
	public enum Type
	{
		Next   = 1 << 0,
		Retry  = 1 << 1,
		Menu   = 1 << 2, 
		Count = 3
	}
	public StageButtons(int buttons)
	{
		m_buttons = new ButtonIcon[(int)Type.Count];
		m_show = new bool[(int)Type.Count];
		m_showAction = new ActionParallelList();
		m_hideAction = new ActionParallelList();
		
		Type [] types = {Type.Next, Type.Retry, Type.Menu};
		GamePad.Xbox360Button [] icons = {GamePad.Xbox360Button.A, GamePad.Xbox360Button.X, GamePad.Xbox360Button.Y};
		
		string [] keyboardKeys = {"__","R", "Esc"};
		string [] messages = {"Next", "Retry", "Menu"};
		LocalizationManager.FlatHeroesText [] localizedMessages = {LocalizationManager.FlatHeroesText.Next,
			LocalizationManager.FlatHeroesText.Retry,
			LocalizationManager.FlatHeroesText.Menu};
		float delay = 0;
		float dDelay = 0.1f;
		for(int i = 0; i < (int)Type.Count;i++)
		{
			m_buttons[i] = null;
			m_show[i] = false;
			// Example: mask 5 (Next and Menu) builds indices 0 and 2 with show delays 0 and 0.1.
			// The delay only grows for buttons that are built.
			if((buttons & (int)types[i]) == (int)types[i])
			{
				LocalizationManager.TranslatedText text = LocalizationManager.Get().GetTranslatedText(localizedMessages[i]);
				ButtonIcon button = ButtonIcon.Get(icons[i], keyboardKeys[i], messages[i]);
				button.SetSideText (text.stringText, Horizontal.Left);
				// Registers the side text with the localization manager, keyed by its message ID.
				LocalizationManager.Get().AddTranslatedTextMesh(button.GetSideText(), localizedMessages[i]);
				button.SetTimeMode( TimeMode.Real);
				button.SetColor(StyleManager.Get().GetSpecialColor());
				button.transform.localScale = Vector3.one * 0.04f;
				button.mode = ButtonIcon.Mode.Icon;
				button.SetColor(StyleManager.Get().GetSpecialColor());
				button.holdTime = 0.4f;
				button.gameObject.SetActive(false);
				ChangeColorPaletteAction.Get().AddButton(button);
				m_showAction.AddWithDelay(new ShowButtonCondition (this, i, new ActivateAndShowAction (button)), delay);
				m_hideAction.AddWithDelay(new ShowButtonCondition (this, i, new HideAndDeactivateAction (button)), delay);

				m_buttons[i] = button;
				m_show[i] = true;
				delay += dDelay;
			}
		}
		PlaceButtonsOnScreen ();
	}

	/// <summary>
	/// Any value other than the three button types, Count included, gives -1, which is out of range
	/// for the arrays.
	/// </summary>
	private int GetButtonIndex(Type buttonType)
	{
		switch (buttonType)
		{
			case Type.Next:
			{
				return 0;
			}
			case Type.Retry:
			{
				return 1;
			}
			case Type.Menu:
			{
				return 2;
			}
			default:
				return -1;
		}
	}

	public void PlaceButtonsOnScreen ()
	{
		PlaceButtonsOnScreen (0);
	}

	public void PlaceButtonsOnScreen(float offsetY) 
	{
		Camera c = CameraUtils.main;
		float pixelWidth = c.pixelWidth;
		float pixelHeight = c.pixelHeight;

        // Starts at 0.0995 of the screen height plus offsetY and walks from Menu down to Next.
        // Each built, shown button sits 0.1055 higher than the last. With all three and offset 0:
        // Menu 0.0995, Retry 0.205, Next 0.3105, all at 95% of the width.
        float _lastButtonPositionY = 0.3105f + offsetY - 0.211f;
		for(int i = (int)Type.Count - 1; i >= 0; i--)
		{
			
			if(m_buttons[i] != null && m_show[i])
			{
				m_buttons[i].SetPosition2D(pixelWidth * 0.95f, pixelHeight * _lastButtonPositionY);
				_lastButtonPositionY += 0.1055f;
			}
			
		}
	}

	/// <summary>
	/// Affects later runs of Show and Hide and later placement. Positions already set do not move
	/// until PlaceButtonsOnScreen runs again.
	/// </summary>
	public void SetShowButton(Type buttonType, bool show)
	{
		m_show[GetButtonIndex (buttonType)] = show;
	}

	/// <summary>
	/// Returns null for a type left out of the constructor mask.
	/// </summary>
	public ButtonIcon GetButton(Type buttonType)
	{
		return m_buttons[GetButtonIndex (buttonType)];
	}

	public void SetMode(ButtonIcon.Mode mode)
	{
		for(int i = 0; i < (int)Type.Count;i++)
		{
			if(m_buttons[i] != null)
				m_buttons[i].mode = mode;
		}
	}

	public void SetTimeMode(TimeMode mode)
	{
		for(int i = 0; i < (int)Type.Count;i++)
		{
			if(m_buttons[i] != null)
			{
				m_buttons[i].SetTimeMode(mode);
			}
		}
	}

	public void SetUseColorReact(bool useColorReact)
	{
		for(int i = 0; i < (int)Type.Count;i++)
		{
			if(m_buttons[i] != null)
			{
				m_buttons[i].useReactColor = useColorReact;
			}
		}
	}

	public void RegisterButtons()
	{
		for(int i = 0; i < (int)Type.Count;i++)
		{
			InterfaceManager.Get().RegisterButton(m_buttons[i]);
		}
	}

	public void SetSymbolIndex(InterfaceManager.IconSet iconSet, bool applyBorderSettings)
	{
		for(int i = 0; i < (int)Type.Count;i++)
		{
			if(m_buttons[i] != null)
				m_buttons[i].SetSymbol (iconSet, applyBorderSettings);
		}
	}

	/// <summary>
	/// The delay grows for every slot, including missing ones. Next and Menu with 0.1 per button
	/// swap at 0 and 0.2.
	/// </summary>
	public ActionParallelList GenerateSwapIconActions(InterfaceManager.IconSet iconSet, bool applyBorderSettings, float delayPerButtom)
	{
		float delay = 0;
		ActionParallelList pl = new ActionParallelList();
		for(int i = 0; i < (int)Type.Count; i++)
		{
			if(m_buttons[i] != null)
				pl.AddWithDelay(m_buttons[i].GenerateSwapIconAction (iconSet), delay);
			delay+=delayPerButtom;
		}
		return pl;
	}
	ButtonIcon [] m_buttons;
	bool [] m_show;
	ActionParallelList m_showAction;
	ActionParallelList m_hideAction;

	/// <summary>
	/// Show and Hide return the same lists on every call.
	/// </summary>
	public lemon.Action Show()
	{
		return m_showAction;
	}

	public lemon.Action Hide()
	{
		return m_hideAction;
	}
}
}

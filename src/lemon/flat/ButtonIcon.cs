/*
 * Builds and drives an on-screen button prompt made of a rounded border drawn by a RoundedQuad,
 * one symbol per input icon set, an optional side label and a pulsing outline. GenerateGameObject
 * or Init creates the border and label, then InitAnimations builds every animation chain once.
 * Symbols are added afterwards, and the first one becomes current. SetupSymbolActions points the
 * shared wrapper actions at whichever symbol is current, so the show, hide, press and hold chains
 * are reused across icon swaps. Each LateUpdate reads input and, by mode, runs the press, hold or
 * delayed reactions, setting pressed, justPressed and heldPercentage for callers.
 */
using System.Collections.Generic;
using lemon.graphic;
using UnityEngine;
using Rewired;
using flatHeroes;

namespace lemon.flat
{
	/// <summary>
	/// Input flags are rewritten in LateUpdate every frame, so code running in Update sees the
	/// result of the previous frame. Animation state lives in Action chains built once in
	/// InitAnimations and retargeted, not rebuilt, when the symbol changes.
	/// </summary>
	public class ButtonIcon : LemonObject
	{
		/// <summary>
		/// Icon never reads input. Press reacts on press and on release. Hold animates the border
		/// while the button is held and reports progress in heldPercentage. Delayed starts a
		/// countdown on press and reports pressed only when that countdown ends.
		/// </summary>
		public enum Mode
		{
			Icon,
			Hold,
			Press
			,Delayed
		};

		public ButtonIcon.Mode mode = ButtonIcon.Mode.Icon;

		/// <summary>
		/// Index of the controller MenuInput reports for this action, or -1 for none. LateUpdate
		/// resets it to -1 each frame unless a delayed press is running, so the controller that
		/// began a countdown is kept until the countdown completes or is aborted.
		/// </summary>
		public int pressedByController = -1;

		/// <summary>
		/// None until the first symbol is added. currentSymbol, the border size helpers and
		/// SetupSymbolActions index the dictionaries with this value, and there is never a None
		/// entry.
		/// </summary>
		public flatHeroes.InterfaceManager.IconSet currentIconSet { get; private set;}

		public ButtonIcon.Symbol currentSymbol
		{
			get{return m_symbols[currentIconSet];}
		}

		/// <summary>
		/// Seconds a Hold button must be held, and the length of the delayed countdown.
		/// heldPercentage is heldTime divided by this: 0.25 s held with holdTime 1 gives 0.25.
		/// </summary>
		public float holdTime = 1;

		public float extraWidth = 0;

		public float heldTime = 0;
		public float heldPercentage = 0;

		public bool justPressed {get; private set;}
		public bool pressed {get; private set;}

		/// <summary>
		/// Set by AbortPress and AbortHold. UpdateInputStatus clears it only when the button reads
		/// neither pressed nor just pressed, so an aborted press stays ignored until the button is
		/// released.
		/// </summary>
		public bool aborted {get; private set;}

		public bool delayPressStarted
		{
			get{return m_delayPressStarted;}
		}

		public Player rewiredPlayer {get; private set;}

		/// <summary>
		/// True while the action last returned by GenerateSwapIconAction is running. When no swap
		/// was built, the field holds the dummy action and this is false.
		/// </summary>
		public bool swappingIcon
		{
			get{return m_swapIconAction != Action.dummy && m_swapIconAction.isActive;}
		}

		/// <summary>
		/// Deferred abort for Hold mode. AbortPress sets it while the hold is still under
		/// abortTheresoldHoldPercentage, and LateUpdate performs the abort once progress reaches
		/// that share. It is cleared on release and while the button is inactive.
		/// </summary>
		public bool m_haveToAbort;

		/// <summary>
		/// Share of holdTime below which an abort is deferred. With holdTime 1 and the default 0.1,
		/// a deferred abort happens after 0.1 s of holding.
		/// </summary>
		public float abortTheresoldHoldPercentage = 0.1f;

        public RoundedQuad borderSquare;

		/// <summary>
		/// Second rounded outline that copies the border's shape and expands outward while fading.
		/// It stays inactive until the pulse action turns it on.
		/// </summary>
		public RoundedQuad m_borderPulse;
		
		/// <summary>
		/// Color that the react animations start from and return to. PrepareColorReact captures it
		/// only when no color react is running, so a press during a fade does not take the tinted
		/// color as the base.
		/// </summary>
		protected Color m_baseColor;

		/// <summary>
		/// Per-controller react tints, created with numReactColors slots in Init. A controller
		/// index above the last slot uses the last slot (see PrepareColorReact).
		/// </summary>
		public Color[] reactColors;

		public const int numReactColors = 5;

		/// <summary>
		/// Blend factor from the base color toward the react tint in UpdateColorReact. At 0.9 the
		/// result keeps 10% of the base color.
		/// </summary>
		public float reactColorAlpha = 0.9f;

		public bool useReactColor = false;

		public int defaultColorReactIndex = 0;

		/// <summary>
		/// Symbols keyed by icon set. Several keys may map to the same Symbol object, because
		/// AddXboxSymbols and AddPlayStationSymbols register one symbol under two sets.
		/// AreTheSameSymbol relies on this to skip needless swaps.
		/// </summary>
		protected Dictionary<flatHeroes.InterfaceManager.IconSet, ButtonIcon.Symbol> m_symbols;

		/// <summary>
		/// One parent node per icon set, created in AddSymbol. Show and hide activate and
		/// deactivate this node, and swaps slide it sideways.
		/// </summary>
		protected Dictionary<flatHeroes.InterfaceManager.IconSet, Transform> m_symbolsNode;

		/// <summary>
		/// Holds the last swap built by GenerateSwapIconAction, or the dummy action when none was
		/// built.
		/// </summary>
		protected Action m_swapIconAction = Action.dummy;

		/// <summary>
		/// Conditional wrappers returned by Show, Show(1) and Hide (see
		/// ButtonActiveOrShowingConditionAction).
		/// </summary>
		protected ButtonIcon.ButtonActiveOrShowingConditionAction m_showAction;
		protected ButtonIcon.ButtonActiveOrShowingConditionAction m_immediateShow;

		protected ButtonIcon.ButtonActiveOrShowingConditionAction m_disapear;

		/// <summary>
		/// Snaps the button hidden with no animation: the border space is set to 2π, pulse looping
		/// is stopped and the side text is reset.
		/// </summary>
		public Action m_inmediateDisapear{get;private set;}

		/// <summary>
		/// Sequential show: start hook, then border and symbol reveal, activation, side text
		/// fade-in and finish hook.
		/// </summary>
		protected ActionList m_showList;

		protected ActionParallelList m_showButton;

		protected ActionParallelList m_showContentFade;

		public float colorReactTime = 0.08f;

		protected RoundedQuad.SizeInterpolation m_pulse;

		protected ActionList m_pulseAction;

		/// <summary>
		/// Final pulse size relative to the border. For example, 2.8 takes a border 2.060702 wide
		/// to about 5.77.
		/// </summary>
		public float pulseSizeFactor = 2.8f;

		private bool m_showStarted = false;


		/// <summary>
		/// Distance the side text slides in. Its sign is flipped for right-side text, so left text
		/// ends 1.625 units to the left and right text 1.625 units to the right.
		/// </summary>
		private float m_sideTextOffset = -1.625f;

		/// <summary>
		/// True from the first frame of a Delayed press until its countdown finishes or AbortPress
		/// cancels it. While it is true, releasing the button does not stop the countdown.
		/// </summary>
		private bool m_delayPressStarted = false;

		/// <summary>
		/// Pressed state from the last frame. LateUpdate compares it with pressed to find press and
		/// release edges.
		/// </summary>
		private bool m_pressed = false;

		/// <summary>
		/// Border scale at the peak of a press react. 1.12 turns an outer width of 2.060702 into
		/// about 2.308.
		/// </summary>
		public float reactExpandFactor = 1.12f;

		public ButtonIcon ()
		{
		}


		/// <summary>
		/// The wrapper actions below are fixed slots inside the prebuilt chains. SetupSymbolActions
		/// and GenerateSwapIconAction retarget them, so the chains follow the current symbol
		/// without being rebuilt.
		/// </summary>
		private ActivateGameObject m_activateSymbolAction;
		
		private ActionParallelList m_showSymbolActionWrap;

		private ActionList m_hideSymbolActionWrap;

		private ActivateGameObject m_deactivateSymbolAction;

		private WrapAction m_reactInSymbolActionWrap;

		private WrapAction m_reactOutSymbolActionWrap;

		/// <summary>
		/// Stops the running icon swap when the hide list reaches it. It is retargeted each time a
		/// swap is generated.
		/// </summary>
		private StopAction m_stopIconTransition;

		/// <summary>
		/// Hides the symbol that a swap was bringing in, so a hide during a swap does not leave
		/// that symbol visible.
		/// </summary>
		private WrapAction m_hideSecondIcon;

		protected SetMaterialRGBColorAction m_resetColor;

		protected ActionParallelList m_disapearList;
	
		protected ActionParallelList m_colorReactIn;

		protected ActionParallelList m_colorReactOut;

		protected ColorMaterialInterpolation m_colorReactCircleInNew;

		protected ColorMaterialInterpolation m_colorReactCircleOutNew;

		protected ActionParallelList m_pressReactIn;

		protected ActionParallelList m_pressReactOut;
		
		protected LemonObject.ColorObjectInterpolation m_reactInSymbolColor;

		protected LemonObject.ColorObjectInterpolation m_reactOutSymbolColor;

		/// <summary>
		/// Runs the expand-in react and then the react-out, one after the other.
		/// </summary>
		private ActionList m_pressReact;

		/// <summary>
		/// Hold progress chain: the border countdown plus the symbol's react-in scale, along with
		/// any extra press actions a subclass adds.
		/// </summary>
		private ActionParallelList m_hold;

		/// <summary>
		/// Undoes a hold: the border recovers and the symbol scales back out.
		/// </summary>
		private ActionParallelList m_revertHold;

		private ActionList m_delayAnimation;

		private ActionParallelList m_delayRevertAnimation;

		protected PositionInterpolation m_textPositionIn;

		protected ActionParallelList m_sideTextTransitionIn;

		protected ActionParallelList m_sideTextTransitionOut;

		/// <summary>
		/// Controller indexes whose presses UpdateInputStatus drops on the MenuInput path.
		/// </summary>
		private List<int> m_ignoredControllerIndexes;

		private RoundedQuad.SpaceInterpolation m_holdRecoverNew;

		private RoundedQuad.SpaceInterpolation m_holdCountdownNew;

		private RoundedQuad.SpaceInterpolation m_delayedCountdownNew;

		private RoundedQuad.SpaceInterpolation m_delayedRestoreNew;

		private TextMeshColorInterpolation m_interpolateInSideTextColor;
		private TextMeshColorInterpolation m_interpolateOutSideTextColor;
		private TextMeshSetColor m_setSideTextColorTransparent;


		private RoundedQuad.SizeInterpolation m_borderOutExpand;

		private RoundedQuad.SizeInterpolation m_borderInExpand;

		private string m_inputAction;

		protected LemonObject m_lemonObject;

		private TextMesh m_sideText;

		private ActionList m_changeSideText;


		/// <summary>
		/// Time mode LateUpdate uses to accumulate heldTime. It is set through SetTimeMode.
		/// </summary>
		private TimeMode m_timeMode;

		/// <summary>
		/// Audio source returned when the hold sound starts, kept so that aborts can stop it. It is
		/// null when no hold sound is tracked.
		/// </summary>
		private AudioSource m_holdSource = null;

		public static ButtonIcon GenerateGameObject (string actionCode)
		{
			return GenerateGameObject(actionCode, null);
		}
		/// <summary>
		/// Creates a bare GameObject and adds a MeshFilter and MeshRenderer, because SetVisible
		/// looks up a Renderer on the button itself. It then attaches and initializes the
		/// ButtonIcon. The icon returned has no symbols yet.
		/// </summary>
		public static ButtonIcon GenerateGameObject (string actionCode, Player rewiredPlayer)
		{
			GameObject gameObject = new GameObject();
			GameObject.Destroy(gameObject.GetComponent<Collider>());
			gameObject.AddComponent<MeshFilter>();
			gameObject.AddComponent<MeshRenderer>();
			
			ButtonIcon buttonIcon = gameObject.AddComponent<ButtonIcon>();
			
			buttonIcon.Init(actionCode, rewiredPlayer);
			
			return buttonIcon;
		}


		public void Init ()
		{
			Init(string.Empty, null, null);
		}
		
		public void Init (string inputAction, Player rewiredPlayer)
		{
			Init(inputAction, rewiredPlayer, null);
		}
		
		/// <summary>
		/// Must run before any symbol is added or any action is used. It creates both dictionaries,
		/// the side text, the border and the pulse, and InitAnimations reads all of these, so they
		/// are built first.
		/// </summary>
		public void Init (string inputAction, Player rewiredPlayer, LemonObject lemonObject)
		{
			this.name = "ButtonIcon (" + inputAction + ")";
			m_hide.name = " hide " + this.name;
			
			pressed = false;
			justPressed = false;
			aborted = false;
			m_haveToAbort = false;

			// An empty ignore list means presses from every controller count.
			m_ignoredControllerIndexes = new List<int>();
			m_lemonObject = lemonObject;
			SetButtonCode(inputAction, rewiredPlayer);
		

			m_symbolsNode = new Dictionary<InterfaceManager.IconSet, Transform>(8);
			m_symbols = new Dictionary<flatHeroes.InterfaceManager.IconSet, ButtonIcon.Symbol>(8);
			// No symbol is current until AddSymbol makes the first one current.
			currentIconSet = InterfaceManager.IconSet.None;
			

			m_sideText = GamePrefabs.Get().GenerateTextMeshCorbetRegular();
			// The side text starts fully transparent and is revealed by the show list's side text
			// fade-in.
			m_sideText.color = new Color(0, 0, 0, 0);
			m_sideText.fontSize = 60;
			m_sideText.transform.localScale = Vector3.one * 0.25f;
			m_sideText.transform.position = this.transform.position;
			m_sideText.transform.parent = this.transform;
			
			borderSquare = RoundedQuad.GenerateGameObject();
			borderSquare.name = "Squared Circle";
			borderSquare.Init();
			// The hide animations end at space 2π and the show animation ends at 0, so the border
			// starts hidden.
			borderSquare.space = Mathf.PI * 2;
			// Screens wider than 2000 pixels get 16 segments per corner and others get 8. The
			// pulse below uses twice these counts.
			borderSquare.numSegmentsPerCorner = Screen.currentResolution.width > 2000? 16 : 8;

			borderSquare.transform.SetParentAndReset(this.transform);
			
			m_borderPulse = RoundedQuad.GenerateGameObject();
			m_borderPulse.name = "border pulse";
			m_borderPulse.Init();
			m_borderPulse.numSegmentsPerCorner = Screen.currentResolution.width > 2000? 32 : 16;
			
			m_borderPulse.transform.SetParentAndReset(this.transform);
			m_borderPulse.gameObject.SetActive(false);
			m_borderPulse.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;

			// Filled with default colors here. InitAnimations uses slot 0 as the react target's
			// starting value until PrepareColorReact sets the real one.
			reactColors = new Color[numReactColors];

			InitAnimations();

		}
		
		/// <summary>
		/// Registers a symbol under an icon set and parents it under a new node. Dictionary.Add
		/// throws if the set already has a symbol, so each set takes one call. The first symbol
		/// added becomes current and sets the border shape. Later symbols wait for SetSymbol or a
		/// swap.
		/// </summary>
		public void AddSymbol(ButtonIcon.Symbol symbol, flatHeroes.InterfaceManager.IconSet iconSet)
		{
			m_symbols.Add(iconSet, symbol);
			// The symbol takes the button's current color at full opacity.
			symbol.symbol.SetOpaqueColor(color);

			Transform newSymbolNode = new GameObject("Symbol Node").transform;
			newSymbolNode.transform.SetParentAndReset(this.transform);
			symbol.symbol.transform.parent = newSymbolNode;
			m_symbolsNode.Add(iconSet, newSymbolNode);

			// Border settings are applied only here, for the first symbol, using that symbol's
			// shape at this moment.
			if(this.m_symbols.Count == 1)
			{
				this.SetSymbol(iconSet, true);
				this.ApplyBorderSettings();
			}
		}
		
		/// <summary>
		/// Text symbols share a round shape. Width 2.060702 gives an outer corner radius of
		/// 1.030351. With the thickness factor at its default 1, the inner radius is (2.060702 -
		/// 0.11999929) / 2, about 0.97035, which is half the inner width, so the border is a
		/// circle.
		/// </summary>
		public ButtonIcon.Symbol AddTextSymbol(string text, flatHeroes.InterfaceManager.IconSet iconSet)
		{		
			TextObject textMesh = TextObject.GenerateObject(FontType.CorbertRegular);
			textMesh.transform.localScale = Vector3.one * 0.1f;
			textMesh.textMesh.fontSize = 150;
			textMesh.textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.textMesh.alignment = TextAlignment.Center;
			textMesh.text = text;

			textMesh.GenerateFadeShow(0.2f, 0.5f, Ease.InQuartic, Ease.InQuartic);
			ButtonIcon.Symbol symbol = new ButtonIcon.Symbol(textMesh);
			symbol.width = 2.060702f;
			symbol.height = symbol.width; 
			symbol.borderThickness = 0.11999929f * ButtonIcon.Symbol.borderThicknessFactor;
			symbol.outCornersRadius = symbol.width * 0.5f;
			symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;



			AddSymbol(symbol, iconSet);
			
			return symbol;
		}

		/// <summary>
		/// Uses the same round shape as AddTextSymbol. The texture starts as transparent white, so
		/// its fade-in reveals it.
		/// </summary>
		public ButtonIcon.Symbol AddTextureSymbol(Texture2D simbolTexture, flatHeroes.InterfaceManager.IconSet iconSet)
		{		
			TextureFrame textureFrame = TextureFrame.GenerateGameObject(simbolTexture);
			textureFrame.SetShader(ShaderUtils.transparentDiffuse);
			textureFrame.GenerateFadeShow(0.2f, 0.5f, Ease.InQuartic, Ease.InQuartic);
			textureFrame.color = new Color(1, 1, 1, 0);
			ButtonIcon.Symbol symbol = new ButtonIcon.Symbol(textureFrame);
			symbol.width = 2.060702f;
			symbol.height = symbol.width;
			symbol.borderThickness = 0.11999929f * ButtonIcon.Symbol.borderThicknessFactor;
			symbol.outCornersRadius = symbol.width * 0.5f;
			symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;

			AddSymbol(symbol, iconSet);
			
			return symbol;
		}

		/// <summary>
		/// Wraps an object that is already built. Unlike the text and texture builders, this one
		/// does not scale the border thickness by borderThicknessFactor.
		/// </summary>
		public ButtonIcon.Symbol AddObjectSymbol(LemonObject LemonObject, flatHeroes.InterfaceManager.IconSet iconSet)
		{		
			ButtonIcon.Symbol symbol = new ButtonIcon.Symbol(LemonObject);
			symbol.width = 2.060702f;
			symbol.height = symbol.width;
			symbol.borderThickness = 0.11999929f;
			symbol.outCornersRadius = symbol.width * 0.5f;
			symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;
			AddSymbol(symbol, iconSet);
			
			return symbol;
		}

		/// <summary>
		/// The Create methods build a symbol without registering it, so callers can change its
		/// shape, offset and scale before passing it to AddSymbol. That order matters because
		/// AddSymbol applies border settings only for the first symbol and only at that moment.
		/// </summary>
		public ButtonIcon.Symbol CreateTextureSymbol(Texture2D simbolTexture)
		{		
			TextureFrame textureFrame = TextureFrame.GenerateGameObject(simbolTexture);
			textureFrame.SetMaterial(ShaderUtils.transparentDiffuseMaterial);
			textureFrame.GenerateFadeShow(0.2f, 0.2f, Ease.InQuartic, Ease.InQuartic);
			textureFrame.color = new Color(1, 1, 1, 0);
			ButtonIcon.Symbol symbol = new ButtonIcon.Symbol(textureFrame);
			symbol.width = 2.060702f;
			symbol.height = symbol.width;
			symbol.borderThickness = 0.11999929f * ButtonIcon.Symbol.borderThicknessFactor;
			symbol.outCornersRadius = symbol.width * 0.5f;
			symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;
			
			return symbol;
		}

		public ButtonIcon.Symbol CreateTextSymbol(string text)
		{		
			TextObject textMesh = TextObject.GenerateObject(FontType.CorbertRegular);
			textMesh.transform.localScale = Vector3.one * 0.1f;
			textMesh.textMesh.fontSize = 150;
			textMesh.textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.textMesh.alignment = TextAlignment.Center;
			textMesh.text = text;
			
			textMesh.GenerateFadeShow(0.2f, 0.5f, Ease.InQuartic, Ease.InQuartic);
			ButtonIcon.Symbol symbol = new ButtonIcon.Symbol(textMesh);
			symbol.width = 2.060702f;
			symbol.height = symbol.width; 
			symbol.borderThickness = 0.11999929f * ButtonIcon.Symbol.borderThicknessFactor;
			symbol.outCornersRadius = symbol.width * 0.5f;
			symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;
			
			return symbol;
		}

		/// <summary>
		/// Builds a full ring of radius 0.81, with 64 segments on screens wider than 2000 pixels
		/// and 32 otherwise, inside the same round border as the text symbols.
		/// </summary>
		public ButtonIcon.Symbol CreateCircleSymbol(int numDashes, float dashSpace)
		{		
			Circle circle = Circle.GenerateGameObject();
			circle.name = "border";
			circle.numSegments = Screen.currentResolution.width > 2000? 64 : 32;
			circle.space = Mathf.PI * 2;
			circle.inRadius = 0.81f;
			circle.outRadius = 0.81f;
			circle.Init();
			
			ButtonIcon.Symbol symbol = new ButtonIcon.Symbol(circle);
			symbol.width = 2.060702f;
			symbol.height = symbol.width; 
			symbol.borderThickness = 0.11999929f * ButtonIcon.Symbol.borderThicknessFactor;
			symbol.outCornersRadius = symbol.width * 0.5f;
			symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;

			return symbol;
		}

		/// <summary>
		/// Returns false when either side is None, so the missing None key is never looked up.
		/// Otherwise it compares Symbol references, which is true for sets registered with one
		/// shared symbol.
		/// </summary>
		private bool AreTheSameSymbol(InterfaceManager.IconSet iconSetA, InterfaceManager.IconSet iconSetB)
		{
			return iconSetA != InterfaceManager.IconSet.None 
				   && iconSetB != InterfaceManager.IconSet.None
				   && m_symbols[iconSetA] == m_symbols[iconSetB];
		}

		/// <summary>
		/// Switches the current symbol at once, without the slide animation of
		/// GenerateSwapIconAction. If both sets share one symbol, currentIconSet is left unchanged
		/// and nothing is hidden.
		/// </summary>
		public void SetSymbol(flatHeroes.InterfaceManager.IconSet iconSet, bool applyBorderSettings = true)
		{
			if(currentIconSet == iconSet)
				return;

			if (AreTheSameSymbol(currentIconSet, iconSet))
				return;

			// The outgoing symbol's hide starts before rebinding, because SetupSymbolActions then
			// points the wrappers at the new symbol.
			if (currentIconSet != InterfaceManager.IconSet.None)
				m_symbols[currentIconSet].hideAction.Execute();

			currentIconSet = iconSet;
			this.SetupSymbolActions();

			// Moves the node back to the center, undoing any offset a previous swap slide left on
			// it.
			m_symbolsNode[currentIconSet].transform.localPosition = Vector3.zero;

			if (applyBorderSettings)
				this.ApplyBorderSettings();
		}

		/// <summary>
		/// Points the shared wrappers at the current symbol and recomputes the press expand targets
		/// from its size. For example, an outer width of 3 with factor 1.12 peaks at 3.36 and
		/// returns to 3 on release.
		/// </summary>
		protected void SetupSymbolActions()
		{
			ButtonIcon.Symbol symbol = m_symbols[currentIconSet];
			GameObject symbolNode = m_symbolsNode[currentIconSet].gameObject;
			m_activateSymbolAction.target = symbolNode;
			// Both actions target the same node, so show and hide toggle whichever symbol is
			// current.
			m_deactivateSymbolAction.target = m_activateSymbolAction.target;
			// InitAnimations reserved slot 1 of the show wrapper and slot 0 of the hide wrapper
			// with dummy actions, and Set replaces them. Show runs the symbol's show alongside
			// activating the node. Hide runs the symbol's hide before deactivating the node.
			m_showSymbolActionWrap.Set(1, symbol.showAction);
			m_hideSymbolActionWrap.Set(0, symbol.hideAction);
			m_reactInSymbolActionWrap.action = symbol.reactInAction;
			m_reactOutSymbolActionWrap.action = symbol.reactOutAction;

			m_borderOutExpand.outWidthInterpolation.end = GetOutSquareWidth() * reactExpandFactor;
			m_borderOutExpand.outHeightInterpolation.end = GetOutSquareHeight() * reactExpandFactor;
			m_borderOutExpand.inWidthInterpolation.end = GetInSquareWidth() * reactExpandFactor;
			m_borderOutExpand.inHeightInterpolation.end = GetInSquareHeight() * reactExpandFactor;

			m_borderInExpand.outWidthInterpolation.end = GetOutSquareWidth();
			m_borderInExpand.outHeightInterpolation.end = GetOutSquareHeight();
			m_borderInExpand.inWidthInterpolation.end = GetInSquareWidth();
			m_borderInExpand.inHeightInterpolation.end = GetInSquareHeight();

			// The react color interpolations tint the symbol object itself rather than the button.
			m_reactOutSymbolColor.target = symbol.symbol;
			m_reactInSymbolColor.target = symbol.symbol;
		}


		/// <summary>
		/// Sets one sorting order on the child renderers. GetComponentsInChildren without
		/// includeInactive skips inactive objects, so the inactive pulse outline and hidden symbol
		/// nodes keep their old order.
		/// </summary>
		public void SetRenderingOrder(int order)
		{
			Renderer[] childs = this.gameObject.GetComponentsInChildren<Renderer>();

			for(int i = 0; i < childs.Length; i++)
			{
				childs[i].sortingOrder = order;
			}
		}

		/// <summary>
		/// Copies the current symbol's eight corner radii and its size to the border, then mirrors
		/// the shape onto the pulse. The thickness is subtracted once from each dimension, so width
		/// 3 with thickness 0.12 gives an inner width of 2.88.
		/// </summary>
		protected void ApplyBorderSettings()
		{
			ButtonIcon.Symbol symbol = m_symbols[currentIconSet];
			borderSquare.outTopLeftCornerRadius = symbol.outTopLeftCornerRadius;
			borderSquare.outTopRightCornerRadius = symbol.outTopRightCornerRadius;
			borderSquare.outDownLeftCornerRadius = symbol.outDownLeftCornerRadius;
			borderSquare.outDownRightCornerRadius = symbol.outDownRightCornerRadius;
			borderSquare.inTopLeftCornerRadius = symbol.inTopLeftCornerRadius;
			borderSquare.inTopRightCornerRadius = symbol.inTopRightCornerRadius;
			borderSquare.inDownLeftCornerRadius = symbol.inDownLeftCornerRadius;
			borderSquare.inDownRightCornerRadius = symbol.inDownRightCornerRadius;
			borderSquare.outWidth = symbol.width;
			borderSquare.inWidth = symbol.width - symbol.borderThickness;
			borderSquare.outHeight = symbol.height;
			borderSquare.inHeight = symbol.height - symbol.borderThickness;
			m_borderPulse.CopyShapeProperties(borderSquare);
		}

		/// <summary>
		/// Builds, but does not run, an animated switch to another icon set, so the caller must
		/// execute the returned action. currentIconSet changes at once. It returns the dummy action
		/// when the target is the current set, when it shares the current symbol, or when a show or
		/// hide is running; in that last case the set is switched and rebound with no animation.
		/// </summary>
		public Action GenerateSwapIconAction(InterfaceManager.IconSet toIconSet)
		{
			Action hideSecondAction = Action.dummy;
			m_swapIconAction = Action.dummy;
			
			if(currentIconSet != toIconSet 
			   && !AreTheSameSymbol(currentIconSet, toIconSet))
			{
				// While a show or hide is running, only the wrapper bindings switch, with no slide
				// or border animation.
				if(this.Hide().isActive
				   || this.Show().isActive)
				{
					currentIconSet = toIconSet;
					this.SetupSymbolActions();
				}
				else
				{
					// This path needs a current set other than None, because both dictionaries are
					// indexed by fromIconSet.
					InterfaceManager.IconSet fromIconSet = currentIconSet;
					InterfaceManager.IconSet nextIconSet = toIconSet;
					currentIconSet = toIconSet;
					
					ButtonIcon.Symbol fromSymbol = m_symbols[fromIconSet];
					ButtonIcon.Symbol nextSymbol = m_symbols[nextIconSet];
					GameObject fromSymbolObject = m_symbolsNode[fromIconSet].gameObject;
					GameObject nextSymbolObject = m_symbolsNode[nextIconSet].gameObject;
					Transform fromSymbolNode = m_symbolsNode[fromIconSet];
					Transform nextSymbolNode = m_symbolsNode[nextIconSet];
	
					// Every part of the swap animation takes 0.5 s.
					float delta = 0.5f;
					Vector3 hideOffset = Vector3.left * 1.5f;
					// Slide direction follows enum order. Moving to a lower icon set flips the
					// offset, so the old symbol leaves 1.5 units to the right and the new one
					// enters from the left; otherwise the old symbol leaves to the left and the
					// new one enters from the right.
					if(nextIconSet < fromIconSet)
						hideOffset = -hideOffset;
	
					PositionInterpolation symbolOut = new PositionInterpolation(fromSymbolNode, hideOffset, delta, Ease.OutQuad);
					symbolOut.useCurrentValueAsStart = true;
					PositionInterpolation symbolIn = new PositionInterpolation(nextSymbolNode, -hideOffset, Vector3.zero, delta, Ease.OutQuad);
	
					//This bizarre wrap is needed cause the hideAction of the from completes it position interpolation, something that does not
					//allow to reset the position of the symbol node back to zero.
					WrapAction hideFromSymbol = new WrapAction(fromSymbol.hideAction);
					// The list is sequential, so the old symbol's node is deactivated only after
					// its wrapped hide completes.
					hideFromSymbol.timeFactor = 2.5f;
					ActionList completeHideFromSymbol = new ActionList();
					completeHideFromSymbol.Add(hideFromSymbol);
					completeHideFromSymbol.Add(new ActivateGameObject(fromSymbolObject, false));

					// The new node must be active for its show to be visible, so both steps sit in
					// one parallel list that starts 0.1 s into the swap.
					ActionParallelList symbolTransition = new ActionParallelList();
					symbolTransition.Add(new ActivateGameObject(nextSymbolObject, true));
					symbolTransition.Add(nextSymbol.showAction);

					var proccessAction = new ActionParallelList();
					proccessAction.name = "Swap Button Icon";
					// Rebinding happens as the swap's first step. Until the returned action runs,
					// the wrappers still point at the old symbol even though currentIconSet
					// already names the new set.
					proccessAction.Add(new DelegateAction(SetupSymbolActions));
					proccessAction.Add(completeHideFromSymbol);
					proccessAction.AddWithDelay(symbolTransition, 0.1f);
					proccessAction.Add(symbolOut);
					proccessAction.Add(symbolIn);
					// The border corners and size animate to the new symbol over the same 0.5 s.
					// The corners use the new symbol's top-left inner and outer radii.
					proccessAction.Add(borderSquare.GenerateCornerRadiusInterpolation(
						nextSymbol.inTopLeftCornerRadius, 
						nextSymbol.outTopLeftCornerRadius, 
						delta, 0, Ease.OutQuad));
					// The inner edge is the outer size minus one thickness. For an LB pill of 3 by
					// 1.8 with thickness 0.12, the border goes to 2.88 by 1.68 inside and 3 by 1.8
					// outside.
					proccessAction.Add(new RoundedQuad.SizeInterpolation(borderSquare,
						nextSymbol.width - nextSymbol.borderThickness ,
						nextSymbol.height - nextSymbol.borderThickness,  
						nextSymbol.width,
						nextSymbol.height, 
						delta, 0, Ease.OutBackSuperLight));
					m_swapIconAction = proccessAction;
					hideSecondAction = nextSymbol.hideAction;
				}
			}

			// Both are retargeted on every call, so a hide only stops the most recent swap and
			// hides that swap's incoming symbol. With no swap, they hold dummy actions.
			m_stopIconTransition.action = m_swapIconAction;
			m_hideSecondIcon.action = hideSecondAction;
			
			return m_swapIconAction;
		}

		/// <summary>
		/// Runs at the start of each pulse cycle, so the wave follows the border's current shape.
		/// Inner and outer both grow to the outer size times pulseSizeFactor, so the ring thins to
		/// nothing. A border 2.060702 wide with inner width 1.9407 ends with both at about 5.77.
		/// </summary>
		private void CopyBorderPropertiesToWave()
		{
			m_pulse.outWidthInterpolation.Set(borderSquare.outWidth, borderSquare.outWidth * pulseSizeFactor);
			m_pulse.outHeightInterpolation.Set(borderSquare.outHeight, borderSquare.outHeight * pulseSizeFactor);
			m_pulse.inWidthInterpolation.Set(borderSquare.inWidth, borderSquare.outWidth * pulseSizeFactor);
			m_pulse.inHeightInterpolation.Set(borderSquare.inHeight, borderSquare.outHeight * pulseSizeFactor);
			m_borderPulse.CopyShapeProperties(borderSquare); 
		}


		/// <summary>
		/// Builds every reusable action chain once, after Init has created the border, side text,
		/// pulse and react color array. Symbol-specific pieces start as dummy slots that
		/// SetupSymbolActions fills later, so no symbol needs to exist yet.
		/// </summary>
		private void InitAnimations()
		{
    		//INITIALIZE SYMBOLS
			m_activateSymbolAction = new ActivateGameObject(null, true);
			
			m_showSymbolActionWrap = new ActionParallelList(2);
			m_showSymbolActionWrap.Add(m_activateSymbolAction);
			m_showSymbolActionWrap.Add(Action.dummy);
			
			m_deactivateSymbolAction = new ActivateGameObject(null, true);
			
			m_hideSymbolActionWrap = new ActionList(2);
			m_hideSymbolActionWrap.Add(Action.dummy);
			m_hideSymbolActionWrap.Add(m_deactivateSymbolAction);
			
			m_reactInSymbolActionWrap = new WrapAction();
			m_reactOutSymbolActionWrap = new WrapAction();

			m_stopIconTransition = new StopAction(Action.dummy);
			m_hideSecondIcon = new WrapAction(Action.dummy);
			
			//INITIALIZE COLOR FADE AND BUTTON REACT
			m_colorReactCircleInNew = new ColorMaterialInterpolation(borderSquare.GetComponent<Renderer>().material, reactColors[0], colorReactTime, Ease.InQuad);
			m_colorReactCircleInNew.useCurrentValueAsStart = true;
			
			m_colorReactCircleOutNew = new ColorMaterialInterpolation(borderSquare.GetComponent<Renderer>().material, color, colorReactTime, Ease.InQuad);
			m_colorReactCircleOutNew.useCurrentValueAsStart = true;
			
			LemonObject btn = this;
			m_reactInSymbolColor = new LemonObject.ColorObjectInterpolation(btn, reactColors[0], colorReactTime, Ease.InQuad);
			m_reactOutSymbolColor = new LemonObject.ColorObjectInterpolation(btn, color, colorReactTime, Ease.InQuad);
			
			m_colorReactIn = new ActionParallelList();
			m_colorReactIn.name = "button color react in";
			m_colorReactIn.Add(m_reactInSymbolColor);
			// The border's color change trails the symbol's by 0.04 s.
			m_colorReactIn.Add(new DelayedAction(m_colorReactCircleInNew, 0.04f));
				
			m_colorReactOut = new ActionParallelList();
			m_colorReactOut.Add(m_reactOutSymbolColor);
			m_colorReactOut.Add(new DelayedAction(m_colorReactCircleOutNew, 0.04f));
			
			//INITILIZE PRESS

			m_borderOutExpand = borderSquare.GenerateResizeInterpolation(0, 0, 0 ,0, 0.12f, 0, Ease.OutCirc);
			m_borderOutExpand.preserveCornerRadius = true;
			m_borderInExpand = borderSquare.GenerateResizeInterpolation(0, 0, 0 ,0, 0.12f, 0, Ease.OutCirc);
			m_borderInExpand.preserveCornerRadius = true;

			m_pressReactIn = new ActionParallelList();
			m_pressReactIn.Add(m_borderOutExpand);
			m_pressReactIn.Add(m_colorReactIn);
			m_pressReactIn.Add(m_reactInSymbolActionWrap);

			m_pressReactOut = new ActionParallelList();
			m_pressReactOut.Add(m_borderInExpand);
			m_pressReactOut.Add(m_colorReactOut);
			m_pressReactOut.Add(m_reactOutSymbolActionWrap);
			
			// This list plays the expand and the return back to back. In Press mode, LateUpdate
			// instead runs the two halves separately, on press and on release.
			m_pressReact = new ActionList();
			m_pressReact.Add(m_pressReactIn);
			m_pressReact.Add(m_pressReactOut);

			//INITIALIZE SIDE TEXT
			float offsetX = m_sideTextOffset;
			if(m_sideText.anchor == TextAnchor.MiddleLeft)
				offsetX = -offsetX;
			Vector3 inDestination = m_sideText.transform.position + Vector3.right * offsetX;
			Vector3 originalSymbolPosition = m_sideText.transform.position;

			//INITIALIZE PULSE
			float pulseDuration = 1.2f;
			m_pulse = m_borderPulse.GenerateResizeInterpolation(
				m_borderPulse.outWidth * pulseSizeFactor,
				m_borderPulse.outHeight * pulseSizeFactor,
				m_borderPulse.outWidth * pulseSizeFactor,
				m_borderPulse.outHeight * pulseSizeFactor,
				pulseDuration, 0, Ease.OutCubic);
			m_pulse.inCornersReference = RoundedQuad.SizeInterpolation.RadiusReference.InWidth;
			m_pulse.useCurrentValueAsStart = false;
			m_pulse.preserveCornerRadius = true;

			ActionParallelList pulseWave = new ActionParallelList();
			pulseWave.Add(new LemonObject.ColorAlphaObjectInterpolation(m_borderPulse, 1, 0, pulseDuration * 0.9f, Ease.Linear));
			pulseWave.Add(m_pulse);

			// Each cycle sets its own loop flag, activates the outline, copies the current border
			// shape, plays the wave and waits 1.8 s, so a cycle lasts about 3 s. Show sets the
			// list looped and both hide lists clear the flag. GetPulseHintAction hands the list to
			// callers that start it.
			m_pulseAction = new ActionList();
			m_pulseAction.Add(new SetActionLoopedAction(m_pulseAction, true));
			m_pulseAction.Add(new ActivateGameObject(m_borderPulse.gameObject, true));
			m_pulseAction.Add(new DelegateAction(CopyBorderPropertiesToWave));
			m_pulseAction.Add(pulseWave);
			m_pulseAction.Add(new WaitAction(1.8f));

			//SHOW AND HIDE CONTAINERS
			m_showList = new ActionList();
			m_showContentFade = new ActionParallelList();

			// The show wrappers pass their list as the second action and the hide wrappers as the
			// first, so the two respond to opposite outcomes of the button's active-or-showing
			// check.
			m_showAction = new ButtonIcon.ButtonActiveOrShowingConditionAction(this, null, m_showList);
			m_showAction.name = this.name + " - Show";
			m_immediateShow = new ButtonIcon.ButtonActiveOrShowingConditionAction(this, null, m_showContentFade);
			m_immediateShow.name = this.name + " - Inmediate Show";

			m_disapearList = new ActionParallelList();
			m_disapear = new ButtonIcon.ButtonActiveOrShowingConditionAction(this, m_disapearList, null);
			m_disapear.name = this.name + " - Hide";

			ActionParallelList inmediateFadeOut = new ActionParallelList();
			m_inmediateDisapear = new ButtonIcon.ButtonActiveOrShowingConditionAction(this, inmediateFadeOut, null);
			m_inmediateDisapear.name = this.name + " - Hide Inmediate";

			//SIDE TEXT TRANSITIONS
			m_interpolateInSideTextColor = new TextMeshColorInterpolation(m_sideText, GetColor(), 0.2f, Ease.InQuintic);
			m_interpolateInSideTextColor.useCurrentValueAsStart = true;
			m_sideText.transform.localPosition = originalSymbolPosition;
			m_textPositionIn = new PositionInterpolation(m_sideText.transform, inDestination, 0.2f, Ease.InQuintic);
			m_textPositionIn.useCurrentValueAsStart = true;
			
			m_sideTextTransitionIn = new ActionParallelList();
			m_sideTextTransitionIn.Add(m_interpolateInSideTextColor);
			m_sideTextTransitionIn.Add(m_textPositionIn);
			
			// The hide list uses 0.5 s for the border wind-out and for the delay before killing
			// transitions. The side text's own fades take 0.2 s.
			float sideTextOutDuration = 0.5f;
			m_interpolateOutSideTextColor = new TextMeshColorInterpolation(m_sideText, new Color(0,0,0,0), 0.2f, Ease.InQuintic);
			m_interpolateOutSideTextColor.useCurrentValueAsStart = true;
			PositionInterpolation outPositionInterpolation = new PositionInterpolation(m_sideText.transform, originalSymbolPosition, 0.2f, Ease.InQuintic);
			outPositionInterpolation.useCurrentValueAsStart = true;
			
			m_sideTextTransitionOut = new ActionParallelList();
			m_sideTextTransitionOut.Add(m_interpolateOutSideTextColor);
			m_sideTextTransitionOut.Add(outPositionInterpolation);
			
			// Starts as black. SetColor replaces this with the button color at zero alpha.
			m_setSideTextColorTransparent = new TextMeshSetColor(m_sideText, Color.black);
			ActionParallelList resetSideActions = new ActionParallelList();
			resetSideActions.Add(m_setSideTextColorTransparent);
			resetSideActions.Add(new SetPositionAction(m_sideText.transform, originalSymbolPosition, true));
			
			
			//INITIALIZE THIS BUTTON

			//animation that hides the square/circle border
			RoundedQuad.SpaceInterpolation squareBorderOut = new RoundedQuad.SpaceInterpolation(borderSquare, 0, Mathf.PI * 2, sideTextOutDuration, Ease.OutSin);
			// Starting from the current space lets a hide that interrupts a show or a hold
			// continue from wherever the border is.
			squareBorderOut.useCurrentValueAsStart = true;

			// A show first stops any running hide and restores opaque colors, so showing in the
			// middle of a hide starts from a consistent state.
			ActionParallelList resetShow = new ActionParallelList();
			resetShow.Add(new StopAction(m_disapear));
			resetShow.Add(new DelegateAction(Reset));

			m_showButton = new ActionParallelList();
			m_showButton.Add(resetShow);
			m_resetColor = new SetMaterialRGBColorAction(borderSquare.GetComponent<Renderer>().material, Color.white);
			// The border space runs from 2π to 0 over 0.5 s, and the symbol starts appearing 0.3 s
			// in.
			m_showButton.Add(new RoundedQuad.SpaceInterpolation(borderSquare, Mathf.PI * 2, 0, 0.5f, Ease.OutSin));
			m_showButton.Add(new DelayedAction(m_showSymbolActionWrap, 0.3f));
			m_showButton.Add(new SetActionLoopedAction(m_pulseAction, true));
			
			m_showList.Add(new DelegateAction(this.OnStartShow));
			m_showList.Add(m_showButton);
			m_showList.Add(new LemonObject.Activate(this, true));
			m_showList.Add(m_sideTextTransitionIn);
			m_showList.Add(new DelegateAction(this.OnFinishShow));
			
			// The immediate show snaps the object active and the border fully drawn, with no
			// fades.
			m_showContentFade.Add(new ActivateGameObject(base.gameObject, true));
			m_showContentFade.Add(new RoundedQuad.SetSpace(borderSquare, 0));
			m_showContentFade.Add(new LemonObject.Activate(this, true));

			//Fade Animation
			ActionParallelList m_resetFinalStateByKillingTransitions = new ActionParallelList();
			m_resetFinalStateByKillingTransitions.Add(m_stopIconTransition);
			m_resetFinalStateByKillingTransitions.Add(m_hideSecondIcon);
			
			m_disapearList.Add(new LemonObject.Activate(this, false));
			m_disapearList.Add(new StopAction(m_showAction));
			m_disapearList.Add(squareBorderOut);
			m_disapearList.Add(m_hideSymbolActionWrap);
			// 0.3 s into a hide (0.5 × 0.6), any icon swap is stopped and its incoming symbol is
			// hidden.
			m_disapearList.Add(new DelayedAction(m_resetFinalStateByKillingTransitions, sideTextOutDuration * 0.6f));
			m_disapearList.Add(new SetActionLoopedAction(m_pulseAction, false));
			m_disapearList.Add(m_sideTextTransitionOut);

			inmediateFadeOut.Add(new LemonObject.Activate(this, false));
			inmediateFadeOut.Add(new StopAction(m_showAction));
			inmediateFadeOut.Add(new StopAction(m_showImmediate));
			inmediateFadeOut.Add(new RoundedQuad.SetSpace(borderSquare, Mathf.PI * 2));
			inmediateFadeOut.Add(new SetActionLoopedAction(m_pulseAction, false));
			inmediateFadeOut.Add(resetSideActions);


			//HOLD
			m_holdCountdownNew = new RoundedQuad.SpaceInterpolation(borderSquare, 0, holdTime, Ease.OutSin);
			m_holdCountdownNew.useCurrentValueAsStart = false;
			m_holdRecoverNew = new RoundedQuad.SpaceInterpolation(borderSquare, 0, holdTime, Ease.OutSin);
			
			m_hold = new ActionParallelList();
			m_hold.Add(m_holdCountdownNew);
			m_hold.Add(m_reactInSymbolActionWrap);
			
			m_revertHold = new ActionParallelList();
			m_revertHold.Add(m_holdRecoverNew);
			m_revertHold.Add(m_reactOutSymbolActionWrap);

			//DELAYED
			m_delayedCountdownNew = new RoundedQuad.SpaceInterpolation(borderSquare, 0, holdTime, Ease.OutSin);
			m_delayedCountdownNew.useCurrentValueAsStart = false;
			m_delayedRestoreNew = new RoundedQuad.SpaceInterpolation(borderSquare, 0, holdTime, Ease.OutSin);
			m_delayedRestoreNew.useCurrentValueAsStart = false;
			m_delayAnimation = new ActionList();
			m_delayAnimation.Add(m_delayedCountdownNew);
			// The symbol hide is launched 0.2 s after the countdown, without holding up this list.
			m_delayAnimation.Add(new ExecuteAction(new DelayedAction(m_hideSymbolActionWrap, 0.2f)));

			m_delayRevertAnimation = new ActionParallelList();
			m_delayRevertAnimation.Add(m_delayedRestoreNew);
			
			m_changeSideText = new ActionList();
		}

		/// <summary>
		/// Changing the player switches UpdateInputStatus between the MenuInput path (null player)
		/// and the Rewired path.
		/// </summary>
		public void SetButtonCode(string buttonCode, Player rewiredPlayer)
		{
			m_inputAction = buttonCode;
			this.rewiredPlayer = rewiredPlayer;
		}

		/// <summary>
		/// Applies the time mode to the show, hide, press, hold and color react chains, and keeps
		/// it for heldTime accumulation in LateUpdate.
		/// </summary>
		public void SetTimeMode(TimeMode mode)
		{
			m_showAction.timeMode = mode;
			m_disapear.timeMode = mode;
			
			m_pressReact.timeMode = mode;
			m_hold.timeMode = mode;
			m_revertHold.timeMode = mode;
			m_colorReactIn.timeMode = mode;
			m_colorReactOut.timeMode = mode;

			m_timeMode = mode;
		}


		public void SetPosition2D(float x, float y)
		{
			SetPosition2D(x, y, 2);
		}
		
		/// <summary>
		/// Converts a screen point to a world point through the camera manager at the given depth;
		/// the other overload uses a depth of 2.
		/// </summary>
		public void SetPosition2D(float x, float y, float depth)
		{
			SetPosition3D(CameraManager.Get().ScreenToWorldPoint(new Vector3(x, y, depth)));
		}
		
		/// <summary>
		/// Moves the button while keeping the side text at the same offset. With the button at
		/// (0,0,0) and the text at (-1,0,0), moving to (5,2,0) puts the text at (4,2,0).
		/// </summary>
		public void SetPosition3D(Vector3 pos)
		{
			Vector3 relativeSymbolPosition = this.transform.position - m_sideText.transform.position;
			this.transform.position = pos;
			m_sideText.transform.position = pos - relativeSymbolPosition;
		}
		
		
		/// <summary>
		/// Inner sizes subtract the border thickness once from the outer size. These helpers need a
		/// current symbol.
		/// </summary>
		private float GetInSquareHeight()
		{
			return m_symbols[currentIconSet].height - m_symbols[currentIconSet].borderThickness;
		}
		
		private float GetOutSquareHeight()
		{
			return m_symbols[currentIconSet].height;
		}
		

		private float GetInSquareWidth()
		{
			return m_symbols[currentIconSet].width - m_symbols[currentIconSet].borderThickness;
		}
		
		private float GetOutSquareWidth()
		{
			return m_symbols[currentIconSet].width;
		}

		
		/// <summary>
		/// Recomputes the per-frame input flags. pressed and justPressed are cleared first, so they
		/// are true only when this frame's input sets them. Inactive buttons and Icon mode report
		/// no press and no hold progress.
		/// </summary>
		private void LateUpdate()
		{
			pressed = false;
			justPressed = false;
			if(!m_delayPressStarted)
				pressedByController = -1;
		
			if(!lemonActive)
			{
				heldPercentage = 0;
				m_haveToAbort = false;
				return;
			}
		
			// Press and release edges come from comparing pressed with m_pressed, which holds last
			// frame's value.
			if(mode != ButtonIcon.Mode.Icon)
			{
				UpdateInputStatus();
				
				// An aborted press is treated as released until the button is let go.
				if(pressed && !aborted)
				{
					// Progress is computed before adding this frame's time, so it lags by one
					// frame. With holdTime 1 and 0.5 s already held, this frame reports 0.5.
					heldPercentage = heldTime / holdTime;
					heldTime += TimeManager.Get().GetDeltaTime(m_timeMode);
					Mathf.Clamp01(heldTime);
					if(!m_pressed)
					{
						m_pressed = pressed;
						
						if(mode == ButtonIcon.Mode.Press)
						{
							PrepareColorReact();
							m_pressReactIn.ExecuteMolon();
							SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PressButton);
						}
						else if(mode == ButtonIcon.Mode.Hold)
						{
							// The countdown starts from the border's current space and runs for
							// the remaining share of holdTime. heldTime was zeroed at the last
							// release, so a fresh press uses the whole holdTime.
							m_revertHold.Stop();
							m_holdCountdownNew.Set(borderSquare.space, Mathf.PI * 2, holdTime * (1 - heldPercentage), Ease.OutSin);
							m_hold.Execute();
							PrepareColorReact();
							m_colorReactIn.ExecuteMolon();
							m_holdSource = SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.HoldButton);
						}
						else if(mode == ButtonIcon.Mode.Delayed)
						{
							// pressed stays false until the countdown ends. The countdown, color
							// react and hold sound start once per delayed press.
							pressed = false;
							
							if(!m_delayPressStarted)
							{
								m_delayPressStarted = true;
								m_delayedCountdownNew.Set(borderSquare.space, -Mathf.PI * 2, holdTime, Ease.OutSin);
								m_delayAnimation.Execute();
								PrepareColorReact();
								m_colorReactIn.ExecuteMolon();

								m_holdSource = SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.HoldButton);
							}
						}
					}
					else if(mode == ButtonIcon.Mode.Hold)
					{
						// A deferred abort fires once progress reaches the threshold. Otherwise,
						// once the hold animation has finished, progress is pinned to 1.
						if(m_haveToAbort && heldPercentage >= abortTheresoldHoldPercentage)
						{
							this.AbortHold();
						}
						else if(!m_hold.IsActive())
						{
							heldPercentage = 1;
						}
					}
					else if(mode == ButtonIcon.Mode.Delayed && m_delayPressStarted)
					{
						// While a delayed countdown runs, pressed is forced false. On the frame it
						// ends, pressed becomes true and the symbol hides.
						pressed = false;
						if(!m_delayAnimation.IsActive())
						{
							pressed = true;
							m_delayPressStarted = false;
							this.currentSymbol.hideAction.Execute();
						}
					}
				}
				else
				{
					// Release edge: the button was pressed last frame but not this one, or the
					// press was aborted.
					if(m_pressed)
					{
						m_pressed = pressed;
						
						if(mode == ButtonIcon.Mode.Press)
						{
							m_pressReactOut.ExecuteMolon();
						}
						else if(mode == ButtonIcon.Mode.Hold)
						{
							// A release during a show or hide leaves the border to those chains.
							if(!m_showAction.IsActive() && !m_disapear.IsActive())
							{
								m_hold.Stop();
								// Recovery takes as long as the hold lasted. Released at 0.4 with
								// holdTime 1, the border recovers over 0.4 s.
								m_holdRecoverNew.time = holdTime * heldPercentage;
								m_revertHold.Execute();
								m_colorReactOut.ExecuteMolon();
							}
						}
					}
					
					// A delayed countdown keeps running after release and still reports pressed
					// when it ends. Only AbortPress cancels it.
					if(m_delayPressStarted && mode == ButtonIcon.Mode.Delayed)
					{
						pressed = false;
						if(!m_delayAnimation.IsActive())
						{
							pressed = true;
							m_delayPressStarted = false;
						}
					}
					
					heldTime = 0;
					heldPercentage = 0;
					m_haveToAbort = false;
				}
			}
			else
			{
				// Icon mode never reads input, so every hold and press value is held at rest.
				heldPercentage = 0;
				heldTime = 0;
				pressed = false;
				m_pressed = pressed;
			}
		}
		
		private void UpdateInputStatus()
		{
			// Without a Rewired player, MenuInput returns the index of a controller pressing the
			// action, or -1. Presses from ignored controllers are dropped.
			if(rewiredPlayer == null)
			{
				pressedByController = MenuInput.GetButton(m_inputAction);
				pressed = pressedByController != -1 && !m_ignoredControllerIndexes.Contains(pressedByController);
			
				int controllerPressed = MenuInput.GetButtonDown(m_inputAction);
				justPressed = controllerPressed != -1 && !m_ignoredControllerIndexes.Contains(controllerPressed);
			}
			else
			{
				pressed = rewiredPlayer.GetButton(m_inputAction);
				justPressed = rewiredPlayer.GetButtonDown (m_inputAction);
			}
			
			// aborted is cleared from raw input, before the show and hide mask below, so an abort
			// ends once the button is physically released.
			if(!pressed && !justPressed)
			{
				aborted = false;
			}
			
			// The flag is true only when neither show nor hide is running, so input is ignored
			// during both transitions.
			bool isShowingOrHiding = !m_showAction.IsActive() && !m_disapear.IsActive();
			pressed &= isShowingOrHiding;
			justPressed &= isShowingOrHiding;
		}
		
		/// <summary>
		/// Stops the chains that animate this button and its side text when the component is
		/// destroyed.
		/// </summary>
		private void OnDestroy()
		{
			m_showAction.Stop();
			m_disapear.Stop();
			m_pressReact.Stop();
			m_hold.Stop();
			m_revertHold.Stop();
			m_interpolateInSideTextColor.Stop();
			m_interpolateOutSideTextColor.Stop();
			m_pressReactIn.Stop();
			m_pressReactOut.Stop();
		}
		

		/// <summary>
		/// -1, the no-controller value, is never stored, and duplicates are skipped.
		/// </summary>
		public void AddIgnoredController(int index)
		{
			if(!m_ignoredControllerIndexes.Contains(index) && index != -1)
			{
				m_ignoredControllerIndexes.Add(index);
			}
		}
		
		/// <summary>
		/// Removing an index that is not stored does nothing.
		/// </summary>
		public void RemoveIgnoredController(int index)
		{
			m_ignoredControllerIndexes.Remove(index);
		}

		/// <summary>
		/// Sets the base color and pushes it to every place that caches a color: the reset action,
		/// the side text fades, all registered symbols, the border, the pulse and the react-out
		/// target. The border gets an opaque copy, so (1, 0.5, 0, 0.3) gives a border of (1, 0.5,
		/// 0, 1).
		/// </summary>
		public override void SetColor (Color color)
		{
			base.SetColor (color);
			m_resetColor.color = color;

			Color transparentColor = new Color(color.r, color.g, color.b, 0);
			Color opaqueColor = new Color(color.r, color.g, color.b, 1);

			m_interpolateInSideTextColor.Set(transparentColor, color);
			m_interpolateOutSideTextColor.Set(color, transparentColor);
			m_setSideTextColorTransparent.Set(transparentColor);

			
			// The side text keeps its current alpha, so recoloring neither reveals nor hides it.
			Color sideTextOpaqueColor = new Color(color.r, color.g, color.b, m_sideText.color.a);
			
			m_sideText.color = sideTextOpaqueColor;

			foreach(KeyValuePair<flatHeroes.InterfaceManager.IconSet, ButtonIcon.Symbol> pair in m_symbols)
			{
				pair.Value.symbol.SetOpaqueColor(color);
			}

			borderSquare.color = opaqueColor;
			m_borderPulse.SetOpaqueColor(color);
			m_reactOutSymbolColor.end = opaqueColor;
		}

		/// <summary>
		/// Like SetColor, except that the current symbol and the border take the color with its own
		/// alpha, and the pulse gets a plain opaque copy.
		/// </summary>
		public void SetColorExperimental(Color color)
		{
			base.SetColor (color);
			m_resetColor.color = color;
			
			Color transparentColor = new Color(color.r, color.g, color.b, 0);
			Color opaqueColor = new Color(color.r, color.g, color.b, 1);
			
			m_interpolateInSideTextColor.Set(transparentColor, color);
			m_interpolateOutSideTextColor.Set(color, transparentColor);
			m_setSideTextColorTransparent.Set(transparentColor);
			
			
			Color sideTextOpaqueColor = new Color(color.r, color.g, color.b, m_sideText.color.a);
			
			m_sideText.color = sideTextOpaqueColor;
			
			foreach(KeyValuePair<flatHeroes.InterfaceManager.IconSet, ButtonIcon.Symbol> pair in m_symbols)
			{
				pair.Value.symbol.SetOpaqueColor(color);
			}
			currentSymbol.symbol.color = color;
			
			borderSquare.color = color;
			m_borderPulse.color = opaqueColor;
			m_reactOutSymbolColor.end = opaqueColor;
		}

		/// <summary>
		/// Blends the react color toward the tint and sets both border interpolations and the
		/// symbol's react target. A white base with red tint at 0.9 gives (1, 0.1, 0.1).
		/// </summary>
		protected virtual void UpdateColorReact(Color reactColor)
		{
			Color originalColor = m_baseColor;
			reactColor = Color.Lerp(originalColor, reactColor, reactColorAlpha);
			m_colorReactCircleInNew.Set(originalColor, reactColor);
			m_colorReactCircleOutNew.Set(reactColor, originalColor);
			m_reactInSymbolColor.end = reactColor;
		}
		
		/// <summary>
		/// Only toggles renderers. Objects stay active and animations keep running.
		/// </summary>
		public void SetVisible(bool visible)
		{
			GetComponent<Renderer>().enabled = visible;
			borderSquare.GetComponent<Renderer>().enabled = visible;
			
			if(m_sideText != null)
			{
				m_sideText.GetComponent<Renderer>().enabled = visible;
			}
			// Only the current symbol is toggled; other symbols keep their renderer state.
			if(currentIconSet != InterfaceManager.IconSet.None)
			{
				m_symbols[currentIconSet].symbol.activateRenderers = visible;
			}

			if(m_lemonObject != null)
				m_lemonObject.ActivateRenderer(visible);

		}
		
		/// <summary>
		/// Reads the border's material color, which during a react is the tinted color rather than
		/// the base.
		/// </summary>
		public Color GetColor()
		{
			return borderSquare.GetComponent<Renderer>().material.color;
		}

		/// <summary>
		/// Returns the shared conditional wrapper rather than a new action, so every caller gets
		/// the same instance.
		/// </summary>
		public override Action Show ()
		{
			return m_showAction;
		}

		public override Action Hide ()
		{
			return m_disapear;
		}

		
		/// <summary>
		/// Returns the hide list itself, skipping the active-or-showing check that Hide applies.
		/// </summary>
		public Action HideCore()
		{
			return m_disapearList;
		}
		
		/// <summary>
		/// Mode 1 returns the immediate show; any other value returns the animated show.
		/// </summary>
		public Action Show(int mode)
		{
			switch(mode)
			{
			case 1:
				return m_immediateShow;
			}
			
			return m_showAction;
		}

		public ActionList GetPulseHintAction()
		{
			return m_pulseAction;
		}

		/// <summary>
		/// When a different, non-empty label is visible (alpha above 0.1), it runs a fade-out, text
		/// change and fade-in instead. In that case the side argument is not applied, and a request
		/// made while that sequence runs is dropped.
		/// </summary>
		public void SetSideText(string text, Horizontal side = Horizontal.Left)
		{
			if(m_sideText.color.a > 0.1f && m_sideText.text != string.Empty && m_sideText.text != text)
			{
				if(!m_changeSideText.isActive)
				{
					m_changeSideText.Clear();
					m_changeSideText.Add(m_sideTextTransitionOut);
					m_changeSideText.Add(new TextMeshSetText(m_sideText, text));
					m_changeSideText.Add(m_sideTextTransitionIn);
					m_changeSideText.Execute();
				}
				
				return;
			}
			m_sideText.text = text;
			// Left text is right-anchored and slides 1.625 to the left. Right text is
			// left-anchored and slides 1.625 to the right.
			if(side == Horizontal.Left)
			{
				m_sideText.anchor = TextAnchor.MiddleRight;
			}
			else
			{
				m_sideText.anchor = TextAnchor.MiddleLeft;
			}
			float offsetX = m_sideTextOffset;
			if(side == Horizontal.Right)
				offsetX = -offsetX;
			Vector3 inDestination = Vector3.right * offsetX;
			m_textPositionIn.Set(inDestination);
		}

		public TextMesh GetSideText()
		{
			return this.m_sideText;
		}

		/// <summary>
		/// Action that calls SetSideText when stepped, so label changes can be queued inside action
		/// chains.
		/// </summary>
		public class SetIconSideTextAction : Action
		{
			ButtonIcon m_buttonIcon;

			private string m_text;

			private Horizontal m_side;


			public SetIconSideTextAction(ButtonIcon buttonIcon, string sideText, Horizontal side)
			{
				m_buttonIcon = buttonIcon;
				m_text = sideText;
				m_side = side;
			}

			protected override ActionStatus Step ()
			{
				m_buttonIcon.SetSideText(m_text, m_side);
				return base.Step ();
			}
		}

		/// <summary>
		/// Runs at the start of each show. It makes the button and current symbol opaque and the
		/// side text transparent, so the side text fade-in starts from zero.
		/// </summary>
		private void Reset()
		{
			color = new Color(color.r, color.g, color.b, 1);
			currentSymbol.symbol.SetOpaqueColor(color);
			m_sideText.color = new Color(color.r, color.g, color.b, 0);
		}

		/// <summary>
		/// These hooks bracket the show list, setting and clearing m_showStarted.
		/// </summary>
		private void OnStartShow()
		{
			m_showStarted = true;
		}
		
		public void OnFinishShow()
		{
			m_showStarted = false;
		}

		/// <summary>
		/// For subclasses: adds content that appears 0.3 s into the show, together with the symbol,
		/// and leaves in parallel with the rest of the hide list.
		/// </summary>
		protected void SetShowHideActions(Action show, Action hide)
		{
			m_showButton.Add(new DelayedAction(show, 0.3f));
			m_disapearList.Add(hide);
		}

		/// <summary>
		/// For subclasses: hooks extra press and release actions into both the hold chains and the
		/// press react chains, so they run in Hold mode and Press mode alike.
		/// </summary>
		protected void AddPressReacionAction(Action press, Action release)
		{
			m_hold.Add(press);
			m_revertHold.Add(release);
			m_pressReactIn.Add(press);
			m_pressReactOut.Add(release);
		}

		/// <summary>
		/// Cancels the current press. Press mode reverses its react at once. Hold mode aborts now
		/// if past the threshold, otherwise it defers the abort to LateUpdate. A running delayed
		/// countdown is rewound, with the cancel sound played and the hold sound stopped.
		/// </summary>
		public void AbortPress()
		{
			if(m_pressed)
			{
				// Takes the current pressed value, so whether m_pressed clears depends on whether
				// this is called before or after this frame's input read.
				m_pressed = pressed;

				if(mode == ButtonIcon.Mode.Press)
				{
					pressed = false;
					aborted = true;
					m_pressReactOut.ExecuteMolon();
				}
				else if(mode == ButtonIcon.Mode.Hold && !m_showAction.IsActive() && !m_disapear.IsActive())
				{
					if(heldPercentage >= abortTheresoldHoldPercentage)
						this.AbortHold();
					else
						m_haveToAbort = true;
				}
				else
				{
					pressed = false;
					aborted = true;
				}
			}

			if(m_delayPressStarted && mode == ButtonIcon.Mode.Delayed)
			{
				pressed = false;
				aborted = true;
				m_delayPressStarted = false;
				pressedByController = -1;
				m_delayAnimation.Stop();
				// The border winds back from wherever the countdown reached to 0 over a full
				// holdTime.
				m_delayedRestoreNew.Set(borderSquare.space, 0, holdTime, Ease.OutSin);
				m_delayRevertAnimation.Execute();
				m_colorReactOut.ExecuteMolon();
				SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.CancelButton);

				if(m_holdSource != null && m_holdSource.isPlaying)
					m_holdSource.Stop();
				m_holdSource = null;
			}
		}

		/// <summary>
		/// Cancels a hold at once: progress is zeroed, the border recovers over the full holdTime,
		/// the color react reverses and the hold sound stops. aborted stays set until the button is
		/// released.
		/// </summary>
		private void AbortHold()
		{
			aborted = true;
			m_haveToAbort = false;
			heldTime = 0;
			heldPercentage = 0;
			m_hold.Stop();
			m_holdRecoverNew.time = holdTime;
			m_revertHold.Execute();
			m_colorReactOut.ExecuteMolon();

			if(m_holdSource != null && m_holdSource.isPlaying)
				m_holdSource.Stop();
			m_holdSource = null;
		}

		/// <summary>
		/// Picks the react color and prepares the blend. The default is the border's current
		/// material color, which gives no visible tint.
		/// </summary>
		private void PrepareColorReact()
		{
			Color reactColor = borderSquare.GetComponent<Renderer>().material.color;

			if(!m_colorReactIn.IsActive() && !m_colorReactOut.IsActive())
				m_baseColor = color;

			if(useReactColor)
			{
				// A controller index past the last slot is clamped. With 5 slots, controller 7
				// uses slot 4. The Rewired path and presses with no controller use
				// defaultColorReactIndex.
				int colorIndex = Mathf.Min(pressedByController, numReactColors - 1);
				if(rewiredPlayer == null && pressedByController != -1)
					reactColor = reactColors[colorIndex];
				else
					reactColor = reactColors[defaultColorReactIndex];
			}

			UpdateColorReact(reactColor);
		}
		
		/// <summary>
		/// The condition is true while the button is active or its show list is running.
		/// </summary>
		protected class ButtonActiveOrShowingConditionAction : ConditionalAction
		{
			private ButtonIcon m_buttonIcon;
			
			public ButtonActiveOrShowingConditionAction(ButtonIcon buttonIcon, Action actionA, Action actionB) : base(actionA, actionB)
			{
				m_buttonIcon = buttonIcon;
			}
			
			protected override bool ConditionCheck()
			{
				return this.m_buttonIcon.lemonActive || this.m_buttonIcon.m_showList.IsActive();
			}
		}

		/// <summary>
		/// Holds a visual object with its show, hide and react actions, and the border shape it
		/// wants: width, height, thickness and per-corner radii.
		/// </summary>
		public class Symbol
		{
			public LemonObject symbol;
			public Action showAction;
			public Action hideAction;
			public Action reactInAction;
			public Action reactOutAction;

			/// <summary>
			/// Index 0 is top-left, 1 top-right, 2 down-left and 3 down-right, in both arrays.
			/// </summary>
			public float[] m_outCornerRadius = new []{0.5f, 0.5f, 0.5f, 0.5f};

			public float[] m_inCornerRadius = new []{0.5f, 0.5f, 0.5f, 0.5f};

			public float width = 2;

			public float height = 2;

			public float borderThickness = 0.1f;

			/// <summary>
			/// Shared by all symbols. The builders that use it multiply the thickness by it at
			/// creation, so a change affects only symbols built afterwards.
			/// </summary>
			public static float borderThicknessFactor = 1;


			/// <summary>
			/// Takes the object's show and hide actions once, here, and builds the react scale
			/// actions from the object's current scale.
			/// </summary>
			public Symbol (LemonObject lemonObject)
			{
				symbol = lemonObject;
				showAction = symbol.Show();
				hideAction = symbol.Hide();
				UpdateScale(lemonObject.transform.localScale);
			}
			
			public float outTopRightCornerRadius
			{
				get { return m_outCornerRadius[1]; }
				set { m_outCornerRadius[1] = value;}
			}
			
			public float outDownRightCornerRadius
			{
				get { return m_outCornerRadius[3]; }
				set { m_outCornerRadius[3] = value;}
			}
			
			public float outDownLeftCornerRadius
			{
				get { return m_outCornerRadius[2]; }
				set { m_outCornerRadius[2] = value;}
			}
			
			public float outTopLeftCornerRadius
			{
				get { return m_outCornerRadius[0]; }
				set { m_outCornerRadius[0] = value;}
			}
			
			public float inTopRightCornerRadius
			{
				get { return m_inCornerRadius[1]; }
				set { m_inCornerRadius[1] = value;}
			}
			
			public float inDownRightCornerRadius
			{
				get { return m_inCornerRadius[3]; }
				set { m_inCornerRadius[3] = value;}
			}
			
			public float inDownLeftCornerRadius
			{
				get { return m_inCornerRadius[2]; }
				set { m_inCornerRadius[2] = value;}
			}
			
			public float inTopLeftCornerRadius
			{
				get { return m_inCornerRadius[0]; }
				set { m_inCornerRadius[0] = value;}
			}
			
			/// <summary>
			/// Write-only shortcuts that set all four corners at once. Per-corner setters called
			/// afterwards override single corners.
			/// </summary>
			public float outCornersRadius
			{
				set { 
					m_outCornerRadius[0] = m_outCornerRadius[1] = m_outCornerRadius[2] = m_outCornerRadius[3] = value;
				}
			}
			
			public float inCornersRadius
			{
				set { 
					m_inCornerRadius[0] = m_inCornerRadius[1] = m_inCornerRadius[2] = m_inCornerRadius[3] = value;
				}
			}

			public Vector3 symbolOffset
			{
				get {return symbol.transform.localPosition;}
				set { symbol.transform.localPosition = value;}
			}

			/// <summary>
			/// Setting the scale also moves the react targets, so the react shrinks relative to the
			/// new scale.
			/// </summary>
			public Vector3 symbolScale
			{
				get {return symbol.transform.localScale;}
				set 
				{ 
					symbol.transform.localScale = value;
					this.UpdateScale(value);
				}
			}

			/// <summary>
			/// Reacting scales to 90% of the given size and back. A scale of 0.06 gives a react-in
			/// target of 0.054 and a react-out target of 0.06. React actions of another type are
			/// left untouched.
			/// </summary>
			private void UpdateScale(Vector3 originalSize)
			{
				Vector3 reactedSize = originalSize * 0.9f;
				ScaleInterpolation m_inScale = reactInAction as ScaleInterpolation;
				ScaleInterpolation m_outScale = reactOutAction as ScaleInterpolation;

				if(this.reactInAction == null)
				{
					reactInAction = new ScaleInterpolation(symbol.transform, reactedSize, 0.2f, Ease.OutSin);
					(reactInAction as ScaleInterpolation).useCurrentValueAsStart = true;
				}
				else if(m_inScale != null)
					m_inScale.end = (reactedSize);
				if(this.reactOutAction == null)
				{
					reactOutAction = new ScaleInterpolation(symbol.transform, originalSize, 0.2f, Ease.OutSin);
					(reactOutAction as ScaleInterpolation).useCurrentValueAsStart = true;
				}
				else if(m_outScale != null)
					m_outScale.end = (originalSize);
			}
		}


		/// <summary>
		/// Adds the Xbox One symbol and registers the same object for Xbox 360. Menu and View
		/// instead get separate Xbox 360 symbols, found by casting the button value to the Xbox 360
		/// enum.
		/// </summary>
		public void AddXboxSymbols (GamePad.XboxOneButton button)
		{
			ButtonIcon.Symbol xboxSymbol = AddSymbol(button);
			
			if(button == GamePad.XboxOneButton.Menu || button == GamePad.XboxOneButton.View)
			{
				AddSymbol ((GamePad.Xbox360Button)  button);
			}
			else if(xboxSymbol != null)
			{
				AddSymbol (xboxSymbol, InterfaceManager.IconSet.Xbox360Controller);
			}
		}
		
		
		public void AddXboxSymbols (GamePad.Xbox360Button button)
		{
			AddXboxSymbols((GamePad.XboxOneButton) button);
		}
		
		/// <summary>
		/// Buttons without a case add nothing and return null.
		/// </summary>
		public ButtonIcon.Symbol AddSymbol (GamePad.Xbox360Button button)
		{
			ButtonIcon.Symbol symbol = null;
			switch(button)
			{
			case GamePad.Xbox360Button.A:
				symbol = AddTextSymbol ("A", InterfaceManager.IconSet.Xbox360Controller);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.Xbox360Button.B:
				symbol = AddTextSymbol ("B", InterfaceManager.IconSet.Xbox360Controller);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.Xbox360Button.X:
				symbol = AddTextSymbol ("X", InterfaceManager.IconSet.Xbox360Controller);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.Xbox360Button.Y:
				symbol = AddTextSymbol ("Y", InterfaceManager.IconSet.Xbox360Controller);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			// Shoulder buttons use a wide pill, 3 by 1.8 with corner radius 0.3, with the text
			// shifted 0.5 to the right.
			case GamePad.Xbox360Button.LB:
				symbol = CreateTextSymbol ("LB");
				symbol.symbolOffset = new Vector3(0.5f, 0.06f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 3;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.Xbox360Controller);
				break;
			case GamePad.Xbox360Button.RB:
				symbol = CreateTextSymbol ("RB");
				symbol.symbolOffset = new Vector3(0.5f, 0.06f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 3;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.Xbox360Controller);
				break;
			case GamePad.Xbox360Button.Start:
				// The texture is loaded from Resources on each call. Back flips the same texture
				// by 180°.
				Texture2D textureSymbolStart = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = CreateTextureSymbol(textureSymbolStart);
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = 0.85f;
				symbol.inCornersRadius = 0.85f;
				symbol.symbolOffset = new Vector3(0.17f, 0, 0);
				symbol.symbolScale = Vector3.one * 0.9f;
				AddSymbol (symbol, InterfaceManager.IconSet.Xbox360Controller);
				break;
			case GamePad.Xbox360Button.Back:
				Texture2D textureSymbolStart2 = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = CreateTextureSymbol(textureSymbolStart2);
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = 0.85f;
				symbol.inCornersRadius = 0.85f;
				symbol.symbolOffset = new Vector3(0.17f, 0, 0);
				symbol.symbolScale = Vector3.one * 0.9f;
				AddSymbol (symbol, InterfaceManager.IconSet.Xbox360Controller);
				// The rotation and mirrored offset are applied after registration, so the flipped
				// texture sits at -0.17 instead of 0.17.
				symbol.symbol.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
				symbol.symbolOffset = new Vector3(-0.17f, 0, 0);
				break;
			case GamePad.Xbox360Button.LS:
				// Stick buttons reuse the pill shape, with the ring object as content.
				symbol = CreateCircleSymbol(0, 0);
				symbol.symbolOffset = new Vector3(0.5f, 0.06f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 3;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.Xbox360Controller);
				break;
			}
			return symbol;
		}
		
		/// <summary>
		/// Same layout as the Xbox 360 builder. Menu uses a dedicated object inside the round
		/// border, and buttons without a case return null.
		/// </summary>
		public ButtonIcon.Symbol AddSymbol (GamePad.XboxOneButton button)
		{
			ButtonIcon.Symbol symbol = null;
			switch(button)
			{
			case GamePad.XboxOneButton.A:
				symbol = AddTextSymbol ("A", InterfaceManager.IconSet.XboxOneController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.XboxOneButton.B:
				symbol = AddTextSymbol ("B", InterfaceManager.IconSet.XboxOneController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.XboxOneButton.X:
				symbol = AddTextSymbol ("X", InterfaceManager.IconSet.XboxOneController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.XboxOneButton.Y:
				symbol = AddTextSymbol ("Y", InterfaceManager.IconSet.XboxOneController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.XboxOneButton.LB:
				symbol = CreateTextSymbol ("LB");
				symbol.symbolOffset = new Vector3(0.5f, 0.06f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 3;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.XboxOneController);
				break;
			case GamePad.XboxOneButton.RB:
				symbol = CreateTextSymbol ("RB");
				symbol.symbolOffset = new Vector3(0.5f, 0.06f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 3;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.XboxOneController);
				break;
			case GamePad.XboxOneButton.Menu:
				MenuButtonSymbol menu = MenuButtonSymbol.GenerateGameObject();
				menu.Init();
				
				symbol = new ButtonIcon.Symbol(menu);
				symbol.width = 2.060702f;
				symbol.height = symbol.width;
				symbol.borderThickness = 0.11999929f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = symbol.width * 0.5f;
				symbol.inCornersRadius = (symbol.width - symbol.borderThickness) * 0.5f;

				AddSymbol (symbol, InterfaceManager.IconSet.XboxOneController);
				break;
			case GamePad.XboxOneButton.View:
				Texture2D textureSymbolStart2 = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = CreateTextureSymbol(textureSymbolStart2);
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = 0.85f;
				symbol.inCornersRadius = 0.85f;
				symbol.symbolOffset = new Vector3(0.17f, 0, 0);
				symbol.symbolScale = Vector3.one * 0.9f;
				AddSymbol (symbol, InterfaceManager.IconSet.XboxOneController);
				symbol.symbol.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
				symbol.symbolOffset = new Vector3(-0.17f, 0, 0);
				break;
			case GamePad.XboxOneButton.LS:
				symbol = CreateCircleSymbol(0, 0);
				symbol.symbolOffset = new Vector3(0.5f, 0.06f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 3;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.XboxOneController);
				break;
			}
			return symbol;
		}
		
		/// <summary>
		/// Adds the PS4 symbol and shares it with PS3. Options and Share get separate PS3 symbols,
		/// found by casting the value to the PS3 enum.
		/// </summary>
		public void AddPlayStationSymbols (GamePad.PS4Button button)
		{
			ButtonIcon.Symbol playStationSymbol = AddSymbol(button);
			
			if(button == GamePad.PS4Button.Options || button == GamePad.PS4Button.Share) 
			{
				AddSymbol((GamePad.PS3Button) (button));
				
			}
			else if(playStationSymbol != null)
			{
				AddSymbol (playStationSymbol, InterfaceManager.IconSet.PlayStation3Controller);
			}
		}
		
		/// <summary>
		/// Face buttons and Share use the round shape from the Add builders. Buttons without a case
		/// return null.
		/// </summary>
		public ButtonIcon.Symbol AddSymbol (GamePad.PS4Button button)
		{
			ButtonIcon.Symbol symbol = null;
			switch(button)
			{
			case GamePad.PS4Button.X:
				ButtonCrossSymbol buttonX = ButtonCrossSymbol.GenerateGameObject(false);
				buttonX.transform.localScale = new Vector3(1.12f, 1.12f, 1.12f);
				buttonX.Init(45);
				symbol = AddObjectSymbol(buttonX, InterfaceManager.IconSet.PlayStation4Controller);
				break;
			case GamePad.PS4Button.Circle:
				Texture2D textureSymbol2 = Resources.Load ("buttonCircle", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol(textureSymbol2, InterfaceManager.IconSet.PlayStation4Controller);  
				break;
			case GamePad.PS4Button.Square:
				Texture2D textureSymbol1 = Resources.Load ("buttonSquare", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol(textureSymbol1, InterfaceManager.IconSet.PlayStation4Controller);
				
				break;
			case GamePad.PS4Button.Triangle:
				Texture2D textureSymbol3 = Resources.Load ("buttonTriangle", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol(textureSymbol3, InterfaceManager.IconSet.PlayStation4Controller);
				break;
			// Tall, narrow 1.1 by 1.98 border with both radii at half the width, 0.55.
			case GamePad.PS4Button.Options:
				symbol = CreateTextSymbol ("options");
				symbol.symbolOffset = new Vector3(0.2f, 1.4f, 0);
				symbol.symbolScale = Vector3.one * 0.055f;
				symbol.width = 1.1f;
				symbol.height = 1.98f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = symbol.width * 0.5f;
				symbol.inCornersRadius = symbol.width * 0.5f;
				AddSymbol (symbol, InterfaceManager.IconSet.PlayStation4Controller);
				break;
			case GamePad.PS4Button.Share:
				
				Texture2D textureSymbol4 = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol(textureSymbol4, InterfaceManager.IconSet.PlayStation4Controller);
				break;
			// Top corners are 0.3 and bottom corners are 1 outside and 0.9 inside.
			case GamePad.PS4Button.L1:
				symbol = CreateTextSymbol ("L1");
				symbol.symbolOffset = new Vector3(0, 0.1f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.outDownLeftCornerRadius = 1;
				symbol.inDownLeftCornerRadius = 0.9f;
				symbol.outDownRightCornerRadius = 1;
				symbol.inDownRightCornerRadius = 0.9f;
				symbol.width = 3;
				symbol.height = 1.6f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.PlayStation4Controller);
				break;
			case GamePad.PS4Button.R1:
				symbol = CreateTextSymbol ("R1");
				symbol.symbolOffset = new Vector3(0, 0.1f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.outDownLeftCornerRadius = 1;
				symbol.inDownLeftCornerRadius = 0.9f;
				symbol.outDownRightCornerRadius = 1;
				symbol.inDownRightCornerRadius = 0.9f;
				symbol.width = 3;
				symbol.height = 1.6f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.PlayStation4Controller);
				break;
			}
			return symbol;
		}
		
		/// <summary>
		/// Mirrors the PS4 builder for PS3. Start is a triangle texture in a 2.38 by 1.7 frame, and
		/// Select uses the round shape.
		/// </summary>
		public ButtonIcon.Symbol AddSymbol (GamePad.PS3Button button)
		{
			ButtonIcon.Symbol symbol = null;
			switch(button)
			{
			case GamePad.PS3Button.X:
				ButtonCrossSymbol buttonX = ButtonCrossSymbol.GenerateGameObject(false);
				buttonX.transform.localScale = new Vector3(1.12f, 1.12f, 1.12f);
				buttonX.Init(45);
				symbol = AddObjectSymbol(buttonX, InterfaceManager.IconSet.PlayStation3Controller);
				break;
			case GamePad.PS3Button.Circle:
				Texture2D textureSymbol2 = Resources.Load ("buttonCircle", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol(textureSymbol2, InterfaceManager.IconSet.PlayStation3Controller);  
				break;
			case GamePad.PS3Button.Square:
				Texture2D textureSymbol1 = Resources.Load ("buttonSquare", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol (textureSymbol1, InterfaceManager.IconSet.PlayStation3Controller);
				
				break;
			case GamePad.PS3Button.Triangle:
				Texture2D textureSymbol3 = Resources.Load ("buttonTriangle", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol (textureSymbol3, InterfaceManager.IconSet.PlayStation3Controller);

				break;
			case GamePad.PS3Button.Start:
				Texture2D textureSymbol4 = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = CreateTextureSymbol(textureSymbol4);
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = 0.85f;
				symbol.inCornersRadius = 0.85f;
				symbol.symbolOffset = new Vector3(0.17f, 0, 0);
				symbol.symbolScale = Vector3.one * 0.9f;
				AddSymbol (symbol, InterfaceManager.IconSet.PlayStation3Controller);
				break;
			case GamePad.PS3Button.Select:
				Texture2D textureSymbol5 = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = AddTextureSymbol(textureSymbol5, InterfaceManager.IconSet.PlayStation3Controller);
				break;
			case GamePad.PS3Button.L1:
				symbol = CreateTextSymbol ("L1");
				symbol.symbolOffset = new Vector3(0, 0.1f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.outDownLeftCornerRadius = 1;
				symbol.inDownLeftCornerRadius = 0.9f;
				symbol.outDownRightCornerRadius = 1;
				symbol.inDownRightCornerRadius = 0.9f;
				symbol.width = 3;
				symbol.height = 1.6f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.PlayStation3Controller);
				break;
			case GamePad.PS3Button.R1:
				symbol = CreateTextSymbol ("R1");
				symbol.symbolOffset = new Vector3(0, 0.1f, 0);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.outDownLeftCornerRadius = 1;
				symbol.inDownLeftCornerRadius = 0.9f;
				symbol.outDownRightCornerRadius = 1;
				symbol.inDownRightCornerRadius = 0.9f;
				symbol.width = 3;
				symbol.height = 1.6f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.PlayStation3Controller);
				break;
			}
			return symbol;
		}
		
		/// <summary>
		/// Face buttons use round text symbols. L and R use a 4 by 1.4 frame, Plus is a cross
		/// object and Minus is the flipped triangle.
		/// </summary>
		public ButtonIcon.Symbol AddSymbol (GamePad.SwitchMainControllerButton button)
		{
			ButtonIcon.Symbol symbol = null;
			switch(button)
			{
			case GamePad.SwitchMainControllerButton.A:
				symbol = AddTextSymbol ("A", InterfaceManager.IconSet.NintendoSwitchMainController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.SwitchMainControllerButton.B:
				symbol = AddTextSymbol ("B", InterfaceManager.IconSet.NintendoSwitchMainController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.SwitchMainControllerButton.X:
				symbol = AddTextSymbol ("X", InterfaceManager.IconSet.NintendoSwitchMainController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			case GamePad.SwitchMainControllerButton.Y:
				symbol = AddTextSymbol ("Y", InterfaceManager.IconSet.NintendoSwitchMainController);
				symbol.symbolOffset = Vector3.up * 0.06f;
				break;
			// Top corners are 0.1 and bottom corners 0.4. R mirrors the text offset to -0.7.
			case GamePad.SwitchMainControllerButton.L:
				symbol = CreateTextSymbol ("L");
				symbol.symbolOffset = new Vector3(0.7f, 0.06f, 0);
				symbol.outCornersRadius = 0.1f;
				symbol.inCornersRadius = 0.1f;
				symbol.inDownLeftCornerRadius = 0.4f;
				symbol.inDownRightCornerRadius = 0.4f;
				symbol.outDownLeftCornerRadius = 0.4f;
				symbol.outDownRightCornerRadius = 0.4f;
				symbol.width = 4;
				symbol.height = 1.4f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.NintendoSwitchMainController);
				break;
			case GamePad.SwitchMainControllerButton.R:
				symbol = CreateTextSymbol ("R");
				symbol.symbolOffset = new Vector3(-0.7f, 0.06f, 0);
				symbol.outCornersRadius = 0.1f;
				symbol.inCornersRadius = 0.1f;
				symbol.inDownLeftCornerRadius = 0.4f;
				symbol.inDownRightCornerRadius = 0.4f;
				symbol.outDownLeftCornerRadius = 0.4f;
				symbol.outDownRightCornerRadius = 0.4f;
				symbol.width = 4;
				symbol.height = 1.4f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.NintendoSwitchMainController);
				break;
			case GamePad.SwitchMainControllerButton.Plus:
				ButtonCrossSymbol plus = ButtonCrossSymbol.GenerateGameObject(true);
				plus.transform.localScale = new Vector3(1.12f, 1.12f, 1.12f);
				plus.Init(0);
				symbol = AddObjectSymbol(plus, InterfaceManager.IconSet.NintendoSwitchMainController);
				break;
			case GamePad.SwitchMainControllerButton.Minus:
				Texture2D textureSymbolStart = Resources.Load ("triangleBorder", typeof (Texture2D)) as Texture2D;
				symbol = CreateTextureSymbol(textureSymbolStart);
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.outCornersRadius = 0.85f;
				symbol.inCornersRadius = 0.85f;
				symbol.symbolOffset = new Vector3(0.17f, 0, 0);
				symbol.symbolScale = Vector3.one * 0.9f;
				AddSymbol (symbol, InterfaceManager.IconSet.NintendoSwitchMainController);
				symbol.symbol.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
				symbol.symbolOffset = new Vector3(-0.17f, 0, 0);
				break;
			}
			return symbol;
		}
		
		/// <summary>
		/// Each face direction is a four-dot object showing the given side. Unmapped buttons trip
		/// the assert and return null.
		/// </summary>
		public ButtonIcon.Symbol AddSymbol (GamePad.SwitchJoyConButton button)
		{
			ButtonIcon.Symbol symbol = null;
			switch(button)
			{
			case GamePad.SwitchJoyConButton.East:
				ButtonFourMiniButtonsSymbol miniCircleRight = ButtonFourMiniButtonsSymbol.GenerateGameObject();
				miniCircleRight.Init(Direction.East);
				symbol = AddObjectSymbol(miniCircleRight, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			case GamePad.SwitchJoyConButton.South:
				ButtonFourMiniButtonsSymbol miniCircleDown = ButtonFourMiniButtonsSymbol.GenerateGameObject();
				miniCircleDown.Init(Direction.South);
				symbol = AddObjectSymbol(miniCircleDown, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			case GamePad.SwitchJoyConButton.West:
				ButtonFourMiniButtonsSymbol miniCircleLeft = ButtonFourMiniButtonsSymbol.GenerateGameObject();
				miniCircleLeft.Init(Direction.West);
				symbol = AddObjectSymbol(miniCircleLeft, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			case GamePad.SwitchJoyConButton.North:
				ButtonFourMiniButtonsSymbol miniCircleUp = ButtonFourMiniButtonsSymbol.GenerateGameObject();
				miniCircleUp.Init(Direction.North);
				symbol = AddObjectSymbol(miniCircleUp, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			case GamePad.SwitchJoyConButton.SL:
				symbol = CreateTextSymbol ("SL");
				symbol.outCornersRadius = 0.4f;
				symbol.inCornersRadius = 0.4f;
				symbol.width = 3;
				symbol.height = 1.5f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			case GamePad.SwitchJoyConButton.SR:
				symbol = CreateTextSymbol ("SR");
				symbol.outCornersRadius = 0.4f;
				symbol.inCornersRadius = 0.4f;
				symbol.width = 3;
				symbol.height = 1.5f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			case GamePad.SwitchJoyConButton.PlusOrMinus:
				ButtonCrossSymbol plusOrMinus = ButtonCrossSymbol.GenerateGameObject(true);
				plusOrMinus.transform.localScale = new Vector3(1.12f, 1.12f, 1.12f);
				plusOrMinus.Init(0);
				symbol = AddObjectSymbol(plusOrMinus, InterfaceManager.IconSet.NintendoSwitchGeneric);
				break;
			default:
				DebugTools.Assert(false, "Crating a button that does not exist in this gamepad");
				break;
			}
			return symbol;
		}
		
		/// <summary>
		/// Handles A–Z, Space, Escape, Return, LeftShift and both Control keys. Any other key logs
		/// an error, pauses the editor through Debug.Break and adds nothing.
		/// </summary>
		public void AddSymbol (KeyCode keyCode)
		{
			ButtonIcon.Symbol symbol = null;
			// The letter check relies on KeyCode.A through KeyCode.Z being contiguous in the enum.
			if((int)keyCode >= (int)KeyCode.A && (int)keyCode <= (int)KeyCode.Z)
			{
				symbol = CreateTextSymbol (keyCode.ToString());
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 1.8f;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.08f;
				AddSymbol (symbol, InterfaceManager.IconSet.KeyboardAndMouse);
			}
			else if(keyCode == KeyCode.Space)
			{
				SpaceKeySymbol space = SpaceKeySymbol.GenerateGameObject();
				space.Init();
				symbol = new ButtonIcon.Symbol(space);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 1.8f;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.2f;
				symbol.symbolOffset = Vector3.down * 0.53f;
				AddSymbol (symbol, InterfaceManager.IconSet.KeyboardAndMouse);
			}
			else if(keyCode == KeyCode.Escape)
			{
				symbol = CreateTextSymbol ("Esc");
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 1.8f;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.35f;
				AddSymbol (symbol, InterfaceManager.IconSet.KeyboardAndMouse);
			}
			else if(keyCode == KeyCode.Return)
			{
				EnterKeySymbol enter = EnterKeySymbol.GenerateGameObject();
				enter.Init();
				symbol = new ButtonIcon.Symbol(enter);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 1.8f;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.25f;
				AddSymbol (symbol, InterfaceManager.IconSet.KeyboardAndMouse);
			}
			else if(keyCode == KeyCode.LeftShift)
			{
				EnterKeySymbol enter = EnterKeySymbol.GenerateGameObject();
				enter.Init();
				symbol = CreateTextSymbol("shift");
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.KeyboardAndMouse);
			}
			else if(keyCode == KeyCode.LeftControl || keyCode == KeyCode.RightControl)
			{
				symbol = CreateTextSymbol("Ctrl");
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 2.38f;
				symbol.height = 1.7f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				symbol.symbolScale = Vector3.one * 0.06f;
				AddSymbol (symbol, InterfaceManager.IconSet.KeyboardAndMouse);
			}
			else
			{
				Debug.LogError("Not symbol available");
				Debug.Break();
			}
		}
		
		/// <summary>
		/// "__" maps to the space key symbol and returns null. Any other string becomes a text
		/// keycap. The shape is changed after AddTextSymbol has registered the symbol, so
		/// ApplyBorderSettings re-applies whichever symbol is current.
		/// </summary>
		public ButtonIcon.Symbol AddKeySymbol (string keyLetter)
		{
			
			if(keyLetter.Equals ("__"))
			{
				AddSymbol(KeyCode.Space);
			}
			else
			{
				ButtonIcon.Symbol symbol = AddTextSymbol (keyLetter, InterfaceManager.IconSet.KeyboardAndMouse);
				symbol.outCornersRadius = 0.3f;
				symbol.inCornersRadius = 0.3f;
				symbol.width = 1.8f;
				symbol.height = 1.8f;
				symbol.borderThickness = 0.12f * ButtonIcon.Symbol.borderThicknessFactor;
				ApplyBorderSettings();
				// Esc text is scaled down to 0.05 and "+" up to 0.11; everything else uses 0.08.
				if(keyLetter == "Esc")
				{
					symbol.symbolScale = Vector3.one * 0.05f;
				}
				else if(keyLetter == "+")
				{
					symbol.symbolScale = Vector3.one * 0.11f;
				}
				else
				{
					symbol.symbolScale = Vector3.one * 0.08f;
				}
				return symbol;
			}
			return null;
		}
		
		/// <summary>
		/// "*" is the default key letter in these overloads.
		/// </summary>
		public static ButtonIcon Get (GamePad.Xbox360Button button, string inputAction)
		{
			Player rewiredPlayer = null;
			return Get(button, "*", inputAction, rewiredPlayer);
		}
		
		public static ButtonIcon Get (GamePad.Xbox360Button button, string keyLetter, string inputAction)
		{
			return Get (button, keyLetter, inputAction, null);
		}
		
		public static ButtonIcon Get (GamePad.Xbox360Button button, string inputAction, Player rewiredPlayer)
		{
			return Get (button, "*", inputAction, rewiredPlayer);
		}
		
		/// <summary>
		/// Adds symbols for every supported icon set from one Xbox 360 button, mapping to the other
		/// pads through GamePad. The first symbol actually added becomes current, which for mapped
		/// buttons is the Xbox One one. The 0.04 scale is applied after all symbols are built.
		/// </summary>
		public static ButtonIcon Get (GamePad.Xbox360Button button, string keyLetter, string inputAction, Player rewiredPlayer)
		{
			ButtonIcon icon = null;
			
			icon = GenerateGameObject (inputAction, rewiredPlayer);
			
			icon.AddXboxSymbols (button);
			icon.AddPlayStationSymbols (GamePad.GetPS4Button (button));
			icon.AddKeySymbol (keyLetter);
			icon.AddSymbol (GamePad.GetSwitchMainControllerButton(button));
			icon.AddSymbol (GamePad.GetSwitchJoyConButton(button));
			icon.transform.localScale = Vector3.one * 0.04f;
			
			return icon;
		}

		/// <summary>
		/// Builds a new action on each call that activates the current symbol's node and shows the
		/// symbol in parallel.
		/// </summary>
		public virtual Action GetContentFadeIn()
		{
			ActionParallelList iconShow = new ActionParallelList();
			iconShow.Add(new ActivateGameObject(m_symbolsNode[currentIconSet].gameObject, true));
			iconShow.Add(m_symbols[currentIconSet].showAction);
			return iconShow;
		}

		/// <summary>
		/// The symbol hides first and its node is deactivated afterwards, because the list runs in
		/// order.
		/// </summary>
		public virtual Action GetContentFadeOut()
		{

			ActionList iconHide = new ActionList();
			iconHide.Add(m_symbols[currentIconSet].hideAction);
			iconHide.Add(new ActivateGameObject(m_symbolsNode[currentIconSet].gameObject, false));
			
			return iconHide;
		}
	}
}

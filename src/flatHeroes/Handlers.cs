/*
 * Holds several Unity components for menu screens and player identity. VersionLabel puts a version
 * string in the bottom-right corner of the camera view and takes the palette's special color, and
 * VibrationLibrary fills one empty effect slot per enum entry. FHPlayerID chooses which platform
 * identity to report in a fixed priority order. DailyWinnersMenuLabel is a three-state machine:
 * its show/hide lists and SetState only record a target state, and Update runs one prebuilt
 * transition at a time until the current state matches. MenuButtonHints builds camera-attached
 * button prompts and keeps their prebuilt show and hide actions in an array indexed by Hint.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using flatHeroes;


namespace flatHeroes
{
	/// <summary>
	/// Get returns the instance whose Awake ran last, or null before any Awake. Init must run after
	/// the camera and style singletons exist, because it reads them.
	/// </summary>
	public class VersionLabel : LemonObject 
	{
		private TextMesh m_versionLabel;
		private string m_currentVersion;
		private static VersionLabel ms_instance;

		/// <summary>
		/// Public, so Unity can set it from the scene. Values of 1 or more skip creating the text
		/// mesh in Init.
		/// </summary>
		public float currentVersion = 0.8f;

		public int versionInt
		{
			get{
				// Scales by 1000 and truncates toward zero, so 0.8 gives 800.
				return (int)(currentVersion * 1000);

			}
		}

		public static VersionLabel Get()
		{
			return ms_instance;
		}
		
		protected override void Awake()
		{
			base.Awake();
			ms_instance = this;
		}

		public void Init()
		{
			transform.parent = CameraUtils.main.transform;

			TextMesh defaultTextMesh = 
				(StyleManager.useComicSansWithoutControl) ? GamePrefabs.Get().textMeshComicSans : GamePrefabs.Get().textMeshCorbetRegular;

			m_currentVersion = "v" + currentVersion;

			// When no mesh is created here, m_versionLabel stays null, and SetColor has to test
			// for that.
			if(currentVersion < 1){
				m_versionLabel = (TextMesh)Instantiate(defaultTextMesh, transform.position, Quaternion.identity);
				m_versionLabel.fontSize = 40;
				m_versionLabel.anchor = TextAnchor.MiddleRight;
				m_versionLabel.text = m_currentVersion;
				m_versionLabel.transform.localScale = Vector3.one * 0.01f;
				// The mesh is created at this object's position and then parented, so its local
				// offset is zero and it follows the move below.
				m_versionLabel.transform.parent = transform;
				m_versionLabel.GetComponent<Renderer>().sortingOrder = 3;
			}

			// The inset is 1.5% of screen width on both axes; at 1920 px wide that is 28.8 px from
			// the right and bottom edges. Depth 3 is the distance from the camera, and the
			// MiddleRight anchor makes the text end at that point.
			float borderSize = Screen.width * 0.015f;

			transform.position = CameraManager.Get().ScreenToWorldPoint(new Vector3(Screen.width - borderSize, borderSize, 3));

			GenerateFadeMovementShow(0.4f, 0.3f, Ease.InOutSin, Ease.InOutSin, Vector3.down * 0.1f, Vector3.down * 0.1f);

			Color c = StyleManager.Get().GetSpecialColor();
			// Alpha 0 keeps the label invisible until the show animation raises it.
			color = new Color(c.r, c.g, c.b, 0);

			ChangeColorPaletteAction.Get().AddLemonObject(this, Palette.ColorType.Special);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if(m_versionLabel != null)
			{
				m_versionLabel.color = color;
			}
		}
	}

	public class VibrationLibrary : MonoBehaviour
	{
		private static VibrationLibrary ms_instance = null;

		/// <summary>
		/// Sized by None, which acts as the count (26), so new effects must be added before None.
		/// Init replaces this array.
		/// </summary>
		public VibrateEffect[] vibrateEffects = new VibrateEffect[(int)EffectList.None];

		public enum EffectList
		{
			PlayerStep,
			PlayerLand,
			MeleeAttack,
			Repel,
			DangerWallKill,
			PlayerReconstruct,
			Charge,
			FinishCharge,
			ShootBullet,
			RepelBullet,
			BulletHitPlayer,
			BulletHitEnemy,
			UsePickUp,
			GainWinnerSquare,
			MenuChoseOption,
			PlayerJoin,
			HoldButton,
			PressButton,
			CancelButton,
			CountDown0,
			CountDown1,
			CountDown2,
			CountDownPlay,
			OnPressStart,
			InspectorRoarIcon,
			SuperLemonBitsIcon,
			None
		}

		public class VibrateEffect
		{

		}

		public static VibrationLibrary Get()
		{
			return ms_instance;
		}

		void Awake()
		{
			// Init runs before the instance is published, so Get never returns an object whose
			// slots are unfilled.
			Init();
			ms_instance = this;
		}

		public void Init()
		{
			int numVibrateEffects = ((int)EffectList.None);
			
			// Any earlier array contents are discarded, not resized.
			vibrateEffects = new VibrateEffect[numVibrateEffects];
			
			for(int i = 0; i < numVibrateEffects;i++ )
			{
				vibrateEffects[i] = new VibrateEffect();
			}
		}

		public void ResizeArray()
		{
		}
	}

	/// <summary>
	/// general is a static slot that this class never assigns.
	/// </summary>
	public class FHPlayerID : PlayerID
	{
		public static FHPlayerID general;

		public PlayerStats player
		{
			get;
			private set;
		}

		public FHPlayerID(PlayerStats player)
		{
			this.player = player;
			// Every new id starts with the name "anonymous" and no platform ids.
			name = "anonymous";
		}

		public void SetName(string newName)
		{
			name = newName;
		}

		public void SetSteamID(string steamID, string steamName)
		{
			// Each setter replaces the whole PlatformId, pairing the id with its screen name.
			this.steamID = new PlayerID.PlatformId(steamID,steamName);
		}

		public void SetTwitterHandle(string twitterID, string twitterHandle)
		{
			this.twitterID = new PlayerID.PlatformId(twitterID,twitterHandle);
		}
		
		public void SetTwitchHandle(string twitchID, string twitchHandle)
		{
			this.twitchID = new PlayerID.PlatformId(twitchID,twitchHandle);
		}

		public string GetIDToUse()
		{
			PlayerID.PlatformId platformId = GetPlatformIdToUse();

			// Callers get null when no platform id qualifies.
			if(platformId == null)
				return null;

			return platformId.id;
		}

		public string GetNameToUse()
		{
			PlayerID.PlatformId platformId = GetPlatformIdToUse();
			
			if(platformId == null)
				return null;
			
			return platformId.screenName;
		}

		/// <summary>
		/// Priority: Twitch only in challenge mode on a streamer level, then Steam, then Twitter,
		/// then developmentID in Development builds only. For example, a player with Steam and
		/// Twitch ids gets Twitch on a streamer challenge level and Steam everywhere else; with no
		/// ids in a release build the result is null.
		/// </summary>
		private PlayerID.PlatformId GetPlatformIdToUse()
		{
			if(GameMode.current == Game.challengeMode && twitchID != null && Game.challengeMode.IsStreamerLevel())
				return twitchID;

			if(steamID != null)
				return steamID;

			if(twitterID != null)
				return twitterID;

			if(Publishing.Get().build == Publishing.Build.Development)
				return developmentID;

			return null;
		}
	}
}

/// <summary>
/// Show, Hide and SetState only record m_targetState. Update then picks one prebuilt transition
/// list per step (show, hide, expand, unexpand), and each list writes m_currentState when it
/// starts.
/// </summary>
public class DailyWinnersMenuLabel : LemonObject
{
	public enum State
	{
		Off,
		CircleShape,
		Expanded
	}

	/// <summary>
	/// Remembers the offset already applied, so labelPositionOffset can move by the difference.
	/// </summary>
	public Vector3 m_offset = Vector3.zero;
	public Shape m_pointToBox;
	private QuadRoundedCornersContour m_labelContour;
	private CircleContour m_pointContour;
	private float previousAngleOffset;
	private float animationTime = 0.4f;
	public TextObject text;
	private Renderer m_textRenderer;
	private ActionParallelList m_actuallyExpand;
	private ActionParallelList m_actuallyUnexpand;
	private ActionParallelList m_actuallyShow;
	private ActionParallelList m_actuallyHide;
	/// <summary>
	/// Starts as Action.dummy, so Update has an action to query before the first transition.
	/// </summary>
	public Action m_currentAction = Action.dummy;
	/// <summary>
	/// Both states default to Off. Current is set by the transition lists; target is set by m_show,
	/// m_hide and SetState.
	/// </summary>
	private State m_currentState;
	private State m_targetState;

	public TimeMode actionsTimeMode;

	/// <summary>
	/// Update clears this flag and runs Show once, so setting it true triggers one show.
	/// </summary>
	public bool fireUp;

	public Vector3 labelScale
	{
		get{return m_labelContour.transform.localScale;}
		set{
			m_labelContour.transform.localScale = value;
			// The text keeps one tenth of the contour's scale, matching the 0.1 scale set in Init;
			// a label scale of 2 gives a text scale of 0.2.
			text.transform.localScale = value * 0.1f;
		}
	}

	public Vector3 labelPositionOffset
	{
		get{return m_offset;}
		set{
			// Moves only by the change. Going from (0,0,0) to (1,0,0) and then to (1.5,0,0) moves
			// the contour and text by 1 and then by 0.5.
			Vector3 addPos = value - m_offset;
			m_labelContour.transform.localPosition += addPos;
			text.transform.localPosition += addPos;
			m_offset = value;
		}
	}

	public Vector3 textLocalPosition
	{
		get{return text.transform.localPosition;}
		set{text.transform.localPosition = value;}
	}

	public static DailyWinnersMenuLabel GenerateGameObject(FontType fontType)
	{
		GameObject go = new GameObject("DailyWinnersMenuLabel");

		Destroy(go.GetComponent<Collider>());

		DailyWinnersMenuLabel l = go.AddComponent<DailyWinnersMenuLabel>();
		l.Init(fontType);

		return l;
	}

	/// <summary>
	/// Can run more than once. The text, contours, shape and transition lists are each built only
	/// the first time; later calls clear the text, reset its color and set the label contour height
	/// to 1.
	/// </summary>
	public void Init(FontType fontType)
	{
		if(text == null)
		{
			transform.position = Vector3.zero;
			text = TextObject.GenerateObject(fontType);

			text.c_textMesh.anchor = TextAnchor.MiddleRight;

			text.transform.localScale = Vector3.one * 0.1f;
			text.transform.parent = transform;
			
			text.transform.localPosition = new Vector3(-0.2f,0.11f,-0.1f);

			text.GenerateFadeShow(0.3f, 0.2f, Ease.OutCubic, Ease.OutCubic);

			m_textRenderer = text.GetComponent<Renderer>();
		}

		text.text = string.Empty;
		text.SetOpaqueColor(StyleManager.currentPalette.background);

		// Needs m_textRenderer, which the first call creates above. With the text just emptied,
		// the extents are likely zero, giving a size near (0.3, 0).
		Vector2 contourSize = ComputeLabelBounds();

		if(m_pointContour == null)
		{
			m_pointContour = new CircleContour();

			m_pointContour.Init();

			m_pointContour.numSegments = 32;
			m_pointContour.radious = 0.001f;
			
			m_pointContour.transform.Rotate(Vector3.forward * 45);
			m_pointContour.transform.localScale = Vector3.one * 0.25f;
		}

		if(m_labelContour == null)
		{
			m_labelContour = new QuadRoundedCornersContour();

			m_labelContour.Init();

			m_labelContour.width = contourSize.x;
			m_labelContour.height = contourSize.y;
			m_labelContour.cornerRadius = 0.2f;
			// Centering at width/2 - 0.5 puts the left edge at x = -0.5; a width of 2 spans -0.5
			// to 1.5.
			m_labelContour.transform.position = Vector3.right * (contourSize.x * 0.5f - 0.5f);
		}
		else
		{
			m_labelContour.height = 1;
		}
		
		if(m_pointToBox == null)
		{
			m_pointToBox = Shape.GenerateGameObject();
			m_pointToBox.name = "label shape";
			// The expand and unexpand lists below drive this shape's blend toward 1 and back to 0.
			m_pointToBox.SetOutContours(m_pointContour, m_labelContour);
			
			Vector3 showHidePos = new Vector3(0.4f,0.4f,0);
			
			m_pointToBox.SetColor(StyleManager.Get().GetSpecialColor());
			// Nearly zero scale and inactive, so the shape stays hidden until m_actuallyShow
			// scales it to 1 and moves it by showHidePos.
			m_pointToBox.transform.localScale = Vector3.one * 0.000001f;
			m_pointToBox.transform.parent = transform;
			m_pointToBox.transform.localRotation = Quaternion.LookRotation(Vector3.forward, -Vector3.up);
			m_pointToBox.transform.position = -showHidePos;
			m_pointToBox.gameObject.SetActive(false);

			m_actuallyExpand = new ActionParallelList();
			m_actuallyUnexpand = new ActionParallelList();
			m_actuallyShow = new ActionParallelList();
			m_actuallyHide = new ActionParallelList();

			ActionParallelList expandCN = new ActionParallelList();
			// The state becomes Expanded only if the label actually opens, and the text appears
			// 0.1 s after the blend starts.
			expandCN.Add(new SetStateAction(this, State.Expanded, true));
			expandCN.Add(m_pointToBox.GenerateBlendInterpolation(1f, animationTime, Ease.OutQuad));
			expandCN.AddWithDelay(text.Show() , 0.1f);

			// UpdateContent runs first, so the check 0.05 s later sees the fresh text. If the text
			// is empty, the state stays CircleShape while the target is Expanded, so Update starts
			// this list again once it ends.
			m_actuallyExpand.Add(new DelegateAction(UpdateContent));
			m_actuallyExpand.AddWithDelay(new CanShowDailyLabel(this, expandCN, Action.dummy),0.05f);

			m_actuallyUnexpand.Add(new SetStateAction(this, State.CircleShape, true));
			// Closing takes 0.6 of the opening time: 0.24 s against 0.4 s.
			m_actuallyUnexpand.Add(m_pointToBox.GenerateBlendInterpolation(0, animationTime * 0.6f, Ease.OutQuad));
			m_actuallyUnexpand.Add(text.Hide());

			m_actuallyShow.Add(new SetStateAction(this, State.CircleShape, true));
			m_actuallyShow.Add(new ActivateGameObject(m_pointToBox.gameObject, true));
			m_actuallyShow.Add(new ScaleInterpolation(m_pointToBox.transform, 0.00001f, 1f, 0.4f,Ease.OutQuintic));
			m_actuallyShow.Add(new PositionInterpolationRelative(m_pointToBox.transform, showHidePos, 0.4f, Ease.OutBackStrong));

			m_actuallyHide.Add(new SetStateAction(this, State.Off, true));
			m_actuallyHide.Add(new ActivateGameObject(m_pointToBox.gameObject ,true));
			m_actuallyHide.Add(new ScaleInterpolation(m_pointToBox.transform, 1f, 0.00001f, 0.2f,Ease.InQuintic));
			m_actuallyHide.Add(new PositionInterpolationRelative(m_pointToBox.transform, -showHidePos, 0.2f, Ease.InBack));

			// The inherited show and hide lists only set the target; Update turns it into the
			// actual animation.
			m_show.Add(new SetStateAction(this, State.CircleShape, false));
			m_hide.Add(new SetStateAction(this, State.Off, false));
		}
	}

	public void UpdateContent(){

		string winnerName = Game.challengeMode.GetPreviousDailyWinner();
		
		// A null winner leaves the text null, which CanShowDailyLabel treats as nothing to show.
		if(winnerName == null){
			text.text = null;

		} else{

			text.text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.PreviousWinner).stringText + System.Environment.NewLine + winnerName;
		}
	}

	/// <summary>
	/// Resizes the box to the current text; the center offset here is 0.45, against Init's 0.5.
	/// </summary>
	public void UpdateWidth(){
		Vector2 contourSize = ComputeLabelBounds();
		m_labelContour.width = contourSize.x;
		m_labelContour.height = contourSize.y;
		m_labelContour.transform.position = Vector3.right * (contourSize.x * 0.5f - 0.45f);
	}

	private Vector2 ComputeLabelBounds()
	{
		// Extents are half sizes, divided by the text's local scale, with 0.3 of padding added on
		// x. Extents of (0.15, 0.05) at scale 0.1 give (1.8, 0.5).
		Vector2 labelSize = new Vector2(m_textRenderer.bounds.extents.x/text.transform.localScale.x + 0.3f, m_textRenderer.bounds.extents.y/text.transform.localScale.y);

		return labelSize;
	}

	private class SetStateAction : Action
	{
		private DailyWinnersMenuLabel m_menuLabel;
		private State m_newState;
		private bool m_current;

		public SetStateAction(DailyWinnersMenuLabel menuLabel, State newState, bool current)
		{
			m_menuLabel = menuLabel;
			m_newState = newState;
			m_current = current;
		}

		/// <summary>
		/// Writes one field and returns Stopped after that single step. The current flag chooses
		/// between m_currentState and m_targetState.
		/// </summary>
		protected override ActionStatus Step()
		{
			if(m_current)
				m_menuLabel.m_currentState = m_newState;
			else
				m_menuLabel.m_targetState = m_newState;

			return ActionStatus.Stopped;
		}
	}

	public Action SetState(State targetState)
	{
		// The returned action is not executed here; the caller runs it, and Update then performs
		// the transition.
		SetStateAction action = new SetStateAction(this, targetState, false);

		return action;
	}

	public State GetCurrentState()
	{
		return m_currentState;
	}

	public State GetTargetState()
	{
		return m_targetState;
	}

	private class CanShowDailyLabel : ConditionalAction
	{
		private DailyWinnersMenuLabel m_targetLabel;

		public CanShowDailyLabel(DailyWinnersMenuLabel targetLabel, Action actionA, Action actionB) : base(actionA, actionB)
		{
			m_targetLabel = targetLabel;
		}

		protected override bool ConditionCheck ()
		{
			// True only for non-null, non-empty text, which selects actionA (the expand list) over
			// actionB.
			return m_targetLabel.text.text != null && m_targetLabel.text.text.Length > 0;
		}
	}

	public void SetFollowObject(Transform objectTransform, Vector3 offset)
	{
		transform.parent = objectTransform;
		transform.localPosition = offset;
	}

	void Update()
	{
		// Moves one hop at a time. From Off it always shows to CircleShape, and from Expanded it
		// always unexpands. So Off to Expanded runs show and then expand, and Expanded to Off runs
		// unexpand and then hide. A new transition waits until the current action is inactive.
		if(!m_currentAction.isActive && (m_targetState != m_currentState))
		{
			switch(m_currentState)
			{
				case State.Off:
					m_currentAction = m_actuallyShow;
					break;
				case State.CircleShape:
					switch(m_targetState)
					{
						case State.Off:
							m_currentAction = m_actuallyHide;
							break;
						case State.Expanded:
							m_currentAction = m_actuallyExpand;
							break;
					}
					break;
				case State.Expanded:
					m_currentAction = m_actuallyUnexpand;
					break;
			}
			// The time mode is copied on every run, so changes to actionsTimeMode affect the next
			// transition.
			m_currentAction.timeMode = actionsTimeMode;
			m_currentAction.Execute();
		}

		if(fireUp)
		{
			fireUp = false;
			Show().Execute();
		}
	}

	public override void SetColor(Color color)
	{
		base.SetColor(color);
		// Needs Init to have created m_pointToBox.
		m_pointToBox.color = color;

		// The text always stays opaque in the background color, whatever color is passed in.
		text.SetOpaqueColor(StyleManager.currentPalette.background);
	}

	/// <summary>
	/// Fades the shape and the text to alpha 0 in parallel; the states are left unchanged.
	/// </summary>
	public Action GenerateFadeOutAction(float time, Ease easing)
	{
		ActionParallelList fade = new ActionParallelList();

		fade.Add(new ColorAlphaObjectInterpolation(m_pointToBox, 0f, time, easing));
		fade.Add(new ColorAlphaObjectInterpolation(text, 0f, time, easing));

		return fade;
	}
}

/// <summary>
/// The first instance to wake becomes main. Init has to run before any hint is added, since the add
/// methods write into the array it allocates.
/// </summary>
public class MenuButtonHints : LemonObject
{
	public static MenuButtonHints main = null;

	public class ButtonHint
	{
		public lemon.flat.ButtonIcon buttonIcon;
		/// <summary>
		/// Only Add2ButtonsHint sets this second icon.
		/// </summary>
		public lemon.flat.ButtonIcon buttonIconB;

		public ActionParallelList activateAndShow;
		public ActionList		  putDownButtonAndHide;
		public ActionParallelList showAndHideButton;

		public PositionInterpolation bringUpButton;
		public PositionInterpolation putDownButton;
	}

	public enum Hint
	{
		Options,
		Back,
		Count
	}

	private ButtonHint[] m_buttonHints;

	void Awake()
	{
		base.Awake();

		if(main == null)
		{
			main = this;
		}

	}

	public void Init()
	{
		// A new array drops any hints added earlier.
		m_buttonHints = new ButtonHint[(int)Hint.Count];

		transform.parent = Camera.main.transform;

		lemon.flat.ButtonIcon start = lemon.flat.ButtonIcon.GenerateGameObject("OptionsMenu");
		start.AddXboxSymbols(GamePad.Xbox360Button.Y);
		start.AddPlayStationSymbols(GamePad.PS4Button.Triangle);

		start.AddSymbol(KeyCode.O);
		start.AddSymbol(GamePad.SwitchMainControllerButton.X);
		start.AddSymbol(GamePad.SwitchJoyConButton.North);

		AddButtonHint(start, LocalizationManager.FlatHeroesText.Options, Hint.Options);

		lemon.flat.ButtonIcon back = lemon.flat.ButtonIcon.Get(GamePad.Xbox360Button.B, "Esc", "Previous");
		AddButtonHint(back, LocalizationManager.FlatHeroesText.Back, Hint.Back);
	}

	public void AddButtonHint(lemon.flat.ButtonIcon buttonIcon, LocalizationManager.FlatHeroesText localizedText, Hint hint)
	{
		LocalizationManager.TranslatedText text = LocalizationManager.Get().GetTranslatedText(localizedText);

		buttonIcon.SetSideText(text.stringText, Horizontal.Right);
		LocalizationManager.Get().AddTranslatedTextMesh(buttonIcon.GetSideText(), localizedText);

		buttonIcon.transform.localScale = Vector3.one * 0.015f;
		buttonIcon.mode = lemon.flat.ButtonIcon.Mode.Press;
		// Hidden until activateAndShow turns it on.
		buttonIcon.gameObject.SetActive(false);
		buttonIcon.color = StyleManager.currentPalette.special;

		InterfaceManager.Get().RegisterButton(buttonIcon);
		ChangeColorPaletteAction.Get().AddButton(buttonIcon);

		float hintButtonSize = (float)Camera.main.pixelWidth;

		// The inset is 3.5% of the camera's pixel width on both axes; at 1920 px that is 67.2 px
		// from the left and bottom edges, at depth 1.2.
		float borderSize = hintButtonSize * 0.035f;

		buttonIcon.SetPosition3D(CameraManager.Get().ScreenToWorldPoint(new Vector3(borderSize, borderSize,1.2f)));

		// Parenting after positioning keeps the world position, so the local position read below
		// is relative to the camera.
		buttonIcon.transform.parent = Camera.main.transform;

		ActionParallelList activateAndShow = new ActionParallelList();
		activateAndShow.Add(new ActivateGameObject(buttonIcon.gameObject, true));
		// Captures the local position now, so each show puts the button back after it has been
		// slid down.
		activateAndShow.Add(new SetPositionAction(buttonIcon.transform, buttonIcon.transform.localPosition, true));
		activateAndShow.Add(buttonIcon.Show());

		ActionList putDownButtonAndHide = new ActionList();
		// Slides 0.2 down over 0.2 s, hides the icon and then deactivates it.
		putDownButtonAndHide.Add(new PositionInterpolationRelative(buttonIcon.transform, Vector3.down * 0.2f, 0.2f,Ease.InOutSin));
		putDownButtonAndHide.Add(buttonIcon.m_inmediateDisapear);
		putDownButtonAndHide.Add(new ActivateGameObject(buttonIcon.gameObject, false));

		ActionParallelList showAndHideButton = new ActionParallelList();
		showAndHideButton.Add(activateAndShow);
		// Shows the hint, then after 5 s slides it 0.2 down over 0.5 s.
		showAndHideButton.AddWithDelay(new PositionInterpolationRelative(buttonIcon.transform, Vector3.down * 0.2f, 0.5f,Ease.InBackSuperLight),5);

		PositionInterpolation bringUpButton = new PositionInterpolation(buttonIcon.transform, Vector3.zero, 0.2f,Ease.InOutSin);
		// Starting from the current position lets these tweens begin wherever the button is. The
		// targets are the built position and 0.2 below it.
		bringUpButton.useCurrentValueAsStart = true;

		PositionInterpolation putDownButton = new PositionInterpolation(buttonIcon.transform, Vector3.zero, 0.2f,Ease.InOutSin);
		putDownButton.useCurrentValueAsStart = true;

		bringUpButton.Set(buttonIcon.transform.position);
		putDownButton.Set(buttonIcon.transform.position + Vector3.down * 0.2f);

		ButtonHint buttonHint = new ButtonHint();
		buttonHint.buttonIcon = buttonIcon;
		buttonHint.activateAndShow = activateAndShow;
		buttonHint.putDownButtonAndHide = putDownButtonAndHide;
		buttonHint.showAndHideButton = showAndHideButton;
		buttonHint.bringUpButton = bringUpButton;
		buttonHint.putDownButton = putDownButton;

		// Stored by hint index, overwriting any earlier hint for the same slot.
		m_buttonHints[(int)hint] = buttonHint;
	}

	public void Add2ButtonsHint(lemon.flat.ButtonIcon buttonIconA, lemon.flat.ButtonIcon buttonIconB, LocalizationManager.FlatHeroesText localizedText, Hint hint)
	{
		// The container starts inactive, and every show and hide action below targets it rather
		// than the icons.
		GameObject go = new GameObject();
		go.SetActive(false);


		Vector3 scale = Vector3.one * 0.016f;
		Color transparentColor = StyleManager.currentPalette.special;
		// The special color at alpha 0, so both text objects stay invisible until their show fades
		// them in.
		transparentColor = new Color(transparentColor.r,transparentColor.g,transparentColor.b,0);


		buttonIconA.transform.localScale = scale;
		buttonIconA.mode = lemon.flat.ButtonIcon.Mode.Press;
		buttonIconA.color = StyleManager.currentPalette.special;
		InterfaceManager.Get().RegisterButton(buttonIconA);
		ChangeColorPaletteAction.Get().AddButton(buttonIconA);

		
		buttonIconB.transform.localScale = scale;
		buttonIconB.mode = lemon.flat.ButtonIcon.Mode.Press;
		buttonIconB.color = StyleManager.currentPalette.special;
		InterfaceManager.Get().RegisterButton(buttonIconB);
		ChangeColorPaletteAction.Get().AddButton(buttonIconB);

		TextObject plusText = TextObject.GenerateObject(FontType.CorbertRegular);
		plusText.text = "+";

		plusText.transform.localScale = Vector3.one * 0.0028f;
		plusText.color = transparentColor;
		ChangeColorPaletteAction.Get().AddLemonObject(plusText);
		plusText.GenerateFadeMovementShow3(0.2f,0.00001f,Ease.OutBackLight, Ease.OutQuad, Vector3.up * 0.02f);

		LocalizationManager.TranslatedText localizedButtonToRemove = LocalizationManager.Get().GetTranslatedText(localizedText);

		TextObject myTextObject = TextObject.GenerateObject(FontType.CorbertRegular);
		myTextObject.text = localizedButtonToRemove.stringText;
		myTextObject.transform.localScale = Vector3.one * 0.003f;
		myTextObject.GenerateFadeMovementShow3(0.4f,0.00001f,Ease.OutQuad, Ease.OutQuad, Vector3.right * 0.02f);
		myTextObject.color = transparentColor;

		ChangeColorPaletteAction.Get().AddLemonObject(myTextObject);

		LocalizationManager.Get().AddTranslatedTextMesh(myTextObject.textMesh, localizedText);


		float hintButtonSize = (float)Camera.main.pixelWidth;


		float borderXSize = hintButtonSize * 0.036f;
		// y uses 1.4 times the 3.5% inset; at 1920 px that is 69.12 px on x and 94.08 px on y.
		float borderYSize = hintButtonSize * 0.035f* 1.4f;


		buttonIconA.SetPosition3D(CameraManager.Get().ScreenToWorldPoint(new Vector3(borderXSize, borderYSize, 1.2f)));


		// The plus sign, icon B and the label are all placed at fixed world offsets from icon A.
		plusText.transform.position = buttonIconA.transform.position + new Vector3(0.04f, 0.014f, 0);

		buttonIconB.transform.position = buttonIconA.transform.position + Vector3.right * 0.09f;
		myTextObject.transform.position = buttonIconA.transform.position + new Vector3(-0.0301887f,-0.012f, 0);


		buttonIconA.transform.parent = go.transform;
		buttonIconB.transform.parent = go.transform;
		plusText.transform.parent = go.transform;
		myTextObject.transform.parent = go.transform;

		// The container is attached to the camera last, and each parenting step keeps world
		// positions.
		go.transform.parent = Camera.main.transform;

		ActionParallelList activateAndShow = new ActionParallelList();
		activateAndShow.Add(new ActivateGameObject(go, true));
		// Captures the local positions of the container and each child, so every show restores the
		// layout.
		activateAndShow.Add(new SetPositionAction(go.transform, go.transform.localPosition, true));
		activateAndShow.Add(new SetPositionAction(buttonIconA.transform, buttonIconA.transform.localPosition, true));
		activateAndShow.Add(new SetPositionAction(plusText.transform, plusText.transform.localPosition, true));
		activateAndShow.Add(new SetPositionAction(buttonIconB.transform, buttonIconB.transform.localPosition, true));
		activateAndShow.Add(new SetPositionAction(myTextObject.transform, myTextObject.transform.localPosition, true));
		activateAndShow.Add(buttonIconA.Show());
		// Staggered appearance: plus at 0.08 s, icon B at 0.16 s, label at 0.32 s.
		activateAndShow.AddWithDelay(plusText.Show(),0.08f);
		activateAndShow.AddWithDelay(buttonIconB.Show(),0.16f);
		activateAndShow.AddWithDelay(myTextObject.Show(),0.32f);

		ActionList putDownButtonAndHide = new ActionList();
		putDownButtonAndHide.Add(new PositionInterpolationRelative(go.transform, Vector3.down * 0.2f,0.2f,Ease.InOutSin));
		putDownButtonAndHide.Add(buttonIconA.m_inmediateDisapear);
		putDownButtonAndHide.Add(plusText.Hide());
		putDownButtonAndHide.Add(buttonIconB.m_inmediateDisapear);
		putDownButtonAndHide.Add(myTextObject.Hide());

		putDownButtonAndHide.Add(new ActivateGameObject(go, false));

		ActionParallelList showAndHideButton = new ActionParallelList();
		showAndHideButton.Add(activateAndShow);
		// The same 5 s delay and 0.5 s slide-down as the single-button hint, applied to the whole
		// container.
		showAndHideButton.AddWithDelay(new PositionInterpolationRelative(go.transform, Vector3.down * 0.2f, 0.5f,Ease.InBackSuperLight),5);

		PositionInterpolation bringUpButton = new PositionInterpolation(go.transform, Vector3.zero, 0.2f,Ease.InOutSin);
		bringUpButton.useCurrentValueAsStart = true;

		PositionInterpolation putDownButton = new PositionInterpolation(go.transform, Vector3.zero, 0.2f,Ease.InOutSin);
		putDownButton.useCurrentValueAsStart = true;

		bringUpButton.Set(go.transform.position);
		putDownButton.Set(go.transform.position + Vector3.down * 0.2f);

		ButtonHint buttonHint = new ButtonHint();
		buttonHint.buttonIcon = buttonIconA;
		buttonHint.buttonIconB = buttonIconB;
		buttonHint.activateAndShow = activateAndShow;
		buttonHint.putDownButtonAndHide = putDownButtonAndHide;
		buttonHint.showAndHideButton = showAndHideButton;
		buttonHint.bringUpButton = bringUpButton;
		buttonHint.putDownButton = putDownButton;

		m_buttonHints[(int)hint] = buttonHint;
	}

	public ButtonHint GetButtonHint(Hint hint)
	{
		// Returns null for a hint never added. Throws if Init has not run, and throws when passed
		// Count, which is outside the array.
		return m_buttonHints[(int)hint];
	}
}

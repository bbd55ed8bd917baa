/*
 * Builds the game's ordered list of colour palettes, tracks which one is active, and exposes it
 * and the corner roundness settings through static accessors on one scene instance. Awake stores
 * that instance, fills the list, picks the starting palette from saved preferences and applies it.
 * It then caches shader property ids and sets up the interface icons and the palette helper
 * actions. LoadPalette is the single path that changes the active palette: it saves the choice,
 * calls OnFinishUse and OnUse, and raises onPaletteChange. The nested interpolations either
 * resolve colours from the active palette or animate the drop shadow blur, which Update copies to
 * the camera effect every frame while also pushing changed corner radii into meshes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using lemon.flat;
using lemon;

namespace flatHeroes {
	public class StyleManager : MonoBehaviour {

		/// <summary>
		/// Scale applied to many palette colours: 228/253 ≈ 0.901, so a channel of 194/255 ≈ 0.761
		/// becomes about 0.686. Multiplying a Unity Color by a float scales alpha as well as red,
		/// green and blue, so a corrected colour also has alpha ≈ 0.901 until AddPalette passes it
		/// through CopyWithAlpha(1.0f).
		/// </summary>
		const float lightCorrection = 228.0f/253.0f;

		/// <summary>
		/// Colour animation whose target is a palette slot rather than a fixed colour. The slot is
		/// resolved in OnStart against the palette that is active at that moment, so an animation
		/// built before a palette change still ends on the new palette's colour.
		/// </summary>
		public class ColorFHObjectInterpolation : LemonObject.ColorObjectInterpolation {
			/// <summary>
			/// Palette slot that OnStart looks up; changing it after the animation has started does
			/// not affect this class.
			/// </summary>
			public Palette.ColorType colorTypeEnd;
			public ColorFHObjectInterpolation(LemonObject target, Palette.ColorType end, float time, Ease style = Ease.Linear) :
			base(target, Color.black, time, style) {
				colorTypeEnd = end;
			}
			public ColorFHObjectInterpolation(LemonObject target, Color start, Palette.ColorType end, float time, Ease style) :
			base(target, start, Color.black, time, style) {
				colorTypeEnd = end;
			}
			/// <summary>
			/// Assigns end from the active palette before base.OnStart runs, so whatever the base
			/// class does at start already sees the palette colour.
			/// </summary>
			protected override void OnStart () {
				end = StyleManager.currentPalette.GetColor(colorTypeEnd);

				base.OnStart ();
			}
		}
		/// <summary>
		/// Same slot lookup as ColorFHObjectInterpolation, but Step keeps retargeting while a
		/// palette transition is running. The colour therefore follows the blend between the old
		/// and the new palette instead of heading to one fixed end.
		/// </summary>
		public class ColorFHObjectInterpolationTracker : LemonObject.ColorObjectInterpolation {
			public Palette.ColorType colorTypeEnd;
			public ColorFHObjectInterpolationTracker(LemonObject target, Palette.ColorType end, float time, Ease style) :
			base(target, Color.black, time, style) {
				colorTypeEnd = end;
			}

			public ColorFHObjectInterpolationTracker(LemonObject target, Color start, Palette.ColorType end, float time, Ease style) :
			base(target, start, Color.black, time, style) {
				colorTypeEnd = end;
			}

			protected override void OnStart() {
				// The initial target is the active palette's slot colour; Step may replace it on
				// every frame of a transition.
				end = StyleManager.currentPalette.GetColor(colorTypeEnd);

				base.OnStart();
			}

			/// <summary>
			/// On each frame, if ChangeColorPaletteAction is mid transition, replaces end with the
			/// slot colour blended between the previous palette and the target palette, before the
			/// base step moves the object's colour. Example: transitionTime 2 and accumTime 0.5
			/// give a factor of 0.25, a quarter of the way from the old colour to the new one.
			/// Color.Lerp clamps the factor to 0..1. When no transition is active, end keeps its
			/// last value.
			/// </summary>
			protected override ActionStatus Step() {
				ChangeColorPaletteAction action = ChangeColorPaletteAction.Get();
				if (action.isActive) {
					Color initialColor = action.previusPalette.GetColor(colorTypeEnd);
					Color finalColor = action.palleteToChange.GetColor(colorTypeEnd);

					float ellapsedTimeFactor = action.accumTime / action.transitionTime;

					end = Color.Lerp(initialColor, finalColor, ellapsedTimeFactor);
				}

				return base.Step();
			}
		}

		/// <summary>
		/// The two looks that SetVisualStyle switches between; m_style records the most recent
		/// choice.
		/// </summary>
		enum Style {
			Original,
			NewStyle,
		};

		/// <summary>
		/// Base corner radius for player quads, limited to 0..0.5 in the inspector. Update
		/// multiplies it by globalRoundness for player meshes and for the contours in
		/// playerQuadrilaterals.
		/// </summary>
		[Range(0f, 0.5f)]
		public float playerRoundness = 0.05f;

		/// <summary>
		/// The m_ radii are unscaled; the static accessors below return each of them multiplied by
		/// globalRoundness.
		/// </summary>
		public float m_powRoundness = 0.18f;

		float m_platformRoundness = 0.03f;

		public float m_scenarioRoundness = 0.5f;

		float m_scoreBarsRoundness = 0.008f;

		public float tickRoundness = 0.05f;

		public float swapperRoundness = 0.05f;

		public float radiusWeno = 0.0f;

		float m_globalRoundness = 1.0f;

		/// <summary>
		/// Returned unchanged by GetBackgroundInfoAlpha.
		/// </summary>
		float m_backgroundInfoAlpha = 0.7f;

		public bool updateRoundnessStyle = true;

		public bool lockPalette = false;

		/// <summary>
		/// Single scene instance, assigned at the start of Awake. Every static accessor goes
		/// through Get(), so none of them works before that Awake has run.
		/// </summary>
		static StyleManager ms_styleManager;
		/// <summary>
		/// Dispatched at the end of LoadPalette, after the new palette's OnUse, so listeners
		/// already read the new palette through currentPalette.
		/// </summary>
		public static lemon.Event onPaletteChange = new lemon.Event();

		public static StyleManager Get() {
			return ms_styleManager;
		}

		/// <summary>
		/// Ordered palette list. Each entry's position is what GetPalette and GetPaletteName
		/// convert to and from PaletteName, what the unlock checks receive and what PlayerPrefs
		/// stores. The order of the AddPalette calls therefore fixes the whole mapping.
		/// </summary>
		List<Palette> m_palettesList;

		/// <summary>
		/// Index into m_palettesList. Awake sets it to -1 just before the first load, so that load
		/// neither returns early nor calls OnFinishUse on a palette that was never in use.
		/// </summary>
		int m_currentPaletteIndex = 0;

		public Palette m_savedPalette;
		/// <summary>
		/// Set by LoadPalette to m_palettesList[m_currentPaletteIndex]. The static currentPalette
		/// reads the list by index, not this field.
		/// </summary>
		public Palette m_currentPalette;

		/// <summary>
		/// Index that was active before the latest LoadPalette; it is -1 after the first load from
		/// Awake. previousPalette indexes the list with it, so reading previousPalette while it is
		/// -1 throws ArgumentOutOfRangeException.
		/// </summary>
		public int m_previousPaletteIndex = 0;

		public static List<Palette> palettesList { get { return Get().m_palettesList; } }
		/// <summary>
		/// The setter goes through LoadPalette, so it saves the preference, runs OnFinishUse and
		/// OnUse, and raises onPaletteChange. Assigning the index that is already active does
		/// nothing.
		/// </summary>
		public static int currentPaletteIndex { get { return Get().m_currentPaletteIndex; }
			set { Get().LoadPalette (value); }
		}
		public static Palette currentPalette { get { return Get().m_palettesList[Get().m_currentPaletteIndex]; } }
		public static Palette previousPalette { get { return Get().m_palettesList[Get().m_previousPaletteIndex]; } }
		/// <summary>
		/// Example: m_powRoundness 0.18 with globalRoundness 0.5 gives 0.09; with the default 1.0
		/// it stays 0.18.
		/// </summary>
		public static float powRoundness { get { return Get().m_powRoundness * globalRoundness; } }
		public static float platformRoundness { get { return Get().m_platformRoundness * globalRoundness; } }
		public static float scenarioRoundness { get { return Get().m_scenarioRoundness * globalRoundness; } }
		public static float scoreBarsRoundness { get { return Get().m_scoreBarsRoundness * globalRoundness; } }
		/// <summary>
		/// Shared multiplier for every roundness value. Update detects a change by comparing it
		/// with m_prevGlobalRoundness and then rewrites the radii in the scene.
		/// </summary>
		public static float globalRoundness { 
			get { 
				return Get().m_globalRoundness;
			}
			set {
				Get().m_globalRoundness = value;
			}
		}

		/// <summary>
		/// Contour lists assigned outside this class. Update rewrites the radii in the player, pow
		/// and scenario lists whenever globalRoundness changes.
		/// </summary>
		public List<QuadRoundedCornersContour> playerQuadrilaterals;
		public List<QuadRoundedCornersContour> powQuadrilaterals;
		public List<QuadRoundedCornersContour> scenarioQuadrilaterals;
		public List<QuadRoundedCornersContour> scoreBarsQuadrilaterals;
		public List<QuadRoundedCornersContour> scoreTickQuadrilaterals;
		public List<QuadRoundedCornersContour> swapperQuadrilaterals;

		/// <summary>
		/// Title style kept on the instance so other code can share it through the static
		/// titleStyle property.
		/// </summary>
		FlatHeroesTitle.Style m_titleStyle;
		public static FlatHeroesTitle.Style titleStyle { 
			get { return Get().m_titleStyle; } 
			set { Get().m_titleStyle = value; }
		}

		/// <summary>
		/// Blur size that Update writes to the camera's DropShadowAndPerpetua every frame;
		/// DropShadowBrulInterpolation animates it.
		/// </summary>
		public float currentDropShadowBlurSize;

		/// <summary>
		/// Integer shader property ids, filled by SetShadersProperties during Awake; each reads 0
		/// until then.
		/// </summary>
		public int backgroundVignetteWeightPropertyId { get; private set; }
		public int backgroundVignetteIntensityPropertyId { get; private set; }

		public int backgroundColorTopLeftPropertyId { get; private set; }
		public int backgroundColorTopRightPropertyId { get; private set; }
		public int backgroundColorDownLeftPropertyId { get; private set; }
		public int backgroundColorDownRightPropertyId { get; private set; }

		public int player1ColorPropertyId { get; private set; }
		public int player2ColorPropertyId { get; private set; }
		public int player3ColorPropertyId { get; private set; }
		public int player4ColorPropertyId { get; private set; }

		public int specialColorPropertyId { get; private set; }
		public int dangerColorPropertyId { get; private set; }
		public int enemyColorPropertyId { get; private set; }    
		public int backgroundColorPropertyId { get; private set; }
		public int extrudeFactorPropertyId { get; private set; }
		public int perpetuaWeightPropertyId { get; private set; }
		public int shadowSoftnessPropertyId { get; private set; }

		/// <summary>
		/// Startup order matters here. The instance is stored first because later steps use the
		/// static accessors. Geometry shader support is determined before LoadPalettes because
		/// several palettes ban a platform colour only when it is available. The list is filled
		/// before any index into it is used.
		/// </summary>
		void Awake() {
			ms_styleManager = this;

			lemon.graphic.GeneratedGeometriesManager.DetermineGeometryShaderCapabilities();

			m_palettesList = new List<Palette>();
			LoadPalettes();

			// Index 20 is the "minimal" palette in the order LoadPalettes adds them. A saved value
			// above the last index is clamped: with 31 palettes a saved 40 becomes 30. If the
			// saved palette has couldBeInitialPalette false (indices 14 and 25), the start falls
			// back to 20.
			int initialPalette = 20;
			int currentPaletteIndex = Mathf.Min(PlayerPrefs.GetInt("palette", initialPalette), 
				m_palettesList.Count - 1);
			if (!m_palettesList[currentPaletteIndex].couldBeInitialPalette) {
				currentPaletteIndex = initialPalette;
			}

			// The SurvivalDemo distribution always starts on index 20, whatever was saved.
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) {
				currentPaletteIndex = initialPalette;
			}

			// Without this, a chosen index of 0 would equal the field's initial 0 and LoadPalette
			// would return at once. The -1 also becomes m_previousPaletteIndex, which makes
			// LoadPalette skip OnFinishUse.
			m_currentPaletteIndex = -1;

			m_savedPalette = new Palette("reference", LocalizationManager.FlatHeroesText.Count);

			// Seeds the change detector with 0.18, which differs from globalRoundness's default of
			// 1.0. The first Update that finds a scenario area therefore applies every radius
			// once.
			m_prevGlobalRoundness = m_powRoundness;

			// Must precede SetShadersProperties, which reads currentPalette and so needs
			// m_currentPaletteIndex to be a valid index.
			LoadPalette(currentPaletteIndex);

			SetShadersProperties();

			// A fresh InterfaceManager is initialised before its icon set is chosen from the
			// runtime platform.
			InterfaceManager interfaceManager = new InterfaceManager();
			interfaceManager.Init();

			switch (Application.platform) {

				// Both PlayStation targets share one icon set.
				case RuntimePlatform.PS4:
				case RuntimePlatform.PSP2: {
						interfaceManager.SetIconSet(InterfaceManager.IconSet.PlayStation4Controller);
						break;
					}

				case RuntimePlatform.XboxOne: {
						interfaceManager.SetIconSet(InterfaceManager.IconSet.XboxOneController);
						break;
					}

				// Desktop players and the Windows and macOS editors let the manager determine the
				// icon set itself.
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.LinuxPlayer:
				case RuntimePlatform.WindowsEditor: {
						interfaceManager.SetIconSetDetermined();
						break;
					}
				// Any platform not listed above, including other editors, gets no controller
				// icons.
				default: {
						interfaceManager.SetIconSet(InterfaceManager.IconSet.None);
						break;
					}

			}

			// Helper actions are created once, after the starting palette is already active. The
			// tracker interpolation fetches ChangeColorPaletteAction through Get() on each step.
			ChangeColorPaletteAction.Create();
			PaletteChangeHint.Create();
			ChangePaletteHelper.Create();

			// This GameObject must carry a GeneratedGeometriesManager component, which is
			// initialised only after the palettes are loaded.
			this.GetComponent<lemon.graphic.GeneratedGeometriesManager>().Init();

			// Cached so that Update can set the blur size each frame without a lookup; Camera.main
			// must exist when Awake runs.
			m_dropShadowAndPerpetua = Camera.main.GetComponent<DropShadowAndPerpetua>();
		}

		/// <summary>
		/// Converts shader property names to integer ids once, so later shader and material calls
		/// avoid string lookups. It then pushes the active palette's values. SetShaderValues runs
		/// only after every id has been assigned.
		/// </summary>
		void SetShadersProperties() {
			backgroundColorTopLeftPropertyId = Shader.PropertyToID("_ColorTopLeft");
			backgroundColorTopRightPropertyId = Shader.PropertyToID("_ColorTopRight");
			backgroundColorDownLeftPropertyId = Shader.PropertyToID("_ColorDownLeft");
			backgroundColorDownRightPropertyId = Shader.PropertyToID("_ColorDownRight");
			backgroundVignetteWeightPropertyId = Shader.PropertyToID("_VignetteWeight");
			backgroundVignetteIntensityPropertyId = Shader.PropertyToID("_VignetteIntensity");

			extrudeFactorPropertyId = Shader.PropertyToID("_ExtrudeFactor");
			player1ColorPropertyId = Shader.PropertyToID("_Player1Color");
			player2ColorPropertyId = Shader.PropertyToID("_Player2Color");
			player3ColorPropertyId = Shader.PropertyToID("_Player3Color");
			player4ColorPropertyId = Shader.PropertyToID("_Player4Color");
			specialColorPropertyId = Shader.PropertyToID("_SpecialColor");
			dangerColorPropertyId = Shader.PropertyToID("_DangerColor");
			enemyColorPropertyId = Shader.PropertyToID("_EnemyColor");
			backgroundColorPropertyId = Shader.PropertyToID("_BackgroundColor");
			perpetuaWeightPropertyId = Shader.PropertyToID("_PerpetuaWeight");
			shadowSoftnessPropertyId = Shader.PropertyToID("_ShadowSoftness");

			currentPalette.SetShaderValues();
		}

		/// <summary>
		/// Scales the eight main colours of the given palette in place; the four background corner
		/// colours are left unchanged. The parameter shadows the class constant of the same name.
		/// Example: a channel of 200/255 ≈ 0.784 becomes about 0.707 when called with the constant.
		/// </summary>
		void ApplyLightCorrection(Palette palette, float lightCorrection) {
			palette.player1 *= lightCorrection;
			palette.player2 *= lightCorrection;
			palette.player3 *= lightCorrection;
			palette.player4 *= lightCorrection;
			palette.background *= lightCorrection;
			palette.special *= lightCorrection;
			palette.attack *= lightCorrection;
			palette.enemy *= lightCorrection;
		}

		/// <summary>
		/// Appends the shipped palettes in a fixed order, indices 0 to 30. Each position is the
		/// index used by PaletteName, PlayerPrefs and the unlock checks, so inserting or reordering
		/// an entry shifts every later palette and changes which palette a saved preference
		/// restores.
		/// </summary>
		public void LoadPalettes() {

			// Index 0. Color32 values convert to Color by dividing by 255, so 230 becomes about
			// 0.902.
			Palette prototype5 = new Palette("prototype5", LocalizationManager.FlatHeroesText.PalettePrototype5);
			prototype5.players[0] = new Color32(230, 218, 218, 255);
			prototype5.players[1] = new Color32(75, 189, 132, 255);
			prototype5.players[2] = new Color32(189, 75, 75, 255);
			prototype5.players[3] = new Color32(63, 65, 66, 255);

			prototype5.special = new Color32(255, 216, 0, 255); 
			prototype5.attack = new Color32(255, 0, 0, 255); 
			prototype5.enemy = new Color32(255, 90, 62, 255); 

			prototype5.background = new Color32(26, 22, 22, 255);
			prototype5.backgroundTopLeft = Color.black;
			// All four gradient corners copy one colour. Color is a struct, so a later change to
			// the top left corner does not carry into the others.
			prototype5.backgroundTopRight = prototype5.backgroundTopLeft;
			prototype5.backgroundDownLeft = prototype5.backgroundTopLeft;
			prototype5.backgroundDownRight = prototype5.backgroundTopLeft;

			prototype5.vignetteWeight = 0.5f;

			AddPalette(prototype5);


			// Index 1.
			Palette neonPunkTheme = new Palette("neon punk", LocalizationManager.FlatHeroesText.PaletteNeonPunk);
			neonPunkTheme.players[0] = new Color32(200, 255, 0, 255);
			neonPunkTheme.players[1] = new Color32(250, 2, 60, 255);
			neonPunkTheme.players[2] = new Color32(75, 0, 15, 255);
			neonPunkTheme.players[3] = new Color32(4, 0, 4, 255);

			neonPunkTheme.background = new Color32(65, 61, 61, 255);
			neonPunkTheme.special = new Color32(250, 250, 250, 255);
			neonPunkTheme.attack = new Color32(255, 43, 0, 255);
			neonPunkTheme.enemy = new Color32(255, 90, 62, 255);

			neonPunkTheme.backgroundTopLeft = Color.black;
			neonPunkTheme.backgroundTopRight = neonPunkTheme.backgroundTopLeft;
			neonPunkTheme.backgroundDownLeft = neonPunkTheme.backgroundTopLeft;
			neonPunkTheme.backgroundDownRight = neonPunkTheme.backgroundTopLeft;

			AddPalette(neonPunkTheme);

			// Index 2. This palette sets blur, perpetua and vignette values explicitly; palettes
			// that skip them keep whatever the Palette constructor assigns.
			Palette minimalIconTheme = new Palette("chik", LocalizationManager.FlatHeroesText.PaletteChik);
			minimalIconTheme.players[0] = lemon.ColorUtils.FromHex(0x8A68E3);
			minimalIconTheme.players[1] = lemon.ColorUtils.FromHex(0x9EFF04);
			minimalIconTheme.players[2] = lemon.ColorUtils.FromHex(0x4ABCF0);
			minimalIconTheme.players[3] = lemon.ColorUtils.FromHex(0xEC2D61);

			minimalIconTheme.special = lemon.ColorUtils.FromHex(0xFF90B3);
			minimalIconTheme.attack = lemon.ColorUtils.FromHex(0x000000);
			minimalIconTheme.enemy = lemon.ColorUtils.FromHex(0xEEEE44);
			minimalIconTheme.background = lemon.ColorUtils.FromHex(0x3C313A);

			minimalIconTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x74FF62);
			minimalIconTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x74FF62);
			minimalIconTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0x74FF62);
			minimalIconTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0x74FF62);

			minimalIconTheme.dropShadowBlurSize = 3.12f;
			minimalIconTheme.perpetuaWeight = 0.12f;
			minimalIconTheme.vignetteIntensity = 1.0f;
			minimalIconTheme.vignetteWeight = 0.08f;

			AddPalette(minimalIconTheme);

			// Index 3. Channels are written as byte/255, for example 166/255 ≈ 0.651.
			Palette the80s_Theme = new Palette("80s", LocalizationManager.FlatHeroesText.PaletteThe80s);
			the80s_Theme.players[0] = new Color(2.0f / 255.0f, 166.0f / 255.0f, 78.0f / 255.0f);
			the80s_Theme.players[1] = new Color(0.0f / 255.0f, 172.0f / 255.0f, 238.0f / 255.0f);
			the80s_Theme.players[2] = new Color(231.0f / 255.0f, 0.0f / 255.0f, 142.0f / 255.0f);
			the80s_Theme.players[3] = new Color(246.0f / 255.0f, 144.0f / 255.0f, 31.0f / 255.0f);

			the80s_Theme.special = new Color(253.0f / 255.0f, 242.0f / 255.0f, 0.0f / 255.0f);
			the80s_Theme.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f);
			the80s_Theme.enemy = new Color32(255, 90, 62, 255);

			the80s_Theme.background = lemon.ColorUtils.FromHex(0x514F4F);
			the80s_Theme.backgroundTopLeft = lemon.ColorUtils.FromHex(0xFEA022);
			the80s_Theme.backgroundTopRight = lemon.ColorUtils.FromHex(0xFEA022);
			the80s_Theme.backgroundDownLeft = lemon.ColorUtils.FromHex(0x13B754);
			the80s_Theme.backgroundDownRight = lemon.ColorUtils.FromHex(0x10BFF0);

			the80s_Theme.vignetteWeight = 0.02f;

			// Platform colour slot 2 is banned only when geometry shaders are available, a
			// capability Awake determines before it calls this method.
			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
				the80s_Theme.bannedPlatformColor[2] = true;
			}

			AddPalette(the80s_Theme);

			// Index 4. Most colours are multiplied by lightCorrection, so 194/255 ≈ 0.761 becomes
			// about 0.686. The enemy colour and the corner colours are not scaled.
			Palette neat2 = new Palette("neat", LocalizationManager.FlatHeroesText.PaletteNeat);
			neat2.players[0] = new Color(92.0f / 255.0f, 194.0f / 255.0f, 144.0f / 255.0f) * lightCorrection;
			neat2.players[1] = new Color(244.0f / 255.0f, 186.0f / 255.0f, 85.0f / 255.0f) * lightCorrection;
			neat2.players[2] = new Color(239.0f / 255.0f, 110.0f / 255.0f, 82.0f / 255.0f) * lightCorrection;
			neat2.players[3] = new Color(64.0f / 255.0f, 133.0f / 255.0f, 197.0f / 255.0f) * lightCorrection;

			neat2.special = new Color(243.0f / 255.0f, 250.0f / 255.0f, 1.0f) * lightCorrection;
			neat2.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f) * lightCorrection;
			neat2.enemy = new Color32(57, 164, 208, 255);

			neat2.background = new Color(52.0f / 255.0f, 51.0f / 255.0f, 76.0f / 255.0f) * lightCorrection;

			neat2.backgroundTopLeft = lemon.ColorUtils.FromHex(0x5289B5);
			neat2.backgroundTopRight = lemon.ColorUtils.FromHex(0x5289B5);
			neat2.backgroundDownLeft = lemon.ColorUtils.FromHex(0x5289B5);
			neat2.backgroundDownRight = lemon.ColorUtils.FromHex(0x5289B5);

			neat2.perpetuaWeight = 0.055f;

			neat2.vignetteWeight = 0.333f;
			neat2.vignetteIntensity = 0.627f;

			AddPalette(neat2);

			// Index 5.
			Palette SoftTheme = new Palette("soft cold", LocalizationManager.FlatHeroesText.PaletteSoftCold);
			SoftTheme.players[0] = lemon.ColorUtils.FromHex(0x269174);
			SoftTheme.players[1] = lemon.ColorUtils.FromHex(0x8ADE93);
			SoftTheme.players[2] = lemon.ColorUtils.FromHex(0xCDEB98);
			SoftTheme.players[3] = lemon.ColorUtils.FromHex(0xE7FA9E);

			SoftTheme.special = lemon.ColorUtils.FromHex(0xFEFFE8);
			SoftTheme.attack = lemon.ColorUtils.FromHex(0xF2D952);
			SoftTheme.enemy = lemon.ColorUtils.FromHex(0xE4A57C);

			SoftTheme.background = lemon.ColorUtils.FromHex(0x041122);
			SoftTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x92AD9F);
			SoftTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x92AD9F);
			SoftTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0x8ADE93);
			SoftTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0x8ADE93);

			SoftTheme.dropShadowBlurSize = 3.12f;
			SoftTheme.perpetuaWeight = 0.08f;
			SoftTheme.vignetteIntensity = 0.1f;
			SoftTheme.vignetteWeight = 0.0586f;

			AddPalette(SoftTheme);

			// Index 6.
			Palette vintageTheme = new Palette("vintage", LocalizationManager.FlatHeroesText.PaletteVintage);
			vintageTheme.players[0] = lemon.ColorUtils.FromHex(0x3F2C26);
			vintageTheme.players[1] = lemon.ColorUtils.FromHex(0xDD423E);
			vintageTheme.players[2] = lemon.ColorUtils.FromHex(0xEAC389);
			vintageTheme.players[3] = lemon.ColorUtils.FromHex(0xC5AD4B);

			vintageTheme.special = lemon.ColorUtils.FromHex(0x5E482C);
			vintageTheme.attack = lemon.ColorUtils.FromHex(0xDFBE3D);
			vintageTheme.enemy = lemon.ColorUtils.FromHex(0xCA2925);

			vintageTheme.background = lemon.ColorUtils.FromHex(0xA6A78A);
			vintageTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x3F2C26);
			vintageTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x3F2C26);
			vintageTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0xC5AD4B);
			vintageTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0xC5AD4B);

			vintageTheme.dropShadowBlurSize = 3.12f;
			vintageTheme.perpetuaWeight = 0.08f;
			vintageTheme.vignetteIntensity = 1.0f;
			vintageTheme.vignetteWeight = 0.286f;

			AddPalette(vintageTheme);

			// Index 7.
			Palette playTimeTheme = new Palette("play time", LocalizationManager.FlatHeroesText.PalettePlayTime);
			playTimeTheme.players[0] = lemon.ColorUtils.FromHex(0x058789);
			playTimeTheme.players[1] = lemon.ColorUtils.FromHex(0x503D2E);
			playTimeTheme.players[2] = lemon.ColorUtils.FromHex(0xD44D1D);
			playTimeTheme.players[3] = lemon.ColorUtils.FromHex(0xE2A731);

			playTimeTheme.special = lemon.ColorUtils.FromHex(0x272727);
			playTimeTheme.attack = lemon.ColorUtils.FromHex(0xCA2925);
			playTimeTheme.enemy = lemon.ColorUtils.FromHex(0xFB3A02);

			playTimeTheme.background = lemon.ColorUtils.FromHex(0xF0ECC9);

			playTimeTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x3F2C26);
			playTimeTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x3F2C26);
			playTimeTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0xC5AD4B);
			playTimeTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0xC5AD4B);

			playTimeTheme.dropShadowBlurSize = 3.12f;
			playTimeTheme.perpetuaWeight = 0.08f;
			playTimeTheme.vignetteIntensity = 1.0f;
			playTimeTheme.vignetteWeight = 0.286f;

			// Bans platform colour slot 1, again only with geometry shader support.
			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
				playTimeTheme.bannedPlatformColor[1] = true;
			}

			AddPalette(playTimeTheme);
			
			// Index 8.
			Palette fastFlowTheme = new Palette("fast flow", LocalizationManager.FlatHeroesText.PaletteFastFlow);
			fastFlowTheme.players[0] = new Color32(27, 13, 17, 255);
			fastFlowTheme.players[1] = new Color32(39, 152, 158, 255);
			fastFlowTheme.players[2] = new Color32(232, 227, 8, 255);
			fastFlowTheme.players[3] = new Color32(249, 61, 111, 255);

			// In SurvivalDemo the first three players rotate. Starting from [A, B, C, D], swapping
			// 0 and 1 gives [B, A, C, D], and then swapping 0 and 2 gives [C, A, B, D].
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) {
				Color swap = fastFlowTheme.players[0];
				fastFlowTheme.players[0] = fastFlowTheme.players[1];
				fastFlowTheme.players[1] = swap;

				swap = fastFlowTheme.players[0];
				fastFlowTheme.players[0] = fastFlowTheme.players[2];
				fastFlowTheme.players[2] = swap;
			}

			// special is assigned again below, so the palette keeps the Color32(81, 81, 81) value.
			fastFlowTheme.special = new Color32(237, 237, 230, 255); 
			fastFlowTheme.attack = lemon.ColorUtils.FromHex(0xF46036);
			fastFlowTheme.enemy = lemon.ColorUtils.FromHex(0x294045);
			fastFlowTheme.special = new Color32(81, 81, 81, 255);

			fastFlowTheme.background = lemon.ColorUtils.FromHex(0xD2E7DC);

			fastFlowTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x2D1814);
			fastFlowTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x39A9A5);
			fastFlowTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0xFFF30B);
			fastFlowTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0xFE4A75);

			fastFlowTheme.perpetuaWeight = 0.12f;

			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
				fastFlowTheme.bannedPlatformColor[2] = true;
			}

			AddPalette(fastFlowTheme);

			// Index 9.
			Palette tropicalTheme = new Palette("tropical", LocalizationManager.FlatHeroesText.PaletteTropical);
			tropicalTheme.players[0] = lemon.ColorUtils.FromHex(0x38876B);
			tropicalTheme.players[1] = lemon.ColorUtils.FromHex(0xD3CE3D);
			tropicalTheme.players[2] = lemon.ColorUtils.FromHex(0xF77825);
			tropicalTheme.players[3] = lemon.ColorUtils.FromHex(0x554236);

			tropicalTheme.special = lemon.ColorUtils.FromHex(0x353535); 
			tropicalTheme.attack = lemon.ColorUtils.FromHex(0x2F1C2C); 
			tropicalTheme.enemy = lemon.ColorUtils.FromHex(0xC7001D); 

			tropicalTheme.background = lemon.ColorUtils.FromHex(0xC6D6B8);

			tropicalTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x554236);
			tropicalTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x554236);
			tropicalTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0x554236);
			tropicalTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0x554236);

			tropicalTheme.dropShadowBlurSize = 3.12f;
			tropicalTheme.perpetuaWeight = 0.08f;
			tropicalTheme.vignetteIntensity = 1.0f; 
			tropicalTheme.vignetteWeight = 0.286f; 

			// Bans platform colour slot 1 when geometry shaders are available.
			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
				tropicalTheme.bannedPlatformColor[1] = true;
			}
			AddPalette(tropicalTheme);


			// Index 10. The colours are light corrected, for example 203/255 ≈ 0.796 becomes about
			// 0.717.
			Palette yumiForest = new Palette("yumi", LocalizationManager.FlatHeroesText.PaletteYumi);
			yumiForest.players[0] = new Color(203.0f / 255.0f, 54.0f / 255.0f, 88.0f / 255.0f) * lightCorrection;
			yumiForest.players[1] = new Color(196.0f / 255.0f, 194.0f / 255.0f, 146.0f / 255.0f) * lightCorrection;
			yumiForest.players[2] = new Color(61.0f / 255.0f, 55.0f / 255.0f, 62.0f / 255.0f) * lightCorrection;
			yumiForest.players[3] = new Color(228.0f / 255.0f, 130.0f / 255.0f, 84.0f / 255.0f) * lightCorrection;

			// SurvivalDemo swaps players 0 and 3, so the first colour listed ends up in slot 3.
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) {
				Color swap = yumiForest.players[0];
				yumiForest.players[0] = yumiForest.players[3];
				yumiForest.players[3] = swap;
			}

			yumiForest.special = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f) * lightCorrection;
			yumiForest.attack = new Color(255.0f / 255.0f, 250.0f / 255.0f, 59.0f / 255.0f) * lightCorrection;
			yumiForest.enemy = new Color(38.0f / 255.0f, 0.0f / 255.0f, 29.0f / 255.0f) * lightCorrection;

			yumiForest.background = new Color(77.0f / 255.0f, 145.0f / 255.0f, 150.0f / 255.0f) * lightCorrection;

			yumiForest.backgroundTopLeft = lemon.ColorUtils.FromHex(0xC9C087);
			yumiForest.backgroundTopRight = lemon.ColorUtils.FromHex(0xC9C087);
			yumiForest.backgroundDownLeft = lemon.ColorUtils.FromHex(0x0CEE4658);
			yumiForest.backgroundDownRight = lemon.ColorUtils.FromHex(0x0CEE4658);

			yumiForest.vignetteIntensity = 1.0f;
			yumiForest.vignetteWeight = 0.255f;

			AddPalette(yumiForest);

			// Index 11. Its colours are set through player1 to player4 rather than through the
			// players array.
			Palette emoKid = new Palette("emoKid", LocalizationManager.FlatHeroesText.Count);
			emoKid.player1 = new Color32(199, 244, 100, 255);
			emoKid.player2 = new Color32(255, 107, 107, 255);
			emoKid.player3 = new Color32(85, 98, 112, 255);
			emoKid.player4 = new Color32(78, 205, 196, 255);

			emoKid.background = new Color32(166, 167, 166, 255);
			emoKid.special = new Color32(0, 0, 0, 255);
			emoKid.attack = new Color32(255, 0, 0, 255);
			emoKid.enemy = new Color32(255, 90, 62, 255);

			emoKid.backgroundTopLeft = Color.black;
			emoKid.backgroundTopRight = emoKid.backgroundTopLeft;
			emoKid.backgroundDownLeft = emoKid.backgroundTopLeft;
			emoKid.backgroundDownRight = emoKid.backgroundTopLeft;

			AddPalette(emoKid);


			// Index 12. Every colour is light corrected; 1.0f channels become about 0.901.
			Palette play = new Palette("play", LocalizationManager.FlatHeroesText.Count);

			play.player1 = new Color(0.0f / 255.0f, 152.0f / 255.0f, 177.0f / 255.0f) * lightCorrection;
			play.player2 = new Color(239.0f / 255.0f, 143.0f / 255.0f, 174.0f / 255.0f) * lightCorrection;
			play.player3 = new Color(230.0f / 255.0f, 64.0f / 255.0f, 106.0f / 255.0f) * lightCorrection;
			play.player4 = new Color(94.0f / 255.0f, 140.0f / 255.0f, 191.0f / 255.0f) * lightCorrection;

			play.background = new Color(78.0f / 255.0f, 76.0f / 255.0f, 77.0f / 255.0f) * lightCorrection;
			play.special = new Color(220.0f / 255.0f, 1.0f, 0.0f / 255.0f) * lightCorrection;
			play.attack = new Color(255.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f) * lightCorrection;
			play.enemy = new Color(1.0f, 90.0f / 255.0f, 62.0f / 255.0f) * lightCorrection;

			play.backgroundTopLeft = Color.black;
			play.backgroundTopRight = play.backgroundTopLeft;
			play.backgroundDownLeft = play.backgroundTopLeft;
			play.backgroundDownRight = play.backgroundTopLeft;

			AddPalette(play);


			// Index 13. The gradient corners use four different Unity named colours.
			Palette vanillaTheme = new Palette("vanilla", LocalizationManager.FlatHeroesText.Count);

			vanillaTheme.players[0] = new Color(78.0f / 255.0f, 85.0f / 255.0f, 150.0f / 255.0f) * lightCorrection;
			vanillaTheme.players[1] = new Color(179.0f / 255.0f, 60.0f / 255.0f, 60.0f / 255.0f) * lightCorrection;
			vanillaTheme.players[2] = new Color(69.0f / 255.0f, 143.0f / 255.0f, 93.0f / 255.0f) * lightCorrection;
			vanillaTheme.players[3] = new Color(181.0f / 255.0f, 119.0f / 255.0f, 62.0f / 255.0f) * lightCorrection;

			vanillaTheme.special = new Color(67.0f / 255.0f, 36.0f / 255.0f, 19.0f / 255.0f) * lightCorrection;
			vanillaTheme.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f) * lightCorrection;
			vanillaTheme.enemy = new Color32(180, 28, 70, 255);

			vanillaTheme.background = new Color(240.0f / 255.0f, 236.0f / 255.0f, 216.0f / 255.0f) * lightCorrection;

			vanillaTheme.backgroundTopLeft = Color.black;
			vanillaTheme.backgroundTopRight = Color.red;
			vanillaTheme.backgroundDownLeft = Color.blue;
			vanillaTheme.backgroundDownRight = Color.cyan;

			AddPalette(vanillaTheme);


			// Index 14. With couldBeInitialPalette false, LoadPalette never saves this palette to
			// PlayerPrefs, and Awake replaces it with index 20 if it is found saved.
			Palette apriles = new Palette("April's 1st", LocalizationManager.FlatHeroesText.PaletteAprils1s);
			apriles.couldBeInitialPalette = false;

			apriles.players[0] = new Color(0, 0, 1.0f);
			apriles.players[1] = new Color(0, 1.0f, 0.0f);
			apriles.players[2] = new Color(1.0f, 0, 0);
			apriles.players[3] = new Color(134.0f / 255.0f, 0.0f / 255.0f, 150.0f / 255.0f);

			apriles.special = new Color(0, 1.0f, 1.0f);
			apriles.attack = new Color(1.0f, 0, 0);
			apriles.enemy = new Color(0, 0, 0);

			apriles.background = new Color(1.0f, 1.0f, 1.0f);

			apriles.backgroundTopLeft = Color.white;
			apriles.backgroundTopRight = Color.white;
			apriles.backgroundDownLeft = Color.white;
			apriles.backgroundDownRight = Color.white;

			AddPalette(apriles);

			// Index 15. The colours are written at full value and scaled afterwards by
			// ApplyLightCorrection, so 200 goes to about 0.784 and then to about 0.707.
			Palette imperial = new Palette("Imperial", LocalizationManager.FlatHeroesText.PaletteImperial);

			imperial.players[0] = new Color32(200, 51, 71, 255);
			imperial.players[1] = new Color32(54, 44, 22, 255);
			imperial.players[2] = lemon.ColorUtils.FromHex(0xC7AB3D);
			imperial.players[3] = lemon.ColorUtils.FromHex(0x806E6D);

			imperial.special = new Color32(49, 49, 96, 255); 
			imperial.attack = new Color32(248, 51, 63, 255); 
			imperial.enemy = new Color32(125, 54, 141, 255); 

			imperial.background = new Color32(247, 247, 243, 255); 

			imperial.backgroundTopLeft = Color.black;
			imperial.backgroundTopRight = imperial.backgroundTopLeft;
			imperial.backgroundDownLeft = imperial.backgroundTopLeft;
			imperial.backgroundDownRight = imperial.backgroundTopLeft;

			ApplyLightCorrection(imperial, lightCorrection);

			AddPalette(imperial);

			// Index 16.
			Palette winterTheme = new Palette("winter", LocalizationManager.FlatHeroesText.PaletteWinter);
			winterTheme.players[0] = new Color(168.0f / 255.0f, 132.0f / 255.0f, 94.0f / 255.0f);
			winterTheme.players[1] = new Color(39.0f / 255.0f, 112.0f / 255.0f, 148.0f / 255.0f);
			winterTheme.players[2] = new Color(98.0f / 255.0f, 106.0f / 255.0f, 128.0f / 255.0f);
			winterTheme.players[3] = new Color(89.0f / 255.0f, 144.0f / 255.0f, 123.0f / 255.0f);

			winterTheme.special = new Color(56.0f / 255.0f, 63.0f / 255.0f, 137.0f / 255.0f);
			winterTheme.attack = new Color(239.0f / 255.0f, 224.0f / 255.0f, 219.0f / 255.0f);
			winterTheme.enemy = new Color(0.0f, 0.0f, 0.0f, 1.0f);

			winterTheme.background = new Color(162.0f / 255.0f, 179.0f / 255.0f, 207.0f / 255.0f);

			winterTheme.backgroundTopLeft = Color.black;
			winterTheme.backgroundTopRight = winterTheme.backgroundTopLeft;
			winterTheme.backgroundDownLeft = winterTheme.backgroundTopLeft;
			winterTheme.backgroundDownRight = winterTheme.backgroundTopLeft;

			AddPalette(winterTheme);

			// Index 17.
			Palette icrTheme = new Palette("ice cream", LocalizationManager.FlatHeroesText.Count);
			icrTheme.players[0] = new Color(213.0f / 255.0f, 226.0f / 255.0f, 182.0f / 255.0f);
			icrTheme.players[1] = new Color(249.0f / 255.0f, 152.0f / 255.0f, 163.0f / 255.0f);
			icrTheme.players[2] = new Color(191.0f / 255.0f, 169.0f / 255.0f, 234.0f / 255.0f);
			icrTheme.players[3] = new Color(241.0f / 255.0f,  219.0f / 255.0f, 133.0f / 255.0f);

			icrTheme.special = new Color(255.0f / 255.0f, 230.0f / 255.0f, 208.0f / 255.0f);
			icrTheme.attack = new Color(116.0f / 255.0f, 58.0f / 255.0f, 16.0f / 255.0f);
			icrTheme.enemy = new Color(173.0f / 255.0f, 0.0f / 255.0f, 18.0f / 255.0f);

			icrTheme.background = new Color(202.0f / 255.0f, 130.0f / 255.0f, 71.0f / 255.0f);

			icrTheme.backgroundTopLeft = Color.black;
			icrTheme.backgroundTopRight = icrTheme.backgroundTopLeft;
			icrTheme.backgroundDownLeft = icrTheme.backgroundTopLeft;
			icrTheme.backgroundDownRight = icrTheme.backgroundTopLeft;

			AddPalette(icrTheme);

			// Index 18.
			Palette fallTheme = new Palette("fall", LocalizationManager.FlatHeroesText.Count);
			fallTheme.players[0] = new Color(103.0f / 255.0f, 51.0f / 255.0f, 48.0f / 255.0f);
			fallTheme.players[1] = new Color(233.0f / 255.0f, 136.0f / 255.0f, 55.0f / 255.0f);
			fallTheme.players[2] = new Color(179.0f / 255.0f, 110.0f / 255.0f, 55.0f / 255.0f);
			fallTheme.players[3] = new Color(161.0f / 255.0f, 145.0f / 255.0f, 49.0f / 255.0f);

			fallTheme.special = new Color(57.0f / 255.0f, 81.0f / 255.0f, 59.0f / 255.0f);
			fallTheme.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f);
			fallTheme.enemy = new Color32(255, 90, 62, 255);

			fallTheme.background = new Color(240.0f / 255.0f, 210.0f / 255.0f, 98.0f / 255.0f);

			fallTheme.backgroundTopLeft = Color.black;
			fallTheme.backgroundTopRight = fallTheme.backgroundTopLeft;
			fallTheme.backgroundDownLeft = fallTheme.backgroundTopLeft;
			fallTheme.backgroundDownRight = fallTheme.backgroundTopLeft;

			AddPalette(fallTheme);

			// Index 19.
			Palette fdrkTheme = new Palette("emo", LocalizationManager.FlatHeroesText.Count);
			fdrkTheme.players[0] = new Color(6.0f / 255.0f, 139.0f / 255.0f, 60.0f / 255.0f);
			fdrkTheme.players[1] = new Color(86.0f / 255.0f, 8.0f / 255.0f, 66.0f / 255.0f);
			fdrkTheme.players[2] = new Color(51.0f / 255.0f, 51.0f / 255.0f, 51.0f / 255.0f);
			fdrkTheme.players[3] = new Color(161.0f / 255.0f, 51.0f / 255.0f, 71.0f / 255.0f);

			fdrkTheme.background = new Color(129.0f / 255.0f, 123.0f / 255.0f, 123.0f / 255.0f);

			fdrkTheme.special = new Color(231.0f / 255.0f, 230.0f / 255.0f, 231.0f / 255.0f);
			fdrkTheme.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f);
			fdrkTheme.enemy = new Color32(255, 90, 62, 255);

			fdrkTheme.backgroundTopLeft = Color.black;
			fdrkTheme.backgroundTopRight = fdrkTheme.backgroundTopLeft;
			fdrkTheme.backgroundDownLeft = fdrkTheme.backgroundTopLeft;
			fdrkTheme.backgroundDownRight = fdrkTheme.backgroundTopLeft;

			AddPalette(fdrkTheme);

			// Index 20, the palette Awake falls back to. attack is assigned twice, and the palette
			// keeps the Color32(240, 10, 0) value.
			Palette aTheme = new Palette("minimal", LocalizationManager.FlatHeroesText.PaletteMinimal);
			aTheme.players[0] = new Color(94.0f / 255.0f, 139.0f / 255.0f, 31.0f / 255.0f);
			aTheme.players[1] = new Color(71.0f / 255.0f, 57.0f / 255.0f, 44.0f / 255.0f);
			aTheme.players[2] = new Color(254.0f / 255.0f, 89.0f / 255.0f, 53.0f / 255.0f);
			aTheme.players[3] = new Color(199.0f / 255.0f, 176.0f / 255.0f, 57.0f / 255.0f);

			aTheme.special = new Color32(42, 42, 42, 255);
			aTheme.attack = new Color(51.0f / 255.0f, 78.0f / 255.0f, 178.0f / 255.0f);
			aTheme.attack = new Color32(240, 10, 0, 255);
			aTheme.enemy = new Color32(168, 75, 89, 255); 
			aTheme.background = new Color32(220, 220, 220, 255); 

			aTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0xDFBE3D);
			aTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0xDFBE3D);
			aTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0x739C22);
			aTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0x739C22);

			aTheme.dropShadowBlurSize = 3.12f;

			// Bans platform colour slot 1 when geometry shaders are available.
			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
				aTheme.bannedPlatformColor[1] = true;
			}

			aTheme.perpetuaWeight = 0.08f;
			aTheme.vignetteIntensity = 1.0f;
			aTheme.vignetteWeight = 0.286f;

			AddPalette(aTheme);

			// Index 21.
			Palette the90s = new Palette("the90s", LocalizationManager.FlatHeroesText.PaletteThe90s);
			the90s.players[0] = new Color(56.0f / 255.0f, 24.0f / 255.0f, 82.0f / 255.0f);
			the90s.players[1] = new Color(247.0f / 255.0f, 10.0f / 255.0f, 99.0f / 255.0f);
			the90s.players[2] = new Color(5.0f / 255.0f, 102.0f / 255.0f, 97.0f / 255.0f);
			the90s.players[3] = new Color(246.0f / 255.0f, 120.0f / 255.0f, 10.0f / 255.0f);

			the90s.special = new Color32(63, 63, 63, 255);
			the90s.attack = new Color(1.0f, 0.0f, 0.0f);
			the90s.enemy = new Color32(168, 75, 89, 255);
			the90s.background = new Color32(255, 255, 255, 255);

			// Top corners take player slot 2's colour and bottom corners slot 3's, copied by value
			// at this point.
			the90s.backgroundTopLeft = the90s.players[2];
			the90s.backgroundTopRight = the90s.players[2];
			the90s.backgroundDownLeft = the90s.players[3];
			the90s.backgroundDownRight = the90s.players[3];

			the90s.vignetteWeight = 0.308f;

			AddPalette(the90s);

			// Index 22. It reuses index 3's player, special and attack colours but sets a grey
			// gradient and zero vignette and roundness level.
			Palette excitement = new Palette("excitement", LocalizationManager.FlatHeroesText.Count);
			excitement.players[0] = new Color(2.0f / 255.0f, 166.0f / 255.0f, 78.0f / 255.0f);
			excitement.players[1] = new Color(0.0f / 255.0f, 172.0f / 255.0f, 238.0f / 255.0f);
			excitement.players[2] = new Color(231.0f / 255.0f, 0.0f / 255.0f, 142.0f / 255.0f);
			excitement.players[3] = new Color(246.0f / 255.0f, 144.0f / 255.0f, 31.0f / 255.0f);

			excitement.special = new Color(253.0f / 255.0f, 242.0f / 255.0f, 0.0f / 255.0f);
			excitement.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f);
			excitement.enemy = new Color32(255, 90, 62, 255);

			excitement.background = new Color(36.0f / 255.0f, 32.0f / 255.0f, 33.0f / 255.0f);

			excitement.backgroundTopLeft = Color.grey;
			excitement.backgroundTopRight = excitement.backgroundTopLeft;
			excitement.backgroundDownLeft = excitement.backgroundTopLeft;
			excitement.backgroundDownRight = excitement.backgroundTopLeft;

			excitement.vignetteWeight = 0.0f;
			excitement.roundnessLevel = 0.0f;

			AddPalette(excitement);

			// Index 23. Its four players are greys going from dark to light.
			Palette stylish = new Palette("stylish", LocalizationManager.FlatHeroesText.Count);
			stylish.players[0] = new Color(8.0f / 255.0f, 8.0f / 255.0f, 8.0f / 255.0f);
			stylish.players[1] = new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f);
			stylish.players[2] = new Color(92.0f / 255.0f, 92.0f / 255.0f, 92.0f / 255.0f);
			stylish.players[3] = new Color(122.0f / 255.0f, 122.0f / 255.0f, 122.0f / 255.0f);

			stylish.background = new Color(1.0f, 1.0f, 1.0f);

			stylish.special = new Color(32.0f / 255.0f, 32.0f / 255.0f, 32.0f / 255.0f);
			stylish.attack = new Color(1.0f, 0.0f, 0.0f);
			stylish.enemy = new Color32(255, 90, 62, 255);

			stylish.backgroundTopLeft = Color.grey;
			stylish.backgroundTopRight = stylish.backgroundTopLeft;
			stylish.backgroundDownLeft = stylish.backgroundTopLeft;
			stylish.backgroundDownRight = stylish.backgroundTopLeft;

			// Extrude, roundness level and perpetua are all zero, and shadow softness is 1.
			stylish.extrudeFactor = 0.0f;
			stylish.roundnessLevel = 0.0f;
			stylish.perpetuaWeight = 0.0f;
			stylish.shadowSoftness = 1.0f;

			AddPalette(stylish);

			// Index 24. The colours match index 20, with extrude, perpetua and vignette all zero.
			Palette minimalFlat = new Palette("minimalFlat", LocalizationManager.FlatHeroesText.PaletteFlat);
			minimalFlat.players[0] = new Color(94.0f / 255.0f, 139.0f / 255.0f, 31.0f / 255.0f);
			minimalFlat.players[1] = new Color(71.0f / 255.0f, 57.0f / 255.0f, 44.0f / 255.0f);
			minimalFlat.players[2] = new Color(254.0f / 255.0f, 89.0f / 255.0f, 53.0f / 255.0f);
			minimalFlat.players[3] = new Color(199.0f / 255.0f, 176.0f / 255.0f, 57.0f / 255.0f);

			minimalFlat.special = new Color32(42, 42, 42, 255);
			minimalFlat.attack = new Color(51.0f / 255.0f, 78.0f / 255.0f, 178.0f / 255.0f);
			minimalFlat.attack = new Color32(240, 10, 0, 255);
			minimalFlat.enemy = new Color32(168, 75, 89, 255);
			minimalFlat.background = new Color32(220, 220, 220, 255);

			minimalFlat.backgroundTopLeft = lemon.ColorUtils.FromHex(0xDFBE3D);
			minimalFlat.backgroundTopRight = lemon.ColorUtils.FromHex(0xDFBE3D);
			minimalFlat.backgroundDownLeft = lemon.ColorUtils.FromHex(0x739C22);
			minimalFlat.backgroundDownRight = lemon.ColorUtils.FromHex(0x739C22);

			minimalFlat.dropShadowBlurSize = 3.12f;
			minimalFlat.extrudeFactor = 0.0f;
			minimalFlat.perpetuaWeight = 0.0f;
			minimalFlat.vignetteIntensity = 0.0f;
			minimalFlat.vignetteWeight = 0.0f;
			minimalFlat.shadowSoftness = 1.0f;

			AddPalette(minimalFlat);

			// Index 25, built as a NoBackgroundPalette. Like index 14 it cannot be initial, so it
			// is never saved as the start palette.
			Palette hotLine = new NoBackgroundPalette("Hot Line", LocalizationManager.FlatHeroesText.PaletteHotLine);
			hotLine.players[0] = new Color(94.0f / 255.0f, 139.0f / 255.0f, 31.0f / 255.0f);
			hotLine.players[1] = new Color(71.0f / 255.0f, 57.0f / 255.0f, 44.0f / 255.0f);
			hotLine.players[2] = new Color(254.0f / 255.0f, 89.0f / 255.0f, 53.0f / 255.0f);
			hotLine.players[3] = new Color(199.0f / 255.0f, 176.0f / 255.0f, 57.0f / 255.0f);

			hotLine.special = new Color32(42, 42, 42, 255);
			hotLine.attack = new Color(51.0f / 255.0f, 78.0f / 255.0f, 178.0f / 255.0f);
			hotLine.attack = new Color32(240, 10, 0, 255);
			hotLine.enemy = new Color32(168, 75, 89, 255); 
			hotLine.background = new Color32(206, 203, 32, 255); 

			hotLine.backgroundTopLeft = Color.black;
			hotLine.backgroundTopRight = hotLine.backgroundTopLeft;
			hotLine.backgroundDownLeft = hotLine.backgroundTopLeft;
			hotLine.backgroundDownRight = hotLine.backgroundTopLeft;

			hotLine.perpetuaWeight = 0.05f;
			hotLine.couldBeInitialPalette = false;

			AddPalette(hotLine);

			// Index 26, a RetroPalette. The four players share one base colour scaled by 0.6, 0.8,
			// 1.0 and 1.2; for example red 66/255 ≈ 0.259 becomes about 0.155 and 0.311 at the two
			// ends. The scale also sets alpha to 0.6 to 1.2 before AddPalette passes it through
			// CopyWithAlpha(1.0f).
			Palette retro1Palette = new RetroPalette("This Boy", LocalizationManager.FlatHeroesText.PaletteThisBoy);
			retro1Palette.players[0] = new Color(66f / 255f, 73f / 255f, 12f / 255f) * 0.6f;
			retro1Palette.players[1] = new Color(66f / 255f, 73f / 255f, 12f / 255f) * 0.8f;
			retro1Palette.players[2] = new Color(66f / 255f, 73f / 255f, 12f / 255f) * 1.0f;
			retro1Palette.players[3] = new Color(66f / 255f, 73f / 255f, 12f / 255f) * 1.2f;

			retro1Palette.special = new Color32(66, 73, 12, 255);
			retro1Palette.attack = new Color32(187, 9, 101, 255);
			retro1Palette.enemy = new Color32(187, 9, 101, 255);

			// Background is darkened to 0.7 of its value, and every corner copies it.
			retro1Palette.background = new Color(184f / 255f, 207f / 255f, 11f / 255f) * 0.7f;
			retro1Palette.backgroundTopLeft = retro1Palette.background;
			retro1Palette.backgroundTopRight = retro1Palette.backgroundTopLeft; 
			retro1Palette.backgroundDownLeft = retro1Palette.backgroundTopLeft;
			retro1Palette.backgroundDownRight = retro1Palette.backgroundTopLeft;

			retro1Palette.perpetuaWeight = 0.0f;
			retro1Palette.shadowSoftness = 1.0f;
			retro1Palette.vignetteWeight = 0.2f;
			retro1Palette.extrudeFactor = 0.0f;

			AddPalette(retro1Palette);

			// Index 27, also a RetroPalette.
			Palette retro3Palette = new RetroPalette("happy pixels", LocalizationManager.FlatHeroesText.PaletteHappyPixels);
			retro3Palette.players[0] = lemon.ColorUtils.FromHex(0xFD2E58);
			retro3Palette.players[1] = lemon.ColorUtils.FromHex(0xEFA93A);
			retro3Palette.players[2] = lemon.ColorUtils.FromHex(0x5FD0D4);
			retro3Palette.players[3] = lemon.ColorUtils.FromHex(0xF1E7DE);

			retro3Palette.special = lemon.ColorUtils.FromHex(0xFFFFFF);
			retro3Palette.attack = lemon.ColorUtils.FromHex(0xFF00AE);
			retro3Palette.enemy = lemon.ColorUtils.FromHex(0xE4A57C);

			retro3Palette.background = lemon.ColorUtils.FromHex(0x1D2623);

			retro3Palette.backgroundTopLeft = lemon.ColorUtils.FromHex(0x232927);
			retro3Palette.backgroundTopRight = lemon.ColorUtils.FromHex(0x232927);
			retro3Palette.backgroundDownLeft = lemon.ColorUtils.FromHex(0x232927);
			retro3Palette.backgroundDownRight = lemon.ColorUtils.FromHex(0x232927);

			retro3Palette.dropShadowBlurSize = 3.12f;
			retro3Palette.perpetuaWeight = 0.02f;
			retro3Palette.vignetteIntensity = 1.0f;
			retro3Palette.vignetteWeight = 0.286f;

			AddPalette(retro3Palette);

			// Index 28. All four players share one colour, and couldBeInitialPalette is set to
			// true explicitly.
			Palette superHOT = new Palette("super HOT", LocalizationManager.FlatHeroesText.PaletteSuperHOT);
			superHOT.players[0] = new Color32(235, 235, 235, 255);
			superHOT.players[1] = new Color32(235, 235, 235, 255);
			superHOT.players[2] = new Color32(235, 235, 235, 255);
			superHOT.players[3] = new Color32(235, 235, 235, 255);

			superHOT.special = new Color32(10, 10, 10, 255);
			superHOT.attack = lemon.ColorUtils.FromHex(0xDD2E01);
			superHOT.enemy = lemon.ColorUtils.FromHex(0xB60203);
			superHOT.background = new Color32(250, 250, 250, 255);

			superHOT.backgroundTopLeft = lemon.ColorUtils.FromHex(0x4D4D4D);
			superHOT.backgroundTopRight = superHOT.backgroundTopLeft;
			superHOT.backgroundDownLeft = superHOT.backgroundTopLeft;
			superHOT.backgroundDownRight = superHOT.backgroundTopLeft;


			superHOT.vignetteWeight = 0.288f;
			superHOT.vignetteIntensity = 0.424f;
			superHOT.shadowSoftness = 0.55f;
			superHOT.couldBeInitialPalette = true;

			AddPalette(superHOT);


			// Index 29. All four players again share one colour.
			Palette soloKatanaTheme = new Palette("solo katana", LocalizationManager.FlatHeroesText.PaletteSoloKatana);

			soloKatanaTheme.players[0] = lemon.ColorUtils.FromHex(0x211E19); 
			soloKatanaTheme.players[1] = lemon.ColorUtils.FromHex(0x211E19);
			soloKatanaTheme.players[2] = lemon.ColorUtils.FromHex(0x211E19);
			soloKatanaTheme.players[3] = lemon.ColorUtils.FromHex(0x211E19);

			soloKatanaTheme.special = lemon.ColorUtils.FromHex(0x262019);
			soloKatanaTheme.attack = lemon.ColorUtils.FromHex(0xFF0000);
			soloKatanaTheme.enemy = lemon.ColorUtils.FromHex(0x000000);

			soloKatanaTheme.background = lemon.ColorUtils.FromHex(0xF7C220);
			soloKatanaTheme.backgroundTopLeft = lemon.ColorUtils.FromHex(0x211C16);
			soloKatanaTheme.backgroundTopRight = lemon.ColorUtils.FromHex(0x211C16);
			soloKatanaTheme.backgroundDownLeft = lemon.ColorUtils.FromHex(0x211C16);
			soloKatanaTheme.backgroundDownRight = lemon.ColorUtils.FromHex(0x211C16);

			soloKatanaTheme.dropShadowBlurSize = 3.12f;
			soloKatanaTheme.perpetuaWeight = 0.08f;
			soloKatanaTheme.vignetteIntensity = 1.0f;
			soloKatanaTheme.vignetteWeight = 0.2f;

			AddPalette(soloKatanaTheme);

			// Index 30, the last entry, so with this list Count is 31.
			Palette steampunk = new Palette("steampunk", LocalizationManager.FlatHeroesText.PaletteSteampunk);

			steampunk.players[0] = new Color(128.0f / 255.0f, 172.0f / 255.0f, 171.0f / 255.0f); 
			steampunk.players[1] = new Color(253.0f / 255.0f, 217.0f / 255.0f, 120.0f / 255.0f);
			steampunk.players[2] = new Color(110.0f / 255.0f, 47.0f / 255.0f, 59.0f / 255.0f);
			steampunk.players[3] = new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f);

			steampunk.special = new Color(222.0f / 255.0f, 164.0f / 255.0f, 56.0f / 255.0f);
			steampunk.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f);
			steampunk.enemy = new Color32(255, 90, 62, 255);

			steampunk.background = new Color(96.0f / 255.0f, 85.0f / 255.0f, 66.0f / 255.0f);
			steampunk.backgroundTopLeft = new Color32(141, 190, 188, 255);
			steampunk.backgroundTopRight = steampunk.backgroundTopLeft;
			steampunk.backgroundDownLeft = steampunk.backgroundTopLeft;
			steampunk.backgroundDownRight = steampunk.backgroundTopLeft;

			steampunk.vignetteWeight = 0.2f;

			AddPalette(steampunk);
		}

		/// <summary>
		/// Builds another set of palettes through the same AddPalette path. They are appended after
		/// whatever the list already holds, so their indices begin at the current Count. None of
		/// them sets gradient corners, vignette or blur values.
		/// </summary>
		public void LoadPalettesTrailer() {
			Palette emoKid = new Palette("emoKid", LocalizationManager.FlatHeroesText.Count);
			emoKid.player1 = new Color32(199, 244, 100, 255);
			emoKid.player2 = new Color32(255, 107, 107, 255);
			emoKid.player3 = new Color32(178, 183, 183, 255);
			emoKid.player4 = new Color32(78, 205, 196, 255);

			emoKid.background = new Color32(64, 77, 90, 255);
			emoKid.special = new Color32(173, 126, 67, 255);
			emoKid.attack = new Color32(242, 43, 61, 255);
			emoKid.enemy = new Color32(200, 081, 162, 255);

			AddPalette(emoKid);


			// Same values as index 13 except that no corner colours are set.
			Palette vanillaTheme = new Palette("vanilla", LocalizationManager.FlatHeroesText.Count);

			vanillaTheme.players[0] = new Color(78.0f / 255.0f, 85.0f / 255.0f, 150.0f / 255.0f) * lightCorrection;
			vanillaTheme.players[1] = new Color(179.0f / 255.0f, 60.0f / 255.0f, 60.0f / 255.0f) * lightCorrection;
			vanillaTheme.players[2] = new Color(69.0f / 255.0f, 143.0f / 255.0f, 93.0f / 255.0f) * lightCorrection;
			vanillaTheme.players[3] = new Color(181.0f / 255.0f, 119.0f / 255.0f, 62.0f / 255.0f) * lightCorrection;

			vanillaTheme.background = new Color(240.0f / 255.0f, 236.0f / 255.0f, 216.0f / 255.0f) * lightCorrection;

			vanillaTheme.special = new Color(67.0f / 255.0f, 36.0f / 255.0f, 19.0f / 255.0f) * lightCorrection;
			vanillaTheme.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f) * lightCorrection;
			vanillaTheme.enemy = new Color32(180, 28, 70, 255);

			AddPalette(vanillaTheme);

			Palette emo = new Palette("emo", LocalizationManager.FlatHeroesText.Count);
			emo.players[0] = new Color(6.0f / 255.0f, 139.0f / 255.0f, 60.0f / 255.0f);
			emo.players[1] = new Color(86.0f / 255.0f, 8.0f / 255.0f, 66.0f / 255.0f);
			emo.players[2] = new Color(51.0f / 255.0f, 51.0f / 255.0f, 51.0f / 255.0f);
			emo.players[3] = new Color(161.0f / 255.0f, 51.0f / 255.0f, 71.0f / 255.0f);

			emo.background = new Color(129.0f / 255.0f, 123.0f / 255.0f, 123.0f / 255.0f);

			emo.special = new Color(231.0f / 255.0f, 230.0f / 255.0f, 231.0f / 255.0f);

			emo.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f);
			emo.enemy = new Color32(255, 90, 62, 255);

			AddPalette(emo);

			// special is assigned twice; the palette keeps Color.white * 0.08, whose alpha
			// AddPalette then rewrites.
			Palette theC1 = new Palette("monochrome3", LocalizationManager.FlatHeroesText.Count);

			theC1.players[0] = new Color32(184, 182, 185, 255);
			theC1.players[1] = new Color32(114, 114, 114, 255);
			theC1.players[2] = new Color32(183, 25, 30, 255);
			theC1.players[3] = new Color32(53, 49, 50, 255);

			theC1.background = new Color32(240, 240, 240, 255);

			theC1.special = new Color32(255, 216, 0, 255); 
			theC1.special = Color.white * 0.08f;
			theC1.attack = new Color32(255, 0, 0, 255); 
			theC1.enemy = new Color32(255, 90, 62, 255); 

			AddPalette(theC1);
		}

		/// <summary>
		/// Appends a further set of palettes after the list's current end, using the same
		/// AddPalette path.
		/// </summary>
		public void LoadUnusedPalettes() {
			// 1/255, so for example 37 * constantValue ≈ 0.145.
			float constantValue = 1.0f/255.0f;

			Palette oVall4 = new Palette("ovall4", LocalizationManager.FlatHeroesText.Count);

			// Light corrected like index 4, with the first two player colours in the other order.
			oVall4.players[0] = new Color(244.0f / 255.0f, 186.0f / 255.0f, 85.0f / 255.0f) * lightCorrection;
			oVall4.players[1] = new Color(92.0f / 255.0f, 194.0f / 255.0f, 144.0f / 255.0f) * lightCorrection;
			oVall4.players[2] = new Color(239.0f / 255.0f, 110.0f / 255.0f, 82.0f / 255.0f) * lightCorrection;
			oVall4.players[3] = new Color(64.0f / 255.0f, 133.0f / 255.0f, 197.0f / 255.0f) * lightCorrection;

			oVall4.background = new Color(243.0f / 255.0f, 250.0f / 255.0f, 1.0f) * lightCorrection;

			oVall4.special = new Color(52.0f / 255.0f, 51.0f / 255.0f, 76.0f / 255.0f) * lightCorrection;
			oVall4.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f) * lightCorrection;
			oVall4.enemy = new Color32(255, 90, 62, 255);

			AddPalette(oVall4);


			Palette violet = new Palette("violet", LocalizationManager.FlatHeroesText.Count);

			violet.players[0] = new Color(113.0f / 255.0f, 164.0f / 255.0f, 1.0f) * lightCorrection;
			violet.players[1] = new Color(233.0f / 255.0f, 101.0f / 255.0f, 165.0f / 255.0f) * lightCorrection;
			violet.players[2] = new Color(109.0f / 255.0f, 228.0f / 255.0f, 1.0f) * lightCorrection;
			violet.players[3] = new Color(244.0f / 255.0f, 155.0f / 255.0f, 72.0f / 255.0f) * lightCorrection;

			violet.background = new Color(72.0f / 255.0f, 51.0f / 255.0f, 71.0f / 255.0f) * lightCorrection;

			violet.special = new Color(226.0f / 255.0f, 227.0f / 255.0f, 242.0f / 255.0f) * lightCorrection;
			violet.attack = new Color(204.0f / 255.0f, 51.0f / 255.0f, 63.0f / 255.0f) * lightCorrection;
			violet.enemy = new Color32(255, 90, 62, 255);

			AddPalette(violet);


			// special is never assigned here, so it keeps whatever the Palette constructor gives
			// it.
			Palette rio = new Palette("rio", LocalizationManager.FlatHeroesText.Count);
			rio.players[0] = new Color32(201, 43, 40, 255);
			rio.players[1] = new Color32(106, 179, 38, 255);
			rio.players[2] = new Color32(1, 124, 194, 255);
			rio.players[3] = new Color32(255, 223, 14, 255);

			rio.background = new Color32(210, 210, 210, 255);
			rio.attack = new Color32(255, 0, 0, 255);
			rio.enemy = new Color32(255, 90, 62, 255);

			AddPalette(rio);



			Palette pinkTheme2 = new Palette("neatNaitPinkTheme", LocalizationManager.FlatHeroesText.Count);
			pinkTheme2.players[0] = new Color32(48, 52, 64, 255);
			pinkTheme2.players[1] = new Color32(255, 0, 102, 255);
			pinkTheme2.players[2] = new Color32(226, 226, 226, 255);
			pinkTheme2.players[3] = new Color32(92, 96, 109, 255);

			pinkTheme2.background = new Color32(180, 190, 180, 255);

			pinkTheme2.special = new Color32(15, 2, 2, 255);
			pinkTheme2.attack = new Color32(255, 0, 10, 255);
			pinkTheme2.enemy = new Color32(255, 90, 62, 255);

			AddPalette(pinkTheme2);



			Palette pinkTheme = new Palette("neatNaitPinkTheme", LocalizationManager.FlatHeroesText.Count);
			pinkTheme.players[0] = new Color32(0, 0, 0, 255);
			pinkTheme.players[1] = new Color32(0, 0, 0, 255);
			pinkTheme.players[2] = new Color32(0, 0, 0, 255);
			pinkTheme.players[3] = new Color32(0, 0, 0, 255);

			pinkTheme.background = new Color32(255, 255, 255, 255);

			pinkTheme.special = new Color32(0, 0, 0, 255);
			pinkTheme.attack = new Color32(0, 0, 0, 255);
			pinkTheme.enemy = new Color32(0, 0, 0, 255);

			AddPalette(pinkTheme);


			Palette olliOlli = new Palette("olliOlli", LocalizationManager.FlatHeroesText.Count);
			olliOlli.players[0] = new Color32(68, 55, 216, 255);
			olliOlli.players[1] = new Color32(0, 223, 81, 255);
			olliOlli.players[2] = new Color32(218, 32, 150, 255);
			olliOlli.players[3] = new Color32(253, 154, 7, 255);

			olliOlli.background = new Color32(66, 66, 66, 255);

			olliOlli.special = new Color32(255, 255, 255, 255);
			olliOlli.attack = new Color32(255, 0, 0, 255);
			olliOlli.enemy = new Color32(255, 90, 62, 255);

			AddPalette(olliOlli);


			Palette theC = new Palette("monochrome3", LocalizationManager.FlatHeroesText.Count);

			theC.players[0] = new Color32(184, 182, 185, 255);
			theC.players[1] = new Color32(114, 114, 114, 255);
			theC.players[2] = new Color32(183, 25, 30, 255);
			theC.players[3] = new Color32(53, 49, 50, 255);

			theC.background = new Color32(240, 240, 240, 255);

			theC.special = new Color32(255, 216, 0, 255); 
			theC.special = Color.white * 0.08f;
			theC.attack = new Color32(255, 0, 0, 255); 
			theC.enemy = new Color32(255, 90, 62, 255); 

			AddPalette(theC);

			Palette olliOlli2 = new Palette("olliOlli2", LocalizationManager.FlatHeroesText.Count);
			olliOlli2.players[0] = new Color(37.0f * constantValue, 207.0f * constantValue, 223.0f * constantValue, 255.0f);
			olliOlli2.players[1] = new Color(0.0f * constantValue, 223.0f * constantValue, 81.0f * constantValue, 255.0f) * 0.5f;
			olliOlli2.players[2] = new Color(218.0f * constantValue, 32.0f * constantValue, 150.0f * constantValue, 255.0f) * 0.5f;
			olliOlli2.players[3] = new Color(253.0f * constantValue, 154.0f * constantValue, 7.0f * constantValue, 255.0f) * 0.5f;

			olliOlli2.background = new Color(80.0f * constantValue, 80.0f * constantValue, 100.0f * constantValue, 255.0f) * 0.5f;

			olliOlli2.special = new Color32(255, 216, 0, 255);
			olliOlli2.attack = new Color32(255, 0, 0, 255);
			olliOlli2.enemy = new Color32(255, 90, 62, 255);

			AddPalette(olliOlli2);


			Palette fcolors = new Palette("flatUIColors", LocalizationManager.FlatHeroesText.Count);
			fcolors.players[0] = new Color32(26, 188, 156, 255);
			fcolors.players[1] = new Color32(46, 204, 113, 255);
			fcolors.players[2] = new Color32(230, 126, 34, 255);
			fcolors.players[3] = new Color32(155, 89, 182, 255);

			fcolors.background = new Color32(44, 62, 80, 255);

			fcolors.special = new Color32(52, 152, 219, 255);
			fcolors.attack = new Color32(255, 0, 0, 255);
			fcolors.enemy = new Color32(255, 90, 62, 255);

			AddPalette(fcolors);


			Palette oceansFive = new Palette("oceansFive", LocalizationManager.FlatHeroesText.Count);

			oceansFive.players[0] = new Color32(0, 160, 176, 255);
			oceansFive.players[1] = new Color32(106, 74, 60, 255);
			oceansFive.players[2] = new Color32(235, 104, 65, 255);
			oceansFive.players[3] = new Color32(90, 183, 51, 255);

			oceansFive.background = new Color32(0, 0, 0, 255);

			oceansFive.special = new Color32(237, 201, 81, 255);
			oceansFive.attack = new Color32(204, 51, 63, 255);
			oceansFive.enemy = new Color32(255, 90, 62, 255);

			AddPalette(oceansFive);
		}
			

		/// <summary>
		/// Every palette enters the list here. Each of the eight main colours is passed through
		/// CopyWithAlpha(1.0f) before storing, which gives a 1.0 alpha argument to colours whose
		/// alpha the multiplications above changed. Background corner colours are left as they are.
		/// The palette is appended, so its index equals Count before the call.
		/// </summary>
		public void AddPalette(Palette palette) {
			palette.player1 = palette.player1.CopyWithAlpha(1.0f);
			palette.player2 = palette.player2.CopyWithAlpha(1.0f);
			palette.player3 = palette.player3.CopyWithAlpha(1.0f);
			palette.player4 = palette.player4.CopyWithAlpha(1.0f);
			palette.background = palette.background.CopyWithAlpha(1.0f);
			palette.special = palette.special.CopyWithAlpha(1.0f);
			palette.attack = palette.attack.CopyWithAlpha(1.0f);
			palette.enemy = palette.enemy.CopyWithAlpha(1.0f);
			m_palettesList.Add(palette);
		}

		/// <summary>
		/// The only path that changes the active palette. Asking for the current index returns at
		/// once, with no save, no OnUse and no event. Otherwise the indices shift, the choice may
		/// be saved, the old palette's OnFinishUse runs before the new one's OnUse, and
		/// onPaletteChange fires last. paletteIndex must be within 0..Count-1.
		/// </summary>
		public void LoadPalette(int paletteIndex) {
			if (m_currentPaletteIndex == paletteIndex) {
				return;
			}

			m_previousPaletteIndex = m_currentPaletteIndex;
			m_currentPaletteIndex = paletteIndex;
			m_currentPalette = m_palettesList[m_currentPaletteIndex];

			// Calls outside play mode, and palettes marked as not initial, never overwrite the
			// saved choice. This keeps what Awake restores in line with its couldBeInitialPalette
			// check.
			if (Application.isPlaying && m_currentPalette.couldBeInitialPalette) {
				PlayerPrefs.SetInt("palette", m_currentPaletteIndex);
				PlayerPrefs.Save();
			}

			// -1 only on the first load from Awake, when no palette was in use yet.
			if (m_previousPaletteIndex != -1) {
				m_palettesList[m_previousPaletteIndex].OnFinishUse(Camera.main);
			}
			m_currentPalette.OnUse(Camera.main);

			onPaletteChange.Dispatch();
		}

		/// <summary>
		/// Wraps forward without checking unlocks: with 31 palettes, index 30 gives (30 + 1) % 31 =
		/// 0.
		/// </summary>
		public Palette GetNextPalette() {
			int tempPaletteIndex = m_currentPaletteIndex;
			tempPaletteIndex += 1;
			tempPaletteIndex %= m_palettesList.Count;
			return m_palettesList[tempPaletteIndex];
		}

		/// <summary>
		/// Wraps backward without checking unlocks: index 0 gives Count - 1, which is 30 with the
		/// shipped list.
		/// </summary>
		public Palette GetPreviousPalette() {
			int tempPaletteIndex = m_currentPaletteIndex;
			tempPaletteIndex -= 1;
			if (tempPaletteIndex < 0) {
				tempPaletteIndex = m_palettesList.Count - 1;
			}

			return m_palettesList[tempPaletteIndex];
		}

		/// <summary>
		/// Returns the nearest unlocked neighbour as reported by UnlockableManager, without
		/// changing the active palette.
		/// </summary>
		public Palette GetNextAvailablePalette() {
			return m_palettesList[GetNextAvalaiblePaletteIndex()];
		}

		public Palette GetPreviousAvailablePalette() {
			return m_palettesList[GetPreviousAvalaiblePaletteIndex()];
		}

		/// <summary>
		/// Steps to the next unlocked palette and applies it through LoadPalette.
		/// </summary>
		public void LoadNextPalette() {
			LoadPalette(GetNextAvalaiblePaletteIndex());
		}

		public void LoadPreviusPalette() {
			LoadPalette(GetPreviousAvalaiblePaletteIndex());
		}

		/// <summary>
		/// Casts the enum to a list index, so it depends on PaletteName values matching the order
		/// in which LoadPalettes adds palettes.
		/// </summary>
		public Palette GetPalette(PaletteName paletteName) {
			return m_palettesList[(int)paletteName];
		}

		/// <summary>
		/// Linear search with ==. It returns the first matching position as a PaletteName, or
		/// PaletteName.Count when the palette is not in the list, so callers must check for Count
		/// before using the result as an index.
		/// </summary>
		public PaletteName GetPaletteName(Palette palette) {
			for (int i = 0; i < m_palettesList.Count; ++i) {
				if (m_palettesList[i] == palette) {
					return (PaletteName)i;
				}
			}

			return PaletteName.Count;
		}

		/// <summary>
		/// Walks backward from the current index, wrapping from 0 to Count - 1, until
		/// UnlockableManager reports an unlocked palette. The do-while steps at least once, so if
		/// only the current palette is unlocked the full cycle returns it again. At least one
		/// palette must be unlocked for the loop to end.
		/// </summary>
		private int GetPreviousAvalaiblePaletteIndex() {
			bool unlocked = false;
			int result = m_currentPaletteIndex;
			do {
				result--;
				if (result < 0) {
					result = m_palettesList.Count - 1;
				}

				unlocked = UnlockableManager.Get().IsPalletteUnlocked((PaletteName)result);
			}
			while (!unlocked);

			return result;
		}

		/// <summary>
		/// Forward counterpart. Example with 31 palettes: from index 29 with 30 locked, it tests
		/// 30, wraps to 0 and returns 0 if that one is unlocked.
		/// </summary>
		private int GetNextAvalaiblePaletteIndex() {
			bool unlocked = false;
			int result = m_currentPaletteIndex;
			do {
				result++;
				result %= m_palettesList.Count;
				unlocked = UnlockableManager.Get().IsPalletteUnlocked((PaletteName)result);
			}
			while (!unlocked);

			return result;
		}

		/// <summary>
		/// These getters read the palette at m_currentPaletteIndex through the static accessor, so
		/// they reflect a LoadPalette call immediately.
		/// </summary>
		public Color GetBackgroundColour() {
			return StyleManager.currentPalette.background;
		}

		public Color GetEnemyColour() {
			return StyleManager.currentPalette.enemy;
		}

		public Color GetSpecialColor() {
			return StyleManager.currentPalette.special;
		}

		public Color GetAttackColor(int playerIndex = -1) {
			return StyleManager.currentPalette.attack;
		}

		public float GetBackgroundInfoAlpha() {
			return m_backgroundInfoAlpha;
		}

		/// <summary>
		/// index is used directly as a position in the active palette's players.
		/// </summary>
		public Color GetPlayerColour(int index) {
			return currentPalette.players[index];
		}

		/// <summary>
		/// Swaps slots 1 and 2 and passes the others through: index 1 returns players[2], index 2
		/// returns players[1], and 0 and 3 return their own slots.
		/// </summary>
		public Color GetSideColor(int index) {
			int trueIndex = index;
			switch (index) {
				case 1: {
						trueIndex = 2;
						break;
					}
				case 2: {
						trueIndex = 1;
						break;
					}
			}

			return currentPalette.players[trueIndex];
		}

		/// <summary>
		/// Maps compass directions to player slots: North 0, South 1, East 2, West 3. Any other
		/// Direction value keeps the default 0.
		/// </summary>
		public Color GetDirectionColor(Direction dir) {
			int index = 0;
			switch (dir) {
				case Direction.North: {
						index = 0;
						break;
					}
				case Direction.East: {
						index = 2;
						break;
					}

				case Direction.South: {
						index = 1;
						break;
					}

				case Direction.West: {
						index = 3;
						break;
					}
			}
			return currentPalette.players[index];
		}

		/// <summary>
		/// Last globalRoundness value pushed to the meshes; Awake seeds it to differ from the
		/// default so that the first pass runs.
		/// </summary>
		float m_prevGlobalRoundness;

		/// <summary>
		/// Reapplies corner radii only when globalRoundness has changed and a scenario area exists.
		/// Without a scenario area m_prevGlobalRoundness stays as it was, so the pending update
		/// runs as soon as one appears. The blur size is copied on every frame regardless.
		/// </summary>
		void Update() {

			if (globalRoundness != m_prevGlobalRoundness && Game.Get().GetScenarioArea() != null) {
				m_prevGlobalRoundness = globalRoundness;

				foreach (var player in PlayerManager.main.allPlayers) {
					// Example: playerRoundness 0.05 and globalRoundness 0.5 give a radius of 0.025
					// on both contours of each player mesh.
					player.c_twoSidedMeshControl.roundedQuadrilateralContourA.cornerRadius = playerRoundness * globalRoundness;
					player.c_twoSidedMeshControl.roundedQuadrilateralContourB.cornerRadius = playerRoundness * globalRoundness;
	        
					// The spawn preview receives playerRoundness without the global multiplier.
					player.c_spawnPreview.quadrilateral.cornerRadius = playerRoundness;
				}

				foreach (var quad in playerQuadrilaterals) {
					quad.cornerRadius = playerRoundness * globalRoundness;
				}

				// Platforms use the private m_platformRoundness (0.03 by default) times the
				// multiplier, so 0.015 at a multiplier of 0.5.
				foreach (Platform platform in Game.Get().GetScenarioArea().c_scenarioPlatforms.GetPlatforms()) {
					platform.twoSidedMesh.roundedQuadrilateralContourA.cornerRadius = m_platformRoundness * globalRoundness;
					platform.twoSidedMesh.roundedQuadrilateralContourB.cornerRadius = m_platformRoundness * globalRoundness;
				}

				// Pow contours receive m_powRoundness without the multiplier.
				foreach (var quad in powQuadrilaterals) {
					quad.cornerRadius = m_powRoundness;
				}

				// Only the top left corner radius of scenario contours is changed.
				foreach (var quad in scenarioQuadrilaterals) {
					quad.cornerTopLeftRadius = m_scenarioRoundness * globalRoundness;
				}
			}

			// Runs every frame, so any change to currentDropShadowBlurSize, including one made by
			// DropShadowBrulInterpolation, reaches the camera effect on the next Update.
			m_dropShadowAndPerpetua.blurSize = currentDropShadowBlurSize;
		}

		private DropShadowAndPerpetua m_dropShadowAndPerpetua;

		/// <summary>
		/// Float animation for the drop shadow blur. Each step writes its value into
		/// StyleManager.currentDropShadowBlurSize, which Update then forwards to the camera effect.
		/// </summary>
		public class DropShadowBrulInterpolation : FloatInterpolation {
			public bool useCurrentValueAsStart;

			/// <summary>
			/// With this constructor the start value is read from the current blur size when the
			/// animation starts, not when it is constructed. A queued animation therefore continues
			/// from wherever an earlier one left the blur.
			/// </summary>
			public DropShadowBrulInterpolation(float end, float time, Ease style) : base(0.0f, end, time, style) {
				this.useCurrentValueAsStart = true;
			}

			public DropShadowBrulInterpolation(float start, float end, float time, Ease style) : base(start, end, time, style) {
				this.useCurrentValueAsStart = false;
			}

			protected override void OnStart() {
				if (useCurrentValueAsStart) {
					start = StyleManager.Get().currentDropShadowBlurSize;
				}
				base.OnStart();
			}

			/// <summary>
			/// base.Step runs first, so val holds this frame's interpolated value before it is
			/// written back.
			/// </summary>
			protected override ActionStatus Step() {
				ActionStatus actionStatus = base.Step();
				StyleManager.Get().currentDropShadowBlurSize = val;

				return actionStatus;
			}
		}

		/// <summary>
		/// Switches between two looks. Original disables the camera's DropShadowAndPerpetua and
		/// sets the global extrude factor to 0. NewStyle enables the effect and uses the active
		/// palette's extrudeFactor. It relies on extrudeFactorPropertyId, so it must run after
		/// SetShadersProperties, and it writes the style's name to TestSettings' screen text.
		/// </summary>
		void SetVisualStyle(Style style) {
			m_style = style;
			switch (style) {
				case Style.Original: {
						Camera.main.GetComponent<DropShadowAndPerpetua>().enabled = false;
						Shader.SetGlobalFloat(extrudeFactorPropertyId, 0.0f);
						TestSettings.Get().screenTextObject.text = "Original";
						break;
					}

				case Style.NewStyle: {
						Camera.main.GetComponent<DropShadowAndPerpetua>().enabled = true;
						Shader.SetGlobalFloat(extrudeFactorPropertyId, StyleManager.currentPalette.extrudeFactor);
						TestSettings.Get().screenTextObject.text = "New Style";
						break;
					}
			}
		}

		Style m_style = Style.Original;
		public static bool useComicSansWithoutControl = false;
	}
}

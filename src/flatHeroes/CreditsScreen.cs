/*
 * Builds and runs a scrolling credits overlay parented to the main camera. Init must run once
 * before OpenCredits: it creates a dimming quad, a menu panel and a scroller child that holds
 * every text and image line. It also records the show and hide action sequences, and each line's
 * vertical place comes from the running total of earlier spacings. OpenCredits freezes game time
 * and starts the show, whose scroll ends by calling CloseCredits; Update can call CloseCredits
 * early on player input. CloseCredits releases the time freeze and plays the hide sequence.
 */
using lemon;
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes
{
	public class CreditsScreen : LemonObject
	{
		/// <summary>
		/// Width handed to the panel's rhomboid shape; the panel's height argument is fixed at 10.
		/// </summary>
		private float m_menuWidth = 0.8f;
		private Quadrilateral m_menuBackground = null;
		private Quadrilateral m_dimBackground = null;
		private GameObject m_scroller = null;
		private List<CreditsLine> m_creditsLines = null;
		private float m_scrollSpeed = 0.06f;
		/// <summary>
		/// Running sum of every added line's spacing in local units. SetupTextMesh and
		/// SetupImageObject read it to place the next line, and Init reads it to set the scroll
		/// distance and duration.
		/// </summary>
		private float m_currentSpace = 0f;
		private RalneVioIcon m_ralneVioIcon = null;
		private EldeViaIcon m_eldeViaIcon = null;

		private Color backgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);
		/// <summary>
		/// Set by OpenCredits on every open; Update reads it to decide whether input may close the
		/// credits early.
		/// </summary>
		public bool m_canBeSkipped = true;

		public Rewired.Player rewiredPlayer;

		#region singleton
		private static CreditsScreen ms_instance = null;
		public static CreditsScreen Get()
		{
			return ms_instance;
		}
		#endregion

		/// <summary>
		/// Registers the singleton returned by Get, so the last instance to wake wins.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			ms_instance = this;
		}

		/// <summary>
		/// Must run before OpenCredits or UpdateColors, because both use the objects created here.
		/// Each SetupTextMesh call runs as an argument before its AddOption, so a line sits at 0.15
		/// minus the space of all earlier lines. Its own spacing then pushes the next line down.
		/// </summary>
		public void Init()
		{
			Camera mainCamera = CameraUtils.main;

			float width = mainCamera.pixelWidth;
			float height = mainCamera.pixelHeight;

			Shader shader = Shader.Find("Transparent/Diffuse");

			m_dimBackground = Quadrilateral.GenerateGameObject();
			m_dimBackground.name = "credits dim background";
			// A 100x100 quad just ahead of the camera covers the whole view so it can dim the game
			// behind the panel. Its alpha starts at 0 and is faded in by the show sequence.
			m_dimBackground.transform.localScale = new Vector3(100, 100, 1);
			m_dimBackground.transform.parent = mainCamera.transform;
			m_dimBackground.transform.localPosition = Vector3.forward * 1.5f;
			m_dimBackground.GetComponent<Renderer>().material.shader = shader;
			m_dimBackground.GetComponent<Renderer>().material.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0f);
			m_dimBackground.gameObject.SetActive(false);

			// The panel rests at endPos; extraHeight is the 5-unit offset it slides in from below
			// and out to above.
			Vector3 endPos = Vector3.forward * 1;
			Vector3 extraHeight = Vector3.up * 5f;

			m_menuBackground = Quadrilateral.GenerateGameObject();
			m_menuBackground.name = "credits menu background";
			m_menuBackground.SetShapeRhomboid(10, m_menuWidth, 0);
			m_menuBackground.transform.parent = mainCamera.transform;
			// Starts at zero scale and inactive; the show sequence activates it and scales it
			// open.
			m_menuBackground.transform.localScale = Vector3.zero;
			m_menuBackground.transform.localPosition = endPos + extraHeight;
			Renderer renderer = m_menuBackground.GetComponent<Renderer>();
			renderer.material.shader = shader;
			renderer.material.color = StyleManager.Get().GetBackgroundColour();
			m_menuBackground.gameObject.SetActive(false);

			m_scroller = new GameObject("credits scoller");
			// Every line is parented to this object, so moving it alone scrolls all the credits
			// inside the panel.
			m_scroller.transform.SetParentAndReset(m_menuBackground.transform);

			TextMesh textMeshPrefab = StyleManager.useComicSansWithoutControl ? GamePrefabs.Get().textMeshComicSans : GamePrefabs.Get().textMeshCorbetRegular;

			// Prepare all options into a gameObject
			m_creditsLines = new List<CreditsLine>();

			// Spacings are given in hundredths: 50 becomes 0.5 units of blank space above the
			// logo. The logo then lands at 0.15 - 0.5 = -0.35.
			AddOption(new CreditsLine(50f));

			AddOption(new CreditsImage(SetupImageObject(Resources.Load("credits/flatHeroesLogo") as Texture2D, 2.5f), 3f));

			AddOption(new CreditsLine(5));

			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, LocalizationManager.FlatHeroesText.By, 1.0f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "CalreMex", 2.0f), 4.5f));

			// Collects the delayed icon reveals so they are added to the show sequence as one
			// entry.
			ActionParallelList parallelList = new ActionParallelList();

			// Picks the order of the two icon lines at random on each Init. Whichever comes first
			// reveals its icon at 6 seconds and the second at 7.
			bool rogerFirst = Random.value > 0.5f;
			if (rogerFirst)
			{
				TextMesh textMesh = SetupTextMesh(textMeshPrefab, "  Marc Ferrer (@RalneVio)", 1.5f);
				AddOption(new CreditsRole(textMesh, 3.5f));
				m_ralneVioIcon = RalneVioIcon.GenerateGameObject();
				parallelList.AddWithDelay(m_ralneVioIcon.Show(), 6f);
				m_ralneVioIcon.transform.parent = textMesh.transform;
				// Offsets and scale are in the text mesh's local space, so the icon sits left of
				// the text at a size scaled to that text.
				m_ralneVioIcon.transform.localPosition = -Vector3.right * 78.7f;
				m_ralneVioIcon.transform.localScale = Vector3.one * 11.14f;

				TextMesh textMesh2 = SetupTextMesh(textMeshPrefab, "  Pau Serra (@EldeVia)", 1.5f);
				AddOption(new CreditsRole(textMesh2, 3.5f));
				m_eldeViaIcon = EldeViaIcon.GenerateGameObject(EldeViaIcon.Version.v1);
				parallelList.AddWithDelay(m_eldeViaIcon.Show(), 7f);
				m_eldeViaIcon.transform.parent = textMesh2.transform;
				m_eldeViaIcon.transform.localPosition = -Vector3.right * 78.7f;
				m_eldeViaIcon.transform.localScale = Vector3.one * 11.14f;
			}
			else
			{
				TextMesh textMesh = SetupTextMesh(textMeshPrefab, "  Pau Serra (@EldeVia)", 1.5f);
				AddOption(new CreditsRole(textMesh, 3.5f));
				m_eldeViaIcon = EldeViaIcon.GenerateGameObject(EldeViaIcon.Version.v1);
				parallelList.AddWithDelay(m_eldeViaIcon.Show(), 6f);
				m_eldeViaIcon.transform.parent = textMesh.transform;
				m_eldeViaIcon.transform.localPosition = -Vector3.right * 78.7f;
				m_eldeViaIcon.transform.localScale = Vector3.one * 11.14f;

				TextMesh textMesh2 = SetupTextMesh(textMeshPrefab, "  Marc Ferrer (@RalneVio)", 1.5f);
				AddOption(new CreditsRole(textMesh2, 3.5f));
				m_ralneVioIcon = RalneVioIcon.GenerateGameObject();
				parallelList.AddWithDelay(m_ralneVioIcon.Show(), 7f);
				m_ralneVioIcon.transform.parent = textMesh2.transform;
				m_ralneVioIcon.transform.localPosition = -Vector3.right * 78.7f;
				m_ralneVioIcon.transform.localScale = Vector3.one * 11.14f;
			}

			AddOption(new CreditsLine(5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, LocalizationManager.FlatHeroesText.MusicBy, 1.0f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Erik Lund (@erik_tunes)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Johan Berg", 1.5f), 3.5f));

			AddOption(new CreditsLine(5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, LocalizationManager.FlatHeroesText.PublishedBy, 1.0f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Mitetra", 2.0f), 3.5f));

			AddOption(new CreditsLine(5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "japanese publishing support", 1.0f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Zensalio Games", 2.0f), 3.5f));

			AddOption(new CreditsLine(5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, LocalizationManager.FlatHeroesText.SpecialThanks, 1.0f), 3.5f));

			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Hugo N (@hugo_n)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Clara Souza", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Ivan R (@ivan_r)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Jordi Puig (@jpuig)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Toni Mas (@tonimas)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Samir Haddad (@samir_h)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Minh (@minhdev)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Ludix (@Ludix)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "ESAT (@ESAT_Valencia)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Raul Medina", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Mark D (@markdav)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Peter Hale (@wobbly_crown)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "A MAZE. (@AMazeFest)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Dieter K (@DK0R4)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Owen Brady (@owenbrady)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Adrian Navarro (@AdNav)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Lupita (@lupita_pl)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Sergio Navarro (@SergioNav)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Hector Ruiz (@HectorRuiz_)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Lars (@larsplays)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Emil (@emilwhat)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Nova Pierce (@Nova_Pierce)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Sergio F (@sfirth)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "AnaitGames (@AnaitGames)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Liam K (@liamkn)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Pierre Lemaire (@pierrel)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Julien Marchand (@julien_marchand)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Diego P (@dpardo)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Bram Peeters (@BramPeeters)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Pau T (@QueenMira)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Marco V (@MarcoVex)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Juan Carlos R (@jcr_dev)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Rodrigo Pena", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Nia T", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Eleni Papas", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Anders Lindqvist (@AndersLindqvist)", 1.5f), 3.5f));
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "Pimpollo", 1.5f), 3.5f));
			// The last thanks line uses the player's name when GetNameToUse returns one, and a
			// fixed fallback text when it returns null.
			if (FHPlayerID.general.GetNameToUse() == null)
			{
				AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "& You", 1.5f), 3.5f));
			}
			else
			{
				AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, "& " + FHPlayerID.general.GetNameToUse(), 1.5f), 3.5f));
			}

			AddOption(new CreditsLine(30f));
			// Zero spacing, so this last line adds nothing to the scroll distance.
			AddOption(new CreditsRole(SetupTextMesh(textMeshPrefab, LocalizationManager.FlatHeroesText.ThankYouForPlaying, 2.0f), 0f));

			// Text and image renderers get order 90 and the panel 89, so the credits draw on top
			// of their background.
			foreach (var r in m_scroller.GetComponentsInChildren<Renderer>())
			{
				r.sortingOrder = 90;
			}
			renderer.sortingOrder = 89;

			// Show
			SetShowTimeMode(TimeMode.Real);

			m_show.Clear();

			PositionInterpolation positionInterpolation = new PositionInterpolation(m_menuBackground.transform, endPos - extraHeight, endPos, 2.0f, Ease.OutSin);
			positionInterpolation.useLocalValues = true;
			ScaleInterpolation scaleInterpolation = new ScaleInterpolation(m_menuBackground.transform, new Vector3(1, 0, 1), Vector3.one, 2.0f, Ease.OutSin);
			// The panel always grows from a flat (1,0,1) scale rather than from its current scale.
			scaleInterpolation.useCurrentValueAsStart = false;

			m_show.Add(new ActivateGameObject(m_menuBackground.gameObject, true));
			m_show.Add(positionInterpolation);
			m_show.Add(parallelList);
			m_show.Add(scaleInterpolation);

			// Fades the dim quad's alpha up to the background colour's 0.5 over 0.2 seconds.
			ColorAlphaMaterialInterpolation colorAlphaMaterialInterpolation = new ColorAlphaMaterialInterpolation(m_dimBackground.GetComponent<Renderer>().material, backgroundColor.a, 0.2f, Ease.InQuad);

			m_show.Add(new ActivateGameObject(m_dimBackground.gameObject, true));
			m_show.Add(colorAlphaMaterialInterpolation);

			ActionList scrollerActions = new ActionList();
			// Scroll speed is constant, so duration scales with content: a total of 3.0 units at
			// 0.06 units/s scrolls for 50 seconds. Only 95% of the total height is scrolled, so
			// the last line stays inside the panel. The credits then wait 5 seconds and close
			// themselves.
			float scrollTime = m_currentSpace / m_scrollSpeed;
			scrollerActions.Add(new PositionInterpolation(m_scroller.transform, Vector3.zero, Vector3.up * m_currentSpace * 0.95f, scrollTime, Ease.Linear));
			scrollerActions.Add(new WaitAction(5f));
			scrollerActions.Add(new DelegateAction(CloseCredits));

			m_show.AddWithDelay(scrollerActions, 0.3f);

			// Hide
			m_hide.Clear();

			PositionInterpolation positionInterpolation2 = new PositionInterpolation(m_menuBackground.transform, endPos + extraHeight, 0.3f, Ease.InSin);
			positionInterpolation2.useCurrentValueAsStart = true;
			positionInterpolation2.useLocalValues = true;
			ScaleInterpolation scaleInterpolation2 = new ScaleInterpolation(m_menuBackground.transform, Vector3.one, new Vector3(1, 0, 1), 0.3f, Ease.InSin);
			scaleInterpolation2.useCurrentValueAsStart = false;

			// The panel slides up and flattens, then the dim quad is switched off. The second list
			// fades the dim quad's alpha to zero and also switches it off.
			ActionList closeActionList = new ActionList();
			closeActionList.Add(positionInterpolation2);
			closeActionList.Add(scaleInterpolation2);
			closeActionList.Add(new ActivateGameObject(m_dimBackground.gameObject, false));

			m_hide.Add(closeActionList);

			ActionList closeActionList2 = new ActionList();
			closeActionList2.Add(new ColorAlphaMaterialInterpolation(m_dimBackground.GetComponent<Renderer>().material, 0, 0.5f, Ease.InQuad));
			closeActionList2.Add(new ActivateGameObject(m_dimBackground.gameObject, false));
			m_hide.Add(closeActionList2);
		}

		/// <summary>
		/// Runs each frame but does nothing in presentation mode or while the show sequence is
		/// inactive.
		/// </summary>
		private void Update()
		{
			if (Game.Get().isPresentation)
			{
				return;
			}
			if (m_show.isActive)
			{
				// Adds an upward camera offset on every frame while the credits are showing.
				CameraManager.Get().AddCameraOffset(Vector3.up * 10);
				List<PlayerStats> playerStats = PlayerManager.main.activePlayers;

				if (m_canBeSkipped)
				{
					// Any keyboard key, or input on any active player's controller in the last
					// frame, counts as a skip.
					bool anyPlayerClick = UnityEngine.Input.anyKeyDown;
					for (int i = 0; i < playerStats.Count; i++)
					{
						if (playerStats[i].c_playerController.gotInputLastFrame)
						{
							anyPlayerClick = true;
							break;
						}
					}
					if (anyPlayerClick)
					{
						CloseCredits();
					}
				}
			}
		}

		/// <summary>
		/// Base entry that only reserves vertical space; its SetColor does nothing, so spacer lines
		/// ignore colour updates.
		/// </summary>
		private class CreditsLine
		{
			public float spacing;

			public CreditsLine(float spacing)
			{
				// Converts hundredths to local units, e.g. 3.5 becomes 0.035.
				this.spacing = spacing * 0.01f;
			}

			virtual public void SetColor(Color color)
			{

			}
		}
		private class CreditsRole : CreditsLine
		{
			public TextMesh optionTextMesh;

			public CreditsRole(TextMesh textMesh, float spacing) : base(spacing)
			{
				optionTextMesh = textMesh;
			}

			override public void SetColor(Color color)
			{
				base.SetColor(color);
				optionTextMesh.color = color;
			}
		}
		private class CreditsImage : CreditsLine
		{
			public ImageObject3DQuad imageObject;

			public CreditsImage(ImageObject3DQuad imageObject, float spacing) : base(spacing)
			{
				this.imageObject = imageObject;
			}

			override public void SetColor(Color color)
			{
				base.SetColor(color);
				imageObject.color = color;
			}
		}

		/// <summary>
		/// Registering a line both keeps it for UpdateColors and advances the running space that
		/// places the next line.
		/// </summary>
		private void AddOption(CreditsLine creditsLine)
		{
			m_creditsLines.Add(creditsLine);
			m_currentSpace += creditsLine.spacing;
		}

		public void OpenCreditsSkippable()
		{
			OpenCredits(true);
		}

		/// <summary>
		/// Colours are refreshed on each open so the current style palette applies. The zero time
		/// multiplier is keyed by this object, and CloseCredits releases it with FinishMultiplier.
		/// </summary>
		public void OpenCredits(bool canBeSkipped)
		{
			m_canBeSkipped = canBeSkipped;
			UpdateColors();
			TimeManager.Get().MultiplyTime(this, 0);
			Show().Execute();
			MusicManager.Get().followTimeScale = false;
		}

		/// <summary>
		/// The lemonActive guard makes a second call a no-op, so a skip and the scroll's own
		/// closing call don't run the hide twice. Stopping m_show also cancels the pending scroll
		/// and its delayed CloseCredits.
		/// </summary>
		public void CloseCredits()
		{
			if (!lemonActive)
			{
				return;
			}
			TimeManager.Get().FinishMultiplier(this);
			m_show.Stop();
			Hide().Execute();
			MusicManager.Get().followTimeScale = true;
		}

		private void UpdateColors()
		{
			// The panel takes the style background colour moved 15% toward white.
			m_menuBackground.GetComponent<Renderer>().material.color = Color.Lerp(StyleManager.Get().GetBackgroundColour(), Color.white, 0.15f);
			Color textLineColor = StyleManager.Get().GetSpecialColor();
			for (int i = 0; i < m_creditsLines.Count; i++)
			{
				m_creditsLines[i].SetColor(textLineColor);
			}
		}

		/// <summary>
		/// Looks up the translated string and registers the mesh with the localization manager
		/// under the same text id.
		/// </summary>
		private TextMesh SetupTextMesh(TextMesh textMeshPrefab, LocalizationManager.FlatHeroesText textId, float scaleMultiplier)
		{
			LocalizationManager localizationManager = LocalizationManager.Get();
			TextMesh textMesh = SetupTextMesh(textMeshPrefab, localizationManager.GetTranslatedText(textId).stringText, scaleMultiplier);
			localizationManager.AddTranslatedTextMesh(textMesh, textId);
			return textMesh;
		}

		private TextMesh SetupTextMesh(TextMesh textMeshPrefab, string textString, float scaleMultiplier)
		{
			float textScale = 0.00175f;
			// Spawned at x = 1000, but the localPosition set after reparenting overrides that
			// spot.
			TextMesh textMesh = Instantiate(textMeshPrefab, Vector3.right * 1000f, Quaternion.identity) as TextMesh;
			textMesh.fontSize = 80;
			textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.text = textString;
			textMesh.transform.localScale = Vector3.one * textScale * scaleMultiplier;
			textMesh.transform.parent = m_scroller.transform;
			textMesh.transform.localPosition = new Vector3(0, 0.15f - m_currentSpace, -0.1f);
			return textMesh;
		}

		private ImageObject3DQuad SetupImageObject(Texture2D texture2d, float scaleMultiplier)
		{
			float imageScale = 0.02f;
			ImageObject3DQuad imageObject3DQuad = ImageObject3DQuad.GenerateObject(texture2d, true);
			// The width is divided by the height as floats, so the aspect ratio is kept. A 512x256
			// texture at multiplier 2.5 gets scale (2,1,1) * 0.02 * 2.5 = (0.1, 0.05, 0.05).
			imageObject3DQuad.transform.localScale = new Vector3((float)texture2d.width / texture2d.height, 1, 1) * imageScale * scaleMultiplier;
			imageObject3DQuad.transform.parent = m_scroller.transform;
			imageObject3DQuad.transform.localPosition = new Vector3(0, 0.15f - m_currentSpace, -0.1f);
			return imageObject3DQuad;
		}
	}
}

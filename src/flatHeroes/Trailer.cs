/*
 * Plays one of several scripted trailer sequences, chosen by TestSettings.initialState, by queuing
 * timed actions on this action list. The constructor spawns a shared gamepad icon, creates a fresh
 * static text registry, starts the music and queues a fixed wait before the chosen sequence. Some
 * branches queue a prebuilt action object. Others queue delegate actions that first construct a
 * trailer object and later call Execute on it. The static text helpers let sequences register
 * words by key, fetch them with GetText, and lay out a sentence word by word against a hidden
 * measuring text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace flatHeroes
{
	public partial class Trailer : lemon.ActionList
	{
		/// <summary>
		/// Delay in the units lemon.WaitAction takes, queued ahead of every sequence and between
		/// generating and executing the deferred ones.
		/// </summary>
		float waitBeforeStart = 52.5f;
		
		/// <summary>
		/// Static initializers create both objects once, when the Trailer type is first used, and
		/// every instance shares them.
		/// </summary>
		public static GameObject slowMoDummy = new GameObject();
		public static GameObject slowMoDummy2 = new GameObject();

		/// <summary>
		/// Static counter that starts at zero and is shared by every trailer.
		/// </summary>
		public static int suddenBossDeaths = 0;

		public Trailer ()
		{
			name = "trailer";
			// Resources.Load returns null when the prefab is missing, and Instantiate then throws,
			// so the constructor fails before any action is queued.
			GameObject gamePadIconPrefab = Resources.Load("gamepadIcon", typeof(GameObject)) as GameObject;
			gamePadIcon = GameObject.Instantiate(gamePadIconPrefab);
			// Parks the icon at x = 100, far to the right, until the credits sequence moves it
			// into place.
			gamePadIcon.transform.localPosition = new Vector3(100f, 0.2f, 0f);
			gamePadIcon.transform.localScale = new Vector3(3.3f, 3.3f, 1f);

			// Must run before any sequence below is constructed, because those constructors call
			// CreateText, which writes into this dictionary.
			m_textObjects = new Dictionary<string, TextObject>();
			Game.Get().SetMode(Game.Mode.Coop);

			MusicManager.Get().Play();
			MusicManager.Get().ActivateSongLayerSolo(SongLayer.Type.Intro0);

			// Each branch compares initialState with a different value. If none matches, nothing
			// is added and the list stays empty.
			if(TestSettings.Get().initialState == TestSettings.InitialState.Trailer) {
				// The credits action is built here, so its words are registered now, but its
				// layout and timeline are built only when its OnStart runs after the wait.
				ShowInitCreditsAction showInitCreditsAction = new ShowInitCreditsAction();
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(showInitCreditsAction);
				Add(new lemon.WaitAction(0.4f));
				Add(new IntroduceHerosScreen());
				Add(new IntroduceEnemiesScreen());
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerVersus) {
				VersusModesIntro versusModesIntro = new VersusModesIntro();
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(versusModesIntro);
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerMinimal) {
				MinimalTrailer minimalTrailer = new MinimalTrailer();
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(minimalTrailer);
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerMinimalVersus) {
				MinimalVersusTrailer minimalVersusTrailer = new MinimalVersusTrailer();
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(minimalVersusTrailer);
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.NeatTrailer) {
				NeatTrailer neatTrailer = new NeatTrailer();
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(neatTrailer);
			}


			// Construction is deferred: after 5 the trailer object is created, and only after the
			// further wait is it executed. The Execute delegate depends on the Generate delegate
			// having run first.
			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerBetterWithFriends) {

				Add(new lemon.WaitAction(5f));
				Add(new lemon.DelegateAction(GenerateFiendsTrailer));
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(new lemon.DelegateAction(ExecuteBetterWithFriendsTrailer));
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger) {  
				BiggerTrailer biggerTrailer = new BiggerTrailer();
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(biggerTrailer);
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerImpossibleIsNothing) {
				Add(new lemon.WaitAction(1.2f));
				Add(new lemon.DelegateAction(GenerateImpossibleIsNothingTrailer));
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(new lemon.DebugBreakAction());
				Add(new lemon.DelegateAction(ExecuteImpossibleIsNothingTrailer));
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerFeelLikeThis) {
				Add(new lemon.WaitAction(10.5f));
				Add(new lemon.DelegateAction(GenerateFeelThisTrailer));
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(new lemon.DelegateAction(ExecuteFeelThisTrailer));
			}

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerSwitchAnnouncement) {
				Add(new lemon.WaitAction(10.5f));
				Add(new lemon.DelegateAction(GenerateSwitchTrailer));
				Add(new lemon.WaitAction(waitBeforeStart));
				Add(new lemon.DelegateAction(ExecuteSwitchTrailer));
			}
		}

		/// <summary>
		/// Static and replaced by every Trailer constructor, so keys always refer to the most
		/// recently constructed trailer. It is null until the first construction, and CreateText or
		/// GetText before then throws.
		/// </summary>
		private static Dictionary<string, TextObject> m_textObjects;
		/// <summary>
		/// Hidden text that mirrors the sentence built so far. Its rendered width gives the x
		/// offset for the next word.
		/// </summary>
		public static TextObject dummySizeText = null;

		public FlatHeroesTitle titleLogo;
		/// <summary>
		/// Assigned in the constructor and read by ShowInitCreditsAction.OnStart, so a Trailer must
		/// exist before those credits start.
		/// </summary>
		public static GameObject gamePadIcon;

		private lemon.Action friendsTrailer;
		private lemon.Action impossibleIsNothingTrailer;
		private lemon.Action switchTrailer;
		private lemon.Action feelThisTrailer;

		/// <summary>
		/// Uses the displayed text as its own registry key. Dictionary.Add throws on a duplicate
		/// key, so each word can be created only once per registry.
		/// </summary>
		public static TextObject CreateText(string name, FontType font)
		{
			return CreateText(name, name, font);
		}

		/// <summary>
		/// The shown text is always name. The key only indexes the registry, as with "dummy_text"
		/// below, where the sentence is shown but stored under a fixed key. New text is opaque in
		/// the palette's special color, scaled 0.12 and placed at the origin.
		/// </summary>
		public static TextObject CreateText(string name, string key, FontType font)
		{
			TextObject textObject = TextObject.GenerateObject(font);
			textObject.name = name;
			textObject.text = name;
			textObject.textMesh.alignment = TextAlignment.Center;
			textObject.textMesh.anchor = TextAnchor.MiddleCenter;
			textObject.SetOpaqueColor(StyleManager.currentPalette.special);
			textObject.transform.localScale = Vector3.one * 0.12f;
			textObject.transform.position = Vector3.zero;
			m_textObjects.Add(key, textObject);

			return textObject;
		}

		/// <summary>
		/// Copies parent, anchor, font size and local scale, but not font, text or position.
		/// Assigning transform.parent keeps the world position.
		/// </summary>
		public static void CopyTextProperties(TextObject textReference, TextObject target)
		{
			target.transform.parent = textReference.transform.parent;
			target.textMesh.anchor = textReference.textMesh.anchor;
			target.textMesh.fontSize = textReference.textMesh.fontSize;
			target.transform.localScale = textReference.transform.localScale;
		}

		/// <summary>
		/// Starts a new measured sentence from textObject. The dummy is recreated only when the
		/// font differs, because CreateText fixes a text object's font. The old dummy is destroyed
		/// and its key removed first, so Add does not throw.
		/// </summary>
		protected static void SetStartSentence(TextObject textObject)
		{
			if(dummySizeText == null || textObject.font != dummySizeText.font) {
				if(dummySizeText != null) {
					GameObject.Destroy(dummySizeText.gameObject);
					m_textObjects.Remove("dummy_text");
				}
				dummySizeText = CreateText(textObject.text, "dummy_text", textObject.font);
			} else {
				dummySizeText.text = textObject.text;
			}

			CopyTextProperties(textObject, dummySizeText);
			// The trailing space makes the measured width include the gap before the next word.
			dummySizeText.text += " ";
			dummySizeText.transform.Copy(textObject.transform, true);
		}

		/// <summary>
		/// Needs SetStartSentence to have run first, or dummySizeText is null. The dummy's world
		/// width is converted to parent-local units: a width of 2.4 under a parent with lossy x
		/// scale 0.5 gives a local offset of 4.8 to the right of the dummy.
		/// </summary>
		protected static void CopyTextPropertiesAndSetPosition(TextObject textReference, TextObject target)
		{

			CopyTextProperties(textReference, target);
			float width = dummySizeText.GetComponent<Renderer>().bounds.size.x;
			float scaleX = (dummySizeText.transform.parent != null)? dummySizeText.transform.parent.lossyScale.x : 1f;
			float width2 = width / scaleX;
			target.transform.localPosition = dummySizeText.transform.localPosition + new Vector3(width2, 0f, 0f);
			// Extends the measured sentence, so the next call places its word after this one.
			dummySizeText.text += target.text + " ";
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for a key that was never created or was removed.
		/// </summary>
		public static TextObject GetText(string name)
		{
			return m_textObjects[name];
		}

		/// <summary>
		/// Each Generate method fills the field that the matching Execute method later uses. The
		/// queued delegate actions keep that order, with a wait between them.
		/// </summary>
		private void GenerateFiendsTrailer()
		{
			friendsTrailer = new BetterWithFriendsTrailer();
		}

		private void GenerateImpossibleIsNothingTrailer()
		{
			impossibleIsNothingTrailer = new ImpossibleIsNothingTrailer();
		}

		private void GenerateFeelThisTrailer()
		{
			feelThisTrailer = new FeelLikeThisTrailer();
		}

		private void GenerateSwitchTrailer()
		{
			switchTrailer = new TrailerSwitchAnnouncement();
		}

		/// <summary>
		/// Throws on a null field if run before GenerateFiendsTrailer. Each Execute method below
		/// has the same dependency on its Generate method.
		/// </summary>
		private void ExecuteBetterWithFriendsTrailer()
		{
			friendsTrailer.Execute();
		}

		private void ExecuteImpossibleIsNothingTrailer()
		{
			impossibleIsNothingTrailer.Execute();
		}

		private void ExecuteFeelThisTrailer()
		{
			feelThisTrailer.Execute();
		}

		private void ExecuteSwitchTrailer()
		{
			switchTrailer.Execute();
		}

		/// <summary>
		/// Credits sequence. The constructor registers each word as its own text object. OnStart
		/// positions everything and queues one parallel timeline. OnFinish destroys the icons and
		/// name meshes.
		/// </summary>
		class ShowInitCreditsAction : lemon.ActionList
		{
			private TextMesh m_textPrefab;
			private TextMesh m_thisGuysText;
			private TextMesh m_presentsText;
			private TextMesh[] m_awesomeGuys;
			private RalneVioIcon m_ralneVioIcon;
			private EldeViaIcon m_eldeViaIcon;
			/// <summary>
			/// Groups the first line, the two icons and the name texts so the first step can slide
			/// them together.
			/// </summary>
			private GameObject m_guysParent;

			public ShowInitCreditsAction()
			{
				m_textPrefab = Resources.Load("simple3DTextLight", typeof(TextMesh)) as TextMesh;
				m_guysParent = new GameObject();
				// Keyed by its own text, so OnStart retrieves this same object with GetText.
				TextObject flatCubes = CreateText("Flat-Cubes", FontType.CorbertRegular);
				flatCubes.transform.position = new Vector3(0f, -3.2f, 0f);
				flatCubes.transform.localScale = Vector3.one * 0.08f;
				flatCubes.GenerateFadeMovementShow(0.2f, 0.2f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.left * 0.5f, Vector3.right);

				// One object per word so each can fade and move on its own. Constructing this
				// action twice against one registry throws on the duplicate keys.
				CreateText("These", FontType.CorbertRegular);
				CreateText("awesome", FontType.CorbertRegular);
				CreateText("guys", FontType.CorbertRegular);
				CreateText("have", FontType.CorbertRegular);
				CreateText("created", FontType.CorbertRegular);
				CreateText("a", FontType.CorbertRegular);
				CreateText("Game", FontType.CorbertRegular);
				CreateText("with", FontType.CorbertRegular);
			}

			protected override void OnStart()
			{
				Color specialColor = StyleManager.Get().GetSpecialColor();
				// Same RGB with zero alpha, so the color interpolations below change only opacity.
				Color transparentSpecialColor = new Color(specialColor.r, specialColor.g, specialColor.b, 0f);

				// Screen fraction for the icon x positions, mirrored as 1 - 0.36 = 0.64 for the
				// second icon.
				float guysScale = 0.36f; 
				float ySmall = 0.62f;
				float scaleSmall = 0.35f;
				Vector3 oneVerticalDisplacement = Vector3.down * 0.32f;
				Vector3 lineDisplacement = new Vector3(0f, -0.08f, 0f);
				Vector3 lineSpace = new Vector3(0f, 2f, 0f);
				Vector3 farAway = Vector3.one * 1000f;
				float guysTimeShow = 0.5f;
				lemon.Ease ease = lemon.Ease.OutCubic;


				// Spawned at (1000, 1000, 1000) and fully transparent, so nothing shows until it
				// is moved or tinted.
				m_thisGuysText = GameObject.Instantiate<TextMesh>(m_textPrefab, farAway, Quaternion.identity);
				m_thisGuysText.text = "These guys:";
				m_thisGuysText.color = transparentSpecialColor;
				m_thisGuysText.transform.localScale = Vector3.one * 0.03f;
				m_thisGuysText.transform.parent = m_guysParent.transform;

				//First line
				Vector3 wordsDisplacement = new Vector3(0.6f, 0f, 0f);
				Vector3 movementOffset = Vector3.up * 0.2f;
				float moveTime = 0.4f;
				TextObject theseText = GetText("These");
				// Left anchor makes x = -3.373 the left edge of the first word.
				theseText.textMesh.anchor = TextAnchor.MiddleLeft;
				theseText.transform.position = new Vector3(-3.373f, 2.886f, 0f);
				theseText.transform.localScale = Vector3.one * 0.08f;
				theseText.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				// Parenting after positioning keeps the world positions set above.
				theseText.transform.parent = m_guysParent.transform;

				TextObject awesome = GetText("awesome");
				awesome.transform.position = new Vector3(0.232f, 2.886f, 0f);
				awesome.transform.localScale = Vector3.one * 0.08f;
				awesome.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				awesome.transform.parent = m_guysParent.transform;

				TextObject guys = GetText("guys");
				guys.transform.position = new Vector3(2.633f, 2.886f, 0f);
				guys.transform.localScale = Vector3.one * 0.08f;
				guys.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				guys.transform.parent = m_guysParent.transform;

				//Second line
				Transform secondLineParent = new GameObject().transform;

				wordsDisplacement = new Vector3(0.6f, 0f, 0f);
				movementOffset = Vector3.up * 0.2f;
				moveTime = 0.4f;
				TextObject have = GetText("have");
				have.transform.position = new Vector3(-3.29f, -1.71f, 0f) + wordsDisplacement;
				have.transform.localScale = Vector3.one * 0.08f;
				have.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				have.transform.parent = secondLineParent;

				TextObject created = GetText("created");
				created.transform.position = new Vector3(-1.14f, -1.71f, 0f) + wordsDisplacement;
				created.transform.localScale = Vector3.one * 0.08f;
				created.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				created.transform.parent = secondLineParent;

				TextObject aWord = GetText("a");
				aWord.transform.position = new Vector3(0.54f, -1.71f, 0f) + wordsDisplacement;
				aWord.transform.localScale = Vector3.one * 0.08f;
				aWord.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				aWord.transform.parent = secondLineParent;

				TextObject game = GetText("Game");
				game.transform.position = new Vector3(1.87f, -1.71f, 0f) + wordsDisplacement;
				game.transform.localScale = Vector3.one * 0.08f;
				// This word alone uses a 0.3 fade, the Explosion ease and a rightward offset.
				game.GenerateFadeMovementShow(0.3f, moveTime, lemon.Ease.Explosion, lemon.Ease.InCubic, Vector3.right * 0.4f, movementOffset);
				game.transform.parent = secondLineParent;


				//Third line
				TextObject with = GetText("with");
				with.transform.position = new Vector3(0f, -0.76f, 0f);
				with.transform.localScale = Vector3.one * 0.08f;
				with.GenerateFadeMovementShow(0.2f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, movementOffset);
				with.textMesh.alignment = TextAlignment.Center;
				with.textMesh.anchor = TextAnchor.MiddleCenter;

				TextObject flatCubes = GetText("Flat-Cubes");
				flatCubes.transform.position = new Vector3(0f, -3.2f, 0f);
				flatCubes.transform.localScale = Vector3.one * 0.08f;
				flatCubes.GenerateFadeMovementShow(0.3f, moveTime, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.left * 0.4f, movementOffset);

				//Autores
				m_awesomeGuys = new TextMesh[2];
				m_awesomeGuys[0] = GameObject.Instantiate<TextMesh>(m_textPrefab, farAway, Quaternion.identity);
				m_awesomeGuys[0].text = "@RalneVio";
				m_awesomeGuys[0].color = transparentSpecialColor;
				m_awesomeGuys[0].transform.localScale = Vector3.one * 0.02f;
				m_awesomeGuys[0].transform.parent = m_guysParent.transform;

				m_awesomeGuys[1] = GameObject.Instantiate<TextMesh>(m_textPrefab, farAway, Quaternion.identity);
				m_awesomeGuys[1].text = "@EldeVia";
				m_awesomeGuys[1].color = transparentSpecialColor;
				m_awesomeGuys[1].transform.localScale = Vector3.one * 0.02f;
				m_awesomeGuys[1].transform.parent = m_guysParent.transform;

				//Icons
				m_ralneVioIcon = RalneVioIcon.GenerateGameObject();
				// Screen point to world at depth 4.5. On a 1920x1080 screen this gives pixel
				// (691.2, 669.6), and the second icon (1228.8, 669.6).
				m_ralneVioIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * guysScale, Screen.height * ySmall, 4.5f));
				m_ralneVioIcon.transform.localScale = Vector3.one * scaleSmall * 1.24f;
				m_ralneVioIcon.transform.parent = m_guysParent.transform;
				
				m_eldeViaIcon = EldeViaIcon.GenerateGameObject(EldeViaIcon.Version.v1);
				m_eldeViaIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - Screen.width * guysScale, Screen.height * ySmall, 4.5f));
				m_eldeViaIcon.transform.localScale = Vector3.one * scaleSmall;
				m_eldeViaIcon.transform.parent = m_guysParent.transform;

				gamePadIcon.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
				
				//Animation

				Vector3 roarIconTargetPosition = m_ralneVioIcon.transform.position + lineDisplacement + oneVerticalDisplacement;
				Vector3 lemonIconTargetPosition = m_eldeViaIcon.transform.position + lineDisplacement + oneVerticalDisplacement;

				Vector3 roarIconPosition = m_ralneVioIcon.transform.position + oneVerticalDisplacement;
				Vector3 inspectorIconPosition = m_eldeViaIcon.transform.position + oneVerticalDisplacement;

				// Midpoint between the two name end points, raised 0.95.
				Vector3 inspectorNamePos = (roarIconPosition + inspectorIconPosition)*0.5f;
				inspectorNamePos += Vector3.up * 0.95f;

				lemon.PositionInterpolation[] nameMovements = new lemon.PositionInterpolation[2];

				nameMovements[0] = new lemon.PositionInterpolation(m_awesomeGuys[0].transform,roarIconTargetPosition, roarIconPosition, guysTimeShow, ease);
				nameMovements[1] = new lemon.PositionInterpolation(m_awesomeGuys[1].transform,lemonIconTargetPosition, inspectorIconPosition, guysTimeShow, ease);

				// Used as a distance: 11.5 units horizontally in the first step.
				float delay = 11.5f; 

				float allowTimeHigher = 0.6f;
				float allowTimeCurveUpMore = 0.5f;
				Vector3 oneVerticalMoreUp = Vector3.up * 0.4f;

				// The grouped credits move between zero and 11.5 left, while the gamepad moves
				// between 11.5 right and centre, both raised 0.4, over 0.4.
				lemon.ActionParallelList firstStepCreditsEntrance = new lemon.ActionParallelList();
				firstStepCreditsEntrance.Add(new lemon.PositionInterpolation(m_guysParent.transform, Vector3.zero, Vector3.left * delay, moveTime, lemon.Ease.InCubic));
				firstStepCreditsEntrance.Add(new lemon.PositionInterpolation(gamePadIcon.transform, Vector3.right * delay + oneVerticalMoreUp, Vector3.zero + oneVerticalMoreUp, moveTime, lemon.Ease.InCubic));

				// Gamepad goes from 0.4 up to 0.4 + (1.6 - 0.2) = 1.8 up. The second line rises
				// 1.6, starting 0.1 later.
				allowTimeHigher = 1.6f;
				moveTime = 0.4f;
				lemon.ActionParallelList secondStepCreditsEntrance = new lemon.ActionParallelList();
				secondStepCreditsEntrance.Add(new lemon.PositionInterpolation(gamePadIcon.transform, oneVerticalMoreUp, oneVerticalMoreUp + Vector3.up*(allowTimeHigher - 0.2f), moveTime, lemon.Ease.OutSin));
				secondStepCreditsEntrance.AddWithDelay(new lemon.PositionInterpolation(secondLineParent, Vector3.zero, Vector3.up*allowTimeHigher, moveTime, lemon.Ease.OutSin), 0.1f);
				moveTime = 0.3f;
				// Over 0.3, the gamepad goes from 2.0 up to 2.5 up, and the second line and "with"
				// are staggered by 0.1 and 0.2. Start and end points use positions read now, while
				// OnStart builds the list, not when the step runs.
				lemon.ActionParallelList thirdStepCreditsEntrance = new lemon.ActionParallelList();
				thirdStepCreditsEntrance.Add(new lemon.PositionInterpolation(gamePadIcon.transform, oneVerticalMoreUp + Vector3.up*allowTimeHigher, oneVerticalMoreUp + Vector3.up*(allowTimeHigher + allowTimeCurveUpMore), moveTime, lemon.Ease.OutSin));
				thirdStepCreditsEntrance.AddWithDelay(new lemon.PositionInterpolation(secondLineParent, secondLineParent.position + Vector3.up*allowTimeHigher, secondLineParent.position + Vector3.up*(allowTimeHigher + allowTimeCurveUpMore), moveTime, lemon.Ease.OutSin), 0.1f);
				thirdStepCreditsEntrance.AddWithDelay(new lemon.PositionInterpolation(with.transform, with.transform.position + Vector3.up*allowTimeHigher, with.transform.position + Vector3.up*(allowTimeHigher + allowTimeCurveUpMore), moveTime, lemon.Ease.OutSin), 0.2f);

				lemon.ActionParallelList showParallelCredits = new lemon.ActionParallelList();

				// Delays accumulate, so each entry starts relative to the timeline start. The
				// first word starts at once, and later entries start at 0.10, 0.16, 0.34, 0.74,
				// 1.04, 1.44, 1.84, 1.99, 2.14, 2.54, 3.14, 3.34, 3.94 and 5.14.
				float delayTime = 0.04f;
				showParallelCredits.Add(theseText.Show());

				delayTime += 0.06f;
				showParallelCredits.AddWithDelay(awesome.Show(), delayTime);
				
				delayTime += 0.06f;
				showParallelCredits.AddWithDelay(guys.Show(), delayTime);
				
				delayTime += 0.18f;
				showParallelCredits.Add(new lemon.DelayedAction(m_ralneVioIcon.Show(), delayTime));
				
				delayTime += 0.4f;
				showParallelCredits.Add(new lemon.DelayedAction(nameMovements[0], delayTime));
				showParallelCredits.Add(new lemon.DelayedAction(new lemon.TextMeshColorInterpolation(m_awesomeGuys[0], transparentSpecialColor, specialColor, guysTimeShow, ease), delayTime));
				
				delayTime += 0.3f;
				showParallelCredits.Add(new lemon.DelayedAction(m_eldeViaIcon.Show(), delayTime));
				
				delayTime += 0.4f;
				showParallelCredits.Add(new lemon.DelayedAction(nameMovements[1], delayTime));
				showParallelCredits.Add(new lemon.DelayedAction(new lemon.TextMeshColorInterpolation(m_awesomeGuys[1], transparentSpecialColor, specialColor, guysTimeShow, ease), delayTime));

				delayTime += 0.4f;
				showParallelCredits.Add(new lemon.DelayedAction(have.Show(), delayTime));
				
				delayTime += 0.15f;
				showParallelCredits.Add(new lemon.DelayedAction(created.Show(), delayTime));

				delayTime += 0.15f;
				showParallelCredits.Add(new lemon.DelayedAction(aWord.Show(), delayTime));

				delayTime += 0.4f;
				showParallelCredits.Add(new lemon.DelayedAction(game.Show(), delayTime));

				// Starts together with the last second-line word, at 2.54.
				showParallelCredits.AddWithDelay(firstStepCreditsEntrance, delayTime);

				delayTime += 0.6f;
				showParallelCredits.AddWithDelay(secondStepCreditsEntrance, delayTime);

				delayTime += 0.2f;
				showParallelCredits.AddWithDelay(with.Show(), delayTime);

				delayTime += 0.6f;
				showParallelCredits.AddWithDelay(new PresentPlayersAction(), delayTime);
				
				delayTime += 1.2f;
				showParallelCredits.AddWithDelay(flatCubes.Show(), delayTime);

				delayTime += 0.8f;


				Add(showParallelCredits);

				lemon.Ease moveEase = lemon.Ease.InQuad;

				lemon.ActionParallelList showParallelCredits2 = new lemon.ActionParallelList();
				showParallelCredits2.Add(new lemon.DelayedAction(new lemon.PositionInterpolation(m_thisGuysText.transform, inspectorNamePos, inspectorNamePos + lineSpace, 0.5f, moveEase), 0f));
				showParallelCredits2.Add(new lemon.DelayedAction(new lemon.PositionInterpolation(m_ralneVioIcon.transform, m_ralneVioIcon.transform.position, m_ralneVioIcon.transform.position + lineSpace, 0.5f, moveEase), 0.03f));
				showParallelCredits2.Add(new lemon.DelayedAction(new lemon.PositionInterpolation(m_eldeViaIcon.transform, m_eldeViaIcon.transform.position, m_eldeViaIcon.transform.position + lineSpace, 0.5f, moveEase), 0.03f));
				showParallelCredits2.Add(new lemon.DelayedAction(new lemon.PositionInterpolation(m_awesomeGuys[0].transform, roarIconPosition, roarIconPosition + lineSpace, 0.5f, moveEase), 0.08f));
				showParallelCredits2.Add(new lemon.DelayedAction(new lemon.PositionInterpolation(m_awesomeGuys[1].transform, inspectorIconPosition, inspectorIconPosition + lineSpace, 0.5f, moveEase), 0.08f));

				base.OnStart();
			}
			
			/// <summary>
			/// Runs the base finish first, then destroys the two icons and both name meshes.
			/// </summary>
			protected override void OnFinish()
			{
				base.OnFinish();
				GameObject.Destroy(m_ralneVioIcon.gameObject);
				GameObject.Destroy(m_eldeViaIcon.gameObject);

				foreach(TextMesh n in m_awesomeGuys)
				{
					GameObject.Destroy(n.gameObject);
				}
			}
		}

		partial class IntroduceHerosScreen : lemon.ActionParallelList
		{
			private int m_preloadedDataIndex;
			
			private PickUp pickUp;
			
			/// <summary>
			/// The field initializer sets 0.3 on every construction, before any constructor body
			/// runs.
			/// </summary>
			private float pickupAppear = 0.3f;
		}
	}
}

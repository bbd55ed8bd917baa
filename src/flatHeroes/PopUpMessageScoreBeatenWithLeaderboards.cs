/*
 * Shows the end-of-run pop-up for a beaten survival score in one of two layouts: a highlight view
 * with a tweet prompt and an animated screenshot, or a board of up to twelve ranked leaderboard
 * rows. SetHighScore fills in the message and decides whether tweeting is offered, InitStuff
 * rebuilds the button reveal list, and OnActive lays the panel out for the current ShowMode before
 * running the show, wait and hide actions. The nested WaitAnswerAndTweet action polls input every
 * frame and drives the Twitter PIN flow, daily-run retry costs, the switch to the leaderboard
 * layout and the exit to the menu. UpdateScores fetches the top and around-user Steam scores and
 * passes them to the SetLeaderboard methods. Those methods write the rows and then either reveal
 * them at once or set m_areEntriesReady for the reveal sequence built in InitButtons.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace flatHeroes
{
	/// <summary>
	/// Every widget and action list is built once, in InitButtons and Init, and reused each time
	/// the pop-up is shown; SetHighScore or ShowFromPause refills the same instance. Init sets the
	/// targets of m_moveScreenshot and m_scaleScreenshot, so the interpolations created in
	/// InitButtons must already exist when Init's own body runs.
	/// </summary>
	public class PopUpMessageScoreBeatenWithLeaderboards : PopUpMessageText
	{
		/// <summary>
		/// When false, SetHighScore forces m_canTweet off and SetGlobalRankNotLogguedIn leaves the
		/// tweet hint out of the rotating rank preview.
		/// </summary>
		private bool m_allowTweeting = true;

		/// <summary>
		/// The layout the caller asks for; GetShowMode replaces it with Leaderboards when the
		/// pop-up is opened from pause within two seconds of a new high score.
		/// </summary>
		public ShowMode showMode;
		
		private TextObject m_pinText;
		/// <summary>
		/// Local offset of the PIN text, which is parented to the accept button, so it is measured
		/// in the button's scaled space: at the 0.025 button scale, -8 lands about 0.2 units left
		/// of the button.
		/// </summary>
		private Vector3 m_PINPos = new Vector3 (-8.0f, 0.0f, 0.0f);
		private Vector3 m_scoreCodePos = new Vector3 (-0.6f, -0.32f, -0.01f);
		/// <summary>
		/// Screenshot placement: the highlight layout shows it at m_finalImagePos with size 0.25,
		/// and m_transformHighScores moves it to the leaderboard position with size 0.12. Both
		/// values are corrected for aspect ratio where they are used.
		/// </summary>
		private Vector3 m_finalImagePos = new Vector3 (0.28f, 0.06f, 0.0f);
		private Vector3 m_finalImagePosLeaderboard = new Vector3 (-0.115f, -0.4f, -0.01f);
		private float m_finalImageSize = 0.25f;
		private float m_finalImageSizeLeaderboard = 0.12f;

		/// <summary>
		/// Title position in the highlight layout, applied by SetHighScore; for Arabic the title is
		/// moved 0.642 further right and anchored on its right edge.
		/// </summary>
		private Vector3 m_titlePosToTweet = new Vector3 (-0.55f, 0.0825f, -0.01f);
		private Vector3 m_defaultTitlePos;
		/// <summary>
		/// InitStuff and OnActive use m_textPosToTweet when tweeting is possible or the highlight
		/// layout is shown. m_defaultTextPos is captured in Init before anything moves the text,
		/// and InitStuff restores it when tweeting is off.
		/// </summary>
		private Vector3 m_textPosToTweet = new Vector3 (-0.18f, -0.0055f, -0.01f);
		private Vector3 m_defaultTextPos;

		/// <summary>
		/// Tweeting is offered only when the score is strictly above 25, or strictly above 3000 on
		/// a streamer level (see SetHighScore); a score of exactly 25 does not qualify.
		/// </summary>
		private float m_minScoreToTweet = 25.0f;
		private float m_minScoreToTweetOnStreamer = 3000.0f;

		/// <summary>
		/// Animated replay of the last highlighted frames; SetHighScore gives it the frame array
		/// copied into m_lastCopiedGif.
		/// </summary>
		private ImageObjectGUI m_screenshot;

		/// <summary>
		/// Creates a bare GameObject, attaches the pop-up and runs Init, so the caller receives a
		/// fully built message with all its widgets and actions in place.
		/// </summary>
		public static PopUpMessageScoreBeatenWithLeaderboards GenerateGameObject ()
		{
			GameObject go = new GameObject ();
			PopUpMessageScoreBeatenWithLeaderboards message = go.AddComponent<PopUpMessageScoreBeatenWithLeaderboards> ();
			message.Init ();
			return message;
		}

        /// <summary>
        /// Builds the five buttons, the leaderboard rows, the separators, the extra message panels
        /// and every action list the pop-up reuses. Button positions derive from xSeparation =
        /// aspect / 3.3, which is about 0.539 at 16:9. Every list runs in real time, so it keeps
        /// animating while game time is paused. Widgets start inactive; the show lists activate
        /// them and the hide lists end by deactivating them.
        /// </summary>
        protected override void InitButtons()
        {
			float xSeparation = CameraUtils.main.aspect / 3.3f;

			Vector3 noTweetDenyButtonPos = new Vector3 (xSeparation - 0.18f, -0.11f, -0.01f);
			Vector3 noTweetMenuButtonPos = new Vector3 (xSeparation, -0.11f, -0.01f);

			// Accept is the tweet button. It needs a 0.6 s hold so that a tap cannot start the
			// Twitter flow, and it is registered with the interface and palette managers like the
			// other buttons.
			acceptButton = ButtonIcon.Get (GamePad.Xbox360Button.A, "__", "Select");
			acceptButton.SetSideText (LocalizationManager.Get ().GetTranslatedText (LocalizationManager.FlatHeroesText.Tweet).stringText, Horizontal.Left);
			LocalizationManager.Get().AddTranslatedTextMesh (acceptButton.GetSideText (), LocalizationManager.FlatHeroesText.Tweet);
			acceptButton.transform.parent = transform;
			acceptButton.transform.localScale = Vector3.one * 0.025f;
			acceptButton.transform.localPosition = new Vector3 (xSeparation - 0.68f, -0.11f, -0.01f);
			acceptButton.mode = ButtonIcon.Mode.Hold;
			acceptButton.holdTime = 0.6f;
			acceptButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			acceptButton.SetTimeMode (TimeMode.Real);
			acceptButton.gameObject.SetActive (false);
			acceptButton.SetRenderingOrder (4);
			acceptButton.SetTimeMode (TimeMode.Real);
			InterfaceManager.Get().RegisterButton (acceptButton);
			ChangeColorPaletteAction.Get ().AddButton (acceptButton);
			
			// Deny is the retry ("ChallengeAgain") button. WaitAnswerAndTweet.OnStart replaces its
			// 0.6 s hold time on daily runs, and SetQuickRetry shortens it to 0.2 s.
			denyButton = ButtonIcon.Get (GamePad.Xbox360Button.X, "R", "Retry");
			denyButton.SetSideText (LocalizationManager.Get ().GetTranslatedText (LocalizationManager.FlatHeroesText.ChallengeAgain).stringText, Horizontal.Left);
			LocalizationManager.Get().AddTranslatedTextMesh (denyButton.GetSideText (), LocalizationManager.FlatHeroesText.ChallengeAgain);
			denyButton.transform.parent = transform;
			denyButton.transform.localScale = Vector3.one * 0.025f;
			denyButton.transform.localPosition = noTweetMenuButtonPos;
			denyButton.mode = ButtonIcon.Mode.Hold;
			denyButton.holdTime = 0.6f;
			denyButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			denyButton.SetTimeMode (TimeMode.Real);
			denyButton.gameObject.SetActive (false);
			denyButton.SetRenderingOrder (4);
			InterfaceManager.Get().RegisterButton (denyButton);
			ChangeColorPaletteAction.Get ().AddButton (denyButton);
			
			// The leaderboard button needs only a 0.25 s hold; Step switches to the leaderboard
			// layout once its held percentage reaches 1.
			leaderboardButton = ButtonIcon.Get (GamePad.Xbox360Button.B, "B", "ShowLeaderboards");
			leaderboardButton.SetSideText (LocalizationManager.Get ().GetTranslatedText (LocalizationManager.FlatHeroesText.Leaderboards).stringText, Horizontal.Left);
			LocalizationManager.Get().AddTranslatedTextMesh (leaderboardButton.GetSideText (), LocalizationManager.FlatHeroesText.Leaderboards);
			leaderboardButton.transform.parent = transform;
			leaderboardButton.transform.localScale = Vector3.one * 0.025f;
			leaderboardButton.transform.localPosition = new Vector3 (xSeparation - 0.28f, -0.11f, -0.01f);
			leaderboardButton.mode = ButtonIcon.Mode.Hold;
			leaderboardButton.SetTimeMode (TimeMode.Real);
			leaderboardButton.holdTime = 0.25f;
			leaderboardButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			leaderboardButton.gameObject.SetActive (false);
			leaderboardButton.SetRenderingOrder (4);
			InterfaceManager.Get().RegisterButton (leaderboardButton);
			ChangeColorPaletteAction.Get ().AddButton (leaderboardButton);
			
			// The zoom button has no side text. Init reveals it only in the survival demo build,
			// where it takes the place of the menu button.
			seeScreenShotButton = ButtonIcon.Get (GamePad.Xbox360Button.Y, "+", "ZoomImage");
			seeScreenShotButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			seeScreenShotButton.transform.parent = transform;
			seeScreenShotButton.mode = ButtonIcon.Mode.Hold;
			seeScreenShotButton.SetTimeMode (TimeMode.Real);
			seeScreenShotButton.holdTime = 0.6f;
			seeScreenShotButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			seeScreenShotButton.gameObject.SetActive (false);
			seeScreenShotButton.SetRenderingOrder (4);
			ChangeColorPaletteAction.Get ().AddButton (seeScreenShotButton);
			
			// The menu button. Step leaves to the menu once it is held to 99% and no show, hide or
			// layout-change animation is running.
			menuButton = ButtonIcon.Get (GamePad.Xbox360Button.Y, "Esc", "Menu");
			menuButton.SetSideText (LocalizationManager.Get ().GetTranslatedText (LocalizationManager.FlatHeroesText.Menu).stringText, Horizontal.Left);
			LocalizationManager.Get().AddTranslatedTextMesh (menuButton.GetSideText (), LocalizationManager.FlatHeroesText.Menu);
			menuButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			menuButton.transform.parent = transform;
			menuButton.mode = ButtonIcon.Mode.Hold;
			menuButton.SetTimeMode (TimeMode.Real);
			menuButton.holdTime = 0.6f;
			menuButton.SetColor (StyleManager.Get ().GetSpecialColor ());
			menuButton.gameObject.SetActive (false);
			menuButton.SetRenderingOrder (4);
			InterfaceManager.Get().RegisterButton (menuButton);
			ChangeColorPaletteAction.Get ().AddButton (menuButton);

			// Collects the hide actions for every leaderboard widget. OnAccept always runs it;
			// OnDeny runs it only in leaderboard mode.
			m_hideLeaderboard = new ActionParallelList ();
			m_hideLeaderboard.timeMode = TimeMode.Real;

			//leaderboard titles
			m_leaderboardTittle = TextObject.GenerateObject (FontType.CorbertRegular);
			m_leaderboardTittle.name = "title"; 
			m_leaderboardTittle.textMesh.text = LocalizationManager.Get().GetTranslatedText (LocalizationManager.FlatHeroesText.WorldwideRank).stringText;
			LocalizationManager.Get().AddTranslatedTextMesh (m_leaderboardTittle.textMesh, LocalizationManager.FlatHeroesText.WorldwideRank);
			m_leaderboardTittle.textMesh.anchor = TextAnchor.MiddleCenter;
			m_leaderboardTittle.transform.localScale = Vector3.one * 0.004f;
			m_leaderboardTittle.transform.parent = transform;
			m_leaderboardTittle.transform.localPosition = new Vector3 (0.0f, 0.299f, -0.01f);
			m_leaderboardTittle.GenerateFadeMovementShow3 (0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
			m_leaderboardTittle.gameObject.SetActive (false);
			m_leaderboardTittle.GetComponent<Renderer>().sortingOrder = 4;
			
			//Entries
			m_leaderboardEntriesIcon = new LeaderboardPlayerNumIcon[m_numLeaderboardEntries];
			m_leaderboardEntriesName = new TextObject[m_numLeaderboardEntries];
			m_leaderboardEntriesTime = new TextObject[m_numLeaderboardEntries];
			Vector3 leaderboardEntryPos = new Vector3 (-0.2f, 0.257f, -0.01f);
			Vector3 separationPerEntry = new Vector3 (0.0f, -0.036f, 0.0f);
			for (int i = 0; i < m_numLeaderboardEntries; i++)
			{
				//name
				m_leaderboardEntriesName [i] = TextObject.GenerateObject (FontType.CorbertRegular);
				m_leaderboardEntriesName [i].textMesh.text = "-"; 
				m_leaderboardEntriesName [i].textMesh.anchor = TextAnchor.MiddleLeft;
				// With rich text off, tags inside player names print as literal characters instead
				// of changing the font.
				m_leaderboardEntriesName [i].textMesh.richText = false;
				m_leaderboardEntriesName [i].transform.localScale = Vector3.one * 0.0025f;
				m_leaderboardEntriesName [i].transform.parent = transform;
				m_leaderboardEntriesName [i].transform.localPosition = leaderboardEntryPos;
				m_leaderboardEntriesName [i].GenerateFadeMovementShow3 (0.2f, 0.1f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
				m_leaderboardEntriesName [i].gameObject.SetActive (false);
				m_leaderboardEntriesName[i].GetComponent<Renderer>().sortingOrder = 4;

				//time
				m_leaderboardEntriesTime [i] = TextObject.GenerateObject (FontType.NunitoLight);
				m_leaderboardEntriesTime [i].textMesh.text = "--:--"; 
				m_leaderboardEntriesTime [i].textMesh.anchor = TextAnchor.MiddleRight;
				m_leaderboardEntriesTime [i].transform.localScale = Vector3.one * 0.0025f;
				m_leaderboardEntriesTime [i].transform.parent = transform;
				m_leaderboardEntriesTime [i].transform.localPosition = leaderboardEntryPos + Vector3.right * 0.4f;
				m_leaderboardEntriesTime [i].GenerateFadeMovementShow3 (0.2f, 0.1f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
				m_leaderboardEntriesTime [i].gameObject.SetActive (false);
				m_leaderboardEntriesTime[i].GetComponent<Renderer>().sortingOrder = 4;
			
				//icon
				m_leaderboardEntriesIcon[i] = LeaderboardPlayerNumIcon.GenerateObject ();
				m_leaderboardEntriesIcon[i].transform.SetParentAndReset (m_leaderboardEntriesName [i].transform);
				m_leaderboardEntriesIcon[i].transform.localPosition = new Vector3 (-6.2f, 0.0f, 0.0f);
		
				leaderboardEntryPos += separationPerEntry;
			}

			// Shared slot for the loading and unavailable messages; SetLeaderboardWarningText
			// switches its underline on only while loading.
			m_leaderboardWarningText = TextObjectWithLoading.GenerateObject (FontType.CorbertRegular, 3.5f, 0.13f);
			m_leaderboardWarningText.textObject.textMesh.text = "-";
			m_leaderboardWarningText.textObject.textMesh.anchor = TextAnchor.MiddleCenter;
			m_leaderboardWarningText.transform.localScale = Vector3.one * 0.2f;
			m_leaderboardWarningText.transform.parent = transform;
			m_leaderboardWarningText.transform.localPosition = new Vector3 (0.0f, 0.1f, -0.01f); 
			m_leaderboardWarningText.GenerateFadeMovementShow3 (0.2f, 0.1f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
			m_leaderboardWarningText.gameObject.SetActive (false);
			m_leaderboardWarningText.SetSortingOrder (4);

			// show top 3 separator
			m_top3SquareSeparator = GameObject.CreatePrimitive(PrimitiveType.Quad);
			Destroy (m_top3SquareSeparator.GetComponent<Collider> ());
			m_top3SquareSeparator.name = "separator top3";
			m_top3SquareSeparator.transform.SetParent(this.transform, false);
			m_top3SquareSeparator.transform.localScale = new Vector3 (0.0f, 0.001f, 1.0f);
			m_top3SquareSeparator.transform.localPosition = new Vector3 (0.0f, 0.165f, -0.028f);
			m_top3SquareSeparator.GetComponent<Renderer>().material.shader = ShaderUtils.diffuse;

			// Tweet separator
			m_tweetSquareSeparator = GameObject.CreatePrimitive(PrimitiveType.Quad);
			Destroy (m_tweetSquareSeparator.GetComponent<Collider> ());
			m_tweetSquareSeparator.name = "separator tweet";
			m_tweetSquareSeparator.transform.SetParent(this.transform, false);
			m_tweetSquareSeparator.transform.localScale = new Vector3 (0.0f, 0.001f, 1.0f);
			m_tweetSquareSeparator.transform.localPosition = new Vector3 (0.0f, -0.156f, -0.028f);
			m_tweetSquareSeparator.GetComponent<Renderer>().material.shader = ShaderUtils.diffuse;
												
			// animTime sets the pace of the layout change: most moves take 0.8 * 0.8 = 0.64 s and
			// the screenshot moves take 0.56 s.
			float animTime = 0.8f;
			//===== buttons
			PositionInterpolation acceptButtonMove = new PositionInterpolation (acceptButton.transform, new Vector3 (0.07f, -0.2552f, -0.01f), animTime * 0.8f, Ease.OutQuad);
			acceptButtonMove.useCurrentValueAsStart = true;
			PositionInterpolation denyButtonMove = new PositionInterpolation (denyButton.transform, new Vector3 (0.21f, -0.3002f, -0.01f), animTime * 0.8f, Ease.OutQuad);
			denyButtonMove.useCurrentValueAsStart = true;
			PositionInterpolation menuButtonMove = new PositionInterpolation (menuButton.transform, new Vector3 (0.21f, -0.2552f, -0.01f), animTime * 0.8f, Ease.OutQuad);
			menuButtonMove.useCurrentValueAsStart = true;

			//===== screenshot
			float aspect = CameraUtils.main.aspect;
			float aspectToUse = 16.0f / 9.0f;
			Vector3 finalImagePosLeaderboard = new Vector3(m_finalImagePosLeaderboard.x * (aspectToUse / aspect), m_finalImagePosLeaderboard.y, m_finalImagePosLeaderboard.z);
			m_moveScreenshot = new PositionInterpolation(null, Vector3.zero, finalImagePosLeaderboard, animTime * 0.7f, Ease.OutQuad);
			m_moveScreenshot.useCurrentValueAsStart = true;
			m_scaleScreenshot = new ScaleInterpolation(null, Vector3.zero, new Vector3(m_finalImageSizeLeaderboard, m_finalImageSizeLeaderboard, 1.0f), animTime * 0.7f, Ease.OutQuad);
			m_scaleScreenshot.useCurrentValueAsStart = true;
			
			//===== Text height high scores
			PositionInterpolation textMove = new PositionInterpolation (textBody.transform, new Vector3 (-0.0102f, -0.1935f, -0.01f), animTime * 0.8f, Ease.OutQuad);
			textMove.useCurrentValueAsStart = true;
			ScaleInterpolation textScale = new ScaleInterpolation (textBody.transform, new Vector3 (0.0023f, 0.0023f, 0.0023f), animTime * 0.8f, Ease.OutQuad);
			textScale.useCurrentValueAsStart = true;
			
			PositionInterpolation titleMove = new PositionInterpolation (title.transform, new Vector3 (-0.368f, -0.14f, -0.01f), animTime * 0.8f, Ease.OutQuad);
			titleMove.useCurrentValueAsStart = true;

			//===== Actions
			m_transformHighScores = new ActionParallelList();
			m_transformHighScores.timeMode = TimeMode.Real;
			m_transformHighScores.Add (leaderboardButton.Hide ());
			m_transformHighScores.Add (new ScaleInterpolation (m_backgroundPlane.transform, m_boardSize, animTime, Ease.OutQuad));
			PositionXInterpolation haveSpaceLateralMove = new PositionXInterpolation (m_backgroundPlane.transform, 0.0f, animTime * 0.5f, Ease.OutQuad);
			haveSpaceLateralMove.useLocalValues = true;
			m_transformHighScores.Add (haveSpaceLateralMove);
			
			//rank preview
			m_rankPreview = TextObject.GenerateObject (FontType.CorbertRegular);
			m_rankPreview.textMesh.text = "-";
			m_rankPreview.textMesh.anchor = TextAnchor.MiddleRight;
			m_rankPreview.transform.parent = leaderboardButton.GetSideText ().transform; //(hide/rigt aligned text)";
			m_rankPreview.transform.localPosition = new Vector3(0.0f, -4.4f, 0.0f);
			m_rankPreview.transform.localScale = Vector3.one * 0.35f;
			m_rankPreview.GenerateFadeMovementShow3 (0.4f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 2, Vector3.up * 2);
			m_rankPreview.gameObject.SetActive (false);
			m_rankPreview.GetComponent<Renderer>().sortingOrder = 4;

			// Activation comes before the fade-in and deactivation after the fade-out, so both
			// fades are visible.
			m_showRankPreview = new ActionList();
			m_showRankPreview.timeMode = TimeMode.Real;
			m_showRankPreview.Add (new ActivateGameObject(m_rankPreview.gameObject, true));
			m_showRankPreview.Add (m_rankPreview.Show());

			m_hideRankPreview = new ActionList();
			m_hideRankPreview.timeMode = TimeMode.Real;
			m_hideRankPreview.Add (m_rankPreview.Hide());
			m_hideRankPreview.Add (new ActivateGameObject(m_rankPreview.gameObject, false));

			// Added to messageOut so that closing the pop-up always fades the rank preview out.
			messageOut.Add (m_hideRankPreview);

			//daily cost
			m_dailyCost = TextObject.GenerateObject (FontType.CorbertRegular);
			m_dailyCost.textMesh.text = "-";
			m_dailyCost.textMesh.anchor = TextAnchor.MiddleRight;
			m_dailyCost.transform.parent = denyButton.GetSideText ().transform; //(hide/rigt aligned text)";
			m_dailyCost.transform.localPosition = new Vector3(0.0f, -4.4f, 0.0f);
			m_dailyCost.transform.localScale = Vector3.one * 0.5f;
			m_dailyCost.GenerateFadeMovementShow (0.4f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 2, Vector3.up * 2);
			m_dailyCost.gameObject.SetActive (false);
			m_dailyCost.GetComponent<Renderer>().sortingOrder = 4;

			// The shake starts with zero amplitude; Step calls Set before each use, scaling the
			// shake with how long retry has been held.
			m_buzzCostAction = new BuzzAction (m_dailyCost.transform, 0.0f, 0, Vector3.zero, 0.0f, Ease.OutSin, true);
			m_buzzCostAction.timeMode = TimeMode.Real;

			m_showDailyCost = new ActionList();
			m_showDailyCost.timeMode = TimeMode.Real;
			m_showDailyCost.Add (new ActivateGameObject(m_dailyCost.gameObject, true));
			m_showDailyCost.Add (m_dailyCost.Show());

			m_hideDailyCost = new ActionList();
			m_hideDailyCost.timeMode = TimeMode.Real;
			m_hideDailyCost.Add (m_dailyCost.Hide());
			m_hideDailyCost.Add (new ActivateGameObject(m_dailyCost.gameObject, false));

			messageOut.Add (m_hideDailyCost);

			//===== sequence
			float delay = animTime * 0.1f;
			float screenshotDelay = 0.71f;
			// Eases the whole pop-up back to scale 1 over 0.5 s, undoing the aspect scaling from
			// OnActive, so the leaderboard layout uses unscaled positions.
			ScaleInterpolation alignParallaxToCenter = new ScaleInterpolation (transform, 1.0f, 0.5f, Ease.InOutSin);
			alignParallaxToCenter.useCurrentValueAsStart = true;
			m_transformHighScores.AddWithDelay (alignParallaxToCenter, delay);
			m_transformHighScores.AddWithDelay (acceptButtonMove, delay);
			m_transformHighScores.AddWithDelay (new ScaleInterpolation (acceptButton.transform, Vector3.one * 0.018f, animTime * 0.8f, Ease.OutQuad), delay);
			m_transformHighScores.AddWithDelay (denyButtonMove, delay);
			m_transformHighScores.AddWithDelay (new ScaleInterpolation (denyButton.transform, Vector3.one * 0.018f, animTime * 0.8f, Ease.OutQuad), delay);
			m_transformHighScores.AddWithDelay (new ScaleInterpolation (menuButton.transform, Vector3.one * 0.018f, animTime * 0.8f, Ease.OutQuad), delay);
			
			delay += 0.1f;
			m_transformHighScores.AddWithDelay (m_moveScreenshot, delay);
			m_transformHighScores.AddWithDelay (m_scaleScreenshot, delay);
			m_transformHighScores.AddWithDelay (menuButtonMove, delay);
			m_transformHighScores.AddWithDelay (textMove, delay);
			m_transformHighScores.AddWithDelay (textScale, delay);
			
			delay += 0.1f;
			m_transformHighScores.AddWithDelay (titleMove, delay);
			m_transformHighScores.AddWithDelay (title.Hide(), delay);
			
			delay += 0.1f;

			// m_showLeaderboards reveals the title and then lets
			// ShowEntriesDirectlyConditionAction choose between the rows and the warning text;
			// m_hideLeaderboard mirrors it, starting at 0.71 s.
			m_showLeaderboardEntries = new ActionParallelList ();
			m_showLeaderboardEntries.timeMode = TimeMode.Real;
			m_showLeaderboards = new ActionParallelList();
			m_showLeaderboards.timeMode = TimeMode.Real;

			float delayPerEntry = 0.0f;

			m_transformHighScores.AddWithDelay (m_showLeaderboards, delay);

			m_showLeaderboards.Add (new ActivateAndShowAction (m_leaderboardTittle));
			// Hides begin at 0.71 s, and each row starts 0.06 s after the one above it, so the
			// twelfth row starts hiding at 0.71 + 11 * 0.06 = 1.37 s.
			m_hideLeaderboard.AddWithDelay (new HideAndDeactivateAction (m_leaderboardTittle), screenshotDelay);
			m_hideLeaderboard.AddWithDelay (new ScaleXInterpolation (m_top3SquareSeparator.transform, 0.0f, animTime * 0.2f, Ease.OutQuad), screenshotDelay);
			m_hideLeaderboard.AddWithDelay (new ScaleXInterpolation (m_tweetSquareSeparator.transform, 0.0f, animTime * 0.2f, Ease.OutQuad), screenshotDelay);

			delay += 0.1f;
			m_showLeaderboardWarningText = new ActivateAndShowAction(m_leaderboardWarningText);
			// If the rows are already filled (m_areEntriesReady), they are revealed; otherwise the
			// warning text appears. When data arrives later, SetLeaderboardValues runs
			// m_showLeaderboardEntries itself, and that list first stops and hides the warning.
			m_showLeaderboards.AddWithDelay (new ShowEntriesDirectlyConditionAction (this, m_showLeaderboardEntries, m_showLeaderboardWarningText), delayPerEntry);
			m_hideLeaderboard.AddWithDelay (new HideAndDeactivateAction(m_leaderboardWarningText), screenshotDelay);
			m_showLeaderboardEntries.Add (new StopAction(m_showLeaderboardWarningText));
			m_showLeaderboardEntries.Add (new HideAndDeactivateAction(m_leaderboardWarningText));

			// Row i is revealed 0.06 * i seconds after the entries list starts, giving a
			// top-to-bottom cascade.
			for (int i = 0; i < m_numLeaderboardEntries; i++) 
			{
				m_showLeaderboardEntries.AddWithDelay (new ActivateAndShowAction (m_leaderboardEntriesName [i]), delayPerEntry);
				m_showLeaderboardEntries.AddWithDelay (new ActivateAndShowAction (m_leaderboardEntriesTime [i]), delayPerEntry);
				m_hideLeaderboard.AddWithDelay (new HideAndDeactivateAction (m_leaderboardEntriesName [i]), screenshotDelay);
				m_hideLeaderboard.AddWithDelay (new HideAndDeactivateAction (m_leaderboardEntriesTime [i]), screenshotDelay);
				m_hideLeaderboard.AddWithDelay (new HideAndDeactivateAction (m_leaderboardEntriesIcon[i]), screenshotDelay);

				delay += 0.06f;
				screenshotDelay += 0.06f;
				delayPerEntry += 0.06f;
			}

			// The top-3 separator grows only while its condition is true. SetLeaderboardTop3 sets
			// it true; SetLeaderboardFull, the warning setter and OnActive set it false. Both
			// separators start after the last row, at 12 * 0.06 = 0.72 s.
			m_showTop3Separator = new GenericConditinalAction (new ScaleXInterpolation (m_top3SquareSeparator.transform, 0.1f, animTime * 0.4f, Ease.OutCubic), Action.dummy);
			m_showTop3Separator.timeMode = TimeMode.Real;
			m_showLeaderboards.AddWithDelay (new ScaleXInterpolation (m_tweetSquareSeparator.transform, 0.1f, animTime * 0.4f, Ease.OutCubic), delayPerEntry);
			m_showLeaderboards.AddWithDelay (m_showTop3Separator, delayPerEntry);

			delay += 0.1f;
			delayPerEntry += 0.1f;

			//unlock item message
			float messageSizeY1 = 0.291f;
			float messageY1 = -0.69f;
			Vector3 finalPosFeedBack1 = new Vector3 (0.0f, -0.39f - 0.15f, 0.0f);

			m_extraBackgroundBot = GameObject.CreatePrimitive (PrimitiveType.Quad);
			Destroy (m_extraBackgroundBot.GetComponent<Collider> ());
			m_extraBackgroundBot.name = "unlock item message";
			m_extraBackgroundBot.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_extraBackgroundBot.transform.parent = m_backgroundPlane.transform;
			m_extraBackgroundBot.transform.localPosition = Vector3.zero;
			m_extraBackgroundBot.transform.localScale = new Vector3 (messageWidth, messageSizeY1, 1.0f);
			m_extraBackgroundBot.SetActive (false);
			m_extraBackgroundBot.GetComponent<Renderer>().sortingOrder = 3;

			m_extraTextBot = TextObject.GenerateObject (FontType.CorbertRegular);
			m_extraTextBot.name = "extra text bot";
			m_extraTextBot.SetOpaqueColor (StyleManager.currentPalette.special);
			m_extraTextBot.textMesh.text = string.Empty;
			m_extraTextBot.textMesh.anchor = TextAnchor.MiddleCenter;
			m_extraTextBot.textMesh.alignment = TextAlignment.Center;
			m_extraTextBot.transform.localScale = Vector3.one * 0.004f;
			m_extraTextBot.transform.parent = m_backgroundPlane.transform;
			m_extraTextBot.transform.localPosition = new Vector3 (0.0f, messageY1, -0.01f);
			m_extraTextBot.GenerateFadeMovementShow (0.5f, 0.5f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);
			m_extraTextBot.GetComponent<Renderer>().sortingOrder = 4;
			m_extraTextBot.gameObject.SetActive (false);
			
			m_showExtraTextBot = new ActionParallelList ();
			m_showExtraTextBot.timeMode = TimeMode.Real;
			PositionInterpolation showPos1 = new PositionInterpolation (m_extraBackgroundBot.transform, finalPosFeedBack1, new Vector3 (0.0f, messageY1, 0.0f), 0.5f, Ease.OutCubic);
			showPos1.useLocalValues = true;
			ScaleInterpolation showScale1 = new ScaleInterpolation (m_extraBackgroundBot.transform, new Vector3 (messageWidth, 0.0f, 1.0f), new Vector3 (messageWidth, messageSizeY1, 1.0f), 0.5f, Ease.OutQuad);
			m_showExtraTextBot.Add (new ActivateGameObject (m_extraBackgroundBot.gameObject, true));
			m_showExtraTextBot.Add (showPos1);
			m_showExtraTextBot.Add (showScale1);
			m_showExtraTextBot.AddWithDelay (new ActivateAndShowAction (m_extraTextBot), 0.5f);

			m_hideExtraTextBot = new ActionParallelList ();
			m_hideExtraTextBot.timeMode = TimeMode.Real;

			// useCurrentValueAsStart lets a hide that starts halfway through the show continue
			// from wherever the panel currently is.
			PositionInterpolation hidePos1 = new PositionInterpolation (m_extraBackgroundBot.transform, new Vector3 (0.0f, messageY1, 0.0f), finalPosFeedBack1, 0.3f, Ease.OutCubic);
			hidePos1.useLocalValues = true;
			hidePos1.useCurrentValueAsStart = true;
			ScaleInterpolation hideScale1 = new ScaleInterpolation (m_extraBackgroundBot.transform, new Vector3 (messageWidth, messageSizeY1, 1.0f), new Vector3 (messageWidth, 0.0f, 1.0f), 0.3f, Ease.OutQuad);
			hideScale1.useCurrentValueAsStart = true;
			m_hideExtraTextBot.Add (new HideAndDeactivateAction (m_extraTextBot));
			m_hideExtraTextBot.AddWithDelay (hidePos1, 0.5f);
			m_hideExtraTextBot.AddWithDelay (hideScale1, 0.5f);
			// Deactivation waits 1 s so that the 0.3 s slide starting at 0.5 s can finish first.
			m_hideExtraTextBot.AddWithDelay (new ActivateGameObject (m_extraBackgroundBot.gameObject, false), 1.0f);

			messageOut.Add (m_hideExtraTextBot);

			//unlock item message
			float messageSizeY2 = 0.291f;
			float messageY2 = 0.69f;
			Vector3 finalPosFeedBack2 = new Vector3 (0.0f, -0.39f - 0.15f, 0.0f);
			
			m_extraBackgroundTop = GameObject.CreatePrimitive (PrimitiveType.Quad);
			Destroy (m_extraBackgroundTop.GetComponent<Collider> ());
			m_extraBackgroundTop.name = "unlock item message";
			m_extraBackgroundTop.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_extraBackgroundTop.transform.parent = m_backgroundPlane.transform;
			m_extraBackgroundTop.transform.localPosition = Vector3.zero;
			m_extraBackgroundTop.transform.localScale = new Vector3 (messageWidth, messageSizeY2, 1.0f);
			m_extraBackgroundTop.SetActive (false);
			m_extraBackgroundTop.GetComponent<Renderer>().sortingOrder = 3;
			
			m_extraTextTop = TextObject.GenerateObject (FontType.CorbertRegular);
			m_extraTextTop.name = "extra text top";
			m_extraTextTop.SetOpaqueColor (StyleManager.currentPalette.special);
			m_extraTextTop.textMesh.text = string.Empty;
			m_extraTextTop.textMesh.anchor = TextAnchor.MiddleCenter;
			m_extraTextTop.textMesh.alignment = TextAlignment.Center;
			m_extraTextTop.transform.localScale = Vector3.one * 0.004f;
			m_extraTextTop.transform.parent = m_backgroundPlane.transform;
			m_extraTextTop.transform.localPosition = new Vector3 (0.0f, messageY2, -0.01f);
			m_extraTextTop.GenerateFadeMovementShow (0.5f, 0.5f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);
			m_extraTextTop.GetComponent<Renderer>().sortingOrder = 4;
			m_extraTextTop.gameObject.SetActive (false);
			
			m_showExtraTextTop = new ActionParallelList ();
			m_showExtraTextTop.timeMode = TimeMode.Real;
			PositionInterpolation showPos2 = new PositionInterpolation (m_extraBackgroundTop.transform, finalPosFeedBack2, new Vector3 (0.0f, messageY2, 0.0f), 0.5f, Ease.OutCubic);
			showPos2.useLocalValues = true;
			ScaleInterpolation showScale2 = new ScaleInterpolation (m_extraBackgroundTop.transform, new Vector3 (messageWidth, 0.0f, 1.0f), new Vector3 (messageWidth, messageSizeY2, 1.0f), 0.5f, Ease.OutQuad);
			m_showExtraTextTop.Add (new ActivateGameObject (m_extraBackgroundTop.gameObject, true));
			m_showExtraTextTop.Add (showPos2);
			m_showExtraTextTop.Add (showScale2);
			m_showExtraTextTop.AddWithDelay (new ActivateAndShowAction (m_extraTextTop), 0.5f);
			
			m_hideExtraTextTop = new ActionParallelList ();
			m_hideExtraTextTop.timeMode = TimeMode.Real;
			
			PositionInterpolation hidePos2 = new PositionInterpolation (m_extraBackgroundTop.transform, new Vector3 (0.0f, messageY2, 0.0f), finalPosFeedBack2, 0.3f, Ease.OutCubic);
			hidePos2.useLocalValues = true;
			hidePos2.useCurrentValueAsStart = true;
			ScaleInterpolation hideScale2 = new ScaleInterpolation (m_extraBackgroundTop.transform, new Vector3 (messageWidth, messageSizeY2, 1.0f), new Vector3 (messageWidth, 0.0f, 1.0f), 0.3f, Ease.OutQuad);
			hideScale2.useCurrentValueAsStart = true;
			m_hideExtraTextTop.Add (hidePos2);
			m_hideExtraTextTop.Add (hideScale2);
			m_hideExtraTextTop.Add (new HideAndDeactivateAction (m_extraTextTop));
			m_hideExtraTextTop.AddWithDelay (new ActivateGameObject (m_extraBackgroundTop.gameObject, false), 1.0f);

			// Only the survival demo build gets the rotating feature line under the bottom
			// message; Step checks m_demoFeaturesText for null before swapping it.
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
			{
				m_demoFeaturesText = TextObject.GenerateObject (FontType.CorbertRegular);
				m_demoFeaturesText.textMesh.text = m_demoFeaturesStrings[0]; 
				m_demoFeaturesText.textMesh.anchor = TextAnchor.MiddleCenter;
				m_demoFeaturesText.transform.parent = m_extraTextBot.transform;
				m_demoFeaturesText.transform.localPosition = new Vector3(0.0f, -6.4f, 0.0f);
				m_demoFeaturesText.transform.localScale = Vector3.one * 0.58f;
				m_demoFeaturesText.GenerateFadeMovementShow3 (0.4f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 2, Vector3.up * 2);
				m_demoFeaturesText.gameObject.SetActive (false);
				m_demoFeaturesText.GetComponent<Renderer>().sortingOrder = 4;

				m_showDemoFeatures = new ActionList();
				m_showDemoFeatures.timeMode = TimeMode.Real;
				m_showDemoFeatures.Add (new ActivateGameObject(m_demoFeaturesText.gameObject, true));
				m_showDemoFeatures.Add (m_demoFeaturesText.Show());
				// The 2 s wait keeps m_showExtraTextBot active a little longer, which holds off
				// Step's first swap of the feature line.
				m_showDemoFeatures.Add (new WaitAction (2.0f));
				
				m_hideDemoFeatures = new ActionList();
				m_hideDemoFeatures.timeMode = TimeMode.Real;
				m_hideDemoFeatures.Add (m_demoFeaturesText.Hide());
				m_hideDemoFeatures.Add (new ActivateGameObject(m_demoFeaturesText.gameObject, false));
				
				m_showExtraTextBot.AddWithDelay (m_showDemoFeatures, 1.0f);

				m_hideExtraTextBot.Add (m_hideDemoFeatures);

				Vector3 demoFeaturesMove = new Vector3 (10.0f, 0.0f, 0.0f);
				Vector3 demoFeaturesCenterPos = m_demoFeaturesText.transform.localPosition;
				m_demoFeaturesMoveIn = new PositionInterpolation (m_demoFeaturesText.transform, demoFeaturesCenterPos, demoFeaturesCenterPos + demoFeaturesMove, 0.2f, Ease.OutSin);
				m_demoFeaturesMoveIn.useLocalValues = true;
				m_demoFeaturesMoveOut = new PositionInterpolation (m_demoFeaturesText.transform, demoFeaturesCenterPos - demoFeaturesMove, demoFeaturesCenterPos, 0.2f, Ease.InSin);
				m_demoFeaturesMoveOut.useLocalValues = true;
				
				m_demoFeaturesSetText = new TextMeshSetText(m_demoFeaturesText.textMesh, string.Empty);
				m_swapDemoFeaturesText = new ActionParallelList();
				m_swapDemoFeaturesText.timeMode = TimeMode.Real;
				m_swapDemoFeaturesText.AddWithDelay (new LemonObject.ColorAlphaObjectInterpolation(m_demoFeaturesText, 0.0f, 0.2f, Ease.OutSin), 0.5f);
				m_swapDemoFeaturesText.AddWithDelay (m_demoFeaturesMoveIn, 0.5f);
				m_swapDemoFeaturesText.AddWithDelay (m_demoFeaturesSetText, 0.7f);
				m_swapDemoFeaturesText.AddWithDelay (m_demoFeaturesMoveOut, 0.8f);
				m_swapDemoFeaturesText.AddWithDelay (new LemonObject.ColorAlphaObjectInterpolation(m_demoFeaturesText, 1.0f, 0.2f, Ease.InSin), 0.8f);
				m_swapDemoFeaturesText.Add (new WaitAction (5.0f));
			}
		}

		//Leaderboards
		private int m_numLeaderboardEntries = 12;
		private LeaderboardPlayerNumIcon[] m_leaderboardEntriesIcon;
		private TextObject[] m_leaderboardEntriesName;
		private TextObject[] m_leaderboardEntriesTime;
		private TextObject m_scoreCode;
		private TextObject m_leaderboardTittle;

		private TextObjectWithLoading m_leaderboardWarningText;
		private Action m_showLeaderboardWarningText;

		private ActionParallelList m_transformHighScores;
		private ActionParallelList m_showLeaderboards;
		private ActionParallelList m_showLeaderboardEntries;
		/// <summary>
		/// True between SetLeaderBoardsMode and SetNormalBoardsMode. It decides whether newly
		/// arrived rows are revealed at once and whether OnDeny hides the board.
		/// </summary>
		private bool m_inleaderboardMode = false;
		/// <summary>
		/// Background size of the leaderboard layout; SetLeaderBoardsMode also uses its height to
		/// place the slide-in start below the panel.
		/// </summary>
		private Vector3 m_boardSize = new Vector3 (0.5f, 3.0f, 1.0f);
		/// <summary>
		/// Set when rows are filled before the leaderboard is on screen and cleared by
		/// SetLeaderboardLoading; read by ShowEntriesDirectlyConditionAction.
		/// </summary>
		private bool m_areEntriesReady = false;
		
		private ActionParallelList m_hideLeaderboard;

		private TextObject m_rankPreview;
		private ActionList m_showRankPreview;
		private ActionList m_hideRankPreview;
		/// <summary>
		/// Texts the rank preview rotates through. Index 0 is always "#rank. name" and later
		/// entries are hints. Each rank setter clears and rebuilds the list.
		/// </summary>
		private List<string> m_rankPreviewStrings = new List<string>(4);

		private TextObject m_dailyCost;
		private BuzzAction m_buzzCostAction;
		private ActionList m_showDailyCost;
		private ActionList m_hideDailyCost;

		private GenericConditinalAction m_showTop3Separator;
		private GameObject m_tweetSquareSeparator;
		private GameObject m_top3SquareSeparator;

		private PositionInterpolation m_moveScreenshot;
		private ScaleInterpolation m_scaleScreenshot;

		private string m_currentMessageToTweet;
		private string m_tweetMessage;
		private string m_typedPIN = string.Empty;

		private bool m_canTweet;

		/// <summary>
		/// Rank-1 entry from the last fill that started at slot 0; SetGlobalRank uses its score to
		/// compute the gap to first place.
		/// </summary>
		private OnlineLeaderboards.LeaderboardEntry m_lastQueriedNumber1Entry;
		
		/// <summary>
		/// Reused when the frame count matches, so a repeated high score copies into the existing
		/// array instead of allocating a new one.
		/// </summary>
		private Texture2D[] m_lastCopiedGif;

		private TextObject m_extraTextBot;
		private GameObject m_extraBackgroundBot;
		private ActionParallelList m_showExtraTextBot;
		private ActionParallelList m_hideExtraTextBot;

		private TextObject m_extraTextTop;
		private GameObject m_extraBackgroundTop;
		private ActionParallelList m_showExtraTextTop;
		private ActionParallelList m_hideExtraTextTop;

		private TextObject m_demoFeaturesText;
		private ActionList m_showDemoFeatures;
		private ActionList m_hideDemoFeatures;
		private ActionParallelList m_swapDemoFeaturesText;
		private TextMeshSetText m_demoFeaturesSetText;
		/// <summary>
		/// Advanced before each swap, so the first swap shows string 1, since InitButtons already
		/// set string 0.
		/// </summary>
		private int m_demoFeaturesTextCurrentIndex;
		private PositionInterpolation m_demoFeaturesMoveIn, m_demoFeaturesMoveOut;
		private string[] m_demoFeaturesStrings = {
			"Minimalistic artstyle with focus on pure gameplay",
			"More and unlimited survival modes!",			
			"Campaign mode with +300 levels and boss fights!",
			"Multiple versus modes for up to 4 players!",
			"\"There’s Super Meat Boy, there’s N++, and now there’s this.\" <i><size=60>Jamie Critic, Rock Paper Shotgun</size></i>"
		};
		/// <summary>
		/// Only a Succeeded, non-empty result is appended to the tweet; this class reads the
		/// checker but starts no request.
		/// </summary>
		private PetitionChecker<string> m_demoURLPetitionChecker = new PetitionChecker<string>(string.Empty);

		/// <summary>
		/// Marks the rows as not ready and shows the loading text with its underline.
		/// </summary>
		public void SetLeaderboardLoading()
		{
			m_areEntriesReady = false;
			SetLeaderboardWarningText (LocalizationManager.FlatHeroesText.Loading, true);
		}
		
		/// <summary>
		/// Records the unavailable state and shows that text without the loading underline.
		/// </summary>
		public void SetLeaderboardUnavailable()
		{
			m_networkState = NetworkShownState.Unavailable;
			SetLeaderboardWarningText (LocalizationManager.FlatHeroesText.Unavailable, false);
		}

		/// <summary>
		/// Wraps the translated text in brackets, hides the top-3 separator and resets every row to
		/// "--" and "--:--", so stale names are not revealed under a warning.
		/// </summary>
		private void SetLeaderboardWarningText(LocalizationManager.FlatHeroesText flatHeroesText, bool showLoadingBar)
		{
			string translated = LocalizationManager.Get().GetTranslatedText (flatHeroesText).stringText;

			m_leaderboardWarningText.textObject.text = "[" + translated + "]";
			m_leaderboardWarningText.SetUndrlineActive (showLoadingBar);

			m_showTop3Separator.condition = false;
			for (int i = 0; i < m_leaderboardEntriesName.Length; i++) 
			{
				m_leaderboardEntriesName [i].textMesh.text = "--";
				m_leaderboardEntriesTime [i].textMesh.text = "--:--";
			}
		}

		/// <summary>
		/// Fills all twelve slots from the top list, with no separator.
		/// </summary>
		public void SetLeaderboardFull(List<OnlineLeaderboards.LeaderboardEntry> entries)
		{
			m_showTop3Separator.condition = false;
			SetLeaderboardValues (entries, 0, m_numLeaderboardEntries);
		}

		/// <summary>
		/// Fills slots 0-2 and enables the separator. If the board is already on screen, the
		/// separator is grown immediately, because m_showLeaderboards may already have passed that
		/// step.
		/// </summary>
		public void SetLeaderboardTop3(List<OnlineLeaderboards.LeaderboardEntry> entries)
		{
			m_showTop3Separator.condition = true;
			if (GetShowMode() == ShowMode.Leaderboards) 
			{
				m_showTop3Separator.Execute();
			}

			SetLeaderboardValues (entries, 0, 3);
		}

		/// <summary>
		/// Fills slots 3-11 with the around-user list, below the top three.
		/// </summary>
		public void SetLeaderboardLocal(List<OnlineLeaderboards.LeaderboardEntry> entries)
		{
			SetLeaderboardValues (entries, 3, m_numLeaderboardEntries);
		}

		/// <summary>
		/// Writes entries into the row slots startIndex up to lastIndex (exclusive).
		/// queriedEntryIndex counts slots and queriedCount counts list entries. When the player is
		/// not logged in, an extra "YOU" row is inserted where m_lastHighScore fits, which pushes
		/// later entries down one slot. Unused slots get "-" placeholders. Finally the rows are
		/// either revealed or flagged as ready.
		/// </summary>
		private void SetLeaderboardValues(List<OnlineLeaderboards.LeaderboardEntry> entries, int startIndex, int lastIndex)
		{
			int queriedEntryIndex = startIndex;
			if (entries != null && entries.Count > 0) 
			{
				if (startIndex == 0) 
				{
					// Only a fill that starts at slot 0 contains the real rank 1, so only that
					// fill updates m_lastQueriedNumber1Entry.
					m_lastQueriedNumber1Entry = entries [0];
				}
				int queriedCount = 0;
				// Starting at +infinity makes the first entry's "below the one above" test pass,
				// so a score above every entry is inserted at the top.
				float previousEntry = float.PositiveInfinity;

				string id = FHPlayerID.general.GetIDToUse();
				bool isLogguedIn = id != null;
				Color myIDColor = StyleManager.currentPalette.attack;
				Color otherThanMyIDColor = StyleManager.currentPalette.special;
				OnlineLeaderboards.ScoreFormat scoreFormat = Game.challengeMode.GetCurrentScoreFormat();

				OnlineLeaderboards.LeaderboardEntry currentEntry = null;
				OnlineLeaderboards.LeaderboardEntry myEntry = null;
				
				for (; 
					queriedEntryIndex < lastIndex && queriedCount < entries.Count; 
					queriedEntryIndex++, queriedCount++) 
				{
					currentEntry = entries [queriedCount];
					float scoreF = currentEntry.scoreFloat;
					
					Color colorToUse = otherThanMyIDColor;
					if (isLogguedIn) 
					{
						// Player IDs are compared as strings; a match colours the row and sets the
						// rank preview, passing the entry shown just above as the comparison.
						if (currentEntry.id == id) 
						{
							colorToUse = myIDColor;
							SetGlobalRank (currentEntry, myEntry);
						}
					}
					else
					{
						// Example for a player who is not logged in: with entries scoring 100, 80
						// and 60 and a score of 70, only the third entry satisfies 70 > 60 and 70
						// < 80. YOU takes that slot with the entry's rank, and the entry moves one
						// slot down. Because previousEntry then becomes 60, the test cannot match
						// again.
						if (m_lastHighScore > scoreF && m_lastHighScore < previousEntry) 
						{
							//set my global rank
							SetGlobalRankNotLogguedIn (currentEntry.globalRank);
							
							//set name
							m_leaderboardEntriesName[queriedEntryIndex].textMesh.text = "-. " + "YOU (not logged in)";
							//set time
							m_leaderboardEntriesTime[queriedEntryIndex].textMesh.text = OnlineLeaderboards.LeaderboardEntry.GetFormattedScore(m_lastHighScore, scoreFormat);

							//set color
							m_leaderboardEntriesName[queriedEntryIndex].SetOpaqueColor (myIDColor);
							m_leaderboardEntriesTime[queriedEntryIndex].SetOpaqueColor (myIDColor);
							m_leaderboardEntriesIcon[queriedEntryIndex].SetOpaqueColor (myIDColor);
							queriedEntryIndex++;
							// If the inserted row used the last slot, the loop stops before the
							// displaced entry would be written past the range.
							if (queriedEntryIndex >= lastIndex)
							{
								break;
							} 
						}
					}

					// Names are cut to at most 20 characters so that they fit the row width.
					string toShowName = currentEntry.name.Substring(0, Mathf.Min (currentEntry.name.Length, 20));
					m_leaderboardEntriesName[queriedEntryIndex].textMesh.text = currentEntry.globalRank + ". " + toShowName;
					m_leaderboardEntriesTime[queriedEntryIndex].textMesh.text = currentEntry.GetFormattedScore(scoreFormat);
					m_leaderboardEntriesIcon[queriedEntryIndex].GenerateShowForNumPlayers(currentEntry.numPlayers).Execute();

					//set color
					m_leaderboardEntriesName[queriedEntryIndex].SetOpaqueColor (colorToUse);
					m_leaderboardEntriesTime[queriedEntryIndex].SetOpaqueColor (colorToUse);
					m_leaderboardEntriesIcon[queriedEntryIndex].SetOpaqueColor (colorToUse);
					
					previousEntry = scoreF;
					// Remembered as the entry above the next row; SetGlobalRank uses it for the
					// "to reach rank N" message.
					myEntry = currentEntry;
				}
				
				// If the player's score is below every listed score and a slot is left, YOU is
				// appended at the end with the last rank + 1, or rank 1 when the list was empty.
				// For example, a score of 40 under a last entry ranked 57 with 60 points gives
				// #58.
				if (m_lastHighScore < previousEntry && !isLogguedIn && queriedEntryIndex < lastIndex) 
				{
					//set my global rank
					if (currentEntry != null) 
					{
						SetGlobalRankNotLogguedIn (currentEntry.globalRank + 1);
					}
					else
					{
						SetGlobalRankNotLogguedIn (1);
					}
					
					//set name
					m_leaderboardEntriesName[queriedEntryIndex].textMesh.text = "-. " + "YOU (not logged in)";
					//set time
					m_leaderboardEntriesTime[queriedEntryIndex].textMesh.text = OnlineLeaderboards.LeaderboardEntry.GetFormattedScore(m_lastHighScore, scoreFormat);
					int numPlayers = PlayerManager.main.activePlayers.Count; 
					m_leaderboardEntriesIcon[queriedEntryIndex].GenerateShowForNumPlayers(numPlayers).Execute();
					
					//set color
					m_leaderboardEntriesName[queriedEntryIndex].SetOpaqueColor (myIDColor);
					m_leaderboardEntriesTime[queriedEntryIndex].SetOpaqueColor (myIDColor);
					m_leaderboardEntriesIcon[queriedEntryIndex].SetOpaqueColor (myIDColor);
					queriedEntryIndex++;
				}
			}
			
			// Clears the leftover slots; this also covers a null or empty list, where the whole
			// range becomes placeholders.
			for (; 
				queriedEntryIndex < lastIndex; 
				queriedEntryIndex++) 
			{
				m_leaderboardEntriesName[queriedEntryIndex].textMesh.text = "-";
				m_leaderboardEntriesTime[queriedEntryIndex].textMesh.text = "-.--";
			}

			// If the board is visible, the rows are revealed now; otherwise the flag lets the
			// reveal sequence show them when the board opens.
			if (m_inleaderboardMode) 
			{
				m_showLeaderboardEntries.Execute ();
			}
			else
			{
				m_areEntriesReady = true;
			}
		}

		/// <summary>
		/// Sets the rank preview for a player who is not logged in. The tweet hint is added only
		/// when tweeting is allowed, so the rotation has one or two strings.
		/// </summary>
		private void SetGlobalRankNotLogguedIn(int rank)
		{
			SetGlobalRankInternal(rank);
			string name = "YOU (not logged in)";
			
			m_rankPreviewStrings.Clear ();
			m_rankPreviewStrings.Add ("#" + m_lastQueriedGlobalRank + ". " + name);
			m_rankPreview.text = m_rankPreviewStrings[0];
			if (m_allowTweeting) 
			{
				m_rankPreviewStrings.Add ("Tweet to appear on the leaderboards!");
			}
		}

		/// <summary>
		/// Builds the rank preview for the logged-in player. Rank 1 gets a first-place message. Any
		/// other rank gets the gap to the entry above, and ranks above 2 also get the gap to first
		/// place.
		/// </summary>
		private void SetGlobalRank(OnlineLeaderboards.LeaderboardEntry myEntry, OnlineLeaderboards.LeaderboardEntry previousEntry)
		{
			SetGlobalRankInternal(myEntry.globalRank);

			string name = FHPlayerID.general.GetNameToUse();
			if (name == null)
			{
				name = "YOU (not logged in)";
			}
			
			m_rankPreviewStrings.Clear ();
			m_rankPreviewStrings.Add ("#" + m_lastQueriedGlobalRank + ". " + name);
			
			LocalizationManager lm = LocalizationManager.Get();
			if (m_lastQueriedGlobalRank == 1) 
			{
				m_rankPreviewStrings.Add (lm.GetTranslatedText (LocalizationManager.FlatHeroesText.SuvivalFirstPlaceMessage).stringText);
			}
			else
			{
				// Example: with 80 above and 70 for the player, the gap is 10 formatted in the
				// current score format, and [score] and [rank] in the template are replaced with
				// the gap and the rank of the entry above.
				float valueFromPrevious = (previousEntry.scoreFloat - myEntry.scoreFloat);
				string value = OnlineLeaderboards.LeaderboardEntry.GetFormattedScore (valueFromPrevious, Game.challengeMode.GetCurrentScoreFormat ());
				string stillToString = lm.GetTranslatedText (LocalizationManager.FlatHeroesText.SurvivalRankMessage).stringText;
				stillToString = stillToString.Replace ("[score]", value);
				stillToString = stillToString.Replace ("[rank]", previousEntry.globalRank.ToString ());
				m_rankPreviewStrings.Add (stillToString);

				// At rank 2, the entry above is already first place, so the second gap message is
				// left out.
				if (m_lastQueriedGlobalRank > 2) 
				{
					float valueFromNumber1 = (m_lastQueriedNumber1Entry.scoreFloat - myEntry.scoreFloat);
					value = OnlineLeaderboards.LeaderboardEntry.GetFormattedScore (valueFromNumber1, Game.challengeMode.GetCurrentScoreFormat ());
					string stillToNumer1 = lm.GetTranslatedText (LocalizationManager.FlatHeroesText.SurvivalToFirstMessage).stringText;
					stillToNumer1 = stillToNumer1.Replace ("[score]", value);
					m_rankPreviewStrings.Add (stillToNumer1);
				}
			}

			m_rankPreview.text = m_rankPreviewStrings[0];
		}
		
		/// <summary>
		/// Records the rank together with the score and time it belongs to; Step compares these to
		/// decide whether to query again. The rank is also reported to the challenge mode for the
		/// current leaderboard.
		/// </summary>
		private void SetGlobalRankInternal(int rank)
		{
			m_lastQueriedGlobalRank = rank;
			m_lastQueriedGlobalRankScore = m_lastHighScore;
			m_lastQueriedGlobalRankTime = Time.realtimeSinceStartup;

			OnlineLeaderboards.LeaderboardId id = Game.challengeMode.GetCurrentLeaderboard();
			Game.challengeMode.SetNewQueriedRank (id, m_lastQueriedGlobalRank);
		}

		/// <summary>
		/// Completes construction after the base two-option setup: adds the PIN text and score
		/// code, wires the screenshot into the shared interpolations and extends messageIn and
		/// messageOut with screenshot, menu and leaderboard steps. It ends by installing
		/// WaitAnswerAndTweet as the wait step.
		/// </summary>
		public override void Init ()
		{
			base.Init (Mode.TwoOptions);

			name = "ScoreBeaten message";

			title.textMesh.anchor = TextAnchor.MiddleLeft;
			// The default positions are captured right after the base setup, before any layout
			// code moves the title or body text.
			m_defaultTitlePos = title.transform.localPosition;
			m_defaultTextPos = textBody.transform.localPosition;
			
			m_pinText = TextObject.GenerateObject (FontType.CorbertRegular);
			m_pinText.name = "text PIN"; 
			m_pinText.SetOpaqueColor (StyleManager.currentPalette.special);
			m_pinText.textMesh.text = "PIN: ";
			m_pinText.textMesh.anchor = TextAnchor.MiddleLeft;
			m_pinText.transform.localScale = Vector3.one * 0.004f;
			m_pinText.transform.parent = acceptButton.transform;
			m_pinText.transform.localPosition = m_PINPos;
			m_pinText.GenerateFadeMovementShow2 (0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);
			m_pinText.gameObject.SetActive (false);
			m_pinText.GetComponent<Renderer>().sortingOrder = 4;
			// The PIN text is only shown by the tweet flow, but messageOut always hides it, so a
			// half-finished PIN entry disappears with the pop-up.
			messageOut.AddWithDelay (new HideAndDeactivateAction (m_pinText), 0.2f);
			
			m_scoreCode = TextObject.GenerateObject (FontType.CorbertRegular);
			m_scoreCode.name = "score code"; 
			m_scoreCode.SetOpaqueColor (StyleManager.currentPalette.special);
			// Gives the code text an initial value from a score of 10; SetHighScore replaces it
			// with the code for the real score.
			m_scoreCode.textMesh.text = GetScoreCode (10.0f);
			m_scoreCode.textMesh.anchor = TextAnchor.LowerLeft;
			m_scoreCode.transform.localScale = Vector3.one * 0.005f;
			m_scoreCode.GenerateFadeMovementShow2 (0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);
			m_scoreCode.gameObject.SetActive (false);
			messageIn.AddWithDelay (new ActivateAndShowAction (m_scoreCode), 0.2f);
			messageOut.AddWithDelay (new HideAndDeactivateAction (m_scoreCode), 0.2f);
			
			m_screenshot = ImageObjectGUI.GenerateObject ();
			m_screenshot.name = "Screenshot";
			m_screenshot.alpha = 0.0f;
			m_screenshot.transform.localPosition = m_finalImagePos;
			m_screenshot.GenerateFadeMovementShow3 (0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.zero);

			m_moveScreenshot.target = m_screenshot.transform;
			m_scaleScreenshot.target = m_screenshot.transform;

			float aspect = CameraUtils.main.aspect;
			float aspectToUse = 16.0f / 9.0f;
			
			// The screenshot is scaled by aspect / (16/9), inside a panel that OnActive scales by
			// the same factor. At 16:10 that gives 0.25 * 0.9 = 0.225.
			float previousScale = m_finalImageSize * (aspect / aspectToUse);
			SetScaleAction scale = new SetScaleAction (m_screenshot.transform, previousScale);
			SetPositionAction position = new SetPositionAction (m_screenshot.transform, m_finalImagePos, true);
			ActionParallelList screenshotOn = new ActionParallelList ();
			screenshotOn.Add (scale);
			screenshotOn.Add (position);
			screenshotOn.Add (new ActivateAndShowAction (m_screenshot));

			// The menu button's reveal is wrapped in a conditional so the showMenuButton property
			// can suppress it; the demo shows the zoom button instead.
			if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
			{
				m_showMenuButton = new GenericConditinalAction(new ActivateAndShowAction (menuButton), Action.dummy);
				messageIn.AddWithDelay (m_showMenuButton, 1.8f);
			}
			else
			{
				messageIn.AddWithDelay (new ActivateAndShowAction (seeScreenShotButton), 1.7f);
			}
			// The screenshot is set up and shown 0.8 s in only when tweeting is allowed. The
			// leaderboard reveal is queued here only when opening straight into leaderboard mode,
			// because otherwise m_transformHighScores runs it.
			messageIn.Add (new CanTweetConditionalAction(this, new DelayedAction (screenshotOn, 0.8f), Action.dummy));
			messageIn.Add (new IsLeaderBoardsModeConditionAction(this, new DelayedAction (m_showLeaderboards, 0.8f), Action.dummy));

			messageOut.AddWithDelay (new HideAndDeactivateAction (m_screenshot), 0.2f);
			messageOut.AddWithDelay (new HideAndDeactivateAction (seeScreenShotButton), 0.2f);
			messageOut.AddWithDelay (new HideAndDeactivateAction (menuButton), 0.2f);

			// Replaces the base wait step, so all input handling for this pop-up goes through
			// WaitAnswerAndTweet.Step.
			m_waitAnswer = new WaitAnswerAndTweet (this);

			SetMode (Mode.TwoOptions);
        }

		/// <summary>
		/// Recolours every widget to the current palette, lays out the pop-up for the effective
		/// ShowMode and picks up an existing Twitter login. In the demo build it schedules the
		/// extra panels. It then scales the panel for the aspect ratio and starts
		/// QuickMessageManager, which watches the show action.
		/// </summary>
		public override void OnActive ()
		{
			base.OnActive ();

			Color specialColor = StyleManager.currentPalette.special;
			Color attackColor = StyleManager.currentPalette.attack;
			m_pinText.SetOpaqueColor (specialColor);
			m_scoreCode.color = specialColor;
			seeScreenShotButton.color = specialColor;
			seeScreenShotButton.SetSymbol (InterfaceManager.Get ().iconSet, true);
			menuButton.color = specialColor;
			m_rankPreview.SetOpaqueColor (specialColor);
			m_dailyCost.SetOpaqueColor (attackColor);
			if (m_demoFeaturesText != null)
			{
				m_demoFeaturesText.SetOpaqueColor (specialColor);
			}
			m_showTop3Separator.condition = false;

			Camera mainCamera = CameraUtils.main;
			// Places the score code 10 pixels in from the bottom-left corner of the screen, 3
			// units from the camera; its LowerLeft anchor keeps the text inside the screen.
			m_scoreCode.transform.position = mainCamera.ScreenToWorldPoint (new Vector3 (10.0f, 10.0f, 3.0f));

			// Leaderboard mode opens with an empty title and body and with deny and menu already
			// at their post-transition positions, the same values the m_transformHighScores
			// targets use.
			if (GetShowMode () == ShowMode.Leaderboards)
			{
				SetLeaderBoardsMode ();
				title.text = string.Empty;
				textBody.text = string.Empty;
				menuButton.transform.localScale = Vector3.one * 0.018f;
				menuButton.transform.localPosition = new Vector3 (0.21f, -0.2552f, -0.01f);
				denyButton.transform.localScale = Vector3.one * 0.018f;
				denyButton.transform.localPosition = new Vector3 (0.21f, -0.3002f, -0.01f);
			}
			else
			{
				title.text = LocalizationManager.Get().GetTranslatedText (LocalizationManager.FlatHeroesText.NewHighScore).stringText;
				textBody.text = m_tweetMessage;
				float xSeparation = CameraUtils.main.aspect / 3.3f;
				SetNormalBoardsMode ();
				denyButton.transform.localScale = Vector3.one * 0.025f;
				denyButton.transform.localPosition = new Vector3 (xSeparation, -0.11f, -0.01f);
				acceptButton.transform.localScale = Vector3.one * 0.025f;
				// Highlight layout: buttons at scale 0.025 along y -0.11, with retry at
				// xSeparation; the demo moves the zoom button under retry.
				acceptButton.transform.localPosition = new Vector3 (-0.142f, -0.11f, -0.01f);
				seeScreenShotButton.transform.localScale = Vector3.one * 0.025f;
				seeScreenShotButton.transform.localPosition = new Vector3 (0.538f, 0.02f, -0.01f);
				menuButton.transform.localScale = Vector3.one * 0.025f;
				menuButton.transform.localPosition = new Vector3 (-0.422f, -0.11f, -0.01f);
				textBody.transform.localScale = Vector3.one * 0.004f;
				textBody.transform.localPosition = m_textPosToTweet;
				if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
				{
					seeScreenShotButton.transform.localPosition = new Vector3 (xSeparation, -0.22f, -0.01f);
				}
			}

			m_tweetSquareSeparator.GetComponent<Renderer>().material.color = specialColor;
			m_top3SquareSeparator.GetComponent<Renderer>().material.color = specialColor;
			m_leaderboardTittle.SetOpaqueColor (specialColor);
			m_leaderboardWarningText.SetOpaqueColor (specialColor);
			for (int i = 0; i < m_numLeaderboardEntries; i++)
			{
				m_leaderboardEntriesName[i].SetOpaqueColor (specialColor);
				m_leaderboardEntriesTime[i].SetOpaqueColor (specialColor);
			}

			PostOnTwitter tweet = PostOnTwitter.Get();
			// If Twitter is already authorised but no Twitter ID is stored yet, the handle is
			// stored now without refreshing the leaderboard.
			if (FHPlayerID.general.twitterID == null && tweet.currentState == PostOnTwitter.State.CanTweet)
			{
				OnTwitterLogin (tweet.userID, "@" + tweet.userHandle, false);
			}

			// The extra panels copy the background and body colours, so they match whichever
			// palette is active when the pop-up opens.
			m_extraBackgroundBot.GetComponent<Renderer>().material.color = m_backgroundPlane.GetComponent<Renderer>().material.color;
			m_extraBackgroundTop.GetComponent<Renderer>().material.color = m_backgroundPlane.GetComponent<Renderer>().material.color;
			m_extraTextBot.color = textBody.color;
			m_extraTextTop.color = textBody.color;

			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
			{
				DelayedAction showExtraTextBot = new DelayedAction (m_showExtraTextBot, 1.5f);
				showExtraTextBot.timeMode = TimeMode.Real;
				showExtraTextBot.Execute ();
				// The top "thanks" panel appears only when the score equals the demo time limit to
				// within 0.1, the same test SetHighScore uses to retitle the message.
				if (Mathf.Abs(m_lastHighScore - Game.challengeMode.timeLimitDemo) < 0.1f)
				{
					m_showExtraTextTop.Execute ();
				}
			}

			float aspect = mainCamera.aspect;
			float aspectToUse = 16.0f / 9.0f;
			// Scales the panel by aspect / (16/9): 1 at 16:9 and 0.9 at 16:10. The leaderboard
			// transition eases it back to 1.
			transform.localScale = Vector3.one * (aspect / aspectToUse);

			new QuickMessageManager (this, m_show, m_waitAnswer, m_hide).Execute ();
		}

		/// <summary>
		/// Returns Leaderboards when the pop-up is shown from pause and highScoreTimer is under 2
		/// s; otherwise it returns the configured showMode. The result depends on
		/// m_showingFromPause, which is true only between BeforeShowFromPause and
		/// AfterShowFromPause.
		/// </summary>
		public ShowMode GetShowMode ()
		{
			bool showLeaderboardsDirectly = m_showingFromPause && Game.challengeMode.highScoreTimer < 2.0f;
			if (showLeaderboardsDirectly)
			{
				return ShowMode.Leaderboards;
			}
			return showMode;
		}

		/// <summary>
		/// Per-frame wait step that runs while the pop-up is on screen. It handles the tweet,
		/// retry, leaderboard and menu buttons, the PIN entry, the leaderboard query and the
		/// rotation of the preview texts. It returns Stopped only when the player retries or goes
		/// to the menu.
		/// </summary>
		private class WaitAnswerAndTweet : PopUpMessageText.WaitAnswer
		{
			PopUpMessageScoreBeatenWithLeaderboards m_message;
			TextEditor m_textEditor;
			string m_lastPINTried;
			bool m_triedToEnterPIN;
			/// <summary>
			/// Tweet progress: Idle until accept is fully held, WantsToTweet while authorisation
			/// and the PIN are sorted out, TweetRequested once the tweet is sent, and Done
			/// afterwards.
			/// </summary>
			private enum State
			{
				Idle,
				WantsToTweet,
				TweetRequested,
				Done, 
			}
			private State m_state;

			/// <summary>
			/// Replaces the PIN text with "Tweeting..." for 1.5 s and then hides it; Step waits
			/// while it is active.
			/// </summary>
			ActionList m_tweetSucessfulAction;

			private int m_zoomImageHintState;

			private PetitionChecker<int> m_tweetPetitionChecker;
			float m_timeAccessRequested;

			private bool m_alreadyAskedForLeaderboards;
			private bool m_alreadyShownRankPreview;
			
			private ParallelTweeting m_parallelTweeting;

			private ActionParallelList m_swapRankText;
			private TextMeshSetText m_rankPreviewSetText;
			private int m_rankPreviewTextCurrentIndex;
			private PositionInterpolation m_rankPreviewMoveIn, m_rankPreviewMoveOut;

			private bool m_quickRetry;
			private ChallengeMode m_challengeMode;

			/// <summary>
			/// Builds the reusable actions once per pop-up. The rank-swap list fades and slides the
			/// preview out from 0.5 s, sets the next text at 0.7 s and brings it back from 0.8 s; a
			/// 3.5 s wait spaces the swaps.
			/// </summary>
			public WaitAnswerAndTweet(PopUpMessageScoreBeatenWithLeaderboards message) : base (message)
			{
				m_message = message;
				m_textEditor = new TextEditor ();

				m_tweetPetitionChecker = new PetitionChecker<int> (0);
				
				m_tweetSucessfulAction = new ActionList ();
				m_tweetSucessfulAction.timeMode = TimeMode.Real;
				m_tweetSucessfulAction.Add (m_message.m_pinText.Hide ());
				m_tweetSucessfulAction.Add (new TextMeshSetText(m_message.m_pinText.textMesh, "Tweeting..."));
				m_tweetSucessfulAction.Add (new ActivateAndShowAction (m_message.m_pinText));
				m_tweetSucessfulAction.Add (new WaitAction (1.5f));
				m_tweetSucessfulAction.Add (new HideAndDeactivateAction (m_message.m_pinText));

				m_parallelTweeting = new ParallelTweeting (null, Vector3.zero, Color.white);

				//swap rank preview
				m_rankPreviewMoveIn = new PositionInterpolation(m_message.m_rankPreview.transform, Vector3.zero, 0.2f, Ease.OutSin);
				m_rankPreviewMoveIn.useLocalValues = true;
				m_rankPreviewMoveOut = new PositionInterpolation(m_message.m_rankPreview.transform, Vector3.zero, 0.2f, Ease.InSin);
				m_rankPreviewMoveOut.useLocalValues = true;

				m_rankPreviewSetText = new TextMeshSetText (m_message.m_rankPreview.textMesh, string.Empty);
				m_swapRankText = new ActionParallelList();
				m_swapRankText.timeMode = TimeMode.Real;
				m_swapRankText.AddWithDelay (new LemonObject.ColorAlphaObjectInterpolation(m_message.m_rankPreview, 0.0f, 0.2f, Ease.OutSin), 0.5f);
				m_swapRankText.AddWithDelay (m_rankPreviewMoveIn, 0.5f);
				m_swapRankText.AddWithDelay (m_rankPreviewSetText, 0.7f);
				m_swapRankText.AddWithDelay (m_rankPreviewMoveOut, 0.8f);
				m_swapRankText.AddWithDelay (new LemonObject.ColorAlphaObjectInterpolation(m_message.m_rankPreview, 1.0f, 0.2f, Ease.InSin), 0.8f);
				m_swapRankText.Add (new WaitAction (3.5f));

				m_challengeMode = Game.challengeMode;
				
				timeMode = TimeMode.Real;
			}

			/// <summary>
			/// Enables quick retry and shortens the retry hold to 0.2 s, but only outside pause and
			/// when 25 points are affordable. On a daily run that has been played fewer than once,
			/// it returns without changing anything.
			/// </summary>
			public void SetQuickRetry (bool quickRetry)
			{
				if (!m_message.m_showingFromPause && m_challengeMode.CanIBuyThis (25))
				{
					if (m_challengeMode.CurrentLevelIsRandomSurvival () == ChallengeMode.SurvivalSeed.Daily)
					{
						int timesPlayedDaily = m_challengeMode.GetNumTimesPlayedDaily ();
						if (timesPlayedDaily < 1) 
						{
							return;
						}
					}
					m_message.denyButton.holdTime = 0.2f;
					m_quickRetry = quickRetry;
				}
			}

			/// <summary>
			/// Resets the per-show state. The current clipboard text is recorded as already tried,
			/// so it is never submitted as a PIN. The retry hold time is set here for each showing.
			/// </summary>
			protected override void OnStart ()
			{
				m_textEditor.text = string.Empty;
				m_textEditor.Paste();
				string clipboardText = m_textEditor.text;
				m_lastPINTried = clipboardText;
				m_triedToEnterPIN = false;
				
				m_state = State.Idle;

				m_alreadyAskedForLeaderboards = false;
				m_alreadyShownRankPreview = false;

				m_timeAccessRequested = 0.0f;

				m_zoomImageHintState = 0;

				//do swap rank preview
				Vector3 swapRankDisplacement = new Vector3 (5.0f, 0.0f, 0.0f);
				Vector3 swapRankCenterPos = new Vector3 (0.0f, -4.4f, 0.0f);
				m_rankPreviewMoveIn.Set (swapRankCenterPos, swapRankCenterPos + swapRankDisplacement);
				m_rankPreviewMoveOut.Set (swapRankCenterPos - swapRankDisplacement, swapRankCenterPos);
				// Starts at 1 because the show action already displays string 0, so the first swap
				// moves on to the next hint.
				m_rankPreviewTextCurrentIndex = 1;

				Game.Get().GetLeaderboard().Setup ();

				if (!m_message.m_showingFromPause)
				{
					if (m_challengeMode.CurrentLevelIsRandomSurvival () == ChallengeMode.SurvivalSeed.Daily)
					{
						//show points
						m_challengeMode.ShowCurrentPointsAction ().Execute ();

						//increase cost per retry
						m_message.m_dailyCost.text = "-" + ChallengeMode.GetPointsString (25);
						m_message.m_showDailyCost.Execute ();
						
						// On a daily run the retry hold grows shorter with more plays: 0-1 plays
						// give 1.5 s, 2 give 1.4 s, 3-4 give 1.2 s and 5 or more give 1.0 s.
						int timesPlayedDaily = m_challengeMode.GetNumTimesPlayedDaily ();
						if (timesPlayedDaily < 2) 
						{
							m_message.denyButton.holdTime = 1.5f;
						} 
						else if (timesPlayedDaily < 3) 
						{
							m_message.denyButton.holdTime = 1.4f;
						} 
						else if (timesPlayedDaily < 5) 
						{
							m_message.denyButton.holdTime = 1.2f;
						} 
						else 
						{
							m_message.denyButton.holdTime = 1.0f;
						}
					}
					else
					{
						m_message.denyButton.holdTime = 0.6f;
					}
				}
				else
				{
					m_message.denyButton.holdTime = 0.6f;
				}

				m_quickRetry = false;
				
				base.OnStart ();
			}

			/// <summary>
			/// Steps run in a fixed order each frame: the seed check, a pause while the layout
			/// changes, the tweet flow, the tweet button, retry, the leaderboard query, the
			/// leaderboard button, the rank preview, the menu button and the text rotations. Retry
			/// and menu return Stopped, which ends the wait.
			/// </summary>
			protected override ActionStatus Step ()
			{
				CoopFailScreen.Get().playAgain = true;

				//check if any setting is different
				if (m_challengeMode.CurrentLevelIsRandomSurvival () == ChallengeMode.SurvivalSeed.Daily
				    && Game.challengeMode.GetRandomDailySeed () != Game.challengeMode.dailySeedOnStart 
				    && !m_message.m_showingFromPause
				    && m_message.denyButton.lemonActive 
				    && !m_message.denyButton.swappingIcon
				    ) 
				{
					Debug.Log ("Seed changed!");
					Action hideButton = new HideAndDeactivateAction (m_message.denyButton);
					hideButton.timeMode = TimeMode.Real;
					hideButton.Execute ();
				}
				
				// While the layout change is animating, no input is processed.
				if (m_message.m_transformHighScores.isActive) 
				{
					return ActionStatus.Started;
				}

				PostOnTwitter tweet = PostOnTwitter.Get();

				//already tweeting
				if (m_state == State.TweetRequested)
				{
					if (m_tweetSucessfulAction.isActive)
					{
						return ActionStatus.Started;
					}

					if (m_tweetPetitionChecker.state == PetitionChecker<int>.State.Processing)
					{
						m_state = State.Done;
					}
				}

				//trying to tweet
				else if (m_message.m_canTweet)
				{
					switch (tweet.currentState)
					{
					case PostOnTwitter.State.Initial:
						break;
					case PostOnTwitter.State.NeedsAccess:
						// Access is requested when the player wants to tweet, or right after a PIN
						// was submitted; the flag is cleared so each attempt requests access once.
						// The request time delays the next clipboard read.
						if (m_state == State.WantsToTweet || m_triedToEnterPIN)
						{
							PostOnTwitter.Get().RequestAccess();
							m_triedToEnterPIN = false;
							m_timeAccessRequested = Time.realtimeSinceStartup;
						}
						break;
					case PostOnTwitter.State.NeedsPIN:
						if (m_state == State.WantsToTweet) 
						{
							TryToGetPINFromClipboard ();
							ReadPINFromKeyboard ();
						}
						break;
					case PostOnTwitter.State.CanTweet:
						if (m_state == State.WantsToTweet)
						{
							//store twitter login
							m_message.OnTwitterLogin(tweet.userID, "@" + tweet.userHandle, m_alreadyAskedForLeaderboards);

							//show working.... cool! animation (request score, request image creation, request message creation)
							float timeDotsCircling = 2.0f;
							// The dots cycle every 2 s: at t = 1.2 s the fraction is 0.6, giving
							// "working..".
							float timeTweening = Mathf.Repeat (Time.realtimeSinceStartup, timeDotsCircling);
							float percentageTween = timeTweening / timeDotsCircling;
							string toShow = "working";
							if(percentageTween > 0.25f)	toShow += ".";
							if(percentageTween > 0.50f)	toShow += ".";
							if(percentageTween > 0.75f)	toShow += ".";
							m_message.m_pinText.textMesh.text = toShow;

							// The tweet is sent only once an encoded GIF exists; until then this
							// branch keeps showing the working animation on each frame.
							var encodedGif = AwesomenessTracker.Get().lastEncodedGif;
							if (encodedGif != null)
							{
								tweet.TweetMessage(m_message.GetMessageToTweet (), encodedGif, m_tweetPetitionChecker);

								Vector3 worldPos = m_message.acceptButton.transform.position;
								m_parallelTweeting.Set (m_tweetPetitionChecker, worldPos, StyleManager.currentPalette.special);
								m_parallelTweeting.Execute ();

								m_tweetSucessfulAction.Execute ();

								m_state = State.TweetRequested;
							}
						}
						break;
					}
				}
				
				//click to tweet
				if (m_message.acceptButton.heldPercentage >= 1.0f || m_triedToEnterPIN) 
				{
					if (m_state == State.Idle) 
					{
						m_message.HideTweetButton ();
						m_state = State.WantsToTweet;
					}
				}

				if (m_challengeMode.CurrentLevelIsRandomSurvival () == ChallengeMode.SurvivalSeed.Daily 
				    && !m_challengeMode.IsTotalScoreVisible ()) 
				{
					m_challengeMode.ShowCurrentPointsAction ().Execute ();
				}
				
				//click to retry
				if (m_state == State.WantsToTweet) 
				{
					m_message.denyButton.lemonActive = false;
				}
				else
				{
					m_message.denyButton.lemonActive = true;
					if(m_message.denyButton.heldPercentage >= 1.0f || m_quickRetry)
					{
						//spend points for retry!
						if (!m_message.m_showingFromPause && m_challengeMode.CurrentLevelIsRandomSurvival () == ChallengeMode.SurvivalSeed.Daily)
						{
							// A daily retry outside pause costs 25 points. If the points cannot be
							// spent, the wait keeps running and nothing else happens.
							bool haveEnoughPoints = m_challengeMode.SpendPoints (25);
							if (haveEnoughPoints)
							{
								new DelayedAction (m_challengeMode.HideCurrentPointsAction (), 3.0f).Execute ();
							}
							else
							{
								return ActionStatus.Started;
							}
						}
						
						// Any unfinished Twitter state is reset before leaving, but an authorised
						// session is kept.
						if (tweet.currentState != PostOnTwitter.State.CanTweet)
						{
							tweet.ResetState();
						}
						
						m_message.OnDeny ();
						return ActionStatus.Stopped;
					}
					else if (m_message.denyButton.heldPercentage > 0.01f) 
					{
						if (!m_message.m_showingFromPause && m_challengeMode.CurrentLevelIsRandomSurvival () == ChallengeMode.SurvivalSeed.Daily) 
						{
							if (m_challengeMode.CanIBuyThis (25) && Game.challengeMode.GetRandomDailySeed() != -1)
							{
								if (!m_message.m_buzzCostAction.isActive && !m_message.m_showDailyCost.isActive) 
								{
									m_message.m_buzzCostAction.Set (0.1f, 2 + Mathf.CeilToInt (m_message.denyButton.heldPercentage * 10.0f), 
									                                Vector3.right, 0.3f);
									m_message.m_buzzCostAction.Execute ();
								}
							}
							else
							{
								SoundEffectPlayer.main.PlaySound (SoundLibrary.EffectList.CouldntStartGame);
								m_message.denyButton.AbortPress ();
								if (!m_message.m_buzzCostAction.isActive && !m_message.m_showDailyCost.isActive) 
								{
									m_message.m_buzzCostAction.Set (0.5f, 4, 
									                                Vector3.right, 1.0f);
									m_message.m_buzzCostAction.Execute();
								}
							}
						}
					}
				}

				//ask for leaderboards
				if (!m_alreadyAskedForLeaderboards)
				{
					bool shouldUpdate = false;
	
					if (m_message.m_showingFromPause)
					{
						shouldUpdate = true;
					}

					if (m_message.m_lastQueriedGlobalRank == -1)
					{
						shouldUpdate = true;
					}
					else if (Time.realtimeSinceStartup - m_message.m_lastQueriedGlobalRankTime > 30.0f)
					{
						shouldUpdate = true;
					}
					else if (m_message.m_lastHighScore - m_message.m_lastQueriedGlobalRankScore > 1.0f)
					{
						shouldUpdate = true;
					}
					else if (m_message.m_showingFromPause)
					{
						shouldUpdate = true;
					}

					if (shouldUpdate)
					{
						m_alreadyAskedForLeaderboards = true;
						new UpdateScores (m_message, Game.challengeMode.GetCurrentLeaderboard ()).Execute();
					}
				}

				//show leaderboards
				if (m_message.leaderboardButton.heldPercentage >= 1.0f)
				{
					m_message.SetLeaderBoardsMode();
					m_message.m_transformHighScores.Execute();
					m_message.m_hideRankPreview.Execute ();
					m_message.m_hideExtraTextBot.Execute ();
					m_message.m_hideExtraTextTop.Execute ();
				}

				//swap rank preview
				if (!m_message.m_inleaderboardMode && m_message.leaderboardButton.heldPercentage < 0.1f &&
				    !m_alreadyShownRankPreview && m_message.m_lastQueriedGlobalRank != -1) 
				{
					m_alreadyShownRankPreview = true;
					m_message.m_showRankPreview.Execute ();
				}

				// The menu exit needs every show, hide and transition animation to be finished. It
				// stops the mode, starts the menu transition and then runs OnAccept to hide the
				// buttons.
				if (!m_message.messageIn.isActive && !m_message.messageOut.isActive && !m_message.m_transformHighScores.isActive) 
				{
					//go to menu
					float t = m_message.menuButton.heldPercentage;
					if(t >= 0.99f)
					{
						CoopFailScreen.Get().playAgain = false;
						ScenarioArea.main.c_scenarioPlatforms.reusePlatforms = false;
						MusicManager.gamePlayExperience = 0.0f;
						if (!MusicManager.Get().IsCurrentSongInAnyList())
						{
							MusicManager.Get().Next();
						}
						GameStats.OnMatchAbort (true, GameMode.current);
						PauseManager.Get ().GenerateGoToMenuAction ().Execute ();
						GameMode.current.Stop ();
						if (GameMode.current == Game.challengeMode) 
						{
							Game.challengeMode.VeteDeUnaVez ();
						}
						FastForwardIconManager.Get ().SetNoTarget ();
						m_message.OnAccept ();

						return ActionStatus.Stopped;
					}
				}

				//swap preview rank text
				if (!m_message.m_showRankPreview.isActive && 
				    !m_message.m_hideRankPreview.isActive &&
				    !m_swapRankText.isActive && 	
				    m_message.m_rankPreviewStrings.Count > 0)
				{
					m_rankPreviewTextCurrentIndex = m_rankPreviewTextCurrentIndex % m_message.m_rankPreviewStrings.Count; 
					m_rankPreviewSetText.Set (m_message.m_rankPreviewStrings [m_rankPreviewTextCurrentIndex]);
					m_swapRankText.Execute ();

					m_rankPreviewTextCurrentIndex = (m_rankPreviewTextCurrentIndex + 1) % m_message.m_rankPreviewStrings.Count;
				}

				//swap demo preview text
				if (m_message.m_demoFeaturesText != null &&
				    !m_message.m_hideDemoFeatures.isActive && 
				    !m_message.m_showExtraTextBot.isActive &&
				    !m_message.m_swapDemoFeaturesText.isActive)
				{
					m_message.m_demoFeaturesTextCurrentIndex = (m_message.m_demoFeaturesTextCurrentIndex + 1) % m_message.m_demoFeaturesStrings.Length;
					m_message.m_demoFeaturesSetText.Set (m_message.m_demoFeaturesStrings[m_message.m_demoFeaturesTextCurrentIndex]);
					m_message.m_swapDemoFeaturesText.Execute ();
				}

				return ActionStatus.Started;
			}

			/// <summary>
			/// Stopping the rank swap on both exit paths keeps it from changing the preview text
			/// after the pop-up is gone.
			/// </summary>
			protected override void OnFinish ()
			{
				m_swapRankText.Stop ();
			}

			protected override void OnStop ()
			{
				m_swapRankText.Stop ();
			}

			/// <summary>
			/// Submits the clipboard as a PIN only if it differs from the last try, more than 1 s
			/// has passed since access was requested, it has the PIN format and the application has
			/// focus, so an old or repeated PIN is not sent again.
			/// </summary>
			void TryToGetPINFromClipboard()
			{
				//try pasting from clipboard
				m_textEditor.text = string.Empty;
				m_textEditor.Paste();
				string clipboardText = m_textEditor.text;
				float timeSinceLastClipboardRead = Time.realtimeSinceStartup - m_timeAccessRequested;

				if (m_lastPINTried != clipboardText && timeSinceLastClipboardRead > 1.0f && HasPINFormat(clipboardText) && Game.applicationFocus) 
				{
					PostOnTwitter.Get ().EnterPIN (clipboardText);
					m_lastPINTried = clipboardText;
					
					m_triedToEnterPIN = true;
				}
			}

			/// <summary>
			/// A PIN is exactly seven ASCII digits: "0123456" passes, while "012345" or "01234a6"
			/// fail.
			/// </summary>
			bool HasPINFormat(string pin)
			{
				if (pin.Length != 7)
				{
					return false;
				}
				for (int i = 0; i < pin.Length; i++)
				{
					if (pin[i] < '0' || pin[i] > '9')
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Applies this frame's typed characters to the stored PIN. Backspace removes the last
			/// digit, digits are appended up to seven and other characters are ignored. A complete
			/// seven-digit PIN is submitted and the input is cleared.
			/// </summary>
			void ReadPINFromKeyboard()
			{
				string typedPIN = m_message.GetTypedPIN ();
				char c;
				foreach (var type in Input.inputString) 
				{
					c = type;
					if (c == "\b"[0])
					{
						// has backspace/delete been pressed?
						int typedPINlengthUntrimmed = typedPIN.Length;
						if (typedPINlengthUntrimmed > 0)
						{
							typedPIN = typedPIN.Substring(0, typedPINlengthUntrimmed - 1);
						}
					}
					else if ((c >= '0' && c <= '9') && (typedPIN.Length < 7))
					{
						typedPIN += c;
					}
				}

				if (HasPINFormat (typedPIN)) 
				{
					PostOnTwitter.Get ().EnterPIN (typedPIN);
					m_lastPINTried = typedPIN;
					m_triedToEnterPIN = true;
					typedPIN = string.Empty;
				}

				m_message.SetTypedPIN (typedPIN);
			}
		}

		/// <summary>
		/// Chooses its first action while the pop-up is in leaderboard mode and its second action
		/// otherwise.
		/// </summary>
		private class IsInLeaderboardMode : ConditionalAction
		{
			PopUpMessageScoreBeatenWithLeaderboards target;
			
			public IsInLeaderboardMode (PopUpMessageScoreBeatenWithLeaderboards target, Action A, Action B) : base (A, B)
			{
				this.target = target;
			}
			
			protected override bool ConditionCheck ()
			{
				return target.m_inleaderboardMode;
			}
		}
		
		/// <summary>
		/// Chooses its first action when SetHighScore allowed tweeting.
		/// </summary>
		private class CanTweetConditionalAction : ConditionalAction
		{
			public PopUpMessageScoreBeatenWithLeaderboards popUpMessage;
			public CanTweetConditionalAction (PopUpMessageScoreBeatenWithLeaderboards wavesMode, Action actionA, Action actionB) : base (actionA, actionB)
			{
				popUpMessage = wavesMode;
			}
			
			protected override bool ConditionCheck ()
			{
				return popUpMessage.m_canTweet;
			}
		}
		
		/// <summary>
		/// Requests the global top twelve and the entries from five above to five below the player,
		/// waits for both requests and the reveal sequence, then fills the rows or shows the
		/// unavailable state.
		/// </summary>
		private class UpdateScores : Action
		{
			PopUpMessageScoreBeatenWithLeaderboards m_target;
			private OnlineLeaderboards m_onlineLeaderboards;
			Action m_requestTopAction;
			Action m_requestLocalAction;
			private ActionList m_requestScoresList = new ActionList();
			
			PetitionChecker<List<OnlineLeaderboards.LeaderboardEntry>> m_topScoresPetition;
			PetitionChecker<List<OnlineLeaderboards.LeaderboardEntry>> m_LocalScoresPetition;

			public UpdateScores (PopUpMessageScoreBeatenWithLeaderboards target, OnlineLeaderboards.LeaderboardId leaderboardId)
			{
				m_topScoresPetition = new PetitionChecker<List<OnlineLeaderboards.LeaderboardEntry>> (new List<OnlineLeaderboards.LeaderboardEntry> ());
				m_LocalScoresPetition = new PetitionChecker<List<OnlineLeaderboards.LeaderboardEntry>> (new List<OnlineLeaderboards.LeaderboardEntry> ());

				m_target = target;
				m_onlineLeaderboards = OnlineLeaderboards.Get();

				m_requestTopAction = new OnlineLeaderboards.RequestTopScoresSteam(
					m_topScoresPetition,
                    m_onlineLeaderboards,
                    leaderboardId,
                    Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, m_target.m_numLeaderboardEntries);
				m_requestLocalAction = new OnlineLeaderboards.RequestTopScoresSteam(
					m_LocalScoresPetition,
                    m_onlineLeaderboards,
                    leaderboardId,
                    Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -5, 5);

				m_requestScoresList.Add(m_requestTopAction);
				m_requestScoresList.Add(m_requestLocalAction);
				m_requestScoresList.timeMode = TimeMode.Real;

				timeMode = TimeMode.Real;
			}

			/// <summary>
			/// Marks the network as available and restarts the request list from scratch before
			/// switching the rows to loading.
			/// </summary>
			protected override void OnStart ()
			{
				m_target.m_networkState = NetworkShownState.Available;
				base.OnStart ();
				m_requestScoresList.Stop();
				m_requestScoresList.Execute();
				m_target.SetLeaderboardLoading ();
			}

			/// <summary>
			/// If the around-user list starts at rank 6 or better, the player is already in the top
			/// twelve, so the full top list is shown. Otherwise the top three are followed by the
			/// local entries; for example, a local list starting at rank 40 gives rows 1-3 and then
			/// 40 onwards.
			/// </summary>
			protected override ActionStatus Step ()
			{
				if (m_requestLocalAction.isActive || 
				    m_requestTopAction.isActive || 
				    m_target.m_showLeaderboards.isActive) 
				{
					return ActionStatus.Started;
				}

				if (m_LocalScoresPetition.state == PetitionChecker<List<OnlineLeaderboards.LeaderboardEntry>>.State.Succeeded &&
				    m_topScoresPetition.state == PetitionChecker<List<OnlineLeaderboards.LeaderboardEntry>>.State.Succeeded) 
				{
					if (m_LocalScoresPetition.result.Count > 0 && m_topScoresPetition.result.Count > 0) 
					{
						if (m_LocalScoresPetition.result [0].globalRank <= 6) 
						{
							m_target.SetLeaderboardFull (m_topScoresPetition.result);
						} 
						else 
						{
							m_target.SetLeaderboardTop3 (m_topScoresPetition.result);
							m_target.SetLeaderboardLocal (m_LocalScoresPetition.result);
						}
					} 
					else 
					{
						m_target.SetLeaderboardFull (m_topScoresPetition.result);
					}
				}
				else
				{
					m_target.SetLeaderboardUnavailable ();
				}
				
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Chooses its first action when GetShowMode returns Leaderboards.
		/// </summary>
		protected class IsLeaderBoardsModeConditionAction : ConditionalAction
		{
			public PopUpMessageScoreBeatenWithLeaderboards popUpMessageScoreBeatenWithLeaderboards;
			public IsLeaderBoardsModeConditionAction (PopUpMessageScoreBeatenWithLeaderboards popUpMessageScoreBeatenWithLeaderboards, Action actionA, Action actionB) : base (actionA, actionB)
			{
				this.popUpMessageScoreBeatenWithLeaderboards = popUpMessageScoreBeatenWithLeaderboards;
			}

			protected override bool ConditionCheck ()
			{
				return popUpMessageScoreBeatenWithLeaderboards.GetShowMode () == ShowMode.Leaderboards;
			}
		}

		/// <summary>
		/// Runs alongside the show action. Holding Retry before the wait step starts plays the show
		/// at 2.5x speed. After 0.4 s of holding, show and hide run at 2x and quick retry is
		/// enabled. It stops when the show action ends.
		/// </summary>
		private class QuickMessageManager : Action
		{
			private PopUpMessageScoreBeatenWithLeaderboards m_popUp;
			private WaitAnswerAndTweet m_waitAction;
			private Action m_showAction;
			private Action m_hideAction;
			private float m_timeHoldingRetry;

			public QuickMessageManager (PopUpMessageScoreBeatenWithLeaderboards popUp, Action showAction, PopUpMessageText.WaitAnswer waitAction, Action hideAction)
			{
				m_popUp = popUp;
				m_waitAction = waitAction as WaitAnswerAndTweet;
				m_showAction = showAction;
				m_hideAction = hideAction;
			}

			protected override void OnStart ()
			{
				m_timeHoldingRetry = 0.0f;
				base.OnStart ();
			}

			protected override ActionStatus Step ()
			{
				if (!m_showAction.isActive)
				{
					return ActionStatus.Stopped;
				}

				//holding retry speeds up the message
				if (MenuInput.GetButton ("Retry") != -1 && !m_waitAction.isActive)
				{
					// The hold time accumulates with deltaTime, not real time, and releasing Retry
					// does not reset it.
					m_timeHoldingRetry += Time.deltaTime;
					m_showAction.timeFactor = 2.5f;
				}
				else
				{
					m_showAction.timeFactor = 1.0f;
				}

				if (m_timeHoldingRetry > 0.4f)
				{
					m_showAction.timeFactor = 2.0f;
					m_hideAction.timeFactor = 2.0f;
					m_waitAction.SetQuickRetry (true);
				}

				return ActionStatus.Started;
			}

			protected override void OnStop ()
			{
				OnDone ();
				base.OnStop ();
			}

			protected override void OnFinish ()
			{
				OnDone ();
				base.OnFinish ();
			}

			/// <summary>
			/// Restores normal speed on both exit paths, so a later showing does not inherit the
			/// speed-up.
			/// </summary>
			private void OnDone ()
			{
				m_showAction.timeFactor = 1.0f;
				m_hideAction.timeFactor = 1.0f;
			}
		}

		/// <summary>
		/// Chooses the row reveal when SetLeaderboardValues has already filled the rows.
		/// </summary>
		private class ShowEntriesDirectlyConditionAction : ConditionalAction
		{
			public PopUpMessageScoreBeatenWithLeaderboards popUpMessageScoreBeatenWithLeaderboards;
			public ShowEntriesDirectlyConditionAction (PopUpMessageScoreBeatenWithLeaderboards popUpMessageScoreBeatenWithLeaderboards, Action actionA, Action actionB) : base (actionA, actionB)
			{
				this.popUpMessageScoreBeatenWithLeaderboards = popUpMessageScoreBeatenWithLeaderboards;
			}

			protected override bool ConditionCheck ()
			{
				return popUpMessageScoreBeatenWithLeaderboards.m_areEntriesReady;
			}
		}

        public bool showMenuButton
        {
            // In the survival demo build, Init never creates m_showMenuButton, so there the setter
            // does nothing.
            set { if (m_showMenuButton != null) m_showMenuButton.condition = value; }
            get { return m_showMenuButton.condition; }
        }
		private GenericConditinalAction m_showMenuButton;

		/// <summary>
		/// True only while ShowFromPause is running; it changes GetShowMode, the retry costs and
		/// the leaderboard refresh.
		/// </summary>
		private bool m_showingFromPause = false;
		/// <summary>
		/// Rebuilds the button reveal list for the current tweet state. With tweeting, accept shows
		/// at once, the leaderboard button at 0.1 s and retry at 0.2 s; without it, accept is left
		/// out. The leaderboard button is skipped in leaderboard mode, and retry appears only if
		/// the mode allows it or the pop-up was opened from pause.
		/// </summary>
		public void InitStuff()
		{
			DelayedAction delayedShowLeaderboardAction = new DelayedAction(new ActivateAndShowAction(leaderboardButton), 0.0f);
			Action isInLeaderboardMode = new IsLeaderBoardsModeConditionAction(this, Action.dummy, delayedShowLeaderboardAction);

			if (m_canTweet) 
			{
				float timeMult = 0.0f;
				
				m_showButtons.Clear();
				m_showButtons.Add (new ActivateAndShowAction(acceptButton));
				timeMult += 0.1f;
				delayedShowLeaderboardAction.delayTime = timeMult;
				m_showButtons.Add (isInLeaderboardMode);
				timeMult += 0.1f;
				if (Game.challengeMode.CanShowRetryButton() || m_showingFromPause)
				{
					m_showButtons.Add (new DelayedAction(new ActivateAndShowAction(denyButton), timeMult));
				}

				textBody.transform.localPosition = m_textPosToTweet;
			}
			else
			{
				m_showButtons.Clear();
				delayedShowLeaderboardAction.delayTime = 0.1f;
				m_showButtons.Add (isInLeaderboardMode);
				if (Game.challengeMode.CanShowRetryButton() || m_showingFromPause)
				{
					m_showButtons.Add (new DelayedAction(new ActivateAndShowAction(denyButton), 0.2f));
				}

				textBody.transform.localPosition = m_defaultTextPos;
			}
		}

		/// <summary>
		/// Fills the pop-up for a new score. It submits the score when a Steam ID exists, builds
		/// the score code, copies the screenshot frames, decides whether tweeting is allowed and
		/// rebuilds the buttons. In the highlight layout it also writes the title and the
		/// word-wrapped message.
		/// </summary>
		public void SetHighScore(float newHighScore, float highScoreToTweet)
		{
			//write to score
			m_lastHighScore = newHighScore;
			int players = PlayerManager.main.activePlayers.Count;
			OnlineLeaderboards leaderboards = OnlineLeaderboards.Get ();
			OnlineLeaderboards.LeaderboardId id = Game.challengeMode.GetCurrentLeaderboard ();

			if (FHPlayerID.general.steamID != null)
			{
				new OnlineLeaderboards.SetPlayerScoreSteam(leaderboards, newHighScore, players, id).Execute();
			}

			m_scoreCode.textMesh.text = GetScoreCode (newHighScore);

			//create screenshot
			var awesomeness = AwesomenessTracker.Get ();
			if (awesomeness != null) 
			{
				var frames = awesomeness.GetLastAwesomeScreenshotCollection (true);
				if (m_lastCopiedGif == null || m_lastCopiedGif.Length != frames.Length)
				{
					m_lastCopiedGif = new Texture2D[frames.Length];
				}
				frames.CopyTo (m_lastCopiedGif, 0);
				m_screenshot.imageCollection	= m_lastCopiedGif;
				m_screenshot.fps = awesomeness.GetFPS ();
			}
			
			//ask for tweet
			m_typedPIN = string.Empty;
			// The streamer threshold replaces the normal one on streamer levels, and
			// m_allowTweeting can still switch tweeting off afterwards.
			m_canTweet = newHighScore > m_minScoreToTweet;
			if (Game.challengeMode.IsStreamerLevel ())
			{
				m_canTweet = newHighScore > m_minScoreToTweetOnStreamer;
			}

			if (!m_allowTweeting)
			{
				m_canTweet = false;
			}

			InitStuff();
			
			if(GetShowMode() == ShowMode.Hilight)
			{
				// Arabic text is right-anchored and right-aligned, and the title moves 0.642 to
				// the right to keep the same edge.
				if (OptionsMenu.Get().GetLanguageOption() == LocalizationManager.Language.Arabic)
				{
					title.transform.localPosition = m_titlePosToTweet + new Vector3(0.642f, 0.0f, 0.0f);
					title.c_textMesh.anchor = TextAnchor.MiddleRight;
					textBody.c_textMesh.alignment = TextAlignment.Right;
				}
				else
				{
					title.transform.localPosition = m_titlePosToTweet;
					title.c_textMesh.anchor = TextAnchor.MiddleLeft;
					textBody.c_textMesh.alignment = TextAlignment.Left;
				}
				title.GenerateFadeMovementShow (0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
				textBody.GenerateFadeMovementShow3 (0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);
				title.text = LocalizationManager.Get().GetTranslatedText (LocalizationManager.FlatHeroesText.NewHighScore).stringText; 

				// The body shows the translated text, while the tweet keeps the raw text; the
				// body's wrapped text is saved so OnActive can restore it.
				string messageToShow = ChooseTweet (highScoreToTweet, false);
				
				textBody.transform.localScale = Vector3.one * 0.004f;
				int outNumLinesOnCurrentText;
				StringUtils.WordWrapTextMesh 
					(textBody.textMesh, messageToShow, 0.32f, false, out outNumLinesOnCurrentText);

				m_currentMessageToTweet = ChooseTweet (highScoreToTweet, true);
				m_tweetMessage = textBody.textMesh.text;

				if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
				{
					m_extraTextBot.text = "Grab the full Flat Heroes experience on Steam!";

					if (Game.Get().m_steamGameStats.state == PetitionChecker<RequestSteamGameStats.Stats>.State.Succeeded)
					{
						// A positive discount from the Steam stats is appended in the attack
						// colour as rich text.
						float discountPerc = Game.Get().m_steamGameStats.result.data.price_overview.discount_percent;
						if (discountPerc > 0)
						{
							Color attackColor = StyleManager.currentPalette.attack;
							string attackColorHex = ColorUtility.ToHtmlStringRGB(attackColor);
							m_extraTextBot.text += " " +
								"<color=#" + attackColorHex + "><size=55><i>Now " + discountPerc + "% off!</i></size></color>";
						}
					}

					if(Mathf.Abs(m_lastHighScore - Game.challengeMode.timeLimitDemo) < 0.1f)
					{
						m_extraTextTop.text = "Thanks for playing! :)";

						title.text = "End of survival demo!";
						string tweet = "\"" +
							"I reached the end of the #FlatHeroes survival demo! And it's awesome!" +
							"\"";
						m_currentMessageToTweet = tweet;
						StringUtils.WordWrapTextMesh 
							(textBody.textMesh, m_currentMessageToTweet, 0.32f, false, out outNumLinesOnCurrentText);
					}
				}
			}
		}

		/// <summary>
		/// Picks the low-score text when tweeting is not allowed and otherwise the level's tweet
		/// for this score. It then fills the [score], [level] and [twitch] placeholders. The
		/// [twitch] placeholder is replaced only when crowd spawning is active.
		/// </summary>
		private string ChooseTweet(float newHighScore, bool raw)
		{
			ChallengeMode cm = Game.challengeMode;

			//choose score
			string stringScore = OnlineLeaderboards.LeaderboardEntry.GetFormattedScore (newHighScore, cm.GetCurrentScoreFormat());
			//choose tweet
			string toTweet = ":D";
			if (!m_canTweet)
			{
				if (raw)
				{
					toTweet = LocalizationManager.Get().GetTranslatedTextRaw (LocalizationManager.FlatHeroesText.LowScore).stringText;
				}
				else
				{
					toTweet = LocalizationManager.Get().GetTranslatedText (LocalizationManager.FlatHeroesText.LowScore).stringText;
				}
			}
			else
			{
				toTweet = cm.GetTweetForScoreOnCurrentLevel (newHighScore, raw);
			}
			
			toTweet = toTweet.Replace ("[score]", stringScore);
			//add level
			string levelToShow = cm.GetMenuNameOnCurrentLevel();
			
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
			{
				levelToShow = "survival demo";
			}

			toTweet = toTweet.Replace ("[level]", levelToShow);
			//add twitch channel
			CrowdSpawning crowd = cm.GetCrowdSpawning();
			if (crowd != null) 
			{
				toTweet = toTweet.Replace ("[twitch]", crowd.channelName);
			}

			return toTweet;
		}

		/// <summary>
		/// Flattens the chosen tweet by removing real newlines and literal "\n" sequences and
		/// stripping quotation marks; in the demo build the download link is appended when it is
		/// available.
		/// </summary>
		private string GetMessageToTweet()
		{
			string toTweet = m_currentMessageToTweet;
			toTweet = toTweet.Replace (System.Environment.NewLine, string.Empty);
			toTweet = toTweet.Replace ("\\n", string.Empty);
			toTweet = LocalizationManager.RemoveQuotations(toTweet);
			//append url
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
			{
				toTweet += GetDemoURL ();
			}

			return toTweet;
		}

		private string GetDemoURL()
		{
			if (m_demoURLPetitionChecker.state == PetitionChecker<string>.State.Succeeded && 
			    m_demoURLPetitionChecker.result != null && 
			    m_demoURLPetitionChecker.result.Length > 0)
			{
				return " " + m_demoURLPetitionChecker.result;
			}
			return string.Empty;
		}

		/// <summary>
		/// Forgets the last rank, which forces the next showing to query the leaderboard again.
		/// </summary>
		public void Reset()
		{
			m_lastQueriedGlobalRank = -1;
		}

		/// <summary>
		/// -1 marks a value that has not been set yet; the rank fields are compared against -1 in
		/// Step before a first query.
		/// </summary>
		private float m_lastHighScore = -1;
		private float m_bestHighScore = -1;

		private int m_lastQueriedGlobalRank = -1;
		private float m_lastQueriedGlobalRankScore = -1;
		private float m_lastQueriedGlobalRankTime = -1;

		private NetworkShownState m_networkState;

		private enum NetworkShownState
		{
			Available,
			Unavailable,
			UnavailableWithButton
		}

		/// <summary>
		/// Wraps Show for opening from pause: retry is labelled OK while the list shows the pop-up,
		/// and its usual label is restored once the show action in the list finishes.
		/// m_showingFromPause is set only in between.
		/// </summary>
		public Action ShowFromPause()
		{
			ActionList list = new ActionList ();

			list.Add (new ButtonIcon.SetIconSideTextAction (denyButton, LocalizationManager.Get().GetTranslatedText (LocalizationManager.FlatHeroesText.OK).stringText, Horizontal.Left));
			list.Add (new DelegateAction (BeforeShowFromPause));
			list.Add (Show ());
			list.Add (new DelegateAction (AfterShowFromPause));
			list.Add (new ButtonIcon.SetIconSideTextAction (denyButton, LocalizationManager.Get().GetTranslatedText (LocalizationManager.FlatHeroesText.ChallengeAgain).stringText, Horizontal.Left));

			list.timeMode = TimeMode.Real;

			return list;
		}

		/// <summary>
		/// If the high score is less than 2 s old, the rows switch to loading, the screenshot is
		/// cleared and tweeting is turned off, because leaderboard mode will open directly.
		/// </summary>
		private void BeforeShowFromPause()
		{
			//make sure is up to date
			if (Game.challengeMode.highScoreTimer < 2.0f)
			{
				SetLeaderboardLoading ();
				m_screenshot.image = null;
				m_canTweet = false;
			}

			m_showingFromPause = true;
			InitStuff();
		}

		private void AfterShowFromPause()
		{
			m_showingFromPause = false;
		}

		public ButtonIcon seeScreenShotButton { get; protected set; }
		public ButtonIcon menuButton { get; protected set; }
		public ButtonIcon leaderboardButton { get; protected set; }

		/// <summary>
		/// Used for the menu exit: hides all five buttons and the leaderboard widgets.
		/// </summary>
		protected override void OnAccept()
		{
			acceptButton.Hide ().Execute ();
			denyButton.Hide ().Execute ();
			leaderboardButton.Hide ().Execute ();
			seeScreenShotButton.Hide ().Execute ();
			menuButton.Hide ().Execute ();
			
			m_hideLeaderboard.Execute ();
		}

		/// <summary>
		/// Used for retry: hides the leaderboard button, and the board too if it is showing.
		/// </summary>
		protected override void OnDeny()
		{
			leaderboardButton.Hide ().Execute ();

			if (m_inleaderboardMode) 
			{
				m_hideLeaderboard.Execute ();
			}
		}
		
		private void HideTweetButton()
		{
			new ActivateAndShowAction (m_pinText).Execute ();
			acceptButton.Hide ().Execute ();
		}

		private string GetTypedPIN(){
			return m_typedPIN;
		}
		/// <summary>
		/// Stores the PIN and redraws "PIN: digits". While fewer than seven digits are typed, a "|"
		/// caret is added on even whole seconds, so it blinks once per second.
		/// </summary>
		private void SetTypedPIN(string newPIN){
			m_typedPIN = newPIN;
			m_pinText.textMesh.text = "PIN: " + m_typedPIN;
			m_pinText.textMesh.anchor = TextAnchor.MiddleLeft;
			if (m_typedPIN.Length < 7 && Mathf.FloorToInt (Time.realtimeSinceStartup) % 2 == 0) {
				m_pinText.textMesh.text += "|";
			}
		}

		/// <summary>
		/// A login for the same user ID is ignored. Otherwise the handle is stored and, when
		/// requested, the leaderboard is queried again so the rows can pick up the new identity.
		/// </summary>
		private void OnTwitterLogin (string userId, string userHandler, bool reupdateLeaderboards)
		{
			if (FHPlayerID.general.twitterID != null && FHPlayerID.general.twitterID.id == userId)
				return;
			FHPlayerID.general.SetTwitterHandle(userId, userHandler);
			if (reupdateLeaderboards)
			{
				new UpdateScores (this, Game.challengeMode.GetCurrentLeaderboard ()).Execute();
			}
		}

		/// <summary>
		/// Builds a short code from the score in hundredths and the number of active enemies.
		/// Example: a score of 12.34 with 7 enemies gives 1234, so the code is (char)79 ('O'), then
		/// 1234 % 62 = 56, (7 / 2) % 5 = 3, then "-" and 123 % 20 = 3, and 246 % 15 = 6: "O563-36".
		/// </summary>
		private string GetScoreCode (float newHighScore)
		{
			string toRet = string.Empty;
			
			int actualScore = Mathf.FloorToInt(newHighScore * 100.0f);
			char firstChar = (char)(75 + actualScore % 10);
			toRet += firstChar;
			
			toRet += actualScore % 62;
			
			//third char -> remaining enemies
			int numEnemies = EnemyManager.main.GetActiveEnemies().Count;
			toRet += (numEnemies/2) % 5;
			
			//middle char
			toRet += "-" + (actualScore/10) % 20;
			
			toRet += (actualScore/5) % 15;

			return toRet;
		}

		/// <summary>
		/// Switches to the tall board size and makes the panel slide in from one board height
		/// below, so opening in this mode uses the leaderboard background from the start.
		/// </summary>
		private void SetLeaderBoardsMode()
		{
			m_inleaderboardMode = true;
			SetBackgroundSize(m_boardSize, m_boardSize);
			SetMoveInOutPositions (new Vector3 (0.0f, -m_boardSize.y, planeZpos), new Vector3 (0.0f, 0.0f, planeZpos));
		}

		/// <summary>
		/// Restores the base background size and slide positions for the highlight layout.
		/// </summary>
		private void SetNormalBoardsMode()
		{
			m_inleaderboardMode = false;
			SetDefaultBackgroundSize ();
			SetDefaultMoveInOutPositions ();
		}

		/// <summary>
		/// Hilight shows the score and the tweet prompt first; Leaderboards opens directly on the
		/// ranked board.
		/// </summary>
		public enum ShowMode
		{
			Hilight,
			Leaderboards
		}
	}
}

/*
 * Builds and drives one player's on-screen button hints: a rounded border with button icons, plus
 * signs and an arrow, all grouped under one node and animated by prebuilt show and hide actions
 * stored by Hint index. Init must run first, with offsets holding at least two entries; it creates
 * every visual, builds the actions and leaves the component disabled. Each show action's start
 * callback picks the icons for the current keyboard modes, hides any other hint and fills a chain
 * of follow links that Update eases toward the player every frame. Update also fades this hint
 * while its border overlaps one created earlier and hides it when the player dies. In levels whose
 * name contains DashAttackTutorial, Update also shows or hides the dash-attack hint from timing
 * and position checks.
 */
using System.Collections.Generic;
using lemon;
using lemon.flat;
using static lemon.GamePad;
using UnityEngine;

namespace flatHeroes
{
	public class PlayerButtonHints : LemonObject
	{
		/// <summary>
		/// The values index showHints and hideHints, and Count doubles as "no hint active", which
		/// m_hintActive, HideHintIfAny and Update test for.
		/// </summary>
		public enum Hint
		{
			DashAttack,
			Shoot,
			Count
		}
		/// <summary>
		/// One link of the follow chain: every Update moves target toward reference.position +
		/// offset by a fraction Time.deltaTime * followFactor of the remaining gap.
		/// </summary>
		struct FollowInfo
		{
			public Transform reference;
			public Transform target;
			public Vector3 offset;

			public float followFactor;
		}
		/// <summary>
		/// Jump mode starts as SpaceCtrlShift, while attack mode keeps its enum default until
		/// OnGameStart or OnLevelLoad reads both from PlayerManager.
		/// </summary>
		PlayerController.KeyboardMode m_jumpKeyboadMode = PlayerController.KeyboardMode.SpaceCtrlShift;
		PlayerController.KeyboardMode m_attackKeyboadMode;

		/// <summary>
		/// Static, so it is shared by every instance; each Init appends its border, and the shown
		/// code never removes entries.
		/// </summary>
		static List<RoundedQuad> m_allHints = new List<RoundedQuad>(4);

		/// <summary>
		/// Index 0 is the dash-attack hint and index 1 the shoot hint, matching Hint.
		/// </summary>
		public Action[] showHints;
		Action[] hideHints;

		PlayerStats m_owner;

		RoundedQuad m_borderSquare;

		ButtonIcon m_jumpButtonIcon;
		ButtonIcon m_attackButtonIcon;
		ButtonIcon m_shootButtonIcon;

		ButtonIcon m_jumpButtonIconAlternative;
		ButtonIcon m_attackButtonIconAlternative;
		ButtonIcon m_shootButtonIconAlternative;

		ArrowWithTail m_directionIcon;

		ButtonCrossSymbol m_plusSymbolA;
		ButtonCrossSymbol m_plusSymbolB;

		Transform m_iconNode;
		/// <summary>
		/// Init and the show callbacks read offsets[0] for the dash-attack hint and offsets[1] for
		/// the shoot hint, so the array needs two entries before Init runs.
		/// </summary>
		public Vector3[] offsets;

		/// <summary>
		/// Horizontal gaps used both in the show actions' layouts and in the shoot hint's follow
		/// offsets.
		/// </summary>
		float spaceForButtonIcon = 0.65f;
		float spaceForPlusSymbol = 0.4f;

		Hint m_hintActive = Hint.Count;
		/// <summary>
		/// Null whenever no hint is active; each show callback replaces it with a fresh chain.
		/// </summary>
		FollowInfo[] m_followFactors;

		/// <summary>
		/// This instance's index in m_allHints; the fade in Update only checks entries below it.
		/// </summary>
		int m_id;

		bool m_updateDashAttackHint;
		Vector3 m_defaultOffset;

		/// <summary>
		/// Starts at -1, so on the first active frame the smoothed value differs from it and
		/// SetAlpha is called.
		/// </summary>
		float m_lastHideAlpha = -1f;

		public void Init(PlayerStats player)
		{
			SaveLoadLevel.s_loadLevelEvent.Subscribe(OnLevelLoad);
			Game.onGameStarted.Subscribe(OnGameStart);

			m_owner = player;

			m_iconNode = new GameObject("Icon Node").transform;
			m_iconNode.gameObject.SetActive(false);

			m_borderSquare = RoundedQuad.GenerateGameObject();
			m_borderSquare.name = "Squared Circle";
			m_borderSquare.Init();
			m_borderSquare.space = Mathf.PI * 2f;
			// 16 segments per corner when the screen is wider than 2000 pixels, otherwise 8.
			m_borderSquare.numSegmentsPerCorner = Screen.currentResolution.width > 2000 ? 16 : 8;

			m_borderSquare.transform.SetParentAndReset(m_iconNode);

			// Read before Add, so m_id equals the border's position in the list: the first
			// instance gets 0, the next 1.
			m_id = m_allHints.Count;
			m_allHints.Add(m_borderSquare);

			//Jump
			m_jumpButtonIcon = ButtonIcon.GenerateGameObject("Jump");

			// The main and alternative icon sets differ only in the keyboard key: Space, LeftShift
			// and LeftControl here against X, Z and C below.
			m_jumpButtonIcon.AddXboxSymbols(XboxOneButton.A);
			m_jumpButtonIcon.AddPlayStationSymbols(PS4Button.X);
			m_jumpButtonIcon.AddSymbol(KeyCode.Space);
			m_jumpButtonIcon.AddSymbol(SwitchMainControllerButton.B);
			m_jumpButtonIcon.AddSymbol(SwitchJoyConButton.South);

			m_jumpButtonIcon.transform.SetParentAndReset(m_iconNode);
			m_jumpButtonIcon.transform.localScale = Vector3.one * 0.35f;

			//Attack
			m_attackButtonIcon = ButtonIcon.GenerateGameObject("Attack");

			m_attackButtonIcon.AddXboxSymbols(XboxOneButton.X);
			m_attackButtonIcon.AddPlayStationSymbols(PS4Button.Square);
			m_attackButtonIcon.AddSymbol(KeyCode.LeftShift);
			m_attackButtonIcon.AddSymbol(SwitchMainControllerButton.Y);
			m_attackButtonIcon.AddSymbol(SwitchJoyConButton.West);

			m_attackButtonIcon.transform.SetParentAndReset(m_iconNode);
			m_attackButtonIcon.transform.localScale = Vector3.one * 0.35f;

			//Charge
			m_shootButtonIcon = ButtonIcon.GenerateGameObject("Charge");

			m_shootButtonIcon.AddXboxSymbols(XboxOneButton.Y);
			m_shootButtonIcon.AddPlayStationSymbols(PS4Button.Triangle);
			m_shootButtonIcon.AddSymbol(KeyCode.LeftControl);
			m_shootButtonIcon.AddSymbol(SwitchMainControllerButton.X);
			m_shootButtonIcon.AddSymbol(SwitchJoyConButton.North);

			m_shootButtonIcon.transform.SetParentAndReset(m_iconNode);
			m_shootButtonIcon.transform.localScale = Vector3.one * 0.35f;

			//Jump
			m_jumpButtonIconAlternative = ButtonIcon.GenerateGameObject("Jump");

			m_jumpButtonIconAlternative.AddXboxSymbols(XboxOneButton.A);
			m_jumpButtonIconAlternative.AddPlayStationSymbols(PS4Button.X);
			m_jumpButtonIconAlternative.AddSymbol(KeyCode.X);
			m_jumpButtonIconAlternative.AddSymbol(SwitchMainControllerButton.B);
			m_jumpButtonIconAlternative.AddSymbol(SwitchJoyConButton.South);

			m_jumpButtonIconAlternative.transform.SetParentAndReset(m_iconNode);
			m_jumpButtonIconAlternative.transform.localScale = Vector3.one * 0.35f;

			//Attack
			m_attackButtonIconAlternative = ButtonIcon.GenerateGameObject("Attack");

			m_attackButtonIconAlternative.AddXboxSymbols(XboxOneButton.X);
			m_attackButtonIconAlternative.AddPlayStationSymbols(PS4Button.Square);
			m_attackButtonIconAlternative.AddSymbol(KeyCode.Z);
			m_attackButtonIconAlternative.AddSymbol(SwitchMainControllerButton.Y);
			m_attackButtonIconAlternative.AddSymbol(SwitchJoyConButton.West);

			m_attackButtonIconAlternative.transform.SetParentAndReset(m_iconNode);
			m_attackButtonIconAlternative.transform.localScale = Vector3.one * 0.35f;

			//Charge
			m_shootButtonIconAlternative = ButtonIcon.GenerateGameObject("Charge");

			m_shootButtonIconAlternative.AddXboxSymbols(XboxOneButton.Y);
			m_shootButtonIconAlternative.AddPlayStationSymbols(PS4Button.Triangle);
			m_shootButtonIconAlternative.AddSymbol(KeyCode.C);
			m_shootButtonIconAlternative.AddSymbol(SwitchMainControllerButton.X);
			m_shootButtonIconAlternative.AddSymbol(SwitchJoyConButton.North);

			m_shootButtonIconAlternative.transform.SetParentAndReset(m_iconNode);
			m_shootButtonIconAlternative.transform.localScale = Vector3.one * 0.35f;

			//Icon
			m_directionIcon = ArrowWithTail.GenerateGameObject();
			m_directionIcon.transform.SetParentAndReset(m_iconNode);
			m_directionIcon.transform.localScale = Vector3.one * 0.65f;

			//Plus 1
			m_plusSymbolA = ButtonCrossSymbol.GenerateGameObject(false);
			m_plusSymbolA.transform.SetParentAndReset(m_iconNode);
			m_plusSymbolA.lineThickness = 0.1f;
			m_plusSymbolA.transform.localScale = Vector3.one * 0.35f;
			m_plusSymbolA.Init(0f);

			//Plus 2
			m_plusSymbolB = ButtonCrossSymbol.GenerateGameObject(false);
			m_plusSymbolB.transform.SetParentAndReset(m_iconNode);
			m_plusSymbolB.lineThickness = m_plusSymbolA.lineThickness;
			m_plusSymbolB.transform.localScale = m_plusSymbolA.transform.localScale;
			m_plusSymbolB.Init(0f);

			// Pushes each instance slightly further along z; for m_id 2 both offsets gain 0.0002.
			offsets[0] += Vector3.forward * 0.0001f * m_id;
			offsets[1] += Vector3.forward * 0.0001f * m_id;

			showHints = new Action[2];
			// The show and hide actions are built now, so the icons they animate are the ones the
			// keyboard modes select at this point.
			showHints[0] = GenerateShowDashAttackHint();
			showHints[1] = GenerateShowShootHint();

			hideHints = new Action[2];
			hideHints[0] = GenerateHideDashAttackHint();
			hideHints[1] = GenerateHideShootHint();

			// The true argument includes inactive children, so every part under the still inactive
			// node gets its own transparent material; renderers with a TextObject keep theirs.
			foreach (var item in m_iconNode.GetComponentsInChildren<Renderer>(true))
			{
				if (item.gameObject.GetComponent<TextObject>() == null)
				{
					item.material = new Material(ShaderUtils.transparentDiffuse);
				}
			}

			// Update stays off until a show callback or a tutorial level load enables the
			// component.
			enabled = false;

		}

		void OnGameStart(lemon.Event caller)
		{
			// Refreshes the modes that the Get*Button methods read when a show callback runs.
			m_jumpKeyboadMode = PlayerManager.main.GetPlayerJumpKeyboardMode();
			m_attackKeyboadMode = PlayerManager.main.GetPlayerAttackKeyboardMode();
		}

		void OnLevelLoad(lemon.Event caller)
		{
			// The cast assumes the event data is a LoadLevelInfo; anything else throws
			// InvalidCastException.
			var info = (SaveLoadLevel.LoadLevelInfo)caller.data;

			m_jumpKeyboadMode = PlayerManager.main.GetPlayerJumpKeyboardMode();
			m_attackKeyboadMode = PlayerManager.main.GetPlayerAttackKeyboardMode();

			// Only a tutorial level turns on the per-frame dash-attack check in Update; every
			// other level disables the component and that check.
			if (info.levelName.Contains("DashAttackTutorial"))
			{
				this.enabled = true;
				m_updateDashAttackHint = true;
			}
			else
			{
				this.enabled = false;
				m_updateDashAttackHint = false;
			}
		}

		/// <summary>
		/// Builds the shoot hint as one parallel list. Starting at pos (0, -0.8, 0), the icon is
		/// placed at (0, -0.8), the plus at (0.65, -1.6) and the arrow at (1.05, -2.4), because
		/// each step adds pos again.
		/// </summary>
		Action GenerateShowShootHint()
		{
			ActionParallelList showShootHint = new ActionParallelList();

			ButtonIcon mainAttackIcon = GetShootButton();
			ButtonIcon otherAttackIcon = GetNotUsedShootButton();

			showShootHint.Add(new DelegateAction(OnShowShootHintStart));

			Vector3 pos = Vector3.down * 0.8f;
			Vector3 posOffset = pos;

			showShootHint.Add(new SetPositionAction(mainAttackIcon.transform, posOffset, true));
			posOffset += Vector3.right * spaceForButtonIcon + pos;

			showShootHint.Add(new SetPositionAction(m_plusSymbolA.transform, posOffset, true));
			posOffset += Vector3.right * spaceForPlusSymbol + pos;

			showShootHint.Add(new SetPositionAction(m_directionIcon.transform, posOffset, true));

			// Animates the border's space down to 0 over 1 with OutQuad; the hide action runs it
			// back to 2π.
			showShootHint.Add(new RoundedQuad.SpaceInterpolation(m_borderSquare, 0, 1f, Ease.OutQuad));

			float delay = 0.0f;

			showShootHint.AddWithDelay(mainAttackIcon.Show(), delay);

			if (otherAttackIcon != null)
			{
				showShootHint.AddWithDelay(otherAttackIcon.Show(), delay);
			}

			showShootHint.AddWithDelay(new PositionInterpolationRelative(mainAttackIcon.transform, Vector3.down, 0.1f, Ease.OutQuad), delay);

			delay += 0.2f;
			showShootHint.AddWithDelay(m_plusSymbolA.Show(), delay);

			showShootHint.AddWithDelay(new PositionInterpolationRelative(m_plusSymbolA.transform, Vector3.down, 0.1f, Ease.OutQuad), delay);

			delay += 0.2f;
			// The arrow's Show uses Add rather than AddWithDelay, so it starts with the list while
			// its movement waits 0.4.
			showShootHint.Add(m_directionIcon.Show());

			showShootHint.AddWithDelay(new PositionInterpolationRelative(m_directionIcon.transform, Vector3.down, 0.1f, Ease.OutQuad), delay);

			// The whole list is wrapped in IsPlayerAliveConditionalAction together with the owner.
			return new IsPlayerAliveConditionalAction(m_owner, showShootHint);
		}

		/// <summary>
		/// Hides the parts in 0.1 steps behind the border. It runs with timeFactor 2.8 and
		/// TimeMode.Real.
		/// </summary>
		Action GenerateHideShootHint()
		{
			ButtonIcon mainAttackIcon = GetShootButton();

			ActionParallelList hideShootHint = new ActionParallelList();

			hideShootHint.Add(new RoundedQuad.SpaceInterpolation(m_borderSquare, Mathf.PI * 2f, 0.8f, Ease.OutQuad));

			float delay = 0.0f;

			hideShootHint.AddWithDelay(mainAttackIcon.Hide(), delay);

			delay += 0.1f;
			hideShootHint.AddWithDelay(m_plusSymbolA.Hide(), delay);

			delay += 0.1f;
			hideShootHint.AddWithDelay(m_directionIcon.Hide(), delay);

			hideShootHint.timeFactor = 2.8f;
			hideShootHint.timeMode = TimeMode.Real;

			// Chained in an ActionList: the start callback first, then the parallel fades, and
			// finally the node is deactivated.
			var hideShootHint2 = new ActionList();
			hideShootHint2.Add(new DelegateAction(OnHideShootHintStart));
			hideShootHint2.Add(hideShootHint);
			hideShootHint2.Add(new ActivateGameObject(m_iconNode.gameObject, false));

			return hideShootHint2;
		}

		/// <summary>
		/// Runs when the shoot hint starts: it refreshes the icon symbols, closes any other hint,
		/// deactivates the unused icons and rebuilds the border and follow chain.
		/// </summary>
		void OnShowShootHintStart()
		{
			var iconSet = m_owner.c_playerController.GetIconSet();

			GetShootButton().SetSymbol(iconSet);

			// Runs before m_hintActive changes, so HideHintIfAny still sees the previous hint.
			HideHintIfAny();

			var mainAttackIcon = GetShootButton();

			m_hintActive = Hint.Shoot;
			// Stops a shoot hide that may still be running, so it cannot deactivate the node after
			// this show.
			hideHints[1].Stop();

			enabled = true;
			m_iconNode.gameObject.SetActive(true);

			mainAttackIcon.gameObject.SetActive(true);

			m_jumpButtonIcon.gameObject.SetActive(false);
			m_attackButtonIcon.gameObject.SetActive(false);

			// GetNotUsedShootButton returns null for keyboard modes other than the two handled,
			// hence the check.
			if (GetNotUsedShootButton() != null)
			{
				GetNotUsedShootButton().gameObject.SetActive(false);
			}

			m_jumpButtonIconAlternative.gameObject.SetActive(false);
			m_attackButtonIconAlternative.gameObject.SetActive(false);

			// A 2 by 1 outline 0.08 thick, so the inner size is 1.92 by 0.92.
			float thickness = 0.08f;
			m_borderSquare.outWidth = 2f;
			m_borderSquare.outHeight = 1;
			m_borderSquare.inWidth = m_borderSquare.outWidth - thickness;
			m_borderSquare.inHeight = m_borderSquare.outHeight - thickness;
			m_borderSquare.space = Mathf.PI * 2f;
			m_borderSquare.MakeInsideRadiusRelativeToOutside();

			// Chain of four: the border and the icon follow the owner, the plus follows the icon
			// and the arrow follows the plus. At rest the icon sits at offsets[1], the plus 0.65
			// and the arrow 1.05 to its right, and the border is centred 0.45 right, spanning
			// -0.55 to 1.45.
			m_followFactors = new FollowInfo[4];

			//Border
			m_followFactors[0].reference = m_owner.transform;
			m_followFactors[0].target = m_borderSquare.transform;
			m_followFactors[0].followFactor = 22f;
			m_followFactors[0].offset = offsets[1] + Vector3.right * 0.45f;
			m_borderSquare.transform.localPosition = Vector3.right * 0.45f;

			//AttackIcon
			m_followFactors[1].reference = m_owner.transform;
			m_followFactors[1].target = mainAttackIcon.transform;
			m_followFactors[1].followFactor = 18f;
			m_followFactors[1].offset = offsets[1];
			mainAttackIcon.transform.localPosition = Vector3.zero;

			//Symbol1
			m_followFactors[2].reference = mainAttackIcon.transform;
			m_followFactors[2].target = m_plusSymbolA.transform;
			m_followFactors[2].followFactor = 52f;
			m_followFactors[2].offset = Vector3.right * spaceForButtonIcon;
			m_plusSymbolA.transform.localPosition = m_followFactors[2].offset;

			//Arrow
			m_followFactors[3].reference = m_followFactors[2].target;
			m_followFactors[3].target = m_directionIcon.transform;
			m_followFactors[3].followFactor = 52f;
			m_followFactors[3].offset = Vector3.right * spaceForPlusSymbol;

			// An angle of 0 leaves the arrow unrotated, unlike the ±90° used by the dash-attack
			// hint.
			m_directionIcon.transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
			m_directionIcon.transform.localPosition = m_plusSymbolA.transform.localPosition + m_followFactors[2].offset;

			// Starts the node at the follow target, so the parts ease in from near the player.
			m_iconNode.transform.position = m_owner.transform.position + offsets[1];
		}

		/// <summary>
		/// Marks no hint active, stops the show action and drops the chain, which Update then
		/// skips.
		/// </summary>
		void OnHideShootHintStart()
		{
			m_hintActive = Hint.Count;
			showHints[1].Stop();
			m_followFactors = null;
			// Disabling here stops Update, including its tutorial check.
			enabled = false;
		}

		/// <summary>
		/// Builds the dash-attack hint in one parallel list. From (0, -0.8) the parts are placed at
		/// arrow (0, -0.8), plus (0.65, -1.6), jump (1.05, -2.4), second plus (1.7, -3.2) and
		/// attack (2.1, -4.0).
		/// </summary>
		Action GenerateShowDashAttackHint()
		{
			ActionParallelList showDashAttackHint = new ActionParallelList();

			showDashAttackHint.Add(new DelegateAction(OnShowDashAttackHintStart));

			var jumpIcon = GetJumpButton();
			var attackIcon = GetAttackButton();

			Vector3 pos = Vector3.down * 0.8f;
			Vector3 posOffset = pos;

			showDashAttackHint.Add(new SetPositionAction(m_directionIcon.transform, posOffset, true));
			posOffset += Vector3.right * spaceForButtonIcon + pos;

			showDashAttackHint.Add(new SetPositionAction(m_plusSymbolA.transform, posOffset, true));
			posOffset += Vector3.right * spaceForPlusSymbol + pos;

			showDashAttackHint.Add(new SetPositionAction(jumpIcon.transform, posOffset, true));
			posOffset += Vector3.right * spaceForButtonIcon + pos;

			showDashAttackHint.Add(new SetPositionAction(m_plusSymbolB.transform, posOffset, true));
			posOffset += Vector3.right * spaceForPlusSymbol + pos;

			showDashAttackHint.Add(new SetPositionAction(attackIcon.transform, posOffset, true));
			posOffset += Vector3.right * spaceForButtonIcon + pos;

			showDashAttackHint.Add(new RoundedQuad.SpaceInterpolation(m_borderSquare, 0, 1f, Ease.OutQuad));

			float delay = 0.0f;

			showDashAttackHint.AddWithDelay(m_directionIcon.Show(), delay);

			delay += 0.2f;
			showDashAttackHint.AddWithDelay(m_plusSymbolA.Show(), delay); //Direction Plus

			delay += 0.1f;
			showDashAttackHint.AddWithDelay(m_plusSymbolB.Show(), delay); //Jump Plus

			delay += 0.2f;
			// The jump and attack Show actions use Add, so they start without the running delay.
			showDashAttackHint.Add(GetJumpButton().Show());

			if (GetNotUsedJumpButton() != null)
			{
				showDashAttackHint.Add(GetNotUsedJumpButton().Show());
			}

			delay += 0.2f;
			showDashAttackHint.Add(attackIcon.Show());

			if (GetNotUsedAttackButton() != null)
			{
				showDashAttackHint.Add(GetNotUsedAttackButton().Show());
			}

			return new IsPlayerAliveConditionalAction(m_owner, showDashAttackHint);
		}

		/// <summary>
		/// Hides the arrow, then the first plus, the jump icons, the second plus and the attack
		/// icons in 0.1 steps. Like the shoot hide, it runs with timeFactor 2.8 in real time, and
		/// the ActionList deactivates the node at the end.
		/// </summary>
		Action GenerateHideDashAttackHint()
		{
			ButtonIcon jumpIcon = GetJumpButton();
			ButtonIcon attackIcon = GetAttackButton();

			var jumpIconAlternative = GetNotUsedJumpButton();
			var attackIconAlternative = GetNotUsedAttackButton();

			ActionParallelList hideAttackHint = new ActionParallelList();

			hideAttackHint.Add(new RoundedQuad.SpaceInterpolation(m_borderSquare, Mathf.PI * 2f, 0.8f, Ease.OutQuad));

			float delay = 0.0f;

			hideAttackHint.AddWithDelay(m_directionIcon.Hide(), delay);

			delay += 0.1f;
			hideAttackHint.AddWithDelay(m_plusSymbolA.Hide(), delay);

			delay += 0.1f;
			hideAttackHint.AddWithDelay(jumpIcon.Hide(), delay);

			if (jumpIconAlternative != null)
			{
				hideAttackHint.AddWithDelay(jumpIconAlternative.Hide(), delay);
			}

			delay += 0.1f;
			hideAttackHint.AddWithDelay(m_plusSymbolB.Hide(), delay);

			delay += 0.1f;
			hideAttackHint.AddWithDelay(attackIcon.Hide(), delay);

			if (attackIconAlternative != null)
			{
				hideAttackHint.AddWithDelay(attackIconAlternative.Hide(), delay);
			}

			hideAttackHint.AddWithDelay(attackIcon.Hide(), delay);

			hideAttackHint.timeFactor = 2.8f;
			hideAttackHint.timeMode = TimeMode.Real;

			var hideAttackHint2 = new ActionList();
			hideAttackHint2.Add(new DelegateAction(OnHideDashAttackHintStart));
			hideAttackHint2.Add(hideAttackHint);
			hideAttackHint2.Add(new ActivateGameObject(m_iconNode.gameObject, false));

			return hideAttackHint2;
		}

		/// <summary>
		/// Runs when the dash-attack hint starts; it mirrors OnShowShootHintStart with six follow
		/// links.
		/// </summary>
		void OnShowDashAttackHintStart()
		{
			// Called before m_hintActive is set, so the hide action of the previous hint runs.
			HideHintIfAny();

			var jumpIcon = GetJumpButton();
			var attackIcon = GetAttackButton();

			var iconSet = m_owner.c_playerController.GetIconSet();
			jumpIcon.SetSymbol(iconSet);
			attackIcon.SetSymbol(iconSet);

			m_hintActive = Hint.DashAttack;
			hideHints[0].Stop();

			// The hint takes the current palette's special colour.
			color = StyleManager.currentPalette.special;

			enabled = true;
			m_iconNode.gameObject.SetActive(true);

			jumpIcon.gameObject.SetActive(true);
			attackIcon.gameObject.SetActive(true);

			m_shootButtonIcon.gameObject.SetActive(false);

			if (GetNotUsedJumpButton() != null)
			{
				GetNotUsedJumpButton().gameObject.SetActive(false);
			}
			if (GetNotUsedAttackButton() != null)
			{
				GetNotUsedAttackButton().gameObject.SetActive(false);
			}
			m_shootButtonIconAlternative.gameObject.SetActive(false);

			float thickness = 0.08f;
			// Points the arrow by side: in the tutorial, offsets[0].x 0.8 gives 90° and -3.8 gives
			// -90°.
			if (offsets[0].x > 0)
			{
				m_directionIcon.transform.rotation = Quaternion.AngleAxis(90f, Vector3.forward);
			}
			else
			{
				m_directionIcon.transform.rotation = Quaternion.AngleAxis(-90f, Vector3.forward);
			}

			// A 4.2 by 1 outline, so the inner size is 4.12 by 0.92.
			m_borderSquare.outWidth = 4.2f;
			m_borderSquare.outHeight = 1f;
			m_borderSquare.inWidth = m_borderSquare.outWidth - thickness;
			m_borderSquare.inHeight = m_borderSquare.outHeight - thickness;
			m_borderSquare.space = Mathf.PI * 2f;
			m_borderSquare.MakeInsideRadiusRelativeToOutside();

			// At rest the offsets add up along the chain: arrow at offsets[0], plus at 0.65, jump
			// at 1.45, second plus at 2.188 and attack at 2.909. The border is centred at 1.45, so
			// its 4.2 width spans -0.65 to 3.55.
			m_followFactors = new FollowInfo[6];

			//Border
			m_followFactors[0].reference = m_owner.transform;
			m_followFactors[0].target = m_borderSquare.transform;
			m_followFactors[0].followFactor = 22f;
			m_followFactors[0].offset = offsets[0] + Vector3.right * 1.45f;

			//DirectionIcon
			m_followFactors[1].reference = m_owner.transform;
			m_followFactors[1].target = m_directionIcon.transform;
			m_followFactors[1].followFactor = 18f;
			m_followFactors[1].offset = offsets[0];
			m_directionIcon.transform.localPosition = Vector3.zero;

			//Symbol1
			m_followFactors[2].reference = m_followFactors[1].target;
			m_followFactors[2].target = m_plusSymbolA.transform;
			m_followFactors[2].followFactor = 60f;
			m_followFactors[2].offset = Vector3.right * 0.65f;
			m_plusSymbolA.transform.localPosition = m_followFactors[2].offset;

			//JumpIcon
			m_followFactors[3].reference = m_followFactors[2].target;
			m_followFactors[3].target = jumpIcon.transform;
			m_followFactors[3].followFactor = 60f;
			m_followFactors[3].offset = Vector3.right * 0.8f;
			jumpIcon.transform.localPosition = m_plusSymbolA.transform.localPosition + m_followFactors[2].offset;

			//Symbol2
			m_followFactors[4].reference = m_followFactors[3].target;
			m_followFactors[4].target = m_plusSymbolB.transform;
			m_followFactors[4].followFactor = 60f;
			m_followFactors[4].offset = Vector3.right * 0.738f;
			m_plusSymbolA.transform.localPosition = m_followFactors[3].offset;

			//AttackIcon
			m_followFactors[5].reference = m_followFactors[4].target;
			m_followFactors[5].target = attackIcon.transform;
			m_followFactors[5].followFactor = 60f;
			m_followFactors[5].offset = Vector3.right * 0.721f;
			attackIcon.transform.localPosition = m_plusSymbolA.transform.localPosition + m_followFactors[4].offset;

			//Icon node
			m_iconNode.transform.position = m_owner.transform.position + offsets[0];
		}

		/// <summary>
		/// Unlike the shoot variant, it leaves the component enabled, so Update keeps running its
		/// tutorial check.
		/// </summary>
		void OnHideDashAttackHintStart()
		{
			m_hintActive = Hint.Count;
			showHints[0].Stop();
			m_followFactors = null;
		}

		/// <summary>
		/// Returns the prebuilt action; callers run it, for example with ExecuteNow.
		/// </summary>
		public Action ShowHintAction(Hint hint)
		{
			return showHints[(int)hint];
		}

		/// <summary>
		/// Runs only while the component is enabled. A show callback enables it, and so does
		/// loading a tutorial level.
		/// </summary>
		void Update()
		{
			if (m_hintActive != Hint.Count)
			{
				if (m_followFactors != null)
				{
					// Links are processed in array order, so each one reads a reference that has
					// already moved this frame.
					for (int i = 0; i < m_followFactors.Length; ++i)
					{
						// The factor is multiplied by Time.deltaTime: at 60 fps a factor of 18
						// closes 30% of the gap per frame. With a factor of 60, the fraction
						// reaches 1 once a frame takes a sixtieth of a second or more, and the
						// target snaps.
						m_followFactors[i].target.position =
							Vector3.Lerp(m_followFactors[i].target.position, m_followFactors[i].reference.position + m_followFactors[i].offset,
								Time.deltaTime * m_followFactors[i].followFactor);
					}
				}

				// Hiding clears m_hintActive through the hide callback, so this block stops on
				// later frames.
				if (!m_owner.alive)
				{
					HideHintIfAny();
				}

				//Fade

				float maxAlpha = 0f;

				float fadeThickness = 0.14f;

				// Compares this border only with borders of earlier instances, so the first
				// instance is never faded by this loop.
				for (int i = 0; i < m_id; ++i)
				{
					var hint = m_allHints[i];
					Vector3 dist = m_borderSquare.transform.position - hint.transform.position;
					var distX = Mathf.Abs(dist.x);
					var distY = Mathf.Abs(dist.y);

					var width = m_borderSquare.outWidth * 0.5f;
					var height = m_borderSquare.outHeight * 0.5f;

					// Worked case with this border 4.2 wide: a centre distance of 2.0 on x gives
					// factorX (2.1 - 2.0) / 0.14 ≈ 0.71. At equal heights, factorY is clamped to
					// 1, and the maximum becomes 1.
					if (distX < m_borderSquare.outWidth && distY < m_borderSquare.outHeight)
					{
						float factorX = Mathf.Clamp01((width - distX) / fadeThickness);
						float factorY = Mathf.Clamp01((height - distY) / fadeThickness);

						maxAlpha = Mathf.Max(maxAlpha, factorX);
						maxAlpha = Mathf.Max(maxAlpha, factorY);
					}
				}

				// Smooths the target at 11 per second of Time.deltaTime, then SetAlpha gets 1 -
				// maxAlpha.
				maxAlpha = Mathf.Lerp(m_lastHideAlpha, maxAlpha, Time.deltaTime * 11f);

				if (m_lastHideAlpha != maxAlpha)
				{
					SetAlpha(1f - maxAlpha);
				}

				m_lastHideAlpha = maxAlpha;
			}

			// Tutorial check: the hint is offered only with the player near x = 0, within 14 of
			// accumTime, after more than three tries at the stage and with collidingTimer below
			// -0.25.
			if (m_updateDashAttackHint && m_owner.IsAlive())
			{
				float time = GameMode.current.accumTime;
				if (m_owner.c_playerMovement.collidingTimer < -0.25f
					&& Mathf.Abs(m_owner.transform.position.x) < 2f && time < 14f && EnemyManager.main.timesTriedCurrentStage > 3)
				{
					if (m_hintActive == Hint.Count)
					{
						// Time above 8 places the hint on the left; between 4.55 and 8 it goes on
						// the right. At 4.55 or earlier nothing is shown.
						if (time > 8f)
						{
							// Replaces offsets[0] entirely, including the depth nudge Init added.
							offsets[0] = new Vector3(-3.8f, 0.65f, -0.2f);
							ShowHintAction(Hint.DashAttack).ExecuteNow();
						}
						else if (time > 4.55f)
						{
							offsets[0] = new Vector3(0.8f, 0.65f, -0.2f);
							ShowHintAction(Hint.DashAttack).ExecuteNow();
						}
					}
				}
				else
				{
					// Only the dash-attack hint is hidden here; a shoot hint stays.
					if (m_hintActive == Hint.DashAttack)
					{
						HideHintIfAny();
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when m_hintActive is Count; otherwise it runs the matching hide action
		/// immediately.
		/// </summary>
		public void HideHintIfAny()
		{
			if (m_hintActive != Hint.Count)
			{
				hideHints[(int)m_hintActive].ExecuteNow();
			}
		}

		/// <summary>
		/// SpaceCtrlShift selects the main icon and ZXC the alternative; any other mode falls back
		/// to the main icon.
		/// </summary>
		public ButtonIcon GetJumpButton()
		{
			switch (m_jumpKeyboadMode)
			{
				case PlayerController.KeyboardMode.SpaceCtrlShift:
					return m_jumpButtonIcon;
				case PlayerController.KeyboardMode.ZXC:
					return m_jumpButtonIconAlternative;
			}

			return m_jumpButtonIcon;
		}

		public ButtonIcon GetAttackButton()
		{
			switch (m_attackKeyboadMode)
			{
				case PlayerController.KeyboardMode.SpaceCtrlShift:
					return m_attackButtonIcon;
				case PlayerController.KeyboardMode.ZXC:
					return m_attackButtonIconAlternative;
			}
			return m_attackButtonIcon;
		}

		/// <summary>
		/// Follows the attack keyboard mode, since the jump mode has no say over the shoot icon.
		/// </summary>
		public ButtonIcon GetShootButton()
		{
			switch (m_attackKeyboadMode)
			{
				case PlayerController.KeyboardMode.SpaceCtrlShift:
					return m_shootButtonIcon;
				case PlayerController.KeyboardMode.ZXC:
					return m_shootButtonIconAlternative;
			}
			return m_shootButtonIcon;
		}

		/// <summary>
		/// Returns the icon of the other keyboard mode, or null for modes outside the two handled.
		/// </summary>
		public ButtonIcon GetNotUsedJumpButton()
		{
			switch (m_jumpKeyboadMode)
			{
				case PlayerController.KeyboardMode.SpaceCtrlShift:
					return m_jumpButtonIconAlternative;
				case PlayerController.KeyboardMode.ZXC:
					return m_jumpButtonIcon;
			}

			return null;
		}

		public ButtonIcon GetNotUsedAttackButton()
		{
			switch (m_attackKeyboadMode)
			{
				case PlayerController.KeyboardMode.SpaceCtrlShift:
					return m_attackButtonIconAlternative;
				case PlayerController.KeyboardMode.ZXC:
					return m_attackButtonIcon;
			}

			return null;
		}

		public ButtonIcon GetNotUsedShootButton()
		{
			switch (m_attackKeyboadMode)
			{
				case PlayerController.KeyboardMode.SpaceCtrlShift:
					return m_shootButtonIconAlternative;
				case PlayerController.KeyboardMode.ZXC:
					return m_shootButtonIcon;
			}

			return null;
		}

		/// <summary>
		/// After the base class, only the parts of the active hint are tinted; with no hint active,
		/// only the base colour changes. Both plus symbols and the arrow are tinted in either case.
		/// </summary>
		public override void SetColor(Color color)
		{
			base.SetColor(color);
			switch (m_hintActive)
			{
				case Hint.DashAttack:
					GetJumpButton().SetColorExperimental(color);
					GetAttackButton().SetColorExperimental(color);

					m_borderSquare.color = color;
					m_plusSymbolA.color = color;
					m_plusSymbolB.color = color;
					m_directionIcon.color = color;
					break;
				case Hint.Shoot:
					GetShootButton().SetColorExperimental(color);

					m_borderSquare.color = color;
					m_plusSymbolA.color = color;
					m_plusSymbolB.color = color;
					m_directionIcon.color = color;
					break;
			}
		}
	}
}

/*
 * Shows the queue of newly unlocked items one at a time in a banner attached to the main camera.
 * It alternates between two identical slots, so the next item slides in while the current one
 * slides out. Each slot pairs a background plane, a cutscene plane textured with its
 * CutsceneManager output, two texts and an UnlockModeCutscenes. Callers fill unlockedItems; the
 * show sequence built in Init then runs UnlocksStack. That stack pops each item and calls
 * UpdateAnimation to set up its slot, then chains the entry, slide transitions and a final hide.
 */
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes {
public class UnlockItemMessage : lemon.LemonObject {
	/// <summary>
	/// Create sets this field and Get returns it. GenerateGameObject on its own leaves it
	/// unchanged.
	/// </summary>
	private static UnlockItemMessage ms_instance;
	private GameObject[] m_backgroundPlanes;
	private TextObject[] m_itemName;
	private TextObject[] m_unlockText;
	private GameObject[] m_cutscenePlane;
	private lemon.CutsceneManager[] m_cutsceneManager;
	private UnlockModeCutscenes[] m_modesCutscene;
	/// <summary>
	/// Per slot, this delays the appearance of the item name. UpdateAnimation changes delayTime for
	/// each item, and these same instances sit inside the cutscene actions built by UnlocksStack.
	/// </summary>
	private lemon.DelayedAction[] m_appearNameWait;
	/// <summary>
	/// Per slot, this fades the unlock text's colour. UpdateAnimation resets its end colour for
	/// each item.
	/// </summary>
	private ColorObjectInterpolation[] m_unlockTextInterpolation;
	/// <summary>
	/// Both text positions are given for a 16:9 screen. Init rescales them in place by aspect /
	/// (16/9), so a second call to Init scales them again.
	/// </summary>
	public Vector3 unlockTextLocalPosition = new Vector3(0, 0.125f, -0.01f);
	public Vector3 itemTextLocalPosition = new Vector3(0, -0.125f, -0.01f);
	public float planeZpos = 1.3f;
	public float messageWidth;
	public Vector3 hidePosition;
	public float sizeRatio = 3.96875f;
	public float messageHeight;
	public float messageInTime = 0.7f;
	/// <summary>
	/// This is how far the stripe colour goes from the special colour toward the background colour.
	/// At 0.98 the stripe is almost the background colour.
	/// </summary>
	public float stripeColorPercentage = 0.98f;
	/// <summary>
	/// Every array below has this many slots, and the allocations and loops use it, but
	/// UnlocksStack's slot toggle uses the literal 2, so changing this constant alone is not enough.
	/// </summary>
	private const int m_numMessages = 2;
	/// <summary>
	/// Queue of items to announce. AddNext removes items from the front as it shows them.
	/// </summary>
	public List<UnlockableManager.UnlockItem> unlockedItems;

	lemon.ActionList show;

	public UnlockItemMessage() {}

	public static UnlockItemMessage Create()
	{
		ms_instance = GenerateGameObject();
		return ms_instance;
	}

	public static UnlockItemMessage Get()
	{
		return ms_instance;
	}

	/// <summary>
	/// Runs Init immediately, so Camera.main must exist when this is called.
	/// </summary>
	public static UnlockItemMessage GenerateGameObject() {
		GameObject go = new GameObject();
		UnlockItemMessage message = go.AddComponent<UnlockItemMessage>();
		message.Init();
		return message;
	}

	public void Init() {

		// The banner is parented to the main camera, so every position below is in camera space.
		// The entry slide runs from hidePosition, below the centre, up to (0, 0, planeZpos).
		transform.parent = Camera.main.transform;
		hidePosition = new Vector3(0, -0.54f, planeZpos);
		transform.transform.localPosition = hidePosition;

		// Width scales with the aspect ratio relative to 16:9. At 16:9 the width is 1.27 and the
		// height 1.27 / 3.96875 = 0.32. At 4:3 the width is 1.27 * 1.333 / 1.778 ≈ 0.95.
		messageWidth = Camera.main.aspect * 1.27f / (16.0f/9.0f);
		messageHeight = messageWidth / sizeRatio;

		m_backgroundPlanes = new GameObject[m_numMessages];
		m_cutsceneManager = new lemon.CutsceneManager[m_numMessages];
		m_cutscenePlane = new GameObject[m_numMessages];

		m_itemName = new TextObject[m_numMessages];
		m_unlockText = new TextObject[m_numMessages];
		m_modesCutscene = new UnlockModeCutscenes[m_numMessages];
		m_unlockTextInterpolation = new ColorObjectInterpolation[m_numMessages];
		m_appearNameWait = new lemon.DelayedAction[m_numMessages];

		unlockTextLocalPosition /= (16.0f/9.0f);
		itemTextLocalPosition /= (16.0f/9.0f);
		unlockTextLocalPosition *= Camera.main.aspect;
		itemTextLocalPosition *= Camera.main.aspect;

		unlockedItems = new List<UnlockableManager.UnlockItem>();

		for (int i = 0; i < m_numMessages; ++i) {

			m_backgroundPlanes[i] = GameObject.CreatePrimitive(PrimitiveType.Plane);
			m_backgroundPlanes[i].name = "unlock background " + i;
			m_backgroundPlanes[i].transform.parent = transform;
			m_backgroundPlanes[i].transform.localScale = new Vector3(messageWidth, messageHeight, 1);
			m_backgroundPlanes[i].GetComponent<Renderer>().material = new Material(lemon.ShaderUtils.diffuse);
			m_backgroundPlanes[i].SetActive(false);

			int height = 512;
			// The render width keeps the banner's ratio: 512 * messageWidth / messageHeight equals
			// 512 * sizeRatio, which is about 2032.
			int width = (int)(height * messageWidth/ messageHeight);
			m_cutsceneManager[i] = new lemon.CutsceneManager(width, height);

			m_cutscenePlane[i] = GameObject.CreatePrimitive(PrimitiveType.Plane);
			m_cutscenePlane[i].name = "cutscene plane " + i;
			m_cutscenePlane[i].transform.parent = m_backgroundPlanes[i].transform;
			m_cutscenePlane[i].transform.localScale = new Vector3(1,1,1);
			// The cutscene plane is offset slightly along -z from its background, so the two
			// planes do not share the same depth.
			m_cutscenePlane[i].transform.localPosition = Vector3.back * 0.0005f;
			m_cutscenePlane[i].GetComponent<Renderer>().material = new Material(lemon.ShaderUtils.unlit);
			m_cutscenePlane[i].GetComponent<Renderer>().material.SetTexture("_MainTex", m_cutsceneManager[i].output);
			m_cutscenePlane[i].gameObject.SetActive(false);

			m_itemName[i] = TextObject.GenerateObject(FontType.CorbertRegular);
			m_itemName[i].name = "unlock item " + i;
			m_itemName[i].SetOpaqueColor(StyleManager.currentPalette.special);
			m_itemName[i].textMesh.text = string.Empty;
			m_itemName[i].textMesh.anchor = TextAnchor.MiddleCenter;
			m_itemName[i].transform.localScale = Vector3.one * 0.006f;
			m_itemName[i].transform.parent = transform;
			m_itemName[i].transform.localPosition = itemTextLocalPosition;
			m_itemName[i].GenerateFadeShow(0.4f, 0.4f, lemon.Ease.InQuad, lemon.Ease.InQuad);
			m_itemName[i].gameObject.SetActive(false);

			m_unlockText[i] = TextObject.GenerateObject(FontType.CorbertRegular);
			m_unlockText[i].name = "unlock text";
			// The unlock text starts fully transparent in the special colour, and its
			// interpolation fades it in later.
			m_unlockText[i].SetColor(new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0) );
			m_unlockText[i].textMesh.text = string.Empty;
			m_unlockText[i].textMesh.anchor = TextAnchor.MiddleCenter;
			m_unlockText[i].transform.localScale = Vector3.one * 0.006f;
			m_unlockText[i].transform.parent = transform;
			m_unlockText[i].transform.localPosition = unlockTextLocalPosition;
			m_unlockText[i].GenerateFadeMovementShow(0.2f, 0.2f, lemon.Ease.InQuad, lemon.Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
			m_unlockText[i].gameObject.SetActive(false);

			m_modesCutscene[i] = new UnlockModeCutscenes(m_cutsceneManager[i]);
			m_modesCutscene[i].m_world.SetActive(false);
			m_modesCutscene[i].stripeColorPercentage = stripeColorPercentage;

			m_unlockTextInterpolation[i] = new ColorObjectInterpolation(m_unlockText[i], Color.white, 0.2f, lemon.Ease.OutQuad);
			// Starting from the current colour lets the fade begin from whatever UpdateAnimation
			// set. That is transparent for mode items and the opaque current special colour for
			// palette items.
			m_unlockTextInterpolation[i].useCurrentValueAsStart = true;

			lemon.ActionParallelList parallelList = new lemon.ActionParallelList();
			parallelList.Add(new lemon.ActivateAndShowAction(m_itemName[i]));
			parallelList.Add(new lemon.SetPositionXAction(m_itemName[i].transform, 0, true));
			float wait = 0f;
			// UpdateAnimation overwrites this delay of 0 with 0.8 s or 1.1 s for each item.
			m_appearNameWait[i] = new lemon.DelayedAction(parallelList, wait);

		}

		// The empty parallel list, the unlock stack and the Hide() action are added to the
		// inherited m_show in that order.
		lemon.ActionParallelList activateUI = new lemon.ActionParallelList();

		lemon.ActionList stack = new lemon.ActionList();
		stack.Add(activateUI);
		stack.Add(new UnlocksStack(this));
		stack.Add(Hide());

		m_show.Add(stack);
	}

	public void SetBackgroundRendererStatus(bool status)
	{
		for (int i = 0; i < m_numMessages; ++i) {
			m_modesCutscene[i].SetBackgroundRendererStatus(status);
		}
	}

	public void UpdateAnimation(int index, UnlockableManager.UnlockItem unlockedItem, bool isLast) {
		// The stripe colour is recomputed from the current style for each item.
		Color stripeColor = Color.Lerp(StyleManager.Get().GetSpecialColor(), StyleManager.Get().GetBackgroundColour(), stripeColorPercentage);
		m_backgroundPlanes[index].GetComponent<Renderer>().material.color = stripeColor;
		// These are the defaults for a mode item: both texts are transparent in the current
		// special colour, and the unlock text fades to that colour at full opacity.
		Color c = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0);
		m_unlockText[index].color = c;
		m_unlockTextInterpolation[index].end = StyleManager.currentPalette.special;
		m_itemName[index].color = c;

		// The text is cleared first, so each += below acts as a plain assignment.
		m_unlockText[index].text = string.Empty;

		// Game modes and dark worlds use the 0.8 s delay. Palettes and speedrun use the longer 1.1
		// s.
		float appearNameWait = 0.800f;
		float appearNameWaitForPalette = 1.100f;

		switch(unlockedItem) {
		case UnlockableManager.UnlockItem.GameModeChallenges:
			{
				m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewModeUnlocked).stringText;
				m_itemName[index].text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Survival).stringText;
				m_appearNameWait[index].delayTime = appearNameWait;
				break;
			}
		case UnlockableManager.UnlockItem.GameModeZones:
			{
				m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewModeUnlocked).stringText;
				m_itemName[index].text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Zones).stringText;
				m_appearNameWait[index].delayTime = appearNameWait;
				break;
			}
		case UnlockableManager.UnlockItem.GameModeRunner:
			{
				m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewModeUnlocked).stringText;
				m_itemName[index].text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Runner).stringText;
				m_appearNameWait[index].delayTime = appearNameWait;
				break;			
			}
		case UnlockableManager.UnlockItem.GameModeCatch:
			{
				m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewModeUnlocked).stringText;
				m_itemName[index].text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Catch).stringText;
				m_appearNameWait[index].delayTime = appearNameWait;
				break;
			}
		case UnlockableManager.UnlockItem.GameModeDeathMatch:
			{
				m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewModeUnlocked).stringText;
				m_itemName[index].text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Battle).stringText;
				m_appearNameWait[index].delayTime = appearNameWait;
				break;
			}
		//Palettes
		default:
			{
				// Palette unlocks override the mode defaults. The cutscene gets the palette, and
				// the unlock text starts opaque in the current special colour and fades to the new
				// palette's special colour. The item name is tinted with the palette and appears
				// after 1.1 s.
				if(UnlockableManager.IsPalette(unlockedItem)) {
					Palette palette = UnlockableManager.GetPalette(unlockedItem);
					m_modesCutscene[index].paletteToUnlock = palette;
					bool specialPalette = UnlockableManager.IsSpecialPalette(unlockedItem);

					if(specialPalette) {
						m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewSpecialPaletteUnlocked).stringText;
					} else {
						m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewPaletteUnlocked).stringText;
					}

					m_unlockText[index].color = StyleManager.currentPalette.special;
					m_unlockTextInterpolation[index].end = palette.special;

					m_itemName[index].text = palette.GetTranslatedName();
					m_itemName[index].color = new Color(palette.special.r, palette.special.g, palette.special.b, 0);

					m_appearNameWait[index].delayTime = appearNameWaitForPalette;
				} else
				if(UnlockableManager.IsDarkWorld(unlockedItem)) {
					int worldIndex = UnlockableManager.GetDarkWorldIndex(unlockedItem);
					m_unlockText[index].text += LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NewHeroesWorldUnlocked).stringText;

					string worldName = LocalizationManager.Get().GetTranslatedTextWithParameter(LocalizationManager.FlatHeroesText.WorldX, worldIndex.ToString()).stringText;
					m_itemName[index].text = worldName;

					m_appearNameWait[index].delayTime = appearNameWait;
				} else
				if(UnlockableManager.IsSpeedRun(unlockedItem)) {
					m_unlockText[index].text += "speedrun mode";
					m_unlockText[index].color = StyleManager.currentPalette.special;
					m_unlockTextInterpolation[index].end = StyleManager.currentPalette.special;

					m_itemName[index].text = "World 1";
					m_itemName[index].color = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0);

					m_appearNameWait[index].delayTime = appearNameWaitForPalette;
				} else {
					// An item that matches no case only logs an error. The unlock text stays
					// empty, while the item name and the name delay keep their previous values.
					Debug.LogError("No suitable behaviour for unlocked item");
				}

				break;
			}
		}

		m_modesCutscene[index].itemToUnlock = unlockedItem;
		// Only the last item gets a 0.6 s out time. Earlier items get 0 because a slide transition
		// follows them.
		m_modesCutscene[index].outTime = isLast ? 0.6f : 0.0f;
	}

	public override void OnActive()
	{
		// Blocks the fast-forward icon while the banner is active, and OnDeactive releases it.
		FastForwardIconManager.Get().block = true;

		for (int i = 0; i < m_numMessages; ++i) {
			m_backgroundPlanes[i].gameObject.SetActive(true);
			// Slot 0 starts centred and slot 1 starts one message width to the right, which is
			// where the A-to-B transition slides it in from.
			m_backgroundPlanes[i].transform.localPosition = Vector3.zero + (Vector3.right * (messageWidth * i));
			m_cutscenePlane[i].gameObject.SetActive(false);
			m_cutscenePlane[i].GetComponent<Renderer>().material.SetTexture("_MainTex", m_cutsceneManager[i].output);
		}
		// Only slot 1's scale is reset here, because the stack's show action animates slot 0's
		// height up from 0.
		m_backgroundPlanes[1].transform.localScale = new Vector3(messageWidth, messageHeight, 1);

		// Prepares slot 0 for the first item and flags it as last when it is the only item.
		if (unlockedItems != null && unlockedItems.Count > 0) {
			UpdateAnimation(0, unlockedItems[0], unlockedItems.Count == 1);
		}
	}

	public override void OnDeactive()
	{
		FastForwardIconManager.Get().block = false;
		for (int i = 0; i < m_numMessages; ++i) {
			m_backgroundPlanes[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Walks the unlockedItems queue. It runs the entry, and each time its current actions stop it
	/// adds the next item's transition. Once the queue is empty it adds a single hide and then
	/// stops.
	/// </summary>
	private class UnlocksStack : lemon.StackAction {
		UnlockItemMessage m_message;

		/// <summary>
		/// The slot the next item will use, toggled between 0 and 1 after each item.
		/// </summary>
		int cutsceneIndex;

		private lemon.ActionList m_showAndCutscene;
		private lemon.ActionList m_hideMessageA;
		private lemon.ActionList m_hideMessageB;

		private lemon.Action m_cutsceneActionA;
		private lemon.Action m_cutsceneActionB;

		private lemon.ActionParallelList m_nextItemTransitionAtoB;
		private lemon.ActionParallelList m_nextItemTransitionBtoA;

		/// <summary>
		/// Set once the hide has been queued, so the next empty check ends the stack.
		/// </summary>
		bool m_finishAnimation;

		private List<UnlockableManager.UnlockItem> itemsToUnlock
		{
			get 
			{
				return m_message.unlockedItems;
			}
		}

		public UnlocksStack(UnlockItemMessage message) {
			m_message = message;

			// On entry the banner slides up from hidePosition to (0, 0, planeZpos) in
			// messageInTime, 0.7 s by default. At the same time slot 0's plane grows from a height
			// of 0.
			lemon.PositionInterpolation positionInterpolation =
				new lemon.PositionInterpolation(m_message.transform,
					m_message.hidePosition,
					new Vector3(0, 0, m_message.planeZpos),
					m_message.messageInTime,
					lemon.Ease.OutCubic);
			positionInterpolation.useLocalValues = true;

			lemon.ScaleInterpolation scaleInterpolation =
				new lemon.ScaleInterpolation(m_message.m_backgroundPlanes[0].transform,
					new Vector3(m_message.messageWidth, 0, 1),
					new Vector3(m_message.messageWidth, m_message.messageHeight, 1),
					m_message.messageInTime,
					lemon.Ease.OutQuad);

			lemon.ActionParallelList show = new lemon.ActionParallelList();
			show.Add(positionInterpolation);
			show.Add(scaleInterpolation);

			// The exit reverses this slide in 70% of the time, 0.49 s by default. Both hide lists
			// share this one instance.
			lemon.PositionInterpolation hideInterpolation = positionInterpolation.GenerateInverse() as lemon.PositionInterpolation;
			hideInterpolation.time = m_message.messageInTime * 0.7f;

			m_hideMessageA = new lemon.ActionList();
			m_hideMessageA.Add(new lemon.HideAndDeactivateAction(m_message.m_unlockText[0]));
			m_hideMessageA.Add(new lemon.HideAndDeactivateAction(m_message.m_itemName[0]));
			m_hideMessageA.Add(hideInterpolation);

			m_hideMessageB = new lemon.ActionList();
			m_hideMessageB.Add(new lemon.HideAndDeactivateAction(m_message.m_unlockText[1]));
			m_hideMessageB.Add(new lemon.HideAndDeactivateAction(m_message.m_itemName[1]));
			m_hideMessageB.Add(hideInterpolation);

			m_cutsceneActionA = GenerateCutsceneAction(0);
			m_cutsceneActionB = GenerateCutsceneAction(1);

			// The first item always uses slot 0, matching the cutsceneIndex of 0 that OnStart
			// sets.
			m_showAndCutscene = new lemon.ActionList();
			m_showAndCutscene.Add(new lemon.ActivateAndShowAction(m_message.m_unlockText[0]));
			m_showAndCutscene.Add(m_cutsceneActionA);

			m_nextItemTransitionAtoB = GenerateTransitionAnimation(0, 1);
			m_nextItemTransitionBtoA = GenerateTransitionAnimation(1, 0);

			Add(show);
			persitenceActions = 1;
		}

		/// <summary>
		/// Everything in this list runs in parallel: show the cutscene plane, run the
		/// UnlockModeCutscenes and wait for its cutscene time. It also fades the unlock text after
		/// 1.4 s and shows the item name after the delay UpdateAnimation chose.
		/// </summary>
		lemon.ActionParallelList GenerateCutsceneAction(int index) {
			lemon.ActionParallelList actions = new lemon.ActionParallelList();
			actions.Add(new lemon.ActivateGameObject(m_message.m_cutscenePlane[index].gameObject, true));
			actions.Add(new lemon.ExecuteAction(m_message.m_modesCutscene[index]));
			actions.Add(m_message.m_modesCutscene[index].timeWhileCutsceneIsHappening);
			actions.Add(new lemon.DelayedAction(m_message.m_unlockTextInterpolation[index], 1.4f));

			actions.Add(m_message.m_appearNameWait[index]);

			return actions;
		}

		/// <summary>
		/// Slides slot from out to the left and slot to in from the right while slot to's cutscene
		/// starts. Backgrounds take 0.6 s, titles 0.6 * 1.1 = 0.66 s and item names 0.66 * 0.9 =
		/// 0.594 s. Both name slides start after 0.09 s, and the outgoing name hides after 0.594 *
		/// 0.6 ≈ 0.356 s.
		/// </summary>
		lemon.ActionParallelList GenerateTransitionAnimation(int from, int to) {
			float slideTime = 0.6f;
			lemon.Ease ease = lemon.Ease.OutCubic;
			Vector3 outsideMessageWidth = new Vector3(m_message.messageWidth, 0 ,0);

			lemon.PositionInterpolation backgroundFromOut  = new lemon.PositionInterpolation(
					m_message.m_backgroundPlanes[from].transform,
					Vector3.zero,
					-outsideMessageWidth, slideTime, ease); backgroundFromOut.useLocalValues = true;
			lemon.PositionInterpolation backgroundToIn   = new lemon.PositionInterpolation(
					m_message.m_backgroundPlanes[to].transform,
					outsideMessageWidth,
					Vector3.zero, slideTime, ease); backgroundToIn.useLocalValues = true;

			slideTime *= 1.100f;
			Vector3 titleLocalPosition = m_message.unlockTextLocalPosition;
			// Outgoing texts start from their current position and end one message width to the
			// left of their rest position.
			lemon.PositionInterpolation titleFromOut = new lemon.PositionInterpolation(
					m_message.m_unlockText[from].transform,
					-outsideMessageWidth + titleLocalPosition, slideTime, ease); titleFromOut.useLocalValues = true; titleFromOut.useCurrentValueAsStart = true; 
			lemon.PositionInterpolation titleToIn  = new lemon.PositionInterpolation(
					m_message.m_unlockText[to].transform,
					outsideMessageWidth + titleLocalPosition, titleLocalPosition, slideTime, ease); titleToIn.useLocalValues = true;

			slideTime *= 0.9f;
			Vector3 itemLocalPosition = m_message.itemTextLocalPosition;
			lemon.PositionInterpolation itemFromOut = new lemon.PositionInterpolation(
					m_message.m_itemName[from].transform,
					-outsideMessageWidth + itemLocalPosition, slideTime, ease); itemFromOut.useLocalValues = true; itemFromOut.useCurrentValueAsStart = true;
			lemon.PositionInterpolation itemToIn   = new lemon.PositionInterpolation(
					m_message.m_itemName[to].transform,
					outsideMessageWidth + itemLocalPosition, itemLocalPosition, slideTime, ease); itemToIn.useLocalValues = true;

			lemon.ActionParallelList list = new lemon.ActionParallelList();
			list.Add(new lemon.ActivateAndShowInmediateAction(m_message.m_unlockText[to]));
			list.Add(backgroundFromOut);
			list.Add(backgroundToIn);
			list.Add(titleFromOut);
			list.Add(titleToIn);
			list.Add( new lemon.DelayedAction(itemToIn, 0.09f));
			list.Add( new lemon.DelayedAction(m_message.m_itemName[from].Hide(), slideTime*0.600f));
			list.Add( new lemon.DelayedAction(itemFromOut, 0.09f));
			{
				if(to == 0) {
					list.Add(m_cutsceneActionA);
				} else {
					list.Add(m_cutsceneActionB);
				}
			}

			return list;
		}

		/// <summary>
		/// With an empty queue it returns before base.OnStart. Otherwise it resets the slot and the
		/// hide flag and queues the first item.
		/// </summary>
		protected override void OnStart()
		{
			if(itemsToUnlock.Count == 0) {
				return;
			}

			cutsceneIndex = 0;

			m_finishAnimation = false;

			AddNext(true);
			base.OnStart();
		}

		/// <summary>
		/// Returns false only when the queue is empty and the hide has already been queued. Step
		/// then reports the stack as stopped.
		/// </summary>
		bool AddNext(bool isFirst) {
			if(m_message.unlockedItems.Count == 0) {
				if(!m_finishAnimation) {
					m_finishAnimation = true;
					// cutsceneIndex already points at the slot after the one just shown. An index
					// of 0 therefore means slot 1 is on screen, so hide B is used.
					lemon.Action hideMessageToUse = m_hideMessageA;
					if(cutsceneIndex == 0) {
						hideMessageToUse = m_hideMessageB;
					}
					Add(hideMessageToUse);
					hideMessageToUse.Start();

					return true;
				} else {
					return false;	
				}
			}

			int index = 0;
			UnlockableManager.UnlockItem unlockedItem = itemsToUnlock[0];
			itemsToUnlock.RemoveAt(index);
			// Fills slot cutsceneIndex, and flags the item as last when the queue is now empty so
			// its cutscene gets the 0.6 s out time.
			m_message.UpdateAnimation(cutsceneIndex, unlockedItem, m_message.unlockedItems.Count == 0);

			if(isFirst) {
				Add(m_showAndCutscene);
			} else {
				// Moving into slot 0 uses B-to-A, and moving into slot 1 uses A-to-B. For items p,
				// q, r: p enters slot 0, q slides A to B, r slides B to A, and then hide A removes
				// slot 0.
				lemon.Action transition = m_nextItemTransitionAtoB;
				if(cutsceneIndex == 0) {
					transition = m_nextItemTransitionBtoA;
				}
				Add(transition);
				transition.Start();
			}

			cutsceneIndex ++;
			cutsceneIndex %= (2);
			return true;
		}

		/// <summary>
		/// When the current actions have stopped, it tries to add the next step and keeps running
		/// if one was added.
		/// </summary>
		protected override lemon.ActionStatus Step() {
			lemon.ActionStatus status = base.Step();
			//Finish animation
			if(status == lemon.ActionStatus.Stopped) {
				if(!AddNext(false)) {
					return lemon.ActionStatus.Stopped;
				}
				return lemon.ActionStatus.Running;
			}
			return status;
		}
	}
}}

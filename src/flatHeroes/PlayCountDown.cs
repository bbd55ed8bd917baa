/*
 * Drives the animated "play" badge and countdown that plays before a round. `Init` must run first:
 * it builds the contours, shapes and circles, then calls `GenerateAnimations`, which wires a fixed
 * graph of actions into the inherited show and hide lists and into the quick-show, pause and
 * unpause actions. Delegate steps (`AnimationSetup`, `SetupBossIcon`, `SetupCounter`,
 * `SetupExplode`, `SetupExplodeBoss`) run at fixed points in that graph and change shared state.
 * That state includes `m_currentBoss`, the condition on `m_explodeCountdownsOnHide` and the
 * actions inside the two `WrapAction` fields. Nested conditional actions read `m_currentBoss` to
 * choose between the boss branch and the normal branch.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	public class PlayCountDown : LemonObject
	{
		public Shape m_playIcon;
		public Shape m_squareBoneA;
		public Shape m_squareBoneB;
		
		/// <summary>
		/// Delay, in seconds, between one countdown piece starting and the next; with three
		/// sub-circles, pieces start at 0, 0.5 and 1.0 seconds.
		/// </summary>
		public float countDownTime = 0.5f;

		public Circle m_waveCircleA;
		public Circle m_auxCircle;
		CircleOfCircles m_countDownCircles;
		
		public CircleContour circleContourOutA;
		public CircleContour circleContourInA;
		
		public TriangleRoundedCornersContour circleContourInB;
		public TriangleRoundedCornersContour triangleContourOutB;

		Action[] m_bossesExtraActions;
		Action[] m_bossesHideExtraActions;

		public QuadRoundedCornersContour roundedSquareContourBoneA;
		public QuadRoundedCornersContour roundedSquareContourBoneB;
		
		public ActionParallelList onStartList = new ActionParallelList();
		public ActionParallelList onShow = new ActionParallelList();
		public ActionParallelList onExpandToPlay = new ActionParallelList();
		/// <summary>
		/// One list per sub-circle, indexed by firing order (0 for the first piece to fire), not by
		/// sub-circle index; Init sizes it before GenerateAnimations reads it.
		/// </summary>
		public ActionParallelList[] onCountDownPiece;
		public ActionParallelList onCountDownPieceGeneral = new ActionParallelList();
		public ActionParallelList onCountDownAllPieceAtOnce = new ActionParallelList();
		public ActionParallelList onHide = new ActionParallelList();
		
		ActionParallelList m_pauseAction;
		ActionList m_unpauseAction;
				
		/// <summary>
		/// Both wrappers are placed in the action graph once; SetupBossIcon swaps the inner action
		/// per boss, so the graph itself never has to be rebuilt.
		/// </summary>
		WrapAction m_bossExtraAnimation;
		WrapAction m_bossExtraHideAnimation;

		ScaleInterpolation m_scaleUpPlayIconUnpause;
		/// <summary>
		/// Its condition is false from AnimationSetup until SetupCounter, and false again once
		/// either explode setup runs, so hiding explodes the countdown pieces only while the
		/// counter is on screen.
		/// </summary>
		GenericConditinalAction m_explodeCountdownsOnHide;

		float initialCircleRadius = 0.16f;
		public float waveCircleThickness = 0.03f;
		public float waveCircleOutRadius = 1f;
		public float waveCircleInRadius = 0.97f;
		
		public float animationTime = 0.8f;
		/// <summary>
		/// `BossName.Count` is the "no boss" value; IsBossBattleConditionalAction takes its first
		/// branch only when this differs from Count.
		/// </summary>
		BossIconsInfo.BossName m_currentBoss = BossIconsInfo.BossName.Count;

		ActionList m_quickShow;

		public void Init() 
		{
			BossIconsInfo.GenerateInfo();
			// The extra show and hide actions are indexed by boss index, and SetupBossIcon later
			// picks entries by GetCurrentBossIndex.
			m_bossesExtraActions = BossIconsInfo.GenerateExtraShowActions(m_auxCircle);
			m_bossesHideExtraActions = BossIconsInfo.GenerateExtraHideActions(m_auxCircle);

			float a = 0.05f;
			// b is half the height of a triangle with unit sides (sqrt(0.75) * 0.5 ≈ 0.433), and c
			// shifts the triangle right.
			float b = Mathf.Sqrt(0.75f) * 0.5f;
			float c = 0.1f;
			float d = 0.32f;

			roundedSquareContourBoneA = new QuadRoundedCornersContour();
			roundedSquareContourBoneA.cornerRadius = 0.014f; 
			roundedSquareContourBoneA.width = 0f;
			roundedSquareContourBoneA.height = 0.04f;

			roundedSquareContourBoneB = new QuadRoundedCornersContour();
			roundedSquareContourBoneB.cornerRadius = 0.014f; 
			roundedSquareContourBoneB.width = 0f;
			roundedSquareContourBoneB.height = roundedSquareContourBoneA.height;


			circleContourInB = new TriangleRoundedCornersContour();
			circleContourInB.cornerRadius = a;
			// Vertices (-0.333, 0.5), (0.533, 0) and (-0.333, -0.5): each side is 1, e.g. top to
			// right is sqrt(0.866² + 0.5²) = 1.
			circleContourInB.topPos = new Vector3(-b+c,+0.5f, 0);
			circleContourInB.rightPos = new Vector3(+b+c, 0, 0);		
			circleContourInB.leftPos = new Vector3(-b+c,-0.5f, 0);
			
			
			triangleContourOutB = new TriangleRoundedCornersContour();
			triangleContourOutB.cornerRadius = a;
			triangleContourOutB.topPos = new Vector3(-b+c,+0.5f, 0);
			triangleContourOutB.rightPos = new Vector3(+b+c, 0, 0);		
			triangleContourOutB.leftPos = new Vector3(-b+c,-0.5f, 0);
			
			circleContourOutA = new CircleContour();
			circleContourOutA.radious = initialCircleRadius;
			// Gives the circle the same vertex count as the triangle it is paired with in
			// SetOutContours.
			circleContourOutA.numSegments = triangleContourOutB.numShapeVertices;

			circleContourOutA.transform.Rotate(Vector3.forward * 60);
			
			circleContourInA = new CircleContour();
			circleContourInA.radious =  0;
			circleContourInA.numSegments =  triangleContourOutB.numShapeVertices;

			m_playIcon.SetOutContours(circleContourOutA, triangleContourOutB);
			m_playIcon.transform.SetParentAndReset(transform);
			// The icon stays invisible until the start animation scales it from zero.
			m_playIcon.transform.localScale = Vector3.zero;

			m_playIcon.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;

			m_squareBoneA.SetOutContour(roundedSquareContourBoneA);
			m_squareBoneA.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_squareBoneA.transform.Rotate(Vector3.forward * 28 );
			
			m_squareBoneB.SetOutContour(roundedSquareContourBoneB);
			m_squareBoneB.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_squareBoneB.transform.Rotate(Vector3.back * 28 );

			m_waveCircleA.numSegments = 96;
			m_waveCircleA.outRadius = initialCircleRadius;
			m_waveCircleA.inRadius = initialCircleRadius - 0.02f;
			m_waveCircleA.Init();
			m_waveCircleA.gameObject.SetActive(false);

			m_countDownCircles = CircleOfCircles.GenerateGameObject();
			m_countDownCircles.outRadius = 1.0f;
			m_countDownCircles.inRadius = 0.97f;
			// Each of the three sub-circles spans 2π/3, so together they close the ring.
			m_countDownCircles.minSubCircleSize =  Mathf.PI * 2.0f / 3.0f;
			m_countDownCircles.maxSubCircleSize = m_countDownCircles.minSubCircleSize;
			m_countDownCircles.numSegmentsPerSubCircle = 32;
			m_countDownCircles.numSubCircles = 3;
			m_countDownCircles.Init();
			m_countDownCircles.gameObject.SetActive(false);
			m_countDownCircles.transform.SetParentAndReset(transform);



			m_auxCircle.numSegments = 32;
			m_auxCircle.name = "Boss Icon Aux Circle";
			m_auxCircle.outRadius = d * 0.3333f;
			m_auxCircle.inRadius = 0;
			m_auxCircle.Init();
			m_auxCircle.GetComponent<Renderer>().material = new Material( ShaderUtils.transparentDiffuse);
			m_auxCircle.gameObject.SetActive(false);
			m_auxCircle.transform.Rotate(Vector3.forward * -(180.0f - 5.01f));
			
			// Must exist before GenerateAnimations, whose countdown loop indexes this array.
			onCountDownPiece = new ActionParallelList[m_countDownCircles.numSubCircles];
			
			for(int i = 0; i < m_countDownCircles.numSubCircles;++i)
			{
				onCountDownPiece[i] = new ActionParallelList();
			}

			// Called last because the animations capture the objects and contours created above.
			GenerateAnimations ();
		}

		private void AnimationSetup()
		{
			// Resets per-show state, so a new show starts with no hide-time explosion armed.
			m_explodeCountdownsOnHide.condition = false;
			m_currentBoss = BossIconsInfo.BossName.Count;
			// Boss styling is used only in boss levels of the coop waves mode; everything else
			// follows the plain branch.
			if(LevelManager.current.isBoss && GameMode.current == Game.coopWaves)
			{
				m_currentBoss = BossIconsInfo.GetCurrentLevelBoss();
			}
			if(m_currentBoss != BossIconsInfo.BossName.Count)
			{
				BossIconsInfo.IconInfo bossIconInfo = BossIconsInfo.GetBossInfo(m_currentBoss);
				m_playIcon.transform.localScale = Vector3.zero;
				m_playIcon.transform.localPosition = bossIconInfo.headOffset;
				
				m_squareBoneA.transform.localScale = Vector3.one;
				m_squareBoneB.transform.localScale = Vector3.one;

				m_squareBoneA.transform.localPosition = bossIconInfo.bonesOffset; 
				m_squareBoneB.transform.localPosition = bossIconInfo.bonesOffset; 

				m_auxCircle.transform.localPosition = new Vector3(0,0.2f,0);
			}
			else
			{
				m_playIcon.transform.localScale = Vector3.zero;
				m_playIcon.transform.localPosition = Vector3.zero;
				
				m_squareBoneA.transform.localScale = Vector3.one;
				m_squareBoneB.transform.localScale = Vector3.one;
				
				m_auxCircle.transform.localPosition = Vector3.zero;
			}

			Color specialColor = StyleManager.currentPalette.special;
			
			m_playIcon.color = specialColor;
			m_waveCircleA.color = specialColor;
			m_countDownCircles.color = specialColor;
			m_auxCircle.color = specialColor;
			
			m_auxCircle.gameObject.SetActive(false);
			
			m_playIcon.SetOutContours(circleContourOutA, triangleContourOutB);
			
			// Undoes the scaling that onPlayScreenShow applied to these contours during the
			// previous show.
			circleContourInB.transform.localScale = Vector3.zero;
			triangleContourOutB.transform.localScale = Vector3.one;

			// Drops any inner contours left by SetupExplode or SetupBossIcon.
			m_playIcon.SetInContours(null, null);
			circleContourOutA.radious = initialCircleRadius;
			roundedSquareContourBoneA.width = 0;
			roundedSquareContourBoneB.width = 0;
			
			m_waveCircleA.gameObject.SetActive(false);
			m_countDownCircles.gameObject.SetActive(false);
			// The explode actions grow each sub-circle to about twice its radius, so the radii are
			// restored before the ring is shown again.
			for(int i = m_countDownCircles.numSubCircles - 1; i >= 0; --i)
			{
				m_countDownCircles.subCircles[i].outRadius = waveCircleOutRadius;
				m_countDownCircles.subCircles[i].inRadius = waveCircleInRadius;
			}
		}
		
		private void SetupCounter()
		{
			// Same boss test as AnimationSetup; the wave circle takes the colour halfway between
			// the enemy or special colour and the background.
			if(LevelManager.current.isBoss && GameMode.current == Game.coopWaves)
			{
				m_waveCircleA.color = Color.Lerp(StyleManager.currentPalette.enemy, StyleManager.currentPalette.background, 0.5f);
				m_countDownCircles.color = StyleManager.currentPalette.enemy;
			}
			else
			{
				m_waveCircleA.color = Color.Lerp(StyleManager.currentPalette.special, StyleManager.currentPalette.background, 0.5f);
			}
			m_countDownCircles.gameObject.SetActive(true);
			// From here until a finale runs, hiding also explodes any countdown pieces that have
			// not exploded yet.
			m_explodeCountdownsOnHide.condition = true;
		}

		private void SetupBossIcon()
		{
			BossIconsInfo.IconInfo currentBoss = BossIconsInfo.GetCurrentBossInfo();
			int bossIndex = BossIconsInfo.GetCurrentBossIndex();

			// If the boss has no inner contour, the inner contours stay as AnimationSetup left
			// them (none).
			m_playIcon.SetOutContour( currentBoss.outContour );
			
			if(currentBoss.inContour != null)
			{
				m_playIcon.SetInContours( currentBoss.inContour, circleContourInA );
			}
			circleContourInA.radious = 0;
			
			circleContourOutA.radious = initialCircleRadius;
			
			// bossIndex must be a valid index into both arrays generated in Init.
			m_bossExtraAnimation.action = m_bossesExtraActions[bossIndex];
			m_bossExtraHideAnimation.action = m_bossesHideExtraActions[bossIndex];

			m_squareBoneA.color = StyleManager.currentPalette.enemy;
			m_squareBoneB.color = StyleManager.currentPalette.enemy;
			m_auxCircle.color = StyleManager.currentPalette.enemy;
			
			m_squareBoneA.gameObject.SetActive(true);
			m_squareBoneB.gameObject.SetActive(true);
			
		}

		private void SetupExplode()
		{
			// Uses the circle and triangle as inner contours and widens both radii to 1.8, so the
			// icon reads as an outline that grows outward as the inner triangle scales up.
			m_playIcon.SetInContours(circleContourInA,circleContourInB);
			circleContourInA.transform.rotation = Quaternion.identity;
			circleContourInA.transform.Rotate(Vector3.forward * 60 );
			circleContourInA.radious = 1.8f;

			circleContourOutA.radious = 1.8f;
			// The finale has started, so a later hide no longer triggers the countdown explosion.
			m_explodeCountdownsOnHide.condition = false;
		}
											
		private void SetupExplodeBoss()
		{
			m_explodeCountdownsOnHide.condition = false;
		}

		/// <summary>
		/// Returns null until Init has run GenerateAnimations.
		/// </summary>
		public Action QuickShow()
		{
			return m_quickShow;
		}


		/// <summary>
		/// Runs in real time (set in GenerateAnimations), so it still animates while game time is
		/// paused.
		/// </summary>
		public Action OnPause()
		{	
			return m_pauseAction;
		}
		
		public Action OnUnpause()
		{
			return m_unpauseAction;
		}

		public void GenerateAnimations()
		{
			
		
			float circleOfCircleShowTime = 0.08f;
			// With animationTime 0.8: show 0.336 s, expand 0.464 s, explode 1.12 s, icon explode
			// 0.272 s.
			float iconShowTime = animationTime * 0.42f; 
			float iconExpandToPlay = animationTime - iconShowTime;
			float explodeAnimationTime = animationTime * 1.4f;
			float iconExplodeTime = animationTime*0.34f;

			// Its OnStart recomputes m_currentBoss before any child action starts.
			SetupAndActionParallelist onStartAnimation = new SetupAndActionParallelist(this);

			onStartAnimation.Add(m_playIcon.GenerateSetBlendAction(0));
			// The scale-in and the blend from 0 to 1 start together, because this is a parallel
			// list.
			onStartAnimation.Add(new ScaleInterpolation(m_playIcon.transform, Vector3.zero, Vector3.one, iconShowTime , Ease.OutBack ));	
			onStartAnimation.Add(new ExecuteAction(onExpandToPlay));
			onStartAnimation.Add(new Shape.InterpolateBlend(m_playIcon, 0, 1, iconExpandToPlay, Ease.OutQuadCubic));

			ActionParallelList waveCircle = new ActionParallelList();
			
			waveCircle.Add(new ActivateGameObject(m_waveCircleA.gameObject, true));
			// Grows the wave ring from the icon's radius (0.13–0.16) out to 0.97–1 over 1.12 s.
			waveCircle.Add(new Circle.ExpandCircleAction(m_waveCircleA, initialCircleRadius - waveCircleThickness, initialCircleRadius , waveCircleInRadius  , waveCircleOutRadius , explodeAnimationTime, 1.04f, 0f, Ease.OutBackLight));
			
			float currentTime = 0.0f;
			
			ActionParallelList countDownCircles = new ActionParallelList();
			ActionParallelList countDownCirclesReveal = new ActionParallelList();
			int countDown = 0;
			float scaleUpToExpand = 1.04f;
			

			// Loop trace for three sub-circles: i=2 fires first (countDown 0, delay 0, explodes
			// sub-circle 0); i=1 fires at 0.5 s and explodes 2; i=0 fires at 1.0 s and explodes 1.
			// currentTime ends at 1.5.
			for(int i = m_countDownCircles.numSubCircles - 1; i >= 0; --i)
			{
				// Each piece explodes the sub-circle after i, wrapping from the last index back to
				// 0.
				int iNext = (i+1) % m_countDownCircles.numSubCircles;
				
				ActionParallelList currentCountDown = new ActionParallelList(4);
				
				ActionList clockMove = new ActionList();
				// A small pulse of the icon: up to 1.04 over 0.08 s, then back to 1 over 0.0224 s.
				clockMove.Add(new ScaleInterpolation(m_playIcon.transform, 1, scaleUpToExpand, circleOfCircleShowTime, Ease.OutQuad));
				clockMove.Add(new ScaleInterpolation(m_playIcon.transform, scaleUpToExpand, 1, circleOfCircleShowTime * 0.28f, Ease.Linear));
				
				
				Action explodeCircle = new Circle.ExpandCircleAction(m_countDownCircles.subCircles[iNext], waveCircleInRadius, waveCircleOutRadius, waveCircleOutRadius * 2 * 1.001f ,waveCircleOutRadius * 2, animationTime * 4, 1, 0, Ease.Explosion);
				ExecuteIfNotActicve executeExplodeCircle = new ExecuteIfNotActicve(explodeCircle);
				
				// The same wrapper instance goes into the hide-time reveal list, so hiding and the
				// countdown share one action per sub-circle.
				countDownCirclesReveal.Add(executeExplodeCircle);
				
				currentCountDown.Add(clockMove);
				currentCountDown.Add( new ExecuteAction ( onCountDownPieceGeneral) );
				currentCountDown.Add( new ExecuteAction ( onCountDownPiece[countDown]) );
				// The explosion starts 0.05 s after the pulse and listeners fire.
				currentCountDown.AddWithDelay(executeExplodeCircle,0.05f );
				
				countDownCircles.AddWithDelay( currentCountDown, currentTime	);

				currentTime += countDownTime;
				countDown += 1;
			}


			// Alternative ending: one pulse and both listener lists fire once, then all three
			// sub-circles explode together.
			ActionParallelList countDownCirclesAllAtOnce = new ActionParallelList(4);
			float scaleUpToExplodeAllAtOnce = 1.04f;
			
			ActionList clockMoveAllAtOnce = new ActionList();
			clockMoveAllAtOnce.Add(new ScaleInterpolation(m_playIcon.transform, 1, scaleUpToExplodeAllAtOnce, circleOfCircleShowTime, Ease.OutQuad));
			clockMoveAllAtOnce.Add(new ScaleInterpolation(m_playIcon.transform, scaleUpToExplodeAllAtOnce, 1, circleOfCircleShowTime * 0.28f, Ease.Linear));
			
			ActionParallelList allCountDownCirclesActions = new ActionParallelList();
			for(int j = m_countDownCircles.numSubCircles - 1; j >= 0; --j)
			{
				Action explodeCircle = new Circle.ExpandCircleAction(m_countDownCircles.subCircles[j], waveCircleInRadius, waveCircleOutRadius, waveCircleOutRadius * 2 * 1.001f ,waveCircleOutRadius * 2, animationTime * 4, 1, 0, Ease.Explosion);
				allCountDownCirclesActions.Add(explodeCircle);
			}
			ExecuteIfNotActicve executeExplodeAllAtOnce = new ExecuteIfNotActicve(allCountDownCirclesActions);
			
			countDownCirclesAllAtOnce.Add(clockMoveAllAtOnce);
			countDownCirclesAllAtOnce.Add( new ExecuteAction (onCountDownPieceGeneral ));
			countDownCirclesAllAtOnce.Add( new ExecuteAction (onCountDownAllPieceAtOnce ));
			countDownCirclesAllAtOnce.AddWithDelay(executeExplodeAllAtOnce,0.05f);

			// Chooses between the all-at-once and staggered countdowns through
			// FastForwardIconManager's conditional action.
			FastForwardIconManager.IsActiveAndFFdignConditionalAction normalFlow = new FastForwardIconManager.IsActiveAndFFdignConditionalAction( countDownCirclesAllAtOnce , countDownCircles, 1.4f);
			
			// Separate instance used only by the boss hide; the normal finale builds its own copy
			// below.
			Action explodeWaveCircle = new Circle.ExpandCircleAction(m_waveCircleA, waveCircleInRadius, waveCircleOutRadius, waveCircleOutRadius * 2 , waveCircleOutRadius * 2,  animationTime * 1.4f, 1, 0, Ease.Explosion);
			
			ActionParallelList onPlayScreenShow = new ActionParallelList();
			onPlayScreenShow.Add(new DelegateAction(SetupExplode));

			onPlayScreenShow.Add(new ScaleInterpolation(m_playIcon.transform, Vector3.one, Vector3.one * 1.2f , iconExplodeTime, Ease.Linear ));
			
			// The inner triangle grows from 0 while the outer one grows from 1, both to 1.6, so
			// the outline thins out as the icon fades.
			onPlayScreenShow.Add(new ScaleInterpolation(circleContourInB.transform, 0 , 1.6f, iconExplodeTime, Ease.OutQuad ));
			onPlayScreenShow.Add(new ScaleInterpolation(triangleContourOutB.transform, 1 , 1.6f, iconExplodeTime, Ease.OutQuad ));
			
			onPlayScreenShow.Add(new LemonObject.ColorAlphaObjectInterpolation(m_playIcon, 0.0f, iconExplodeTime , Ease.Linear));
			
			//forcing them to update every frame
			onPlayScreenShow.Add(new Contour.ForceUpdateAction(circleContourInB, iconExplodeTime));
			onPlayScreenShow.Add(new Contour.ForceUpdateAction(triangleContourOutB, iconExplodeTime));
			
			onPlayScreenShow.AddWithDelay(new Circle.ExpandCircleAction(m_waveCircleA, waveCircleInRadius, waveCircleOutRadius, waveCircleOutRadius * 2 , waveCircleOutRadius * 2,  animationTime * 1.4f, 1, 0, Ease.Explosion),0.02f);
			
			// onStartList listeners fire at the start of the finale, in both the boss branch and
			// the normal one.
			onPlayScreenShow.Add(new ExecuteAction(onStartList)); 
			
			// Bones fade out and move up 0.2 over 0.2 s; this starts 0.04 s after the boss hide
			// begins.
			ActionParallelList removeBones = new ActionParallelList();
			removeBones.Add(new LemonObject.ColorAlphaObjectInterpolation(m_squareBoneA, 0.0f, 0.2f, Ease.OutQuad));
			removeBones.Add(new LemonObject.ColorAlphaObjectInterpolation(m_squareBoneB, 0.0f, 0.2f, Ease.OutQuad));
			
			removeBones.Add(new PositionInterpolationRelative(m_squareBoneA.transform, Vector3.up * 0.2f, 0.2f, Ease.OutQuad));
			removeBones.Add(new PositionInterpolationRelative(m_squareBoneB.transform, Vector3.up * 0.2f, 0.2f, Ease.OutQuad));
			
			m_bossExtraHideAnimation = new WrapAction();
			
			ActionParallelList bossHideAnimations = new ActionParallelList();
			bossHideAnimations.Add(new DelegateAction(SetupExplodeBoss));
			bossHideAnimations.Add(new LemonObject.ColorAlphaObjectInterpolation(m_playIcon, 0.0f, 0.2f, Ease.OutQuad));
			
			bossHideAnimations.Add(new PositionInterpolationRelative(m_playIcon.transform, Vector3.up * 0.2f, 0.2f, Ease.OutQuad));
			bossHideAnimations.Add(m_bossExtraHideAnimation );
			bossHideAnimations.AddWithDelay(removeBones,0.04f);
			bossHideAnimations.AddWithDelay(explodeWaveCircle,0.02f);
			bossHideAnimations.Add(new ExecuteAction(onStartList)); 
			
			// In the two trailer states the finale moves earlier: 1.5 - 1.08 = 0.42 s after the
			// countdown starts.
			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerImpossibleIsNothing || TestSettings.Get().initialState == TestSettings.InitialState.TrailerBetterWithFriends)
			{
				currentTime -= 1.08f;
			}
			
			// Both countdown variants end with the same boss-or-normal choice after currentTime
			// seconds.
			countDownCircles.AddWithDelay(new IsBossBattleConditionalAction(this, bossHideAnimations,onPlayScreenShow),currentTime);
			countDownCirclesAllAtOnce.AddWithDelay(new IsBossBattleConditionalAction(this,bossHideAnimations,onPlayScreenShow), currentTime);
			
			ActionList bossIconShow = new ActionList();
			m_bossExtraAnimation = new WrapAction();
			
			// SetupBossIcon runs before m_bossExtraAnimation so that the wrapper already holds the
			// current boss's action.
			bossIconShow.Add(new DelegateAction(SetupBossIcon));
			
			bossIconShow.Add(m_bossExtraAnimation);
			ActionParallelList bossShowParallel = new ActionParallelList();
			bossShowParallel.Add(bossIconShow);
			// Blends back from 1 to 0 while turning the icon to the enemy colour; the bones then
			// widen to 0.68, starting 0.2 s and 0.5 s in.
			bossShowParallel.Add(new Shape.InterpolateBlend(m_playIcon, 1, 0, 0.6f, Ease.OutQuadCubic));
			bossShowParallel.Add(new StyleManager.ColorFHObjectInterpolation(m_playIcon, Palette.ColorType.Enemy, 0.6f, Ease.OutQuadCubic));
			bossShowParallel.AddWithDelay(new StyleManager.ColorFHObjectInterpolation(m_waveCircleA, Palette.ColorType.Enemy, 0.4f, Ease.OutQuad), 0.1f);
			bossShowParallel.AddWithDelay(new QuadRoundedCornersContour.WidthInterpolation(roundedSquareContourBoneA, 0.68f,0.4f,Ease.InCubic),0.2f);
			bossShowParallel.AddWithDelay(new QuadRoundedCornersContour.WidthInterpolation(roundedSquareContourBoneB, 0.68f,0.4f,Ease.InCubic),0.5f);
			
			
			// Main show sequence: wave ring, boss reveal if any, counter setup, a 0.4 s pause,
			// then the countdown.
			ActionList tempAction = new ActionList();
			tempAction.Add(waveCircle);
			
			tempAction.Add(new IsBossBattleConditionalAction(this, bossShowParallel, Action.dummy));
			
			tempAction.Add(new DelegateAction(SetupCounter));
			tempAction.Add(new WaitAction(0.4f));

			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerImpossibleIsNothing || TestSettings.Get().initialState == TestSettings.InitialState.TrailerBetterWithFriends)
			{
				tempAction.Add(countDownCirclesAllAtOnce);
			}
			else
			{
				tempAction.Add(normalFlow);
			}

			// Built here, after countDownCirclesReveal is filled; AnimationSetup assumes this
			// field is already set.
			m_explodeCountdownsOnHide = new GenericConditinalAction(countDownCirclesReveal,Action.dummy);
			
			float hideIconTime = 0.18f;
			
			// First hide phase: listeners fire, the icon blends to 0, the wave ring shrinks back
			// to icon size and any pending countdown explosion runs.
			ActionParallelList iconHideMove = new ActionParallelList();
			iconHideMove.Add(new ExecuteAction(onHide));
			iconHideMove.Add(new Shape.InterpolateBlend(m_playIcon, 0, hideIconTime, Ease.OutQuadCubic));
			
			iconHideMove.Add(new Circle.ExpandCircleAction(m_waveCircleA, initialCircleRadius, initialCircleRadius, hideIconTime, 1, 0, Ease.InQuad));
			
			iconHideMove.Add(m_explodeCountdownsOnHide);
			
			float boneHideTime = 0.18f;
			
			// These start from the current scale, so a hide during a pulse or a pause still
			// shrinks smoothly to zero.
			ScaleInterpolation removePlayIcon = new ScaleInterpolation(m_playIcon.transform, Vector3.zero, boneHideTime, Ease.InBack );
			removePlayIcon.useCurrentValueAsStart = true;
			ScaleInterpolation removeBoneA = new ScaleInterpolation(m_squareBoneA.transform, Vector3.zero, boneHideTime, Ease.InBack );
			removeBoneA.useCurrentValueAsStart = true;
			ScaleInterpolation removeBoneB = new ScaleInterpolation(m_squareBoneB.transform, Vector3.zero, boneHideTime, Ease.InBack );
			removeBoneB.useCurrentValueAsStart = true;
			
			ActionParallelList boneHideMove = new ActionParallelList();
			boneHideMove.Add(removePlayIcon);
			boneHideMove.Add(removeBoneA);
			boneHideMove.Add(removeBoneB);
			boneHideMove.Add(new ActivateGameObject(m_waveCircleA.gameObject, false) );
			boneHideMove.Add(new ActivateGameObject(m_squareBoneA.gameObject, false) );
			boneHideMove.Add(new ActivateGameObject(m_squareBoneB.gameObject, false) );
			
			// Scaling to zero and deactivation come after iconHideMove in the hide sequence.
			ActionList hideAction = new ActionList();
			
			hideAction.Add(iconHideMove);
			hideAction.Add(boneHideMove);
			
			m_show.Add(new ExecuteAction( onShow ));
			// AnimationSetup runs after onShow's listeners but before onStartAnimation, and chooses
			// m_currentBoss itself. Each show therefore begins from a reset
			// state for the current mode.
			m_show.Add(new DelegateAction(AnimationSetup));
			m_show.Add(onStartAnimation);
			
			// Delay before tempAction: 0.8 × 0.42 × 0.24 ≈ 0.081 s normally, and × 0.3 again (≈
			// 0.024 s) in this trailer state.
			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerImpossibleIsNothing)
			{
				m_show.AddWithDelay(tempAction, animationTime * 0.42f * 0.24f * 0.3f); 
			}
			else
			{
				m_show.AddWithDelay(tempAction, animationTime * 0.42f * 0.24f); 
			}
			
			m_hide.Add(hideAction);

			// Skips the countdown: start animation, 0.2 s wait, then the normal finale.
			// AnimationSetup does not run here, so boss selection comes only from
			// SetupAndActionParallelist.
			m_quickShow = new ActionList();
			m_quickShow.Add(onStartAnimation);
			m_quickShow.Add(new WaitAction(0.2f));
			m_quickShow.Add(onPlayScreenShow);

			m_pauseAction = new ActionParallelList();
			m_pauseAction.timeMode = TimeMode.Real;
			
			m_unpauseAction = new ActionList();
			m_unpauseAction.timeMode = TimeMode.Real;
			
			// Pause and unpause each stop the other first, so quick toggling never leaves both
			// scaling at once.
			m_pauseAction.Add(new StopAction(m_unpauseAction));
			m_unpauseAction.Add(new StopAction(m_pauseAction));

			ScaleInterpolation scaleDownPlayIcon = new ScaleInterpolation(m_playIcon.transform, Vector3.zero, 0.1f, Ease.OutQuad);
			scaleDownPlayIcon.useCurrentValueAsStart = true;
			
			ScaleInterpolation scaleDownBoneA = new ScaleInterpolation(m_squareBoneA.transform, Vector3.zero, 0.1f, Ease.OutQuad);
			scaleDownBoneA.useCurrentValueAsStart = true;
			
			ScaleInterpolation scaleDownBoneB = new ScaleInterpolation(m_squareBoneB.transform, Vector3.zero, 0.1f, Ease.OutQuad);
			scaleDownBoneB.useCurrentValueAsStart = true;
			
			// OnPauseSetUp captures the icon's scale before scaleDownPlayIcon starts shrinking it.
			m_pauseAction.Add(new DelegateAction(OnPauseSetUp));
			m_pauseAction.Add(scaleDownPlayIcon);
			m_pauseAction.Add(scaleDownBoneA);
			m_pauseAction.Add(scaleDownBoneB);
			
			// Placeholder end scale; OnPauseSetUp replaces it on each pause, so unpause relies on
			// a pause having run.
			float turboModeBackScale = -1.0f;
			
			ActionParallelList scaleUpPlayIcons = new ActionParallelList();
			
			m_scaleUpPlayIconUnpause = new ScaleInterpolation(m_playIcon.transform, turboModeBackScale, 0.2f, Ease.OutQuad);
			m_scaleUpPlayIconUnpause.useCurrentValueAsStart = true;
			
			ScaleInterpolation scaleUpBoneA = new ScaleInterpolation(m_squareBoneA.transform, Vector3.one, 0.2f, Ease.OutQuad);
			scaleUpBoneA.useCurrentValueAsStart = true;
			
			ScaleInterpolation scaleUpBoneB = new ScaleInterpolation(m_squareBoneB.transform, Vector3.one, 0.2f, Ease.OutQuad);
			scaleUpBoneB.useCurrentValueAsStart = true;
			
			scaleUpPlayIcons.Add(m_scaleUpPlayIconUnpause);
			scaleUpPlayIcons.Add(scaleUpBoneA);
			scaleUpPlayIcons.Add(scaleUpBoneB);
			
			// Waits 0.12 s, then restores the icon to the scale it had when paused and the bones
			// to 1 over 0.2 s.
			m_unpauseAction.Add(new WaitAction(0.12f));
			m_unpauseAction.Add(scaleUpPlayIcons);
		}
		
		void OnPauseSetUp()
		{
			// Stores the pre-pause scale, e.g. 1.04 when paused mid-pulse, as the unpause target.
			m_scaleUpPlayIconUnpause.end = m_playIcon.transform.localScale;
		}

		/// <summary>
		/// Chooses actionA when a boss is set (m_currentBoss is not Count) and actionB otherwise.
		/// </summary>
		public class IsBossBattleConditionalAction : ConditionalAction
		{
			public PlayCountDown playCountDown;
			public IsBossBattleConditionalAction(PlayCountDown playCountDown, Action actionA , Action actionB) : base(actionA,actionB)
			{
				this.playCountDown = playCountDown;
			}
			
			protected override  bool ConditionCheck()
			{
				return playCountDown.m_currentBoss != BossIconsInfo.BossName.Count;
			}
			
		}
		
		/// <summary>
		/// Parallel list used as the start animation; it also fills m_currentBoss so branches see
		/// the current boss even without AnimationSetup.
		/// </summary>
		class SetupAndActionParallelist : ActionParallelList
		{
			PlayCountDown playCountDown;
			public SetupAndActionParallelist(PlayCountDown playCountDown)
			{
				this.playCountDown = playCountDown;
			}
			protected override void OnStart()
			{
				playCountDown.m_currentBoss = BossIconsInfo.BossName.Count;
				
				if(LevelManager.current.isBoss && GameMode.current == Game.coopWaves)
				{
					playCountDown.m_currentBoss = BossIconsInfo.GetCurrentLevelBoss();
				}
				
				// The base OnStart runs after m_currentBoss is set, so child actions see the
				// updated value.
				base.OnStart();
				
			}
		}
	}
}

/*
 * Builds and animates a rank display of four small rounded squares, each with an outline, set in a
 * diamond around this object, plus one large square above them. Init creates the shapes and then
 * calls Reset and InitAnimations, in that order, because the animations read square positions that
 * Reset places. RankAnimation chains the per-square hit animations for a rank from 0 to 4. A full
 * rank also plays a merge animation: the four squares move up, close in, and are replaced by the
 * large square, which then pulses in a loop until Reset stops it.
 */
using UnityEngine;
using System;
using lemon;
using lemon.flat;
using flatHeroes;

public class ScoreRank: MonoBehaviour
{
	/// <summary>
	/// Outlines and filled squares share an index: 0 left, 1 top, 2 right, 3 bottom, following the
	/// offset tables in Reset.
	/// </summary>
	private SquareLines [] 		m_squareLines;
	private Shape []			m_squares;
	/// <summary>
	/// One animation per square, built in InitAnimations. RankAnimation plays these in index order.
	/// </summary>
	public ActionParallelList [] m_hitRank;
	public float hitTime = 0.4f; 
	private ActionParallelList 	m_rankResult;
	private ActionParallelList  m_show;
	private ActionParallelList 	m_fourSquaresAnimation;
	private ActionList 			m_bigSquarePulse;

	private SquareLines 		m_bigSquareLine;
	private Shape 				m_bigSquare;
	/// <summary>
	/// Size of every per-square array. RankAnimation clamps the rank to this value.
	/// </summary>
	private int 				m_numResults = 4;

	private float squaresPositionOffset = 0.9f;
	private float squaresPositionOffsetTogether = 0.7f;
	private float squareLineThickness = 0.008f;
	/// <summary>
	/// Seconds into the merge animation before the squares close in. Added to hitTime, it gives the
	/// moment the large square replaces the four small ones.
	/// </summary>
	private float m_togetherDelay = 0.6f;

	private float bigSquareLineThickness = 0.01f;
	private float bigSquareSize = 2f;
	private float fourSquaresHeightOffset = 1f;

	public ActionParallelList show{get{return m_show;}}

	public void Init()
	{
		// All five shapes share one unit-size rounded-quad contour. The big square gets its size
		// from transform scale only.
		m_squareLines = new SquareLines[m_numResults];
		m_squares = new Shape[m_numResults];
		m_hitRank = new ActionParallelList[m_numResults];
		SquareLines resourceSquareLines = Resources.Load ("squareLines", typeof(SquareLines)) as SquareLines;
		QuadRoundedCornersContour quadContour = new QuadRoundedCornersContour();
		quadContour.width = 1;
		quadContour.height = 1;
		quadContour.cornerRadius = StyleManager.Get().playerRoundness; 
		quadContour.numSegmentsPerCorner = 12;
		for(int i = 0; i < m_numResults; i++)
		{
			m_squareLines[i] = GameObject.Instantiate(resourceSquareLines) as SquareLines;
			m_squareLines[i].name = "scoreSquareLine" + i;
			m_squareLines[i].thickness = squareLineThickness;
			m_squareLines[i].Init();
			m_squares[i] = Shape.GenerateGameObject();
			m_squares[i].SetOutContour(quadContour);
			m_squares[i].name = "scoreSquare" + i;
		}

		m_bigSquareLine = GameObject.Instantiate(resourceSquareLines) as SquareLines;
		m_bigSquareLine.name = "bigSquareLine";
		m_bigSquareLine.thickness = bigSquareLineThickness;
		m_bigSquareLine.Init();
		m_bigSquare = Shape.GenerateGameObject();
		m_bigSquare.SetOutContour(quadContour);
		m_bigSquare.name = "scoreBigSquare";
		// Reset must run before InitAnimations, which captures the world positions of the squares
		// that Reset sets.
		Reset ();
		InitAnimations();
	}

	/// <summary>
	/// Puts every shape back in its starting pose. Filled squares get zero scale so the hit
	/// animations can grow them. The big square is hidden and the looping pulse is stopped. On the
	/// first call from Init the pulse does not exist yet, hence the null check.
	/// </summary>
	public void Reset()
	{
		float [] xOffset = {-1,0,1,0};
		float [] yOffset = {0,1,0,-1};
		for(int i = 0; i < m_numResults;i++)
		{
			Vector3 displace = new Vector3(xOffset[i] * squaresPositionOffset,yOffset[i] * squaresPositionOffset, 0);

			m_squareLines[i].transform.parent = transform;
			m_squareLines[i].transform.localPosition = displace;
			m_squareLines[i].transform.localScale = Vector3.one;
			// Looking along forward with up+right as the up vector turns the quad 45 degrees about
			// z, so each square shows as a diamond.
			m_squareLines[i].transform.localRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up + Vector3.right);
			
			m_squares[i].transform.parent = transform;
			m_squares[i].transform.localPosition = displace;
			m_squares[i].transform.localScale = Vector3.zero;
			m_squares[i].GetComponent <Renderer>().enabled = true;
		}

		m_bigSquareLine.transform.parent = transform;
		m_bigSquareLine.transform.localPosition = Vector3.up * fourSquaresHeightOffset;
		m_bigSquareLine.transform.localScale = Vector3.one * bigSquareSize;
		m_bigSquareLine.transform.localRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up + Vector3.right);

		m_bigSquare.transform.parent = transform;
		m_bigSquare.transform.localPosition = Vector3.up * fourSquaresHeightOffset;
		m_bigSquare.transform.localScale = Vector3.one * bigSquareSize;
		m_bigSquare.transform.localRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up + Vector3.right);
		m_bigSquare.GetComponent <Renderer>().enabled = false;

		if(m_bigSquarePulse != null)
		{
			m_bigSquarePulse.Stop();
		}
	}

	/// <summary>
	/// Builds every action list once. RankAnimation only decides which of them play and when.
	/// </summary>
	private void InitAnimations()
	{
		m_show = new ActionParallelList ();
		m_rankResult = new ActionParallelList ();
		m_fourSquaresAnimation = new ActionParallelList ();
		m_bigSquarePulse = new ActionList ();
		m_bigSquarePulse.SetLooped (true);

		//show
		float delay = 0;
		float delayT = 0.1f;
		float [] xOffset = {-1,0,1,0};
		float [] yOffset = {0,1,0,-1};
		ActionParallelList showAllSquares = new ActionParallelList(); 
		for(int i = 0; i < m_numResults; i++)
		{
			// Square outlines appear 0.1 s apart, at 0, 0.1, 0.2 and 0.3 s. The big outline is
			// added at time 0.
			m_show.Add(new DelayedAction(m_squareLines[i].Show (), delay));
			delay += delayT;

			m_hitRank[i] = new ActionParallelList ();
			// Zeroing the rotation first lets a replayed hit spin from 0 to 135 degrees again,
			// while the square grows from zero to full size.
			m_hitRank[i].Add (new SetRotationAction (m_squares[i].transform, Vector3.zero, true));
			m_hitRank[i].Add (new ScaleInterpolation (m_squares[i].transform, Vector3.one, hitTime, Ease.InSin));
			m_hitRank[i].Add (new RotationInterpolationEuler (m_squares[i].transform, Vector3.forward * 135, hitTime, Ease.InSin));

			ActionParallelList endHit = new ActionParallelList ();
			// The outline burst starts at 92% of the hit (0.368 s with hitTime 0.4): the outline
			// doubles in size and fades, with a rumble and a sound.
			m_hitRank[i].Add (new DelayedAction (endHit, hitTime * 0.92f));
			endHit.Add (new ScaleInterpolation (m_squareLines[i].transform, Vector3.one * 2, hitTime, Ease.OutCubic));
			endHit.Add (new LemonObject.ColorAlphaObjectInterpolation (m_squareLines[i], 1, 0, hitTime, Ease.OutCubic));
			endHit.Add (new VibrateAllActivePlayersController (VibrateRotor.Strong, 1f, 1f, 0.15f, Ease.Linear));

			// Enum arithmetic: square i plays the i-th effect after WorldLevelComplete1 in the
			// enum order.
			SoundLibrary.EffectList hitRankSound = SoundLibrary.EffectList.WorldLevelComplete1 + i;
			endHit.Add (new SoundLibrary.CallPlaySoundAction (hitRankSound));

			// Target captured in world space at init time: the square's Reset position raised by
			// fourSquaresHeightOffset.
			Vector3 finalPosition = m_squares[i].transform.position + Vector3.up * fourSquaresHeightOffset;
			m_fourSquaresAnimation.Add (new PositionInterpolation (m_squares[i].transform, finalPosition, 0.3f, Ease.InQuad));
			m_fourSquaresAnimation.Add (new PositionInterpolation (m_squareLines[i].transform, finalPosition, 0.3f, Ease.InQuad));
			// Closer spacing (0.7 instead of 0.9) pulls the raised squares toward each other. Each
			// one starts 0.05 s after the previous.
			Vector3 startOverlapPosition = new Vector3(xOffset[i] * squaresPositionOffsetTogether, yOffset[i] * squaresPositionOffsetTogether, 0);
			Vector3 finalOverlaPosition = startOverlapPosition + Vector3.up * fourSquaresHeightOffset;
			ActionParallelList showTogetherStepSquares = new ActionParallelList();

			showTogetherStepSquares.Add (new PositionInterpolation (m_squares[i].transform, finalPosition, finalOverlaPosition, 0.3f, Ease.InBackSuperStrong));
			RotationInterpolationEuler r = new RotationInterpolationEuler (m_squares[i].transform, Vector3.forward * 225, 0.2f, Ease.OutSin);
			r.useCurrentValueAsStart = true;
			showTogetherStepSquares.Add (r);

			showAllSquares.Add (new DelayedAction (showTogetherStepSquares, 0.05f * i));
		}

		m_show.Add (m_bigSquareLine.Show());
		
		ActionParallelList focusedSquare = new ActionParallelList();
		focusedSquare.Add (new ScaleInterpolation (m_bigSquareLine.transform, Vector3.one * bigSquareSize * 2, hitTime, Ease.OutCubic));
		focusedSquare.Add (new LemonObject.ColorAlphaObjectInterpolation (m_bigSquareLine, 1, 0, hitTime, Ease.OutCubic));

		ActionParallelList bigSquarePulse = new ActionParallelList ();
		bigSquarePulse.Add (new ScaleInterpolation (m_bigSquareLine.transform, Vector3.one * bigSquareSize * 5, 1, Ease.OutQuad));
		bigSquarePulse.Add (new LemonObject.ColorAlphaObjectInterpolation (m_bigSquareLine, 1, 0, 1, Ease.OutSin));

		// The big square pops from size 2 to 2.1 over 0.1 s and settles back over 0.25 s, starting
		// at 0.07 s. Meanwhile its outline grows to 10 and fades over 1 s. The loop then waits 1 s
		// before repeating.
		bigSquarePulse.Add (new ScaleInterpolation (m_bigSquare.transform, Vector3.one * bigSquareSize, Vector3.one * bigSquareSize * 1.05f, 0.1f, Ease.Explosion));
		bigSquarePulse.Add (new DelayedAction (new ScaleInterpolation (m_bigSquare.transform, Vector3.one * bigSquareSize * 1.05f, Vector3.one * bigSquareSize, 0.25f, Ease.OutSin), 0.07f));
		m_bigSquarePulse.Add (bigSquarePulse);

		m_bigSquarePulse.Add (new WaitAction (1));

		// Timeline in the merge list: the squares close in at 0.6 s and the big outline flash
		// starts at 1.05 s.
		showAllSquares.Add (new DelayedAction (focusedSquare, 0.45f));
		m_fourSquaresAnimation.Add (new DelayedAction (showAllSquares, m_togetherDelay));

		// With the defaults, 0.6 + 0.4 = 1.0 s: the four squares hide, the big square shows, and a
		// rumble and a sound play. The pulse loop starts at 1.5 s.
		float delayToShowOneSquare = m_togetherDelay + hitTime;
		for(int i = 0; i < m_numResults; i++)
		{
			m_fourSquaresAnimation.Add (new DelayedAction (new ActivateRenderer (m_squares[i].GetComponent <Renderer>(), false), delayToShowOneSquare));
		}

		m_fourSquaresAnimation.Add (new DelayedAction (new ActivateRenderer (m_bigSquare.GetComponent <Renderer>(), true), delayToShowOneSquare));
		m_fourSquaresAnimation.AddWithDelay (new VibrateAllActivePlayersController (VibrateRotor.Strong, 1f, 1f, 0.2f, Ease.Linear), delayToShowOneSquare);
		m_fourSquaresAnimation.AddWithDelay (new SoundLibrary.CallPlaySoundAction (SoundLibrary.EffectList.WorldLevelComplete5), delayToShowOneSquare);
		m_fourSquaresAnimation.Add (new DelayedAction (new ExecuteAction (m_bigSquarePulse), delayToShowOneSquare + 0.5f));
	}

	/// <summary>
	/// Returns the same list object on every call and clears it first, so an earlier returned
	/// action changes too. Ranks above 4 are clamped; rank 0 gives an empty list.
	/// </summary>
	public lemon.Action RankAnimation(uint rankLevel)
	{
		m_rankResult.Clear ();
		if(rankLevel > m_numResults)
		{
			rankLevel = (uint)m_numResults;
		}

		float delay = 0;
		for(int i = 0; i < rankLevel; i++)
		{
			// The fourth hit gets an extra 0.2 s pause. For rank 4 the hits start at 0, 0.392,
			// 0.784 and 1.376 s.
			if(i == m_numResults - 1)
			{
				delay += 0.2f;
			}
			m_rankResult.Add (new DelayedAction (m_hitRank[i], delay));
			delay += 0.98f * hitTime;
		}

		if(rankLevel == m_numResults)
		{
			// For a full rank the loop leaves delay at 1.768, so the merge starts at 1.368 s, just
			// before the last hit begins.
			m_rankResult.Add (new DelayedAction (m_fourSquaresAnimation, delay - hitTime));
		}
		return m_rankResult;
	}

	public void SetColor(Color color)
	{
		for(int i = 0; i < m_numResults;i++)
		{
			m_squareLines[i].SetColor (color);
			m_squares[i].GetComponent <Renderer>().material.color = color;
		}
		// The bottom outline (index 3) and the big outline start fully transparent whenever a
		// color is applied.
		m_squareLines[3].SetAlpha (0);
		m_bigSquareLine.SetColor (color);
		m_bigSquareLine.SetAlpha (0);
		m_bigSquare.GetComponent <Renderer>().material.color = color;
	}
}

/*
 * Builds a fixed set of expanding-square effects once and replays them as one parallel action
 * whose members start one after another. Init loads a square prefab from Resources, makes
 * numSquares copies and gives each its own Expand action. Expand only moves every square to the
 * trigger's position and returns that same shared action, so Init must run first.
 */
using UnityEngine;
using lemon;

public class ChargeFinish : MonoBehaviour {

	public float initialSize = 0.3f;
	public float expandSize = 1.5f;
	public float expandTime = 0.3f;
	public float delayBewteenSquares = 0.06f;
	public int numSquares = 3;

	public Ease expandStyle;
	
	private SquareExpansion[] m_expansionSquares;
	
	private ActionParallelList m_expandAction;

	public void Init() {
		
		SquareExpansion resourceSquareExpansion = Resources.Load("squareExpansion", typeof(SquareExpansion)) as SquareExpansion;
		
		m_expansionSquares = new SquareExpansion[numSquares];
		m_expandAction = new ActionParallelList();
		
		float delay = 0f;
		for(int i = 0; i < numSquares; ++i) {
			m_expansionSquares[i] = Instantiate(resourceSquareExpansion) as SquareExpansion;
			m_expansionSquares[i].Init();

			Action expandAction = m_expansionSquares[i].Expand(expandTime, initialSize, expandSize, expandStyle);
			expandAction.SetDelay(delay);
			m_expandAction.Add(expandAction);
			// Each square starts delayBewteenSquares later than the previous one; with the
			// defaults of 3 squares and 0.06, the delays are 0, 0.06 and 0.12 seconds.
			delay += delayBewteenSquares;
		}
	}

	public Action Expand(GameObject trigger)
	{
		for(int i = 0; i < numSquares; ++i) {
			m_expansionSquares[i].transform.position = trigger.transform.position;
		}
		return m_expandAction;
	}
}

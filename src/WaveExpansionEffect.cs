/*
 * Plays a ripple of expanding shapes started one after another at the same point. Init loads a
 * ShapeExpansion prefab from Resources, creates numShapes children and builds one parallel list of
 * their expand actions, each delayed a little more. Expand moves the shapes to a position and
 * returns that list, so Init must run before Expand.
 */
using lemon;
using UnityEngine;
using flatHeroes;

public class WaveExpansionEffect : MonoBehaviour
{
	public float initialSize = 0.3f;
	public float expandSize = 1.5f;
	public float expandTime = 0.3f;
	public float delayBewteenSquares = 60f/1000f;
	public int numShapes = 3;

	public Ease expandStyle;
	public Ease transparencyStyle;

	private ShapeExpansion[] m_expansionSquares;

	private ActionParallelList m_expandAction;

	public void Init(string prefabName)
	{
		ShapeExpansion currentPrefab = Resources.Load(prefabName, typeof(ShapeExpansion)) as ShapeExpansion;

		m_expansionSquares = new ShapeExpansion[numShapes];
		m_expandAction = new ActionParallelList();
		float delay = 0;
		for(int n = 0; n < numShapes;n++)
		{
			m_expansionSquares[n] = Instantiate(currentPrefab) as ShapeExpansion;
			m_expansionSquares[n].transform.parent = this.transform;
			m_expansionSquares[n].Init();

			Action expandAction = m_expansionSquares[n].Expand(expandTime, initialSize, expandSize, expandStyle, transparencyStyle);
			// With the defaults the delays are 0, 0.06 and 0.12 seconds.
			expandAction.SetDelay(delay);
			m_expandAction.Add(expandAction);
			delay += delayBewteenSquares;
		}
	}

	public Action Expand(Vector3 position)
	{
		return Expand(position, expandTime, expandSize, initialSize, expandStyle, transparencyStyle);
	}

	public Action Expand(Vector3 position, float time, float startSize, float size, Ease style, Ease transparencyStyle)
	{
		for (int n = 0; n < numShapes; n++)
		{
			// Placed 0.01 along +z from the requested point.
			m_expansionSquares[n].transform.position = position + Vector3.forward * 0.01f;
			m_expansionSquares[n].Expand(expandTime, initialSize, expandSize, expandStyle, transparencyStyle);
		}

		// Each call returns the same list object that Init built.
		return m_expandAction;
	}
}

/*
 * Lays LemonObjects out in a grid of columns and rows, parenting each to this object and centering
 * it in its cell, and adds one delayed show per placed object to the action Show returns. Init
 * must run before SetObject because it allocates the column-major array, and cell sizes and anchor
 * must be set first because a position is computed only once, at placement.
 */
using lemon;
using UnityEngine;

public class Grid : LemonObject 
{		
	public enum Anchor
	{
		UpperCenter
	}

	public float cellHeigth 
	{
		set
		{
			OnCellHeightChange(value);
		}

		get
		{
			return m_cellHeight;
		}
	}

	public float cellWidth 
	{
		set
		{
			OnCellWidthChange(value);
		}

		get
		{
			return m_cellWidth;
		}
	}

	public static Grid GenerateGameObject()
	{
		GameObject gameObject = new GameObject();
		Grid result = gameObject.AddComponent<Grid>();
		return result;
	}

	public void Init(int numColums, int numRows)
	{
		name = "grid";
		m_quadrillaterals = new LemonObject[numColums][];
		for (int q = 0; q < numColums; ++q)
		{
			m_quadrillaterals[q] = new LemonObject[numRows];
		}
	}

	public void SetObject(int collum, int row, LemonObject lemonObject)
	{
		m_quadrillaterals[collum][row] = lemonObject;
		lemonObject.transform.parent = this.transform;
		
		float x = 0;
		float y = 0;

		switch(anchor)
		{
			case Anchor.UpperCenter:
			{
				// m_quadrillaterals.Length is the column count, so the grid is centered
				// horizontally. With 4 columns of width 1, x starts at -2, column 0 lands at -1.5
				// and column 3 at 1.5. Rows grow downward from y 0.
				x = -m_cellWidth * m_quadrillaterals.Length * 0.5f;
				y = 0;
				break;
			}
		}

		lemonObject.transform.localPosition = new Vector3(
			x + collum * m_cellWidth + m_cellWidth * 0.5f, y + row * -m_cellHeight - m_cellHeight * 0.5f, 0);

		// The delay grows with world distance from showCenterPoint, so objects appear in a ripple;
		// 3 units at factor 0.1 gives 0.3 s.
		float delay = (lemonObject.transform.position - showCenterPoint).magnitude * showDelayFactor;

		Action delayedShow = new DelayedAction(lemonObject.Show(), delay);
		m_show.Add(delayedShow);
	}

	public override Action Show ()
	{
		return m_show;
	}

	public override Action Hide ()
	{
		return m_hide;
	}

	private void OnCellWidthChange(float newWidth)
	{
		m_cellWidth = newWidth;
	}

	private void OnCellHeightChange(float newHeight)
	{
		m_cellHeight = newHeight;
	}

	public override void SetColor(Color color)
	{
		base.SetColor(color);
	}

	private LemonObject[][] m_quadrillaterals;

	private float m_cellHeight = 1f;
	private float m_cellWidth = 1f;

	public Anchor anchor;
	public Vector3 showCenterPoint = Vector3.zero;
	public float showDelayFactor = 0.1f;
}

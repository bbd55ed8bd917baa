/*
 * Wraps a two-sided mesh's rotate-to-color call as a deferred action: the constructors store the
 * mesh, color and options, Set(Color) can change the color later, and only when the action starts
 * does OnStart ask the mesh for its rotation action and hand it to the wrapper.
 */
using lemon;
using UnityEngine;

public class RotateToColorTwoSidedAction : WrapAction
{
	private Color m_color;
	private TwoSidedMeshControl m_twoSided;
	private float m_time;
	private Ease m_ease;
	private TwoSidedMeshControl.RotateDirection m_rotateDirection;

	/// <summary>
	/// 1 selects the short RotateToColor overload and 2 the one taking time, ease and direction;
	/// both constructors set one of them, and Set(Color) keeps whichever is chosen.
	/// </summary>
	private int modeSet;

	public RotateToColorTwoSidedAction(TwoSidedMeshControl twoSided, Color color)
	{
		Set (twoSided, color);
	}

	public RotateToColorTwoSidedAction(TwoSidedMeshControl twoSided, Color color, float time, Ease style, TwoSidedMeshControl.RotateDirection rotateDirection)
	{
		Set (twoSided, color, time, style, rotateDirection);
	}
	
	public void Set(TwoSidedMeshControl twoSided, Color color)
	{
		modeSet = 1;
		m_color = color;
		m_twoSided = twoSided;
	}

	public void Set(TwoSidedMeshControl twoSided, Color color, float time, Ease style, TwoSidedMeshControl.RotateDirection rotateDirection)
	{
		modeSet = 2;
		m_color = color;
		m_twoSided = twoSided;
		m_time = time;
		m_ease = style;
		m_rotateDirection = rotateDirection;
	}

	public void Set(Color color)
	{
		m_color = color;
	}
	
	protected override void OnStart()
	{
		Action action = null;
		
		if (modeSet == 1)
		{
			action = m_twoSided.RotateToColor(m_color);
		}
		else if (modeSet == 2)
		{
			action = m_twoSided.RotateToColor(m_color, m_time, m_ease, m_rotateDirection);
		}
		
		SetAction(action);
		base.OnStart();
	}
}

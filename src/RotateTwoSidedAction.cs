/*
 * Defers a two-sided mesh flip: the mesh and direction, plus an optional time and ease, are
 * stored, and OnStart gets the mesh's Rotate action at start time and passes it to the wrapper
 * before the base start runs.
 */
using lemon;

public class RotateTwoSidedAction : WrapAction
{
	private TwoSidedMeshControl m_twoSided;
	private float m_time;
	private Ease m_ease;
	private TwoSidedMeshControl.RotateDirection m_rotateDirection;

	/// <summary>
	/// 1 calls Rotate with the direction only and 2 also passes the stored time and ease; both
	/// constructors set one of them.
	/// </summary>
	private int modeSet;

	public RotateTwoSidedAction(TwoSidedMeshControl twoSided, TwoSidedMeshControl.RotateDirection rotateDirection)
	{
		Set (twoSided, rotateDirection);
	}
	
	public RotateTwoSidedAction(TwoSidedMeshControl twoSided, float time, Ease style, TwoSidedMeshControl.RotateDirection rotateDirection)
	{
		Set (twoSided, time, style, rotateDirection);
	}
	
	public void Set(TwoSidedMeshControl twoSided, TwoSidedMeshControl.RotateDirection rotateDirection)
	{
		modeSet = 1;
		m_twoSided = twoSided;
		m_rotateDirection = rotateDirection;
	}
	
	public void Set(TwoSidedMeshControl twoSided, float time, Ease style, TwoSidedMeshControl.RotateDirection rotateDirection)
	{
		modeSet = 2;
		m_twoSided = twoSided;
		m_time = time;
		m_ease = style;
		m_rotateDirection = rotateDirection;
	}
	
	protected override void OnStart()
	{
		Action action = null;

		if (modeSet == 1)
		{
			action = m_twoSided.Rotate(m_rotateDirection);
		}
		else if (modeSet == 2)
		{
			action = m_twoSided.Rotate(m_time, m_ease, m_rotateDirection);
		}

		SetAction(action);
		base.OnStart();
	}
}

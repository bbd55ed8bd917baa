/*
 * Editor handle for one point of a wave's spawn spline: its transform gives the point's position,
 * and selecting it makes the owning wave rebuild its spline.
 */
using UnityEngine;
using BezierPoint = lemon.BezierSpline.BezierPoint;

[ExecuteInEditMode]
public class DrawableEnemyWaveSplinePoint : MonoBehaviour 
{
	public DrawableEnemyWave waveOwner = null;
	public BezierPoint point = new BezierPoint(Vector3.zero);
		
	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("EditorItem");
	}
	
	public void Refresh()
	{
		point.position = transform.position;
	}
	
	
	void OnDrawGizmos()
	{
		if(waveOwner != null)
		{
			Gizmos.color = waveOwner.GetColor();
		}
		Gizmos.DrawCube( transform.position, Vector3.one*0.2f );
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( transform.position, Vector3.one*0.3f );
		
		// Needs waveOwner to be set, which ReadPositions, AddPoint and Refresh do.
		waveOwner.Refresh();
	}
}

/*
 * Editor object for a platform that keeps a PlatformSave and the transform in step. LoadValues
 * applies the save to the transform, and each gizmo pass writes position, snapped up vector and
 * length back into the save.
 */
using UnityEngine;
using lemon;
using flatHeroes;

[ExecuteInEditMode]
public class DrawablePlatform : MonoBehaviour 
{
	public PlatformSave platformSave = new PlatformSave();
		
	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("EditorItem");
	}
	
	/// <summary>
	/// Length becomes a uniform scale, and the rotation points the local up axis along upVector in
	/// the XY plane.
	/// </summary>
	public void LoadValues(PlatformSave newPlatformSave)
	{
		platformSave = newPlatformSave;
		
		transform.position = platformSave.position;
		
		Quaternion rot = Quaternion.LookRotation( Vector3.forward, platformSave.upVector );

		transform.rotation = rot;
		
		transform.localScale = Vector3.one * platformSave.length;
	}
	
	void OnDrawGizmos()
	{
		float x = transform.up.x;
		float y = transform.up.y;
		
		// Snaps the up vector to one of eight directions. If |x/y| is above 2 it goes horizontal,
		// below 0.5 vertical, and otherwise diagonal. For example, (0.8,0.3) gives 2.67 and
		// becomes (1,0), while (0.6,0.5) gives 1.2 and becomes (0.6,0.6), normalized.
		if(Mathf.Abs(x) < 0.001f && Mathf.Abs(y) < 0.001f)
		{
			y = 1;
		}else{
			
			
			float diff = Mathf.Abs(x/y);
			
			if(diff > 2)
			{
				y = 0;
			}else  if(diff < 0.5f){
				x = 0;
			}else{
				y = Mathf.Sign(y)*Mathf.Abs(x);
			}
		}
		
		// Built from the stored upVector before it is overwritten below.
		Quaternion rot = Quaternion.LookRotation( Vector3.forward, platformSave.upVector );
		
		platformSave.position = transform.position;
		platformSave.upVector = new Vector3(x,y, 0).normalized;
		platformSave.length = transform.localScale.x;
		
		Gizmos.matrix = Matrix4x4.TRS(transform.position, rot, Vector3.one);
		Gizmos.color = Color.white;
		
		// Drawn in the local space set by the matrix, as a bar half the platform length wide.
		Gizmos.DrawCube (Vector3.zero, new Vector3(platformSave.length*0.5f,0.1f, 1));
		
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( transform.position, Vector3.one*0.3f );
		
	}
}

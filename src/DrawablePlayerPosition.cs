/*
 * Editor marker for a player position: a white cube, with a yellow wire cube added when selected.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DrawablePlayerPosition : MonoBehaviour 
{
	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("EditorItem");
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawCube( transform.position, Vector3.one*0.29f );
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( transform.position, Vector3.one*0.3f );
	}
}

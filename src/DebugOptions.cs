/*
 * Empty MonoBehaviour component: no fields, and Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOptions : MonoBehaviour 
{
	void Start () 
	{	
	}
}

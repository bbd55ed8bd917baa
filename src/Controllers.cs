using UnityEngine;

/**
 * Containes required controllers to handle user's input
 */
public class Controllers : MonoBehaviour
{
    private static Controllers ms_instance = null;

	/// <summary>
	/// Upper bound on controllers.
	/// </summary>
	public const int maxNum = 5;
	
    private static Controllers Get()
    {
        return ms_instance;
    }
	
	private void Awake()
    {
        ms_instance = this;
    }
}

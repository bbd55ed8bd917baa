using UnityEngine;

/// <summary>
/// Empty placeholder; the class name differs from the file name.
/// </summary>
public class circleLines : lemon.flat.Shape
{
	///**********************************************///
	///************************/ Init /*************///
	///**********************************************///
	void Start()
	{
	}
	
	// Update is called once per frame
    ///**********************************************///
	///***********/ UNITY UPDATE FUNCTION /**********///
	///**********************************************///
	void Update()
	{
	}
}

using UnityEngine;
using UnityEngine.UI;
using lemon;
using lemon.flat;
using lemon.flat.menu;

/// <summary>
/// ExecuteInEditMode makes Start, and so Init, run in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class MenuLevelCompleteRankPoolManager : InstancePoolManager<flatHeroes.MenuLevelCompleteRank> 
{

}

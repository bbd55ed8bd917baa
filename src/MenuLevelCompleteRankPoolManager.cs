/*
 * Pool of MenuLevelCompleteRank components that also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;
using lemon;
using lemon.flat;

[ExecuteInEditMode]
public class MenuLevelCompleteRankPoolManager : InstancePoolManager<flatHeroes.MenuLevelCompleteRank> 
{

}

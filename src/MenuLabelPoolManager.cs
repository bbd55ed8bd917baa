/*
 * Pool of MenuLabel components that keeps the generic pool's default hooks.
 */
using UnityEngine;
using lemon;
using lemon.flat;

public class MenuLabelPoolManager : InstancePoolManager<MenuLabel> {

}

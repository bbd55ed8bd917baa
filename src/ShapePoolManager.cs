/*
 * Pools Shape instances and also runs in edit mode; Init only defers to the base pool.
 */
using lemon;
using lemon.flat;
using UnityEngine;

[ExecuteInEditMode]
public class ShapePoolManager : InstancePoolManager<Shape>
{
    protected override void Init()
    {
        base.Init();
    }
}

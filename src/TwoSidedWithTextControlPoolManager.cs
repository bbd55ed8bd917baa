using UnityEngine;

/// <summary>
/// Pool of the two-sided menu option texts (InstancePoolManager&lt;TwoSidedWithTextControl&gt;.Get()), with the base pool behaviour.
/// </summary>
public class TwoSidedWithTextControlPoolManager : InstancePoolManager<TwoSidedWithTextControl> {

}

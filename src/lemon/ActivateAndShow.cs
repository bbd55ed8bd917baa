/*
 * Composite actions that pair a LemonObject's show or hide action with setting the active state of
 * its GameObject. The show variants activate the object and add Show or ShowInmediate to a
 * parallel list. The hide variants put Hide first in an ActionList, ahead of deactivating or
 * destroying the object.
 */
using UnityEngine;

namespace lemon
{
    public class ActivateAndShowAction : ActionParallelList
    {
        public ActivateAndShowAction(LemonObject lemonObject)
        {
            Add(new ActivateGameObject(lemonObject.gameObject, true));
            Add(lemonObject.Show());
        }
    }

    public class ActivateAndShowInmediateAction : ActionParallelList
    {
        public ActivateAndShowInmediateAction(LemonObject lemonObject)
        {
            Add(new ActivateGameObject(lemonObject.gameObject, true));
            Add(lemonObject.ShowInmediate());
        }
    }

    

    /// <summary>
    /// Hide is added before the deactivation, so it comes first in the list while the object is
    /// still active.
    /// </summary>
    public class HideAndDeactivateAction : ActionList
    {
        public HideAndDeactivateAction(LemonObject lemonObject)
        {
            Add(lemonObject.Hide());
            Add(new ActivateGameObject(lemonObject.gameObject, false));
        }
    }

    public class HideAndDestroyAction : ActionList
    {
        public HideAndDestroyAction(LemonObject lemonObject)
        {
            Add(lemonObject.Hide());
            Add(new DestroyGameObject(lemonObject.gameObject));
        }
    }



}

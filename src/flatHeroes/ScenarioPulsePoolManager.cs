/*
 * Pools ScenarioPulse objects: each is initialized once on creation, parked at (1000, 1000, 0)
 * under the pool when released, and reset before reuse.
 */
using UnityEngine;

namespace flatHeroes {
    public class ScenarioPulsePoolManager : InstancePoolManager<ScenarioPulse> {

        protected override void InitObject( ScenarioPulse newObject ) {
            base.InitObject( newObject );
            newObject.Init();
        }
        protected override void BeforeDeactivate( ScenarioPulse obj ) {
            base.BeforeDeactivate( obj );

            obj.transform.position = new Vector3( 1000, 1000, 0 );
            obj.transform.parent = transform;
        }
        protected override void BeforeActivate( ScenarioPulse obj ) {
            obj.Reset();
        }
    }
}

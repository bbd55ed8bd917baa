/*
 * Pools Snake objects: returned ones are reparented under the pool and moved to (1000, 1000, 0).
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class SnakePoolManager : InstancePoolManager<Snake>
    {
        protected override void BeforeDeactivate(Snake obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.parent   = this.transform;
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
        }
        
        /// <summary>
        /// Reset runs on every reuse of a pooled snake.
        /// </summary>
        protected override void BeforeActivate(Snake obj)
        {
            obj.Reset();
        }
    }
}

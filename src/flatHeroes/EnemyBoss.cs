/*
 * Abstract Enemy subtype for bosses that declares no members of its own.
 */
using UnityEngine;

namespace flatHeroes {
    public abstract class EnemyBoss : Enemy {
    }
}

/*
 * Platform variant with no members of its own.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes {
    public class LongPlatform : Platform {

    }

}

using lemon;
using UnityEngine;

namespace lemon.flat
{
}

/*
 * Spins the object around its Z axis at speed degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
  public float speed = 100f;

  void Start ()
  {
  }

  /// <summary>
  /// Multiplying by Time.deltaTime makes the rotation rate independent of frame rate. For example,
  /// speed 100 at 50 fps turns the object 2 degrees per frame.
  /// </summary>
  void Update ()
  {
    transform.Rotate(0f, 0f, speed * Time.deltaTime);
  }
}

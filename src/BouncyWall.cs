/*
 * When a Player-tagged body hits this object, its velocity is replaced by the collision's relative
 * velocity reflected about the object's up axis, with slow hits raised to a minimum speed.
 */
using UnityEngine;

public class BouncyWall : MonoBehaviour {

    float m_bounciness = 1.0f;
    float m_madness = 14.0f;

    void OnCollisionEnter(Collision collision )
    {
        if ( enabled == false )
        {
            return;
        }

        Rigidbody other = collision.rigidbody;
        if (collision.gameObject.CompareTag("Player"))
        {
            Vector3 normal = transform.up;

            Vector3 toCalcRelativeVelocity = collision.relativeVelocity;
            // Slower hits keep their direction but get speed m_madness. For example, relative
            // velocity (0,-5,0) becomes (0,-14,0), which reflects about up (0,1,0) to (0,14,0).
            if ( toCalcRelativeVelocity.sqrMagnitude < m_madness * m_madness )
            {
                if ( toCalcRelativeVelocity.sqrMagnitude < 0.0001f )
                {
                    toCalcRelativeVelocity = normal;
                }
                toCalcRelativeVelocity = toCalcRelativeVelocity.normalized * m_madness;
            }

            Vector3 resultVelocity = Vector3.Reflect(toCalcRelativeVelocity, normal );
            resultVelocity *= m_bounciness;

            other.velocity = resultVelocity;
        }

    }

}

/*
 * Pulls the rigidbody toward an anchor with a capped acceleration while freezing its rotation; the
 * anchor is a world position when connectedBody is null, otherwise a point local to that body.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
public class DynamicJoint : MonoBehaviour {

    public Rigidbody connectedBody;

    public Vector3 originAnchor;
    public float force;

    Rigidbody m_rigidbody;
    Quaternion m_originalRotation;

    void OnEnable() { 
        m_rigidbody = GetComponent<Rigidbody>();
        m_originalRotation = transform.rotation;
        m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }

	void FixedUpdate () {
        Vector3 goalPosition = GetGoalPosition();
        Vector3 phases = goalPosition - transform.position;
        // Acceleration grows with the cube of distance and is capped at 10. At 0.5 units with
        // force 25000, 0.5*0.25*25000=3125, which is clamped to 10.
        Vector3 finalForce = Vector3.ClampMagnitude( Vector3.ClampMagnitude(phases, 1.0f) * phases.sqrMagnitude * force, 10.0f );
        m_rigidbody.AddForce( finalForce, ForceMode.Acceleration );
    }

    Vector3 GetGoalPosition() {
        if ( connectedBody == null ) {
            return originAnchor;
        }
        return connectedBody.transform.TransformPoint( originAnchor );
    }

    void OnDrawGizmosSelected() {

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(GetGoalPosition(), 0.1f);
    }
}

}

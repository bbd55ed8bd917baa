/*
 * In one Step, sends every splitter piece along the given rigidbody's current direction of travel,
 * each with its own random jitter, at the given power. A rigidbody at rest normalizes to zero,
 * which leaves only the jitter.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksExplodeVelocityDirAction : Action
    {
	    public ChunksExplodeVelocityDirAction(lemon.MeshSplitter splitter, Rigidbody original,  float veloctiyFactor, float power)
	    {
		    m_splitter = splitter;
		    rigidBody = original;
		    this.power = power;
		    this.veloctiyFactor = veloctiyFactor;
	    }
	
	    protected override ActionStatus Step()
	    {
		    m_splitter.ExplodeDirection(rigidBody.velocity.normalized, power);
		    return ActionStatus.Stopped;
	    }
	
	    private lemon.MeshSplitter m_splitter;
	    public Rigidbody rigidBody;
	    public float power;
	    public float veloctiyFactor;
    }
}

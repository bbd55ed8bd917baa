/*
 * Does its work in a single Step: reads the reference transform's position at that moment and has
 * the splitter launch every piece away from that point with the given power, then returns Stopped.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksExplodeFromReferenceAction : Action
    {
	    public ChunksExplodeFromReferenceAction(lemon.MeshSplitter splitter, Transform reference, float veloctiyFactor, float power)
	    {
		    m_splitter = splitter;
		    this.reference = reference;
		    this.power = power;
		    this.veloctiyFactor = veloctiyFactor;
	    }
	
	    protected override ActionStatus Step()
	    {
		    m_splitter.ExplodeOrigin(reference.position, power);
		    return ActionStatus.Stopped;
	    }
	
	    private lemon.MeshSplitter m_splitter;
	    public Transform reference;
	    public float power;
	    public float veloctiyFactor;
    }
}

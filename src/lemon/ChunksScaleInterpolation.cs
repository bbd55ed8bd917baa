/*
 * Builds one scale tween per splitter piece toward the end scale, each with a random duration and
 * start delay. The tweens run in parallel, and useCurrentValueAsStart is set on each.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksScaleInterpolation : ActionParallelList
    {
        public ChunksScaleInterpolation(lemon.MeshSplitter splitter, Vector3 end, float minDelay, float maxDelay, float minTime, float maxTime, Ease ease)
        {
            for(int i = 0; i < splitter.numPieces; ++i)
            {
                ScaleInterpolation itp = new ScaleInterpolation(splitter.pieces[i].transform, end, Random.Range(minTime,maxTime), ease);
                itp.useCurrentValueAsStart = true;
                float delay = Random.Range(minDelay, maxDelay);
                // With a zero delay, the tween is added directly instead of being wrapped.
                if (delay != 0)
                {
                    Add(new DelayedAction(itp, delay));
                }
                else
                {
                    Add(itp);
                }
            }
        }
    }
}

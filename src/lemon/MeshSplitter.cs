using UnityEngine;

namespace lemon
{
    /// <summary>
    /// Holds the generated triangle pieces of one split object and drives them as a group; every
    /// loop runs over the first m_numPieces entries of pieces and rigidbodies.
    /// </summary>
    public class MeshSplitter : LemonObject
    {
        public Vector3[] originalLocalPositions 
        {
            get 
            {
                return m_originalLocalPosition;
            }
        }
        
        public int numPieces 
        {
            get 
            {
                return m_numPieces;
            }
        }

        /// <summary>
        /// Apply an explosive force to all the pieces from certain origin given in global space
        /// </summary>
        public void ExplodeOrigin(Vector3 origin, float power)
        {
            ExplodeOrigin(origin, power, 0.5f);
        }
        public void ExplodeOrigin(Vector3 origin, float power, float randomRange)
        {
		    for (int i = 0; i < m_numPieces; ++i)
		    {
			    // Pieces fly away from the origin; a piece sitting exactly on the origin gives a
			    // zero vector, which Normalize leaves at zero, so only the random jitter moves it.
			    Vector3 direction = pieces[i].transform.position - origin;
			    direction.Normalize();
			    // Jitter of up to randomRange on each axis is added after normalizing, so with the
			    // default 0.5 the direction length ranges from about 0.13 to 1.87 before power
			    // scales it.
			    direction = direction + new Vector3(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));

			    rigidbodies[i].velocity = direction * power;
			    // Spin is only around Z, and it grows with the square of power. For example,
			    // jitter 0.2, sqrMagnitude 1.5 and power 4 give 0.2 * 1.5 * 16 = 4.8 rad/s.
			    rigidbodies[i].angularVelocity = new Vector3(0, 0, Random.Range(-randomRange, randomRange) * direction.sqrMagnitude * power * power);
		    }
        }

        public void PreExplodeOrigin(Vector3 origin, float power, float randomRange)
        {
            for (int i = 0; i < m_numPieces; ++i)
            {
                // This mirrors ExplodeOrigin with the direction reversed, so pieces move toward
                // the origin instead of away from it.
                Vector3 direction = origin - pieces[i].transform.position;
                direction.Normalize();
                direction = direction + new Vector3(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));

                rigidbodies[i].velocity = direction * power;
                rigidbodies[i].angularVelocity = new Vector3(0, 0, Random.Range(-randomRange, randomRange) * direction.sqrMagnitude * power * power);
            }
        }

        public void ExplodeDirection(Vector3 direction, float power)
        {
            float randomRange = 0.5f;
            for (int i = 0; i < m_numPieces; ++i)
            {
                // Each piece gets its own jitter added to a copy of the shared direction, so
                // the offsets of earlier pieces do not carry over.
                Vector3 pieceDirection = direction + new Vector3(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));

                rigidbodies[i].velocity = pieceDirection * power;
                rigidbodies[i].angularVelocity = new Vector3(0, 0, Random.Range(-randomRange, randomRange) * pieceDirection.sqrMagnitude * power * power);
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 center, float radious)
        {
            for (int i = 0; i < m_numPieces; ++i)
            {
                rigidbodies[i].AddExplosionForce(explosionForce, center, radious);
            }
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            
            // With geometry shaders or a shared material there is no per-piece material to tint;
            // reading .material would also create a separate material instance for each renderer.
            if (!useGeometryShaders && !useSharedMaterial)
            {
                for (int i = 0; i < m_numPieces; ++i)
                {
                    pieces[i].GetComponent<Renderer>().material.color = color;
                }
            }
        }

        public override void SetSharedMaterial(Material material)
        {
            // Pieces only have renderers when geometry shaders are off, so this is skipped
            // otherwise.
            if (!useGeometryShaders)
            {
                useSharedMaterial = true;
                for (int i = 0; i < m_numPieces; ++i)
                {
                    pieces[i].GetComponent<Renderer>().sharedMaterial = material;
                }
            }
        }

        /// <summary>
        /// Bring the triangles back to their places
        /// </summary>
        public void Reconstruct()
        {
            for(int i = 0; i < m_numPieces; ++i)
            {
                pieces[i].transform.localPosition = m_originalLocalPosition[i];
                pieces[i].transform.localRotation = Quaternion.identity;
                pieces[i].transform.localScale = Vector3.one;
                
                // Rigidbodies exist only when the piece was built with BIT_RIGIDBODY; without that
                // check this would index null entries.
                if ((m_componentBits & (int)ComponentBits.BIT_RIGIDBODY) != 0)
                {
                    rigidbodies[i].velocity = Vector3.zero;
                    rigidbodies[i].angularVelocity = Vector3.zero;
                }
            }
        }

        public Action ReconstructAction()
        {
            return m_reconstruct;
        }

        public ReconstructInterpolation GenerateReconstructInterpolation(float time, float minDelay, float maxDelay, Ease ease = Ease.Linear)
        {
            return new ReconstructInterpolation(this, minDelay, maxDelay, time, ease);
        }

        public override void ActivateRenderer(bool active)
        {
            base.ActivateRenderer(active);
            // This expects a Renderer on this object itself; GetComponent returns null when there
            // is none.
            GetComponent<Renderer>().enabled = active;
        }

        public ActionParallelList GenerateScaleInterpolation(Vector3 end, float minDelay, float maxDelay, float minTime, float maxTime, Ease ease = Ease.Linear)
        {
            return new ChunksScaleInterpolation(this, end, minDelay, maxDelay, minTime, maxTime, ease);
        }

		public Action GetExplosionAction(Vector3 origin, float power)
		{
			return new ChunksExplodeOriginAction(this, origin, power);
		}

		#region Variables
        /// <summary>
        /// The game object this mesh splitter was generated from
        /// </summary>
        public GameObject parent;

        /// <summary>
        /// Array of GameObject pieces containing meshfilter, renderer rigidbody and collider
        /// </summary>
        public GameObject[] pieces;

        /// <summary>
        /// Rigidbodies array for get quick access without using GetComponents<>
        /// </summary>
        public Rigidbody[] rigidbodies;

        /// <summary>
        /// Original localPosition of each piece so they can be reconstructed
        /// </summary>
        protected Vector3[] m_originalLocalPosition;

        /// <summary>
        /// How many pieces are in the pieces array
        /// </summary>
        protected int m_numPieces;

        /// <summary>
        /// The action that reconstructs the splitter and its pieces
        /// </summary>
        protected Action m_reconstruct;

        /// <summary>
        /// bitFlags to indicate which components were added when generating the pieces
        /// </summary>
        protected int m_componentBits;

        public bool useGeometryShaders = true;

        public bool useSharedMaterial = true;
		#endregion
	}
}

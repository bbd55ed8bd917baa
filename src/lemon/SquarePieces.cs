/*
 * Builds a flat shape out of Quad pieces. Sorted cut fractions split the unit shape into
 * horizontal row objects, and sub-cut fractions split each row into side-by-side pieces.
 * UpdateLayout sizes and places each piece, using the full width for a square or the circle's
 * chord at the row's center height, and records the transform so Reset can restore it. Colliders
 * and rigid bodies can be added to or removed from every piece, with separate flags for whether
 * they exist and whether they are active. Other methods apply explosion forces and build parallel
 * Action lists, kept in splitTriangles, that split pieces into triangles or shrink them on delayed
 * timers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace lemon
{
    public class SquarePieces : LemonObject
    {
        // Internal classes ==================================================================================
        //======================================================================
        public class RigidBodySettings
        {
            /// <summary>
            /// GenerateRigidBody copies these values into each Rigidbody it creates, so edits reach
            /// only bodies created afterwards. Its isKinematic value is replaced there by the
            /// active flag.
            /// </summary>
            public bool useGravity = true;
            public float mass = 0.1f;
            public float drag = 0.5f;
            public float angularDrag = 0.5f;
            public bool isKinematic = true;

            public RigidbodyConstraints constraints;
        }

        /// <summary>
        /// Per-piece record. UpdateLayout writes originalPosition and originalScale and Reset reads
        /// them back. Only the layered triangle split sets splitter, which lets
        /// AddInternalExplosionForce push that piece's chunks.
        /// </summary>
        private class Piece
        {
            public GameObject pieceObject;
            public TriangleSplitter splitter;
            public Vector3 originalPosition;
            public Vector3 originalScale;
            public Piece(GameObject pieceObject)
            {
                this.pieceObject = pieceObject;
                this.splitter = null;
            }
        }

        //======================================================================
        // Exections
        //======================================================================
        private class PieceExplosionForceAction : Action
        {
            int rowIndex;
            int index;
            SquarePieces squarePieces;
            float force = 4f;
            float radius = 4f;

            public PieceExplosionForceAction(SquarePieces squarePieces, int rowIndex, int index, float force, float radius)
            {
                this.squarePieces = squarePieces;
                this.rowIndex = rowIndex;
                this.index = index;
                this.force = force;
                this.radius = radius;
            }
            /// <summary>
            /// One-shot action: the first step applies the explosion centered on the stored piece
            /// and stops at once. The constructor overwrites the default force and radius.
            /// </summary>
            override protected ActionStatus Step()
            {
                squarePieces.ExplodePiece(rowIndex, index, radius, force);
                return ActionStatus.Stopped;
            }
        }

        //======================================================================
        public enum Shape
        {
            Circle,
            Square
        }

        // Properties ========================================================================================
        private Shape m_shape;
        private List<List<Piece>> m_pieces; //first dimension rows, second dimension pieces
        private List<float> m_cuts;
        private List<List<float>> m_subCuts;
        private List<GameObject> m_rows;
        /// <summary>
        /// Total pieces across all rows. Each GenerateRectangle adds one, and nothing here lowers
        /// the count.
        /// </summary>
        private int m_numPieces;
        //.......................................................

        public RigidBodySettings rigidBodySettings;

        /// <summary>
        /// m_hasRigidBodies and m_hasColliders say whether the components exist on the pieces.
        /// m_rigidsBodyActive and m_collidersActive say whether they simulate or collide, and are
        /// kept even while the components are absent, so components created later start in that
        /// state.
        /// </summary>
        private bool m_hasRigidBodies;
        private bool m_rigidsBodyActive;

        private bool m_hasColliders;
        private bool m_collidersActive;

        /// <summary>
        /// Created once in Init, so ReconstructAction hands out the same DelegateAction every time.
        /// </summary>
        private Action m_reconstruct;

        //generation to dissapear stuff
        private List<TriangleSplitter> m_trianglesSplitter;
        private ActionParallelList m_splitTriangles;

        // Getter & Setters ==================================================================================
        public int numPieces
        {
            get { return m_numPieces; }
        }
        public int numRows
        {
            get { return m_rows.Count; }
        }
        public bool hasRigidBodies
        {
            set { SetRigidBodies(value); }
            get { return m_hasRigidBodies; }
        }
        public bool hasColliders
        {
            set { SetColliders(value); }
            get { return m_hasColliders; }
        }
        public List<TriangleSplitter> trianglesSplitter
        {
            get { return m_trianglesSplitter; }
        }
        public ActionParallelList splitTriangles
        {
            get { return m_splitTriangles; }
        }

        // Public Methods ====================================================================================

        public static SquarePieces GenerateGameObject(Shape shape, List<float> mainCuts)
        {
            //create auxiliar gameobject and remove collider (there is a collider added automatically)
            GameObject auxGameObject = new GameObject();
            Destroy(auxGameObject.GetComponent<Collider>());

            //create squarePieces gameObject
            SquarePieces square = auxGameObject.AddComponent<SquarePieces>();
            square.Init(shape, mainCuts);

            return square;
        }

        public virtual void Init(Shape shape, List<float> mainCuts)
        {
            // There is one more row than there are cuts, so cuts 0.7 and 0.3 give three rows.
            // m_cuts holds the caller's list itself, so the Sort below reorders that list in
            // place, and the range check reads the already sorted values.
            int numRows = mainCuts.Count + 1;

            m_shape = shape;
            m_cuts = mainCuts;
            m_subCuts = new List<List<float>>(numRows);
            m_pieces = new List<List<Piece>>(numRows);
            m_rows = new List<GameObject>(numRows);

            m_cuts.Sort();
            for (int i = 0; i < numRows; ++i)
            {
                DebugTools.AssertWarning(i >= mainCuts.Count || (mainCuts[i] > 0f && mainCuts[i] < 1f), "Alpha for cut should be between (0,1)");

                GameObject newRow = new GameObject("row " + i);
                newRow.transform.parent = transform;
                m_rows.Add(newRow);

                //add no cuts for each row
                m_subCuts.Add(new List<float>());
                m_pieces.Add(new List<Piece>());

                // Each row starts with one piece spanning its full width.
                GenerateRectangle(i);
                UpdateLayout(i);
            }

            // Set after the rows exist; no rigid bodies are generated during Init because
            // m_hasRigidBodies is still false.
            rigidBodySettings = new RigidBodySettings();

            m_reconstruct = new DelegateAction(Reconstruct);
        }

        public int GetNumPieces(int rowIndex)
        {
            return m_pieces[rowIndex].Count;
        }

        public GameObject GetPiece(int rowIndex, int pieceIndex)
        {
            return m_pieces[rowIndex][pieceIndex].pieceObject.gameObject;
        }

        public Vector3 GetOriginalPosition(int rowIndex, int pieceIndex)
        {

            return m_pieces[rowIndex][pieceIndex].originalPosition;
        }


        public void AddSubCut(int rowIndex, float alpha)
        {
            AddSubCut(rowIndex, alpha, true);
        }

        public void AddSubCut(int rowIndex, float alpha, bool updateLayout)
        {
            DebugTools.AssertWarning(alpha > 0f && alpha < 1f, "Alpha for cut should be between (0,1)");

            // Every sub-cut adds one more piece, so a row always has one more piece than sub-cuts,
            // which UpdateLayout relies on. Pieces are appended in creation order while the sorted
            // cuts decide the positions, so UpdateLayout assigns the k-th piece to the k-th slot.
            // Pass false to add several cuts and lay out once.
            m_subCuts[rowIndex].Add(alpha);
            m_subCuts[rowIndex].Sort();

            GenerateRectangle(rowIndex);

            if (updateLayout)
                UpdateLayout(rowIndex);
        }

        private void GenerateRectangle(int rowIndex)
        {
            GameObject newRectangle = GameObject.CreatePrimitive(PrimitiveType.Quad);
            Destroy(newRectangle.GetComponent<Collider>());

            // The name uses the row's piece count before the add, so it matches the new piece's
            // index. The new piece copies the current color and renderer state. It gets a collider
            // or rigid body only if those are currently switched on, so it matches its siblings.
            newRectangle.name = "rectangle " + m_pieces[rowIndex].Count;
            newRectangle.transform.parent = m_rows[rowIndex].transform;
            newRectangle.transform.ResetLocal();
            newRectangle.GetComponent<Renderer>().material = ShaderUtils.diffuseMaterial;
            newRectangle.GetComponent<Renderer>().material.color = color; ;
            newRectangle.GetComponent<Renderer>().enabled = activateRenderers;

            if (m_hasColliders)
                GenerateBoxCollider(newRectangle);
            if (m_hasRigidBodies)
                GenerateRigidBody(newRectangle);

            m_pieces[rowIndex].Add(new Piece(newRectangle));
            m_numPieces++;
        }

        public void UpdateLayout(int rowIndex)
        {
            // Row bounds come from the sorted cuts. Row 0 spans 0 to cuts[0] and the last row
            // spans cuts[last] to 1; with no cuts, the single row spans 0 to 1.
            float bottom = 0;
            float top = 1;
            if (m_cuts.Count > 0)
            {
                if (rowIndex > 0)
                    bottom = m_cuts[rowIndex - 1];
                if (rowIndex < m_cuts.Count)
                    top = m_cuts[rowIndex];
            }

            float height = top - bottom;
            // Converts the band center to local space centered on zero. With cuts 0.3 and 0.7, row
            // 0 has y = -0.5 + 0.15 = -0.35 and row 1 has y = 0.
            float y = (bottom - 0.5f + (top - bottom) * 0.5f);


            //first compute min and max squre width
            float minX = -0.5f;
            float maxX = 0.5f;

            switch (m_shape)
            {
                case Shape.Square:
                    minX = -0.5f;
                    maxX = 0.5f;
                    break;
                // Width is the chord of a circle of diameter 1 at the row's center height. For y =
                // -0.35: x2 = -0.7, x = sqrt(1 - 0.49) ≈ 0.714, so the row spans about -0.357 to
                // 0.357.
                case Shape.Circle:
                    float x2 = y * 2f;
                    float x = Mathf.Sqrt(1f - (x2 * x2));

                    maxX = Mathf.Abs(x) * 0.5f;
                    minX = -maxX;
                    break;
            }

            float width = maxX - minX;
            // Margin left on each side by a narrower row, about 0.143 in that example; pieces are
            // offset by it so the row stays centered.
            float halfEmptyWidth = (1f - width) * 0.5f;

            m_rows[rowIndex].transform.localPosition = Vector3.up * y;

            //update cuts
            if (m_pieces[rowIndex].Count > 1)
            {
                // Pieces tile the row from left to right between successive sub-cuts. With one
                // sub-cut at 0.5 and width 0.714, piece 0 gets width 0.357 at x ≈ -0.179, and
                // piece 1 gets the same width at x ≈ 0.179.
                float start = 0f;
                for (int k = 0; k < m_subCuts[rowIndex].Count + 1; ++k)
                {
                    GameObject helpingRectangle = m_pieces[rowIndex][k].pieceObject;

                    float end = (k == m_subCuts[rowIndex].Count) ? 1f : m_subCuts[rowIndex][k];
                    float newWidth = (end - start) * width;

                    helpingRectangle.transform.localScale = new Vector3(newWidth, height, 1f);
                    helpingRectangle.transform.localPosition = new Vector3(halfEmptyWidth + start * width + newWidth * 0.5f - 0.5f, 0f, 0f);

                    // The transform just set becomes the rest pose that Reset restores.
                    m_pieces[rowIndex][k].originalPosition = helpingRectangle.transform.localPosition;
                    m_pieces[rowIndex][k].originalScale = helpingRectangle.transform.localScale;

                    // The next piece starts at this sub-cut. Min clamps the index on the last
                    // pass, whose value is not used afterwards.
                    start = m_subCuts[rowIndex][Mathf.Min(k, m_subCuts[rowIndex].Count - 1)];
                }
            }
            else //or circle or square if there are no cuts... only one rectangle
            {
                GameObject helpingRectangle = m_pieces[rowIndex][0].pieceObject;
                helpingRectangle.transform.localScale = new Vector3(width, height, 1f);
                helpingRectangle.transform.localPosition = new Vector3(0f, 0f, 0f);

                m_pieces[rowIndex][0].originalPosition = helpingRectangle.transform.localPosition;
                m_pieces[rowIndex][0].originalScale = helpingRectangle.transform.localScale;
            }
        }

        public void Reset()
        {
            // Only transforms are restored; rigid bodies, colliders, renderers and any splitter
            // chunks are left as they are.
            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    m_pieces[i][j].pieceObject.transform.localPosition = m_pieces[i][j].originalPosition;
                    m_pieces[i][j].pieceObject.transform.localScale = m_pieces[i][j].originalScale;
                    //remove any rotation and torque applied
                    m_pieces[i][j].pieceObject.transform.localRotation = Quaternion.identity;
                }
            }
        }

        public void ActivateRigidbodies(bool active)
        {
            // The flag is stored even without rigid bodies, so GenerateRigidBody can create later
            // bodies in the matching state. An active body is a non-kinematic one.
            m_rigidsBodyActive = active;
            if (m_hasRigidBodies)
            {
                for (int i = 0; i < numRows; ++i)
                {
                    for (int j = 0; j < m_pieces[i].Count; ++j)
                    {
                        m_pieces[i][j].pieceObject.GetComponent<Rigidbody>().isKinematic = !active;
                    }
                }
            }
        }

        public void ActivateColliders(bool active)
        {
            // Stored even without colliders, so GenerateBoxCollider enables new colliders to
            // match.
            m_collidersActive = active;
            if (m_hasColliders)
            {
                for (int i = 0; i < numRows; ++i)
                {
                    for (int j = 0; j < m_pieces[i].Count; ++j)
                    {
                        m_pieces[i][j].pieceObject.GetComponent<Collider>().enabled = active;
                    }
                }
            }
        }

        public void AddExplosionForce(Vector3 origin, float radious, float force)
        {
            // Reads each piece's Rigidbody, so it expects hasRigidBodies to be true.
            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    m_pieces[i][j].pieceObject.GetComponent<Rigidbody>().AddExplosionForce(force, origin, radious);
                }
            }
        }

        public void AddInternalExplosionForce(Vector3 origin, float radious, float force)
        {
            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    // Visible pieces get 30 percent of the force, e.g. 60 for 200. Hidden pieces
                    // with a splitter pass the full force to it, and hidden pieces without one get
                    // nothing.
                    Piece p = m_pieces[i][j];
                    if (p.pieceObject.GetComponent<Renderer>().enabled)
                        p.pieceObject.GetComponent<Rigidbody>().AddExplosionForce(force * 0.3f, origin, radious);
                    else if (p.splitter != null)
                        p.splitter.AddExplosionForce(force, origin, radious);
                }
            }
        }

        private void ExplodePiece(int ring, int index, float radious, float force)
        {
            // Uses the piece's world position as the blast center, so pieces in every row are
            // pushed outward from it.
            AddInternalExplosionForce(m_pieces[ring][index].pieceObject.transform.position, radious, force);
        }


        private void SetColliders(bool value)
        {
            // Acts only when the value changes, so repeated calls don't stack colliders. Unity's
            // Destroy removes them after the current frame's update.
            if (m_hasColliders != value)
            {
                m_hasColliders = value;
                if (m_hasColliders)
                {
                    for (int i = 0; i < numRows; ++i)
                    {
                        for (int j = 0; j < m_pieces[i].Count; ++j)
                        {
                            GenerateBoxCollider(m_pieces[i][j].pieceObject);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < numRows; ++i)
                    {
                        for (int j = 0; j < m_pieces[i].Count; ++j)
                        {
                            Destroy(m_pieces[i][j].pieceObject.GetComponent<BoxCollider>());
                        }
                    }
                }
            }
        }

        private void GenerateBoxCollider(GameObject target)
        {
            BoxCollider boxCollider = target.AddComponent<BoxCollider>();
            // A unit box in the piece's local space, which the piece's scale stretches to the
            // rectangle. It stays disabled until ActivateColliders(true) unless colliders were
            // already activated.
            boxCollider.size = Vector3.one;
            boxCollider.enabled = m_collidersActive;
        }


        public void SetRigidBodies(bool value)
        {
            // Same pattern as SetColliders: only a change of value adds or removes a Rigidbody on
            // every piece.
            if (m_hasRigidBodies != value)
            {
                m_hasRigidBodies = value;
                if (m_hasRigidBodies)
                {
                    for (int i = 0; i < numRows; ++i)
                    {
                        for (int j = 0; j < m_pieces[i].Count; ++j)
                        {
                            GenerateRigidBody(m_pieces[i][j].pieceObject);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < numRows; ++i)
                    {
                        for (int j = 0; j < m_pieces[i].Count; ++j)
                        {
                            Destroy(m_pieces[i][j].pieceObject.GetComponent<Rigidbody>());
                        }
                    }
                }
            }
        }

        private void GenerateRigidBody(GameObject target)
        {
            Rigidbody component = target.AddComponent<Rigidbody>();
            component.useGravity = rigidBodySettings.useGravity;
            component.mass = rigidBodySettings.mass;
            component.drag = rigidBodySettings.drag;
            component.angularDrag = rigidBodySettings.angularDrag;
            component.isKinematic = rigidBodySettings.isKinematic;
            component.constraints = rigidBodySettings.constraints;

            // Overrides the settings' kinematic flag. Since m_rigidsBodyActive starts false, new
            // bodies stay kinematic until ActivateRigidbodies(true).
            component.isKinematic = !m_rigidsBodyActive;
        }

        private void SetLayer()
        {
        }

        //reconstruct...
        public void Reconstruct()
        {
            Reset();
        }

        public Action ReconstructAction()
        {
            return m_reconstruct;
        }

        public ReconstructInterpolation GenerateReconstructInterpolation(float time, float minDelay, float maxDelay, lemon.Ease ease)
        {
            // Passes the delays before the duration, an order different from this method's
            // parameters.
            return new ReconstructInterpolation(this, minDelay, maxDelay, time, ease);
        }

        public ActionParallelList GenerateStopRigidbodyAction()
        {
            // One StopRigidbodyAction per piece, run in parallel; every piece needs a Rigidbody
            // here.
            ActionParallelList list = new ActionParallelList();
            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    list.Add(new StopRigidbodyAction(m_pieces[i][j].pieceObject.GetComponent<Rigidbody>()));
                }
            }
            return list;
        }

        public override void ActivateRenderer(bool active)
        {
            base.ActivateRenderer(active);
            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    m_pieces[i][j].pieceObject.GetComponent<Renderer>().enabled = active;
                }
            }
        }

        public void SetLayerName(string name)
        {
            // The root's layer is set first and then copied to every piece, so all pieces share
            // it; the row objects keep their own layer.
            gameObject.layer = LayerMask.NameToLayer(name);
            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    m_pieces[i][j].pieceObject.layer = gameObject.layer;
                }
            }
        }

        public void GeneratePiecesTriangleSpliters(int tesselationLevel)
        {
            GeneratePiecesTriangleSpliters(tesselationLevel, 0f);
        }

        public void GeneratePiecesTriangleSpliters(int tesselationLevel, float maxDelay)
        {
            // Replaces both lists on each call. The resulting splitTriangles is only built here
            // and does nothing until a caller runs it.
            m_trianglesSplitter = new List<TriangleSplitter>();

            m_splitTriangles = new ActionParallelList();

            for (int i = 0; i < numRows; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    GameObject splitTarget = m_pieces[i][j].pieceObject.gameObject;
                    TriangleSplitter splitter = splitTarget.AddComponent<TriangleSplitter>();
                    // The splitter's chunk parent is moved under the piece, so the chunks follow
                    // the piece's transform.
                    splitter.Init(splitTarget, tesselationLevel, 2);

                    splitter.parent.transform.parent = splitTarget.transform;

                    ChunksExplodeOriginAction explodeAction = new ChunksExplodeOriginAction(splitter, Vector3.zero, 10f);

                    splitter.parent.name = "baam " + i + " " + j;

                    // For each piece, the chunks are shown, shrunk and pushed out from the origin
                    // with force 10, all in parallel; the chunks are hidden again once that group
                    // ends.
                    ActionParallelList innerAction = new ActionParallelList();
                    innerAction.Add(new ActivateGameObject(splitter.parent, true));
                    innerAction.Add(splitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0f, 0f, 0.5f, 0.6f, Ease.InCubic));
                    innerAction.Add(explodeAction);

                    ActionList secuenceAction = new ActionList();
                    secuenceAction.Add(innerAction);
                    secuenceAction.Add(new ActivateGameObject(splitter.parent, false));

                    // Chunks stay hidden until the action shows them.
                    splitter.parent.SetActive(false);


                    // With no delay, the piece's renderer stays on. With a delay, each piece gets
                    // a random start time in [0, maxDelay]; the same time deactivates the piece's
                    // components, and its renderer is hidden at once.
                    if (maxDelay == 0)
                        m_splitTriangles.Add(secuenceAction);
                    else
                    {
                        float startDelay = UnityEngine.Random.Range(0f, maxDelay);
                        m_splitTriangles.Add(new DelayedAction(secuenceAction, startDelay));
                        m_splitTriangles.Add(new DelayedAction(new ActivateComponents(splitTarget, false, 1, false), startDelay));
                        m_pieces[i][j].pieceObject.GetComponent<Renderer>().enabled = false;
                    }

                    m_trianglesSplitter.Add(splitter);
                }
            }
        }
        public void GeneratePiecesTriangleSplitersLayered(int tesselationLevel, float totalTime, float waitBeforeLast, Action explodeAddAction)
        {
            m_trianglesSplitter = new List<TriangleSplitter>();
            m_splitTriangles = new ActionParallelList();

            float increment = 1f / numRows;

            for (int i = 0; i < numRows; ++i)
            {
                // Each row gets a window computed from from and to. With 4 rows, row 3 uses from 0
                // and to 0.25, and row 0 uses from 0.75 and to 1. The window is OutQuad of those
                // values times totalTime, shortened at its end by a tenth of its span.
                float from = 1f - (float)(i + 1) / (float)(numRows);
                float to = 1f - (float)(i + 1) / (float)(numRows) + increment;

                float min = Easings.OutQuad(from) * totalTime;
                float max = Easings.OutQuad(to) * totalTime;
                float delta = max - min;
                max -= delta * 0.1f;

                float explodeScale = 0.1f;
                float explodeforce = 0.01f + from * 0.01f;
                explodeforce = 0.4f;
                float radious = 0.3f + from * 0.3f;
                radious = 0.4f;

                // Row 0, the bottom row, is shifted by an extra waitBeforeLast, and its chunks use
                // a smaller explode scale.
                if (i == 0)
                {
                    min += waitBeforeLast;
                    max += waitBeforeLast;
                    explodeScale = 0.01f;
                    radious = 10f;
                }
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    GameObject splitTarget = m_pieces[i][j].pieceObject.gameObject;
                    TriangleSplitter splitter = splitTarget.AddComponent<TriangleSplitter>();
                    splitter.Init(splitTarget, tesselationLevel, 2);

                    splitter.parent.transform.parent = splitTarget.transform;

                    // Every piece's chunks are pushed away relative to the first piece of row 0.
                    ChunksExplodeFromReferenceAction explodeAction = new ChunksExplodeFromReferenceAction(splitter, m_pieces[0][0].pieceObject.transform, explodeScale, 3f);

                    splitter.parent.name = "baam " + i + " " + j;

                    ActionParallelList innerAction = new ActionParallelList();
                    innerAction.Add(new ActivateGameObject(splitter.parent, true));
                    innerAction.Add(splitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0f, 0f, 1.2f, 1.2f, Ease.InCubic));
                    innerAction.Add(explodeAction);

                    ActionList secuenceAction = new ActionList();
                    secuenceAction.Add(innerAction);
                    secuenceAction.Add(new ActivateGameObject(splitter.parent, false));

                    splitter.parent.SetActive(false);

                    // Each piece starts at a random time inside its row's window. Its chunks, the
                    // deactivation of the piece's components and a clone of explodeAddAction all
                    // start together, so the template action is never shared.
                    float startDelay = UnityEngine.Random.Range(min, max);
                    ActionParallelList splitCompletAction = new ActionParallelList();
                    splitCompletAction.Add(secuenceAction);
                    splitCompletAction.Add(new ActivateComponents(splitTarget, false, 1, false));
                    if (explodeAddAction != null)
                        splitCompletAction.Add(explodeAddAction.Clone());

                    m_splitTriangles.Add(new DelayedAction(splitCompletAction, startDelay));
                    // For row 0 the follow-up blast uses force 200 over radius 20; other rows use
                    // 0.4 and 0.4. It fires 0.01 after the piece's split starts and reaches every
                    // piece through AddInternalExplosionForce.
                    if (i == 0)
                    {
                        radious = 20f;
                        explodeforce = 200f;
                    }
                    m_splitTriangles.Add(new DelayedAction(new PieceExplosionForceAction(this, i, j, explodeforce, radious), startDelay + 0.01f));

                    // Kept on the piece so AddInternalExplosionForce forwards blasts to these
                    // chunks.
                    m_pieces[i][j].splitter = splitter;
                    m_trianglesSplitter.Add(splitter);
                }
            }
        }

        public void GeneratePiecesTriangleSplitersRandomExplosions(int tesselationLevel, float totalTime, float waitBeforeLast, Action explodeAddAction)
        {
            m_trianglesSplitter = new List<TriangleSplitter>();
            m_splitTriangles = new ActionParallelList();

            //edge rows
            int layers = Mathf.Max(1, (numRows / 2 + numRows % 2));
            float increment = 1f / layers;

            for (int i = 0; i < layers; ++i)
            {
                // from and to rise with the layer index, and the last layer's to goes past 1. As
                // in the layered variant, the window is shortened by a tenth of its span, and
                // layer 0 is shifted by waitBeforeLast.
                float from = (float)(i + 1) / (float)(layers);
                float to = (float)(i + 1) / (float)(layers) + increment;

                float min = Easings.OutQuad(from) * totalTime;
                float max = Easings.OutQuad(to) * totalTime;
                float delta = max - min;
                max -= delta * 0.1f;

                if (i == 0)
                {
                    min += waitBeforeLast;
                    max += waitBeforeLast;
                }

                for (int q = 0; q < 2; ++q)
                {
                    int upperRow = i;
                    int lowerRow = numRows - i - 1;

                    int rowIndex = (q == 0) ? upperRow : lowerRow;
                    bool diff = (upperRow == lowerRow);
                    // When both rows are the same middle row, setting q to 2 ends the pair loop
                    // after this pass, so that row is scheduled once.
                    if (diff)
                        q = 2;//diff -> just loop once
                    for (int j = 0; j < m_pieces[rowIndex].Count; ++j)
                    {
                        GameObject splitTarget = m_pieces[rowIndex][j].pieceObject.gameObject;
                        {
                            float startDelay = UnityEngine.Random.Range(min, max);

                            ActionParallelList innerAction = new ActionParallelList();
                            // No triangle splitters are made here. The piece itself shrinks to
                            // 0.001 of unit scale alongside a fresh clone of explodeAddAction, so
                            // trianglesSplitter stays empty.
                            innerAction.Add(new ScaleInterpolation(splitTarget.transform, Vector3.one * 0.001f, 1.2f, Ease.InCubic));

                            if (explodeAddAction != null)
                                innerAction.Add(explodeAddAction.Clone());

                            m_splitTriangles.AddWithDelay(innerAction, startDelay + 0.01f);
                        }
                    }
                }
            }
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);

            // Every piece's own material gets the color as well, on top of the base class
            // handling.
            for (int i = 0; i < m_rows.Count; ++i)
            {
                for (int j = 0; j < m_pieces[i].Count; ++j)
                {
                    m_pieces[i][j].pieceObject.GetComponent<Renderer>().material.color = color;
                }
            }
        }
    }
}

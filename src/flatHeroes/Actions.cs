/*
 * Holds game-specific actions on the lemon framework. One interpolates a PlayerMovement's
 * stickyOffset y, two conditional actions branch on PlayerStats, and SquareGeneration rebuilds a
 * player from a grid of plane pieces. SquareGeneration refills itself in every OnStart. If
 * pieces[0] is inactive and forceReconstruction is off, it only moves the player back from its
 * last death position. Otherwise it animates each piece into its grid cell. OnFinish re-enables
 * the player's renderers except those registered through AddRendererToAvoidActivate, then hides
 * all pieces, so the next run takes the move-only path unless pieces[0] is active again or
 * forceReconstruction is set.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;
using lemon.graphic;

namespace flatHeroes
{
    /// <summary>
    /// Writes the interpolated value into stickyOffset.y on every step and keeps x and z as they
    /// are.
    /// </summary>
    public class PlayerStickyOffsetYInterpolation : FloatInterpolation
    {
        public PlayerMovement target;
        public bool useCurrentValueAsStart;

        public PlayerStickyOffsetYInterpolation(PlayerMovement target, float start, float end, float time, Ease style)
            : base(start, end, time, style)
        {
            this.useCurrentValueAsStart = false;
            this.target = target;
        }

        /// <summary>
        /// useCurrentValueAsStart makes OnStart read the starting y from the target when the action
        /// begins, so the animation continues from wherever the offset is at that moment.
        /// </summary>
        public PlayerStickyOffsetYInterpolation(PlayerMovement target, float end, float time, Ease style)
            : base(0, end, time, style)
        {
            this.useCurrentValueAsStart = true;
            this.target = target;
        }

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                m_start = target.stickyOffset.y;
            }
        }

        /// <summary>
        /// Writes the exact end value so the final offset does not depend on the last step's val.
        /// </summary>
        protected override void OnFinish()
        {
            base.OnFinish();
            target.stickyOffset = new Vector3(target.stickyOffset.x, end, target.stickyOffset.z);
        }

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            target.stickyOffset = new Vector3(target.stickyOffset.x, val, target.stickyOffset.z);

            return result;
        }

        /// <summary>
        /// The inverse swaps start and end and uses the opposite ease. It is built with the
        /// explicit-start constructor, so it runs from the m_start this instance last held.
        /// </summary>
        public override Action GenerateInverse()
        {
            Ease inverseEase = Easings.GetOpposite(this.m_ease);
            PlayerStickyOffsetYInterpolation result = new PlayerStickyOffsetYInterpolation(this.target, this.m_end, this.m_start, this.GetTime(), inverseEase);
            result.CopyAttributes(this);

            return result;
        }
    }

    public class DoesPlayerHasPowConditionalAction : ConditionalAction
    {
        public PlayerStats target;

        public DoesPlayerHasPowConditionalAction(PlayerStats target, Action actionA, Action actionB) : base(actionA, actionB)
        {
            this.target = target;
        }

        /// <summary>
        /// The result picks between the two actions given to the ConditionalAction base.
        /// </summary>
        protected override bool ConditionCheck()
        {
            return target.DoesItHavePow();
        }
    }

    public class IsPlayerAliveConditionalAction : ConditionalAction
    {
        public PlayerStats target;

        /// <summary>
        /// actionB defaults to null, so only one branch may be supplied.
        /// </summary>
        public IsPlayerAliveConditionalAction(PlayerStats target, Action actionA, Action actionB = null) : base(actionA, actionB)
        {
            this.target = target;
        }

        protected override bool ConditionCheck()
        {
            return target.IsAlive();
        }
    }

    /// <summary>
    /// A parallel list that either slides the player back into place or reassembles it from
    /// (numSlides+1)² plane pieces. Example: numSlides 3 gives 16 pieces in a 4×4 grid.
    /// </summary>
    public class SquareGeneration : ActionParallelList
    {
        private GameObject m_planePrefab;
        private GameObject m_gameObject;
        private int m_numSlides;
        private GameObject[] m_pieces;
        private int m_numPieces;
        private float m_animationTime;
        private float m_randomFactor;
        private Color m_color;

        private List<Renderer> m_avoidToActivate;
        public bool goToGameObjectPosition = true;
        public bool avoidZArc = false;
        public bool forceReconstruction = false;
        public bool swapCorners;

        /// <summary>
        /// Records which path the last OnStart took; OnFinish clears it.
        /// </summary>
        public bool recosntructing;

        /// <summary>
        /// One instance reused across runs through Set, added to the list only on the move-only
        /// path.
        /// </summary>
        private PositionInterpolation m_movePlayer;
        /// <summary>
        /// Both pools are sized to the piece count, one position and one rotation interpolation per
        /// piece per run.
        /// </summary>
        private RoundListPositionInterpolationPool m_positionInterpolationPool;
        private RoundListRotationInterpolationPool m_rotationInterpolationPool;

        public SquareGeneration(GameObject gameObject, Color color, int numSlides, float time, float randomFactor)
        {
            this.m_planePrefab = Resources.Load("simplePlane", typeof(GameObject)) as GameObject;
            this.m_gameObject = gameObject;
            this.m_numPieces = (numSlides + 1) * (numSlides + 1);
            this.m_numSlides = numSlides;

            this.m_avoidToActivate = new List<Renderer>();

            this.Set(gameObject.transform.localScale, color, gameObject.transform.position, time, randomFactor);

            m_movePlayer = new PositionInterpolation(null, Vector3.zero, Vector3.zero, 0f, Ease.Linear);
            m_positionInterpolationPool = new RoundListPositionInterpolationPool(m_numPieces);
            m_rotationInterpolationPool = new RoundListRotationInterpolationPool(m_numPieces);
        }

        /// <summary>
        /// The supplied array must hold at least (numSlides+1)² pieces, since Set keeps it and
        /// OnStart indexes it up to m_numPieces.
        /// </summary>
        public SquareGeneration(GameObject gameObject, GameObject[] pieces, Color color, int numSlides, float time, float randomFactor)
        {
            this.m_planePrefab = Resources.Load("simplePlane", typeof(GameObject)) as GameObject;
            this.m_gameObject = gameObject;
            this.m_pieces = pieces;
            this.m_numPieces = (numSlides + 1) * (numSlides + 1);
            this.m_numSlides = numSlides;

            this.m_avoidToActivate = new List<Renderer>();

            this.Set(gameObject.transform.localScale, color, gameObject.transform.position, time, randomFactor);

            m_movePlayer = new PositionInterpolation(null, Vector3.zero, Vector3.zero, 0f, Ease.Linear);
            m_positionInterpolationPool = new RoundListPositionInterpolationPool(m_numPieces);
            m_rotationInterpolationPool = new RoundListRotationInterpolationPool(m_numPieces);
        }

        /// <summary>
        /// Pieces are created from the loaded prefab only when none exist yet, and start hidden.
        /// </summary>
        public void Set(Vector3 size, Color color, Vector3 position, float time, float randomFactor)
        {
            this.m_animationTime = time;
            this.m_randomFactor = randomFactor;
            this.m_color = color;

            if (this.m_pieces == null)
            {
                this.m_pieces = new GameObject[this.m_numPieces];
                for (int i = 0; i < this.m_numPieces; ++i)
                {
                    this.m_pieces[i] = GameObject.Instantiate(this.m_planePrefab) as GameObject;
                    this.m_pieces[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// pieces[0] alone stands for the whole set's active state.
        /// </summary>
        public bool Reconstructing()
        {
            return m_pieces[0].gameObject.activeSelf || forceReconstruction;
        }

        protected override void OnStart()
        {
            // Removes the previous run's children before this run adds new ones.
            this.Clear();

            Vector3 size = m_gameObject.transform.localScale;
            Vector3 localPosition = Vector3.zero;
            if (goToGameObjectPosition)
            {
                localPosition = m_gameObject.transform.localPosition;
            }

            PlayerStats ps = m_gameObject.GetComponent(typeof(PlayerStats)) as PlayerStats;
            if (ps != null)
            {
                m_color = ps.GetColor();
            }

            recosntructing = Reconstructing();
            // Move-only path: the player is put in Player mode, placed at its last death position
            // and moved over 0.3 to its own position. Without PlayerStats it starts from its
            // current position. When goToGameObjectPosition is off, the end is zero.
            if (recosntructing == false)
            {
                Vector3 positionStart = m_gameObject.transform.position;
                Vector3 positionEnd = Vector3.zero;
                if (goToGameObjectPosition)
                {
                    positionEnd = m_gameObject.transform.position;
                }

                if (ps != null)
                {
                    ps.c_twoSidedMeshControl.SetFrontColor(m_color);
                    ps.SetMode(PlayerStats.Mode.Player);

                    positionStart = ps.lastDiePosition;
                    ps.transform.position = positionStart;
                }

                m_movePlayer.Set(m_gameObject.transform, positionStart, positionEnd, 0.3f, Ease.InCubic);
                m_movePlayer.useLocalValues = true;
                m_movePlayer.useLocalValues = false;
                this.Add(m_movePlayer);
            }
            else
            {
                if (ps != null)
                {
                    if (TestSettings.Get().trailerStage || ps.playerManager == PlayerManager.main)
                    {
                        SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.PlayerReconstruct, m_gameObject);
                    }
                }

                // Cells split the object's scale evenly. Example: scale 1 and numSlides 3 give
                // 0.25 pieces, the first centre 0.375 left of and below the local position. i=5
                // gives column 1 and row 1, 0.125 left of and below that position.
                Vector3 pieceSize = new Vector3(size.x / (this.m_numSlides + 1), size.y / (this.m_numSlides + 1), size.z);
                Vector3 origin = new Vector3(localPosition.x - size.x * 0.5f + pieceSize.x * 0.5f, localPosition.y - size.y * 0.5f + pieceSize.y * 0.5f, localPosition.z);

                for (int i = 0; i < m_numPieces; ++i)
                {
                    int tx = i % (m_numSlides + 1);
                    int ty = i / (m_numSlides + 1);

                    // In rows 0 and 3, columns 0 and 3 trade places, so those corner pieces land
                    // in the opposite corner of their row.
                    if (swapCorners)
                    {
                        if (tx == 0 || tx == 3)
                        {
                            if (ty == 0 || ty == 3)
                            {
                                if (tx == 0)
                                {
                                    tx = 3;
                                }
                                else
                                {
                                    tx = 0;
                                }
                            }
                        }
                    }

                    m_pieces[i].transform.localScale = pieceSize;
                    // Each piece's time is shortened by a random share. Example: time 1 and factor
                    // 0.3 give 0.7 to 1.
                    float time = m_animationTime - UnityEngine.Random.Range(0f, m_animationTime * m_randomFactor);

                    Vector3 pos = origin + new Vector3(tx * pieceSize.x, ty * pieceSize.y, 0);

                    // Pieces start from wherever they currently are.
                    PositionInterpolation pi = m_positionInterpolationPool.GetInstance(m_pieces[i].transform, pos, time, Ease.InOutQuad);
                    pi.useCurrentValueAsStart = true;
                    this.Add(pi);
                    // Two z interpolations share the transform. One goes toward z 2 over the whole
                    // time; the other, delayed by half the time, goes back to the cell's z over
                    // the second half.
                    if (!avoidZArc)
                    {
                        PositionZInterpolation piz = new PositionZInterpolation(m_pieces[i].transform, 2f, time, Ease.InQuad);
                        this.Add(piz);

                        PositionZInterpolation pi2 = new PositionZInterpolation(m_pieces[i].transform, pos.z, time * 0.5f, Ease.OutQuad);
                        pi2.SetDelay(time * 0.5f);
                        this.Add(pi2);
                    }

                    PlayerChunk rp = m_pieces[i].GetComponent<PlayerChunk>();
                    if (rp == null)
                    {
                        Debug.Log("playerChunk == null");
                        Debug.Break();
                    }
                    else
                    {
                        // Roundness finishes slightly before the piece lands: 94 percent of its
                        // time, e.g. 0.8 gives 0.752.
                        rp.roundessAnimationTime = time * 0.94f;
                        this.Add(rp.roundessInterpolation);
                    }

                    // Example: a y angle of 10 gives an end rotation of 180, and 170 gives 0.
                    float endRotation = 0;
                    if (Mathf.Abs(180 - m_pieces[i].transform.rotation.eulerAngles.y) >
                        Mathf.Abs(m_pieces[i].transform.rotation.eulerAngles.y))
                    {
                        endRotation = 180f;
                    }

                    RotationInterpolation ri2 = m_rotationInterpolationPool.GetInstance(m_pieces[i].transform, new Vector3(0, endRotation, 0), time, Ease.Linear);
                    this.Add(ri2);

                    // The piece is colored, made kinematic and collider-free before it is shown,
                    // so physics does not fight the interpolations.
                    m_pieces[i].GetComponent<Renderer>().material.color = m_color;
                    m_pieces[i].GetComponent<Rigidbody>().isKinematic = true;
                    m_pieces[i].GetComponent<Collider>().enabled = false;
                    m_pieces[i].gameObject.SetActive(true);
                }
            }

            base.OnStart();
        }

        public void AddRendererToAvoidActivate(Renderer renderer)
        {
            m_avoidToActivate.Add(renderer);
        }

        /// <summary>
        /// Renderers in the avoid list stay as they are. When geometry shaders are available, the
        /// front renderer of the two-sided mesh is enabled too.
        /// </summary>
        protected override void OnFinish()
        {
            base.OnFinish();

            recosntructing = false;
            if (m_gameObject != null)
            {
                Component[] rs = m_gameObject.GetComponentsInChildren(typeof(Renderer));
                foreach (Renderer r in rs)
                {
                    // result stays true only when the renderer matches no entry in the avoid list.
                    bool result = true;
                    for (int i = 0; i < m_avoidToActivate.Count; ++i)
                    {
                        result = result && r != m_avoidToActivate[i];
                    }

                    if (result)
                    {
                        r.enabled = true;
                    }
                }

                if (GeneratedGeometriesManager.geometryShadersAvailable)
                {
                    PlayerStats ps = m_gameObject.GetComponent<PlayerStats>();
                    if(ps != null)
                    {
                        ps.c_twoSidedMeshControl.GetFrontRenderer().enabled = true;
                    }
                }
            }
            // Pieces are hidden even when the target object is gone, which sets the next
            // Reconstructing check to false.
            foreach (GameObject g in this.m_pieces)
            {
                g.gameObject.SetActive(false);
            }
        }
    }
}

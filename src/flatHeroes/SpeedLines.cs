/*
 * Shows a set of trail lines for a player and keeps them aimed along its motion. Init spreads
 * numLines TrailTail copies across the owner's height under a node that is not parented to the
 * owner. It then builds reusable turn-on and turn-off actions and runs turn-off at once, so the
 * lines start hidden. Each Update moves that node to the owner and turns it to follow the
 * rigidbody velocity.
 */
using lemon;
using UnityEngine;

namespace flatHeroes
{
	public class SpeedLines : LemonObject {

        PlayerStats m_owner;
        GameObject m_mainNode;
		TrailTail m_trailPrefab;

        public TrailTail[] m_trails;
        int m_numLines = 0;
        public float thickness = 0.05f;
        public float balance = 0.02f;
        public float follow = 0.02f;

        /// <summary>
        /// Either 1 or -1. The node faces sign × the motion direction, and the sign flips so it
        /// never has to turn more than 90 degrees.
        /// </summary>
        float m_sign = 1;
        float m_maxRotationSpeedMultiplier = 20f;
        float m_swapTrailsTime = 0f;

        ActionParallelList m_turnOffAction;
        ActionParallelList m_turnOnAction;

        /// <summary>
        /// Last velocity whose squared magnitude exceeded 0.1.
        /// </summary>
        Vector3 m_lastNonZeroVelocity;

        public GameObject linesParent { get { return m_mainNode; } }
		
		public void Init (PlayerStats player, int numLines)
		{
            m_owner = player;
            m_numLines = numLines;			
			
			m_trailPrefab = Resources.Load("playerTrail", typeof(TrailTail)) as TrailTail;
            float scaleY = m_owner.transform.localScale.y;

            m_mainNode = new GameObject("Lines Parent");
            m_mainNode.transform.localPosition = Vector3.zero;
            m_mainNode.transform.localScale = Vector3.one;
            m_mainNode.transform.rotation = Quaternion.identity;

            m_trails = new TrailTail[m_numLines];
            // Lines are spread evenly over the owner's y scale, starting at -scaleY/2 +
            // thickness/2 and stepping by (scaleY - thickness)/(numLines - 1). With scaleY 1,
            // thickness 0.05 and 3 lines, they sit at -0.475, 0 and 0.475.
            float currentPosition = -scaleY / 2f + thickness / 2f;

            for (int i = 0; i < m_numLines; i++)
            {
	            m_trails[i] = GameObject.Instantiate(m_trailPrefab) as TrailTail;
	            m_trails[i].transform.parent = m_mainNode.transform;
	            m_trails[i].transform.rotation = Quaternion.identity;
	            m_trails[i].transform.localScale = Vector3.one;
	            m_trails[i].transform.localPosition = Vector3.right * currentPosition - new Vector3(0f, -0.01f, 0f);
	            currentPosition += (scaleY - thickness) / (m_numLines-1);

				m_trails[i].SetMaterialColor(m_owner.GetColor());
                float timeLife = Random.Range(0.02f, 0.05f);
				m_trails[i].trailWidths[0] = timeLife;
				m_trails[i].useGeometryShaders = true;
				m_trails[i].geometryObject = GeneratedGeometryObject.Type.GeneralSmallTrails;
				m_trails[i].colorIndex = m_owner.GetPlayerIndex();
	            m_trails[i].gameObject.SetActive(false);
            }

			// Sets fixed lifetimes on trails 0 to 2, so numLines must be at least 3.
			m_trails[0].lifeTime = 0.05f;
			m_trails[1].lifeTime = 0.04f;
			m_trails[2].lifeTime = 0.06f;

			for (int i = 0; i < m_trails.Length; i++)
			{
				m_trails[i].trailAnchorParent = transform.parent;
			}

			m_turnOnAction = new ActionParallelList();
			for (int i = 0; i < m_numLines; i++)
			{
				m_turnOnAction.Add(m_trails[i].ShowTrailTail());
				m_turnOnAction.Add(new ActivateGameObject(m_trails[i].gameObject, true));
			}

			m_turnOffAction = new ActionParallelList();
			for (int i = 0; i < m_numLines; i++)
			{
				m_turnOffAction.Add(m_trails[i].GenerateHideTrailTail(0.1f));
				m_turnOffAction.Add(new ActivateGameObject(m_trails[i].gameObject, false));
			}
			// Running turn-off now leaves every trail hidden and inactive until the TurnOn action
			// is executed.
			m_turnOffAction.ExecuteNow();
		}
		
		public Action TurnOn()
		{
			return m_turnOnAction;
		}		
		
		public Action TurnOff()
		{
			return m_turnOffAction;
		}

        public void Restart()
        {
        }

        public void Freeze()
        {
        }

        public void UnFreeze()
        {
        }

        public override void SetColor(Color color)
		{
			base.SetColor(color);
            for (int i = 0; i < m_numLines; i++)
            {
                m_trails[i].SetMaterialColor(color);
            }
		}

        void Update()
        {
            m_swapTrailsTime += Time.deltaTime;

            Vector3 currentVelocity = m_owner.c_rigidBody.velocity;
            float sqrMagnitude = currentVelocity.sqrMagnitude;
            if (sqrMagnitude > 0.1f)
            {
                m_lastNonZeroVelocity = currentVelocity;
            }
            else
            {
                currentVelocity = m_lastNonZeroVelocity;
            }

            // Rotation only updates above squared speed 1. If the signed direction points more
            // than 90 degrees from forward, the sign flips and the node snaps round. Otherwise,
            // above squared speed 10, it turns at sqrMagnitude × 20 degrees per second; speed 5
            // gives 25 × 20 = 500.
            if (sqrMagnitude > 1f)
            {
                Vector3 dir = currentVelocity.normalized;
                float dot = Vector3.Dot(m_sign * dir, m_mainNode.transform.forward);
                if (dot < 0)
                {
                    m_sign = -m_sign;
                    m_mainNode.transform.rotation = Quaternion.LookRotation(m_sign * dir, Vector3.forward);
                }
                else if (sqrMagnitude > 10f)
                {
                    Quaternion looking = Quaternion.LookRotation(dir * m_sign, Vector3.forward);
                    m_mainNode.transform.rotation = Quaternion.RotateTowards(m_mainNode.transform.rotation, looking, sqrMagnitude * m_maxRotationSpeedMultiplier * Time.deltaTime);
                }
            }

			// The node is not a child of the owner, so its position is copied every frame.
			m_mainNode.transform.position = m_owner.transform.position;
        }

        public void OnStartPalleteChange()
        {
            // Fades to this player's colour in the palette being switched to, over 0.2 s.
            Color c = ChangeColorPaletteAction.Get().palleteToChange.players[m_owner.GetPlayerIndex()];

            ColorObjectInterpolation interpolation = new ColorObjectInterpolation(this, c, 0.2f, Ease.OutCubic);
            interpolation.Execute();
        }
    }
}

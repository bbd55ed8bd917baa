/*
 * Tracks one player's kills within a rolling time window. A second or later kill inside the window
 * shows an "xN" label and a ring near the victim. It also starts a slow-motion that deepens with
 * each extra kill and raises the static double-kill or triple-kill events. Init must run before
 * Start, because Start reads the owner's colour. Start builds reusable action sequences once.
 * MultiKill re-targets those actions and replays them. Update counts the window down, and Freeze
 * pauses that countdown.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class MultikillListener : MonoBehaviour 
	{
		/// <summary>
		/// These events are static, so they are shared by every listener. The data is set to the
		/// killer's event data just before each Dispatch.
		/// </summary>
		public static lemon.Event onDoubleKill = new lemon.Event();
		public static lemon.Event onTripleKill = new lemon.Event();

		/// <summary>
		/// The window length in seconds; it also sets the fade durations used in Start and
		/// MultiKill.
		/// </summary>
		public float timeWindow = 1.0f;

		public bool showCombo = true;

		private PlayerStats m_owner;
		/// <summary>
		/// A negative value means the window is closed. The field starts at 0, which counts as
		/// open.
		/// </summary>
		private float m_timeWindowTimer;
		private int m_multiKills;

		private bool m_frozen = false;

		private TextMesh m_text;
		private Circle m_circle;

		private TextMeshColorInterpolation m_textColorAppear;
		private TextMeshColorInterpolation m_colorInterpolationDisappear;
		private lemon.Action m_circleAppearExpand;

		private ColorMaterialInterpolation m_circleDisappear;
		private ColorMaterialInterpolation m_circleAppear;

		private TextMeshSetText m_setTextAction;

		private MultiplyTimeAction m_multiplyTimeSlowmo;
		private ActionList m_slowMoAction;
		private ActionList m_singleKillSlowMoAction;
		private ActionList m_textAnim;

		private PositionInterpolation m_circlePosInterpolation;
		private PositionInterpolation m_textPosInterpolation;

		/// <summary>
		/// Start overwrites this with 0.1, or with 0.02 in the trailer setting.
		/// </summary>
		private float m_slowMoMultiply = 0.15f;

		void Start () 
		{
            // This is the owner's colour with alpha 0, used as the fade-out target for both the
            // text and the ring.
            Color wColor = m_owner.m_color;
            Color color = new Color(wColor.r, wColor.g, wColor.b, 0f);

			m_text = Instantiate(Resources.Load("simple3DTextSemiBold", typeof(TextMesh))) as TextMesh;
			m_text.name = "multikill counter";
			m_text.color = new Color(0,0,0,0);
			m_text.transform.localScale = Vector3.one * 0.03f;
			m_text.text = string.Empty;
			m_text.fontSize = 60;

			Shader shader = Shader.Find("Transparent/Diffuse");

			m_circle = Instantiate(Resources.Load("circle", typeof(Circle))) as Circle;
			m_circle.name = "MultiKill Listener";
			m_circle.outRadius = 0.55f;
			m_circle.inRadius = 0.5f;
			m_circle.numSegments = 64;
			m_circle.space = 0.0f;
			m_circle.Init();
			m_circle.transform.localScale = Vector3.one;
            m_circle.GetComponent<Renderer>().material.color = color;
			m_circle.GetComponent<Renderer>().material.shader = shader;
			m_circle.name = "MultikillListernerCircle";

			m_setTextAction = new TextMeshSetText(m_text, string.Empty);

			m_textColorAppear = new TextMeshColorInterpolation(m_text, wColor, 0.1f, Ease.Explosion);
			// The fade waits half the window and then runs for the other half: with timeWindow
			// 1.0, it waits 0.5 s and fades over 0.5 s.
			m_colorInterpolationDisappear = new TextMeshColorInterpolation(m_text, color, timeWindow*0.5f, Ease.OutCirc);
			m_colorInterpolationDisappear.SetDelay(timeWindow*0.5f);
			m_circleAppearExpand = m_circle.Expand(0.55f, 0.5f, 0.2f, 0.15f, 0.1f, Ease.OutBack);

			m_circleDisappear = new ColorMaterialInterpolation(m_circle.GetComponent<Renderer>().material, wColor, color, timeWindow*0.5f, Ease.OutCirc);
			m_circleDisappear.SetDelay(timeWindow*0.5f);
            m_circleAppear = new ColorMaterialInterpolation(m_circle.GetComponent<Renderer>().material, wColor, 0.05f, Ease.OutCirc);
			// The ring fades in from whatever alpha it currently has, so a restart in the middle
			// of a fade does not pop.
			m_circleAppear.useCurrentValueAsStart = true;

			// These have zero duration as placeholders; MultiKill gives them real endpoints and
			// timing.
			m_circlePosInterpolation = new PositionInterpolation(m_circle.transform, Vector3.zero, 0f, Ease.Linear);
			m_textPosInterpolation = new PositionInterpolation(m_text.transform, Vector3.zero, 0f, Ease.Linear);

			//anim
			ActionParallelList appearTextAnim = new ActionParallelList();
			appearTextAnim.Add(m_circlePosInterpolation);
			appearTextAnim.Add(m_textPosInterpolation);
			appearTextAnim.Add(m_circleAppearExpand);
			appearTextAnim.Add(m_textColorAppear);
			appearTextAnim.Add(m_setTextAction);
			appearTextAnim.Add(m_circleAppear);

			ActionParallelList showList = new ActionParallelList();
			showList.Add(new ActivateGameObject(m_text.gameObject, true));
			showList.Add(new ActivateGameObject(m_circle.gameObject, true));

			ActionParallelList hideList = new ActionParallelList();
			hideList.Add(new ActivateGameObject(m_text.gameObject, false));
			hideList.Add(new ActivateGameObject(m_circle.gameObject, false));

			ActionParallelList textDisappear = new ActionParallelList();
			textDisappear.Add(m_colorInterpolationDisappear);
			textDisappear.Add(m_circleDisappear);

			// The steps run in order: activate both objects, run the appear effects in parallel,
			// fade out, then deactivate.
			m_textAnim = new ActionList();
			m_textAnim.Add(showList);
			m_textAnim.Add(appearTextAnim);
			m_textAnim.Add(textDisappear);
			m_textAnim.Add(hideList);

			m_slowMoAction = new ActionList();

			m_slowMoMultiply = 0.1f;
			float singleKillMultiply = 0.1f;
			float duration = 0.04f;
			// The trailer setting gives a deeper single-kill slow-motion held longer (0.04 over
			// 0.24 instead of 0.1 over 0.04).
			if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerVersus)
			{
				m_slowMoMultiply = 0.02f;
				singleKillMultiply = 0.04f;
				duration = 0.24f;
			}

			m_multiplyTimeSlowmo = new MultiplyTimeAction(this, m_slowMoMultiply);

			m_slowMoAction.Add(m_multiplyTimeSlowmo);
			m_slowMoAction.Add(new WaitAction(0.08f));
            m_slowMoAction.Add(new FinishTimeMultiplierAction(this));

			m_singleKillSlowMoAction = new ActionList();
			m_singleKillSlowMoAction.Add(new MultiplyTimeAction(this, singleKillMultiply));
			m_singleKillSlowMoAction.Add(new WaitAction(duration));
			m_singleKillSlowMoAction.Add(new FinishTimeMultiplierAction(this));

			// Both objects are hidden right away, so nothing shows before the first multi-kill.
			hideList.ExecuteNow();
		}

		public void Init(PlayerStats player)
		{
			m_owner = player;
		}

		void Update () 
		{
			if (m_frozen == true) return;

			// Once the countdown drops below zero, the streak resets. With timeWindow 1.0, a kill
			// more than about 1 s after the last one starts over.
			if (m_timeWindowTimer >= 0f)
			{
				m_timeWindowTimer -= Time.deltaTime;
			}
			else
			{
				m_multiKills = 0;
			}
		}

		public void NotifyKill(PlayerStats victim)
		{
			// A kill while the window is open counts toward the combo. Otherwise a new streak
			// starts at 1, with a short slow-motion in competitive modes only.
			if (m_timeWindowTimer >= 0f && showCombo)
			{
				MultiKill(victim);
			}
			else
			{
				m_multiKills = 1;
				if(GameMode.current.isCompetitive == true)
				{
					m_singleKillSlowMoAction.Execute();
				}
			}

			//restart time window
			m_timeWindowTimer = timeWindow;
		}

		public void NotifyRepel()
		{
			// A repel keeps an open window alive but never reopens a closed one.
			if (m_timeWindowTimer >= 0f)
			{
				m_timeWindowTimer = timeWindow;
			}
		}

		void MultiKill(PlayerStats victim)
		{
			m_multiKills++;

			//setup text
			Vector3 posCounter = victim.transform.position;
			Vector3 posPlayer = transform.position;

			// The text sits 95% of the way from this player to the victim, nudged 0.01 along
			// negative z.
			Vector3 posText = posCounter * 0.95f + posPlayer*0.05f + Vector3.back * 0.01f;
			Vector3 dir = posCounter - posPlayer;
			// The offset swaps the direction's x and y. For example, dir (1,0) gives offset (0,1),
			// placing the ring 0.8 units above the text.
			Vector3 offset = new Vector3(dir.y, dir.x);
			Vector3 posCircle = posText + offset.normalized * 0.8f;

			// Of the two sides, the one closer to the world origin is used.
			if (posCircle.sqrMagnitude > posText.sqrMagnitude)
			{
				posCircle = posText - offset.normalized * 0.8f;
			}

			// The text and the ring both slide from posText to posCircle over 0.15 s.
			m_circlePosInterpolation.Set(posText, posCircle, 0.15f, Ease.OutBack);
			m_textPosInterpolation.Set(posText, posCircle, 0.15f, Ease.OutBack);

			Color color = m_owner.GetColor();
			Color secondaryColor = new Color(color.r, color.g, color.b, 0f);

			m_setTextAction.text = ("x" + m_multiKills);

			m_textColorAppear.Set(color, 0.1f, Ease.Explosion);
			// With timeWindow 1.0, the fade lasts (1.0 - 0.1) × 0.5 = 0.45 s, after the 0.5 s
			// delay set in Start.
			m_colorInterpolationDisappear.Set(color, secondaryColor, (timeWindow-0.1f)*0.5f, Ease.OutQuad);

			//circleExpand
			m_circleAppearExpand = m_circle.Expand(0.2f,0.25f, 0.15f, 0.8f, 0.05f, Ease.OutBack);

            //disappear material
            m_circleAppear.Set(color, 0.1f, Ease.OutQuad);
            m_circleDisappear.Set(color, secondaryColor, (timeWindow - 0.1f) * 0.5f, Ease.OutQuad);

			// A sequence that is still playing is restarted from its first step rather than
			// executed a second time.
			if (m_textAnim.IsActive())
			{
				m_textAnim.Start();
			}
			else
			{
				m_textAnim.Execute();
			}

			// The slow-motion factor shrinks with streak length and is floored at 0.01. With a
			// base of 0.1: 2 kills give 0.05, 3 give about 0.033, and 10 or more give 0.01.
			m_multiplyTimeSlowmo.multiplier = Mathf.Max(m_slowMoMultiply / m_multiKills, 0.01f);

			// Both sequences are stopped first, so only one time multiplier from this listener is
			// active.
			m_singleKillSlowMoAction.Stop();
			m_slowMoAction.Stop();
			m_slowMoAction.Execute();

			GameStats.OnCombo(m_owner.GetPlayerIndex(), m_multiKills);

			// Only exactly 2 and 3 raise events; longer streaks still report through
			// GameStats.OnCombo.
			if (m_multiKills == 2)
			{
				onDoubleKill.data = m_owner.playerEventData;
				onDoubleKill.Dispatch();
			}
			else if (m_multiKills == 3)
			{
				onTripleKill.data = m_owner.playerEventData;
				onTripleKill.Dispatch();
			}
		}

		public void Freeze()
		{
			// While frozen, Update neither counts down nor resets, so the window and the streak
			// hold.
			m_frozen = true;
		}

		public void UnFreeze()
		{
			m_frozen = false;
		}

		public void Restart()
		{
			// A timer of 0 still counts as open until the next Update takes it below zero.
			m_multiKills = 0;
			m_timeWindowTimer = 0f;
		}
	}
}

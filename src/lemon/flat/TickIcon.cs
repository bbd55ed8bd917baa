/*
 * Builds a check mark from two Rectangle children that share one corner point and grow out of it.
 * Init creates both arms at zero length and fills the inherited m_show, m_showImmediate and m_hide
 * lists. The arms are animated only by moving each rectangle's top edge along its own rotated y
 * axis. Field values are read only during Init, so changing them afterwards alters neither the
 * arms nor the actions.
 */
using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Check mark made of two rectangles: a short arm down to the corner and a long arm up from
	/// it. Show grows the short arm, then the long one.
	/// </summary>
	public class TickIcon : LemonObject
	{
		public Rectangle m_rectangleA;
		public Rectangle m_rectangleB;
		public float tickWidth = 0.6f;
		public float shortLength = 2.4f;
		public float longLength = 4.8f;
		public float showTime = 0.3f;
		public float hideTime = 0.2f;

		public static TickIcon GenerateObject()
		{
			TickIcon icon = new GameObject("Tick Icon").AddComponent<TickIcon>();
			// Init runs right away, so the arms are built from the field defaults.
			icon.Init();
			return icon;
		}

		Rectangle GenerateArm(string name, float angle, float corner)
		{
			Rectangle arm = Rectangle.GenerateObject();
			arm.name = name;
			arm.transform.parent = transform;
			arm.transform.localPosition = new Vector3(corner, 0, 0);
			// At +45° the arm's local up points up-left, and at -45° it points up-right. The short
			// arm therefore rises to the left of the corner and the long one to the right, which
			// forms the tick.
			arm.transform.localRotation = Quaternion.Euler(0, 0, angle);
			arm.leftPos = -tickWidth * 0.5f;
			arm.rightPos = tickWidth * 0.5f;
			// With top and bottom both at 0 the arm has zero length, so it stays invisible until
			// its top edge moves out.
			arm.topPos = 0;
			arm.downPos = 0;
			arm.UpdateVertices();
			return arm;
		}

		/// <summary>
		/// Both arms start at the corner with zero length; the show moves their top edges out.
		/// </summary>
		public void Init()
		{
			// The corner sits left of the icon's centre by a fifth of the long arm: -0.96 with the
			// default 4.8.
			float corner = -longLength * 0.2f;
			m_rectangleA = GenerateArm("tick short arm", 45, corner);
			m_rectangleB = GenerateArm("tick long arm", -45, corner);

			ActionList grow = new ActionList();
			// The short arm takes 40% of showTime and the long arm 60%, which is 0.12 and 0.18
			// with the default 0.3, so the sequence lasts exactly showTime.
			grow.Add(m_rectangleA.GenerateMoveEdge(Direction.North, shortLength, showTime * 0.4f, Ease.InCirc));
			grow.Add(m_rectangleB.GenerateMoveEdge(Direction.North, longLength, showTime * 0.6f, Ease.OutCirc));
			m_show.Add(new ActivateGameObject(m_rectangleA.gameObject, true));
			m_show.Add(new ActivateGameObject(m_rectangleB.gameObject, true));
			m_show.Add(grow);

			m_showImmediate.Add(new ActivateGameObject(m_rectangleA.gameObject, true));
			m_showImmediate.Add(new ActivateGameObject(m_rectangleB.gameObject, true));
			// Sets the final lengths in one step each, with no easing.
			m_showImmediate.Add(new Rectangle.SetEdgeAction(m_rectangleA, Direction.North, shortLength));
			m_showImmediate.Add(new Rectangle.SetEdgeAction(m_rectangleB, Direction.North, longLength));

			ActionParallelList shrink = new ActionParallelList();
			// Both arms shrink together from whatever length they have, because
			// MoveEdgeInterpolation reads the edge when it starts.
			shrink.Add(m_rectangleA.GenerateMoveEdge(Direction.North, 0, hideTime, Ease.InCirc));
			shrink.Add(m_rectangleB.GenerateMoveEdge(Direction.North, 0, hideTime, Ease.InCirc));
			ActionList hide = new ActionList();
			hide.Add(shrink);
			// The arms are deactivated only after the shrink has finished.
			hide.Add(new ActivateGameObject(m_rectangleA.gameObject, false));
			hide.Add(new ActivateGameObject(m_rectangleB.gameObject, false));
			m_hide.Add(hide);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			// Before Init there are no arms, so only the base colour is set.
			if (m_rectangleA == null)
				return;
			m_rectangleA.GetComponent<Renderer>().material.color = color;
			m_rectangleB.GetComponent<Renderer>().material.color = color;
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			// Needs Init to have run, since it uses both arms directly.
			m_rectangleA.GetComponent<Renderer>().enabled = active;
			m_rectangleB.GetComponent<Renderer>().enabled = active;
		}
	}
}

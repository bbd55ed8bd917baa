/*
 * Runs as an action with three stages: OnStart builds the badge and an optional slogan text under
 * it, Step keeps it placed and starts hiding it after holdTime, and OnFinish destroys it. The
 * action stops once the hide has had the logo's showTime to play. The slogan is parented to the
 * badge, so destroying the badge removes the slogan too.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Action that pops the game's badge (with the slogan under it, if any) at the anchor, or
	/// above the player, holds it and takes it away again.
	/// </summary>
	public class LogoEffect : Action
	{
		public string slogan = string.Empty;
		public Transform m_anchor;
		public Color color = Color.white;
		public bool useCurrentPaletteColor;
		public float holdTime = 1.5f;
		PlayerStats m_player;
		bool m_followPlayer;
		LogoPlaceholder m_logo;
		TextObject m_slogan;
		bool m_hiding;

		public LogoEffect() : this(null, false)
		{
		}

		public LogoEffect(PlayerStats player, bool followPlayer)
		{
			m_player = player;
			m_followPlayer = followPlayer;
		}

		Vector3 GetPosition()
		{
			// An anchor takes priority, then a point one unit above the player; with neither, the
			// badge sits at the world origin.
			if (m_anchor != null)
				return m_anchor.position;
			if (m_player != null)
				return m_player.transform.position + Vector3.up;
			return Vector3.zero;
		}

		protected override void OnStart()
		{
			Color logoColor = useCurrentPaletteColor ? StyleManager.currentPalette.special : color;
			m_logo = LogoPlaceholder.GenerateGameObject("logo effect", 0.3f, logoColor);
			m_logo.transform.position = GetPosition();
			// With an anchor the badge is parented and moves along with it; following a player is
			// done by hand in Step instead.
			if (m_anchor != null)
				m_logo.transform.parent = m_anchor;
			m_logo.Show().Execute();
			if (!string.IsNullOrEmpty(slogan))
			{
				m_slogan = TextObject.GenerateObject(FontType.CorbertRegular);
				m_slogan.text = slogan;
				m_slogan.textMesh.anchor = TextAnchor.UpperCenter;
				m_slogan.transform.parent = m_logo.transform;
				m_slogan.transform.localPosition = Vector3.down * 0.6f;
				m_slogan.SetOpaqueColor(logoColor);
				m_slogan.Show().Execute();
			}
			m_hiding = false;
		}

		protected override ActionStatus Step()
		{
			// When an anchor is set, GetPosition still returns the anchor position, so this leaves
			// the badge where it is.
			if (m_followPlayer && m_player != null)
				m_logo.transform.position = GetPosition();
			// m_hiding makes the hide start exactly once.
			if (!m_hiding && GetActiveTime() >= holdTime)
			{
				m_hiding = true;
				m_logo.Hide().Execute();
				if (m_slogan != null)
					m_slogan.Hide().Execute();
			}
			// With holdTime 1.5 the action stops at 1.5 plus the badge's showTime, leaving the
			// hide time to finish before OnFinish destroys the objects.
			return GetActiveTime() >= holdTime + m_logo.showTime ? ActionStatus.Stopped : ActionStatus.Started;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			Object.Destroy(m_logo.gameObject);
			m_logo = null;
			m_slogan = null;
		}
	}
}

using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Where a player will spawn, chosen before the spawn and shown as a hollow rounded square of
	/// the player's colour. The spawn reads spawnPosition while validPos holds; once the player has
	/// spawned the preview goes away, unless the position was forced.
	/// </summary>
	public class SpawnPreview : MonoBehaviour
	{
		public QuadRoundedCornersContour quadrilateral;
		public float thickness = 0.03f;

		public bool validPos { get; private set; }
		public Vector3 spawnPosition { get; private set; }

		private PlayerStats m_owner;
		private Shape m_shape;
		private QuadRoundedCornersContour m_inner;
		private bool m_forced;
		private bool m_sawSpawn;

		public void Init(PlayerStats owner)
		{
			m_owner = owner;
			float size = PlayerStats.defaultScale;
			quadrilateral = new QuadRoundedCornersContour();
			quadrilateral.width = size;
			quadrilateral.height = size;
			float cornerRadius = StyleManager.Get() != null ? StyleManager.Get().playerRoundness : 0.05f;
			quadrilateral.cornerRadius = cornerRadius;
			m_inner = new QuadRoundedCornersContour();
			m_inner.width = size - thickness * 2;
			m_inner.height = size - thickness * 2;
			m_inner.cornerRadius = cornerRadius;
			GameObject go = new GameObject("spawn preview " + owner.GetPlayerIndex());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			m_shape = go.AddComponent<Shape>();
			m_shape.SetOutContour(quadrilateral);
			m_shape.SetInContour(m_inner);
			m_shape.gameObject.SetActive(false);
		}

		/// <summary>
		/// Picks a spawn place over the platforms and shows it.
		/// </summary>
		public void Preview()
		{
			if (!m_forced)
				spawnPosition = ScenarioArea.main.c_scenarioPlatforms.GetPositionInLevel(0.4f, Vector3.zero);
			validPos = true;
			m_sawSpawn = false;
			m_shape.transform.position = spawnPosition;
			m_shape.SetColor(m_owner.GetOriginalColor());
			m_shape.gameObject.SetActive(true);
		}

		public void HidePreview()
		{
			validPos = m_forced;
			m_shape.gameObject.SetActive(false);
		}

		/// <summary>
		/// Every later spawn of this player happens at position.
		/// </summary>
		public void ForceSpawnPosition(Vector3 position)
		{
			m_forced = true;
			spawnPosition = position;
			validPos = true;
		}

		void Update()
		{
			if (!validPos || m_forced)
				return;
			// The preview is used up when the spawn it announced has run: reconstruction started
			// and ended.
			bool spawning = m_owner.c_dieAndRespawn.reconstructing;
			if (m_sawSpawn && !spawning)
				HidePreview();
			m_sawSpawn |= spawning;
		}

		/// <summary>
		/// Shows where each active player will spawn.
		/// </summary>
		public class PreviewActivePlayersSpawnPos : Action
		{
			protected override ActionStatus Step()
			{
				foreach (PlayerStats player in PlayerManager.main.activePlayers)
					player.c_spawnPreview.Preview();
				return ActionStatus.Stopped;
			}
		}

		public class HidePreviewPlayersSpawnPos : Action
		{
			protected override ActionStatus Step()
			{
				foreach (PlayerStats player in PlayerManager.main.allPlayers)
					player.c_spawnPreview.HidePreview();
				return ActionStatus.Stopped;
			}
		}
	}
}

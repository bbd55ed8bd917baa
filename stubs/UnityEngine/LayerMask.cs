// Stand-in for Unity's LayerMask: an int bit mask, and the project's layer names (Unity's built-in ones, then the game's from 8 on).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Enemy", "EnemyCollidesWithEnemies", "WallLayer", "PlatformLayer", "EnemyPlatformLayer", "Bullet", "BulletIgnoreCollision",
			"DeflectBullets", "DeflectBulletsRandomly", "PlayerGhost", "Goals", "EditorItem" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.m_Mask = i; return m; }
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(s_names, name); }
	}
}

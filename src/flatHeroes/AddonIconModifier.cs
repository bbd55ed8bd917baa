/*
 * Wraps a gameplay modifier in an add-on icon. Init creates the modifier object for the given
 * type, puts its icon node under this icon, and sets the show and hide lists to trigger and
 * untrigger the modifier. Colors are passed on to the modifier.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class AddOnIconModifier : AddOnIcon
	{
		Modifier m_modifier;

		public static AddOnIconModifier GenerateObject(ModifierType type)
		{
			GameObject go = new GameObject("AddOnIcon");
			AddOnIconModifier addOnIcon = go.AddComponent<AddOnIconModifier>();
			addOnIcon.Init(type);
			return addOnIcon;
		}

		public void Init(ModifierType type)
		{
			// Seven modifier types are accepted; any other type logs an error.
			switch (type)
			{
				case ModifierType.IncreaseSpeed:
					m_modifier = new ModifierIncreaseSpeed();
					break;
				case ModifierType.SlowMo:
					m_modifier = new ModifierSlowMo();
					break;
				case ModifierType.SwitchGravity:
					m_modifier = new ModifierSwitchGravity();
					break;
				case ModifierType.NoGravity:
					m_modifier = new ModifierNoGravity();
					break;
				case ModifierType.ExtremeBouncing:
					m_modifier = new ModifierExtremeBouncing();
					break;
				case ModifierType.Peace:
					m_modifier = new ModifierPeace();
					break;
				case ModifierType.Freeze:
					m_modifier = new ModifierFreeze();
					break;
				default:
					Debug.LogError("Selected modifier is not supported as an AddOn");
					break;
			}

			// The modifier is initialized before base.Init and before its icon node is used.
			m_modifier.Init ();
			base.Init ();

			m_modifier.GetIconNode().transform.SetParentAndReset(transform);
			// The modifier's own icon is scaled to 26% of this icon.
			m_modifier.GetIconNode().transform.localScale = Vector3.one * 0.26f;

			// Showing the icon triggers the modifier and hiding it untriggers it, so the effect
			// follows the icon's visibility.
			m_show.Add(m_modifier.GenerateTriggerAction());
			m_hide.Add(m_modifier.GenerateUnTriggerAction());
		}

		public override void SetColor (Color color)
		{
			m_modifier.SetColor(color);
			base.SetColor (color);
		}

		public void Deactivate()
		{
			// Untriggers the modifier directly, without playing the hide list.
			m_modifier.UnTrigger();
		}
	}
}

/*
 * Keeps the list of add-on icons and stacks them below the bottom-right corner of the scenario.
 * Init must be called before Add, Show or Hide. Show and Hide hand out WrapActions that, when they
 * start, build their animation from the shared VisualList. A showingIcons flag shared by both
 * keeps them from showing twice or hiding icons that are not showing.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	public class AddOnManager : MonoBehaviour
	{
		/// <summary>
		/// m_visualList is built over this same list, so changes here are what it lays out.
		/// </summary>
		public List<AddOnIcon> m_icons;

		public VisualList<AddOnIcon> m_visualList;
		AddOnManagerShow m_show;
		AddOnManagerHide m_hide;

		Action m_disappear;
		Action m_clearAction;


		public GameObject iconsParent;
		public int numAddOns{ get{ return m_icons.Count; }}
		/// <summary>
		/// Set by the show wrapper and cleared by the hide wrapper and by Dissapear.
		/// </summary>
		bool showingIcons;


		static AddOnManager ms_instance = null;
		
		void Awake()
		{
			// The first instance to wake becomes the singleton; later ones are not registered.
			if (ms_instance == null)
			{
				ms_instance = this;
			}
		}
		
		public static AddOnManager Get()
		{
			return ms_instance;
		}

		public void Init()
		{
			iconsParent = new GameObject("addon icons parent");
			iconsParent.transform.parent = Game.Get().GetScenarioArea().transform;

			m_icons = new List<AddOnIcon>();
			m_visualList = new VisualList<AddOnIcon>(m_icons);
			// Gap in seconds between the hide animations of the icons.
			m_visualList.timeBetweenHideAnimations = 0.05f;

			m_show = new AddOnManagerShow(m_visualList, iconsParent.transform);
			m_hide = new AddOnManagerHide(m_visualList);

			m_disappear = new DelegateAction(Dissapear);
			m_clearAction = new DelegateAction(Clear);
		}


		public AddOnIcon GetAddOn(int i)
		{
			return m_icons[i];
		}

		public void Add(AddOnIcon addOnIcon)
		{
			int index = m_icons.IndexOf(addOnIcon);

			// An icon that is already in the list is ignored.
			if (index != -1)
			{
				return;
			}
			
			m_icons.Add(addOnIcon);
			addOnIcon.SetColor(StyleManager.Get().GetSpecialColor());
			m_visualList.UpdateActions();
			addOnIcon.transform.parent = iconsParent.transform;
			// Stays inactive until the show action reveals it.
			addOnIcon.gameObject.SetActive(false);
		}

		public void Remove(AddOnIcon addOnIcon)
		{
			m_icons.Remove(addOnIcon);
			addOnIcon.transform.parent = null;
		}

		public void Clear()
		{
			// Empties the list only; the icons' GameObjects are left as they are.
			m_icons.Clear();
		}

		public void Dissapear()
		{
			for (int i = 0; i < m_icons.Count; ++i)
			{
				m_icons[i].gameObject.SetActive(false);
			}

			showingIcons = false;
		}

		/// <summary>
		/// Works out the layout from the scenario size each time it starts, so the icons follow the
		/// current arena.
		/// </summary>
		private class AddOnManagerShow : WrapAction
		{
			VisualList<AddOnIcon> m_visualList;
			Transform m_addOnsParent;

			public AddOnManagerShow(VisualList<AddOnIcon> visualList, Transform addOnsParent)
			{
				m_visualList = visualList;
				m_addOnsParent = addOnsParent;
				m_visualList.listDirection = Vector3.down;
			}

			protected override void OnStart()
			{
				ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
				// Both sizes scale with the scenario width. With width 20, icons scale to 1.2, the
				// gap is 0.2, and the spacing is 1.4.
				float wallThickness = scenarioArea.GetWidth() * 0.01f;
				float iconsScale = scenarioArea.GetWidth() * 0.06f;

				m_visualList.startPosition = GetScenarioLocalPos();
				m_addOnsParent.transform.position = m_visualList.startPosition;
				m_addOnsParent.transform.rotation = Quaternion.identity;

				for (int i = 0, iMax = m_visualList.Count; i < iMax; ++i)
				{
					m_visualList.Get(i).transform.localScale = Vector3.one * iconsScale;
					m_visualList.Get(i).transform.rotation = Quaternion.identity;
				}

				m_visualList.spaceBetweenObjects = iconsScale + wallThickness;
				m_visualList.UpdateActions();

				// The show animation only plays if the icons are not already showing; otherwise a
				// dummy action runs.
				if (!Get().showingIcons)
				{
					SetAction(m_visualList.Show());
				}
				else
				{
					SetAction(Action.dummy);
				}

				Get().showingIcons = true;

				// When TestSettings.logoOnKill is set, base.OnStart is skipped.
				if (!TestSettings.Get().logoOnKill)
				{
					base.OnStart ();
				}
			}
		}

		private class AddOnManagerHide : WrapAction
		{
			VisualList<AddOnIcon> m_visualList;

			public AddOnManagerHide(VisualList<AddOnIcon> visualList)
			{
				m_visualList = visualList;
			}

			protected override void OnStart()
			{
				// The icons are only hidden if they are showing; otherwise a dummy action runs.
				if (Get().showingIcons)
				{
					SetAction(m_visualList.Hide());
				}
				else
				{
					SetAction(Action.dummy);
				}

				Get().showingIcons = false;

				base.OnStart();
			}
		}
		
		public Action Show()
		{
			return m_show;
		}
		
		public Action Hide()
		{
			return m_hide;
		}

		public Action DissapearAction()
		{
			return m_disappear;
		}

		public Action ClearAction()
		{
			return m_clearAction;
		}

		/// <summary>
		/// Recolors every icon with the current special color.
		/// </summary>
		public void OnPaletteChange()
		{
			Color color = StyleManager.Get().GetSpecialColor();

			int iMax = m_icons.Count;
			for (int i = 0; i < iMax; ++i)
			{
				m_icons[i].color = color;
			}
		}

		/// <summary>
		/// Returns the first icon's position. From the bottom-right corner it moves half an icon,
		/// plus a gap, plus the scenario wall to the right, half an icon down, and 0.1 along
		/// negative z. With width 20, x grows by 0.8 plus the wall, and y drops by 0.6.
		/// </summary>
		public static Vector3 GetScenarioLocalPos()
		{
			ScenarioArea scenario = Game.Get().GetScenarioArea();

			float wallThickness = scenario.GetWidth() * 0.01f;
			float iconsScale = scenario.GetWidth() * 0.06f;

			Vector3 localpos = scenario.GetCornerPos(Vertical.Down, Horizontal.Right)
				+ new Vector3(iconsScale * 0.5f + wallThickness + scenario.wallThickness, -iconsScale * 0.5f, 0)
				- Vector3.forward * 0.1f;

			return localpos;
		}
	}
}

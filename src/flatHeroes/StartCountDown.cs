using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// The count-down before a match: the play count-down shape plus the icon of the mode, placed
	/// at iconOffset from it. Game instantiates it from its prefab and adds Show() to the match
	/// start.
	/// </summary>
	public class StartCountDown : MonoBehaviour
	{
		public PlayCountDown playCountDownObject;
		public Vector3 iconOffset = new Vector3(0.2f, 0.2f, 0);

		private LemonObject m_icon;
		private bool m_deactivateIconOnUnshow = true;
		private ActionList m_show;
		private ActionParallelList m_rewind;

		public void Init()
		{
			playCountDownObject.Init();
			// Modes that move players in late spawn them on the play burst, where the preview showed.
			playCountDownObject.onStartList.Add(new IsLatePlatyersSpawnModeConditinalAction(new SpawnPlayersAction(), Action.dummy));
			// The attacks blocked at the match start come back on the play burst.
			playCountDownObject.onStartList.Add(new UnblockActivePlayersAtackAction());

			ActionParallelList countDown = new ActionParallelList();
			countDown.Add(new QuickStartConditionalAction(playCountDownObject.QuickShow(), playCountDownObject.Show()));
			countDown.Add(new DelegateAction(ShowIcon));

			m_show = new ActionList();
			m_show.name = "start count down";
			m_show.Add(new DelegateAction(PlaceIcon));
			m_show.Add(countDown);
			m_show.Add(new DelegateAction(UnshowIcon));

			m_rewind = new ActionParallelList();
			m_rewind.name = "rewind count down";
			m_rewind.Add(new StopAction(m_show));
			m_rewind.Add(playCountDownObject.Hide());
			m_rewind.Add(new DelegateAction(HideIcon));
		}

		/// <summary>
		/// The icon shown with the count-down; when deactivateOnUnshow it goes away once the
		/// count-down ends, otherwise it stays (catch mode plays with it).
		/// </summary>
		public void SetModeIcon(LemonObject icon, bool deactivateOnUnshow)
		{
			m_icon = icon;
			m_deactivateIconOnUnshow = deactivateOnUnshow;
		}

		public Action Show()
		{
			return m_show;
		}

		public Action Rewind()
		{
			return m_rewind;
		}

		void PlaceIcon()
		{
			if (m_icon == null)
				return;
			m_icon.gameObject.SetActive(true);
			m_icon.transform.position = playCountDownObject.transform.position + iconOffset;
		}

		void ShowIcon()
		{
			if (m_icon != null)
				m_icon.Show().Execute();
		}

		void UnshowIcon()
		{
			if (m_deactivateIconOnUnshow)
				HideIcon();
		}

		void HideIcon()
		{
			if (m_icon != null && m_icon.gameObject.activeSelf)
				m_icon.Hide().Execute();
		}

		/// <summary>
		/// Stops a running count-down and hides it at once.
		/// </summary>
		public void Deactivate()
		{
			m_show.Stop();
			playCountDownObject.Hide().Execute();
			HideIcon();
		}

		/// <summary>
		/// Ready for the next start: a running rewind stops; a count-down the next start already
		/// runs goes on (Rewind and Deactivate stop one that a start abandons).
		/// </summary>
		public void Reset()
		{
			m_rewind.Stop();
		}
	}
}

/*
 * Decides whether a menu option should be blocked and, when it is, shows a lock on the camera in
 * front of it. A caller passes the current selection to WantToHijackThis; InternalWantToHijackThis
 * applies the demo rules or the unlock status. The result either updates the single MenuStoreLock
 * or hides it. HoldSelectThisFrame raises a flag that the next locked query turns into a shake.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class MenuLockerHijacker
	{
		/// <summary>
		/// Built without the filling ring, so holding the buy button never charges or buys anything
		/// here; the lock only shows the locked notice.
		/// </summary>
		private MenuStoreLock m_lock;
		/// <summary>
		/// Set by HoldSelectThisFrame and cleared only when a locked option consumes it, so it
		/// survives frames where the selected option is open.
		/// </summary>
		private bool m_holdSelectThisFrame = false;

		// Use this for initialization
		public MenuLockerHijacker ()
		{
			m_lock = new GameObject ("menuLocker").AddComponent<MenuStoreLock> ();
			m_lock.Init (false);
			m_lock.transform.localPosition = new Vector3 (0f, 0.053f, -14.117f);
			m_lock.transform.localScale = Vector3.one * 0.0313f;
			m_lock.transform.parent = CameraUtils.main.transform;
		}

		public void HideEverything ()
		{
			m_lock.HideLock ();
		}

		public bool WantToHijackThis (int mainOption, int secondOption, int thirdOption)
		{
			bool result = InternalWantToHijackThis (mainOption, secondOption, thirdOption);
			if (result)
			{
				string content = Publishing.Get().content == Publishing.Content.DaDemo ? DaDemoSettings.Get().lockedText : string.Empty;
				// The id is mainOption*1000+secondOption, e.g. 2 and 3 give 2003. thirdOption is
				// left out, so levels of one wave world share a lock and switching between them
				// does not rebuild it. Player counts of -1 blank the player line, and an empty
				// message centers the LOCKED caption.
				m_lock.UpdateLock (mainOption * 1000 + secondOption, -1, -1, -1, false, content);
				if (m_holdSelectThisFrame)
				{
					m_lock.ShakeIt ();
					m_holdSelectThisFrame = false;
				}
			}
			else
			{
				m_lock.HideLock ();
			}
			return result;
		}

		public bool InternalWantToHijackThis (int mainOption, int secondOption, int thirdOption)
		{
			if (Publishing.Get().content == Publishing.Content.DaDemo)
			{
				switch (mainOption)
				{
					case (int)GameMenuAction.MenuOptions.VersusModes :
						if (secondOption == -1)
						{
							return false;
						}
						return !DaDemoSettings.Get().IsThisVersusModeAllowed((GameMenuAction.VersusModeSubOptions)secondOption);
					case (int)GameMenuAction.MenuOptions.Waves :
						int id = secondOption;
						int id02 = thirdOption;
						bool inWorldLocked = id >= DaDemoSettings.Get().numWavesWorlds;
						// With numWavesWorlds 3 and numWavesLevelsInLastWorld 5, world 3 is
						// locked. In world 2, level 6 is locked and level 5 is open. Level 0 is
						// locked in every world.
						bool inLevelLocked = thirdOption == 0 || (id == DaDemoSettings.Get().numWavesWorlds-1 && id02 > DaDemoSettings.Get().numWavesLevelsInLastWorld);
						return inWorldLocked || inLevelLocked;
					case (int)GameMenuAction.MenuOptions.Challenges :
						if (secondOption == -1)
						{
							return false;
						}
						int id1 = secondOption;
						return !DaDemoSettings.Get().IsSurvivalStageAllowed(id1);
				}
			}
			else
			{
				switch (mainOption)
				{
					case (int)GameMenuAction.MenuOptions.Challenges :
						if (secondOption == -1)
						{
							// Outside the demo only the challenges entry itself (no sub option)
							// can be locked; its stages never are.
							return UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeChallenges) == UnlockableManager.UnlockStatus.Locked;
						}
						return false;
					case (int)GameMenuAction.MenuOptions.VersusModes :
						if (secondOption == -1)
						{
							return false;
						}
						switch((GameMenuAction.VersusModeSubOptions)secondOption)
						{
							case GameMenuAction.VersusModeSubOptions.Versus :
								return UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeDeathMatch) == UnlockableManager.UnlockStatus.Locked;
							case GameMenuAction.VersusModeSubOptions.Zones :
								return UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeZones) == UnlockableManager.UnlockStatus.Locked;
							case GameMenuAction.VersusModeSubOptions.Catch :
								return UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeCatch) == UnlockableManager.UnlockStatus.Locked;
							case GameMenuAction.VersusModeSubOptions.Runner :
								return UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeRunner) == UnlockableManager.UnlockStatus.Locked;
						}
						// Other versus sub options fall out here and count as open.
						break;
				}
			}
			return false;
		}

		public void HoldSelectThisFrame()
		{
			m_holdSelectThisFrame = true;
		}

	}
}

/*
 * Unlocks once none of thirteen listed palettes has the Locked status. The whole list is
 * re-checked each time UnlockableManager raises onSomethingUnlocked.
 */
using UnityEngine;

namespace flatHeroes
{
	public class AchievementUnlockAllPalettes : FHAchievement
	{
		public AchievementUnlockAllPalettes(lemon.AchievementManager manager, lemon.Achievement.Value value, string apiName, string name, string details)
			: base(manager, value, apiName, name, details)
		{
			// The only trigger is this event. A palette unlocked by another route is not noticed
			// until the next time the event fires.
			UnlockableManager.onSomethingUnlocked.Subscribe(OnSomethingUnlocked);
		}

		void OnSomethingUnlocked(lemon.Event caller)
		{
			// Skips the thirteen status queries once the achievement is earned.
			if (unlocked)
				return;
			UnlockableManager unlockMan = UnlockableManager.Get();
			// Only Locked fails each check, so any other status passes. The checks return at the
			// first palette still locked.
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteFastFlow) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PalettePlayTime) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteTropical) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteYumi) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteVintage) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteImperial) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteThe90s) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteChik) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteNeonPunk) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteSuperHot) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteThisBoy) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PaletteBlackAndWhite) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockMan.GetUnlockStatus(UnlockableManager.UnlockItem.PalettePrototype5) == UnlockableManager.UnlockStatus.Locked)
				return;
			// Reached only when all thirteen checks passed in this same call.
			Unlock();
		}
	}
}

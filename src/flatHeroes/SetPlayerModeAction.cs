using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Puts a player in the given mode in one step.
	/// </summary>
	public class SetPlayerModeAction : Action
	{
		public PlayerStats player;
		public PlayerStats.Mode mode;

		public SetPlayerModeAction(PlayerStats player, PlayerStats.Mode mode)
		{
			this.player = player;
			this.mode = mode;
		}

		protected override ActionStatus Step()
		{
			player.SetMode(mode);
			return ActionStatus.Stopped;
		}
	}
}

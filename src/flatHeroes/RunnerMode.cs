using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Base of the runner modes: the first player to catch the pickup makes their team the runner
	/// team, which carries the winner squares, and whoever kills the last living runner takes the
	/// role over for their team.
	/// </summary>
	public abstract class RunnerMode : CompetitiveGameMode
	{
		protected RunnerMode()
		{
			PickUp.onUse.Subscribe(OnPickUpCatched);
		}

		/// <summary>
		/// Null until somebody catches the pickup.
		/// </summary>
		public GameMode.Team runnerTeam { get; private set; }

		protected override void OnStart()
		{
			runnerTeam = null;
			base.OnStart();

			PickUp pickUp = Game.Get().GetPickUp();
			pickUp.enabled = false;
			pickUp.gameObject.SetActive(false);
			pickUp.mode = PickUp.Mode.Icon;
			pickUp.modeAfterIcon = PickUp.Mode.JustOnce;
			pickUp.activeTime = -1.0f;
			pickUp.SetStatus(PickUp.Status.Deactive);

			for (int i = 0; i < m_squareMarks.Length; ++i)
			{
				m_squareMarks[i].gameObject.SetActive(true);
				m_squareMarks[i].enabled = true;
			}
		}

		/// <summary>
		/// The pickup is live from here on; when the count-down did not leave it on screen it
		/// appears somewhere in the arena.
		/// </summary>
		public override void OnCountDownFinish()
		{
			PickUp pickUp = Game.Get().GetPickUp();
			pickUp.enabled = true;
			if (!pickUp.gameObject.activeSelf || pickUp.transform.localScale.x <= 0)
			{
				pickUp.gameObject.SetActive(true);
				pickUp.mode = PickUp.Mode.JustOnce;
				pickUp.SetStatus(PickUp.Status.Sleep);
			}
			base.OnCountDownFinish();
		}

		protected override void OnGameFinished()
		{
			base.OnGameFinished();
			Game.Get().GetPickUp().enabled = false;
		}

		public void OnPickUpCatched(lemon.Event caller)
		{
			if (!isActive || current != this)
				return;
			PlayerStats catcher = Game.Get().GetPickUp().lastUser;
			if (catcher != null)
			{
				SetRunnerTeam(catcher.GetTeam());
			}
		}

		/// <summary>
		/// Called on each kill: a killer from another team takes the runner role once no runner is
		/// left alive.
		/// </summary>
		public override void UpdateSquareMark(PlayerStats killer)
		{
			if (killer == null || runnerTeam == null || runnerTeam.Contains(killer))
				return;
			for (int i = 0; i < runnerTeam.Count; i++)
			{
				if (runnerTeam[i].IsAlive())
					return;
			}
			SetRunnerTeam(killer.GetTeam());
		}

		protected void SetRunnerTeam(int teamIndex)
		{
			GameMode.Team team = teams[teamIndex];
			if (team.Count == 0 || team == runnerTeam)
				return;
			runnerTeam = team;
			SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.GainWinnerSquare, team[0].gameObject);
			FindWinningSquaresAndGiveToTeam(teamIndex);
			m_markedPlayer = team[0];
			UpdateSquareMarkOffset();
			CalculateMatchPercentage();
		}
	}
}

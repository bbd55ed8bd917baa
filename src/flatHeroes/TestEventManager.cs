/*
 * Tracks whether any player or key gave input each frame. When the menu has been idle longer than
 * timeToSAutoPlayTrailer, it shows a looping full-screen trailer and relocks demo progress, and
 * any input hides the trailer again. Start builds the player and attaches music fades to its show
 * and hide events: music drops to zero while the trailer shows and returns to the level captured
 * in ShowMovie when it hides. m_timeWithNoInput is the idle timer shared by Update and
 * ShouldAutoGoToMenu.
 */
using UnityEngine;
using System.Collections.Generic;
using flatHeroes;
using lemon;
using lemon.video;

namespace flatHeroes 
{
	public class TestEventManager : MonoBehaviour 
	{
		public enum State
		{
			Game,
			ShowingTrailer,
		};

		public float timeToSAutoPlayTrailer = 40f;
		public bool allowAutoPlay = true;

		bool	playTrailer = true;
		private static TestEventManager ms_instance;
		bool m_alreadyRestored = false;
		float m_timeWithNoInput = 0f;

		FullScreenPlayer 						m_fullScreenPlayer = null;
		MusicManager.MusicGameVolumeInterpolation	m_recoverVolumenAfterTrailer = null;
		
		public static TestEventManager Get(){ return ms_instance; }
		void Start () 
		{
			m_fullScreenPlayer = FullScreenPlayer.GenerateGameObject();
			m_fullScreenPlayer.looped = true;
			m_fullScreenPlayer.textOverlayColor = Color.black;
			m_fullScreenPlayer.textOverlay = "Press any button to <b>PLAY</b>";
			// With &=, once playTrailer is false it stays false; with no trailer movie, Update
			// never calls ShowMovie or StopMovie.
			playTrailer &= PromotionPrefabs.Get().trailerMovie != null;
			m_fullScreenPlayer.movieToPlay = PromotionPrefabs.Get().trailerMovie;
			m_fullScreenPlayer.Init();

			// Its end value is overwritten in ShowMovie, so the fade on hide returns music to the
			// volume recorded there.
			m_recoverVolumenAfterTrailer = new MusicManager.MusicGameVolumeInterpolation(1f, .4f, Ease.OutQuad);
			m_fullScreenPlayer.onShowTrailer.Add(new MusicManager.MusicGameVolumeInterpolation(0f, .4f, Ease.OutQuad));
			m_fullScreenPlayer.onHideTrailer.Add(m_recoverVolumenAfterTrailer);

			OptionsMenu.Get().autoHideMenu = true;
			OptionsMenu.Get().autoHideNoInputTime = 20f;
		}

		void OnEnable()
		{
			ms_instance = this;
		}
		
		void Update()
		{
			List<PlayerStats> playerStats = PlayerManager.main.activePlayers ;
			bool playerInput = false;
			for (int i = 0; i < playerStats.Count; i++) 
			{
				if (playerStats[i].c_playerController.gotInputLastFrame) 
				{
					playerInput = true;
					break;
				}
			}

			// Keyboard input counts as well as controller input reported by active players.
			playerInput |= Input.anyKeyDown;

			if (playerInput == false) 
			{
				m_timeWithNoInput += Time.deltaTime;
				// Only fires in the menu state. RestoreLocks runs every idle frame, but its
				// flag limits the work to once per idle period.
				if (allowAutoPlay && m_timeWithNoInput > timeToSAutoPlayTrailer && Game.Get().GetState() == Game.State.Menu) 
				{
					if (playTrailer) ShowMovie();
					RestoreLocks();
				}
			} 
			else 
			{
				m_alreadyRestored = false;
				m_timeWithNoInput = 0f;
				if (playTrailer) StopMovie();
			}
		}

		void RestoreLocks()
		{
			if (m_alreadyRestored) return;
			m_alreadyRestored = true;

			// Each world is cleared with both flag values.
			for (int i = 0; i < DaDemoSettings.Get().numWavesWorlds; i++) 
			{
				Game.coopWaves.SetWorldNotCompleted(i, true);
				Game.coopWaves.SetWorldNotCompleted(i, false);
			}

			GameStats.ResetTotalTimeInCompetitiveModes();
			UnlockableManager.Get().LockItem(UnlockableManager.UnlockItem.PaletteNeat);
			UnlockableManager.Get().LockItem(UnlockableManager.UnlockItem.PaletteYumi);
			UnlockableManager.Get().LockItem(UnlockableManager.UnlockItem.PaletteThe90s);
		}

		void ShowMovie()
		{
			// The guard skips when the show action is already active or the movie is already
			// playing, so repeated idle frames don't restart it.
			if (playTrailer &&  m_fullScreenPlayer.Show().isActive == false && m_fullScreenPlayer.isPlaying == false ) 
			{
				// Example: a gameVolume of 0.5 gives 0.54, while 0.95 gives 1.026, which is
				// clamped to 1.0.
				m_fullScreenPlayer.volume = Mathf.Min(MusicManager.Get().gameVolume * 1.08f, 1.0f);
				m_fullScreenPlayer.Show().Execute();
				m_recoverVolumenAfterTrailer.end = MusicManager.Get ().gameVolume;
			}
		}

		void StopMovie()
		{
			// Hides only while the movie plays and no hide is already running.
			if (playTrailer && m_fullScreenPlayer.Hide().isActive == false && m_fullScreenPlayer.isPlaying ) 
			{
				m_fullScreenPlayer.Hide().Execute();
			}
		}

		public void AvoidAutoPlayMovie()
		{
			allowAutoPlay = false;
		}

		public void AllowAutoPlayMovie()
		{
			allowAutoPlay = true;
			m_timeWithNoInput = 0f;
		}

		public bool ShouldAutoGoToMenu()
		{
			// Applies only to test-event builds, or to the demo build with show-case event content;
			// everything else returns false.
			if (Publishing.Get().content != Publishing.Content.TestEvent) 
			{
				if (Publishing.Get().content != Publishing.Content.DaDemo || DaDemoSettings.Get().content != DaDemoSettings.Content.ShowCaseEvent) return false;
			}
			
			// Uses a fixed 20-second threshold, independent of timeToSAutoPlayTrailer.
			if (m_timeWithNoInput > 20f) 
			{
				GameMenu.OpenMenuFromDefaultNextTime();
				ShowMovie();
				return true;
			}
			return false;
		}
	}
}

/*
 * On desktop platforms, shows a pop-up once, the first time text is typed on the keyboard outside
 * gameplay. While the pop-up is up, game time is paused; afterwards this object and the pop-up are
 * parked and deactivated. Start decides whether the warning is already suppressed. Update triggers
 * ShowWarning, then polls the pop-up each frame until it closes and calls FinishAndDestroy.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
 	public class KeyboardWarning : MonoBehaviour
    {
        enum State
        {
            Off,
            Showing
        }

        private bool m_hasShownWarning;
        private State m_currentState;
        private PopUpMessageBetterWithGamepad m_popUp;

        private void Start()
        {
            // The flags are OR-ed, so any single condition suppresses the warning. That happens if
            // publishing disallows the keyboard or the message was accepted more than twice (a
            // stat of 3 or more).
            m_hasShownWarning |= (Publishing.Get().allowUseKeyboard == false);
            m_hasShownWarning |= (SaveGameManager.Get().GetGeneralStat(SaveGameManager.StatsGame.NumTimesAcceptedKeyboardMessage, 0) > 2);
            if(lemon.PlatformUtils.IsDesktopPlatform())
            {
                m_popUp = PopUpMessageBetterWithGamepad.GenerateGameObject();
                m_popUp.SetShowTimeMode(TimeMode.Real);
            }
            else
            {
                // Setting the flag here stops Update from ever reaching the null m_popUp before
                // the deferred Destroy takes effect.
                m_hasShownWarning = true;
                Destroy(this.gameObject);
            }
        }

        void Update()
        {
            if(Game.Get().GetState() == Game.State.InGame) return;

            // Any typed character counts, but only after a 0.5 s grace period from level load.
            if (Input.inputString.Length > 0 && Time.timeSinceLevelLoad > 0.5f && m_hasShownWarning == false && m_currentState == State.Off)
            {
                ShowWarning();
            }

            if(m_currentState == State.Showing && m_popUp.Show().isActive == false)
            {
                FinishAndDestroy();
            }
        }

        void FinishAndDestroy()
        {
            m_currentState = State.Off;

			// This ends the time multiplier registered under this same key in ShowWarning.
			TimeManager.Get().FinishMultiplier(this);
            m_popUp.gameObject.transform.position = Vector3.right*10000f;
			m_popUp.gameObject.SetActive(false);
            this.gameObject.transform.position = Vector3.right*10000f;
			this.gameObject.SetActive(false);
        }

		public void ShowWarning()
		{
            m_hasShownWarning = true;

			// A multiplier of 0 pauses scaled time. The pop-up keeps running because Start set it
			// to real time.
			TimeManager.Get().MultiplyTime(this, 0f);
            m_currentState = State.Showing;

            m_popUp.Show().Execute();
		}
    }
}

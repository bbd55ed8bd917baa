// This Class recognizes the Konami Code from the players' input

using UnityEngine;

using Rewired;

public class KonamiCode : MonoBehaviour {
	// Singleton
	private static KonamiCode ms_instance;

	/// <summary>
	/// Progress of one player through actionsChord: actionIndex is the next entry to match and
	/// accumTime is the unscaled seconds since the last matched press.
	/// </summary>
	class ComboInfo { 
		public int actionIndex;
		public float accumTime;

		public ComboInfo() {}

		public void Break() {
			actionIndex = 0;
			accumTime   = 0f;
		}

		public void MoveNext() {
			actionIndex ++;
			accumTime = 0f;
		}
	}
	/// <summary>
	/// Longest gap, in unscaled seconds, allowed between two matched presses before a player's
	/// progress resets to the first entry.
	/// </summary>
	public float windowTime = 0.5f;
    public string[] actionsChord= {"DPad Up", "DPad Up", "DPad Down", "DPad Down", "DPad Left", "DPad Right", "DPad Left", "DPad Right", "B", "A"};
	public bool allowMultipleTimes;
	public static lemon.Event onKonamiCodeIntroduced = new lemon.Event();

	// Know how many times the konami code has been introduced
	public int numTimesIntroduced { get; private set; }
	
	ComboInfo[] m_playerComboInfo;

	public static KonamiCode Get() {
		return ms_instance;
	}

	/// <summary>
	///  Awake is called forst
	/// </summary>
    private void Awake() {
		ms_instance = this;
		
		numTimesIntroduced = 0;
		// Sized by allPlayerCount, the same count Update loops over, so each Rewired player index
		// keeps its own combo state.
		m_playerComboInfo = new ComboInfo[ReInput.players.allPlayerCount];
		for( int i = 0; i < ReInput.players.allPlayerCount; ++i) { 
			m_playerComboInfo[i] = new ComboInfo();
		}
	}

	void Update() {
		// Once the code has been entered, recognition stops unless allowMultipleTimes is set.
		if( !allowMultipleTimes && numTimesIntroduced > 0) {
			return;
		}


        for( int i = 0; i < ReInput.players.allPlayerCount; ++i) {
			Player player = ReInput.players.AllPlayers[i];

			ComboInfo comboInfo = m_playerComboInfo[i];
			if( player.GetAnyButtonDown()) {
                if ( player.GetButtonDown(actionsChord[comboInfo.actionIndex])){
				    comboInfo.MoveNext();
				    // Finishing the sequence fires the event and resets at once, so the next
				    // completion needs the whole sequence again.
				    if( comboInfo.actionIndex >= actionsChord.Length) {
					    OnIntroduced();
					    comboInfo.Break();
				    }
                }
                else{
                    // A press of any other button restarts from the first entry, and that press is
                    // not counted as a new first step: Up, Up, Up leaves actionIndex at 0 after
                    // the third Up.
                    comboInfo.Break();
                }
			} else {
				// Time only builds up on frames with no button down, and unscaled time keeps the
				// window running while the time scale is 0.
				comboInfo.accumTime += Time.unscaledDeltaTime;
				if( comboInfo.accumTime > windowTime && comboInfo.actionIndex != 0) {
					comboInfo.Break();
				}
			}
		}
	}

	void OnIntroduced() {
		numTimesIntroduced ++;
		onKonamiCodeIntroduced.Dispatch();
	}

	public bool HasBeenIntroduced() {
		return numTimesIntroduced > 0;
	}

	void BreakCombo( int index) {
	}
}

/*
 * Builds the general statistics page on top of the shared per-mode chart grid. It fills that grid
 * through ModesComparation.Init, using colours from two palettes and lowercased mode names. It
 * then adds two pie charts below it: one for time spent in each palette and one for time spent in
 * each game state. UpdateValues depends on Init having created both pie charts, and it recomputes
 * the state slices the same way Init does.
 */
using UnityEngine;

namespace flatHeroes {
public class GeneralCharts : ModesComparation {
	public PieChart paletteTime;
	public PieChart statusTime;

	public GeneralCharts() {}

	public new static GeneralCharts GenerateGameObject(){
		GameObject go = new GameObject();
		GeneralCharts charts = go.AddComponent<GeneralCharts>();
		return charts;
	}

	public override void Init(StatsData gameStats) {

		int numModes = 8;

		// Modes
		Palette classic = StyleManager.palettesList[(int)PaletteName.Prototype5];
		Palette summerFire = StyleManager.palettesList[(int)PaletteName.Tropical];
		Color[] modeColor = new Color[numModes];

		modeColor[(int)Game.Mode.Coop]        	 = classic.players[0];
		modeColor[(int)Game.Mode.TrialsSingle]  		 = classic.players[1];
		modeColor[(int)Game.Mode.Challenges]         = classic.players[2];
		modeColor[(int)Game.Mode.DeathMatch]             = classic.players[3];
		modeColor[(int)Game.Mode.Zones]    	 = summerFire.players[0];
		modeColor[(int)Game.Mode.Runner]  		 = summerFire.players[1];

		string[] modesName = new string[numModes];
		for (int i = 0; i < modesName.Length; i++) {
			// Each index from 0 to 7 must be a Game.Mode value. For a missing value GetName
			// returns null and ToLower throws.
			modesName[i] = System.Enum.GetName(typeof(Game.Mode), i).ToLower();
		}

		// The grid is 2 by 8. The base fills rows 0 to 4 with its ten mode charts, so row 5 is
		// free for the two pie charts placed below.
		Init(gameStats.modesStats, modeColor, modesName, classic.special, 2, 8);

		int palettesCount = gameStats.paletteTime.Length;
		string[] paletteNames = new string[palettesCount];
		Color[] paletteColors = new Color[palettesCount];
		for (int i = 0; i < palettesCount; i++) {
			// Palette slot i takes its label from PaletteName value i and its colour from the
			// background of palettesList[i]. paletteTime, the enum and palettesList must therefore
			// line up index by index.
			paletteNames[i] = System.Enum.GetName(typeof(PaletteName), i).ToLower();
			paletteColors[i] = StyleManager.palettesList[i].background;
		}

		paletteTime = PieChart.GenerateGameObject();
		paletteTime.Init("palette time", gameStats.paletteTime, paletteNames, paletteColors, classic.special, lemon.ValueFormat.Mode.TimeDHMS);

		// Game
		string[] statusNames = new string[]{
			"menu",
			"game",
			"pause",
			"result screen"
		};

		Palette classicBackground = StyleManager.palettesList[(int)PaletteName.Prototype5];

		float[] statusTimes = GenerateStatusTimeValues(gameStats);

		statusTime = PieChart.GenerateGameObject();
		statusTime.Init("status time", statusTimes, statusNames, classicBackground.players, classic.special, lemon.ValueFormat.Mode.TimeDHMS);

		SetObject(0, 5, paletteTime);
		SetObject(1, 5, statusTime);

	}

	/// <summary>
	/// This overloads the base UpdateValues rather than overriding it. It relies on Init having
	/// created paletteTime and statusTime.
	/// </summary>
	public void UpdateValues(StatsData stats) {
		base.UpdateValues(stats.modesStats);
		paletteTime.UpdateValues(stats.paletteTime);
		statusTime.UpdateValues(GenerateStatusTimeValues(stats));

	}

	float[] GenerateStatusTimeValues(StatsData stats) {
		float[] statusTimes = new float[4];
		statusTimes[0] = stats.menuStats.time;
		statusTimes[1] = 0;
		// The game slice is the sum of every mode's totalTimePlayed. For example, modes with 120 s
		// and 30 s give 150 s.
		for (int i = 0; i < stats.modesStats.Length; i++) {
			statusTimes[1] += stats.modesStats[i].totalTimePlayed;
		}
		statusTimes[2] = stats.timePaused;
		statusTimes[3] = stats.scoreScreenTime;

		return statusTimes;
	}


}}

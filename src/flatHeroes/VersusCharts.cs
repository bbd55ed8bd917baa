/*
 * Fills the shared mode chart grid with versus statistics, one entry per scenario size. The
 * entries use the first four player colours of the Minimal palette on a 2 by 8 grid.
 */
using UnityEngine;

namespace flatHeroes {
public class VersusCharts : ModesComparation {
	
	public VersusCharts() {}
	
	public new static VersusCharts GenerateGameObject(){
		GameObject go = new GameObject();
		VersusCharts charts = go.AddComponent<VersusCharts>();
		return charts;
	}
	
	public override void Init(StatsData gameStats) {
		
		// Slots 0 to 3 get colours, and the names come from the ScenarioSize values 0 to 3.
		int numModes = 4;
		
		// Modes
		Palette easy = StyleManager.palettesList[(int)PaletteName.Minimal];
		Color[] modeColor = new Color[numModes];
		
		modeColor[0] = easy.players[0];
		modeColor[1] = easy.players[1];
		modeColor[2] = easy.players[2];
		modeColor[3] = easy.players[3];
		
		string[] modesName = new string[numModes];
		for (int i = 0; i < modesName.Length; i++) {
			// Unlike the general charts, these names are not lowercased.
			modesName[i] = System.Enum.GetName(typeof(ScenarioArea.ScenarioSize), i);
		}
		
		Init(gameStats.versusStats.modesStats, modeColor, modesName, easy.special, 2, 8);
		
	}
	

}}

/*
 * Lays out ten per-mode comparison charts, five pie charts and five bar charts, on a Grid and
 * feeds them from an array of ModeStats. The detailed Init sets the grid cell settings and creates
 * one chart per Charts value. It fills each chart with one value per mode, read through GetValue,
 * and places the charts two per row. UpdateValues repeats the same GetValue pass, so the order of
 * the Charts enum ties together chart creation, value lookup and grid placement. Subclasses
 * override the StatsData Init to choose colours, names and grid size.
 */
using UnityEngine;

namespace flatHeroes {
public class ModesComparation : Grid {
	public enum Charts {
		totalTimePlayed,
		averageMatchTime,
		matchsStarted,
		matchsFinished,
		matchsAborts,
		abortAverageTime,
		matchsRestarts,
		restartAverageTime,
		restartMinTime,
		restartMaxTime,

		Count
	}

	/// <summary>
	/// Holds one chart per Charts value, indexed by the enum. The detailed Init sets it, and
	/// UpdateValues reads it, so UpdateValues needs Init to have run.
	/// </summary>
	Chart[] m_charts;

	public ModesComparation() {}

	public static ModesComparation GenerateGameObject(){
		GameObject go = new GameObject();
		ModesComparation modesComparation = go.AddComponent<ModesComparation>();
		return modesComparation;
	}

	public virtual void Init(StatsData gameStats) {

		int numModes = 8;

		// Modes
		Color[] modeColor = new Color[numModes];
		modeColor[(int)Game.Mode.Coop]        	 = Color.red;
		modeColor[(int)Game.Mode.TrialsSingle]          = Color.green;

		string[] modesName = System.Enum.GetNames(typeof(Game.Mode));

		// The base version uses a 2 by 5 grid, exactly enough for the ten charts placed two per
		// row.
		Init(gameStats.modesStats, modeColor, modesName, Color.white, 2, 5);


	}

	public void Init(StatsData.ModeStats[] modesStats, Color[] modeColors, string[] modesName, Color textColor, int numCols, int numRows) {
		cellWidth = 7;
		cellHeigth = 4;
		showCenterPoint = Vector3.zero;
		showDelayFactor = 0.04f;

		Init(numCols, numRows);

		m_charts = new Chart[(int)Charts.Count];

		m_charts[(int)Charts.totalTimePlayed] 	= PieChart.GenerateGameObject();;
		m_charts[(int)Charts.averageMatchTime] 	= PieChart.GenerateGameObject();
		m_charts[(int)Charts.matchsStarted]    	= BarChart.GenerateGameObject();
		m_charts[(int)Charts.matchsFinished]    	= BarChart.GenerateGameObject();
		m_charts[(int)Charts.matchsAborts]         = BarChart.GenerateGameObject();
		m_charts[(int)Charts.abortAverageTime] 	= PieChart.GenerateGameObject();
		m_charts[(int)Charts.matchsRestarts]    	= BarChart.GenerateGameObject();
		m_charts[(int)Charts.restartAverageTime] 	= PieChart.GenerateGameObject();
		m_charts[(int)Charts.restartMinTime] 		= BarChart.GenerateGameObject();
		m_charts[(int)Charts.restartMaxTime] 		= BarChart.GenerateGameObject();

		int numModes = modesStats.Length;

		// The same buffer, sized to the number of modes, is refilled for each chart before that
		// chart's Init is called with it.
		float[] values = new float[numModes];

		for (int i = 0; i < (int)Charts.Count; i++) {
			Charts chart = (Charts)i;
			for (int j = 0; j < numModes; j++) {
				values[j] = GetValue(modesStats, chart, j);

			}

			// Pie charts receive the mode names as labels and format their values as days, hours,
			// minutes and seconds. Bar charts get only the values and colours.
			switch (chart) {
			case Charts.totalTimePlayed:
				PieChart pieChartTotalTimePlayed = m_charts[i] as PieChart; 
				pieChartTotalTimePlayed.Init("time played", values, modesName, modeColors, textColor, lemon.ValueFormat.Mode.TimeDHMS);
				break;
			case Charts.averageMatchTime:
				PieChart pieChartAverageTimePlayed  = m_charts[i] as PieChart; 
				pieChartAverageTimePlayed.Init("average match time", values, modesName, modeColors, textColor, lemon.ValueFormat.Mode.TimeDHMS);
			break;
			case Charts.matchsStarted:
				BarChart barChartMatchStarted  = m_charts[i] as BarChart; 
				barChartMatchStarted.Init("matches started", values, modeColors, textColor);
	    	break;
			case Charts.matchsFinished:
				BarChart barChartMatchFinished = m_charts[i] as BarChart; 
				barChartMatchFinished.Init("matches finished", values, modeColors, textColor);
			break;
			case Charts.matchsAborts:
				BarChart barChartMatchAborts   = m_charts[i] as BarChart; 
				barChartMatchAborts.Init("matches aborted", values, modeColors, textColor);
			break;
			case Charts.abortAverageTime:
				PieChart pieChartAverageAbort   = m_charts[i] as PieChart;  
				pieChartAverageAbort.Init("average abort time", values, modesName, modeColors, textColor, lemon.ValueFormat.Mode.TimeDHMS);
				break;
			case Charts.matchsRestarts:
				BarChart numRestatartsBarcChart = m_charts[i] as BarChart; 
				numRestatartsBarcChart.Init("matches restarted", values, modeColors, textColor);
			break;
			case Charts.restartAverageTime:
				PieChart averageRestartsPieChart  = m_charts[i] as PieChart;  
				averageRestartsPieChart.Init("average restart time", values, modesName, modeColors, textColor, lemon.ValueFormat.Mode.TimeDHMS);
			break;
			case Charts.restartMinTime:
				BarChart minBarChart    = m_charts[i] as BarChart;
				minBarChart.Init("restart min time", values, modeColors, textColor);
			break;
			case Charts.restartMaxTime:
				BarChart maxBarChart 		= m_charts[i] as BarChart; 
				maxBarChart.Init("restart max time", values, modeColors, textColor);
			break;

			}
		}

		int index = 0;
		// Row i gets chart 2i in column 0 and chart 2i+1 in column 1. For example, row 0 holds
		// totalTimePlayed and averageMatchTime, and row 4 holds restartMinTime and restartMaxTime.
		// The grid needs at least two columns and five rows.
		for (int i = 0; i < 5; i++) {
			SetObject(0, i, m_charts[index++]);
			SetObject(1, i, m_charts[index++]);
		}

	}

	/// <summary>
	/// Recomputes every chart's values in the same Charts order as Init and passes each chart the
	/// refilled buffer. It must follow Init, since it updates the charts Init created.
	/// </summary>
	public virtual void UpdateValues(StatsData.ModeStats[] modesStats) {

		int numModes = modesStats.Length;

		float[] values = new float[numModes];
		for (int i = 0; i < (int)Charts.Count; i++) {
			for (int j = 0; j < numModes; j++) {
				values[j] = GetValue(modesStats, (Charts)i, j);
			
			}
			m_charts[i].UpdateValues(values);
		}

	}

	/// <summary>
	/// Maps one Charts entry to the matching ModeStats field for the mode at index. A null entry
	/// reads as 0, so a mode without stats still gets a zero slot.
	/// </summary>
	float GetValue(StatsData.ModeStats[] modesStats, Charts chart, int index) {
		if (modesStats[index] == null) {
			return 0;
		}

		switch (chart) {
		case Charts.totalTimePlayed:
			return modesStats[index].totalTimePlayed;
		case Charts.averageMatchTime:
			return modesStats[index].matchAverageTime;
		case Charts.matchsStarted: 
			return modesStats[index].numGamesStarted;
		case Charts.matchsFinished: 
			return modesStats[index].numGamesFinished;
		case Charts.matchsAborts: 
			return modesStats[index].numAborts;
		case Charts.abortAverageTime: 
			return modesStats[index].abortAverageTime;
		case Charts.matchsRestarts:
			return modesStats[index].numRestarts;
		case Charts.restartAverageTime: 
			return modesStats[index].restartAverageTime;
		case Charts.restartMinTime: 
			// A restartMinTime of positive infinity is charted as 0, so the chart receives a
			// finite value.
			if (modesStats[index].restartMinTime == float.PositiveInfinity) {
				return 0;
			} else {
				return modesStats[index].restartMinTime;
			}
		case Charts.restartMaxTime: 
			return modesStats[index].restartMaxTime;

		// Reached only for a value without a case, such as Count. It logs the error and charts 0.
		default:
			Debug.LogError("Value for chat: "+chart+" is not implemented");
			return 0;

		}


	}

}}

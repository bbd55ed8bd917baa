/*
 * Keeps integer scores ordered from highest to lowest and capped at 25 entries. AddScore inserts
 * each score in place and drops the lowest once the list is over the cap, and GetScore reads a
 * score by rank.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

public class ScoreRecords {
	List<int> m_scores;
	int m_maxRecords = 25;

	public ScoreRecords() {
		m_scores = new List<int>();
	}

	public int numScores {
		get {
			return m_scores.Count;
		}
	}

	public void AddScore( int score ) {
		int scoreCount = m_scores.Count;

		bool found = false;
		int insertionIndex = 0;
		// Stops at the first strictly smaller score, so a new score equal to existing ones goes
		// after them.
		while ( !found && insertionIndex < scoreCount ) {
			found = m_scores[insertionIndex] < score;
			if ( !found )
				++insertionIndex;
		}
		

		m_scores.Insert( insertionIndex, score );

		if ( m_maxRecords != -1 && m_scores.Count > m_maxRecords ) {
			m_scores.RemoveAt( m_scores.Count - 1 );
		}
	}

	public int GetScore( int index ) {
		return m_scores[index];
	}
}

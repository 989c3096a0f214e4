/*
 * Stores the single best result as a "level|score" string under one PlayerPrefs key. Awake loads
 * it, the Get and IsBest methods read it, and UpdateBest overwrites and saves it.
 */
using UnityEngine;

public class ScoreData {
	public int level;
	public int score;
	
	public ScoreData(int level, int score) {
		this.level = level;
		this.score = score;
	}
	
	/// <summary>
	/// A string without '|' is read as a score at level 1, and int.Parse throws on any non-numeric
	/// part.
	/// </summary>
	public ScoreData(string s) {
		var list = s.Split('|');
		if(list.Length == 1) {
			level = 1;
			score = int.Parse(list[0]);
		}else{
			level = int.Parse(list[0]);
			score = int.Parse(list[1]);
		}
	}
	
	public override string ToString ()
	{
		return string.Format("{0}|{1}", level, score);
	}
}

public class ScoreManager : Singleton<ScoreManager> {
	
	private ScoreData bestScore;

	private readonly string key = "puzzle.score.list";

	void Awake() {
		Load();
	}

	private void Load() {
		string v = PlayerPrefs.GetString(key, string.Empty);
		if(v.Length > 0) {
			bestScore = new ScoreData(v);
		}else{
			bestScore = new ScoreData(1, 0);
		}
	}

	private void Save() {

		if(bestScore == null) return;

		PlayerPrefs.SetString(key, bestScore.ToString());
	}

	public int GetBestScore() {
		if(bestScore == null) {
			return 0;
		}

		return bestScore.score;
	}

	public bool IsBestScore(int score) {
		if(bestScore == null) {
			return true;
		}
		
		// The new score must be strictly greater, so equalling the best does not count.
		return bestScore.score < score;
		
	}

	public int GetBestLevel() {
		if(bestScore == null) {
			return 1;
		}
		
		return bestScore.level;
	}

	public bool IsBestLevel(int level) {
		if(bestScore == null) {
			return true;
		}
		
		return bestScore.level < level;
		
	}

	/// <summary>
	/// Both values are replaced without comparison, so a lower score passed here overwrites a
	/// higher stored one.
	/// </summary>
	public void UpdateBest(int level, int score) {
		if(bestScore == null) {
			bestScore = new ScoreData(1, 0);
		}

		bestScore.level = level;
		bestScore.score = score;

		Save();
	}

}

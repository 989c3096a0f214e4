/*
 * Keeps one game's statistics. UpdateRecord advances play time, and AddScore, AddCombo, SetMiss
 * and the counters grow the tallies. isTimeOut compares play time with a limit that shrinks as the
 * level rises, and removing 100 blocks within a level raises it and restarts the clock.
 */
using UnityEngine;
public class Record : MonoBehaviour {
	
	public SecFloat playTime;

	public SecInt score;
	public SecInt maxCombo;
	public SecInt combo;
	
	/// <summary>
	/// Obsolete with error set to true, so any use of these members fails to compile.
	/// </summary>
	[System.Obsolete("fever deprecated", true)]
	public SecInt feverCombo;

	public SecInt missCount;

	[System.Obsolete("item point deprecated", true)]
	public SecInt itemPoint;

	public SecInt removeCount;
	public SecInt matchCount;
	public SecInt bombCount;

	public SecInt level;
	public SecInt levelScore;

	public Record() {
		Init();
	}

	public void Init() {
		playTime = 0f;

		score = 0;
		maxCombo = 0;
		combo = 0;
		removeCount = 0;
		missCount = 0;

		level = 1;
		levelScore = 0;

		matchCount = 0;
		bombCount = 0;

	}

	public void UpdateRecord(float delta) {
		playTime += delta;

	}

	public bool isTimeOut {
		get {
			return playTime >= TimeLimit;
		}
	}

	public float TimeLimit {
		get {
			// Rule.PlayTime minus 2 per level above 1, never under 30: with 60, level 6 gives 50
			// and level 20 gives 30.
			return Mathf.Max(30f, Singleton<Rule>.Instance.PlayTime - (level - 1) * 2);
		}
	}

	public int AddScore(int cnt, bool fever) {
		int bef = score;

		// The table score is multiplied by level, then 50 is added per combo step above 1: a base
		// of 100 at level 2 with combo 3 yields 300.
		var base_s = PuzzleTable.Instance.score.Get(cnt, fever);
		// レベル補正
		base_s *= level;
		// コンボ補正
		base_s += (combo - 1) * 50;

		score += base_s;
		
		removeCount += cnt;

		levelScore += cnt;
		// Any count above 100 is dropped when levelScore resets.
		if(levelScore >= 100) {
			SoundControl.PlayFxs ("levelup");
			level++;

			levelScore = 0;

			// プレイタイムをリセット
			playTime = 0f;
		}
		
		return score - bef;
	}

	public int AddCombo(bool fever) {
		combo += 1;
		maxCombo = Mathf.Max(combo, maxCombo);

		
		return combo;
	}

	public void SetMiss() {
		missCount += 1;

		// 一定数ミスったらコンボキャンセル
		if(missCount > Singleton<Rule>.Instance.MaxMissCount) {
			CancelCombo();
		}
	}

	public void CancelCombo() {
		combo = 0;
		missCount = 0;
	}

	[System.Obsolete("fever deprecated", true)]
	public void InitFeverCombo() {
	}

	[System.Obsolete("item point deprecated", true)]
	public bool AddItemPoint(int cnt) {
		return false;
	}

	[System.Obsolete("item point deprecated", true)]
	public void SubItemPoint() {

	}

	[System.Obsolete("item point deprecated", true)]
	public bool isItemPointFull {
		get {
			return false;
		}
	}

	[System.Obsolete("item point deprecated", true)]
	public void UseItemPoint() {

	}

	[System.Obsolete("fever deprecated", true)]
	public bool isFever {
		get {
			return false;
		}
	}

	public void AddMatch() {
		matchCount = matchCount + 1;
	}

	public void AddBomb() {
		bombCount = bombCount + 1;
	}
}

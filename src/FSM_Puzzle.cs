/*
 * The states of one puzzle round, each holding its manager and reading the board's record. INIT
 * resets the record, fills the board and moves to READY. READY shows ready, and after 1 s shows go
 * and starts PLAY. PLAY advances the record clock until time runs out, then shows time over and
 * moves to BONUS. BONUS waits 1.5 s before RESULT, which stores any new best and shows game over.
 * PAUSE holds the clock until a press.
 */
using UnityEngine;

public class FSM_Puzzle : FSM_State<PuzzleState> {
	protected readonly PuzzleManager manager;

	public FSM_Puzzle(PuzzleManager manager, PuzzleState type) : base(type) {
		this.manager = manager;
	}

	protected Record record {
		get { return manager.board.record; }
	}
}

public class Puzzle_Init : FSM_Puzzle {
	public Puzzle_Init(PuzzleManager manager) : base(manager, PuzzleState.INIT) {
	}

	public override void Enter() {
		record.Init();
		manager.board.Fill();
		manager.state = PuzzleState.READY;
	}
}

public class Puzzle_Ready : FSM_Puzzle {
	public const float ReadyTime = 1f;
	public const float GoTime = 0.5f;

	public Puzzle_Ready(PuzzleManager manager) : base(manager, PuzzleState.READY) {
	}

	public override void Enter() {
		manager.Show("ready", ReadyTime);
		// The move to PLAY waits on a LeanTween timer of ReadyTime, the same second the ready
		// banner is shown.
		LeanTween.delayedCall(ReadyTime, () => {
			manager.Show("go", GoTime);
			manager.state = PuzzleState.PLAY;
		});
	}
}

public class Puzzle_Play : FSM_Puzzle {
	public Puzzle_Play(PuzzleManager manager) : base(manager, PuzzleState.PLAY) {
	}

	public override void Update() {
		record.UpdateRecord(Time.deltaTime);
		if(record.isTimeOut) {
			manager.Show("timeover", Puzzle_Bonus.TimeOverTime);
			manager.state = PuzzleState.BONUS;
		}
	}
}

/// <summary>
/// The clock stands still; a touch is the one way back to PLAY.
/// </summary>
public class Puzzle_Pause : FSM_Puzzle {
	public Puzzle_Pause(PuzzleManager manager) : base(manager, PuzzleState.PAUSE) {
	}

	public override void Update() {
		if(Input.GetMouseButtonDown(0))
			manager.state = PuzzleState.PLAY;
	}
}

public class Puzzle_Bonus : FSM_Puzzle {
	public const float TimeOverTime = 1.5f;

	public Puzzle_Bonus(PuzzleManager manager) : base(manager, PuzzleState.BONUS) {
	}

	public override void Enter() {
		LeanTween.delayedCall(TimeOverTime, () => {
			manager.state = PuzzleState.RESULT;
		});
	}
}

public class Puzzle_Result : FSM_Puzzle {
	public const float GameOverTime = 3f;

	public Puzzle_Result(PuzzleManager manager) : base(manager, PuzzleState.RESULT) {
	}

	public override void Enter() {
		var best = ScoreManager.Instance;
		int score = record.score;
		int level = record.level;
		// When either best is beaten, both are rewritten with the larger of old and new. For
		// example, a best of 5000 at level 4 and a new 4000 at level 5 store level 5 and score
		// 5000.
		if(best.IsBestScore(score) || best.IsBestLevel(level))
			best.UpdateBest(Mathf.Max(level, best.GetBestLevel()), Mathf.Max(score, best.GetBestScore()));

		manager.Show("gameover", GameOverTime);
	}
}

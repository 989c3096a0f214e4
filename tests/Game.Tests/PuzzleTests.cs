using UnityEngine;
using Xunit;

public class PuzzleTests : EngineTest
{
	/// <summary>
	/// A drag that starts here and moves right is expected to swap block (0, 0) rightwards, giving
	/// Arrange's run.
	/// </summary>
	static readonly Vector3 origin = new Vector3(100, 100, 0);

	PuzzleManager BuildScene()
	{
		Application.LoadLevel("Puzzle");
		Make<Rule>("Rule");
		var board = new GameObject("Board");
		board.transform.position = origin;
		var go = new GameObject("PuzzleManager");
		var manager = go.AddComponent<PuzzleManager>();
		manager.board = board.AddComponent<Board>();
		manager.board.record = go.AddComponent<Record>();
		manager.scene = go.AddComponent<PuzzleScene>();
		// The panels start inactive so activeSelf asserts show that the manager turned them on.
		manager.ready = Hidden("Ready");
		manager.go = Hidden("Go");
		manager.timeover = Hidden("TimeOver");
		manager.gameover = Hidden("GameOver");
		Make<TouchManager>("TouchManager").target = go;
		return manager;
	}

	static GameObject Hidden(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	Board BuildBoard()
	{
		Make<Rule>("Rule");
		PuzzleTable.Instance.Init();
		var board = Make<Board>("Board");
		board.record = board.gameObject.AddComponent<Record>();
		board.Fill();
		return board;
	}

	/// <summary>
	/// A board with no run, where swapping (0, 0) right makes the run (1..3, 0); with cascade, the
	/// drop that follows makes the run (2..4, 0).
	/// </summary>
	static void Arrange(Board board, bool cascade = false)
	{
		// Neighbours differ by 1 mod 5 along a row and by 2 along a column, so no three in a line
		// match; row 0 starts 0,1,2,3,4.
		foreach (var b in board.blocks)
			b.kind = (b.x + 2 * b.y) % 5;
		// Row 0 now reads 3,1,3,3,4; swapping the first two gives 1,3,3,3.
		board.blocks[0, 0].kind = board.blocks[2, 0].kind = board.blocks[3, 0].kind = 3;
		if (cascade)
			board.blocks[2, 1].kind = board.blocks[3, 1].kind = 4;
	}

	/// <summary>
	/// Indexes by x * 8 + y, so it assumes columns of 8 blocks; used to compare snapshots.
	/// </summary>
	static int[] Kinds(Board board)
	{
		var kinds = new int[board.blocks.Length];
		foreach (var b in board.blocks)
			kinds[b.x * 8 + b.y] = b.kind;
		return kinds;
	}

	/// <summary>
	/// Press, move and release each get their own frame, so touch handling sees them in that order.
	/// </summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Input.PressMouse(from);
		Frames(1);
		Input.mousePosition = to;
		Frames(1);
		Input.ReleaseMouse(to);
		Frames(1);
	}

	[Fact]
	public void GamePlaysFromReadyToResultAndMenu()
	{
		var manager = BuildScene();
		var record = manager.board.record;
		Frames(2);
		Assert.Equal(PuzzleState.READY, manager.state);
		Assert.True(manager.ready.activeSelf);
		// By 33 frames, about 1.1 s at 1/30 s each, the ready phase must be over.
		Frames(31);
		Assert.Equal(PuzzleState.PLAY, manager.state);
		Assert.True(manager.go.activeSelf);
		Assert.False(manager.ready.activeSelf);

		Arrange(manager.board);
		Drag(origin, origin + new Vector3(60, 5, 0));
		Frames(10);
		Assert.True(record.score >= 100);
		Assert.True(record.removeCount >= 3);

		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal(PuzzleState.PAUSE, manager.state);
		float played = record.playTime;
		// Of the drag's three frames exactly two are expected to add play time, 2/30 s to three
		// decimals.
		Drag(origin, origin + new Vector3(0, 90, 0));
		Assert.Equal(PuzzleState.PLAY, manager.state);
		Assert.Equal(played + 2f / 30f, record.playTime, 3);

		for (int i = 0; i < 2000 && manager.state == PuzzleState.PLAY; i++)
			Frames(1);
		Assert.Equal(PuzzleState.BONUS, manager.state);
		Assert.True(manager.timeover.activeSelf);
		Frames(46);
		Assert.Equal(PuzzleState.RESULT, manager.state);
		Assert.True(manager.gameover.activeSelf);
		Assert.Equal((int)record.score, ScoreManager.Instance.GetBestScore());

		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(manager == null);
	}

	[Fact]
	public void FillMakesNoRun()
	{
		var board = BuildBoard();
		foreach (var b in board.blocks)
		{
			// Each block checks the two before it in its row and column, which covers every run of
			// three.
			Assert.False(b.x >= 2 && board.blocks[b.x - 1, b.y].kind == b.kind && board.blocks[b.x - 2, b.y].kind == b.kind);
			Assert.False(b.y >= 2 && board.blocks[b.x, b.y - 1].kind == b.kind && board.blocks[b.x, b.y - 2].kind == b.kind);
		}
	}

	[Fact]
	public void SwapThatMakesARunRemovesAndScoresIt()
	{
		var board = BuildBoard();
		Arrange(board);
		board.HoldBlock(board.blocks[0, 0]);
		board.Swap(0);
		Assert.False(board.canRemove);
		Frames(5);
		Assert.True(board.canRemove);
		Assert.False(board.isStable);
		Assert.Equal(1, (int)board.record.matchCount);
		Assert.True(board.record.score >= 100);
		Assert.Equal(1, board.blocks[0, 0].kind);
		for (int i = 0; i < 300 && !board.isStable; i++)
			Frames(1);
		Assert.True(board.isStable);
	}

	[Fact]
	public void SwapWithoutRunIsUndoneAndMissesCancelTheCombo()
	{
		var board = BuildBoard();
		Arrange(board);
		board.record.combo = 2;
		var before = Kinds(board);
		// The same missed swap is made twice; each must be undone, and the misses should clear the
		// preset combo.
		for (int miss = 1; miss <= 2; miss++)
		{
			board.HoldBlock(board.blocks[4, 4]);
			board.Swap(2);
			Frames(5);
			Assert.Equal(before, Kinds(board));
		}
		Assert.Equal(0, (int)board.record.combo);
		Assert.Equal(0, (int)board.record.score);
	}

	[Fact]
	public void DropThatMakesARunCascades()
	{
		var board = BuildBoard();
		Arrange(board, true);
		board.HoldBlock(board.blocks[0, 0]);
		board.Swap(0);
		for (int i = 0; i < 300 && (board.record.matchCount < 2 || !board.isStable); i++)
			Frames(1);
		Assert.True(board.record.matchCount >= 2);
		Assert.True(board.record.maxCombo >= 2);
		Assert.True(board.isStable);
	}

	[Fact]
	public void SwapOffTheEdgeDoesNothing()
	{
		var board = BuildBoard();
		Arrange(board);
		var before = Kinds(board);
		board.HoldBlock(board.blocks[6, 0]);
		board.Swap(0);
		board.HoldBlock(board.blocks[0, 0]);
		board.Swap(3);
		Frames(5);
		Assert.True(board.canRemove);
		Assert.Equal(before, Kinds(board));
		// Swaps off the board are not counted as misses.
		Assert.Equal(0, (int)board.record.missCount);
	}

	[Fact]
	public void RecordScoresByLevelAndComboAndLevelsUp()
	{
		var record = BuildBoard().record;
		record.level = 3;
		record.combo = 4;
		Assert.Equal(450, record.AddScore(3, false));

		record.level = 1;
		record.UpdateRecord(59.9f);
		Assert.False(record.isTimeOut);
		// 97 blocks are expected to reach level 2, reset playTime and cut the limit to 58 s, which
		// 58 s then reaches.
		record.AddScore(97, false);
		Assert.Equal(2, (int)record.level);
		Assert.Equal(0f, (float)record.playTime);
		Assert.Equal(58f, record.TimeLimit);
		record.UpdateRecord(58f);
		Assert.True(record.isTimeOut);

		record.level = 16;
		Assert.Equal(30f, record.TimeLimit);
	}
}

using System;

public class ScoreTable {
	private readonly int first;
	private readonly int[,] rows;

	public ScoreTable(int first, int[,] rows) {
		this.first = first;
		this.rows = rows;
	}

	/// <summary>
	/// Counts past the last row take the last row; counts below the first give 0.
	/// </summary>
	public int Get(int cnt, bool fever) {
		if(cnt < first) return 0;
		return rows[Math.Min(cnt - first, rows.GetLength(0) - 1), fever ? 1 : 0];
	}
}

public class PuzzleTable : SingletonClass<PuzzleTable> {
	public ScoreTable score;

	/// <summary>
	/// Base points by removed count, from 3 up; the second column is fever's, deprecated.
	/// </summary>
	public void Init() {
		score = new ScoreTable(3, new int[,] {
			{ 100, 200 },
			{ 150, 300 },
			{ 200, 400 },
			{ 300, 600 },
			{ 400, 800 },
			{ 500, 1000 },
		});
	}
}

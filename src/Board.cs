using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rule.W x Rule.H blocks, (0, 0) at the board's position and y growing upward. The blocks stay in
/// place; removing and dropping move kinds between them.
/// </summary>
public class Board : MonoBehaviour {
	public const int Kinds = 5;
	private const int Empty = -1;

	// 0 right, 1 left, 2 up, 3 down.
	private static readonly int[] DX = { 1, -1, 0, 0 };
	private static readonly int[] DY = { 0, 0, 1, -1 };

	public Record record;
	public Block[,] blocks;

	private Block held;
	private bool removable = true;
	private bool stable = true;

	public bool canRemove {
		get { return removable; }
	}

	public bool isStable {
		get { return stable; }
	}

	public bool isTimeOut {
		get { return record.isTimeOut; }
	}

	private Rule rule {
		get { return Singleton<Rule>.Instance; }
	}

	/// <summary>
	/// Makes the blocks on first use, then gives every block a random kind that starts no run.
	/// </summary>
	public void Fill() {
		int size = rule.BlockSize;
		if(blocks == null) {
			blocks = new Block[rule.W, rule.H];
			for(int x = 0; x < rule.W; x++) {
				for(int y = 0; y < rule.H; y++) {
					var go = new GameObject(string.Format("Block({0},{1})", x, y));
					go.transform.SetParent(transform);
					go.transform.position = transform.position + new Vector3(x * size, y * size, 0f);
					go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
					var block = go.AddComponent<Block>();
					block.x = x;
					block.y = y;
					blocks[x, y] = block;
				}
			}
		}

		foreach(var block in blocks)
			block.kind = Empty;
		foreach(var block in blocks) {
			do {
				block.kind = Random.Range(0, Kinds);
			} while(InRun(block));
		}
		held = null;
		removable = true;
		stable = true;
	}

	public void HoldBlock(Block block) {
		held = block;
	}

	/// <summary>
	/// Swaps the held block with its neighbour; after Rule.SwapSpeed the runs it made are removed,
	/// or, with none, the swap is undone and counts a miss.
	/// </summary>
	public void Swap(int dir) {
		var a = held;
		held = null;
		if(a == null) return;

		int x = a.x + DX[dir];
		int y = a.y + DY[dir];
		if(!Inside(x, y)) return;

		var b = blocks[x, y];
		Exchange(a, b);
		removable = false;
		LeanTween.delayedCall(rule.SwapSpeed, () => {
			if(FindRuns().Count == 0) {
				Exchange(a, b);
				record.SetMiss();
			} else {
				Remove();
			}
			removable = true;
		});
	}

	/// <summary>
	/// Removes every run and scores it, drops the columns and refills them, then does the same
	/// after Rule.DropSpeed until no run is left.
	/// </summary>
	private void Remove() {
		var runs = FindRuns();
		if(runs.Count == 0) {
			stable = true;
			return;
		}

		record.AddCombo(false);
		record.AddScore(runs.Count, false);
		record.AddMatch();

		foreach(var block in runs)
			block.kind = Empty;
		Drop();

		stable = false;
		LeanTween.delayedCall(rule.DropSpeed, Remove);
	}

	private void Drop() {
		for(int x = 0; x < rule.W; x++) {
			int to = 0;
			for(int y = 0; y < rule.H; y++) {
				if(blocks[x, y].kind != Empty)
					blocks[x, to++].kind = blocks[x, y].kind;
			}
			for(; to < rule.H; to++)
				blocks[x, to].kind = Random.Range(0, Kinds);
		}
	}

	private List<Block> FindRuns() {
		var runs = new List<Block>();
		foreach(var block in blocks) {
			if(InRun(block))
				runs.Add(block);
		}
		return runs;
	}

	private bool InRun(Block block) {
		return RunLength(block, 1, 0) >= rule.RemoveGroupCount || RunLength(block, 0, 1) >= rule.RemoveGroupCount;
	}

	/// <summary>
	/// The number of blocks of the same kind in a line through the block along (dx, dy).
	/// </summary>
	private int RunLength(Block block, int dx, int dy) {
		int n = 1;
		for(int x = block.x + dx, y = block.y + dy; Inside(x, y) && blocks[x, y].kind == block.kind; x += dx, y += dy)
			n++;
		for(int x = block.x - dx, y = block.y - dy; Inside(x, y) && blocks[x, y].kind == block.kind; x -= dx, y -= dy)
			n++;
		return n;
	}

	private bool Inside(int x, int y) {
		return x >= 0 && y >= 0 && x < rule.W && y < rule.H;
	}

	private static void Exchange(Block a, Block b) {
		int kind = a.kind;
		a.kind = b.kind;
		b.kind = kind;
	}
}

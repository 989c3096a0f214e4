/// <summary>
/// Phases of a puzzle round, driven by the FSM_Puzzle states.
/// </summary>
public enum PuzzleState {
	NONE,
	INIT,
	READY,
	PLAY,
	PAUSE,
	BONUS,
	RESULT
}

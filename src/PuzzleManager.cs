/*
 * Runs one puzzle session as a state machine. Start builds the state table and enters INIT a frame
 * later, and Update advances the current state every frame. Touch callbacks turn taps and drags
 * into Board calls only while in PLAY with a stable board that is not timed out and can remove.
 * The back key pauses during PLAY or returns to the menu from RESULT, and Show briefly displays
 * one of four overlay objects.
 */
using UnityEngine;
using System.Collections;

public class PuzzleManager : FSM_Manager<PuzzleState> {

	public PuzzleScene scene;
	public Board board;

	public GameObject ready;
	public GameObject go;
	public GameObject timeover;
	public GameObject gameover;

	/// <summary>
	/// Maps each PuzzleState to its handler: NONE gets a generic FSM_Puzzle, and each other state
	/// gets its own class. Start calls this before the first state change.
	/// </summary>
	protected override void InitFSM() 
	{
		AddFSM(PuzzleState.NONE, 	new FSM_Puzzle(this, PuzzleState.NONE));
		AddFSM(PuzzleState.INIT, 	new Puzzle_Init(this));
		AddFSM(PuzzleState.READY, 	new Puzzle_Ready(this));
		AddFSM(PuzzleState.PLAY, 	new Puzzle_Play(this));
		AddFSM(PuzzleState.PAUSE, 	new Puzzle_Pause(this));
		AddFSM(PuzzleState.BONUS, 	new Puzzle_Bonus(this));
		AddFSM(PuzzleState.RESULT, 	new Puzzle_Result(this));

	}

	private void OnTouchBegan( GameObject[] list ) {
		if(state != PuzzleState.PLAY) return;
		// The local go hides the go overlay field inside this handler.
		var go = list[0];

		if(go == null) return;

		if(state != PuzzleState.PLAY) return;
		if(board.isTimeOut) return;

		if (!board.canRemove) return;
		if(!board.isStable) return;

		var block = go.GetComponent<Block>();
		if(block == null) return;

		board.HoldBlock(block);
	}

	private void OnTouchMoved( GameObject[] list ) {
		if(state != PuzzleState.PLAY) return;
		var go = list[0];

		if(go == null) return;
		if(state != PuzzleState.PLAY) return;
		if(board.isTimeOut) return;
		if (!board.canRemove) return;
		if(!board.isStable) return;

		var block = go.GetComponent<Block>();
		if(block == null) return;

		// Each axis counts only at 10 or more, and the vertical check runs second, so it wins: a
		// drag of (15, -12) gives 0, then 3. Below 10 on both axes dir stays -1 and no swap
		// happens.
		var delta = TouchManager.inst.drag;
		var dir = -1;
		if(Mathf.Abs(delta.x) >= 10f) {

			if(delta.x > 0f)
				dir = 0;
			else
				dir = 1;
		}
		
		if(Mathf.Abs(delta.y) >= 10f) {
			
			if(delta.y > 0f)
				dir = 2;
			else
				dir = 3;
		}
		
		if(dir >= 0)
			board.Swap(dir);
	}

	private void OnTouchEnd( GameObject[] list ) {
	}

	/// <summary>
	/// OnDestroy undoes this registration with the same handler.
	/// </summary>
	private void Awake()
	{
		// バックキー
		Ixvelor.UI.KeyHandler.Register(KeyCode.Escape, OnBackKey, 1000);

	}


	private IEnumerator Start() {
		PuzzleTable.Instance.Init();

		InitFSM();


		yield return null;

		state = PuzzleState.INIT;

		Singleton<Ixvelor.EveryplayHelper>.Instance.Start();

	}

	private void Update () {
		UpdateFSM();
	}

	private void OnDestroy() {
		// バックキー
		Ixvelor.UI.KeyHandler.UnRegister(KeyCode.Escape, OnBackKey);
	}

	/// <summary>
	/// Returns true when the key was handled and false in every other state.
	/// </summary>
	public bool OnBackKey()
	{

		if(state == PuzzleState.PLAY) {
			OnPause();
			return true;
		}

		if(state == PuzzleState.RESULT) {
			GoMenu();
			return true;
		}

		
		return false;
	}

	/// <summary>
	/// An unknown type or an unassigned overlay does nothing. Otherwise the overlay is hidden again
	/// after duration seconds by a delayed LeanTween call.
	/// </summary>
	public void Show(string type, float duration) {
		if(type == "ready") {
			if(ready != null) {
				ready.gameObject.SetActive(true);
				
				LeanTween.delayedCall(duration, ()=>{
					ready.gameObject.SetActive(false);
				});
			}

		}else if(type == "go") {
			if(go != null) {
				go.gameObject.SetActive(true);
				
				LeanTween.delayedCall(duration, ()=>{
					go.gameObject.SetActive(false);
				});
			}
		}else if(type == "timeover") {
			if(timeover != null) {
				timeover.gameObject.SetActive(true);
				
				LeanTween.delayedCall(duration, ()=>{
					timeover.gameObject.SetActive(false);
				});
			}
		}else if(type == "gameover") {
			if(gameover != null) {
				gameover.gameObject.SetActive(true);
				
				LeanTween.delayedCall(duration, ()=>{
					gameover.gameObject.SetActive(false);
				});
			}
		}
	}

	public void OnPause() {
		state = PuzzleState.PAUSE;
	}

	public void GoMenu() {
		state = PuzzleState.NONE;

		scene.GoMenu();
	}
}

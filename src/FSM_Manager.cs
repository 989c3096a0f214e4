/*
 * A generic state machine on a MonoBehaviour. Subclasses register one state per enum value in
 * InitFSM, call UpdateFSM each frame, and switch by assigning state. Values without a registered
 * state do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FSM_State<T> {
	public readonly T type;

	public FSM_State(T type) {
		this.type = type;
	}

	public virtual void Enter() {
	}

	public virtual void Update() {
	}

	public virtual void Exit() {
	}
}

public abstract class FSM_Manager<T> : MonoBehaviour {
	private readonly Dictionary<T, FSM_State<T>> states = new Dictionary<T, FSM_State<T>>();
	private T current;

	protected abstract void InitFSM();

	protected void AddFSM(T type, FSM_State<T> fsm) {
		states[type] = fsm;
	}

	protected void UpdateFSM() {
		FSM_State<T> fsm;
		if(states.TryGetValue(current, out fsm))
			fsm.Update();
	}

	/// <summary>
	/// Setting exits the old state, then enters the new one.
	/// </summary>
	public T state {
		get { return current; }
		set {
			FSM_State<T> fsm;
			if(states.TryGetValue(current, out fsm))
				fsm.Exit();
			// current changes before Enter runs, so an Enter that sets state again, as Puzzle_Init
			// does, exits its own state at once.
			current = value;
			if(states.TryGetValue(current, out fsm))
				fsm.Enter();
		}
	}
}

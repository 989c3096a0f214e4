/*
 * Loads the Menu level when GoMenu is called.
 */
using UnityEngine;

public class PuzzleScene : MonoBehaviour {
	public void GoMenu() {
		Application.LoadLevel("Menu");
	}
}

/*
 * Holds one board cell's fixed grid position and its current kind.
 */
using UnityEngine;

public class Block : MonoBehaviour {
	public int kind;
	public int x;
	public int y;
}

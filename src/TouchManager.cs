using System.Linq;
using UnityEngine;

/// <summary>
/// Sends OnTouchBegan, OnTouchMoved and OnTouchEnd with the objects under the pointer, or one
/// null, to the target.
/// </summary>
public class TouchManager : MonoBehaviour {
	public static TouchManager inst;

	public GameObject target;
	public Vector2 drag;

	private Vector2 downPosition;

	private void Awake() {
		inst = this;
	}

	private void Update() {
		if(Input.GetMouseButtonDown(0)) {
			downPosition = Input.mousePosition;
			drag = new Vector2();
			Send("OnTouchBegan");
		} else if(Input.GetMouseButton(0)) {
			drag = (Vector2)Input.mousePosition - downPosition;
			Send("OnTouchMoved");
		}
		if(Input.GetMouseButtonUp(0))
			Send("OnTouchEnd");
	}

	private void Send(string message) {
		var hits = Physics2D.OverlapPointAll(Input.mousePosition);
		var list = hits.Length > 0 ? hits.Select(h => h.gameObject).ToArray() : new GameObject[] { null };
		target.SendMessage(message, list);
	}
}

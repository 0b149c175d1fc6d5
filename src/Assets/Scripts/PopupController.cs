using UnityEngine;

public class PopupController : MonoBehaviour {

	void Awake () {
		// nothing is handed to the popup on this build: it starts hidden
		renderer.enabled = false;
	}

	void Update () {
		if(!renderer.enabled) {
			return;
		}

		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if(Input.GetMouseButtonUp(0) && collider2D.OverlapPoint(mousePos)) {
			renderer.enabled = false;
		}
	}
}

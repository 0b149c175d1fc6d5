/*
 * Swaps this object's sprite to frames[n], and does nothing when frames is empty.
 */
using UnityEngine;

public class CloudColorChanger : MonoBehaviour {

	public Sprite[] frames;
	
	public void SetColor(int n) {
		if (frames.Length > 0) {	
			Utils.GetSpriteRenderer(gameObject).sprite = frames[n];
		}
	}
}

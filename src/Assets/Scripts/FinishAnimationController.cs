/*
 * Loops a sprite animation on this object with a frame set chosen by the current pack: pack 0 and
 * pack 1 select the first two sets, and any other value selects the third.
 */
using UnityEngine;

public class FinishAnimationController : MonoBehaviour {
	public Sprite[] pack1Frames;
	public Sprite[] pack2Frames;
	public Sprite[] pack3Frames;

	protected FrameAnimation anim = new FrameAnimation();

	// Use this for initialization
	void Start () {	
		if (GameController.instance.GetCurrentPack() == 0) {
			anim.Init(pack1Frames, 12, true);
		} else if (GameController.instance.GetCurrentPack() == 1) {
			anim.Init(pack2Frames, 12, true);
		} else {
			anim.Init(pack3Frames, 12, true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		anim.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
	}
}

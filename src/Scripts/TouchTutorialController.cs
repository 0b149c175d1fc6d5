/*
 * Shows two animated finger hints near the bottom corners while the player waits to start, and
 * hides them afterwards. The same frames drive both hints, but the right one starts at a frame
 * offset so the two play out of step; the web build uses its own frame set.
 */
using UnityEngine;

public class TouchTutorialController : MonoBehaviour {
	
	public PlayerController player;
	public Sprite[] animFrames;
	public Sprite[] webAnimFrames;

	public GameObject left;
	public GameObject right;

	protected FrameAnimation fingerLeft = new FrameAnimation();
	protected FrameAnimation fingerRight = new FrameAnimation();
	
	// Use this for initialization
	void Start () {

		if(GameController.instance.getPlatform() == "web")
		{
			fingerLeft.Init(webAnimFrames, 8f, true);
			fingerRight.Init(webAnimFrames, 8f, true);
			fingerRight.setFrameOffset(8);
		}
		else
		{
			fingerLeft.Init(animFrames, 8f, true);
			fingerRight.Init(animFrames, 8f, true);
			fingerRight.setFrameOffset(6);
		}

		Vector3 bounds = Utils.GetCorner(Utils.Corner.BottomLeft);
		// Each hint sits 0.48 in from its bottom screen corner, at y -0.32.
		left.transform.position = new Vector3(bounds.x+0.48f, -0.32f, 2);

		bounds = Utils.GetCorner(Utils.Corner.BottomRight);
		right.transform.position = new Vector3(bounds.x-0.48f, -0.32f, 2);
	}
	
	// Update is called once per frame
	void Update () {

		// Returns right after hiding, so both animations freeze until the player is waiting again.
		if(player.getState() != PlayerController.PlayerState.WaitingForStart)
		{
			left.renderer.enabled = false;
			right.renderer.enabled = false;
			return;
		}
		else
		{
			left.renderer.enabled = true;
			right.renderer.enabled = true;
		}

		// This object follows the camera every frame while the hints are shown.
		transform.position = Camera.main.transform.position;
		fingerLeft.UpdateAnimation(Utils.GetSpriteRenderer(left));
		fingerRight.UpdateAnimation(Utils.GetSpriteRenderer(right));
	}
}

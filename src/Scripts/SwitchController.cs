/*
 * Animates a switch tile and marks it filled once the player has passed over it. It loops a blank
 * animation until the player comes within range, then plays a one-shot growing animation. After
 * the player moves away it tags the tile FilledTile, and it stops updating once both steps are
 * done. Reset restores the unpressed state.
 */
using UnityEngine;

public class SwitchController : MonoBehaviour {
	public Sprite[] blankFrames;
	public Sprite[] growingFrames;
	public Sprite emptySprite;
	public Sprite solidSprite;

	protected PlayerController player;
	protected Tile parent;
	protected bool crossed;
	protected float range = 0.32f;
	
	protected FrameAnimation blank = new FrameAnimation();
	protected FrameAnimation growing = new FrameAnimation();
	protected bool shoudUpdate = true;
	
	private void Start()
	{
		player = LevelController.getPlayer();
		// The tile is looked up at a point 0.08 right of and 0.08 above this object.
		parent = LevelController.getActiveMap().getTile(transform.position+new Vector3(0.08f, 0.08f));
		
		blank.Init(blankFrames, 12f, true);
		growing.Init(growingFrames, 12f, false);
	}

	private void Update ()
	{
		if(!shoudUpdate) {
			return;
		}

		Vector2 playerPos = new Vector2(player.transform.position.x - parent.tileObject.transform.position.x, player.transform.position.y - parent.tileObject.transform.position.y);
		if(!crossed)
		{
			blank.UpdateAnimation(Utils.GetSpriteRenderer(parent.tileObject));
		}
		else
		{
			growing.UpdateAnimation(Utils.GetSpriteRenderer(parent.tileObject));

			if(growing.IsFinished() && parent.tileObject.tag == "FilledTile") {
				shoudUpdate = false;
			}
		}

		// Distance is measured from the tile object's position; anything closer than 0.32 counts
		// as crossing.
		if(playerPos.magnitude < range)
		{
			// Only the first frame in range restarts the growing animation and plays the fill
			// sound.
			if(!crossed)
			{
				growing.Reset();
				player.PlayFillingTileSound();
			}
			crossed = true;

		}
		else if(crossed && parent.tileObject.collider2D.isTrigger)
		{
			// The tile is tagged filled only after the player has left range, and only while its
			// collider is still a trigger.
			parent.tileObject.tag = "FilledTile";
		}
	}
	

	public void Reset() {
		// Restores the trigger collider, the blank frame, full scale and the Switch tag; the
		// growing animation is restarted on the next crossing instead.
		parent.tileObject.collider2D.isTrigger = true;
		blank.UpdateAnimation(Utils.GetSpriteRenderer(parent.tileObject));
		crossed = false;
		shoudUpdate = true;
		parent.tileObject.transform.localScale = new Vector3(1, 1, 1);
		parent.tileObject.tag = "Switch";
	}
}

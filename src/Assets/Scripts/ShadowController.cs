/*
 * Draws a drop shadow that mirrors the player. Each frame it copies the player's visibility and
 * rotation, places itself at a fixed offset behind the player, and shows the sprite set that
 * matches the player's current animation at the player's own frame index. Start builds one
 * FrameAnimation per player animation from the inspector sprite arrays and tints the renderer with
 * the game's shadow colour. Because frames are picked by the player's index, each shadow array
 * must line up frame for frame with the player's matching array.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour
{
	public PlayerController	player;

	public Sprite[] sleepingAnimSprites;
	public Sprite[] takingOffAnimSprites;
	public Sprite[] flyingAnimSprites;
	public Sprite[] glidingAnimSprites;
	public Sprite[] twistingAnimSprites;
	public Sprite[] twistingLeftAnimSprites;
	public Sprite[] deadAnimSprites;
	public Sprite[] sidewayTransitionAnimSprites;

	private SpriteRenderer spriteRenderer;

	private FrameAnimation sleeping = new FrameAnimation();
	private FrameAnimation takingOff = new FrameAnimation();
	private FrameAnimation flying = new FrameAnimation();
	private FrameAnimation gliding = new FrameAnimation();
	private FrameAnimation twisting = new FrameAnimation();
	private FrameAnimation twistingLeft = new FrameAnimation();
	private FrameAnimation dead = new FrameAnimation();
	private FrameAnimation sidewayTransition = new FrameAnimation();
	
	void Start ()
	{
		// Every set gets the same arguments, but Update only ever calls Animate with an explicit
		// frame index, so frames follow the player rather than advancing on their own.
		sleeping.Init(sleepingAnimSprites, 12, false);
		takingOff.Init(takingOffAnimSprites, 12, false);
		flying.Init(flyingAnimSprites, 12, false);
		gliding.Init(glidingAnimSprites, 12, false);
		twisting.Init(twistingAnimSprites, 12, false);
		twistingLeft.Init(twistingLeftAnimSprites, 12, false);
		dead.Init(deadAnimSprites, 12, false);
		sidewayTransition.Init(sidewayTransitionAnimSprites, 12, false);
		
		spriteRenderer = renderer as SpriteRenderer;
		spriteRenderer.color = GameController.instance.GetShadowColor();
	}
	
	void Update ()
	{
		renderer.enabled = player.renderer.enabled;
		// The shadow sits 0.08 units right of and below the player and 2 units further along z, so
		// a player at (1, 1, 0) puts the shadow at (1.08, 0.92, 2).
		transform.position = player.transform.position+new Vector3(0.08f,-0.08f,2);
		transform.eulerAngles = player.transform.eulerAngles;

		int frameIndex = player.getCurrentAnimationFrameIndex();
		
		// A negative index skips the sprite update and leaves the shadow on the last sprite it
		// showed.
		if(frameIndex >= 0)
		{
			if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Flying)
			{
				flying.Animate(spriteRenderer,frameIndex);
			}
			else
			{
				// An animation with no branch here also leaves the shadow's sprite unchanged.
				if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.SidewayTransition) {
					sidewayTransition.Animate(spriteRenderer,frameIndex);
				}
				else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Gliding) {
					gliding.Animate(spriteRenderer,frameIndex);
				}
				else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Twisting) {
					twisting.Animate(spriteRenderer,frameIndex);
				}
				else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.TwistingLeft) {
					twistingLeft.Animate(spriteRenderer,frameIndex);
				}
				else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Sleeping) {
					sleeping.Animate(spriteRenderer,frameIndex);
				}
				else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.TakingOff) {
					takingOff.Animate(spriteRenderer,frameIndex);
				}
				else if(player.getCurrentAnimation() == PlayerController.PlayerAnimation.Dead) {
					dead.Animate(spriteRenderer,frameIndex);
				}
			}
		}
	}
}

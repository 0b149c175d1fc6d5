/*
 * Drives the start-point sprite for a level. Start picks one of three layouts from the player's
 * start angle: a bed facing right, a mirrored bed facing left, or a chair. It then loads the
 * matching frame animations. Each frame, Update routes to the bed or chair routine, which loops
 * the idle animation while the player waits. On the first frame after the player leaves that
 * state, the routine restarts the disappearing and cloud animations and plays the start sound. Bed
 * layouts also spawn a sheet and its shadow, which are shown and pushed at take-off, and Reset
 * returns everything to the waiting look.
 */
using UnityEngine;

public class StartController : MonoBehaviour {
	public enum StartType {
		Right,
		Left,
		Up
	}
	/// <summary>
	/// Set once in Start; Update and Reset use it to choose between the bed and chair paths.
	/// </summary>
	private StartType type;
	public Sprite[] idleAnimSprites;
	public Sprite[] disapearingAnimSprites;
	public Sprite[] bedIdleAnimSprites;
	public Sprite[] bedDisapearingAnimSprites;
	public Sprite[] cloudSprites;
	public GameObject leftKeyPrefab;
	public GameObject rightKeyPrefab;

	public GameObject sheetPrefab;
	public GameObject sheetShadowPrefab;
	public GameObject cloud;
	
	/// <summary>
	/// Created only for the two bed layouts; the chair layout leaves these null, so only bed code
	/// paths touch them.
	/// </summary>
	private GameObject sheet;
	private GameObject sheetShadow;
	
	
	private FrameAnimation idle = new FrameAnimation();
	private FrameAnimation disapearing = new FrameAnimation();
	private FrameAnimation cloudAnimation = new FrameAnimation();
	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// The player's state as of the previous frame; comparing it with the current state detects the
	/// single frame on which the player leaves WaitingForStart.
	/// </summary>
	private PlayerController.PlayerState oldPlayerState;

	protected AudioSource audio;

	private void Start()
	{
		spriteRenderer = renderer as SpriteRenderer;

		// An angle of exactly 90 selects the right-facing bed, -90 the left-facing bed, and any
		// other value the chair.
		if(LevelController.getPlayer().GetStartAngle()==90)
		{
			type = StartType.Right;
			idle.Init(bedIdleAnimSprites, 6f, true); //Sprites, Transition Speed, Loop
			disapearing.Init(bedDisapearingAnimSprites, 10f, false);
			cloudAnimation.Init(cloudSprites, 12f, false);
			
			sheet = Instantiate(sheetPrefab) as GameObject;
			// The sheet sits 2 units nearer the camera than the bed, with gravity off, and stays
			// hidden until take-off.
			sheet.transform.position = transform.position + new Vector3(0,0,-2);
			sheet.rigidbody2D.gravityScale = 0;
			sheet.renderer.enabled = false;
			
			sheetShadow = Instantiate(sheetShadowPrefab) as GameObject;
			sheetShadow.transform.position = sheet.transform.position;
			sheetShadow.transform.localScale = sheet.transform.localScale;
			sheetShadow.renderer.enabled = false;
			
			// The shadow copies the sheet's position and scale, so it starts aligned and mirrored
			// the same way, and takes the shared shadow tint.
			SpriteRenderer renderer = sheetShadow.renderer as SpriteRenderer;
			renderer.color = GameController.instance.GetShadowColor();
			
			cloud.transform.position += new Vector3(0,-0.165f,-1); //Offset the cloud position
			Utils.GetSpriteRenderer(cloud).color = GameController.instance.GetShadowColor();
		}
		else if(LevelController.getPlayer().GetStartAngle() == -90)
		{
			type = StartType.Left;
			idle.Init(bedIdleAnimSprites, 6f, true); //Sprites, Transition Speed, Loop
			disapearing.Init(bedDisapearingAnimSprites, 10f, false);
			cloudAnimation.Init(cloudSprites, 12f, false);
			
			sheet = Instantiate(sheetPrefab) as GameObject;
			sheet.transform.position = transform.position + new Vector3(0,0,-2);
			// Flipping x mirrors the sheet for the left-facing bed; the shadow copies this scale
			// just below.
			sheet.transform.localScale = new Vector3(-1,1,1);
			sheet.rigidbody2D.gravityScale = 0;
			sheet.renderer.enabled = false;
			
			sheetShadow = Instantiate(sheetShadowPrefab) as GameObject;
			sheetShadow.transform.position = sheet.transform.position;
			sheetShadow.transform.localScale = sheet.transform.localScale;
			sheetShadow.renderer.enabled = false;
			
			SpriteRenderer renderer = sheetShadow.renderer as SpriteRenderer;
			renderer.color = GameController.instance.GetShadowColor();
			
			// Mirroring the start object also flips the sign of the sheet's push in
			// UpdateBedTakeOff, which multiplies by transform.localScale.x.
			transform.localScale = new Vector3(-1,1,1);
			cloud.transform.position += new Vector3(0,-0.165f,-1); //Offset the cloud position
			Utils.GetSpriteRenderer(cloud).color = GameController.instance.GetShadowColor();	
		}
		else
		{
			type = StartType.Up;
			idle.Init(idleAnimSprites, 6f, true); //Sprites, Transition Speed, Loop
			disapearing.Init(disapearingAnimSprites, 12f, false);
			cloudAnimation.Init(cloudSprites, 12f, false);
			// The chair uses its own cloud offset and a faster disappearing animation (12 instead
			// of 10), and it creates no sheet.
			cloud.transform.position += new Vector3(0.04f, -0.28f, -1); //Offset the cloud position
			Utils.GetSpriteRenderer(cloud).color = GameController.instance.GetShadowColor();
		}

		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/start") as AudioClip;
	}
	
	private void Update()
	{
		switch(type)
		{
		case StartType.Left:
			UpdateBedTakeOff();
			break;
		case StartType.Right:
			UpdateBedTakeOff();
			break;
		default:
			UpdateChairTakeOff();
			break;
		}
	}
	
	private void UpdateChairTakeOff()
	{
		// While the player waits, only the idle loop runs; the cloud is not advanced.
		if(LevelController.getPlayer().getState() == PlayerController.PlayerState.WaitingForStart)
		{
			idle.UpdateAnimation(spriteRenderer);
		}
		else
		{
			// Runs once per take-off; restarting here makes the disappearing and cloud animations
			// play from their first frame.
			if(oldPlayerState == PlayerController.PlayerState.WaitingForStart)
			{
				disapearing.Reset();
				cloudAnimation.Reset();

				if(GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
			}
			if(!disapearing.IsFinished())
			{
				disapearing.UpdateAnimation(spriteRenderer);
				cloudAnimation.UpdateAnimation(Utils.GetSpriteRenderer(cloud));
			}
			else
			{
				// Once the disappearing animation ends, the start sprite and cloud are hidden
				// rather than left on their last frame.
				spriteRenderer.enabled = false;
				Utils.GetSpriteRenderer(cloud).enabled = false;
			}
		}
		// Must be stored after the checks above so that the next frame compares against this
		// frame's state.
		oldPlayerState = LevelController.getPlayer().getState();
	}
	private void UpdateBedTakeOff()
	{
		if(LevelController.getPlayer().getState() == PlayerController.PlayerState.WaitingForStart)
		{
			idle.UpdateAnimation(spriteRenderer);
		}
		else
		{
			if(oldPlayerState == PlayerController.PlayerState.WaitingForStart)
			{
				disapearing.Reset();
				cloudAnimation.Reset();
				sheet.renderer.enabled = true;
				sheetShadow.renderer.enabled = true;
				// Pushes the sheet up and away from the facing direction. For the right bed, scale
				// x is 1, so the force is (-50, 40); for the left bed it is (50, 40). This class
				// leaves gravityScale at 0, so the sheet keeps drifting.
				sheet.rigidbody2D.AddForce(new Vector2(-50*transform.localScale.x,40));

				if(GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
			}
			if(!disapearing.IsFinished())
			{
				disapearing.UpdateAnimation(spriteRenderer);
				cloudAnimation.UpdateAnimation(Utils.GetSpriteRenderer(cloud));
			}
			else
			{
				spriteRenderer.enabled = false;
				Utils.GetSpriteRenderer(cloud).enabled = false;
			}
		}
		oldPlayerState = LevelController.getPlayer().getState();
		// Runs every frame in bed mode so the shadow trails the sheet 0.08 right and down and 4
		// units farther from the camera.
		sheetShadow.transform.position = sheet.transform.position + new Vector3(0.08f, -0.08f, 4);
	}
	

	//This is called to restart the animation
	public void Reset()
		{
		// Restarts all three animations and shows the sprite and cloud again; setting
		// oldPlayerState back to WaitingForStart lets the next take-off be detected.
		idle.Reset();
		disapearing.Reset();
		cloudAnimation.Reset();
		spriteRenderer.enabled = true;
		Utils.GetSpriteRenderer(cloud).enabled = true;
		oldPlayerState = PlayerController.PlayerState.WaitingForStart;
		// The cloud's first sprite is put back by hand because the cloud animation only advances
		// after take-off.
		Utils.GetSpriteRenderer(cloud).sprite = cloudSprites[0];
		if(type==StartType.Up)
		{

		}
		else
		{
			// For beds, the sheet returns above the bed, hidden and with its velocity cleared,
			// matching its state after Start.
			sheet.transform.position = transform.position + new Vector3(0,0,-2);
			sheet.rigidbody2D.gravityScale = 0;
			sheet.rigidbody2D.velocity = Vector2.zero;
			sheet.renderer.enabled = false;
			
			sheetShadow.transform.position = sheet.transform.position;
			sheetShadow.transform.localScale = sheet.transform.localScale;
			sheetShadow.renderer.enabled = false;
		}


	}
}

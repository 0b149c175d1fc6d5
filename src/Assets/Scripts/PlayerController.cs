/*
 * Moves the player and drives its sprite. Update runs a three-state machine: WaitingForStart until
 * the first press, then Flying, where Fly steers and picks the animation each frame, then Awaking
 * after a collision, once the dead animation ends and ShowEnding is called. The level places the
 * player with setStartPosition and SetStartAngle and returns it to sleep with Reset. Collisions
 * and finish triggers call back into the LevelController.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
	public enum PlayerState {
		WaitingForStart,
		Flying,
		Awaking
	}

	// The order matches the animations array built in Start
	public enum PlayerAnimation {
		Sleeping,
		TakingOff,
		Flying,
		Gliding,
		Twisting,
		TwistingLeft,
		SidewayTransition,
		Dead
	}

	public LevelController level;
	public SmackController smack;

	public Sprite[] sleepingAnimSprites;
	public Sprite[] takingOffAnimSprites;
	public Sprite[] flyingAnimSprites;
	public Sprite[] glidingAnimSprites;
	public Sprite[] twistingAnimSprites;
	public Sprite[] twistingLeftAnimSprites;
	public Sprite[] deadAnimSprites;
	public Sprite[] sidewayTransitionAnimSprites;

	public float speed = 1.2f;
	public float turnSpeed = 180f;
	public float animationSpeed = 12f;

	/// <summary>
	/// Only Update, OnCollisionEnter2D and Reset change the state.
	/// </summary>
	private PlayerState state = PlayerState.WaitingForStart;
	private PlayerAnimation currentAnimation = PlayerAnimation.Sleeping;
	private FrameAnimation[] animations;
	private SpriteRenderer spriteRenderer;

	private Vector2 startPosition;
	private int startAngle;
	private bool endingShown;

	protected AudioSource audio;
	protected AudioClip crashClip;
	protected AudioClip fillingTileClip;

	void Start () {
		spriteRenderer = renderer as SpriteRenderer;

		// The order must follow PlayerAnimation, because the enum is cast to an int to index this
		// array. Only Sleeping loops.
		animations = new FrameAnimation[] {
			CreateAnimation(sleepingAnimSprites, true),
			CreateAnimation(takingOffAnimSprites, false),
			CreateAnimation(flyingAnimSprites, false),
			CreateAnimation(glidingAnimSprites, false),
			CreateAnimation(twistingAnimSprites, false),
			CreateAnimation(twistingLeftAnimSprites, false),
			CreateAnimation(sidewayTransitionAnimSprites, false),
			CreateAnimation(deadAnimSprites, false)
		};

		audio = gameObject.AddComponent<AudioSource>();
		crashClip = Resources.Load("sfx/crash") as AudioClip;
		fillingTileClip = Resources.Load("sfx/fill") as AudioClip;
	}

	void Update () {
		// GetMouseButtonDown is true only on the press frame. Because the state changes before the
		// check below, Fly also runs in that same frame.
		if(state == PlayerState.WaitingForStart && Input.GetMouseButtonDown(0)) {
			state = PlayerState.Flying;
			Play(PlayerAnimation.TakingOff);
		}

		if(state == PlayerState.Flying) {
			Fly();
			SolidifyFilledTiles();
		}

		// The current animation advances every frame, in every state.
		animations[(int)currentAnimation].UpdateAnimation(spriteRenderer);

		// endingShown makes ShowEnding run once. It waits for the one-shot Dead animation: with 4
		// frames at 12 fps, about 1/3 s after the crash.
		if(state == PlayerState.Awaking && !endingShown && animations[(int)currentAnimation].IsFinished()) {
			endingShown = true;
			level.ShowEnding();
		}
	}

	private void Fly() {
		// Left half of the screen turns counter-clockwise, right half clockwise
		float turn = 0;
		if(Input.GetMouseButton(0)) {
			// Holding on the left half gives +1, which raises the rotation: counter-clockwise.
			turn = Input.mousePosition.x < Screen.width / 2f ? 1 : -1;
		}

		// Rotation is in degrees. At 180 per second, a 0.02 s frame turns 3.6 degrees, and the
		// velocity always has length speed along the heading.
		rigidbody2D.rotation += turn * turnSpeed * Time.deltaTime;
		float angle = rigidbody2D.rotation * Mathf.Deg2Rad;
		rigidbody2D.velocity = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * speed;

		// The take-off animation plays to its end before steering can change the animation.
		if(currentAnimation == PlayerAnimation.TakingOff && !animations[(int)currentAnimation].IsFinished()) {
			return;
		}

		if(turn > 0) {
			Play(PlayerAnimation.TwistingLeft);
		} else if(turn < 0) {
			Play(PlayerAnimation.Twisting);
		} else if(currentAnimation == PlayerAnimation.Twisting || currentAnimation == PlayerAnimation.TwistingLeft) {
			// On release after a twist, the transition plays once. When it finishes, the last
			// branch switches to Flying, because it is not Flying.
			Play(PlayerAnimation.SidewayTransition);
		} else if(animations[(int)currentAnimation].IsFinished()) {
			// Flap, glide, flap again
			Play(currentAnimation == PlayerAnimation.Flying ? PlayerAnimation.Gliding : PlayerAnimation.Flying);
		}
	}

	// A switch tile is tagged FilledTile once the bird is out of its range: from then on it is a wall
	private void SolidifyFilledTiles() {
		// Runs every frame while flying. Clearing isTrigger makes later contact with these tiles a
		// collision, which ends the flight.
		foreach(GameObject filledTile in GameObject.FindGameObjectsWithTag("FilledTile")) {
			filledTile.collider2D.isTrigger = false;
		}
	}

	void OnCollisionEnter2D(Collision2D collision) {
		// Only the first collision while flying counts: later ones in Awaking or WaitingForStart
		// are ignored.
		if(state != PlayerState.Flying) {
			return;
		}

		state = PlayerState.Awaking;
		rigidbody2D.velocity = Vector2.zero;
		Play(PlayerAnimation.Dead);
		smack.PlayEffect(transform.position);
		PlaySound(crashClip);
		level.StartAwakingSequence();
	}

	void OnTriggerEnter2D(Collider2D other) {
		// Only a trigger that carries a FinishAnimationController ends the level, and only while
		// flying.
		if(state == PlayerState.Flying && other.gameObject.GetComponent<FinishAnimationController>() != null) {
			level.Finish();
		}
	}

	private FrameAnimation CreateAnimation(Sprite[] frames, bool loop) {
		FrameAnimation anim = new FrameAnimation();
		anim.Init(frames, animationSpeed, loop);
		return anim;
	}

	private void Play(PlayerAnimation animation) {
		// Asking for the current animation does not restart it; only a switch rewinds the new one.
		if(currentAnimation != animation) {
			currentAnimation = animation;
			animations[(int)currentAnimation].Reset();
		}
	}

	private void PlaySound(AudioClip clip) {
		// Sound plays only when GameController reports that sound effects are enabled.
		if(GameController.instance.IsSfxEnabled()) {
			audio.clip = clip;
			audio.Play();
		}
	}

	public void PlayFillingTileSound() {
		PlaySound(fillingTileClip);
	}

	// The level may set the start before or after Start: the bird is placed at once
	public void setStartPosition(Vector2 position) {
		startPosition = position;
		PlaceAtStart();
	}

	// 0 = up, 90 = right, -90 = left
	public void SetStartAngle(int angle) {
		startAngle = angle;
		PlaceAtStart();
	}

	public int GetStartAngle() {
		return startAngle;
	}

	/// <summary>
	/// The transform and the rigidbody are both set, so the position holds even before physics
	/// runs, and z is kept.
	/// </summary>
	private void PlaceAtStart() {
		transform.position = new Vector3(startPosition.x, startPosition.y, transform.position.z);
		rigidbody2D.position = startPosition;
		// This converts the level's angle to a heading: 0 becomes 90 (up), 90 becomes 0 (right),
		// and -90 becomes 180 (left), since Fly uses cos and sin of the rotation.
		rigidbody2D.rotation = 90 - startAngle;
	}

	public PlayerState getState() {
		return state;
	}

	public PlayerAnimation getCurrentAnimation() {
		return currentAnimation;
	}

	public int getCurrentAnimationFrameIndex() {
		return animations[(int)currentAnimation].getIndex();
	}

	public void Reset() {
		state = PlayerState.WaitingForStart;
		endingShown = false;
		rigidbody2D.velocity = Vector2.zero;
		PlaceAtStart();
		// The animation is set directly and then rewound, so Sleeping restarts even if it was
		// already current, which Play would skip.
		currentAnimation = PlayerAnimation.Sleeping;
		animations[(int)currentAnimation].Reset();
	}
}

/*
 * A collectible bird waits at its spawn point playing its idle animation. When the player comes
 * within 0.6 units, it switches to flying, counts as collected, and then chases the player with a
 * jittery, drag-damped velocity. Start creates a separate shadow object, and Update copies the
 * bird's position and flip onto it each frame. Collection calls LevelController.DoveCollected and
 * raises the level's in-a-row counter. That counter drops to zero when an uncollected bird falls 3
 * units behind the player. Reset puts the bird back into its idle start state.
 */
using UnityEngine;
using System.Collections.Generic;

public class BirdController : MonoBehaviour {
	
	#region vars
	public PlayerController player;
	public GameObject shadowPrefab;
    public Sprite[] idleAnimSprites;
    public Sprite[] flyingAnimSprites;
    public Sprite[] idleShadowAnimSprites;
    public Sprite[] flyingShadowAnimSprites;
	public Vector3 offset;
    public int forcedFlip;

    /// <summary>
    /// The bird animations advance themselves; the two shadow animations are only set to the frame
    /// index of their matching bird animation in Update.
    /// </summary>
    private FrameAnimation idle = new FrameAnimation();
    private FrameAnimation flying = new FrameAnimation();
    private FrameAnimation idleShadow = new FrameAnimation();
    private FrameAnimation flyingShadow = new FrameAnimation();

    public enum State {
		Idle,
		Flying
	};

	/// <summary>
	/// Distance that triggers collection; chasing stops once the bird is within half of it, 0.3
	/// units.
	/// </summary>
	private float distanceToPlayerThreshold = 0.6f;
	private float birdRandomnessFactor = 2.4f;
	/// <summary>
	/// Factor applied to velocity each frame while chasing; it decays by 0.004 per second and goes
	/// back to 0.9 in Reset.
	/// </summary>
	private float drag = 0.9f;
	private float followAcceleration = 0.12f;
	/// <summary>
	/// Minimum seconds between sprite flips, so the facing does not flicker when horizontal
	/// velocity changes sign.
	/// </summary>
	private float birdFlipTimeDealy = 0.25f;
	private float lastFlip = -1.0f;

	private SpriteRenderer spriteRenderer;
	private SpriteRenderer shadowSpriteRenderer;

	private State currentState;

	private Vector3 startPosition;
	private GameObject shadow;
	public struct BirdDef {
		public Vector3 position;
	};

	protected AudioSource audio;
	#endregion

	#region Unity methods
	void Start () {
		player = LevelController.getPlayer();
        
        idle.Init(idleAnimSprites, 12, true);
        // Random start offset of up to 10 frames, so nearby birds don't animate in lockstep.
        idle.setFrameOffset(Random.value * 10);

        flying.Init(flyingAnimSprites, 12, true);
        flying.setFrameOffset(Random.value * 10);

        idleShadow.Init(idleShadowAnimSprites, 12, true);
        flyingShadow.Init(flyingShadowAnimSprites, 12, true);

		spriteRenderer = renderer as SpriteRenderer;
        
		startPosition = transform.position;
        
		// The next line overwrites z, so only the x and y of offset shift the start position.
		startPosition += new Vector3(0, 0, 1.25f) + offset;
		startPosition.z = 1.8f;
		transform.position = startPosition;

		// When forcedFlip is non-zero, Start keeps the scene's scale; Reset instead applies
		// forcedFlip as the x scale.
		if (Random.value > 0.5f && forcedFlip == 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
		}

		// The collider stays off while the bird is idle and is enabled only when it starts flying.
		collider2D.enabled = false;
		shadow = Instantiate(shadowPrefab) as GameObject;
		// The first Update replaces this offset with (0.08, -0.08, 0.25).
		shadow.transform.position = transform.position + new Vector3(0.4f, 0.4f, 0);
		
		shadowSpriteRenderer = shadow.renderer as SpriteRenderer;
		shadowSpriteRenderer.color = GameController.instance.GetShadowColor();

		// Maps the selected bird name to a Resources path; a name missing from this table makes
		// the lookup throw KeyNotFoundException.
		Dictionary<string, string> birdSfx = new Dictionary<string, string>();
		birdSfx.Add("doves", "sfx/bird");
		birdSfx.Add("chicken", "sfx/birds/chicken");
		birdSfx.Add("pigeon", "sfx/birds/pigeon");
		birdSfx.Add("bee", "sfx/birds/bee");
		birdSfx.Add("parrot", "sfx/birds/parrot");
		birdSfx.Add("owl", "sfx/birds/owl");
		birdSfx.Add("bat", "sfx/birds/bat");
		birdSfx.Add("pelican", "sfx/birds/pelican");
		birdSfx.Add("pterodactyl", "sfx/birds/dinosaur");
		birdSfx.Add("helicopter", "sfx/birds/helicopter");
		birdSfx.Add("horse", "sfx/birds/horse");
		birdSfx.Add("reindeer", "sfx/birds/reindeer");
		birdSfx.Add("penguin", "sfx/birds/penguin");

		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load(birdSfx[GameController.instance.GetSelectedBird()]) as AudioClip;

		// Counted once per bird in Start; Reset leaves it unchanged.
		GameController.instance.totalDoveInLevel++;
	}
	
	// Update is called once per frame
	void Update () {

		// With timeScale at 0 the bird freezes entirely, shadow sync included.
		if(Time.timeScale == 0)
		{
			return;
		}

		// More than 3 units left of the player, the bird and its shadow are deactivated; if the
		// bird was never collected, the streak resets to zero.
		if (transform.position.x < player.transform.position.x - 3) {
			audio.volume = 0;
			gameObject.SetActive(false);
			shadow.SetActive(false);

			if (currentState == State.Idle) {
				player.level.dovesCountInARow = 0;
			}

			return;
		}

        if (currentState == State.Idle)
        {
            idle.UpdateAnimation(spriteRenderer);
            idleShadow.Animate(shadowSpriteRenderer, idle.getIndex());

            if (Vector2.Distance(transform.position, player.transform.position) < distanceToPlayerThreshold)
            {
                currentState = State.Flying;
                collider2D.enabled = true;
                Chirp();
                // Contact while the player is Awaking still makes the bird fly, but it is not
                // counted.
                if (player.getState() != PlayerController.PlayerState.Awaking)
                {
                    LevelController.DoveCollected();
                    player.level.dovesCountInARow++;

                    // The counter rises by one per bird and is checked for exact equality, so each
                    // threshold is reached once per streak.
                    if (player.level.dovesCountInARow == 10)
                    {
                        if (GameController.instance.getPlatform() == "android")
                            Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_10_IN_A_ROW");
                        else if (GameController.instance.getPlatform() == "ios")
                            Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_10_IN_A_ROW");
                    }

                    if (player.level.dovesCountInARow == 50)
                    {
                        if (GameController.instance.getPlatform() == "android")
                            Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_50_IN_A_ROW");
                        else if (GameController.instance.getPlatform() == "ios")
                            Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_50_IN_A_ROW");
                    }
                }
            }
        }
        else if (currentState == State.Flying)
        {
            flying.UpdateAnimation(spriteRenderer);
            flyingShadow.Animate(shadowSpriteRenderer, flying.getIndex());

            // The bird chases only while farther than 0.3 units; inside that distance its velocity
            // is left as it is.
            if (Vector2.Distance(transform.position, player.transform.position) >= distanceToPlayerThreshold / 2)
            {
                Vector2 fromBirdCenterToPlayerCenter = player.transform.position - transform.position;
                // The sprite flips only when the bird is clearly offset horizontally or moving,
                // and at most once per birdFlipTimeDealy; positive x velocity mirrors it with a
                // scale of -1.
                if (Mathf.Abs(fromBirdCenterToPlayerCenter.x) > 0.3f || Mathf.Abs(rigidbody2D.velocity.x) > 0.2f)
                {
                    if (Time.timeSinceLevelLoad - lastFlip > birdFlipTimeDealy)
                    {
                        if (rigidbody2D.velocity.x > 0)
                        {
                            transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            transform.localScale = new Vector3(1, 1, 1);
                        }

                        lastFlip = Time.timeSinceLevelLoad;
                    }
                }

                fromBirdCenterToPlayerCenter.Normalize();

                // The unit direction gets random jitter of up to ±1.2 per axis, that is (0.5 -
                // value) times 2.4, which can outweigh the direction itself.
                fromBirdCenterToPlayerCenter.x += (0.5f - Random.value) * birdRandomnessFactor;
                fromBirdCenterToPlayerCenter.y += (0.5f - Random.value) * birdRandomnessFactor;

                // Damping comes before acceleration. With drag 0.9 and acceleration 0.12, velocity
                // settles near 0.12 / (1 - 0.9) = 1.2 times the jittered direction, and the steady
                // speed drops as drag decays.
                rigidbody2D.velocity *= drag;
                drag -= 0.004f * Time.deltaTime;

                if (drag < 0) {
                    drag = 0;
                }

				// While the player is Awaking, the bird is pushed away instead of pulled in.
				if (player.getState() == PlayerController.PlayerState.Awaking) {
                    rigidbody2D.velocity -= fromBirdCenterToPlayerCenter * followAcceleration;
				} else {
                    rigidbody2D.velocity += fromBirdCenterToPlayerCenter * followAcceleration;
				}
            }
        }
        
		// The shadow follows at a small offset and copies the flip.
		shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 0.25f);
		shadow.transform.localScale = transform.localScale;
    }
    #endregion
    
	private void Chirp() {

		if (GameController.instance.GetSelectedBird () == "doves") {
			audio.volume = 0.67f;
		} else {
			audio.volume = 1f;
		}
		
		// Pitch varies randomly between 0.75 and 1.25.
		audio.pitch = 1f + (0.5f - Random.value) * 0.5f;

		if (GameController.instance.IsSfxEnabled ()) {
			audio.Play ();
		}
	}
	
	/// <summary>
	/// Restores idle state, start position, velocity and drag, and reactivates the shadow that
	/// Update deactivates.
	/// </summary>
	public void Reset () {
		collider2D.enabled = false;
		currentState = State.Idle;
		transform.position = startPosition;
		rigidbody2D.velocity = Vector2.zero;
		drag = 0.9f;

		if (shadow) {
			shadow.SetActive(true);
		}

		if (forcedFlip != 0)
			transform.localScale = new Vector3(forcedFlip, 1, 1);
		else if (Random.value > 0.5f) {
			transform.localScale = new Vector3(-1, 1, 1);
		} else {
			transform.localScale = new Vector3(1, 1, 1);
		}
	}
}

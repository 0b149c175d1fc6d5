/*
 * Animates a collectible key that is picked up on contact while the player is flying. It then
 * trails the player, switches to the linked lock tile and opens each tile connected to its own
 * tile, with a staggered delay. Collection and following happen only in the Flying state. When the
 * player switches to Awaking after a flight in which the key was collected, the key plays its
 * disappear frames and hides. Reset restores the key, its shadow and the connected tiles.
 */
using UnityEngine;
using System.Collections;

public class KeyController : MonoBehaviour {
	protected PlayerController player;
	protected Tile parent;
	
	public GameObject keyShadowPrefab;
	public Sprite[] blinkFrames;
	public Sprite[] keyDisapearFrames;
	public Sprite gateShadow;
	public Sprite semiGateShadow;

	protected Tile lockTile;
	
	/// <summary>
	/// Pick-up radius: the key is collected once the player comes within 0.32 of it while flying.
	/// </summary>
	protected float distanceToPlayerThreshold = 0.32f;
	/// <summary>
	/// Gap the key settles at from its target; following speed is zero at this distance.
	/// </summary>
	protected float distanceToPlayerWhileFlying = 0.16f;
	
	protected float unlockVelocity = 0.025f;
	protected float followingVelocity = 1.3f;
	/// <summary>
	/// The key stops following the player and seeks the lock once the player is within this
	/// distance of the lock tile.
	/// </summary>
	protected float unlockDistance = 1.6f;
	
	protected bool collected = false;
	protected bool unlocked = false;
	
	private FrameAnimation blink = new FrameAnimation();
	private FrameAnimation disapear = new FrameAnimation();
	
	protected Vector3 initPosition;
	
	protected AudioSource audio;
	protected AudioClip keyClip;
	protected AudioClip gateClip;
	protected GameObject shadow;
	/// <summary>
	/// Last state seen, so the disappear animation restarts once on the change from Flying to
	/// Awaking rather than every frame.
	/// </summary>
	protected PlayerController.PlayerState oldState;
	
	// Use this for initialization
	void Start () {
		player = LevelController.getPlayer();
		// The owning tile is looked up at a point offset by 0.08 in x and y from the key; its
		// connection list supplies the lock and the tiles to open.
		parent = LevelController.getActiveMap().getTile(transform.position + new Vector3(0.08f, 0.08f, 0));
		initPosition = transform.position;
		
		audio = gameObject.AddComponent<AudioSource>();
		keyClip = Resources.Load("sfx/key") as AudioClip;
		gateClip = Resources.Load("sfx/gate") as AudioClip;
		
		shadow = Instantiate(keyShadowPrefab) as GameObject;
		
		Utils.GetSpriteRenderer(shadow).color = GameController.instance.GetShadowColor();
		shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 0.25f);

		blink.Init(blinkFrames, 12f, true);
		disapear.Init(keyDisapearFrames, 12f);
	}

	// Update is called once per frame
	void Update () {
		if(renderer.enabled && !unlocked){
			blink.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
		}

		// Outside flight the key only runs its disappear sequence after a collected flight ends in
		// Awaking; the early return also skips pick-up and the shadow update.
		if(player.getState() != PlayerController.PlayerState.Flying){
			if(collected && player.getState() == PlayerController.PlayerState.Awaking){
				if(oldState == PlayerController.PlayerState.Flying){
					disapear.Reset();
					oldState = player.getState();
					shadow.renderer.enabled = false;
				}
				if(disapear.IsFinished()){
					renderer.enabled = false;
				}else{
					disapear.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
				}
			}
			return;
		}
		if(player.getState() == PlayerController.PlayerState.Flying){
			oldState = player.getState();
			if(renderer.enabled && unlocked){
				Vector2 dir = lockTile.tileObject.transform.position - transform.position;
				
				// Within 0.20 of the lock the disappear frames play; moving back out resets them.
				if(dir.magnitude < distanceToPlayerWhileFlying + 0.04f){
					if(disapear.IsFinished()){
						renderer.enabled = false;
						shadow.renderer.enabled = false;


						if(parent != null && parent.connection != null){
							// Connected tiles are sorted nearest the lock first, so they open
							// outward from it, each after 0.1 + i*0.025 s, e.g. the third after
							// 0.15 s; colliders are disabled at once so the way is clear before
							// the delayed opening.
							parent.connection.Sort(delegate(Tile tile1, Tile tile2) {
								return Vector2.Distance(tile1.tileObject.transform.position, 
								                        lockTile.tileObject.transform.position).CompareTo(Vector2.Distance(
								                        							tile2.tileObject.transform.position, 
								                                                                           lockTile.tileObject.transform.position));
							});
							
							int i = 0;
							
							foreach(Tile tile in parent.connection){
								StartCoroutine(Unlock(0.1f + i * unlockVelocity, tile));
								if(tile.tileObject){
									tile.tileObject.collider2D.enabled = false;
									if(tile.shadow){
										Utils.GetSpriteRenderer(tile.shadow).sprite = semiGateShadow;
										StartCoroutine(HideGateShadow(0.1f, tile.shadow));
									}
								}
								i++;
							}
							
							if(GameController.instance.IsSfxEnabled()){
								audio.clip = gateClip;
								audio.Play();
							}
						}
					}else{
						disapear.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
					}
				}else{
					disapear.Reset();
				}
				
				// Speed grows with the gap beyond 0.16: at distance 0.48 speed is 0.32, giving 1.3
				// * 0.32 / 0.16 = 2.6 units per second; closer than 0.16 it turns negative and
				// backs the key off.
				float speed = dir.magnitude - distanceToPlayerWhileFlying;
				
				dir.Normalize();
				rigidbody2D.velocity = dir * followingVelocity * speed / distanceToPlayerWhileFlying;
			}else{
				if(collected){
					if(lockTile){
						if(Vector2.Distance(lockTile.tileObject.transform.position, player.transform.position) < unlockDistance)
							unlocked = true;
					}
					
					Vector2 dir = player.transform.position - transform.position;
					
					float speed = dir.magnitude - distanceToPlayerWhileFlying;
					
					dir.Normalize();
					rigidbody2D.velocity = dir * followingVelocity * speed / distanceToPlayerWhileFlying;
				}
			}
		}

		if(!collected && Vector2.Distance(transform.position, player.transform.position) < distanceToPlayerThreshold){
			collected = true;

			if(GameController.instance.IsSfxEnabled()){
				audio.clip = keyClip;
				audio.Play();
			}

			// lockTile becomes the last connected tile tagged Lock; if none is tagged it stays
			// unset and the key only follows the player.
			foreach(Tile tile in parent.connection){
				if(tile.tileObject != null && tile.tileObject.tag == "Lock"){
					lockTile = tile;
				}
			}
		}

		shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 1.25f);
	}

	/// <summary>
	/// After the delay, a tile with a GateTileController plays its trigger; any other tile is just
	/// deactivated.
	/// </summary>
	IEnumerator Unlock(float waitTime, Tile tile){
		yield return new WaitForSeconds(waitTime);
		tile.tileObject.collider2D.enabled = false;

		GateTileController gateTile = tile.tileObject.GetComponent<GateTileController>();

		if(gateTile != null){
			gateTile.Trigger();
		}else{
			tile.tileObject.SetActive(false);
		}
	}

	IEnumerator HideGateShadow(float waitTime, GameObject obj){
		yield return new WaitForSeconds(waitTime);
		obj.renderer.enabled = false;
	}

	public void Reset(){
		renderer.enabled = true;
		shadow.renderer.enabled = true;

		collected = false;
		unlocked = false;
		rigidbody2D.velocity = Vector2.zero;
		transform.position = initPosition;
		shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 0.25f);
		blink.Reset();
		blink.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));

		if(parent != null && parent.connection != null){
			// Tiles are reordered from highest y to lowest before being re-enabled, with shadows
			// restored to the full gate sprite and gate controllers reset.
			parent.connection.Sort(delegate(Tile tile1, Tile tile2){
				return tile2.tileObject.transform.position.y.CompareTo(tile1.tileObject.transform.position.y);
			});

			foreach(Tile tile in parent.connection){
				tile.tileObject.SetActive(true);
				tile.tileObject.collider2D.enabled = true;

				if(tile.shadow){
					tile.shadow.renderer.enabled = true;
					Utils.GetSpriteRenderer(tile.shadow).sprite = gateShadow;
				}

				GateTileController gateTile = tile.tileObject.GetComponent<GateTileController>();
				
				if(gateTile != null){
					gateTile.Reset();
				}
			}
		}
	}
}

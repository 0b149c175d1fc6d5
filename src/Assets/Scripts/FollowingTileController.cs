/*
 * Slides a tile along its path toward the player. Start finds the tile under this object, sets the
 * path's speed to 0 and creates a shadow. Each Update then moves the path parameter t in whichever
 * direction brings the tile nearer the player.
 */
using UnityEngine;

public class FollowingTileController : MonoBehaviour {
	public GameObject shadowPrefab;

	protected PlayerController player;
	protected Tile parent;
	protected float t;
	protected GameObject shadow;

	protected float acceleration = 0.1f;
	protected float speed = 0.3f;

	// Use this for initialization
	void Start () {
		player = LevelController.getPlayer();
		parent = LevelController.getActiveMap().getTile(transform.position + new Vector3(0.08f, 0.08f, 0));
		shadow = Instantiate(shadowPrefab) as GameObject;
		Utils.GetSpriteRenderer(shadow).color = GameController.instance.GetShadowColor();
		shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 5);

		if (parent != null && parent.path != null) {
			parent.path.speed = 0;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (parent != null && parent.path != null) {
			Vector2 pos1 = parent.path.getPosition(t + speed*Time.deltaTime);
			Vector2 pos2 = parent.path.getPosition(t - speed*Time.deltaTime);
			Vector2 target = player.transform.position;
			float dist1 = Vector2.Distance(target, pos1);
			float dist2 = Vector2.Distance(target, pos2);

			// pos1 is where the current speed leads. If that ends farther from the player,
			// acceleration changes sign, and the new sign persists into later frames.
			if (dist1 > dist2) {
				acceleration = -acceleration;
			}

			speed += acceleration;
			t += speed*Time.deltaTime;
			// Damping by 0.7 bounds the speed: with acceleration held at 0.1, speed settles where
			// s = 0.7(s + 0.1), about 0.233.
			speed *= 0.7f;
			Vector3 position = new Vector3(parent.path.getPosition(t).x, parent.path.getPosition(t).y, parent.tileObject.transform.position.z);
			parent.tileObject.transform.position = position;
			shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 5);
		}
	}
}

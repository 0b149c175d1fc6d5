/*
 * Drives a crushing block that rides its parent tile's path. When the player comes within
 * triggerDistance of the path's first segment, it plays a warning sound, jitters for fallDelay,
 * then moves the tile toward the segment's far end at a fixed step per frame. On arrival it snaps
 * there, shakes the camera, plays the squash sound and flips direction, so the next trigger
 * carries it back. Start zeroes the path's own speed so only this script moves the tile, and a
 * separate shadow object tracks the block.
 */
using UnityEngine;

public class SquashBlockController : MonoBehaviour
{
	public GameObject shadowPrefab;

	protected PlayerController player;
	protected Tile parent;

	protected bool triggered;
	protected bool goingBack;
	protected float fallTime;
	protected bool reversed;
	protected GameObject shadow;
	protected float triggerDistance = 0.32f;
	protected float speed = 0.03f;
	protected float fallDelay = 0.25f;

	protected AudioSource audio;
	protected AudioClip squash;
	protected AudioClip presquash;

	// Use this for initialization
	void Start ()
	{
		player = LevelController.getPlayer();
		parent = LevelController.getActiveMap().getTile(transform.position+new Vector3(0.08f,0.08f,0));
		
		if(parent != null && parent.path != null)
		{
			parent.path.speed = 0;
		}
		
		shadow = Instantiate(shadowPrefab) as GameObject;
		shadow.transform.position = transform.position+new Vector3(0.4f,0.4f,0);
		
		SpriteRenderer sr = shadow.renderer as SpriteRenderer;
		sr.color = GameController.instance.GetShadowColor();

		audio = gameObject.AddComponent("AudioSource") as AudioSource;
		squash = Resources.Load("sfx/squash") as AudioClip;
		presquash = Resources.Load("sfx/presquash") as AudioClip;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Nothing moves or triggers while the game is paused with timeScale 0.
		if(Time.timeScale == 0) return;
		
		if(parent != null && parent.path != null)
		{
			if(DistanceFromSegment(player.transform.position,parent.path.getSegment(0)) < triggerDistance && !triggered) {
				triggered = true;

				fallTime = Time.timeSinceLevelLoad;

				audio.clip = presquash;
				
				if(GameController.instance.IsSfxEnabled())
				{
					audio.Play();
				}
			}

			Vector2 from = parent.path.getSegment(0).a;
			Vector2 to = parent.path.getSegment(0).b;

			if(reversed) {
				from = parent.path.getSegment(0).b;
				to = parent.path.getSegment(0).a;
			}
			
			if(triggered)
			{
				if(Time.timeSinceLevelLoad - fallTime > fallDelay)
				{
					Vector3 dir = new Vector3(to.x,to.y,0)-parent.tileObject.transform.position;  
					dir.z = 0;

					// Within 1.5 steps (0.045 units) the tile snaps to the end point; otherwise
					// dir is normalised, so each frame moves exactly speed, 0.03 units.
					if(dir.magnitude < speed*3/2f) {
						dir = Vector3.zero;
						
						parent.tileObject.transform.position = new Vector3(to.x,to.y,parent.tileObject.transform.position.z);

						if(goingBack == false) {
							LevelController.getCamera().Shake();
							goingBack = true;
							reversed = !reversed;
							goingBack = false;
							triggered = false;

							audio.clip = squash;
							
							if(GameController.instance.IsSfxEnabled())
							{
								audio.Play();
							}
						}
					} 
					else {
						dir.Normalize();
					}

					parent.tileObject.transform.position += dir*speed;
				}
				else
				{
					// During the delay a 0.02-unit sine jitter is added to the current x position
					// each frame rather than set.
					parent.tileObject.transform.position += new Vector3(Mathf.Sin((Time.timeSinceLevelLoad-fallTime)*83)*0.02f,0,0);
				}
			}
			else
			{
				// While idle, the tile is pinned to the start end of the segment, and that end
				// swaps after each completed fall.
				parent.tileObject.transform.position = new Vector3(from.x,from.y,parent.tileObject.transform.position.z);
			}
		}
		
		shadow.transform.position = transform.position+new Vector3(-0.08f,0.08f,2.25f);
	}
	
	/// <summary>
	/// Projects p onto the segment and clamps the parameter to 0..1, so points past either end
	/// measure to the nearest endpoint. For example, a=(0,0), b=(1,0) and p=(2,1) give t=1 and a
	/// distance of 1.
	/// </summary>
	float DistanceFromSegment(Vector2 p,Path.Segment segment)
	{
		Vector2 delta = segment.b - segment.a;
		float lengthSquared = delta.sqrMagnitude;
		float t = ((p.x-segment.a.x)*delta.x + (p.y-segment.a.y)*delta.y)/lengthSquared;
		t = Mathf.Clamp(t,0,1);
		
		Vector2 projection = segment.a + t*delta;
		return (projection-p).magnitude;
	}

	/// <summary>
	/// Restores the untriggered, unreversed state and puts the tile back at the segment's a end;
	/// unlike Update it assumes parent and its path exist.
	/// </summary>
	public void Reset()
	{
		triggered = false;
		goingBack = false;
		fallTime = 0;
		reversed = false;
		
		Vector2 from = parent.path.getSegment(0).a;

		parent.tileObject.transform.position = new Vector3(from.x,from.y,parent.tileObject.transform.position.z);
	}
}

/*
 * The camera follows the player with smoothing in FixedUpdate, aimed a little ahead along the
 * player's rotation. It adds a short scripted shake and, in pack 2, random lightning flashes.
 * Shake() arms the shake, which then applies its seven offsets over seven physics steps. Each
 * flash changes the camera background color and passes the same index to the CloudColorChanger on
 * every ForegroundCloud-tagged object. Reset snaps the camera onto the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
	
	#region vars
	public float cameraVelocity = 1f;
	public float cameraTargetDistance = 0.01f;
	
	public PlayerController player;

	// Shake Movement Variables
	public struct ShakeMovement {
		public Vector3 position;
		public List<Vector3> points;
		public int currentPoint;
		public float amplitude;
	};

	private ShakeMovement shake;

	// Camera Random Movement Variables
	private Vector3 speed;

	// Foreground lightening effect
	private float lighteningTime;
	private float lighteningDuration = 0.25f;
	private int frameCount;

	protected AudioSource audio;
	#endregion
	
	void Start () {
		speed = Vector3.zero;
		
		// Camera shake movement
		shake.position = Vector3.zero;
		// -1 means no shake is running; 0 to 6 is the index of the next point to apply.
		shake.currentPoint = -1;
		// Points are scaled by this, so (3, -3) moves the camera 0.06 units.
		shake.amplitude = 0.02f;
		
		List <Vector3> points = new List<Vector3>();
		points.Add(new Vector2(2, 2));
		points.Add(new Vector2(-3, 1));
		points.Add(new Vector2(-2, -2));
		points.Add(new Vector2(3, -3));
		points.Add(new Vector2(-3, 0));
		points.Add(new Vector2(-1, -1));
		points.Add(new Vector2(2, -1));
		shake.points = points;

		// The first flash comes 3 to 5 whole seconds after load, because integer Random.Range
		// excludes 6; each flash lasts 0.12 to 0.9 s.
		lighteningTime = Time.timeSinceLevelLoad + Random.Range(3, 6);
		lighteningDuration = Random.Range(0.12f, 0.9f);
		frameCount = 0;

		// Pack 2 is the only case in which the AudioSource is created and also the only case that
		// plays it.
		if (GameController.instance.GetCurrentPack() == 2) {
			audio = gameObject.AddComponent<AudioSource>();
			audio.clip = Resources.Load("sfx/lightening") as AudioClip;
		}
	}
	
	void FixedUpdate () {
		Vector3 cameraPosition = transform.position;

		Vector3 targetDestination = player.transform.position;
		Vector3 playerVisionPoint;
		playerVisionPoint.x = Mathf.Cos(player.rigidbody2D.rotation * Mathf.Deg2Rad);
		playerVisionPoint.y = Mathf.Sin(player.rigidbody2D.rotation * Mathf.Deg2Rad);
		playerVisionPoint.z = 0;
		// Aims 0.3 units ahead along the player's rotation, so a player rotated 90° pulls the
		// camera target 0.3 units above it.
		targetDestination += playerVisionPoint * 0.3f;

		Vector3 fromCameraToTarget = targetDestination - cameraPosition;

		// Moves a quarter of the remaining distance per physics step: from 1 unit away it moves
		// 0.25, then 0.1875.
		speed = fromCameraToTarget / 4;

		// While the player is Awaking the camera holds still, apart from the shake.
		if (player.getState() != PlayerController.PlayerState.Awaking) {
			cameraPosition += speed;
		}

		cameraPosition.z = -10;

		UpdateShakeMovement();

		transform.position = cameraPosition + shake.position;

		UpdateLighteningEffect();
	}

	protected void UpdateLighteningEffect() {
		if (GameController.instance.GetCurrentPack() == 2) {
			// During a flash window the color changes only on even frames, which gives a flicker;
			// frameCount counts FixedUpdate calls.
			if (Time.timeSinceLevelLoad > lighteningTime && Time.timeSinceLevelLoad < lighteningTime + lighteningDuration && (frameCount & 1) == 0) {
				// Picks one of colors 0 to 3 on each flicker; color 0, the brightest, also plays
				// the sound.
				int background = Random.Range(0, 4);
				if (background == 0 && GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
				SetBackground(background);
                GameObject[] clouds = GameObject.FindGameObjectsWithTag("ForegroundCloud");
                foreach (GameObject cloud in clouds)
                {
                    CloudColorChanger comp = cloud.GetComponent<CloudColorChanger>();
                    if (null != comp)
                    {
                        comp.SetColor(background);
                    }
                }
			} else if (Time.timeSinceLevelLoad >= lighteningTime + lighteningDuration) {
				// Once the window has passed, the next flash is scheduled and color 2 is restored
				// on the camera and the clouds.
				lighteningTime = Time.timeSinceLevelLoad + Random.Range(3, 6);
				lighteningDuration = Random.Range(0.12f, 0.9f);
                SetBackground(2);
                GameObject[] clouds = GameObject.FindGameObjectsWithTag("ForegroundCloud");
                foreach (GameObject cloud in clouds)
                {
                    CloudColorChanger comp = cloud.GetComponent<CloudColorChanger>();
                    if (null != comp)
                    {
                        comp.SetColor(2);
                    }
                }
			}
		}

		frameCount++;
	}

	/// <summary>
	/// Applies one point per call and returns to -1 after the last one, so a shake lasts seven
	/// steps and ends with zero offset.
	/// </summary>
	protected void UpdateShakeMovement() {
		if (shake.currentPoint >= 0) {
			shake.position = shake.points[shake.currentPoint] * shake.amplitude;
			
			shake.currentPoint++;
			if (shake.currentPoint >= shake.points.Count) {
				shake.currentPoint = -1;
			}
		} else {
			shake.position = Vector3.zero;
		}
	}
	
	// Trigger the camera shaking animation
	public void Shake() {
		// Calling this while a shake is running does not restart it.
		if (shake.currentPoint < 0) {
			shake.currentPoint = 0;
		}
	}
	
	public void Reset () {
		Vector3 cameraPosition = player.transform.position;
		cameraPosition.z = -10;
		transform.position = cameraPosition;
	}

	/// <summary>
	/// Values outside 0 to 3 leave the color unchanged.
	/// </summary>
	public void SetBackground(int bg) {
		if (bg == 0) {
			camera.backgroundColor = new Color(196f / 255f, 207f / 255f, 161f / 255f);
		} else if (bg == 1) {
			camera.backgroundColor = new Color(139f / 255f, 149f / 255f, 109f / 255f);
		} else if (bg == 2) {
			camera.backgroundColor = new Color(77f / 255f, 83f / 255f, 59f / 255f);
		} else if (bg == 3) {
			camera.backgroundColor = new Color(31f / 255f, 31f / 255f, 31f / 255f);
		}
	}
}

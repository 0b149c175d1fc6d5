/*
 * Cycles a particle's sprites by the time elapsed since Start and drifts it by speed each frame,
 * optionally tinted with the shadow colour.
 */
using UnityEngine;

public class SleepParticleController : MonoBehaviour
{
	public Sprite[] sprites;
	public float framesPerSecond;
	
	private SpriteRenderer spriteRenderer;
	private float startTime;
	public bool isColored;

	public Vector3 speed = Vector3.zero;
	
	void Start ()
	{
		spriteRenderer = renderer as SpriteRenderer;

		if(isColored) {
			spriteRenderer.color = GameController.instance.GetShadowColor();
		}

		startTime = Time.timeSinceLevelLoad;
	}
	
	void Update ()
	{
		float t = Time.timeSinceLevelLoad - startTime;
		// The frame wraps around the sprite count: at 10 fps after 1.25 s with 4 sprites, 12 % 4
		// gives sprite 0.
		int frame = (int)(t*framesPerSecond);
		frame %= sprites.Length;
		spriteRenderer.sprite = sprites[frame];

		// Movement is per frame, scaled by timeScale rather than frame duration, so a timeScale of
		// 0 stops the drift.
		transform.position += speed*Time.timeScale;
	}
}

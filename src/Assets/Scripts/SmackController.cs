/*
 * Plays a one-shot hit effect at a given point. PlayEffect resets the animation, shows the
 * renderer and moves there, and Update advances the frames at 24 fps until the animation finishes,
 * then hides the renderer again.
 */
using UnityEngine;

public class SmackController : MonoBehaviour
{
	public Sprite[] smackAnimSprites;

	private SpriteRenderer spriteRenderer;
	
	private FrameAnimation smack = new FrameAnimation();
	
	void Start ()
	{
		smack.Init(smackAnimSprites, 24, false);
		spriteRenderer = renderer as SpriteRenderer;
		
		renderer.enabled = false;
	}
	
	void Update ()
	{
		if(!smack.IsFinished())
		{
			smack.UpdateAnimation(spriteRenderer);
		}
		else
		{
			renderer.enabled = false;	
		}
	}

	public void PlayEffect(Vector3 p)
	{
		smack.Reset();
		renderer.enabled = true;

		transform.position = p;
	}
}

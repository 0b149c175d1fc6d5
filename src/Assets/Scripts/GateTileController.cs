/*
 * Holds a gate tile's frame animation idle until Trigger restarts it, then advances it each frame
 * and hides the renderer once it finishes; Reset sets frame 0, stops advancing and shows the
 * renderer again.
 */
using UnityEngine;

public class GateTileController : MonoBehaviour 
{
	public Sprite[] animFrames;
	protected bool animate = false;
	protected FrameAnimation anim = new FrameAnimation();
	protected SpriteRenderer spriteRenderer = null;
	
	void Start () 
	{
		anim.Init(animFrames, 12f, false);
		
		spriteRenderer = renderer as SpriteRenderer;
	}
	
	void Update () 
	{
		if (animate)
		{
			anim.UpdateAnimation(spriteRenderer);
			
			if (anim.IsFinished())
			{
				renderer.enabled = false;		
			}
		}
	}
	
	public void Trigger()
	{
		animate = true;
		anim.Reset();
	}
	
	public void Reset()
	{
		anim.Animate(spriteRenderer, 0);
		animate = false;
		renderer.enabled = true;
	}
}

/*
 * Plays the inspector-assigned frames on this object's sprite renderer as a looping animation at
 * framerate, advancing it once per Update.
 */
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
	public Sprite[] frames;
	public float framerate = 12;
	
	protected FrameAnimation anim = new FrameAnimation();

	void Start ()
	{
		anim.Init(frames,framerate,true);
	}
	
	void Update ()
	{
		anim.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
	}
}

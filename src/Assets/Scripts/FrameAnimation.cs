/*
 * Turns elapsed time into a sprite index. Init sets the frames and rate, UpdateAnimation adds time
 * and can draw the frame, and getIndex and IsFinished read the position. Looping animations wrap
 * around; one-shot ones hold their last frame.
 */
using UnityEngine;

public class FrameAnimation {
	protected Sprite[] frames;
	protected float framesPerSecond;
	protected bool loop;
	protected bool ignoreTimeScale;

	protected float frame;
	protected float frameOffset;

	// ignoreTimeScale: the animation runs on real time, whatever Time.timeScale is (transitions)
	public void Init(Sprite[] frames, float framesPerSecond, bool loop = false, bool ignoreTimeScale = false) {
		this.frames = frames;
		this.framesPerSecond = framesPerSecond;
		this.loop = loop;
		this.ignoreTimeScale = ignoreTimeScale;
		frame = 0;
	}

	// offset in frames
	public void setFrameOffset(float offset) {
		frameOffset = offset;
	}

	public void UpdateAnimation() {
		// The count of frames is fractional. For example, 0.05 s at 12 fps adds 0.6.
		frame += (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * framesPerSecond;
	}

	public void UpdateAnimation(SpriteRenderer spriteRenderer) {
		UpdateAnimation();
		Animate(spriteRenderer, getIndex());
	}

	public void Animate(SpriteRenderer spriteRenderer, int index) {
		spriteRenderer.sprite = frames[index % frames.Length];
	}

	public int getIndex() {
		// The offset is added before truncating, so an offset of 1.5 with frame 0.6 gives index 2.
		int index = (int)(frame + frameOffset);
		if(loop) {
			return index % frames.Length;
		}
		// One-shot animations stay on the last frame once they pass the end.
		return Mathf.Min(index, frames.Length - 1);
	}

	public bool IsFinished() {
		// With 4 frames and no offset, this becomes true when frame reaches 4: after 1/3 s at 12
		// fps.
		return !loop && frame + frameOffset >= frames.Length;
	}

	public void Reset() {
		frame = 0;
	}
}

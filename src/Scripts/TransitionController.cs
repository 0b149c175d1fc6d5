/*
 * Covers the screen with a grid of animated tiles to fade between scenes. Start builds the grid,
 * parents it to the camera and hides every tile. Fade begins either a fade-in, which plays the
 * in-frames on every tile and leaves them on the last one, or a fade-out, which plays the
 * out-frames and then hides the tiles. Other scripts poll getState until it returns None.
 * displayLevelText shows a level label for a short time before the fade-out begins.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransitionController : MonoBehaviour {
	public enum State {
		None,
		FadeIn,
		FadeOut,
	}
	public GameObject camera;
	public GameObject transitionTilePrefab;
	
	public Sprite[] inSprites;
	public Sprite[] outSprites;
	public GameObject[] levelTextSprites;

	protected int w;
	protected int h;
	/// <summary>
	/// Starts as None, the enum default, and Fade only changes it from None.
	/// </summary>
	protected State state;
	protected int displayTextTime;
	protected GameObject levelText;

	protected FrameAnimation transitionIn = new FrameAnimation();
	protected FrameAnimation transitionOut = new FrameAnimation();
	protected List<GameObject> tiles = new List<GameObject>();

	void Start () {
		transitionIn.Init(inSprites, 30f, false, true);
		transitionOut.Init(outSprites, 30f, false, true);

		// Rows cover twice the orthographic size in 0.16-unit tiles, plus 4 spare. For example,
		// size 1.6 gives 24 rows, and on a 1920x1080 screen 24 × 1920 / 1080 = 42 columns with
		// integer division.
		h = (int)(camera.camera.orthographicSize/ 0.16f*2) + 4;
		w = h * Screen.width / Screen.height;
		for(int i = 0; i<w*h; i++)
		{
			// Tiles are laid out row by row, centred on the camera.
			float x = (i % w) * 0.16f - w * 0.16f / 2.0f;
			float y = (i / w)* 0.16f - h * 0.16f / 2.0f;
			GameObject tile = Instantiate(transitionTilePrefab) as GameObject;
			tile.transform.position = new Vector3(x, y, -9.5f);
			tile.transform.parent = camera.transform;
			SpriteRenderer tileSprite = tile.renderer as SpriteRenderer;
			tileSprite.enabled = false;
			tiles.Add(tile);
		}
	}
	
	void Update () {
		if(state == State.FadeIn)
		{
			transitionIn.UpdateAnimation();
			foreach(GameObject t in tiles)
			{
				SpriteRenderer tileSprite = t.renderer as SpriteRenderer;
				if(transitionIn.IsFinished())
				{
					// Once the fade-in finishes, every tile holds the last in-frame so the screen
					// stays covered.
					transitionIn.Animate(tileSprite, inSprites.Length-1);
				}
				else
				{
					tileSprite.enabled = true;
					transitionIn.Animate(tileSprite, transitionIn.getIndex());
				}
			}
			
			if(transitionIn.IsFinished())
			{
				state = State.None;
			}
		}
		else if(state == State.FadeOut)
		{
			// While the text counts down in frames, the out-animation is reset each frame, so it
			// begins only after the text is hidden.
			if(displayTextTime > 0)
			{
				displayTextTime--;

				levelText.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, -9.6f);
				if(displayTextTime <= 0) {
					levelText.renderer.enabled = false;
				}
				transitionOut.Reset();
			}
			else
			{
				transitionOut.UpdateAnimation();
			}

			foreach(GameObject t in tiles)
			{
				SpriteRenderer tileSprite = t.renderer as SpriteRenderer;
				if(transitionOut.IsFinished())
				{
					// Finished tiles are hidden, revealing the scene.
					tileSprite.enabled = false;
				}
				else
				{
					tileSprite.enabled = true;
					transitionOut.Animate(tileSprite, transitionOut.getIndex());
				}
			}
			
			if(transitionOut.IsFinished())
			{
				state = State.None;
			}
		}
	}
	/// <summary>
	/// Requests made while a transition is running are ignored.
	/// </summary>
	public void Fade(State state)
	{
		if(this.state == State.None)
		{
			this.state = state;
			if(state == State.FadeIn)
			{
				transitionIn.Reset();
			}
			
			else if(state == State.FadeOut)
			{
				transitionOut.Reset();
			}
		}
	}
	
	public State getState()
	{
		return state;
	}

	public void addOffset(Vector3 offset)
	{
		foreach(GameObject t in tiles)
		{
			t.transform.position += offset;
		}
	}

	public void displayLevelText()
	{
		// The text stays for 30 Update frames before the tiles start to fade out.
		displayTextTime = 30;
		// The current level number indexes levelTextSprites directly.
		levelText = Instantiate(levelTextSprites[GameController.instance.getCurrentLevel()]) as GameObject;
		levelText.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, -9.6f);
		Fade(State.FadeOut);
	}
}

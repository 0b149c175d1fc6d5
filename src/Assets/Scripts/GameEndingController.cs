/*
 * Runs the end-of-game scene as a timeline driven by Time.timeSinceLevelLoad. Start calls the
 * transition's FadeOut and builds position tweens for the VR, head and bird objects. It also
 * records the finished pack's doves, submits the summed score and reports a platform achievement.
 * Each Update places the tweened objects, fires four sound cues in order, starts the eye
 * animation, fades in the colour layer, and handles and slides in the buttons. Pressing play
 * starts FadeIn; once the transition reports no state, the controller resets GameController,
 * unlocks the next pack and loads PackSelection.
 */
using UnityEngine;

public class GameEndingController : MonoBehaviour 
{
	public TransitionController transition;
	
	protected Tween headTween = new Tween();
	public GameObject head = null;
	
	protected Tween vrTween = new Tween();
	public GameObject vr = null;
	
	/// <summary>
	/// Timeline marks: eyes start at about 3.17 s, the colour layer fades from 3.4 s for 0.5 s, and
	/// the buttons move after 4 s; Update compares each against timeSinceLevelLoad.
	/// </summary>
	protected float eyesAnimTime    = 3.1666667F;
	
	public GameObject eyes = null;
	protected bool buttonPressed = false;
	protected bool starting = false;
	protected bool eyesAnimatedStarted = false;
	
	protected float colorLayerTime = 3.4F;
	protected float colorLayerDuration = 0.5F;
	public GameObject colourLayer = null;
	
	protected float socialButtonAppearTime = 4F;
	/// <summary>
	/// Vertical offset added to every button's y; LayoutSocialButtons eases it from -3 toward 0
	/// once socialButtonAppearTime has passed.
	/// </summary>
	protected float socialButtonOffset = -3;
	
	protected Tween birdTween = new Tween();
	public GameObject bird1 = null;
	public GameObject bird2 = null;
	
	/// <summary>
	/// Each of these sprite arrays holds the idle sprite at index 0 and the pressed sprite at index
	/// 1.
	/// </summary>
	public Sprite[] gameCenterStates;
	public GameObject gameCenter = null;
	
	public Sprite[] facebookStates;
	public GameObject facebook = null;
	
	public Sprite[] twitterStates;
	public GameObject twitter = null;
	
	public Sprite[] shareStates;
	public GameObject share = null;
	
	public Sprite[] playStates;
	public GameObject play = null;
	
	public Sprite[] achievementsStates;
	public GameObject achievements = null;
	
	/// <summary>
	/// Step counter for the four timed sound cues; each cue fires once, when the count equals its
	/// position and its time has passed.
	/// </summary>
	protected int chirpPlayedCount = 0;
	protected AudioSource audio = null;
	
	void Start () 
	{
		transition.Fade(TransitionController.State.FadeOut);
		GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.TitleScreen);
		
		// VR
		vrTween.states.Add(new Tween.TweenState(){ duration = 1.9333333F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08703887F, 0.2647391F, -1F) } });
		// The VR, head and bird tweens share their first three durations of 1.93, 0.33 and 0.07 s,
		// so all three objects move in step; the final state has no duration.
		vrTween.states.Add(new Tween.TweenState(){ duration = 0.33333334F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08703887F, 0.2647391F, -1F) } });
		vrTween.states.Add(new Tween.TweenState(){ duration = 0.06666667F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08703887F, 0.3147391F, -1F) } });
		vrTween.states.Add(new Tween.TweenState(){ duration = 0.7F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08703887F, 0.3147391F, -1F) } });
		vrTween.states.Add(new Tween.TweenState(){ def = new Tween.ObjectDef(){ position = new Vector3( 0.08703887F, 1.5497391F, -1F) } });
		
		// HEAD
		headTween.states.Add(new Tween.TweenState(){ duration = 1.9333333F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08728513F, 0.1582576F, -0.5F) } });
		headTween.states.Add(new Tween.TweenState(){ duration = 0.33333334F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08728513F, 0.1582576F, -0.5F) } });
		headTween.states.Add(new Tween.TweenState(){ duration = 0.06666667F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08728513F, 0.2082576F, -0.5F) } });
		// The head's fourth step lasts 0.2 s instead of 0.7 s, so it reaches its last state about
		// 0.5 s before the VR object and the birds.
		headTween.states.Add(new Tween.TweenState(){ duration = 0.2F, def = new Tween.ObjectDef(){ position = new Vector3( 0.08728513F, 0.1432576F, -0.5F) } });
		headTween.states.Add(new Tween.TweenState(){ def = new Tween.ObjectDef(){ position = new Vector3( 0.08728513F, 0.20325759F, -0.5F) } });
		
		// BIRD
		birdTween.states.Add(new Tween.TweenState(){ duration = 1.9333333F, def = new Tween.ObjectDef(){ position = new Vector3( -3.3F, 1.6F, -0.5F) } });
		birdTween.states.Add(new Tween.TweenState(){ duration = 0.33333334F, def = new Tween.ObjectDef(){ position = new Vector3(  -0.49F,    0, -0.5F) } });
		birdTween.states.Add(new Tween.TweenState(){ duration = 0.06666667F, def = new Tween.ObjectDef(){ position = new Vector3(  -0.49F, 0.05F, -0.5F) } });
		birdTween.states.Add(new Tween.TweenState(){ duration = 0.7F, def = new Tween.ObjectDef(){ position = new Vector3(  -0.49F, 0.05F, -0.5F) } });
		birdTween.states.Add(new Tween.TweenState(){ def = new Tween.ObjectDef(){ position = new Vector3(  -0.49F, 1.28500002F, -0.5F) } });
		
		// Starts fully transparent; Update raises alpha linearly over 3.4 to 3.9 s, e.g. at 3.65 s
		// alpha is 0.5.
		Utils.GetSpriteRenderer(colourLayer).color = new Color(1F, 1F, 1F, 0F);
		
		GameController instance = GameController.instance;
		// Cleared so the flag raised by NextLevel does not stay set.
		instance.shouldStartEndScreen = false;
		// Stores this run's totalDoveCollected as the pack's best; SetDoveCollectedInPack ignores
		// it unless it is higher.
		instance.SetDoveCollectedInPack (instance.GetCurrentPack(), instance.totalDoveCollected);
		
		// The submitted score is the sum of the best counts of all three packs, not just this run.
		Utils.SubmitScore(instance.GetDoveCollectedInPack(0) + instance.GetDoveCollectedInPack(1) + instance.GetDoveCollectedInPack(2));
		
		// Only "ios" and "android" report an achievement, each with its own identifier; other
		// platforms skip it.
		if (instance.getPlatform() == "ios")
		{
			Utils.ReportAchievement("thirdPack");
		}
		else if (instance.getPlatform() == "android")
		{
			Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_THIRD_PACK");
		}
		
		// Called once here so that per-platform buttons are hidden before the first
		// UpdateSocialButtons checks input.
		LayoutSocialButtons();
		
		// One source plays every cue; later cues swap its clip.
		audio = gameObject.AddComponent("AudioSource") as AudioSource;
		audio.clip = Resources.Load("sfx/bird") as AudioClip;
	}
	
	void Update () 
	{
		// Sampled at the scene's elapsed time, so positions follow the clock rather than the frame
		// count.
		vr.transform.position   = vrTween.GetState(Time.timeSinceLevelLoad).position;
		head.transform.position = headTween.GetState(Time.timeSinceLevelLoad).position;
		bird1.transform.position = birdTween.GetState(Time.timeSinceLevelLoad).position;
		// bird2 mirrors bird1 about x = 0.09 using x2 = 0.18 − x1, so bird1 at −0.49 puts bird2 at
		// 0.67.
		bird2.transform.position = new Vector3(0 + 0.18F - bird1.transform.position.x, bird1.transform.position.y, bird1.transform.position.z);
		
		// Cues 0 and 1 replay the bird clip at 0.45 s and 0.75 s at slightly different volumes;
		// the counter still advances when sound is off, so a muted cue is skipped rather than
		// delayed.
		if (chirpPlayedCount == 0 && Time.timeSinceLevelLoad >= 0.45F)
		{
			audio.volume = 0.75f;
			if (GameController.instance.IsSfxEnabled())
				audio.Play();
			chirpPlayedCount++;
		}
		
		if (chirpPlayedCount == 1 && Time.timeSinceLevelLoad >= 0.75F)
		{
			audio.volume = 0.7f;
			if (GameController.instance.IsSfxEnabled())
				audio.Play();
			chirpPlayedCount++;
		}
		
		if (chirpPlayedCount == 2 && Time.timeSinceLevelLoad >= 2.25F)
		{
			audio.volume = 1f;
			// From this cue on the clip is replaced, so the bird clip set in Start is not used
			// again.
			audio.clip = Resources.Load("sfx/vr") as AudioClip;
			if (GameController.instance.IsSfxEnabled())
				audio.Play();
			chirpPlayedCount++;
		}
		
		if (chirpPlayedCount == 3 && Time.timeSinceLevelLoad >= 3.35F)
		{
			audio.volume = 1f;
			audio.clip = Resources.Load("sfx/color") as AudioClip;
			if (GameController.instance.IsSfxEnabled())
				audio.Play();
			chirpPlayedCount++;
		}
		
		if (! eyesAnimatedStarted && Time.timeSinceLevelLoad >= eyesAnimTime)
		{
			Animator eyesAnimator = eyes.GetComponent<Animator>();
			
			// Rebind resets the animator before Play, so the eye animation starts from the
			// beginning.
			eyesAnimator.Rebind();
			eyesAnimator.Play(Animator.StringToHash("eyes_anim"));
			
			eyesAnimatedStarted = true;
		}
		
		// The window check keeps alpha within 0 to 1; after 3.9 s the last value written stays.
		if (Time.timeSinceLevelLoad >= colorLayerTime && Time.timeSinceLevelLoad <= colorLayerTime + colorLayerDuration)
		{
			Utils.GetSpriteRenderer(colourLayer).color = new Color(1F, 1F, 1F, (Time.timeSinceLevelLoad - colorLayerTime) / colorLayerDuration);
		}
		
		// Input is checked before the layout moves the buttons this frame.
		UpdateSocialButtons();
		LayoutSocialButtons();
		
		// Waits for the fade started by the play button to end. Reset leaves currentPack alone, so
		// UnlockNextPack still marks the pack just finished.
		if (starting && transition.getState() == TransitionController.State.None)
		{
			GameController.instance.Reset ();
			GameController.instance.UnlockNextPack();
        	Application.LoadLevel ("PackSelection");
		}
	}

	/// <summary>
	/// Each frame this resets every active button to its idle sprite, shows the pressed sprite
	/// while the pointer holds or releases over its collider, and acts on release. The index
	/// selects the action, so buttons and states must keep the same order: 0 leaderboard, 1 and 2
	/// share with a screenshot, 3 plain share, 4 play, 5 achievements.
	/// </summary>
	private void UpdateSocialButtons()
	{
		Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
		// Ends true if the pointer is over any active button, whether pressed or not.
		buttonPressed = false;
		
		GameObject[] buttons = {
			gameCenter,
			twitter,
			facebook,
			share,
			play,
			achievements
		};
		
		Sprite[][] states = {
			gameCenterStates,
			twitterStates,
			facebookStates,
			shareStates,
			playStates,
			achievementsStates
		};
		
		for (int i = 0; i < buttons.Length; i++)
		{
			// Buttons hidden by LayoutSocialButtons are skipped, so their actions cannot fire.
			if (buttons[i].activeSelf)
			{
				Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][0];
				
				// A button without a 2D collider keeps its idle sprite and never acts.
				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(pos))
				{
					if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
					{
						Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][1];
					}
					
					if (Input.GetMouseButtonUp(0))
					{
						if (i == 0)
						{
							Utils.ShowLeaderboard();
						}
						else if (i == 1)
						{
							Utils.SocialShareWithScreenshot("twitter", "Finally beat 8bit Doves! Super hard but fun! www.retrobirds.example #Ralnozo #Retro #8bitDoves");
						}
						else if (i == 2)
						{
							Utils.SocialShareWithScreenshot("facebook", "Finally beat 8bit Doves! Super hard but fun! www.retrobirds.example #Ralnozo #Retro #8bitDoves");
						}
						else if (i == 3)
						{
							Utils.SocialShare("All", "Finally beat 8bit Doves! Super hard but fun! www.retrobirds.example #Ralnozo #Retro #8bitDoves");
						}
						else if (i == 4)
						{
							transition.Fade(TransitionController.State.FadeIn);
							// Only raises the flag; Update changes the scene once the transition
							// has finished.
							starting = true;
						}
						else if (i == 5)
						{
							Utils.ShowAchievements();
						}
					}
					
					buttonPressed = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets which buttons are active and where they sit, per platform, along the bottom corners of
	/// the screen.
	/// </summary>
	private void LayoutSocialButtons()
	{
		if (Time.timeSinceLevelLoad > socialButtonAppearTime)
		{
			// Shrinks the offset by 15% on each call, giving −3, −2.55, −2.17 and so on, so the
			// buttons slide up toward y = −0.8 quickly and then slowly; the rate is per frame, not
			// per second.
			socialButtonOffset = socialButtonOffset - (socialButtonOffset * 0.15f);
		}
		
		string platform = GameController.instance.getPlatform();
		if (platform == "ios")
		{
			share.SetActive(false);
			achievements.SetActive(false);
			
			// Left-side buttons sit 0.32 apart, starting 0.24 in from the bottom-left corner; play
			// sits 0.6 in from the bottom-right corner.
			gameCenter.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F, -0.8F + socialButtonOffset, -3);
			facebook.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F + 0.32f, -0.8F + socialButtonOffset, -3);
			twitter.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F + 0.64f, -0.8F + socialButtonOffset, -3);
			
			play.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomRight).x - 0.6F, -0.8F + socialButtonOffset, -3);
		}
		else if (platform == "android")
		{
			twitter.SetActive(false);
			facebook.SetActive(false);
			
			gameCenter.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F, -0.8F + socialButtonOffset, -3);
			share.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F + 0.32f, -0.8F + socialButtonOffset, -3);
			achievements.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F + 0.64f, -0.8F + socialButtonOffset, -3);
			
			play.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomRight).x - 0.6F, -0.8F + socialButtonOffset, -3);
		} 
		else if (platform == "kindle")
		{
			twitter.SetActive(false);
			facebook.SetActive(false);
			gameCenter.SetActive(false);
			
			share.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24F, -0.8F + socialButtonOffset, -3);
			play.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomRight).x - 0.6F, -0.8F + socialButtonOffset, -3);
		}
		// web
		else
		{
			// Any other platform hides these four buttons but leaves play and achievements where
			// the scene placed them, without the slide-in offset.
			gameCenter.SetActive(false);
			share.SetActive(false);
			twitter.SetActive(false);
			facebook.SetActive(false);
		}
	}
}

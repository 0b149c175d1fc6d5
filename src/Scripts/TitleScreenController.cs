/*
 * Runs the title screen. Start positions the corner buttons and builds the platform's dropdown
 * list. Each frame, Update handles the main buttons, the cog and the dropdown by testing the mouse
 * position against their colliders. Choices that leave the scene start a fade-in through the
 * transition controller and set a flag, and a later Update loads the scene once the transition
 * reports None. All input handling is skipped while a popup is rendered or after the level load
 * has begun, and GoogleServicesStateUpdated rebuilds the dropdown when sign-in changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleScreenController : MonoBehaviour 
{
	public TransitionController transition;
	public Ads ads;
	public PopupController popup;
	public Sprite[] cogStates;
	public GameObject cog;
	
	public Sprite[] dropdownStates;
	public GameObject dropdown;
	
	public Sprite[] moreRalnozoStates;
	public GameObject moreRalnozo;
	
	public Sprite[] gamecenterStates;
	public GameObject gamecenter;
	
	public Sprite[] achievementsStates;
	public GameObject achievements;
	
	public GameObject playButton;
	public Sprite[] playFrames;
	
	public GameObject leaderboardButton;
	public Sprite[] leaderboardFrames;

	public Sprite[] signInStates;
	public GameObject signIn;
	
	public GameObject gameboyButton;
	public Sprite[] gameboyFrames;
	
	/// <summary>
	/// Fraction of the remaining distance a dropdown item covers per frame; at 0.5, an item halves
	/// its gap to its target every frame.
	/// </summary>
	public float dropdownVelocity = 0.5f;

	public enum DropDownItemType
	{
		MoreRalnozo,
		GameCenter,
		Facebook,
		Twitter,
		Share,
		Achievements,
		GooglePlus
	}

	/// <summary>
	/// One dropdown entry: the object to move, where it should slide to, its normal and pressed
	/// sprites, and the action it triggers on release.
	/// </summary>
	protected class DropDownItem
	{
		public GameObject gameObject;
		public Vector3 target;
		public Sprite[] states;
		/// <summary>
		/// Items built without a type keep the enum's default value, MoreRalnozo, because it is the
		/// first member.
		/// </summary>
		public DropDownItemType type;
	}
	
	public GameObject loadingIndicator;
	
	public GameObject notificationBubble;
	
	/// <summary>
	/// These three flags record which scene change is pending; each is set on a click and acted on
	/// once the fade-in finishes.
	/// </summary>
	private bool starting;
	private bool goingToStore;
	private bool goingToCredits;
	
	protected bool dropdownEnabled;
	
	protected List<DropDownItem> dropDownItems = new List<DropDownItem>();
	/// <summary>
	/// Non-null once the level load has started; Update then returns immediately, freezing all
	/// input.
	/// </summary>
	protected AsyncOperation asyncOp;

	protected AudioSource audio;
	
	private void Start()
	{
		transition.Fade(TransitionController.State.FadeOut);
		notificationBubble.SetActive(false);
		
		// Index 0 is skipped. The bubble appears if any later bird is still locked even though the
		// total doves collected has reached its threshold.
		for(int i=1; i< GameController.instance.birdNames.Length; i++) {
			if(!GameController.instance.IsBirdUnlocked(GameController.instance.birdNames[i]) && GameController.instance.GetTotalDovesCollected() >= GameController.instance.birdThresholds[i]) {
				notificationBubble.SetActive(true);
				break;
			}
		}

		
		// The cog sits 0.18 in from the top-right corner and the dropdown 0.18 in from the
		// top-left, both 0.02 up; target is then reused as the stacking point for every dropdown
		// item.
		Vector3 target = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.18f, 0.02f);
		cog.transform.position = new Vector3(target.x, target.y, -2.75f);
		
		target = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.18f, 0.02f);
		dropdown.transform.position = new Vector3(target.x, target.y, -7.25f);

		if(GameController.instance.getPlatform() == "android" )
		{
			// On Android, the leaderboard and achievement entries are added only for a signed-in
			// player, and the sign-in entry is always added last.
			if(Utils.IsPlayerSignedIn())
			{
				dropDownItems.Add(new DropDownItem()
				                  {
										gameObject = gamecenter,
										target = target,
										states = gamecenterStates,
										type = DropDownItemType.GameCenter
								  });
				
				dropDownItems.Add(new DropDownItem()
								  {
										gameObject = achievements,
										target = target,
										states = achievementsStates,
										type = DropDownItemType.Achievements
								  });

			}

			dropDownItems.Add(new DropDownItem()
				              {
			                        gameObject = moreRalnozo,
					                target = target,
			                        states = moreRalnozoStates
				              });
			
			dropDownItems.Add(new DropDownItem()
			                  {
				 					gameObject = signIn,
									target = target,
									states = signInStates,
									type = DropDownItemType.GooglePlus
							  });
		}
		else if(GameController.instance.getPlatform() == "ios")
		{
			dropDownItems.Add(new DropDownItem()
	                          {
				 					gameObject = gamecenter,
									target = target,
									states = gamecenterStates,
									type = DropDownItemType.GameCenter
							  });
			
			dropDownItems.Add(new DropDownItem()
			                  {
				 					gameObject = achievements,
									target = target,
									states = achievementsStates,
									type = DropDownItemType.Achievements
							  });

			dropDownItems.Add(new DropDownItem()
			                  {
									gameObject = moreRalnozo,
									target = target,
									states = moreRalnozoStates
							  });
		}
		else if(GameController.instance.getPlatform() == "web")
		{
			// The web build has no dropdown, so the item list stays empty.
			dropdown.SetActive(false);
		}
		
		// Every item starts hidden and stacked on the dropdown button until the menu is opened.
		for(int i=0; i<dropDownItems.Count; i++)
		{
			dropDownItems[i].gameObject.renderer.enabled = false;
			dropDownItems[i].gameObject.transform.position = target;
		}

		GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic1);

		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}
	
	private void Update()
	{
		if(asyncOp != null)
		{
			return;
		}
		// The popup is activated only while no fade is running, and deactivated during one.
		if(transition.getState() == TransitionController.State.None)
		{
			if(!popup.gameObject.activeSelf)
			{
				popup.gameObject.SetActive(true);
			}
		}
		else
		{
			popup.gameObject.SetActive(false);
		}

		// A visible popup blocks all the button handling below.
		if(popup.renderer.enabled)
		{
			return;
		}

		UpdateButtons ();
		UpdateCogButton ();
		UpdateDropdownButton ();
		
		// The level load starts only after the fade-in has finished, so the screen is covered
		// before the scene switches.
		if(starting && transition.getState() == TransitionController.State.None && asyncOp == null)
		{
			asyncOp = Application.LoadLevelAsync("Level");
			StartCoroutine(LoadLevel());
			loadingIndicator.SetActive(true);
		}
		else if(goingToCredits && transition.getState() == TransitionController.State.None)
		{
			// Credits and the store use a blocking load, unlike the level.
			Application.LoadLevel("Credits");
		}

		else if(goingToStore && transition.getState() == TransitionController.State.None)
		{
			Application.LoadLevel("BirdStore");
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Utils.ShowExitConfirm();
		}
	}
	
	/// <summary>
	/// Waits one frame at a time until the async load reports done, then logs it.
	/// </summary>
	private IEnumerator LoadLevel()
	{
		while(!asyncOp.isDone)
		{			
			yield return null;
		}

		Debug.Log("Loading complete");
	}
	
	private void UpdateButtons()
	{
		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// The bubble bounce runs time 9 times faster than real time, and one cycle spans 3π ≈ 9.42
		// of it, about 1.05 s. diff falls from 1 to 0 over each cycle, so the height 0.04 × √diff
		// × |sin(time)| gives bounces that shrink and then restart at full height.
		if(notificationBubble.activeSelf) {
			float timeBetweenBounces = 3f * 3f;
			float totalTime = 2 * Mathf.PI * 1.5f;
			
			float time = (Time.timeSinceLevelLoad * timeBetweenBounces);
			float diff = Mathf.Repeat(totalTime - time, totalTime) / totalTime;
			notificationBubble.transform.position = gameObject.transform.position + new Vector3(-0.4793975f, -0.209211f, -1) + new Vector3(0, Mathf.Pow(diff, 0.5f) * Mathf.Abs(Mathf.Sin(time)) * 0.04f, 0);
		}
		// The two arrays are parallel: button i uses sprite set i, where frame 0 is normal and
		// frame 1 is pressed.
		GameObject[] buttons = new GameObject[]{ playButton, leaderboardButton, gameboyButton};
		Sprite[][] buttonSprites = new Sprite[][]{ playFrames,leaderboardFrames, gameboyFrames};
		
		for(int i = 0; i < buttons.Length; i++)
		{	
			if(buttons[i].activeSelf)
			{
				Utils.GetSpriteRenderer(buttons[i]).sprite = buttonSprites[i][0];
				// The pressed frame shows while the button is held or released over it; the action
				// fires only on a release over the collider.
				if(buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(mousePos))
				{
					if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
					{
						Utils.GetSpriteRenderer(buttons[i]).sprite = buttonSprites[i][1];
					}
					if(Input.GetMouseButtonUp(0))
					{
						// Index 0 starts the game only if no other scene change is pending; index
						// 1 heads to the bird store.
						if(i == 0 && !starting && !goingToStore && !goingToCredits) {
							transition.Fade(TransitionController.State.FadeIn);
							starting = true;
						}
						else if(i == 1) {
							transition.Fade(TransitionController.State.FadeIn);
							goingToStore = true;
						}
						else if(i == 2)
						{
							// Opens the cross-promotion page for the current platform; other
							// platforms open a browser window through the page's JavaScript.
							Utils.AnalyticsEvent("Cross-promotion", "8bit Doves Clicked", null);

							if(GameController.instance.getPlatform() == "ios")
							{
								Application.OpenURL("https://itunes.apple.com/us/app/sample-game/id000000000?ls=1&mt=8");
							}
							else if(GameController.instance.getPlatform() == "android")
							{
								Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.samplegame");					
							}
							else
							{
								Application.ExternalEval("window.open('http://www.samplegame.example','8bit Doves')");
							}
						}

						// The click sound plays on any release over an active button, including a
						// play click that was ignored.
						if(GameController.instance.IsSfxEnabled()) {
							audio.Play();
						}
					}
				}
			}
		}
	}
	
	protected void UpdateCogButton()
	{
		// The cog stops responding once the game is starting or credits are pending.
		if(starting || goingToCredits)
		{
			return;
		}

		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		SpriteRenderer spriteRenderer = cog.renderer as SpriteRenderer;
		// Reset to the normal frame every frame; the pressed frame is applied after the click
		// check if the mouse is down over the cog.
		spriteRenderer.sprite = cogStates[0];
		if(cog.collider2D && cog.collider2D.OverlapPoint(mousePos))
		{
			if(Input.GetMouseButtonUp(0))
			{
				transition.Fade(TransitionController.State.FadeIn);
				goingToCredits = true;
				
				if(GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
			}
			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
			{
				spriteRenderer.sprite = cogStates[1];
			}
		}
	}
	
	
	protected void UpdateDropdownButton()
	{
		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		SpriteRenderer spriteRenderer = dropdown.renderer as SpriteRenderer;
		spriteRenderer.sprite = dropdownStates[0];
		if(dropdown.collider2D && dropdown.collider2D.OverlapPoint(mousePos))
		{
			if(Input.GetMouseButtonUp(0))
			{
				ChangeDropDownState();
				
				if(GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
			}
			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
			{
				spriteRenderer.sprite = dropdownStates[1];
			}
		}
		
		// Items are moved every frame, even while the menu is closed, so they can slide back and
		// hide.
		UpdateDropDownButtons();
	}

	protected void ChangeDropDownState()
	{
		// Opening enables each item and spreads the items downwards; closing only retargets them,
		// and UpdateDropDownButtons hides each one as it arrives.
		dropdownEnabled = !dropdownEnabled;
		for(int i=0; i<dropDownItems.Count; i++)
		{
			if(!dropdownEnabled)
			{
				dropDownItems[i].target = dropdown.transform.position + new Vector3(0, 0, -6.25f);

			}
			else
			{
				dropDownItems[i].gameObject.renderer.enabled = true;
				// Item i goes (i+1) × 0.32 below the button; for example, the third item (i = 2)
				// goes 0.96 below.
				dropDownItems[i].target = dropdown.transform.position+new Vector3(0, -(i+1)*0.32f, -6.25f);

			}
		}
	}
	
	protected void UpdateDropDownButtons()
	{
		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
		for(int i=0; i<dropDownItems.Count; i++)
		{
			// Clicks are checked only while the menu is open.
			if(dropdownEnabled)
			{
				SpriteRenderer spriteRenderer = dropDownItems[i].gameObject.renderer as SpriteRenderer;
				spriteRenderer.sprite = dropDownItems[i].states[0];
				if(dropDownItems[i].gameObject.collider2D && dropDownItems[i].gameObject.collider2D.OverlapPoint(mousePos))
				{
					if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
					{
						spriteRenderer.sprite = dropDownItems[i].states[1];
					}
					if(Input.GetMouseButtonUp(0))
					{
						switch(dropDownItems[i].type)
						{
						case DropDownItemType.MoreRalnozo:
							ads.OpenMoreRalnozo();
							break;
						case DropDownItemType.GameCenter:
							Utils.ShowLeaderboard();
							break;
						case DropDownItemType.Achievements:
							Utils.ShowAchievements();
							break;
						case DropDownItemType.GooglePlus:
							if(Utils.IsPlayerSignedIn())
							{
								Utils.GooglePlayServicesSignOut();
							}
							else
							{
								Utils.GooglePlayServicesUserSignIn();
							}
							break;
						}
					}
				}
			}
			// Moves a dropdownVelocity fraction of the gap toward the target, offset by this
			// object's position, then pins z to -4.25 so the items draw at a fixed depth.
			dropDownItems[i].gameObject.transform.position += (dropDownItems[i].target - dropDownItems[i].gameObject.transform.position+transform.position)*dropdownVelocity; 
			dropDownItems[i].gameObject.transform.position = new Vector3(dropDownItems[i].gameObject.transform.position.x, dropDownItems[i].gameObject.transform.position.y, -4.25f);
			
			float distFromTarget = Mathf.Abs(dropDownItems[i].gameObject.transform.position.y - dropdown.transform.position.y);
			
			// A closing item is hidden once it is within 0.05 of the button vertically.
			if(distFromTarget < 0.05f && !dropdownEnabled)
			{
				dropDownItems[i].gameObject.renderer.enabled = false;
			}
			if(distFromTarget > 0.25f)
			{
				distFromTarget = 0.25f;
			}
			// Scale grows with vertical distance, capped at 0.25 × 4 = 1. An item 0.125 below the
			// button draws at half size, and the first item fully open at 0.32 draws at full size.
			dropDownItems[i].gameObject.transform.localScale = new Vector3(distFromTarget*4, distFromTarget*4, distFromTarget*4);
		}
	}

	public void GoogleServicesStateUpdated()
	{
		// Old entries are hidden before the list is cleared, because entries left out of the new
		// list would otherwise stay visible.
		for(int i=0; i<dropDownItems.Count; i++)
		{
			dropDownItems[i].gameObject.renderer.enabled = false;
		}
		
		dropDownItems.Clear();

		Vector2 target = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.18f, 0.02f);
		dropdown.transform.position = new Vector3(target.x, target.y, -7.25f);

		// Rebuilds the Android layout: leaderboard and achievements only when signed in, then the
		// sign-in entry last.
		if(Utils.IsPlayerSignedIn())
		{
			dropDownItems.Add(new DropDownItem()
			                  {
									gameObject = gamecenter,
									target = target,
									states = gamecenterStates,
									type = DropDownItemType.GameCenter
							  });
			
			dropDownItems.Add(new DropDownItem()
			                  {
									gameObject = achievements,
									target = target,
									states = achievementsStates,
									type = DropDownItemType.Achievements
							  });
		}

		dropDownItems.Add(new DropDownItem()
			              {
			                 	gameObject = moreRalnozo,
			                    target = target,
			                    states = moreRalnozoStates
				          });

		dropDownItems.Add(new DropDownItem()
		                  {
								gameObject = signIn,
								target = target,
								states = signInStates,
								type = DropDownItemType.GooglePlus
						  });

		for(int i=0; i<dropDownItems.Count; i++)
		{
			dropDownItems[i].gameObject.renderer.enabled = true;
			dropDownItems[i].gameObject.transform.position = target;
		}

		// Toggling twice leaves the open or closed state as it was but recomputes every target for
		// the new list: an open menu fans out again, and a closed one collapses and hides.
		ChangeDropDownState();
		ChangeDropDownState();
	}
	
	public void Quit()
	{
		Application.Quit();
	}

}

/*
 * An aviary screen where the player pages through birds. It shows each bird's illustration or
 * silhouette, its unlock price and a selection tick, and collected doves are spent to unlock and
 * select birds. Start shows the dove total and, if "doves" is not yet unlocked, calls UnlockBird
 * with the index still 0; otherwise it restores the index of the selected bird. Update loads the
 * title or credits scene once a fade started by a button has finished, and it polls the buttons
 * through UpdateButtons, which hit-tests the mouse against each button's collider.
 * UpdateSelectedBird clamps the index and redraws, while UnlockBird spends doves through
 * GameController.
 */
using UnityEngine;

public class BirdStore : MonoBehaviour {

	#region vars
	public TransitionController transition;
	public Ads ads;

	// Buttons
	public Sprite[] selectStates;
	public Sprite[] unlockStates;
	public GameObject select;

	public Sprite[] backStates;
	public GameObject back;

	public Sprite[] leftStates;
	public GameObject left;

	public Sprite[] rightStates;
	public GameObject right;

	public Sprite[] exitStates;
	public GameObject exit;

	public GameObject adsButton;
	public GameObject ralnozoButton;
	public Sprite[] adsFrames;
	public Sprite[] ralnozoFrames;

	// State
	public GameObject illustration;
	public Sprite[] birdIllustrations;

	public NumberLabelComponent total;

	public GameObject birdLabel;
	public Sprite[] birdsLabel;
	public Sprite[] birdsSilouhette;
	public Sprite unknownLabel;

	public GameObject tick;

	public NumberLabelComponent doveCountForUnlocking;

	public GameObject padlock;
	#endregion

	/// <summary>
	/// Index shared by birdNames, the sprite arrays and birdThresholds; UpdateSelectedBird keeps it
	/// inside birdThresholds' bounds.
	/// </summary>
	private int birdSelectedIndex;
	/// <summary>
	/// Set when a fade toward another scene starts; Update loads that scene once the transition
	/// state is back to None.
	/// </summary>
	private bool goingBack;
	private bool goingToCredits;
	
	private AudioSource audio;
	private AudioClip selectSfx;
	private AudioClip noSelectSfx;
	private AudioClip unlockingSfx;
	
	void Start () {
		audio = gameObject.AddComponent<AudioSource>();
		selectSfx = Resources.Load("sfx/select2") as AudioClip;
		noSelectSfx = Resources.Load("sfx/locked") as AudioClip;
		unlockingSfx = Resources.Load("sfx/endlevel") as AudioClip;

		transition.Fade(TransitionController.State.FadeOut);

		total.SetNumber(GameController.instance.GetTotalDovesCollected());
		
		// On the first visit UnlockBird runs with birdSelectedIndex still 0; otherwise the index
		// is found by matching names and stays 0 if none matches.
		if (!GameController.instance.IsBirdUnlocked("doves")) {
			UnlockBird("doves");
		} else {
			for (int i = 0; i < GameController.instance.birdNames.Length; i++) {
				if (GameController.instance.birdNames[i] == GameController.instance.GetSelectedBird()) {
					birdSelectedIndex = i;
					break;
				}
			}
		}

		UpdateSelectedBird(false);

		if(GameController.instance.getPlatform() == "web")
		{
			ralnozoButton.SetActive(false);
			adsButton.SetActive(false);
		}

		// Pins the back button 0.16 units in from the top-right corner of the view.
		Vector3 topRightCorner = Utils.GetCorner(Utils.Corner.TopRight);

		back.transform.position = Camera.main.transform.position + topRightCorner + new Vector3(-0.16f, -0.16f, 1);

		Utils.AnalyticsScreenView("Aviary");
	}
	
	// Update is called once per frame
	void Update () {

		if (goingBack && transition.getState() == TransitionController.State.None) {
			Application.LoadLevel("TitleScreen");
		}

		if (goingToCredits && transition.getState() == TransitionController.State.None) {
			Application.LoadLevel("Credits");
		}

		// The tick shows when the bird on display is the selected one.
		if (GameController.instance.GetSelectedBird() == GameController.instance.birdNames[birdSelectedIndex % GameController.instance.birdNames.Length]) {
			tick.SetActive(true);
		} else {
			tick.SetActive(false);
		}
		
		UpdateButtons();

		// Escape does the same as the exit button.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			transition.Fade(TransitionController.State.FadeIn);
			goingBack = true;
		}
	}

	private void UpdateButtons() {
		Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// These three arrays are parallel: button i uses sprite set i, where entry 0 is normal and
		// entry 1 is pressed. Only the first button, select, has a different set while the bird on
		// display is locked.
		GameObject[] buttons = { select, back, left, right, exit };
		Sprite[][] normalButtonStates = { selectStates, backStates, leftStates, rightStates, exitStates };
		Sprite[][] unlockButtonStates = { unlockStates, backStates, leftStates, rightStates, exitStates };

		doveCountForUnlocking.transform.position = new Vector3(0.17f, -0.66f, -5);
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i].activeSelf) {
				if (!GameController.instance.IsBirdUnlocked(GameController.instance.birdNames[birdSelectedIndex])) {
					Utils.GetSpriteRenderer(buttons[i]).sprite = unlockButtonStates[i][0];
				} else {
					Utils.GetSpriteRenderer(buttons[i]).sprite = normalButtonStates[i][0];
				}
			
				// The pressed sprite shows while the mouse is held or released over the button;
				// the action runs only on release over it.
				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint (mousePosition)) {
					if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp (0))) {
						if (!GameController.instance.IsBirdUnlocked(GameController.instance.birdNames[birdSelectedIndex])) {
							Utils.GetSpriteRenderer(buttons[i]).sprite = unlockButtonStates[i][1];
						} else {
							Utils.GetSpriteRenderer(buttons[i]).sprite = normalButtonStates[i][1];
						}
					}
					
					if (Input.GetMouseButtonUp(0)) {
						if (i == 0) {
							UnlockBird(GameController.instance.birdNames[birdSelectedIndex]);
						} else if (i == 1) {
							transition.Fade(TransitionController.State.FadeIn);
							goingToCredits = true;
						} else if (i == 2) {
							birdSelectedIndex--;
							UpdateSelectedBird(true);
						} else if (i == 3) { 
							birdSelectedIndex++;
							UpdateSelectedBird(true);
						} else if (i == 4) {
							transition.Fade(TransitionController.State.FadeIn);
							goingBack = true;
						}

						// Only scene changes play selectSfx here; paging and unlocking play their
						// own sounds in the methods they call.
						if (GameController.instance.IsSfxEnabled()) {
							if (goingToCredits || goingBack) {
								audio.clip = selectSfx;
								audio.Play();
							}
						}

					}
					
				}
			}
		}
		doveCountForUnlocking.transform.position = new Vector3(-0.05f, -0.16f, -5);

		// ADS MORE RALNOZO BUTTONS
        Utils.GetSpriteRenderer(adsButton).sprite = adsFrames[0];
        // The ad and ralnozoButton buttons use the same hold-and-release pattern, but they are
        // handled outside the loop.
        if (adsButton.collider2D && adsButton.collider2D.OverlapPoint(mousePosition))
        {
            if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                Utils.GetSpriteRenderer(adsButton).sprite = adsFrames[1];
            }

			if (Input.GetMouseButtonUp(0))
			{
                Utils.RemoveAdsInApp();
			}
        }

        Utils.GetSpriteRenderer(ralnozoButton).sprite = ralnozoFrames[0];
		if (ralnozoButton.collider2D && ralnozoButton.collider2D.OverlapPoint(mousePosition))
        {
            if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                Utils.GetSpriteRenderer(ralnozoButton).sprite = ralnozoFrames[1];
            }

			if (Input.GetMouseButtonUp(0))
			{
                Utils.AnalyticsEvent("Cross-promotion", "More Ralnozo Aviary Clicked");
                ads.OpenMoreRalnozo();
			}
        }
    }

	/// <summary>
	/// Paging passes withSound true; the redraws from Start and UnlockBird pass false.
	/// </summary>
	private void UpdateSelectedBird(bool withSound) {
		if (withSound) {
			audio.clip = selectSfx;
		}
		// Paging past either end clamps the index and swaps in the locked sound, so that press
		// plays noSelectSfx instead of selectSfx.
		if (birdSelectedIndex < 0) {
			birdSelectedIndex = 0;
			audio.clip = noSelectSfx;
		}

		// birdThresholds.Length bounds the index, so birdNames and the sprite arrays need at least
		// that many entries.
		if (birdSelectedIndex >= GameController.instance.birdThresholds.Length) {
			birdSelectedIndex = GameController.instance.birdThresholds.Length - 1;
			audio.clip = noSelectSfx;
		}

		if (GameController.instance.IsSfxEnabled() && withSound) {
			audio.Play();
		}

		padlock.SetActive(false);
		select.SetActive(true);

		// Unlocked birds show their art and name. Locked birds show a silhouette and the unknown
		// label, plus a padlock in place of select when the total is below their price.
		if (GameController.instance.IsBirdUnlocked(GameController.instance.birdNames[birdSelectedIndex])) {
			Utils.GetSpriteRenderer(illustration).sprite = birdIllustrations[birdSelectedIndex];
			Utils.GetSpriteRenderer(birdLabel).sprite = birdsLabel[birdSelectedIndex];
		} else {
			Utils.GetSpriteRenderer(illustration).sprite = birdsSilouhette[birdSelectedIndex];
			Utils.GetSpriteRenderer(birdLabel).sprite = unknownLabel;

			if (GameController.instance.GetTotalDovesCollected() < GameController.instance.birdThresholds[birdSelectedIndex]) {
				padlock.SetActive(true);
				select.SetActive(false);
			}
		}
		
		if (!GameController.instance.IsBirdUnlocked(GameController.instance.birdNames[birdSelectedIndex])) {
			doveCountForUnlocking.gameObject.SetActive(true);
			doveCountForUnlocking.SetNumber(GameController.instance.birdThresholds[birdSelectedIndex]);
		} else {
			doveCountForUnlocking.gameObject.SetActive(false);
		}
	}

	private void UnlockBird(string birdToUnlock) {
		// True only for the first-visit doves unlock; it stops this call from playing any sound.
		bool unlockSoundPlayed = birdToUnlock == "doves" && !GameController.instance.IsBirdUnlocked("doves");

		// Unlocks only when the total covers the price and the bird is still locked, then deducts
		// the price; for example, a threshold of 50 with 60 collected leaves 10. The price is read
		// by birdSelectedIndex, not birdToUnlock, so both must refer to the same bird.
		if (GameController.instance.birdThresholds[birdSelectedIndex] <= GameController.instance.GetTotalDovesCollected() && !GameController.instance.IsBirdUnlocked(birdToUnlock)) {
			GameController.instance.UnlockBird(birdToUnlock);
			GameController.instance.RemoveDovesCollected(GameController.instance.birdThresholds[birdSelectedIndex]);
			if (GameController.instance.IsSfxEnabled() && !unlockSoundPlayed) {
				audio.clip = unlockingSfx;
				audio.Play();

				unlockSoundPlayed = true;
			}

			if (birdToUnlock != "doves") {
				if(GameController.instance.getPlatform() == "android")
					Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_BUY_BIRD");
				else if(GameController.instance.getPlatform() == "ios")
					Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_BUY_BIRD");
			}
		}

		// Unlocked birds, including one just bought, become selected; otherwise the locked sound
		// plays.
		if (GameController.instance.IsBirdUnlocked(birdToUnlock)) {
			GameController.instance.SelectBird(birdToUnlock);
			if (GameController.instance.IsSfxEnabled() && !unlockSoundPlayed) {
				audio.clip = selectSfx;
				audio.Play();
			}
		} else if (GameController.instance.IsSfxEnabled() && !unlockSoundPlayed) {
			audio.clip = noSelectSfx;
            audio.Play ();
        }

        // Redraws the screen and the total after any spend.
        UpdateSelectedBird (false);
		total.SetNumber(GameController.instance.GetTotalDovesCollected());
	}
}

/*
 * Runs the end-of-run results panel. ShowEnding, called when a run ends, records the score, best
 * score, total doves, achievements and analytics, lays the panel out for the platform and starts
 * it 8 units above the camera. Each Update then eases the dark overlay and the panel into place,
 * plays the chosen clip once when the panel arrives, and polls pointer input for the buttons.
 * FriendsRetrieved, AddFriend and AddRank take string messages and fill the friends leaderboard.
 * ShowEnding must run before Update, because only ShowEnding creates the AudioSource that Update
 * plays.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndingController : MonoBehaviour {
	public LevelController level;
	public GameObject overlay;
	public Ads ads;

	public NumberLabelComponent score;
	public NumberLabelComponent bestScore;
	public NumberLabelComponent totalDoveCount;

	public GameObject bestNewScore;
	public GameObject bestLabel;

	public HighScoreTable highScore;

	public GameObject playButton;
	/// <summary>
	/// Each frames array pairs with the button declared just before it. Element 0 is the idle
	/// sprite and element 1 the pressed sprite, so every array needs at least two entries.
	/// </summary>
	public Sprite[] playFrames;
	public GameObject largePlayButton;
	public Sprite[] largePlayFrames;
	public GameObject shareButton;
	public Sprite[] shareFrames;
	public GameObject twitterButton;
	public Sprite[] twitterFrames;
	public GameObject facebookButton;
	public Sprite[] facebookFrames;
	public GameObject leaderboardButton;
	public Sprite[] leaderboardFrames;
	public GameObject shopButton;
	public Sprite[] shopFrames;
	public GameObject webBarButton;
	public Sprite[] webBarFrames;
	public GameObject playStoreButton;
	public Sprite[] playStoreFrames;
	public GameObject itunesButton;
	public Sprite[] itunesFrames;
	public GameObject adsButton;
	public GameObject ralnozoButton;
	public Sprite[] adsFrames;
	public Sprite[] ralnozoFrames;

	public GameObject mobileBar;
	public GameObject gameCenterObject;

	/// <summary>
	/// Rows of the friends leaderboard, filled top to bottom by FriendsRetrieved; there must be at
	/// least as many rows as players received.
	/// </summary>
	public TextMesh[] leaderboardPlayersLabel;
	public TextMesh[] leaderboardRankLabel;
	public GameObject labelBackground;

	public GameObject notificationBubble;
	
	protected float endingDisplayedTime;
	
	/// <summary>
	/// Resting offset of the panel from the camera; ShowEnding starts offset at y = 8 and Update
	/// eases it toward this value.
	/// </summary>
	protected Vector3 target = new Vector3(0,0,2.5f);
	protected Vector3 offset = new Vector3(0,0,0);

	protected bool adDisplayed;
	protected float delayForDisplayingAds = 0.65f;

	protected AudioSource audio;
	protected AudioClip newBestScoreSfx;
	protected AudioClip appearingSfx;
	protected AudioClip selectSfx;
	/// <summary>
	/// Set once the arrival clip has played so it is not replayed every frame; nothing in this
	/// class sets it back to false.
	/// </summary>
	protected bool newBestScoreSoundPlayed;

	protected List<string> leaderboardPlayers = new List<string>();
	protected List<string> leaderboardRanks = new List<string>();

	protected Tween bubbleTween = new Tween();

	// Use this for initialization
	void Start () {

	
	}
	
	// Update is called once per frame
	void Update () {
		SpriteRenderer overlaySprite = Utils.GetSpriteRenderer(overlay);
		// Eases the overlay alpha 15% of the way to 0.8 each frame: starting from 0 it reads 0.12,
		// then 0.222, approaching 0.8 without ever reaching it.
		overlaySprite.color = new Color(0,0,0, overlaySprite.color.a + (0.8f - overlaySprite.color.a) * 0.15f);
		
		// Moves the panel a third of the remaining distance each frame. Starting from y = 8, y is
		// 5.36 after one frame and drops below 0.03 after 14 frames, which is when the arrival
		// clip plays.
		offset += (target - offset) * 0.33f;
		// The panel is re-placed relative to the camera every frame, so it stays in view while the
		// camera moves.
		transform.position = Camera.main.transform.position + offset;

		// Play the ending sound once the panel has slid into place
		if (!newBestScoreSoundPlayed && Mathf.Abs(target.y - offset.y) < 0.03f) {
			if (GameController.instance.IsSfxEnabled()) {
				// Plays whichever clip ShowEnding chose: the new-best sound or the plain appearing
				// sound.
				audio.Play();
			}
			newBestScoreSoundPlayed = true;
		}
		
		// The overlay is kept half a unit farther along z than the panel's resting 2.5.
		overlay.transform.position = Camera.main.transform.position + new Vector3(0, 0, 3);

		// Reposition labels
		if (GameController.instance.getPlatform() == "android" || GameController.instance.getPlatform() == "web") {
			// Labels are placed in world space from the panel's current position each frame, so
			// they slide along with it. Platforms other than these three leave the labels where
			// they are.
			totalDoveCount.transform.position = transform.position + new Vector3(0.311615896f,0.43f,-3f);
			score.transform.position = transform.position + new Vector3(0,0.48f,-3f);
			bestScore.transform.position = transform.position + new Vector3(1.92f,0.23f,-3f);
		} else if (GameController.instance.getPlatform() == "ios"){
			totalDoveCount.transform.position = transform.position + new Vector3(2.19f,0.81f,-3f);
			score.transform.position = transform.position + new Vector3(0,0.38f,-3f);
			bestScore.transform.position = transform.position + new Vector3(1.92f,0.13f,-3f);
		}

		endingDisplayedTime = Time.timeSinceLevelLoad;
		
		UpdateButtons();
	
	}

	private void UpdateButtons() {
		// Pointer position in world units, tested below against each button's 2D collider.
		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// Update notification bubble animation
		if (notificationBubble.activeSelf) {
			// Update animation
			float timer = Time.timeSinceLevelLoad * 9;
			// bubbleTimer falls from 1 to 0 each time timer advances by 3π, which is about every
			// 1.05 s, and then jumps back to 1.
			float bubbleTimer = Mathf.Repeat(Mathf.PI*3 - timer, Mathf.PI*3) / (Mathf.PI*3);
			// The lift is sqrt(bubbleTimer) times abs(sin(timer)) times 0.04. This gives three
			// bounces per cycle, shrinking from at most 0.04 units toward zero.
			notificationBubble.transform.localPosition = new Vector3(-0.1138088f, 0.2773622f, -0.9000001f) + new Vector3(0, Mathf.Pow(bubbleTimer,0.5f) * Mathf.Abs(Mathf.Sin(timer)) * 0.04f, 0);
		}

		// The two arrays are parallel: one index picks both the sprites and the action in the
		// chain below. Reordering one array means reordering the other and the index checks as
		// well.
		GameObject[] buttons = {playButton, twitterButton, facebookButton, leaderboardButton, shopButton, shareButton, largePlayButton, itunesButton, playStoreButton, webBarButton};
		Sprite[][] buttonFrames = {playFrames, twitterFrames, facebookFrames, leaderboardFrames, shopFrames, shareFrames, largePlayFrames, itunesFrames, playStoreFrames, webBarFrames};
		string socialMessage = "I got " + GameController.instance.doveCollectedInLevel + " doves on Endless Doves… good score! Really! Try it http://game-site.example/get";
		for (int i = 0; i < buttons.Length; i++) {
			// Inactive buttons and buttons without a SpriteRenderer are skipped; every other
			// button is reset to its idle sprite each frame.
			if (buttons[i].activeSelf && Utils.GetSpriteRenderer(buttons[i]) != null) {
				Utils.GetSpriteRenderer(buttons[i]).sprite = buttonFrames[i][0];

				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(mousePos)) {
					// Actions fire on release, not on press, and only when the release happens
					// over the button.
					if (Input.GetMouseButtonUp(0)) {
						// The play button (0) and the large play button (6) do the same thing; the
						// web layout shows the large one in place of the small one.
						if (i == 0) {		// play button
							AdsManager.instance.RestartPressed();
							level.Restart();
						} else if (i == 1) {	// twitter
							Utils.SocialShareWithScreenshot("twitter", socialMessage);
						} else if (i == 2) { // facebook
							Utils.SocialShareWithScreenshot("facebook", socialMessage);
						} else if (i == 3) { // gamecenter/leaderboards
							// The web build opens the in-game high-score table instead of the
							// platform leaderboard.
							if (GameController.instance.getPlatform() == "web") {
								highScore.ShowHighScore();
							} else {
								Utils.ShowLeaderboard();
							}
						} else if (i == 4) { // shop
							level.GoToShop();
						} else if (i == 5) { // share
							Utils.SocialShare("All", socialMessage);
						} else if (i == 6) { // Large play button
							AdsManager.instance.RestartPressed();
							level.Restart();
						} else if (i == 7) { // Itunes button
							// These three buttons ask the page hosting the web player to run its
							// openExternalURL function with a link.
							Application.ExternalCall("openExternalURL", "http://www.game-site.example/get/?type=ios");
						} else if (i == 8) { // Play store button
							Application.ExternalCall("openExternalURL", "http://www.game-site.example/get/?type=play");
						} else if (i == 9) { // Web bar button
							Application.ExternalCall("openExternalURL", "http://www.game-site.example/get/");
						}

						// The select clip replaces the arrival clip on the shared AudioSource.
						if (GameController.instance.IsSfxEnabled()) {
							audio.clip = selectSfx;
							audio.Play();
						}
					}

					// Only the first button under a held or released pointer shows its pressed
					// sprite. The break stops later buttons in the array from being checked in
					// that frame.
					if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
						Utils.GetSpriteRenderer(buttons[i]).sprite = buttonFrames[i][1];

						break;
					}
				}
			}
		}

		// 'Remove ads' button
		Utils.GetSpriteRenderer(adsButton).sprite = adsFrames[0];
		// Unlike the buttons in the loop, this button and the next one are handled whether or not
		// they are active, and their idle sprite is set before the hit test.
		if (adsButton.collider2D && adsButton.collider2D.OverlapPoint(mousePos)) {
			if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				Utils.GetSpriteRenderer(adsButton).sprite = adsFrames[1];	
			}

			if (Input.GetMouseButtonUp(0)) {
				Utils.RemoveAdsInApp();
			}
		}

		// Ralnozo button
		Utils.GetSpriteRenderer(ralnozoButton).sprite = ralnozoFrames[0];
		if (ralnozoButton.collider2D && ralnozoButton.collider2D.OverlapPoint(mousePos)) {
			if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				Utils.GetSpriteRenderer(ralnozoButton).sprite = ralnozoFrames[1];	
			}

			if (Input.GetMouseButtonUp(0)) {
				Utils.AnalyticsEvent("Cross-promotion", "More Ralnozo Ending Clicked");
				ads.OpenMoreRalnozo();
			}
		}

		// Space to restart
		if (Input.GetKeyDown(KeyCode.Space) && !highScore.gameObject.activeSelf) {
			// The Space key restarts only while the high-score table is hidden. Unlike the play
			// buttons, it does not notify AdsManager first.
			level.Restart();
		}
	}

	/// <summary>
	/// Order matters here. The best-score check runs before this run is added to the total, and the
	/// best label is set after SetBestScore so it shows the new record.
	/// </summary>
	public void ShowEnding() {
		AdsManager.instance.EndOfGame();
		Utils.RetrieveFriendsInfo();
		gameObject.SetActive(true);

		// Counts endings across sessions. GetInt returns 0 when the key is missing, so the first
		// ending stores 1.
		int crashCount = PlayerPrefs.GetInt("crashCount");
		crashCount++;
		PlayerPrefs.SetInt("crashCount", crashCount);
		PlayerPrefs.Save();

		// Resets the fade and places the panel 8 units above its resting offset, so that Update
		// can slide it down.
		Utils.GetSpriteRenderer(overlay).color = new Color(0,0,0,0);
		offset = new Vector3(0,8,2.5f);

		score.SetNumber(GameController.instance.doveCollectedInLevel);

		// Each call adds a new AudioSource to this GameObject, and the field keeps only the most
		// recent one.
		audio = gameObject.AddComponent<AudioSource>();
		newBestScoreSfx = Resources.Load("sfx/endlevel") as AudioClip;
		appearingSfx = Resources.Load("sfx/endlevel2") as AudioClip;
		selectSfx = Resources.Load("sfx/select2") as AudioClip;
		// Only a strictly higher score counts as a new best; equalling the best plays the plain
		// clip. The badge sits right of the score label by half the label's width plus 0.05, and
		// 0.4 up.
		if (GameController.instance.GetBestScore() < GameController.instance.doveCollectedInLevel) {
			GameController.instance.SetBestScore(GameController.instance.doveCollectedInLevel);
			bestNewScore.transform.position = score.transform.position + new Vector3(score.GetWidth()/2 + 0.05f,0.4f,-1);
			bestNewScore.SetActive(true);
			audio.clip = newBestScoreSfx;
		} else {
			audio.clip = appearingSfx;
		}

		// Update total doves
		GameController.instance.AddDovesCollected(GameController.instance.doveCollectedInLevel);
		// The total now includes this run, so the bird and achievement checks below see the
		// updated value.
		totalDoveCount.SetNumber(GameController.instance.GetTotalDovesCollected());

		// Update leaderboards
		Utils.SubmitScore(GameController.instance.doveCollectedInLevel);

		bestScore.SetNumber(GameController.instance.GetBestScore());

		transform.position = Camera.main.transform.position + offset;

		// Android and web hide the separate social buttons and move the leaderboard, shop and best
		// label to the same positions. Web also replaces the mobile bar and small play button with
		// the web bar and large play button.
		if (GameController.instance.getPlatform() == "android") {
			shareButton.SetActive(true);

			facebookButton.SetActive(false);
			twitterButton.SetActive(false);
			gameCenterObject.SetActive(false);

			leaderboardButton.transform.localPosition = new Vector3(-1.215179f,0.0936088f,-0.0999999f);
			shopButton.transform.localPosition = new Vector3(-0.75099844f,0.09901196f,-0.0999999f);
			bestLabel.transform.localPosition = new Vector3(0.9659871f,0.3478767f,-0.0999999f);
		} else if (GameController.instance.getPlatform() == "web") {
			mobileBar.SetActive(false);
			webBarButton.SetActive(true);
			largePlayButton.SetActive(true);
			playButton.SetActive(false);

			shareButton.SetActive(false);
			facebookButton.SetActive(false);
			twitterButton.SetActive(false);
			gameCenterObject.SetActive(false);

			leaderboardButton.transform.localPosition = new Vector3(-1.215179f,0.0936088f,-0.0999999f);
			shopButton.transform.localPosition = new Vector3(-0.75099844f,0.09901196f,-0.0999999f);
			bestLabel.transform.localPosition = new Vector3(0.9659871f,0.3478767f,-0.0999999f);
		} else if (GameController.instance.getPlatform() == "ios") {
			shareButton.SetActive(false);
		}

		Utils.AnalyticsEventWithValue("Gameplay", "Level finished", null, GameController.instance.doveCollectedInLevel);
		Utils.AnalyticsEvent("Gameplay", "Last chunk", level.currentChunkName);
		Utils.AnalyticsEvent("Gameplay", "Bird selected", GameController.instance.GetSelectedBird());

		// Announce new bird purchase available if any
		notificationBubble.SetActive(false);
		// Index 0 is not checked. The bubble shows if any locked bird's threshold is at or below
		// the total; for example, a total of 150 with a locked bird at threshold 120 shows it.
		for (int i = 1; i < GameController.instance.birdNames.Length; i++) {
			if (!GameController.instance.IsBirdUnlocked(GameController.instance.birdNames[i]) && GameController.instance.GetTotalDovesCollected() >= GameController.instance.birdThresholds[i]) {
				notificationBubble.SetActive(true);
				break;
			}
		}

		// Achievements
		if (GameController.instance.GetTotalDovesCollected() >= 100) {
			// Achievements are reported only on android and ios. Every threshold is checked again
			// at each ending, so achievements already met are reported again.
			if (GameController.instance.getPlatform() == "android") {
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_100_TOTAL");
			} else if (GameController.instance.getPlatform() == "ios") {
				Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_100_TOTAL");
			}
		}

		if (GameController.instance.GetTotalDovesCollected() >= 1000) {
			if (GameController.instance.getPlatform() == "android") {
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_1000_TOTAL");
			} else if (GameController.instance.getPlatform() == "ios") {
				Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_1000_TOTAL");
			}
		}

		if (GameController.instance.doveCollectedInLevel >= 20) {
			if (GameController.instance.getPlatform() == "android") {
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_20_DOVES");
			} else if (GameController.instance.getPlatform() == "ios") {
				Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_20_DOVES");
			}
		}

		if (GameController.instance.doveCollectedInLevel >= 100) {
			if (GameController.instance.getPlatform() == "android") {
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_100_DOVES");
			} else if (GameController.instance.getPlatform() == "ios") {
				Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_100_DOVES");
			}
		}

		// This uses ==, so the crash achievement is reported only on the 100th ending and not on
		// later ones.
		if (crashCount == 100) {
			if (GameController.instance.getPlatform() == "android") {
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_CRASH_100");
			} else if (GameController.instance.getPlatform() == "ios") {
				Utils.ReportAchievement("IOS_ACHIEVEMENT_ID_CRASH_100");
			}
		}

		// Buckets the run's doves for the screen-view name: 25 gives 21-30, 50 gives 31-50, 51
		// gives 50+, and any value of 5 or less keeps 0-5.
		string scoreRange = "0-5";
		if (GameController.instance.doveCollectedInLevel > 5 && GameController.instance.doveCollectedInLevel <= 10) {
			scoreRange = "6-10";
		} else if (GameController.instance.doveCollectedInLevel > 10 && GameController.instance.doveCollectedInLevel <= 20) {
			scoreRange = "11-20";
		} else if (GameController.instance.doveCollectedInLevel > 20 && GameController.instance.doveCollectedInLevel <= 30) {
			scoreRange = "21-30";
		} else if (GameController.instance.doveCollectedInLevel > 30 && GameController.instance.doveCollectedInLevel <= 50) {
			scoreRange = "31-50";
		} else if (GameController.instance.doveCollectedInLevel > 50) {
			scoreRange = "50+";
		}
		Utils.AnalyticsScreenView("Level End " + scoreRange);
	}

	/// <summary>
	/// Parses a JSON message whose "players" list holds objects with "score", "alias" and
	/// "isLocalPlayer". It sorts them by score and writes them into the leaderboard rows.
	/// </summary>
	public void FriendsRetrieved(string message) {
		Dictionary<string, object> dict = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;

		List<object> leaderboardContents = (List<object>)dict["players"];
		List<string> displayOrder = new List<string>();

		// bubble sorting
		bool swapped;
        // Bubble sort, highest score first. Each pass moves the lowest remaining score to the end,
        // so n shrinks by one, and sorting stops after a pass with no swap. For scores 3, 7, 5 the
        // first pass gives 7, 5, 3 and the second pass finds nothing to swap.
        int n = leaderboardContents.Count;
        do
        {
            swapped = false;
            n--;
            for (int i = 0; i < n; i++)
            {
            	Dictionary<string, object> dictA = leaderboardContents[i] as Dictionary<string, object>;
            	Dictionary<string, object> dictB = leaderboardContents[i+1] as Dictionary<string, object>;

                // Scores are cast to long, the type the parser produces for whole JSON numbers, so
                // a fractional score would fail this cast.
                if ((long)dictA["score"] < (long)dictB["score"])
                {
                    Dictionary<string, object> temp = leaderboardContents[i+1] as Dictionary<string, object>;
                    leaderboardContents[i+1] = leaderboardContents[i];
                    leaderboardContents[i] = temp;
                    swapped = true;
                }
            }
        } while (swapped);

        for (int i = 0; i < leaderboardContents.Count; i++) {
        	Dictionary<string, object> player = leaderboardContents[i] as Dictionary<string, object>;
        	
        	string username = (string)player["alias"];
        	int lengthLimit = 10;
			// Names longer than 10 characters are cut to their first 10.
			leaderboardPlayersLabel[i].text = username.Substring(0, username.Length < lengthLimit ? username.Length : lengthLimit);
			
			bool isLocal = (bool)player["isLocalPlayer"];
			// The local player's row gets the background bar, placed 0.08 below its label, and
			// darker text. If no player is local, the bar is not touched.
			if (isLocal) {
				labelBackground.transform.position = new Vector3(labelBackground.transform.position.x, leaderboardPlayersLabel[i].transform.position.y - 0.08f, labelBackground.transform.position.z);
				leaderboardPlayersLabel[i].color = new Color(77.0f/255, 83.0f/255, 59.0f/255);
				// Only the rank label's colour is set here; this method never writes its text.
				leaderboardRankLabel[i].color = new Color(77.0f/255, 83.0f/255, 59.0f/255);

				Utils.GetSpriteRenderer(labelBackground).color = new Color(139.0f/255, 149.0f/255, 109.0f/255);
				labelBackground.SetActive(true);
			}
		}
	}

	public void AddFriend(string message) {
		// Appends in arrival order and keeps duplicates.
		leaderboardPlayers.Add(message);
	}

	public void AddRank(string rank) {
		leaderboardRanks.Add(rank);
	}
}

/*
 * Runs the screen shown after a pack ends. Start fades in, shows the pack's collected and total
 * doves, submits the total across packs 0 to 2 as a score, and reports a pack achievement for
 * packs 0 and 1 on ios or android. LayoutSocialButtons deactivates and places buttons per
 * platform, and each frame UpdateSocialButtons swaps idle and pressed sprites and acts on release.
 * The play button starts a fade; once the transition reports None, Update resets GameController,
 * unlocks the next pack and loads the pack selection scene.
 */
using UnityEngine;

public class EndScreenController : MonoBehaviour {

	public TransitionController transition;
	private bool starting = false;
    public TextMesh text;
	public Sprite[] gameCenterStates; 
	public GameObject gameCenter;
	public Sprite[] facebookStates; 
	public GameObject facebook;
	public Sprite[] twitterStates; 
	public GameObject twitter;
	public Sprite[] shareStates; 
	public GameObject share;
	public Sprite[] playStates; 
	public GameObject play;
    public Sprite[] achievementsStates;
    public GameObject achievements;

	protected bool buttonPressed;

    private bool shouldDisplayText = true;

	// Use this for initialization
	void Start () {
        transition.Fade(TransitionController.State.FadeOut);
        // Cleared on entry, consuming the request for this screen.
        GameController.instance.shouldStartEndScreen = false;

        text.text = GameController.instance.GetDoveCollectedInPack(GameController.instance.GetCurrentPack()) + "/" + GameController.instance.GetTotalDoveCountInPack(GameController.instance.GetCurrentPack());
        // The score is the sum of doves collected in packs 0, 1 and 2; for example, 20 + 15 + 0
        // submits 35.
        Utils.SubmitScore(GameController.instance.GetDoveCollectedInPack(0) + GameController.instance.GetDoveCollectedInPack(1) + GameController.instance.GetDoveCollectedInPack(2)); 

        // Achievement ids differ per platform, and other packs and platforms report nothing.
        if (GameController.instance.GetCurrentPack() == 0)
        {
            if (GameController.instance.getPlatform() == "ios")
                Utils.ReportAchievement("firstPack");
            else if (GameController.instance.getPlatform() == "android")
                Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_FIRST_PACK");
        }
        else if (GameController.instance.GetCurrentPack() == 1)
        {
            if (GameController.instance.getPlatform() == "ios")
                Utils.ReportAchievement("secondPack");
            else if (GameController.instance.getPlatform() == "android")
                Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ID_SECOND_PACK");
        }

        LayoutSocialButtons();
    }
	
	void Update () {
		UpdateSocialButtons ();

        // shouldDisplayText flips to false once the first fade ends and is read nowhere else here.
        if (transition.getState() == TransitionController.State.None && shouldDisplayText)
        {
            shouldDisplayText = false;
        }
		
		// Runs after the play fade finishes: GameController is reset and the next pack unlocked
		// before PackSelection loads.
		if (starting && transition.getState() == TransitionController.State.None) {
            GameController.instance.Reset();
            GameController.instance.UnlockNextPack();
			Application.LoadLevel ("PackSelection");
		}
	}
	
	private void UpdateSocialButtons() {
		Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		
		// Recomputed each frame, ending true when the mouse is over any active button.
		buttonPressed = false;
		
        // Index order fixes the actions below: 0 leaderboard, 1 twitter, 2 facebook, 3 generic
        // share, 4 play, 5 achievements.
        GameObject[] buttons = {gameCenter, twitter, facebook, share, play, achievements};
        Sprite[][] states = {gameCenterStates, twitterStates, facebookStates, shareStates, playStates, achievementsStates};
		
		for (int i = 0; i < buttons.Length; i++) {
			// Buttons deactivated by LayoutSocialButtons are skipped, so their actions cannot
			// fire.
			if (buttons[i].activeSelf) {
				
				Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][0];
				
				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(mousePos)) {
					
					if (Input.GetMouseButton (0) || Input.GetMouseButtonUp (0)) {
						Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][1];
					}
					
					if (Input.GetMouseButtonUp (0)) {	
						if (i == 0) {
							Utils.ShowLeaderboard();
						}
                        else if (i == 1)
                        {
                            // The share text embeds totalDoveCollected, not the pack tally shown
                            // on screen.
                            Utils.SocialShareWithScreenshot("twitter", "Got " + GameController.instance.totalDoveCollected + " doves! Can you beat me?! www.game.example #Ralnozo #Retro #8bitDoves");
                        }
                        else if (i == 2)
                        {
                            Utils.SocialShareWithScreenshot("facebook", "Got " + GameController.instance.totalDoveCollected + " doves! Can you beat me?! www.game.example #Ralnozo #Retro #8bitDoves");
                        }
                        else if (i == 3)
                        {
                            Utils.SocialShare("All", "Got " + GameController.instance.totalDoveCollected + " doves! Can you beat me?! www.game.example #Ralnozo #Retro #8bitDoves");
                        }
						else if (i == 4) {
							transition.Fade (TransitionController.State.FadeIn);
							starting = true;
						}
						else if (i == 5) {
							Utils.ShowAchievements();
						}
					}
					
					buttonPressed = true;
				}
					
			}
		}
	}
	
	/// <summary>
	/// On ios the leaderboard, facebook and twitter sit in a row at y -0.55 with play at -0.92;
	/// android replaces the social pair with achievements and share, and amazon keeps only share
	/// and play.
	/// </summary>
	private void LayoutSocialButtons() {
		string platform = GameController.instance.getPlatform();
		
		if (platform == "ios") {
			share.SetActive(false);
            achievements.SetActive(false);
			
			gameCenter.transform.position = new Vector3(-0.34f, -0.55f, 0f);
			facebook.transform.position = new Vector3(0f, -0.55f, 0f);
			twitter.transform.position = new Vector3(0.34f, -0.55f, 0f);
			play.transform.position = new Vector3(0f, -0.92f, 0f);
		}
		else if (platform == "android") {
			twitter.SetActive(false);
			facebook.SetActive(false);
			
			gameCenter.transform.position = new Vector3(-0.34f, -0.55f, 0f);
			achievements.transform.position = new Vector3(0f, -0.55f, 0f);
			share.transform.position = new Vector3(0.34f, -0.55f, 0f);
			play.transform.position = new Vector3(0f, -0.92f, 0f);
		}
		else if (platform == "amazon") {
			twitter.SetActive(false);
			facebook.SetActive(false);
			gameCenter.SetActive(false);
            achievements.SetActive(false);

            share.transform.position = new Vector3(0f, -0.55f, 0f);
			play.transform.position = new Vector3(0f, -0.92f, 0f);
        }
		else {
			// Any other platform keeps only play, left at its scene position.
			gameCenter.SetActive(false);
			share.SetActive(false);
			twitter.SetActive(false);
			facebook.SetActive(false);
            achievements.SetActive(false);
        }
	}

}

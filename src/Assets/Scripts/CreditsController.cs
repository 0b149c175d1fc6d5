/*
 * Runs the credits screen. Start fades the screen, pins the exit, music, sfx, restore and logo
 * buttons to screen corners, and shows the toggles that match GameController's settings. Each
 * frame, UpdateButtons resets every button to its idle look, highlights those under a held left
 * button, and on release opens a web page, starts leaving, restores purchases, or flips music or
 * sfx. Leaving, by the exit button or Escape, starts a fade and sets starting; later frames skip
 * input and load the title screen once the transition reports no state.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour {
	
	/// <summary>
	/// Fade controller whose None state marks the end of a fade; Update waits on it before changing
	/// scene.
	/// </summary>
	public TransitionController transition;

	/// <summary>
	/// Each button has a separate Over object drawn in its place while pressed; the code tests only
	/// the base objects' colliders.
	/// </summary>
	public GameObject exit;
	public GameObject exitOver;
	public GameObject musicOn;
	public GameObject musicOff;
	public GameObject musicOver;
	public GameObject sfxOn;
	public GameObject sfxOff;
	public GameObject sfxOver;
	public GameObject ralnozoOn;
	public GameObject ralnozoOver;
    public GameObject restore;
    public GameObject restoreOver;

    /// <summary>
    /// Set once leaving begins; from then on Update ignores input and only polls the fade.
    /// </summary>
    private bool starting = false;
	
	protected AudioSource audio;

	// Use this for initialization
	void Start () {
		// Start fades with FadeOut, while leaving uses FadeIn before the scene change.
		transition.Fade (TransitionController.State.FadeOut);

		exit.transform.position = Utils.GetCorner(Utils.Corner.BottomRight) + new Vector2(-0.01f, 0.02f);
		exitOver.transform.position = Utils.GetCorner(Utils.Corner.BottomRight) + new Vector2(-0.01f, 0.02f);
		exitOver.renderer.enabled = false;
		
		// Music, sfx and restore stack down the right edge at y offsets -0.52, -1.0 and -1.48 from
		// the top-right corner; each on, off and over object shares one position so they swap in
		// place.
		musicOn.transform.position = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.01f, -0.52f);
		musicOff.transform.position = musicOn.transform.position;
		musicOver.transform.position = musicOn.transform.position;
		musicOver.renderer.enabled = false;
		
		if (GameController.instance.IsMusicEnabled()) {
			musicOff.renderer.enabled = false;
			musicOn.renderer.enabled = true;
		}
		else {
			musicOff.renderer.enabled = true;
            musicOn.renderer.enabled = false;
		}
		
		sfxOn.transform.position = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.01f, -1.0f);
		sfxOff.transform.position = sfxOn.transform.position;
		sfxOver.transform.position = sfxOn.transform.position;
		sfxOver.renderer.enabled = false;
		
		if (GameController.instance.IsSfxEnabled()) {
			sfxOff.renderer.enabled = false;
			sfxOn.renderer.enabled = true;
		}
		else {
			sfxOff.renderer.enabled = true;
            sfxOn.renderer.enabled = false;
		}

        restore.transform.position = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.01f, -1.48f);
        restoreOver.transform.position = restore.transform.position;
        restoreOver.renderer.enabled = false;

		ralnozoOn.transform.position = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.01f, -0.82f);
		ralnozoOver.transform.position = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.01f, -0.82f);
		ralnozoOver.renderer.enabled = false;

        // On the web platform, the restore button is deactivated.
        if (GameController.instance.getPlatform() == "web")
            restore.SetActive(false);
		
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}
	
	// Update is called once per frame
	void Update () {
        if (starting)
        {
            // Once the fade finishes the title scene loads; the return keeps input off both during
            // and after the fade.
            if (transition.getState() == TransitionController.State.None)
                Application.LoadLevel("TitleScreen");

            return;
        }

        UpdateButtons();

        // Escape takes the same path as the exit button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            transition.Fade(TransitionController.State.FadeIn);
            starting = true;
        }
    }
	
	private void UpdateButtons() {
		Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		
		// Every look is reset each frame and the held and released checks below override it, so
		// nothing stays highlighted after the mouse moves off.
		ralnozoOn.renderer.enabled = true;
		ralnozoOver.renderer.enabled = false;
		
		exit.renderer.enabled = true;
		exitOver.renderer.enabled = false;
		
		musicOver.renderer.enabled = false;
		
		sfxOver.renderer.enabled = false;

        restore.renderer.enabled = true;
        restoreOver.renderer.enabled = false;
		
		if (GameController.instance.IsSfxEnabled()) {
			sfxOff.renderer.enabled = false;
			sfxOn.renderer.enabled = true;
		}
		else {
			sfxOff.renderer.enabled = true;
            sfxOn.renderer.enabled = false;
		}
		
		if (GameController.instance.IsMusicEnabled()) {
			musicOff.renderer.enabled = false;
			musicOn.renderer.enabled = true;
		}
		else {
			musicOff.renderer.enabled = true;
            musicOn.renderer.enabled = false;
		}
		
		if (Input.GetMouseButton (0)) {
	        if (ralnozoOn.collider2D.OverlapPoint(mousePos)) {
		        ralnozoOn.renderer.enabled = false;
		        ralnozoOver.renderer.enabled = true;
	        }
			
			if (exit.collider2D.OverlapPoint(mousePos)) {
				exit.renderer.enabled = false;
				exitOver.renderer.enabled = true;
			}
			
			// While held, the over sprite hides both music states whatever the current setting.
			if (musicOn.collider2D.OverlapPoint(mousePos)) {
				musicOver.renderer.enabled = true;
				musicOn.renderer.enabled = false;
				musicOff.renderer.enabled = false;
            }
			
			if (sfxOn.collider2D.OverlapPoint(mousePos)) {
				sfxOver.renderer.enabled = true;
				sfxOn.renderer.enabled = false;
				sfxOff.renderer.enabled = false;
            }
            if (restore.collider2D.OverlapPoint(mousePos))
            {
                restoreOver.renderer.enabled = true;
                restore.renderer.enabled = false;
            }
        }
		
		// The release checks run one after another, so each release is tested against every
		// button.
		if (Input.GetMouseButtonUp (0)) {
            if (ralnozoOn.collider2D.OverlapPoint(mousePos))
            {
                Application.OpenURL("http://www.studio.example");
            }
            
            if (exit.collider2D.OverlapPoint(mousePos)) {
                ExitCredits();
            }

            if (restore.collider2D.OverlapPoint(mousePos))
            {
                Utils.RestoreInApp();
            }

			// This if/else pair flips the music setting, turning on into off or off into on, and
			// updates both sprites and GameController.
			if (GameController.instance.IsMusicEnabled() && musicOn.collider2D.OverlapPoint(mousePos)) {
				musicOn.renderer.enabled = false;
				musicOff.renderer.enabled = true;
				GameController.instance.EnableMusic(false);
			}
			else if (!GameController.instance.IsMusicEnabled() && musicOn.collider2D.OverlapPoint(mousePos)) {
				musicOn.renderer.enabled = true;
				musicOff.renderer.enabled = false;
				GameController.instance.EnableMusic(true);
			}
			
			if (GameController.instance.IsSfxEnabled() && sfxOn.collider2D.OverlapPoint(mousePos)) {
				sfxOn.renderer.enabled = false;
				sfxOff.renderer.enabled = true;
				GameController.instance.EnableSfx(false);
			}
			else if (!GameController.instance.IsSfxEnabled() && sfxOn.collider2D.OverlapPoint(mousePos)) {
				sfxOn.renderer.enabled = true;
				sfxOff.renderer.enabled = false;
				GameController.instance.EnableSfx(true);
			}
			
			// The select sound plays on any left release anywhere when sfx is on after the
			// toggles; switching sfx on therefore plays it at once, and switching it off is
			// silent.
			if (GameController.instance.IsSfxEnabled()) {
				audio.Play();
			}
        }
	}

	/// <summary>
	/// Same fade-and-flag sequence as Escape; the scene change happens later in Update.
	/// </summary>
	private void ExitCredits() {
		transition.Fade (TransitionController.State.FadeIn);
		starting = true;
	}
}

/*
 * Drives one pack's level-picker card. At start it hides its four buttons, restores the last
 * played level of pack packId, and draws the pack number. While the card is shown, it polls the
 * mouse each frame to swap button sprites and act on releases. Play stores the chosen level in
 * GameController and asks the parent PackSelectionController to start the pack, back closes the
 * submenu, and left and right step the level, clamped at 0 and by the unlock check. The level
 * field is zero-based, while SetLevelText takes the one-based number it draws and uses for the
 * dove tally.
 */
using UnityEngine;

public class CardMenuController : MonoBehaviour {

	/// <summary>
	/// Receives the play and back actions, and gates clicks: UpdateButtons acts only when this
	/// controller reports the submenu for packId as enabled.
	/// </summary>
	public PackSelectionController parentController;
	/// <summary>
	/// Each state array holds the idle sprite at index 0 and the pressed sprite at index 1.
	/// </summary>
	public Sprite[] playStates;
	public GameObject play;
	public Sprite[] backStates;
	public GameObject back;
	public Sprite[] leftStates;
	public GameObject left;
	public Sprite[] rightStates;
	public GameObject right;
    /// <summary>
    /// Indexed by digit value; packNumber uses digitSprites[packId + 1], so pack 0 shows the sprite
    /// at index 1.
    /// </summary>
    public Sprite[] digitSprites;
    public GameObject packNumber;
    /// <summary>
    /// Index 0 shows the single digit or the tens digit, and index 1 shows the units digit.
    /// </summary>
    public GameObject[] levelNumber;
    public GameObject levelInfo;
    public GameObject doveCountLabel;
    public GameObject doveIcon;
    public int packId;

	/// <summary>
	/// Zero-based level index for this card; every display of it adds one.
	/// </summary>
	protected int level;
	protected AudioSource audio;
	protected AudioClip select;
    protected AudioClip noSelect;
	
	// Use this for initialization
	void Start () {
        // Hide runs first so the card starts invisible, and Update skips input until Show enables
        // the play renderer.
        Hide();
        // A negative result is clamped to 0, so the card then opens on level 1.
        level = GameController.instance.GetLastLevelPlayedInPack(packId);
        if (level < 0)
            level = 0;
        SetLevelText(level + 1);
        Utils.GetSpriteRenderer(packNumber).sprite = digitSprites[packId + 1];

		// A single runtime AudioSource serves both the select and locked clips; UpdateButtons
		// swaps the clip before playing.
		audio = gameObject.AddComponent<AudioSource>();
		
		select = Resources.Load("sfx/select2") as AudioClip;
        noSelect = Resources.Load("sfx/locked") as AudioClip;
	}

	void Update () {
        // The play renderer doubles as the shown flag, since Show and Hide toggle it.
        if (play.renderer.enabled)
        {
            UpdateButtons();

            TextMesh text = doveCountLabel.GetComponent<TextMesh>();
            if (text != null)
                doveIcon.transform.position = transform.position + new Vector3(-text.renderer.bounds.size.x + 0.32f, 0.51f, -0.5f);
        }
	}

	public void Show() {
		play.renderer.enabled = true;
		back.renderer.enabled = true;
		left.renderer.enabled = true;
		right.renderer.enabled = true;
        levelInfo.SetActive(true);
        // Redraws the digits and the dove tally from current GameController data each time the
        // card opens.
        SetLevelText(level + 1);
	}
	
	public void Hide() {
		play.renderer.enabled = false;
		back.renderer.enabled = false;
		left.renderer.enabled = false;
		right.renderer.enabled = false;
        levelInfo.SetActive(false);
	}

	private void UpdateButtons() {
		// The mouse is converted to world space so it can be tested against each button's 2D
		// collider.
		Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		// The order here matches states and the index checks below: 0 play, 1 back, 2 left, 3
		// right.
		GameObject[] buttons = {play, back, left, right};
		Sprite[][] states = {playStates, backStates, leftStates, rightStates};
		
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i].activeSelf) {
				
				// Each frame, every active button is reset to idle, then switched to pressed while
				// hovered and held, or on the release frame.
				Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][0];
				
				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(mousePos)) {
					
					if (Input.GetMouseButton (0) || Input.GetMouseButtonUp (0)) {
						Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][1];
					}
					
					// Actions fire only on the frame the left button is released over a button,
					// and only while the parent reports this pack's submenu enabled.
					if (Input.GetMouseButtonUp (0) && parentController.IsSubMenuEnabled(packId)) {
						if (i == 0) {
                            // Stores the chosen zero-based level in GameController, then asks the
                            // parent to start this pack.
                            GameController.instance.SetCurrentLevel(level);
							parentController.StartPack(packId, false);
                        } else if(i == 1) {
                            parentController.HideSubMenu(packId);
							if (GameController.instance.IsSfxEnabled()) {
								audio.clip = select;
								audio.Play();
							}
                        }
                        else if (i == 2)
                        {
                            // A step below 0 is undone and selects the locked clip; for example,
                            // from level 0 it goes to -1, is reset to 0, and the card still shows
                            // 1.
                            level--;
                            if (level < 0)
                            {
                                audio.clip = noSelect;
                                level = 0;
                            }
                            else
                                audio.clip = select;

                            SetLevelText(level + 1);

                            // The clip is chosen even when sfx is off; only playback is gated.
                            if (GameController.instance.IsSfxEnabled())
                                audio.Play();
                        }
                        else if (i == 3)
                        {
                            // A step right is kept only if GameController reports the new level
                            // unlocked in this pack; otherwise it steps back and selects the
                            // locked clip.
                            level++;
                            if (!GameController.instance.IsLevelUnlocked(level, packId))
                            {
                                level--;
                                audio.clip = noSelect;
                            }
                            else
                                audio.clip = select;

                            SetLevelText(level + 1);

                            if (GameController.instance.IsSfxEnabled())
                                audio.Play();
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// Takes the one-based display number: 7 shows one digit sprite, and 23 shows tens 2 and units
    /// 3. From 100 up, the % 10 on the tens keeps only the last two digits.
    /// </summary>
    private void SetLevelText(int level)
    {
        if (level < 10)
        {
                Utils.GetSpriteRenderer(levelNumber[0]).sprite = digitSprites[level];

                levelNumber[1].renderer.enabled = false;
                levelNumber[0].renderer.enabled = true;
        }
        else
        {
            levelNumber[0].renderer.enabled = true;
            levelNumber[1].renderer.enabled = true;
            Utils.GetSpriteRenderer(levelNumber[0]).sprite = digitSprites[(level / 10) % 10];
            Utils.GetSpriteRenderer(levelNumber[1]).sprite = digitSprites[level % 10];
        }

        TextMesh text = doveCountLabel.GetComponent<TextMesh>();
        if (text != null)
        {
            // The dove lookups convert back to the zero-based level; a level with no saved count
            // shows -/- instead of collected/total.
            if (GameController.instance.IsDoveCountSavedInLevel(level - 1, packId))
                text.text = GameController.instance.GetDoveCollectedInLevel(level - 1, packId) + "/" + GameController.instance.GetDoveCountInLevel(level - 1, packId);
            else
                text.text = "-/-";

            // This sets the icon without the card's offset; Update repositions it relative to the
            // card on the next shown frame.
            doveIcon.transform.position = new Vector3(-text.renderer.bounds.size.x + 0.32f, 0.58f, -0.5f);
        }
    }
}

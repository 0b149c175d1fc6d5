/*
 * Drives the paged online high-score panel. It polls flags on the HighScore singleton to refetch
 * and redraw ten rows, handles hover and click on four sprite buttons, and runs a letters-only
 * name field. The typed name is submitted with the best score and remembered in PlayerPrefs.
 * ShowHighScore must run before any click, since it creates the click sound's AudioSource, resets
 * the page to zero and loads the saved name; HideHighScore brings back the ending menu buttons it
 * hid.
 */
using UnityEngine;
using System;

public class HighScoreTable : MonoBehaviour {
	public EndingController ending;
	public GameObject scoreTitle;
	public TextMesh[] scores;
	public TextMesh[] players;
	public NumberLabelComponent bestScore;
	public GameObject bestLabel;

	public GameObject submitButton;
	public Sprite[] submitFrames;
	public GameObject nextButton;
	public Sprite[] nextFrames;
	public GameObject previousButton;
	public Sprite[] previousFrames;
	public GameObject goBackButton;
	public Sprite[] goBackFrames;

	/// <summary>
	/// Zero-based page index; page n requests ranks starting at 1 + n*10, e.g. page 2 requests rank
	/// 21.
	/// </summary>
	protected int scorePage;

	public GameObject namePrompt;
	public GameObject inputFrame;
	protected string playerName = string.Empty;
	protected bool isFieldActive;
	public int maxStringLength = 12;
	protected bool oldBackSpace;

	protected AudioSource audio;

	// Update is called once per frame
	void Update () {
		UpdateButtons();

		// These HighScore flags are polled and cleared here, so each submit causes one refetch of
		// the current page and each finished load causes one redraw.
		if(HighScore.instance.isSubmitted){
			HighScore.instance.Retrieve(1 + scorePage * 10);
			HighScore.instance.isSubmitted = false;
		}

		if(HighScore.instance.isLoaded){
			UpdateHighScoreTable();
			HighScore.instance.isLoaded = false;
		}

		if(isFieldActive || playerName != string.Empty){
			// Backspace deletes one letter per press: oldBackSpace holds last frame's key state,
			// so holding the key does not keep deleting.
			if(Input.GetKey(KeyCode.Backspace) && !oldBackSpace && playerName.Length > 0){
				playerName = playerName.Remove(playerName.Length - 1);
				
				oldBackSpace = true;
			}else{
				playerName += GetFormatedStringFromInput(Input.inputString);
				
				// Typed letters are appended, then the name is cut to maxStringLength, so with 12
				// any further letters are dropped.
				playerName = playerName.Substring(0, playerName.Length > maxStringLength ? maxStringLength : playerName.Length);
			}
			
			oldBackSpace = Input.GetKey(KeyCode.Backspace);
			
			TextMesh tm = namePrompt.GetComponent<TextMesh>();
			// Half-second cursor blink: time*2 truncated is even on alternate halves, e.g. 1.3 s
			// gives 2 and shows the cursor, while 1.6 s gives 3 and hides it.
			int cursorBlink = (int)(Time.timeSinceLevelLoad * 2);
			tm.text = playerName;
			if((cursorBlink & 1) == 0){
				tm.text += "l";
			}
		}else{
			Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(namePrompt.collider2D && namePrompt.collider2D.OverlapPoint(point) && Input.GetMouseButtonDown(0)){
				isFieldActive = true;
			}
		}
	}

	public void UpdateButtons(){
		Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// buttons and sprites share indices; frame 0 is idle, frame 1 is pressed, and the index
		// selects the action below.
		GameObject[] buttons = {submitButton, nextButton, previousButton, goBackButton};
		Sprite[][] sprites = {submitFrames, nextFrames, previousFrames, goBackFrames};

		for(int i = 0; i < buttons.Length; i++){
			if(buttons[i].activeSelf){
				if(Utils.GetSpriteRenderer(buttons[i]) != null){
					Utils.GetSpriteRenderer(buttons[i]).sprite = sprites[i][0];
					if(buttons[i].collider2D){
						if(buttons[i].collider2D.OverlapPoint(point)){
							// Actions fire on mouse release over the button; submitting hides the
							// name field and stores the name so ShowHighScore pre-fills it next
							// time.
							if(Input.GetMouseButtonUp(0)){
								if(i == 0){
									HighScore.instance.Submit(playerName, GameController.instance.GetBestScore(), 0);
									
									submitButton.SetActive(false);
									inputFrame.SetActive(false);
									namePrompt.SetActive(false);
									
									PlayerPrefs.SetString("HighscorePlayerName", playerName);
									PlayerPrefs.Save();
								}else if(i == 1){
									scorePage++;
									
									HighScore.instance.Retrieve(1 + scorePage * 10);
								}else if(i == 2){
									if(scorePage > 0){
										scorePage--;
										
										HighScore.instance.Retrieve(1 + scorePage * 10);
									}
								}else if(i == 3){
									HideHighScore();
								}
								
								if(GameController.instance.IsSfxEnabled())
									audio.Play();
							}
							
							if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)){
								Utils.GetSpriteRenderer(buttons[i]).sprite = sprites[i][1];
								
								// Once a hovered button shows its pressed frame the loop stops, so
								// buttons after it are not reset or checked this frame.
								break;
							}
						}
					}
				}
			}
		}
	}

	public void ShowHighScore(){
		scoreTitle.SetActive(false);
		ending.largePlayButton.SetActive(false);
		ending.shopButton.SetActive(false);
		ending.leaderboardButton.SetActive(false);

		this.gameObject.SetActive(true);

		// Rows show placeholders until HighScore reports the first page as loaded.
		for(int i=0; i<10; i++){
			players[i].text = (i + 1).ToString() + ". " + "...";
			scores[i].text = "...";
		}

		playerName = PlayerPrefs.GetString("HighscorePlayerName", string.Empty);

		if(playerName != string.Empty){
			isFieldActive = true;
		}

		scorePage = 0;
		HighScore.instance.Retrieve(1);

		bestScore.useLocalPosition = true;
		bestScore.SetNumber(GameController.instance.GetBestScore());

		if(audio == null)
			audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}

	public void HideHighScore(){
		this.gameObject.SetActive(false);
		scoreTitle.SetActive(true);
		ending.largePlayButton.SetActive(true);
		ending.shopButton.SetActive(true);
		ending.leaderboardButton.SetActive(true);
	}

	protected void UpdateHighScoreTable(){
		int begin = scorePage * 10;
		int end = (scorePage + 1) * 10;
		
		if(end >= HighScore.instance.highScores.Count)
			end = HighScore.instance.highScores.Count;
		
		// Rows are first reset to numbered placeholders counted from begin, then overwritten with
		// up to ten entries from highScores, stopping when the list runs out.
		for(int i=0; i<10; i++){
			players[i].text = (begin + i + 1).ToString() + ". " + "...";
			scores[i].text = "...";
		}

		for(int i=0; i<10; i++){
			if(i >= HighScore.instance.highScores.Count)
				break;
			
			players[i].text = HighScore.instance.highScores[i].rank + ". " + HighScore.instance.highScores[i].userName.ToUpper();
			scores[i].text = HighScore.instance.highScores[i].value.ToString();
		}
	}

	/// <summary>
	/// Uppercases the input and keeps only A to Z, e.g. "ab1 c" becomes "ABC".
	/// </summary>
	protected string GetFormatedStringFromInput(string input){
		input = input.ToUpper();
		
		string output = string.Empty;
		
		for(int i=0; i<input.Length; i++){
			if(input[i] >= 'A' && input[i] <= 'Z'){
				output += input[i];
			}
		}
		
		return output;
	}
}

/*
 * Draws and handles the corner buttons of the pack screen: a cog in the top right that opens the
 * credits, and a top-left toggle that folds a platform-dependent list of items out downward. Start
 * chooses the items from GameController's platform string and stacks them hidden at the toggle.
 * PackSelectionController calls UpdateButtons each frame before its own tap handling and reads
 * buttonPressed to skip taps these buttons took. SetDistanceToTitle slides this object vertically,
 * and the items follow because their motion adds this object's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackSelectionUIController : MonoBehaviour {
	public enum DropDownItemType {
		GameCenter,
		Facebook,
		Twitter,
		Share,
		Achievements
	}
	
	protected class DropDownItem {
		public Sprite[] states;
		public GameObject gameObject;
		public Vector3 target;
		public DropDownItemType type;
	}
	
	public PackSelectionController parent;
	public Sprite [] cogStates;
	public GameObject cog;
	public Sprite [] dropdownStates;
	public GameObject dropdown;
	public Sprite [] gameCenterStates;
	public GameObject gameCenter;
	public Sprite [] facebookStates;
	public GameObject facebook;
	public Sprite [] twitterStates;
	public GameObject twitter;
	public Sprite [] shareStates;
	public GameObject share;
	public Sprite [] achievementsStates;
	public GameObject achievements;
	public bool dropdownEnabled = false;
	/// <summary>
	/// Cleared at the start of each UpdateButtons and set when any button here is held or released
	/// over. The parent checks it.
	/// </summary>
	public bool buttonPressed = false;
    
	protected List<DropDownItem> dropDownItems = new List<DropDownItem>();
	protected AudioSource audio;
	protected AudioClip select;
	public float dropdownVelocity = 0.5f;

	void Start () {
		string gameStore = GameController.instance.getPlatform();
		Vector3 dcorner = Utils.GetCorner(Utils.Corner.TopRight)+new Vector2(-0.16f,-0.16f);
		cog.transform.position = new Vector3(dcorner.x,dcorner.y,-8.75f);
		dcorner = Utils.GetCorner(Utils.Corner.TopLeft)+new Vector2(0.16f,-0.16f);
		dropdown.transform.position = new Vector3(dcorner.x,dcorner.y,-8.75f);
		if(gameStore == "android") {
			// The gameCenter item sets no type, so it gets the enum's default first member,
			// GameCenter.
			dropDownItems.Add(new DropDownItem(){gameObject=gameCenter,target=dcorner,states=gameCenterStates});
			dropDownItems.Add(new DropDownItem(){gameObject=achievements,target=dcorner,states=achievementsStates,type=DropDownItemType.Achievements});
			dropDownItems.Add(new DropDownItem(){gameObject=share,target=dcorner,states=shareStates,type=DropDownItemType.Share});
		} else if(gameStore == "ios") {
			dropDownItems.Add(new DropDownItem(){gameObject=gameCenter,target=dcorner,states=gameCenterStates});
			dropDownItems.Add(new DropDownItem(){gameObject=achievements,target=dcorner,states=achievementsStates,type=DropDownItemType.Achievements});
			dropDownItems.Add(new DropDownItem(){gameObject=facebook,target=dcorner,states=facebookStates,type=DropDownItemType.Facebook});
			dropDownItems.Add(new DropDownItem(){gameObject=twitter,target=dcorner,states=twitterStates,type=DropDownItemType.Twitter});
		} else if(gameStore == "amazon") {
			dropDownItems.Add(new DropDownItem(){gameObject=share,target=dcorner,states=shareStates,type=DropDownItemType.Share});
		}
		for(int i = 0; i<dropDownItems.Count; i++) {
			// Items start hidden and stacked on the toggle until the list is first opened.
			dropDownItems[i].gameObject.renderer.enabled = false;
			dropDownItems[i].gameObject.transform.position = dcorner;
		}
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}
    
	public void UpdateButtons() {
		buttonPressed = false;
		UpdateCogButton();
		UpdateDropDownButton();
		UpdateDropDownButtons();
	}
	
	public void SetDistanceToTitle(float distanceToTitle) {
		// Clamped at 1, where y = 0, while 0 gives y = 0.96 and 0.5 gives y = 0.48. Negative
		// values are not clamped and lift the bar above 0.96.
		if(distanceToTitle>1.0f) {
			distanceToTitle = 1.0f;
		}
		transform.position = new Vector3(0f,(1f-distanceToTitle)*0.96f,-4f);
	}
	
	protected void UpdateCogButton() {
		Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		SpriteRenderer spriteRenderer = cog.renderer as SpriteRenderer;
		spriteRenderer.sprite = cogStates[0];
		if(cog.collider2D && cog.collider2D.OverlapPoint(mouse)) {
			if(Input.GetMouseButtonUp(0)) {
				parent.GoToCredits();
			}
			// The pressed sprite shows while held and also on the release frame, so the press
			// registers in buttonPressed either way.
			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				spriteRenderer.sprite = cogStates[1];
				buttonPressed = true;
			}
		}
	}
	
	protected void UpdateDropDownButton() {
		Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		SpriteRenderer spriteRenderer = dropdown.renderer as SpriteRenderer;
		spriteRenderer.sprite = dropdownStates[0];
		if(dropdown.collider2D && dropdown.collider2D.OverlapPoint(mouse)) {
			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				spriteRenderer.sprite = dropdownStates[1];
				buttonPressed = true;
			}
			if(Input.GetMouseButtonUp(0)) {
				ChangeDropDownState();
				if(GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
			}
		}
	}
	
	protected void ChangeDropDownState() {
		dropdownEnabled = !dropdownEnabled;
		for(int i = 0; i<dropDownItems.Count; i++) {
			if(!dropdownEnabled) {
				// Closing sends every item back to the toggle, and UpdateDropDownButtons hides
				// each one when it arrives. Opening shows them and stacks item i (i+1)*0.32 below,
				// so at 0.32, 0.64 and so on.
				dropDownItems[i].target = dropdown.transform.position + new Vector3(0.0f,0.0f,-6.25f);
			} else {
				dropDownItems[i].gameObject.renderer.enabled = true;
				dropDownItems[i].target = dropdown.transform.position + new Vector3(0.0f,-(i+1)*0.32f,-6.25f);
			}
		}
	}
	
	protected void UpdateDropDownButtons() {
		Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		for(int i = 0; i<dropDownItems.Count; i++) {
			// Items react to input only while the list is open, but they keep moving either way.
			if(dropdownEnabled) {    
				SpriteRenderer spriteRenderer = dropDownItems[i].gameObject.renderer as SpriteRenderer;
				spriteRenderer.sprite = dropDownItems[i].states[0];
				if(dropDownItems[i].gameObject.collider2D && dropDownItems[i].gameObject.collider2D.OverlapPoint(mouse)) {
					if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
						spriteRenderer.sprite = dropDownItems[i].states[1];
						buttonPressed = true;
					}
					if(Input.GetMouseButtonUp(0)) {
						switch(dropDownItems[i].type)
						{
						case DropDownItemType.GameCenter:
							Utils.ShowLeaderboard();
							break;
						case DropDownItemType.Achievements:
							Utils.ShowAchievements();
							break;
						case DropDownItemType.Facebook:
							Utils.SocialShare("facebook","Fly like a bird with 8bit Doves! Go get it! www.game.example #Ralnozo #Retro #8bitDoves");
							break;
						case DropDownItemType.Twitter:
							Utils.SocialShare("twitter","Fly like a bird with 8bit Doves! Go get it! www.game.example #Ralnozo #Retro #8bitDoves");
							break;
						case DropDownItemType.Share:
							Utils.SocialShare("All","Fly like a bird with 8bit Doves! Go get it! www.game.example #Ralnozo #Retro #8bitDoves");
							break;
						}
					}
				}
			}
			// Each frame an item moves by dropdownVelocity (half by default) of the gap to its
			// target offset by this object's position. z is then forced to -4.25.
			dropDownItems[i].gameObject.transform.position += (dropDownItems[i].target-dropDownItems[i].gameObject.transform.position+transform.position)*dropdownVelocity;
			dropDownItems[i].gameObject.transform.position = new Vector3(dropDownItems[i].gameObject.transform.position.x,dropDownItems[i].gameObject.transform.position.y,-4.25f);
			float distance = Mathf.Abs(dropDownItems[i].gameObject.transform.position.y - dropdown.transform.position.y);
			// A closing item disappears once it is within 0.05 in y of the toggle.
			if(distance < 0.05f && !dropdownEnabled) {
				dropDownItems[i].gameObject.renderer.enabled = false;
			}
			
			// Scale grows with the distance from the toggle and reaches full size at 0.25: 0.1
			// away gives 0.4, and 0.3 away is capped at 1.
			if(distance > 0.25f) distance = 0.25f;
			dropDownItems[i].gameObject.transform.localScale = new Vector3(distance*4,distance*4,distance*4);
		}
	}
}

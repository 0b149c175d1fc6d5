/*
 * Runs a horizontally scrolling pack-selection screen by moving this object so that the chosen
 * entry of pack ends up at x = 0. Entry 0 is the title, the last entry is the ads box, and each
 * entry i in between stands for pack i-1, whose lid halves, card menu and sprite sit at index i-1.
 * Start loads sounds, fills the dove counters, marks locked packs, builds four lid tweens and, if
 * a pack is waiting to unlock, scrolls toward it. Each frame, Update runs unlock flicker, the
 * blinking start label, the UI buttons, panning, tap selection, chirps and lid animation, in that
 * order. DisplaySubMenu and HideSubMenu set packLidState and packLidAnimStart, and UpdatePackLid
 * reads them to animate the lids.
 */
using UnityEngine;

public class PackSelectionController : MonoBehaviour {
	public TransitionController transition;
	public GameObject camera;
	public AdsBoxController ads;
	public GameObject[] pack;
	public Sprite lockedCartSprite;
	public Sprite[] cartSprite;
	public Sprite insideCardSprite;
	public GameObject start;
	public PopupController popup;
	public GameObject[] packFront;
	public GameObject[] packBack;
	public CardMenuController[] cardMenu;
	public TextMesh[] doveCount;
	public Sprite[] moreRalnozoButtonStates;
	public GameObject  moreRalnozoButton;
	public PackSelectionUIController ui;
	
	/// <summary>
	/// Finger positions in world space: firstTouchPosition is taken on press, oldTouchPosition
	/// follows the drag. Panning and tap selection compare the two.
	/// </summary>
	protected Vector3 oldTouchPosition;
	protected Vector3 firstTouchPosition;
	protected Vector3 speed;
	protected Vector3 scrollTarget = Vector3.zero;
	/// <summary>
	/// Horizontal drag, in world units, past which a release counts as a swipe instead of a tap.
	/// </summary>
	protected float focusThreshold = 0.06f;
	protected float bounceFactor = 2.0f;
	protected float targetVelocity = 0.2f;
	protected float scrollFriction = 0.95f;
	protected int currentTarget;

	/// <summary>
	/// Per-pack lid state, true while the lid is opening or open, with the time of its last change.
	/// Both are sized for three packs.
	/// </summary>
	protected bool[] packLidState = new bool[3];
	protected float[] packLidAnimStart = new float[3];

	protected float unlockingStartTime;
	private bool starting = false;
	private bool credits = false;
	
	protected Tween cartFrontOut = new Tween();
	protected Tween cartBackOut = new Tween();
	protected Tween cartFrontIn = new Tween();
	protected Tween cartBackIn = new Tween();
	
	protected AudioSource audio;
	protected AudioClip chirp;
	protected AudioClip locked;
	protected AudioClip select;
	protected AudioClip select2;
	
	// Use this for initialization
	void Start () {
		transition.Fade(TransitionController.State.FadeOut);
		currentTarget = 0;
		scrollTarget = transform.position - pack[currentTarget].transform.position;
		
		BoxCollider2D box = pack[0].collider2D as BoxCollider2D;
		// Makes the title's collider cover the whole camera view, so a tap anywhere on the title
		// counts. For example, orthographic size 1.6 at 1920x1080 gives 5.69 by 3.2 units.
		box.size = new Vector2(Camera.main.orthographicSize*Screen.width/Screen.height*2f,Camera.main.orthographicSize*2);
		
		audio = gameObject.AddComponent<AudioSource>();
		chirp = Resources.Load("sfx/bird") as AudioClip;
		locked = Resources.Load("sfx/locked") as AudioClip;
		select = Resources.Load("sfx/select") as AudioClip;
		select2 = Resources.Load("sfx/select2") as AudioClip;
		
		GameController.instance.SetCurrentLevel(0);
		GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.TitleScreen);
		
		// On the Windows web player, the screen points GameController at a local test.xml and
		// loads the Level scene right away.
		if(Application.platform == RuntimePlatform.WindowsWebPlayer) {
			GameController.instance.externalLevel = "file://"+Application.dataPath+"/test.xml";
			Application.LoadLevel("Level");
		}
		
		// Shows collected/total doves for packs whose first level is unlocked, and "-/-" for the
		// rest.
		for(int i = 0;i<doveCount.Length;i++) {
			if(GameController.instance.IsLevelUnlocked(0,i)) {
				doveCount[i].text = GameController.instance.GetDoveCollectedInPack(i).ToString()+"/"+GameController.instance.GetTotalDoveCountInPack(i).ToString();
			} else {
				doveCount[i].text = "-/-";
			}
		}
		
		// Entry i stands for pack i-1, so its predecessor is pack i-2. An entry shows the locked
		// sprite while its predecessor is unfinished, or while it is the pack waiting to unlock,
		// so UpdateUnlocking can reveal it.
		for(int i = 2; i<pack.Length-1; i++) {
			if(!GameController.instance.IsPackFinished(i-2) || GameController.instance.GetPackToUnlock() == i-1) {
				SpriteRenderer spriteRenderer = pack[i].renderer as SpriteRenderer;
				spriteRenderer.sprite = this.lockedCartSprite;
			}
		}
		
		for(int i = 0;i<packBack.Length;i++) {
			packBack[i].renderer.enabled = false;
			packFront[i].renderer.enabled = false;
			cardMenu[i].parentController = this;
		}
		packLidState[0] = false;
		packLidState[1] = false;
		packLidState[2] = false;
		cartFrontOut.states.Add(new Tween.TweenState(){duration=1f/15f,def=new Tween.ObjectDef(){
			position = new Vector3(0,0,-1)
		}});
		cartFrontOut.states.Add(new Tween.TweenState(){duration=1f/7.5f,def=new Tween.ObjectDef(){
			position = new Vector3(0,0.06f,-1)
		}});
		cartFrontOut.states.Add(new Tween.TweenState(){duration=1f/3f,def=new Tween.ObjectDef(){
			position = new Vector3(0,0.06f,-1)
		}});
		cartFrontOut.states.Add(new Tween.TweenState(){def=new Tween.ObjectDef(){
			position = new Vector3(0,2.66f,-1)
		}});
		
		cartBackOut.states.Add(new Tween.TweenState(){duration=1f/15f,def=new Tween.ObjectDef(){
			position = new Vector3(0,0,1)
		}});
		cartBackOut.states.Add(new Tween.TweenState(){duration=1f/7.5f,def=new Tween.ObjectDef(){
			position = new Vector3(0,-0.06f,1)
		}});
		cartBackOut.states.Add(new Tween.TweenState(){duration=1f/3f,def=new Tween.ObjectDef(){
			position = new Vector3(0,-0.06f,1)
		}});
		cartBackOut.states.Add(new Tween.TweenState(){def=new Tween.ObjectDef(){
			position = new Vector3(0,2.54f,1)
		}});
		cartFrontIn.states.Add(new Tween.TweenState(){duration=2f/8f,def=new Tween.ObjectDef(){
			position = new Vector3(0,2.54f,-1)
		}});
		cartFrontIn.states.Add(new Tween.TweenState(){def=new Tween.ObjectDef(){
			position = new Vector3(0,0,-1)
		}});
		cartBackIn.states.Add(new Tween.TweenState(){duration=2f/8f,def=new Tween.ObjectDef(){
			position = new Vector3(0,2.54f,1)
		}});
		cartBackIn.states.Add(new Tween.TweenState(){def=new Tween.ObjectDef(){
			position = new Vector3(0,0,1)
		}});
		
		// A pending unlock of pack p puts the view on entry p and targets entry p+1, so the screen
		// visibly scrolls onto the newly unlocked pack.
		if(GameController.instance.GetPackToUnlock()>=0) {
			currentTarget = GameController.instance.GetPackToUnlock()+1;
			transform.position -= pack[currentTarget-1].transform.position;
			scrollTarget = transform.position - pack[currentTarget].transform.position;

		}
		unlockingStartTime = Time.timeSinceLevelLoad;
		
		GameController.instance.Reset();
	}
	// Update is called once per frame
	void Update () {
		// While the popup is shown, all input and animation on this screen stops.
		if(popup.renderer.enabled) {
			return;
		}
		
		// After StartPack or GoToCredits, input is ignored until the fade-in ends, and then the
		// matching scene loads.
		if(starting || credits) {
			if(transition.getState() == TransitionController.State.None) {
				if(starting) {
					Application.LoadLevel("Level");
				}
				if(credits) {
					Application.LoadLevel("Credits");
				}
			}
			return;
		}
		UpdateUnlocking();
		UpdateStart();
		ui.UpdateButtons();
		UpdatePanning();
		UpdateSelection();
		UpdateChirp();
		UpdatePackLid();
	}
	
	/// <summary>
	/// Only the y of each lid half comes from the tweens, timed from packLidAnimStart. Once the
	/// closing tween has run its length, the pack's cart sprite comes back and the lid and card
	/// menu are hidden.
	/// </summary>
	void UpdatePackLid() {
		
		for(int i = 0;i<packBack.Length;i++) {
			if(packLidState[i]) {
				packBack[i].transform.position = new Vector3(packBack[i].transform.position.x,cartBackOut.GetState(Time.timeSinceLevelLoad-packLidAnimStart[i]).position.y,packBack[i].transform.position.z);
				packFront[i].transform.position = new Vector3(packFront[i].transform.position.x,cartFrontOut.GetState(Time.timeSinceLevelLoad-packLidAnimStart[i]).position.y,packFront[i].transform.position.z);
			} else {
				if(packFront[i].renderer.enabled) {
					packBack[i].transform.position = new Vector3(packBack[i].transform.position.x,cartBackIn.GetState(Time.timeSinceLevelLoad-packLidAnimStart[i]).position.y,packBack[i].transform.position.z);
					packFront[i].transform.position = new Vector3(packFront[i].transform.position.x,cartFrontIn.GetState(Time.timeSinceLevelLoad-packLidAnimStart[i]).position.y,packFront[i].transform.position.z);
					
					if(cartBackIn.Length() <= Time.timeSinceLevelLoad-packLidAnimStart[i]) {
						GameObject packCart = pack[i+1];
						Utils.GetSpriteRenderer(packCart).sprite = cartSprite[i];
						packBack[i].renderer.enabled = false;
						packFront[i].renderer.enabled = false;
						cardMenu[i].Hide();
					}
				}
			}
		}
	}
	
	void UpdateUnlocking() {
		// After one second the pending pack's sprite flips at random between unlocked and locked
		// each frame. After 1.5 seconds it settles on unlocked, and the pending index is reset to
		// -1 so this runs only once.
		if(GameController.instance.GetPackToUnlock()>=0 && Time.timeSinceLevelLoad-unlockingStartTime > 1f) {
			SpriteRenderer spriteRenderer = pack[GameController.instance.GetPackToUnlock()+1].renderer as SpriteRenderer;
			spriteRenderer.sprite = (((int)(Random.value*12))&1)==0?cartSprite[GameController.instance.GetPackToUnlock()]:lockedCartSprite;
			if(Time.timeSinceLevelLoad-unlockingStartTime > 1.5f) {
				spriteRenderer.sprite = this.cartSprite[GameController.instance.GetPackToUnlock()];
				GameController.instance.SetPackToUnlock(-1);
			}
		}
	}
	
	void UpdateStart() {
		// Blinks every third of a second: at t=0.4, (int)1.2 = 1 is odd, so the label is hidden;
		// at t=0.7, (int)2.1 = 2 is even, so it shows.
		if ((int)(Time.timeSinceLevelLoad*3)%2==1) {
			start.renderer.enabled = false;
		} else {
			start.renderer.enabled = true;
		}
	}
	
	void UpdatePanning() {
		if(Input.GetMouseButtonDown(0)) {
			oldTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			firstTouchPosition = oldTouchPosition;
		}
		// On release the nearest entry becomes the target. If that leaves the target unchanged, a
		// drag longer than focusThreshold steps one entry. For example, from x=1.0 to 1.1 gives
		// 1.0-1.1 = -0.1 < -0.06, so the previous entry is chosen.
		if(Input.GetMouseButtonUp(0)) {
			int oldCurrentTargetSaved = currentTarget;
			scrollTarget = getClosestPack();
			if(oldCurrentTargetSaved == currentTarget) {
				
				if(firstTouchPosition.x-oldTouchPosition.x<-focusThreshold && currentTarget>0) {
					currentTarget--;
					scrollTarget = transform.position - pack[currentTarget].transform.position;
				}
				if(firstTouchPosition.x-oldTouchPosition.x> focusThreshold && currentTarget<pack.Length-1) {
					currentTarget++;
					scrollTarget = transform.position - pack[currentTarget].transform.position;
				}
			}
		}
		// While held, the strip follows the finger's x movement. Once released, it closes 20% of
		// the remaining gap to scrollTarget each frame.
		if(Input.GetMouseButton(0)) {
			speed = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x-oldTouchPosition.x,0,0);
			oldTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		} else {
			speed = (scrollTarget-transform.position) * targetVelocity;
		}
		// Rubber-band damping past either end. With this object at x=0.5 and moving right, speed
		// is divided by (1+0.5)*2 = 3.
		if(transform.position.x>0.0f && speed.x>0.0f) {
			speed /= (1+Mathf.Abs(transform.position.x))*bounceFactor;
		}
		if(pack[pack.Length-1].transform.position.x<0.0f && speed.x<0.0f) {
			speed /= (1+Mathf.Abs(pack[pack.Length-1].transform.position.x))*bounceFactor;
		}
		
		speed.y = 0;
		transform.position += speed;
		speed *= scrollFriction;
		
		// The ads box is made visible once the last entry is targeted, and nothing here hides it
		// again.
		if(currentTarget == pack.Length-1 && !ads.visible) {
			ads.visible = true;
		}

		// An open lid closes on its own once its opening tween has finished and focus has moved to
		// another entry.
		for(int i = 0;i<packBack.Length;i++) {
			if(packLidState[i] && cartBackOut.Length() <= Time.timeSinceLevelLoad-packLidAnimStart[i] && currentTarget != i+1) {
				HideSubMenu(i);
			}
		}

		// Gap between the title and the screen edge band, measured in entry spacings and times
		// four. The UI uses it to slide its bar.
		float distanceToTitle = (Mathf.Abs(pack[0].transform.position.x)-2.5f)/(Mathf.Abs(pack[0].transform.position.x-pack[1].transform.position.x)) * 4;
		ui.SetDistanceToTitle(distanceToTitle);
	}
	
	void UpdateSelection() {
		for(int i = 0;i<pack.Length;i++) {
			GameObject go = pack[i];
			//keep pack zeroed into place (for animation purposes)
			if(i>0 && i<pack.Length-1) {
				// Resets every pack entry's y each frame, which undoes the -0.02 press dip applied
				// below.
				go.transform.position = new Vector3(go.transform.position.x,0,go.transform.position.z);
			}
		}
		SpriteRenderer spriteRendererMore = moreRalnozoButton.renderer as SpriteRenderer;
		spriteRendererMore.sprite = moreRalnozoButtonStates[0];
		// A tap is handled only when the finger moved less than focusThreshold and no UI button
		// took the press this frame. ui.UpdateButtons runs first in Update, which is why this
		// works.
		if( Mathf.Abs(firstTouchPosition.x-oldTouchPosition.x) < focusThreshold && !ui.buttonPressed) {
			Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(moreRalnozoButton.collider2D && moreRalnozoButton.collider2D.OverlapPoint(mouse)) {
				if(Input.GetMouseButton(0)) {
					spriteRendererMore.sprite = moreRalnozoButtonStates[1];
				}
				if(Input.GetMouseButtonUp(0)) {
					ads.ads.OpenMoreRalnozo();
					// Returns so the same release is not handled by a pack behind the button.
					return;
				}
			}
			for(int i = 0;i<pack.Length;i++) {
				GameObject go = pack[i];
				bool canPlay = true;
				//keep pack zeroed into place
				if(i>0 && i<pack.Length-1) {
					go.transform.position = new Vector3(go.transform.position.x,0,go.transform.position.z);
				}
				if(go.collider2D && go.collider2D.OverlapPoint(mouse)) {
					// A pack whose lid is raised (back half at y >= 0.05) gets no press dip.
					if(i > 0 && i < pack.Length - 1 && GameController.instance.IsLevelUnlocked(0, i-1)) {
						if(packBack[i-1].transform.position.y >= 0.05f) {
							canPlay = false;
						}
					}
					if(Input.GetMouseButtonUp(0)) {
						// Tapping the entry already in focus acts on it: the title scrolls to the
						// first pack, an unlocked pack opens its lid, a locked one goes through
						// StartPack's lock check, and the last entry forwards to the ads box.
						// Tapping any other entry only scrolls to it.
						if(currentTarget == i) {
							if(i == 0) {
								currentTarget = 1;
								scrollTarget = transform.position - pack[currentTarget].transform.position;
							} else if(i < pack.Length-1) {
								if(GameController.instance.IsLevelUnlocked(0, i-1)) {
									DisplaySubMenu(i-1);
								} else {
									StartPack(i-1,true);
								}
							} else {
								ads.Clicked();
							}
						} else {
							currentTarget = i;
							scrollTarget = transform.position - pack[currentTarget].transform.position;
						}
					}
					if(i > 0 && i < pack.Length-1 && Input.GetMouseButton(0) && canPlay) {
						go.transform.position = new Vector3(go.transform.position.x,-0.02f,go.transform.position.z);
					}
				}
			}
		}
		// Escape is also how Unity reports the Android back button.
		if(Input.GetKeyDown(KeyCode.Escape) == true)
			Application.Quit();
	}
	
	void DisplaySubMenu(int packIndex) {
		// Acts only while the lid's back half is near rest (y < 0.05). The cart then shows its
		// open sprite while the lid animates out.
		if(packBack[packIndex].transform.position.y < 0.05f) {
			GameObject packCart = pack[packIndex+1];
			Utils.GetSpriteRenderer(packCart).sprite = insideCardSprite;
			packBack[packIndex].renderer.enabled = true;
			packFront[packIndex].renderer.enabled = true;
			packLidState[packIndex] = true;
			packLidAnimStart[packIndex] = Time.timeSinceLevelLoad;
			cardMenu[packIndex].Show();
			audio.clip = select;
			audio.volume = 1.0f;
			audio.pitch = 1.0f;
			if(GameController.instance.IsSfxEnabled()) {
				audio.Play();
			}
		}
	}
	
	public void HideSubMenu(int packIndex) {
		// Ignored until the opening tween has run its full length. Resetting the start time makes
		// UpdatePackLid play the closing tween from zero.
		if(cartBackOut.Length() <= Time.timeSinceLevelLoad-packLidAnimStart[packIndex]) {
			packLidAnimStart[packIndex] = Time.timeSinceLevelLoad;
			packLidState[packIndex] = false;
		}
	}
	
	public bool IsSubMenuEnabled(int packIndex) {
		// True once cartBackOut's length has passed since the lid last changed, whether it is open
		// or closed.
		return cartBackOut.Length() <= Time.timeSinceLevelLoad-packLidAnimStart[packIndex];
	}
	
	public void StartPack(int packIndex,bool reset) {
		// Any pack after the first needs its predecessor finished. Otherwise only the locked sound
		// plays and nothing starts.
		if(packIndex > 0 && !GameController.instance.IsPackFinished(packIndex-1)) {
			audio.clip = locked;
			audio.pitch = 1.0f;
			audio.volume = 1.0f;
			GameController.instance.Reset();
			if(GameController.instance.IsSfxEnabled()) {
				audio.Play();
			}
			return;
		}
		if(packIndex==0) {
			GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic1);
		} else if(packIndex==1) {
			GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic2);
		} else if(packIndex==2) {
			GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic3);
		}
		
		GameController.instance.SetCurrentPack(packIndex);
		transition.Fade(TransitionController.State.FadeIn);
		// Update loads the Level scene once the transition reaches State.None.
		starting = true;
		audio.clip = select;
		audio.volume = 1.0f;
		audio.pitch = 1.0f;
		if(GameController.instance.IsSfxEnabled()) {
			audio.Play();
		}
	}
	public void GoToCredits() {
		transition.Fade(TransitionController.State.FadeIn);
		credits = true;
		audio.clip = select2;
		audio.volume = 1.0f;
		audio.pitch = 1.0f;
		if(GameController.instance.IsSfxEnabled()) {
			audio.Play();
		}
	}
	
	Vector3 getClosestPack() {
		// Picks the entry closest to x=0 and sets currentTarget as a side effect. On a tie the
		// lower index wins, because the comparison is strict.
		Vector3 scrollTarget = Vector3.zero;
		float min = float.MaxValue;
		for(int i = 0;i<pack.Length;i++) {
			GameObject go = pack[i];
			float dist = Mathf.Abs(go.transform.position.x);
			if(dist<min) {
				min = dist;
				scrollTarget = transform.position - go.transform.position;
				currentTarget = i;
			}
		}
		return scrollTarget;
	}
	
	void UpdateChirp() {
		if(currentTarget == 0) {
			// p counts thirtieths of a second. A chirp is due when p%200 == 0 (every 6.67 seconds)
			// or p%78 == 24 (at t=0.8, for example). The isPlaying check stops the many frames
			// that share one p from restarting it.
			int p = (int)(Time.timeSinceLevelLoad*30);
			if ((p%200 == 0 || p%78 == 24) && !audio.isPlaying) {
				audio.clip = chirp;
				audio.volume = 0.2f;
				// Pitch is varied at random between 0.75 and 1.25.
				audio.pitch = 1.0f + (0.5f-Random.value)*0.5f;
				if(GameController.instance.IsSfxEnabled()) {
					audio.Play();
				}
			}
		}
	}
}

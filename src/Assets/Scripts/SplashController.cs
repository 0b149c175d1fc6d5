/*
 * Runs a timed splash sequence measured from Start. After idleTime the logo animation begins, the
 * dust puff follows, two doves take off and ease toward fixed points while their shadows follow in
 * x, and three sound cues play on one shared AudioSource at set times. Each event is guarded by a
 * flag, a counter or the renderer's enabled state, so it fires once. After splashTime or a mouse
 * click it starts a fade-in, then loads the title screen once the transition reports no state.
 */
using UnityEngine;

public class SplashController : MonoBehaviour
{
	public TransitionController transition;

	public GameObject copyright;
	bool starting = false;
	float splashTime = 3.8f;
	float startTime;

	public GameObject ralnozo;
	public GameObject dustPuff;

	public GameObject[] doves;
	public GameObject[] shadows;

	float timeForDust = 0.8f;
	float idleTime = 0.9f;

	bool startFlying = false;

	protected AudioSource audio;
	protected AudioClip ralnozoSoundClip;

	protected AudioClip chirpClip;
	protected AudioClip puffClip;

	private float ralnozoSoundTime = 2.25f;

	private float chirpSoundTime1 = 0.15f;
	private float chirpSoundTime2 = 0.95f;

	bool ralnozoSoundPlayed = false;
	private int chirpSoundPlayed = 0;

	private float puffSoundTime = 1.75f;
	private bool puffSoundPlayed = false;

	// Use this for initialization
	void Start ()
	{
		transition.Fade(TransitionController.State.FadeOut);
		copyright.transform.position = new Vector2(0,Utils.GetCorner(Utils.Corner.BottomLeft).y+0.08f);

		startTime = Time.timeSinceLevelLoad;

		dustPuff.renderer.enabled = false;
		ralnozo.renderer.enabled = false;

		Animator a = dustPuff.GetComponent<Animator>();
		a.StopPlayback();

		a = ralnozo.GetComponent<Animator>();
		a.StopPlayback();

		// One AudioSource serves every cue, so assigning a new clip replaces one that may still be
		// playing.
		audio = gameObject.AddComponent("AudioSource") as AudioSource;

		ralnozoSoundClip = Resources.Load("sfx/ralnozo_sound") as AudioClip;

		chirpClip = Resources.Load("sfx/bird") as AudioClip;
		puffClip = Resources.Load("sfx/ralnozothud1") as AudioClip;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The logo's disabled renderer doubles as the fired-once guard, since it is enabled here.
		if(Time.timeSinceLevelLoad - startTime >= idleTime && ralnozo.renderer.enabled == false) {
			ralnozo.renderer.enabled = true;
			Animator a = ralnozo.GetComponent<Animator>();
			a.Rebind();
			a.Play(Animator.StringToHash("ralnozo_anim"));
		}

		if(Time.timeSinceLevelLoad - startTime >= puffSoundTime && puffSoundPlayed == false) {
			audio.clip = puffClip;
			audio.volume = 0.5f;

			if(GameController.instance.IsSfxEnabled())
			{
				audio.Play();
			}

			puffSoundPlayed = true;
		}

		if(Time.timeSinceLevelLoad - startTime >= ralnozoSoundTime && ralnozoSoundPlayed == false) {
			audio.clip = ralnozoSoundClip;
			audio.volume = 1f;
			
			if(GameController.instance.IsSfxEnabled())
			{
				audio.Play();
			}

			ralnozoSoundPlayed = true;
		}

		// This check sits above the first chirp but needs chirpSoundPlayed to be 1, so the chirps
		// still play in order, at 0.15 s and then 0.95 s.
		if (Time.timeSinceLevelLoad - startTime > chirpSoundTime2 && chirpSoundPlayed == 1) {
			chirpSoundPlayed ++;
			audio.clip = chirpClip;
			audio.volume = 1f;
			
			if(GameController.instance.IsSfxEnabled())
			{
				audio.Play();
			}
		}

		if (Time.timeSinceLevelLoad - startTime > chirpSoundTime1 && chirpSoundPlayed == 0) {
			chirpSoundPlayed ++;
			audio.clip = chirpClip;
			audio.volume = 1f;
			
			if(GameController.instance.IsSfxEnabled())
			{
				audio.Play();
			}
		}
		
		// Rearranged, this fires once elapsed time reaches idleTime plus timeForDust, 0.9 + 0.8 =
		// 1.7 s, just before the puff sound at 1.75 s.
		if(Time.timeSinceLevelLoad - idleTime >= startTime + timeForDust && dustPuff.renderer.enabled == false) {
			dustPuff.renderer.enabled = true;
			Animator a = dustPuff.GetComponent<Animator>();
			a.Rebind();
			a.Play(Animator.StringToHash("dust_anim"));
		}

		// The doves start 0.433 s after the logo, at about 1.333 s elapsed. Each frame they cover
		// 1% of the remaining distance to their target, so they slow as they approach.
		if(Time.timeSinceLevelLoad - startTime - idleTime > 0.433f) 
		{
			if(startFlying == false) {
				Animator b = doves[0].GetComponent<Animator>();
				b.Play(Animator.StringToHash("dove_flying_anim"));

				b = doves[1].GetComponent<Animator>();
				b.Play(Animator.StringToHash("dove_flying_anim"));

				startFlying = true;
			}

			doves[0].transform.position += (new Vector3(-2f,1,5)-doves[0].transform.position)*0.01f;
			doves[1].transform.position += (new Vector3(2f,1,-1)-doves[1].transform.position)*0.01f;
		}

		// The shadows keep their own y and follow only the doves' x, at z 6.
		shadows[0].transform.position = new Vector3(doves[0].transform.position.x,shadows[0].transform.position.y,6);
		shadows[1].transform.position = new Vector3(doves[1].transform.position.x,shadows[1].transform.position.y,6);

		if(Time.timeSinceLevelLoad - startTime > splashTime || Input.GetMouseButtonDown(0))
		{
			if(starting == false) {
				transition.Fade(TransitionController.State.FadeIn);
				starting = true;
			}
		}

		// The title screen loads only after the fade started above has finished and the
		// transition's state has returned to None.
		if(starting)
		{
			if(transition.getState() == TransitionController.State.None)
				Application.LoadLevel("TitleScreen");
		}
	}
}

/*
 * After IntroFinished starts the fade-in, each frame waits for the transition to return to None
 * and then loads the Splash scene.
 */
using UnityEngine;

public class IntroController : MonoBehaviour {
	public TransitionController transition;

	private bool starting = false;

	void Awake(){
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(starting && (transition.getState() == TransitionController.State.None)){
			Application.LoadLevel("Splash");
		}
	}

	public void IntroFinished(){
		transition.Fade(TransitionController.State.FadeIn);

		starting = true;
	}
}

/*
 * Runs the pause overlay. Escape or the Continue button resumes the game through the object tagged
 * GameController and removes the overlay, and Menu loads the Menu scene. Sound toggles the global
 * sound flag, redraws the sound button and asks the game controller to rework background sounds. A
 * press plays a click and calls TouchDown on the button, and the action fires on release only if
 * that button reports m_bPressed.
 */
using UnityEngine;

public class PauseScreenController : MonoBehaviour {

	public AudioClip m_buttonAudioClip;
	public GameObject m_soundButton;

	// Use this for initialization
	void Start () {
		// Sets the sound button's look from the current sound flag, so the toggle starts in step
		// with SoundManager.
		if(SoundManager.IsSoundEnabled()) {
			m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.SELECTED);
		}
		else {
			m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.NOT_SELECTED);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetKeyDown(KeyCode.Escape)) {
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			// The GameController lookup may find nothing, so resume is requested only when it
			// exists; the overlay is destroyed either way.
			if(gameController) {
				gameController.GetComponent<GameController>().ContinueFromPausedState();
			}
			DestroyObject(gameObject);
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions() {
	
		if(	Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.WP8Player) {
		
			if(Input.touchCount > 0)
				if(Input.GetTouch(0).phase == TouchPhase.Began)
					TouchDownAt(Input.GetTouch(0).position);				
				
			if(Input.touchCount > 0)
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
					TouchUpAt(Input.GetTouch(0).position);			
				
			if(Input.touchCount > 0)
				if(Input.GetTouch(0).phase == TouchPhase.Canceled)
					TouchCanceled(Input.GetTouch(0).position);
		}
		else {
			if(Input.GetMouseButtonDown(0)) {
				TouchDownAt(Input.mousePosition);
			}
		
			if(Input.GetMouseButtonUp(0)) {
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	void TouchDownAt(Vector3 position) {
		RaycastHit hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(position);
		if(Physics.Raycast(ray, out hit, 1000)) {
			if(hit.transform.tag == "Button") {
				ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
				buttonState.TouchDown();
				
				/* play SFX */
				if(SoundManager.IsSoundEnabled()) {
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0,0,Camera.main.transform.position.z));
				}
			}
		}
	}
	
	void TouchUpAt(Vector3 position) {
		RaycastHit hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(position);
		if(Physics.Raycast(ray, out hit, 1000)) {
			if(hit.transform.tag == "Button") {			
				ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
				
				// A release over a button whose ButtonState is not flagged pressed triggers
				// nothing.
				if(buttonState.m_bPressed) {
					
					/* Continue button */
					if(hit.transform.name == "ContinueButton") {
						
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
						if(gameController) {
							gameController.GetComponent<GameController>().ContinueFromPausedState();
						}
						
						// The overlay is destroyed after a 0.1 second delay, and the return skips
						// the pressed-mark reset loop below for this release.
						DestroyObject(gameObject, 0.1f);
						return;
					}
					
					/* Menu button */
					else if(hit.transform.name == "MenuButton") {
						Application.LoadLevel("Menu");
					}
					
					/* Sound button */
					else if(hit.transform.name == "SoundButton") {
						// Flips the sound flag, then redraws the toggle from the new value and
						// passes the change on to the game controller, if one is found.
						SoundManager.SetSoundEnabled(SoundManager.IsSoundEnabled() ? false : true);
						if(SoundManager.IsSoundEnabled()) {
							m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.SELECTED);
						}
						else {
							m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.NOT_SELECTED);
						}
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
						if(gameController) {
							gameController.GetComponent<GameController>().WorkOnBackgroundSounds();
						}
					}
					
				}
			}
		}
		
		/* be sure to remove pressed from all buttons, just in case like normal mouse press they are not deframded */
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		// Every object tagged Button gets TouchUp, including ones the pointer left before release;
		// objects without a ButtonState are skipped.
		for(int i=0;i<buttons.Length;i++) {
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();			
			if(buttonState != null) {
				buttonState.TouchUp();
			}			
		}
	}
	
	void TouchCanceled(Vector3 position) {

		/* be sure to remove pressed from all buttons, just in case like normal mouse press they are not deframded */
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		// A cancelled touch fires no button action, only this same reset of every pressed mark.
		for(int i=0;i<buttons.Length;i++) {
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();			
			if(buttonState != null) {
				buttonState.TouchUp();
			}			
		}


	}
	
}

/*
 * Runs an overlay screen that, each frame, checks for Escape and then turns first-touch or
 * left-mouse input into press, release and cancel events on objects tagged Button. Closing it,
 * either with Escape or by releasing on the pressed CloseButton, resumes whichever of the game and
 * menu controllers is found by tag and then destroys the overlay. Any other release or cancel
 * resets every tagged button.
 */
using UnityEngine;

public class HelpScreenController : MonoBehaviour 
{
	/// <summary>
	/// Played at the camera's z position, with x and y at zero, when a button is pressed and sound
	/// is on.
	/// </summary>
	public AudioClip m_buttonAudioClip;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Escape closes the overlay at once, and the return skips input handling for this frame.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
		    // Either controller may be missing from the scene, so each is resumed only if found;
		    // in a scene with both, both resume.
		    GameObject gameControllerObject = GameObject.FindGameObjectWithTag("GameController");
			if (gameControllerObject)
				gameControllerObject.GetComponent<GameController>().ContinueFromPausedState();
		
			GameObject menuControllerObject = GameObject.FindGameObjectWithTag("MenuController");
			if (menuControllerObject)
				menuControllerObject.GetComponent<MenuController>().ContinueFromPausedState();
		
			DestroyObject(gameObject);
			return;
		}
		
		HandleTouchActions();
	}
	
	private void HandleTouchActions()
	{
		// On touch platforms only the first touch is read; other platforms use the left mouse
		// button and have no cancel path.
		if( Application.platform == RuntimePlatform.Android  || 
		    Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.WP8Player)
		{
			// Each phase check repeats the touch-count guard, so GetTouch(0) is never read when
			// there are no touches.
			if (Input.touchCount > 0) 
	        {
	            if (Input.GetTouch(0).phase == TouchPhase.Began)
	            {
                    TouchDownAt(Input.GetTouch(0).position);
	            }
	        }
			if (Input.touchCount > 0) 
	        {
	            if (Input.GetTouch(0).phase == TouchPhase.Ended)
	            {
                    TouchUpAt(Input.GetTouch(0).position);
	            }
	        }
			if (Input.touchCount > 0) 
	        {
	            if (Input.GetTouch(0).phase == TouchPhase.Canceled)
	            {
                    TouchCanceled(Input.GetTouch(0).position);
	            }
	        }
		}
		else
		{   
	        if (Input.GetMouseButtonDown(0))
	        {
				TouchDownAt(Input.mousePosition);
	        }
			
			if (Input.GetMouseButtonUp(0))
	        {
				TouchUpAt(Input.mousePosition);
	        }
		}
	}
	
	private void TouchDownAt(Vector3 position)
	{
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;

        // The ray reaches 1000 units, and any hit tagged Button is expected to carry a
        // ButtonState.
        if (Physics.Raycast(ray, out hit, 1000))
        {
            if (hit.transform.tag == "Button")
            {
                ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
                buttonState.TouchDown();
			    if( SoundManager.IsSoundEnabled () )
	            AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
			}
        }
	}
	
	private void TouchUpAt(Vector3 position)
	{
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 1000))
        {
            if (hit.transform.tag == "Button")
            {
                ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
                if (buttonState.m_bPressed)
                {
                    // The overlay closes only when the release lands on a CloseButton that is
                    // still pressed from the down event.
                    if (hit.transform.name == "CloseButton")
                    {
						GameObject gameControllerObject = GameObject.FindGameObjectWithTag("GameController");
						if (gameControllerObject)
							gameControllerObject.GetComponent<GameController>().ContinueFromPausedState();
					
						GameObject menuControllerObject = GameObject.FindGameObjectWithTag("MenuController");
						if (menuControllerObject)
							menuControllerObject.GetComponent<MenuController>().ContinueFromPausedState();
					
						// Destruction waits 0.1 seconds, and the return skips the button reset
						// below.
						DestroyObject(gameObject, 0.1f);
                        return;
                    }
                }
            }
        }

        // Any release that does not close the overlay resets every tagged button, so a press
        // dragged off its button triggers nothing.
        GameObject[] buttonObjects = GameObject.FindGameObjectsWithTag("Button");
        for (int i = 0; i < buttonObjects.Length; i++)
        {
            ButtonState buttonState = buttonObjects[i].GetComponent<ButtonState>();
            if (buttonState != null)
                buttonState.TouchUp();
        } 
	}
	
	private void TouchCanceled(Vector3 position)
	{
		// A cancelled touch releases all buttons without running any action.
		GameObject[] buttonObjects = GameObject.FindGameObjectsWithTag("Button");
        for (int i = 0; i < buttonObjects.Length; i++)
        {
            ButtonState buttonState = buttonObjects[i].GetComponent<ButtonState>();
            if (buttonState != null)
                buttonState.TouchUp();
        } 
	}
}

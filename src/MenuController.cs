/*
 * Drives the main menu. Start syncs the sound button and the background audio with the saved sound
 * setting, and Update, unless paused, turns first-touch or left-mouse input into press, release
 * and cancel events on tagged buttons. Releasing on a pressed button opens help, the leaderboard
 * or gameplay, toggles sound or shows more apps; any other button name goes to the ads bar
 * controller. Opening help sets the pause flag, and ContinueFromPausedState clears it.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

	public AudioClip m_buttonAudioClip;
	public GameObject m_soundButton;
	public GameObject m_helpScreenPrefab;
	public GameObject m_loadingScreenPrefab;
	public GameObject m_ratingScreenPrefab;
	public GameObject m_ratingScreenWithoutAdsPrefab;
	public GameObject m_adsBar;
	public TGAdsBarController m_adsBarController;
	public FullScreenAdController m_fullScreenAdsController;
    
	/// <summary>
	/// Set by ActivateAdsBar. Calling ShowAdsBar before that places the bar at the origin, or at x
	/// -100 with y and z at zero.
	/// </summary>
	private Vector3 m_adsBarPosition = Vector3.zero;
	private bool m_bPause = false;
	
	// Use this for initialization
	void Start () 
	{
		// Both the button state and this object's audio source follow the saved setting.
		if (SoundManager.IsSoundEnabled())
		    m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.SELECTED);
		else
            m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.NOT_SELECTED);
		
		if (SoundManager.IsSoundEnabled())
		   audio.Play();
		else
		   audio.Stop();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While paused, the menu ignores input.
		if ( m_bPause )
		return;
		
		HandleTouchActions();
	}
	
	private void HandleTouchActions()
	{
		if( Application.platform == RuntimePlatform.Android  || 
		    Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.WP8Player)
		{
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

        // Rays reach 1000 units, and a hit tagged Button is expected to have a ButtonState.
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
                // Actions run only when the release lands on a button that is still pressed from
                // the down event.
                if (buttonState.m_bPressed)
                {
                    if (hit.transform.name == "HelpButton")
                    {
						// HelpScreenController clears this pause through ContinueFromPausedState
						// when it closes, provided this object carries the MenuController tag.
						m_bPause = true;
						Instantiate(m_helpScreenPrefab, m_helpScreenPrefab.transform.position, m_helpScreenPrefab.transform.rotation);
                    }
					else if (hit.transform.name == "LeaderboardButton")
                    {
						// ShowReplay 0 tells the leaderboard to reposition its menu and replay
						// buttons.
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 0);
						PreviewLabs.PlayerPrefs.Flush();
                        Application.LoadLevel("Leaderboard");
                    }
					else if (hit.transform.name == "PlayButton")
                    {
						// The loading screen is spawned first, and the scene load follows 0.2
						// seconds later in LaunchGamePlay.
						Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
						Invoke("LaunchGamePlay", 0.2f);
                    }
					else if (hit.transform.name == "SoundButton")
                    {
                        // Sound is toggled first, and then the setting is read back so the button
                        // and the music follow the stored value.
                        SoundManager.SetSoundEnabled(SoundManager.IsSoundEnabled() ? false : true);
                        if (SoundManager.IsSoundEnabled())
		                        m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.SELECTED);
		                       else
                                m_soundButton.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.NOT_SELECTED);
		
                        if (SoundManager.IsSoundEnabled())
                           audio.Play();
                        else
                           audio.Stop();
                    }
                    else if (hit.transform.name == "MoreFreeAppsButton")
                    {
                        Utilities.ShowMoreApps();
                    }
					else if (m_adsBarController != null)
                    {
						m_adsBarController.TappedOnButton(hit.transform.name);
                    }
                }
            }
        }
        

        // Every release, whether it hits or misses, resets all tagged buttons, so a press dragged
        // off its button triggers nothing.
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
		GameObject[] buttonObjects = GameObject.FindGameObjectsWithTag("Button");
        for (int i = 0; i < buttonObjects.Length; i++)
        {
            ButtonState buttonState = buttonObjects[i].GetComponent<ButtonState>();
            if (buttonState != null)
                buttonState.TouchUp();
        } 
	}
	
	/// <summary>
	/// Runs through Invoke after the loading screen has been spawned; the flag is flushed before
	/// the scene load.
	/// </summary>
	private void LaunchGamePlay()
	{
		PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1); // show help on play button from menu
		PreviewLabs.PlayerPrefs.Flush();
		Application.LoadLevel("GamePlay");
	}
	
	public void ActivateAdsBar()
	{
		m_adsBar.SetActive(true);
		// Remembers the bar's position at activation as the spot ShowAdsBar returns it to.
		m_adsBarPosition = m_adsBar.transform.position;
	}
	
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	/// <summary>
	/// Ends the session log when the app quits while this menu exists.
	/// </summary>
	public void OnApplicationQuit()
	{
        Utilities.EndSessionLog();
	}
	
	public void ShowAdsBar(bool bShow)
	{
		// Hiding moves the bar to x -100 while keeping its y and z; the bar stays active.
		if (bShow)
			m_adsBar.transform.position = m_adsBarPosition;
		else
			m_adsBar.transform.position = new Vector3(-100, m_adsBarPosition.y, m_adsBarPosition.z);
	}
}

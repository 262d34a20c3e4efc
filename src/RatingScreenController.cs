/*
 * Runs a pause-time dialog that offers rating, quitting or cancelling, and fills a row of
 * featured-app slots with apps taken from the TGCustomAds object found by tag. Start lays out the
 * buttons, copies the slots into m_AppGOsRandom and seeds one placeholder TGApp and image flag per
 * slot. CheckAndUpdateApps then fills as many slots as there are apps, or hides the whole app
 * area. Each frame Update handles Escape, then routes touch or mouse input through TouchDownAt and
 * TouchUpAt, which raycast against Button-tagged colliders. Every exit path except quitting
 * resumes the GameController, MenuController and LeaderboardController found by tag before
 * destroying this object.
 */
using UnityEngine;
using System.Collections;

public class RatingScreenController : MonoBehaviour 
{
	/// <summary>
	/// Featured-app slots; their GameObject names are matched against raycast hits in TouchUpAt,
	/// and their order sets the index into m_appInfos.
	/// </summary>
	public RatingScreenFeaturedApp[] m_AppGOs;
	public GameObject m_cancelButton;
	public GameObject m_quitButton;
	public GameObject m_reviewButton;
	public GameObject m_appUX;
	public GameObject m_dialogUX;
	
	/// <summary>
	/// Found by the TGCustomAds tag in Start; null when no such object exists, which makes
	/// CheckAndUpdateApps hide the app area.
	/// </summary>
	private TGCustomAds m_customAds;
	
	/// <summary>
	/// Set once Escape is handled, so later frames skip input and DestroyScreen is scheduled only
	/// once.
	/// </summary>
	private bool m_bDestoyed = false;

	/// <summary>
	/// When false, Start hides the review button and moves quit and cancel to one unit left and
	/// right of this object's x position.
	/// </summary>
	public bool m_bRatingEnabled = true;
	
	/// <summary>
	/// Filled in Start in the same order as m_AppGOs, so index i here and in m_appInfos refers to
	/// m_AppGOs[i].
	/// </summary>
	System.Collections.Generic.List<RatingScreenFeaturedApp> m_AppGOsRandom = new System.Collections.Generic.List<RatingScreenFeaturedApp>();
	
	/// <summary>
	/// One entry per slot: 1 when CheckAndUpdateApps gave the slot an icon texture, 0 otherwise.
	/// </summary>
	ArrayList m_allButtonImages = new ArrayList();
	/// <summary>
	/// One TGApp per slot; unfilled slots keep a blank TGApp whose m_applink is null, so tapping
	/// them opens nothing.
	/// </summary>
	ArrayList m_appInfos = new ArrayList();
	
	// Use this for initialization
	void Start () 
	{
		// Without the review option its button is hidden, and the other two buttons are placed
		// around this object's x position while keeping their own y and z.
		if (!m_bRatingEnabled)
		{
			m_reviewButton.SetActive(false);
			// set the quit to be the rating buttons spot
			m_quitButton.transform.position = new Vector3(transform.position.x - 1,
			                                              m_quitButton.transform.position.y,
			                                              m_quitButton.transform.position.z);
			// set the cancel to be the quit spot 
			m_cancelButton.transform.position = new Vector3(transform.position.x + 1,
			                                                m_cancelButton.transform.position.y,
			                                                m_cancelButton.transform.position.z);			
		}

        GameObject customAdsObject = GameObject.FindGameObjectWithTag("TGCustomAds");
        m_customAds = customAdsObject == null ? null : customAdsObject.GetComponent<TGCustomAds>();
		
		for (int i = 0; i < m_AppGOs.Length; ++i)
		{
			RatingScreenFeaturedApp elem = m_AppGOs[i];
			m_AppGOsRandom.Add(elem);
		}
		
		// Clears the text of every slot and grows m_allButtonImages and m_appInfos to one entry
		// per slot; CheckAndUpdateApps assigns into these lists by index, so the entries must
		// already exist.
		for (int i = 0; i < m_AppGOsRandom.Count; ++i)
		{
			RatingScreenFeaturedApp elem = m_AppGOsRandom[i];
			
			elem.m_appTitle.text = string.Empty;
			elem.m_appDescription.text = string.Empty;
			
			m_allButtonImages.Add(0);
			
			TGApp finalApp = new TGApp();
			
			m_appInfos.Add(finalApp);
		}
		
		// Runs after the placeholders exist, since filling a slot overwrites m_allButtonImages and
		// m_appInfos at its index.
		CheckAndUpdateApps();
	}
	
	void CheckAndUpdateApps()
	{
		// With no ads object, no apps with icons or no slots, the app area is hidden and the
		// dialog is moved 3.5 units up to take its place.
		if (m_customAds == null || m_customAds.m_appsWithIcon.Count == 0 || m_AppGOs.Length == 0)
		{
			m_appUX.SetActive(false);
			m_dialogUX.transform.position = new Vector3(m_dialogUX.transform.position.x, 
			                                            m_dialogUX.transform.position.y + 3.5f, 
			                                            m_dialogUX.transform.position.z);
		}
		else
		{
            // Copies the app list so that removing picked entries leaves
            // m_customAds.m_appsWithIcon unchanged.
            System.Collections.ArrayList tgRandomSpotsAppList = new System.Collections.ArrayList();
			
			for (int i = 0; i < m_customAds.m_appsWithIcon.Count; ++i)
			{
				tgRandomSpotsAppList.Add(m_customAds.m_appsWithIcon[i]);
			}
			
			ArrayList temp = new ArrayList();
			
			// Each pass moves one entry, at an index from TGUnityUtilities.RandomNumber between 0
			// and Count - 1, from the copy into temp until the copy is empty, so temp holds the
			// apps in an order chosen by RandomNumber.
			while (tgRandomSpotsAppList.Count > 0)
			{
				int rand = TGUnityUtilities.RandomNumber(0, tgRandomSpotsAppList.Count - 1);
				
				temp.Add(tgRandomSpotsAppList[rand]);
				
				tgRandomSpotsAppList.RemoveAt(rand);
			}
			
			// The number of slots to fill is the smaller count. For example, 5 apps and 3 slots
			// give size 3, so the first 3 apps of temp fill slots 0, 1 and 2, and the loop breaks
			// when iAppGO reaches 3.
			int size = m_customAds.m_appsWithIcon.Count > m_AppGOsRandom.Count ? m_AppGOsRandom.Count : m_customAds.m_appsWithIcon.Count;
			
			int iAppGO = -1;
			
			for (int i = 0; i < temp.Count; ++i)
			{
				TGApp app = (TGApp)temp[i];
				
				++iAppGO;
				
				if (iAppGO >= size)
				{
					break;
				}
				
				RatingScreenFeaturedApp go = m_AppGOsRandom[iAppGO];
				
				// A slot with an icon gets its own material copy before its texture is set; a slot
				// without one has its texture cleared and its flag set to 0.
				if (app.m_imageTexture2D != null)
				{
					Material newMaterial = new Material(go.m_image.renderer.material);
					go.m_image.renderer.material = newMaterial;
					go.m_image.renderer.material.mainTexture = app.m_imageTexture2D;
					
					m_allButtonImages[iAppGO] = 1;
				}
				else
				{
					go.m_image.renderer.material.mainTexture = null;
					m_allButtonImages[iAppGO] = 0;
				}
				
				string title = app.m_title;
				
				// Titles over 22 characters keep their first 20 plus "..", so a 30-character title
				// becomes 22 characters; descriptions below work the same way with 33 and 31.
				if (title.Length > 22)
				{
					title = title.Remove(20, title.Length - 20);
					title += "..";
				}
				
				string description = app.m_description;
				
				if (description.Length > 33)
				{
					description = description.Remove(31, description.Length - 31);
					description += "..";
				}
				
				go.m_appTitle.text = title;
				go.m_appDescription.text = description;
					
				// Stored at the slot index so TouchUpAt can open this app's link when the slot is
				// tapped.
				m_appInfos[iAppGO] = app;
			}
		}
	}
	
	/// <summary>
	/// Called through Invoke after Escape; resumes each of the three controllers that exist under
	/// their tags, then destroys this object 0.1 seconds later.
	/// </summary>
	void DestroyScreen()
	{
		// Make the game controller continue...
		GameObject gameControllerGO = GameObject.FindGameObjectWithTag("GameController");
		if (gameControllerGO)
		{
			gameControllerGO.GetComponent<GameController>().ContinueFromPausedState();
		}
		
		// Make the menu continue...
		GameObject menuGO = GameObject.FindGameObjectWithTag("MenuController");
		if (menuGO)
		{
			menuGO.GetComponent<MenuController>().ContinueFromPausedState();
		}	
		
		GameObject leaderboardGO = GameObject.FindGameObjectWithTag("LeaderboardController");
		if (leaderboardGO)
		{
			leaderboardGO.GetComponent<LeaderboardController>().ContinueFromPausedState();
		}
		
		Destroy(gameObject, 0.1f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// After Escape has been handled, no more input is processed while destruction is pending.
		if (m_bDestoyed)
		{
			return;
		}
		
		//Android/Mac Back response
		//------------------------
		if (Input.GetKeyDown(KeyCode.Escape) == true) 
		{
			// The flag is set before scheduling, so DestroyScreen is invoked once even if Escape
			// is pressed again before it runs.
			m_bDestoyed = true;
			Invoke("DestroyScreen", 0.1f);
			
			return;
		}
		
		HandleTouchActions();
	}

	/// <summary>
	/// On Android, iPhone and MetroPlayerARM only the first touch is read, and its Began, Ended and
	/// Canceled phases map to TouchDownAt, TouchUpAt and TouchCanceled; other platforms use the
	/// left mouse button, which has no cancel path.
	/// </summary>
	void HandleTouchActions()
	{
		//This was added to check for iPhone and Android native platforms
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ||
		   Application.platform == RuntimePlatform.MetroPlayerARM)
		{
			// touch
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
			// mouse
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
	
	void TouchDownAt(Vector3 position)
	{
		// Casts a ray from the main camera through the screen point, up to 1000 units, and calls
		// TouchDown on the ButtonState of a hit Button-tagged object; other hits are ignored.
		Ray ray = Camera.main.ScreenPointToRay(position); 
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1000) == true 
        && hit.transform.tag == "Button")
        {
			ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
			buttonState.TouchDown();
        }
	}
	
	void TouchUpAt(Vector3 position)
	{
		int i = 0;
		
		Ray ray = Camera.main.ScreenPointToRay(position); 
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000) == true 
        && hit.transform.tag == "Button")
        {
			// Acts only when the ray hits a Button-tagged object whose ButtonState reports
			// m_bPressed.
			ButtonState buttonState = hit.transform.GetComponent<ButtonState>(); 
            
			if (buttonState.m_bPressed == true)
			{
				// Featured slots are matched by GameObject name, and the matching index reads
				// m_appInfos, which lines up with m_AppGOs because both were built in the same
				// order.
				for (i = 0; i < m_AppGOs.Length; ++i)
				{
					if (m_AppGOs[i].gameObject.name == hit.transform.name)
					{
						TGApp finalApp = (TGApp)m_appInfos[i];
						
						if (finalApp.m_applink != null)
						{
							Utilities.OpenURL(finalApp.m_applink);
						}
						
						break;
					}
				}
				
				// The name checks run after the slot search. Cancel and review resume the three
				// controllers and destroy this object after 0.1 seconds, review also calling
				// Utilities.GotoRating, and quit ends the application.
				if (hit.transform.name == "CancelButton")
				{
					// Make the game controller continue...
					GameObject gameControllerGO = GameObject.FindGameObjectWithTag("GameController");
					if (gameControllerGO)
					{
						gameControllerGO.GetComponent<GameController>().ContinueFromPausedState();
					}
					
					// Make the menu continue...
					GameObject menuGO = GameObject.FindGameObjectWithTag("MenuController");
					if (menuGO)
					{
						menuGO.GetComponent<MenuController>().ContinueFromPausedState();
					}	
					
					GameObject leaderboardGO = GameObject.FindGameObjectWithTag("LeaderboardController");
					if (leaderboardGO)
					{
						leaderboardGO.GetComponent<LeaderboardController>().ContinueFromPausedState();
					}
					
					DestroyObject(gameObject, 0.1f);
					
					// Returning here skips the reset of all buttons below.
					return;
				}
				else if (hit.transform.name == "QuitButton")
				{
					Application.Quit();
					
					return;
				}
				else if (hit.transform.name == "ReviewButton")
				{
					// Make the game controller continue...
					GameObject gameControllerGO = GameObject.FindGameObjectWithTag("GameController");
					if (gameControllerGO)
					{
						gameControllerGO.GetComponent<GameController>().ContinueFromPausedState();
					}
					
					// Make the menu continue...
					GameObject menuGO = GameObject.FindGameObjectWithTag("MenuController");
					if (menuGO)
					{
						menuGO.GetComponent<MenuController>().ContinueFromPausedState();
					}	
					
					GameObject leaderboardGO = GameObject.FindGameObjectWithTag("LeaderboardController");
					if (leaderboardGO)
					{
						leaderboardGO.GetComponent<LeaderboardController>().ContinueFromPausedState();
					}
					
					DestroyObject(gameObject, 0.1f);
					Utilities.GotoRating();
					
					return;
				}
			}
        }
		
		
		// Touch up all buttons anyway... :)
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		// Reached after a slot tap, a miss or an unpressed button: every Button-tagged object with
		// a ButtonState is released so none stays pressed.
		for (i = 0; i < buttons.Length; ++i)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			if (buttonState != null)
			{
				buttonState.TouchUp();
			}
		}
	}
	
	/// <summary>
	/// Ignores the position and releases every Button-tagged object with a ButtonState, the same
	/// reset that TouchUpAt ends with.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		// Touch up all buttons anyway... :)
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; ++i)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			if (buttonState != null)
			{
				buttonState.TouchUp();
			}
		}
	}
}

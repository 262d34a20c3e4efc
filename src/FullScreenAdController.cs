/*
 * Runs a full-screen house ad. ShowAds(true) takes the next ready ad from the TGCustomAds object,
 * puts its image on the ad button and stores its app link. ShowAds(false), or a call with no ready
 * ad, moves the whole object off-screen to x = -100. While the ad shows, Update closes it on
 * Escape or turns touches and mouse clicks into button presses. A press and release on the close
 * button or on the image hides the ad and tells TGCustomAds it closed; the image also opens the
 * app link first.
 */
using UnityEngine;

public class FullScreenAdController : MonoBehaviour 
{
	public GameObject m_imageGO;

	public string m_imageRemoteLink;
	public string m_appRemoteLink;
	public bool m_bAdsDisplayed = false;
	public bool m_bAdsDisplaying = false;

	private TGCustomAds m_customAds = null;

	// Use this for initialization
	void Start () 
	{
		// The ad source may be absent, so every later notification checks for null.
		GameObject goTGCustomAds = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = goTGCustomAds == null?null:goTGCustomAds.GetComponent<TGCustomAds>();

		// Hiding moves the object off-screen instead of deactivating it, so Update keeps running
		// and just returns while no ad is displayed.
		gameObject.transform.position = new Vector3(-100f, gameObject.transform.position.y, gameObject.transform.position.z);
	}
	
	void Update () 
	{
		if(!m_bAdsDisplaying)
			return;

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ShowAds (false);

			if(m_customAds != null)
				m_customAds.OnCustomFullScreenAdClose();

			return;
		}

		HandleTouchActions();
	}
	
	private void HandleTouchActions()
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer ||  
		   	Application.platform == RuntimePlatform.Android ||  
		   	Application.platform == RuntimePlatform.WP8Player)
		{
			// On mobile platforms only the first touch is followed.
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
		else
		{
			if(Input.GetMouseButtonDown(0))
		    	TouchDownAt(Input.mousePosition);
		    
		    if(Input.GetMouseButtonUp(0))
		  		TouchUpAt(Input.mousePosition);
		}
	}

	private void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
	
		// Rays reach 1000 units, and any hit tagged "Button" is expected to carry a ButtonState.
		if (Physics.Raycast(ray, out hit, 1000f))
		{
			if (hit.transform.tag == "Button")
			{
			    ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
			    buttonState.TouchDown();
			}
		}
	}
	
	private void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1000f))
		{
			if (hit.transform.tag == "Button")
			{
			    ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
			    // Acting only when this button saw the touch-down means a press that started
			    // elsewhere and ended here does nothing.
			    if(buttonState.m_bPressed)
			    {
					ShowAds (false);

					if (hit.transform.name == "CloseButton")
					{
						if(m_customAds != null)
							m_customAds.OnCustomFullScreenAdClose();
					}
					else if (hit.transform.name == "FullScreenAdImageButton")
					{
						Utilities.OpenURL(m_appRemoteLink);

						if(m_customAds != null)
							m_customAds.OnCustomFullScreenAdClose();
					}
				}
			}
		}
		
		// Every tagged button is released after each touch-up, whether hit or not, so no button
		// stays in its pressed look.
		GameObject[] buttonsOnScreen = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0; i < buttonsOnScreen.Length; ++i)
		{
		    ButtonState buttonState = buttonsOnScreen[i].GetComponent<ButtonState>();
		    
		    if(buttonState != null)
    		    buttonState.TouchUp();
		}
	}

	private void TouchCanceled(Vector3 position)
	{
		GameObject[] buttonsOnScreen = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0; i < buttonsOnScreen.Length; ++i)
		{
		    ButtonState buttonState = buttonsOnScreen[i].GetComponent<ButtonState>();
		    
		    if(buttonState != null)
    		    buttonState.TouchUp();
		}
	}

	public void ShowAds(bool bShow)
	{
		m_bAdsDisplaying = bShow;

		if(bShow)
		{
			bool bFoundAds = false;

			GameObject tgCustomAdsGO = GameObject.FindGameObjectWithTag("TGCustomAds");
	        if(tgCustomAdsGO != null)
			{
				TGCustomAds tgCustomAds = tgCustomAdsGO.GetComponent<TGCustomAds>();

				// Both button textures are the ad image, so pressing it shows no separate pressed
				// look. Clearing the ready flag marks this ad as used, and a second ShowAds(true)
				// finds nothing until m_fullScreenAdsReady is true again.
				if(tgCustomAds.m_fullScreenAdsReady && tgCustomAds.m_appForFullScreenAd != null)
				{
					bFoundAds = true;
					m_bAdsDisplayed = true; 
					m_imageGO.renderer.material.mainTexture = tgCustomAds.m_appForFullScreenAd.m_fullScreenImageTexture2D;
					m_imageGO.GetComponent<ButtonState>().m_texture1 = tgCustomAds.m_appForFullScreenAd.m_fullScreenImageTexture2D;
					m_imageGO.GetComponent<ButtonState>().m_texture2 = tgCustomAds.m_appForFullScreenAd.m_fullScreenImageTexture2D;
					m_appRemoteLink = tgCustomAds.m_appForFullScreenAd.m_applink;
					tgCustomAds.m_fullScreenAdsReady = false;
					tgCustomAds.CacheNextFullScreenAds();
				}
			}

			// With no ready ad, this call acts like ShowAds(false), and m_bAdsDisplayed keeps any
			// earlier true value.
			if(!bFoundAds)
			{
				m_bAdsDisplaying = false;
				gameObject.transform.position = new Vector3(-100f, gameObject.transform.position.y, gameObject.transform.position.z);
			}		
		}
		else
		{
			gameObject.transform.position = new Vector3(-100f, gameObject.transform.position.y, gameObject.transform.position.z);
		}
	}
}

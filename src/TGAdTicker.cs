/*
 * Cycles the icons of the apps from the TGCustomAds object on this object's renderer, switching
 * every m_interval seconds. It opens the shown app's link when a click hits an object tagged
 * TGAdTicker. The renderer stays hidden until at least one app is available.
 */
using UnityEngine;

public class TGAdTicker : MonoBehaviour 
{
	/// <summary>
	/// Starts at 0, so the first Update already drops below zero and shows the first app.
	/// </summary>
	private float m_timeToChange = 0.0f;
	public float m_interval = 2.0f;
	
	/// <summary>
	/// Starts at -1 so the first increment selects index 0; past the last app it wraps to 0, so
	/// with 3 apps the order is 0, 1, 2, 0.
	/// </summary>
	private int m_index = -1;
	
	private TGApp m_currentApp = null;
	
	private TGCustomAds m_customAds;
	
	private bool m_bUpdated = false;

	// Use this for initialization
	void Start () 
	{
        GameObject customAdsObject = GameObject.FindGameObjectWithTag("TGCustomAds");
        m_customAds = customAdsObject == null ? null : customAdsObject.GetComponent<TGCustomAds>();

		renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_timeToChange -= Time.deltaTime;
		
		if (m_timeToChange < 0)
		{
			m_timeToChange = m_interval;
			
			if (m_customAds != null && m_customAds.m_appsWithIcon.Count > 0)
			{
				renderer.enabled = true;
				
				m_bUpdated = true;
				
				++m_index;
				
				if (m_index > m_customAds.m_appsWithIcon.Count - 1)
				{
					m_index = 0;
				}
				
				m_currentApp = m_customAds.m_appsWithIcon[m_index];
				
				renderer.material.mainTexture = m_currentApp.m_imageTexture2D;
			}
		}
		
		// Clicks are ignored until an app has been shown at least once.
		if (!m_bUpdated)
		{
			return;
		}
		// touch up...
		if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1000) == true 
            && hit.transform.tag == "TGAdTicker" 
            && m_currentApp != null 
            && m_currentApp.m_applink != null)
            {
				Utilities.OpenURL(m_currentApp.m_applink);
			}
		}			
	}
}

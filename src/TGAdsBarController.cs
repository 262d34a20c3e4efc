/*
 * Fills a bar of icon buttons with apps from the TGCustomAds object found by tag, and opens an
 * app's link when its button name is passed to TappedOnButton. Start hides every button, blanks
 * its title and seeds one placeholder TGApp and image flag per button. It then lets UpdateAds
 * activate and fill buttons in list order, or calls SetIconsVisible(false) to keep them hidden.
 * SetIconsVisible hides all buttons and refills them when shown, and Start sets m_bVisible true
 * either way.
 */
using UnityEngine;
using System.Collections;

public class TGAdsBarController : MonoBehaviour 
{
	public GameObject[] m_buttons;
	/// <summary>
	/// Indexed alongside m_buttons, so it needs at least as many entries as there are buttons.
	/// </summary>
	public TextMesh[] m_titles;
	
	public bool m_bVisible = true;
	
	ArrayList m_allButtonImages = new ArrayList();
	/// <summary>
	/// One TGApp per button; buttons that UpdateAds did not fill keep a blank TGApp whose m_applink
	/// is null.
	/// </summary>
	ArrayList m_appInfos = new ArrayList();
	
	private TGCustomAds m_customAds;

	// Use this for initialization
	void Start () 
	{
        GameObject customAdsObject = GameObject.FindGameObjectWithTag("TGCustomAds");
        m_customAds = customAdsObject == null ? null : customAdsObject.GetComponent<TGCustomAds>();

		for (int i = 0; i < m_buttons.Length; ++i)
		{
			m_buttons[i].SetActive(false);
			
			m_titles[i].text = string.Empty;
			
			m_allButtonImages.Add(0);
			
			TGApp finalApp = new TGApp();
			
			m_appInfos.Add(finalApp);
		}
		
		if (m_customAds != null && m_customAds.m_appsWithIcon.Count > 0)
		{
			UpdateAds();
		}
		else
		{
			SetIconsVisible(false);
		}
		
		m_bVisible = true;
	}
	
	public void SetIconsVisible(bool bVisible)
	{
		m_bVisible = bVisible;
		
		for (int i = 0; i < m_buttons.Length; ++i)
		{
			m_buttons[i].SetActive(false);
		}
		
		// UpdateAds shows only the buttons it fills.
		if (m_bVisible)
		{
			UpdateAds();
		}
	}
	
	public void UpdateAds()
	{
		if (m_customAds == null)
		{
			return;
		}
		
		System.Collections.Generic.List<TGApp> apps = m_customAds.m_appsWithIcon;
		
		if (apps.Count > 0)
		{
			try
			{
				int iButton = -1;
				
				// Fills the smaller count of buttons; for example, 4 apps and 6 buttons activate
				// buttons 0 to 3 and leave 4 and 5 hidden.
				int size = apps.Count > m_buttons.Length ? m_buttons.Length : apps.Count;
				
				for (int i = 0; i < apps.Count; ++i)
				{
					TGApp app = apps[i];
					
					++iButton;
					
					if (iButton >= size)
					{
						break;
					}
					
					GameObject go = m_buttons[iButton];
					
					go.SetActive(true);
					
					if (app.m_imageTexture2D != null)
					{
						Material newMaterial = new Material(go.renderer.material);
						go.renderer.material = newMaterial;
						go.renderer.material.mainTexture = app.m_imageTexture2D;
						
						// Both ButtonState textures are given the icon, or both are cleared below
						// when the app has none.
						go.GetComponent<ButtonState>().m_texture1 = app.m_imageTexture2D;
						go.GetComponent<ButtonState>().m_texture2 = app.m_imageTexture2D;
						
						m_allButtonImages[iButton] = 1;
					}
					else
					{
						go.renderer.material.mainTexture = null;
						
						go.GetComponent<ButtonState>().m_texture1 = null;
						go.GetComponent<ButtonState>().m_texture2 = null;
						
						m_allButtonImages[iButton] = 0;
					}
					
					string title = app.m_title;
					
					// Titles over 13 characters keep their first 11 plus "..", so a 20-character
					// title shows as 13 characters.
					if (title.Length > 13)
					{
						title = title.Remove(11, title.Length - 11);
						title += "..";
					}
					
					m_titles[iButton].text = title;
					
					m_appInfos[iButton] = app;
				}
			}
			catch (System.Exception e)
			{
				// A failure is only logged, and the buttons filled before it stay as they are.
				Debug.Log("Exception Catch in TGAdsBarController::UpdateAds: " + e.Message);
			}
		}
	}
	
	/// <summary>
	/// Maps the names AppImage1 to AppImage9 to indices 0 to 8 in m_appInfos; any other name does
	/// nothing, as does a slot whose app has no link.
	/// </summary>
	public void TappedOnButton(string hitName)
	{
		int i = -1;
		
		if (hitName == "AppImage1")
		{
			i = 0;
		}
		else if (hitName == "AppImage2")
		{
			i = 1;
		}
		else if (hitName == "AppImage3")
		{
			i = 2;
		}
		else if (hitName == "AppImage4")
		{
			i = 3;
		}
		else if (hitName == "AppImage5")
		{
			i = 4;
		}
		else if (hitName == "AppImage6")
		{
			i = 5;
		}
		else if (hitName == "AppImage7")
		{
			i = 6;
		}
		else if (hitName == "AppImage8")
		{
			i = 7;
		}
		else if (hitName == "AppImage9")
		{
			i = 8;
		}
		
		if (i >= 0)
		{
			TGApp finalApp = (TGApp)m_appInfos[i];
			
			if (finalApp.m_applink != null)
			{
				Utilities.OpenURL(finalApp.m_applink);
			}
		}
	}
}

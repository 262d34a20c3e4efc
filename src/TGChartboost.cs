/*
 * Wraps the Chartboost SDK interstitial for the default location and reports its load and close
 * events to the TGCustomAds component on the same GameObject. Initialize must run first: until
 * then IsAdsReady returns false and ShowInterstitial does nothing. After each close another
 * interstitial is cached.
 */
using UnityEngine;

public class TGChartboost : MonoBehaviour 
{
	private bool m_bInitialized = false;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void Initialize () 
	{
		// Each call adds these handlers again, so calling Initialize twice makes every event reach
		// TGCustomAds twice.
		ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
		m_bInitialized = true;
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
	}
	
	//Call boolean return to check when to display an interstitial
	public bool IsAdsReady()
	{
		return m_bInitialized ? ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default) : false;
	}
	
	//Call ChartBoost interstitial method
	public void ShowInterstitial()
	{
		if (m_bInitialized && ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
		{
			ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
		}
	}
	
	private void didCloseInterstitial(ChartboostSDK.CBLocation location)
	{
		Debug.Log("TGChartboost::didCloseInterstitialEvent: " + location);
		
		GetComponent<TGCustomAds>().OnInterstitialClosed();
		
		// Re-caching right after a close lets IsAdsReady turn true again once the next
		// interstitial loads.
		ChartboostSDK.Chartboost.cacheInterstitial(location);
	}
	
	private void didCacheInterstitial(ChartboostSDK.CBLocation location)
	{
		Debug.Log("TGChartboost::didCacheInterstitialEvent: " + location);
		
		GetComponent<TGCustomAds>().OnInterstitialLoaded();
	}
}
/// <summary>
/// Data for one advertised app. The ticker, ad bar and rating screen show its icon texture, and a
/// tap opens m_applink, with null meaning there is no link.
/// </summary>
public class TGApp 
{
	public string m_pid;
	public string m_title;
	public string m_description;
	public string m_imageLink;
	public string m_applink;
	public string m_packagename;
	public Texture2D m_imageTexture2D = null;
	public string m_FullScreenAdImageLink;
	public Texture2D m_fullScreenImageTexture2D = null;
	
	public int m_pidNumber = -1;
}

/*
 * Wraps the Android Vungle plugin: Initialize registers the app id with TGCustomAds as the
 * callback object, and ShowAds plays an ad; on other platforms neither call does anything.
 * Availability comes from plugin callbacks that TGCustomAds forwards here.
 */
using UnityEngine;
using System.Security.Cryptography;

public class TGVungleAds : MonoBehaviour 
{
	private AndroidJavaClass m_unityPlayer;
	private AndroidJavaObject m_activity;
	private AndroidJavaClass m_plugin;

	/// <summary>
	/// Set true only by the cache-available callback, and cleared when an ad is shown or reported
	/// unavailable.
	/// </summary>
	private bool m_bAdsAvailable = false;

	
	private static string m_appId = "YOUR_VUNGLE_APP_ID";
	public void Initialize()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{

		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			m_unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			m_activity = m_unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			m_plugin = new AndroidJavaClass("tharlegames.googleservices.VungleAds");
			m_plugin.CallStatic("VungleAdsInitialize", m_activity, m_appId, "TGCustomAds");
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
		}
	}

	public bool IsAdsReady()
	{
		return m_bAdsAvailable;
	}

	public void ShowAds()
	{
		Debug.Log("TGVungleAds::ShowAds() Called");

		m_bAdsAvailable = false;

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// Depends on Initialize having run on Android, because m_plugin is assigned only
			// there.
			m_plugin.CallStatic("VungleAdsPlayAd");
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
		}
	}

	public void OnVungleAdStarted(string msg)
	{
		Debug.Log("OnVungleAdStarted");
	}
	
	public void OnVungleAdEnded(string msg)
	{
		Debug.Log("OnVungleAdEnded");
	}
	
	public void OnVungleAdCacheAvailable(string msg)
	{
		Debug.Log("OnVungleAdCacheAvailable");
		m_bAdsAvailable = true;
		TGCustomAds customAds = GetComponent("TGCustomAds") as TGCustomAds;
		// Needs TGCustomAds on the same GameObject, which passes the news on to its delegate.
		customAds.OnInterstitialLoaded();
	}
	
	public void OnVungleAdNotAvailable(string msg)
	{
		Debug.Log("OnVungleAdNotAvailable");
		m_bAdsAvailable = false;
	}

}

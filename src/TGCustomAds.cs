/*
 * Fetches a remote JSON ad configuration once per game session, picks the banner and full-screen
 * ad providers from it, and builds a list of promoted apps sorted by PID. Start keeps one
 * persistent instance and launches DownloadAdsData. That coroutine applies the settings,
 * initializes any chosen ad network, starts caching one full-screen image and then downloads up to
 * seven icons. ShowInterstitial counts calls against the interval the server supplies and routes
 * to the chosen provider, falling back to the custom ad. Results reach a delegate GameObject
 * through SendMessage, and with a delegate set each path either starts an ad or sends the closed
 * message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using System.Security.Cryptography;

// Load JSON file
// Download image from web

public enum BannerAdsType
{
	kBannerAdsNone = 0,
	kBannerAdsCustom = 1,
	kBannerAdsAdmob = 2,
}

public enum FullScreenAdsType
{
	kFullScreenAdsNone = 0,
	kFullScreenAdsCustom = 1,
	kFullScreenAdsAdmob = 2,
	kFullScreenAdsChartboost = 3,
	kFullScreenAdsVungle = 4,
};

public class TGCustomAds : MonoBehaviour 
{
	/// <summary>
	/// Seconds to wait for the configuration request. Elapsed time is summed from Time.deltaTime,
	/// so it follows scaled game time, and a time scale of zero stops the count.
	/// </summary>
	private const float kTimeOut = 10.0f;
	private const float kImageTimeOut = 3.0f;
	/// <summary>
	/// Caps the icons that downloaded successfully, not the number of apps tried.
	/// </summary>
	private const int kMaximumAds = 7;

	/// <summary>
	/// Static so the count survives scene changes. After the download it is set equal to the
	/// interval, so the first ShowInterstitial call shows an ad.
	/// </summary>
	private static int m_fullScreenAdsShowCount = 0;
	public bool m_tinyAdsReady = false;
	private string m_currentAppPackageName;
	private static int m_fullScreenAdsShowInterval = 1;

	public List<TGApp> m_allApps = new List<TGApp>();
	public List<TGApp> m_appsWithIcon = new List<TGApp>();

	// Full Screen Ads
	public List<TGApp> m_appsWithFullScreenAdsLink = new List<TGApp>();
	/// <summary>
	/// Set while a full-screen image download runs, so a second call cannot start another download
	/// at the same time.
	/// </summary>
	private bool m_cachingFullScreenAd = false;
	public bool m_fullScreenAdsReady = false;
	public TGApp m_appForFullScreenAd = null;

	/// <summary>
	/// Static flag that marks the first instance; any later copy destroys itself in Start.
	/// </summary>
	private static bool bCreated = false;
	public bool m_adsStatus = true;
	public bool m_customAdsStatus = true;
	public BannerAdsType m_bannerAdsType;
	public FullScreenAdsType m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsCustom;
	public FullScreenAdController m_fullScreenAdsController = null;
	private GameObject m_callbackDelegate = null;


	// Use this for initialization
	void Start () {

		if(bCreated == false)
		{
			bCreated = true;
			// TGVungleAds passes this exact name to the Android plugin as its callback target, so
			// renaming the object cuts off the Vungle callbacks handled below.
			gameObject.name = "TGCustomAds";
			DontDestroyOnLoad(gameObject);

			m_currentAppPackageName = Utilities.GetPackageName();

			StartCoroutine(DownloadAdsData());

			Utilities.StartSessionLog();

		}
		else
		{
			Destroy(gameObject);
		}

	}

	public string m_getListUrl = "http://ads.example/android/index.php?method=getListForAndroidRenvariaGoogleV4&appid=com.example.runner";

	public IEnumerator DownloadAdsData()
	{

		// Once icons have loaded, calling again does nothing. Otherwise the lists are cleared so
		// that a retry rebuilds them from scratch.
		if(m_tinyAdsReady == false && m_getListUrl != null)
		{
			m_allApps.Clear();
			m_appsWithIcon.Clear();
			m_appsWithFullScreenAdsLink.Clear();


			WWW www = new WWW(m_getListUrl);

			float elapsedTime = 0.0f;
			while (www.isDone == false)
			{
				elapsedTime += Time.deltaTime;
				
				if (elapsedTime >= kTimeOut)
				{
					break;
				}
				yield return null;
			}
			
			/// Read response
			if (www.isDone == false || string.IsNullOrEmpty(www.error) == false)
			{
				// A timed-out or failed request turns off both banner and full-screen ads.
				Debug.LogError(string.Format("Fail Whale!\n{0}", www.error));

				m_bannerAdsType = BannerAdsType.kBannerAdsNone;
				m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsNone;

				yield break;
			}
			else
			{
				string response = www.text; 		

				if(response.Length > 0)
				{
					Debug.Log(elapsedTime + " : " + response + " Length: " + response.Length);

					var search = Json.Deserialize(response) as IDictionary;
					if(search == null)
					{
						yield break;
					}
					IList info = search["AdsInfo"] as IList;

					if(info != null && info.Count > 0)
					{
						// Only the first AdsInfo entry is read. A Status of 1 enables ads, any
						// other number disables them, and an empty Status stops the coroutine
						// before any setting is applied.
						IDictionary appInfo = info[0] as IDictionary;
						Debug.Log("Status: " + (string)appInfo["Status"]);

						string status = (string)appInfo["Status"];

						if(status.Length == 0)
						{
							yield break;
						}

						m_adsStatus = Convert.ToInt32(status) == 1;
						string customStatus = (string)appInfo["CustomAds"];
						Debug.Log("CustomAdsStatus: " + customStatus);
						m_customAdsStatus = Convert.ToInt32(customStatus) == 1;

						Debug.Log("FSAdsType: " + (string)appInfo["FSAdsType"]);

						int type = Convert.ToInt32((string)appInfo["FSAdsType"]);

						// Codes 3 and 4 need the matching component on this GameObject; if it is
						// missing they fall back to the custom ad. Unknown codes mean no
						// full-screen ads.
						switch(type)
						{
						case 0:
						{
							m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsNone;
						}
							break;
						case 1:
						{
							m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsCustom;
						}
							break;
						case 2:
						{
							m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsAdmob;
						}
							break;
						case 3 :
						{
							TGChartboost chartboostAds = GetComponent("TGChartboost") as TGChartboost;

							if(chartboostAds != null)
							{
								m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsChartboost;
							}
							else
							{
								m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsCustom;
							}
						}
							break;
						case 4 :
						{
							TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;
						
							if(vungleAds != null)
							{
								m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsVungle;
							}
							else
							{
								m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsCustom;
							}
						}
							break;
						default:
						{
							m_fullScreenAdsType = FullScreenAdsType.kFullScreenAdsNone;
						}
							break;
						}

						Debug.Log("FSAdsInterval: " + (string)appInfo["FSAdsInterval"]);

						m_fullScreenAdsShowInterval = Convert.ToInt32((string)appInfo["FSAdsInterval"]);
						// Example with an interval of 3: the first call raises the count to 4 and
						// shows an ad. The next two calls raise it to 1 and 2 and move on, and the
						// third raises it to 3 and shows again.
						m_fullScreenAdsShowCount = m_fullScreenAdsShowInterval;

						Debug.Log("BannerAdsType: " + (string)appInfo["BannerAdsType"]);

						int bannertype = Convert.ToInt32((string)appInfo["BannerAdsType"]);

						switch(bannertype)
						{
						case 0:
						{
							m_bannerAdsType = BannerAdsType.kBannerAdsNone;
						}
							break;
						case 1:
						{
							m_bannerAdsType = BannerAdsType.kBannerAdsCustom;
						}
							break;
						case 2:
						{
							m_bannerAdsType = BannerAdsType.kBannerAdsAdmob;
						}
							break;
						default:
						{
							m_bannerAdsType = BannerAdsType.kBannerAdsNone;
						}
							break;
						}
					}

					// Network initialization happens before the Status check, so it runs even when
					// m_adsStatus is false.
					if(m_bannerAdsType == BannerAdsType.kBannerAdsAdmob || 
						m_fullScreenAdsType == FullScreenAdsType.kFullScreenAdsAdmob)
					{
						AdsPlugin.Instance.Initialize(m_bannerAdsType == BannerAdsType.kBannerAdsAdmob, 
						                              m_fullScreenAdsType == FullScreenAdsType.kFullScreenAdsAdmob);
					}

					if(m_fullScreenAdsType == FullScreenAdsType.kFullScreenAdsVungle)
					{
						TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;
						// The type is Vungle only if case 4 found this component, so the lookup
						// succeeds here; the same holds for Chartboost below.
						vungleAds.Initialize();
					}

					if(m_fullScreenAdsType == FullScreenAdsType.kFullScreenAdsChartboost)
					{
						TGChartboost chartboostAds = GetComponent("TGChartboost") as TGChartboost;
						chartboostAds.Initialize();
					}

					if(m_adsStatus == false)
					{
						yield break;
					}

					// Apps are built only when custom ads are enabled. The entry for the running
					// app's own package, and any package for which Utilities.IsAppInstalled
					// returns true, are skipped.
					IList allApps = search["Data"] as IList;

					if(allApps != null && m_customAdsStatus == true)
					{

						List<TGApp> allAppsUnSorted = new List<TGApp>();

						for(int i = 0; i < allApps.Count; i++)
						{
							IDictionary appInfo = allApps[i] as IDictionary;

							if(appInfo != null)
							{
								TGApp app = new TGApp();

								app.m_packagename = (string)appInfo["Package_Name"];

								if(m_currentAppPackageName == app.m_packagename)
								{
									continue;
								}

								if(Utilities.IsAppInstalled(app.m_packagename))
								{
									continue;
								}

								app.m_pid = (string)appInfo["PID"];
								app.m_pidNumber = Convert.ToInt32(app.m_pid);

								app.m_applink = (string)appInfo["ApplicationLink"];

								app.m_FullScreenAdImageLink = (string)appInfo["FullScreenAdImageLink"];

								app.m_title = (string)appInfo["Title"];
								app.m_description = (string)appInfo["Message"];
								app.m_imageLink = (string)appInfo["ImageUrl"];

								allAppsUnSorted.Add(app);

							}
						}

						// Insertion sort by PID, ascending. Equal PIDs keep their server order
						// because insertion needs a strictly smaller value. Example: PIDs 5, 2, 5,
						// 1 give [5], then [2,5], then [2,5,5], then [1,2,5,5].
						if(allAppsUnSorted.Count > 0)
						{
							// first member
							m_allApps.Add(allAppsUnSorted[0]);

							// second member onwards
							for(int i = 1; i < allAppsUnSorted.Count; ++i)
							{
								TGApp app = allAppsUnSorted[i];

								bool bInserted = false;

								for(int j = 0; j < m_allApps.Count; ++j)
								{
									TGApp storedApp = m_allApps[j];

									if(app.m_pidNumber < storedApp.m_pidNumber)
									{
										bInserted = true;

										m_allApps.Insert(j, app);

										break;
									}
								}

								// if app not inserted
								if(bInserted == false)
								{
									m_allApps.Add(app);
								}
							}
						}

						// Get apps with Full Screen Images
						for(int i = 0; i < m_allApps.Count; ++i)
						{
							TGApp app = m_allApps[i];
							// A link of 10 characters or fewer counts as no full-screen image.
							if(app.m_FullScreenAdImageLink != null && app.m_FullScreenAdImageLink.Length > 10)
							{
								m_appsWithFullScreenAdsLink.Add(app);

							}
						}

						// Starts a separate coroutine that runs alongside the icon downloads
						// below, using the list just built.
						CacheNextFullScreenAds();

						for(int i = 0; i < m_allApps.Count; ++i)
						{
							// Failed downloads do not count toward the cap, so every app may be
							// tried, each for up to three seconds.
							if(m_appsWithIcon.Count >= kMaximumAds)
							{
								break;
							}

							TGApp app = m_allApps[i];

							WWW imageWWW = new WWW(app.m_imageLink);
							
							elapsedTime = 0.0f;

							while (imageWWW.isDone == false)
							{
								elapsedTime += Time.deltaTime;
								
								if (elapsedTime >= kImageTimeOut)
								{
									break;
								}
								
								yield return null;
							}
							
							if (imageWWW.isDone == false || string.IsNullOrEmpty(imageWWW.error) == false)
							{
							}
							else
							{
								app.m_imageTexture2D = imageWWW.texture;
								m_appsWithIcon.Add(app);
							}
						}
					}

					// Small ads count as ready only when at least one icon loaded. The bar tagged
					// TGAdsBar is refreshed only if it is visible at that moment.
					if(m_appsWithIcon.Count > 0)
					{
						m_tinyAdsReady = true;

						GameObject adsBarController = GameObject.FindGameObjectWithTag("TGAdsBar");

						if(adsBarController)
						{
							TGAdsBarController adsBarControllerScript = adsBarController.GetComponent<TGAdsBarController>();

							if(adsBarControllerScript.m_bVisible == true)
							{
								adsBarControllerScript.UpdateAds();
							}
						}
					}
				}
			}
		}
	}

	public void CacheNextFullScreenAds()
	{
		StartCoroutine(CacheNextFullScreenAdsInCoroutine());
	}

	private IEnumerator CacheNextFullScreenAdsInCoroutine()
	{
		// Returns at once if there is nothing to cache, a download is already running, or an image
		// is already ready. Nothing is fetched again until m_fullScreenAdsReady is cleared.
		if(m_appsWithFullScreenAdsLink.Count == 0 || m_cachingFullScreenAd == true || m_fullScreenAdsReady == true)
		{
			yield break;
		}

		m_cachingFullScreenAd = true;
		m_fullScreenAdsReady = false;

		// Rotates through the apps using the index saved last time. The default of -1 gives 0, and
		// with three apps a saved 2 wraps to 0.
		int adIndex = PreviewLabs.PlayerPrefs.GetInt("FullScreenAdIndex", -1);
		adIndex++;

		if(adIndex > m_appsWithFullScreenAdsLink.Count - 1)
		{
			adIndex = 0;
		}

		m_appForFullScreenAd = m_appsWithFullScreenAdsLink[adIndex];

		WWW imageWWW = new WWW(m_appForFullScreenAd.m_FullScreenAdImageLink);
				
		float elapsedTime = 0.0f;

		while (imageWWW.isDone == false)
		{
			elapsedTime += Time.deltaTime;
			
			if (elapsedTime >= kImageTimeOut)
			{
				break;
			}
			
			yield return null;
		}
		
		if (imageWWW.isDone == true && string.IsNullOrEmpty(imageWWW.error))
		{
			m_appForFullScreenAd.m_fullScreenImageTexture2D = imageWWW.texture;
			m_fullScreenAdsReady = true;

			Debug.Log("Custom Full Screen Ads Ready");
		}

		{
			// The index is saved even when the download failed, so the next attempt moves on to
			// the following app.
			PreviewLabs.PlayerPrefs.SetInt("FullScreenAdIndex", adIndex);	
			PreviewLabs.PlayerPrefs.Flush();
		}

		m_cachingFullScreenAd = false;

		// No availability message is sent when the type is Admob or Chartboost.
		if(m_fullScreenAdsReady == true && m_callbackDelegate != null && 
		   m_fullScreenAdsType != FullScreenAdsType.kFullScreenAdsAdmob &&
		   m_fullScreenAdsType != FullScreenAdsType.kFullScreenAdsChartboost)
		{
			m_callbackDelegate.SendMessage("OnCustomFullScreenAdsAvailableFromTGCustomAds");
		}
			
	}

	public void ShowInterstitial()
	{

		// Every call advances the counter. An interval of 0 or 1 shows an ad on every call.
		m_fullScreenAdsShowCount++;

		if(m_fullScreenAdsShowCount >= m_fullScreenAdsShowInterval)
		{
			m_fullScreenAdsShowCount = 0;
			switch(m_fullScreenAdsType)
			{
			case FullScreenAdsType.kFullScreenAdsNone:
			{
				MoveToNextScreen();
			}
				break;
			case FullScreenAdsType.kFullScreenAdsCustom:
			{
				ShowCustomFullScreenAd();
			}	
				break;
			case FullScreenAdsType.kFullScreenAdsAdmob:
			{
				// If Admob cannot show, the screen is reported closed at once; otherwise the close
				// arrives later through OnAdmobInterstitialClosed.
				if(!AdsPlugin.Instance.ShowInterstitial())
				{
					MoveToNextScreen();
				}
			}
				break;
			case FullScreenAdsType.kFullScreenAdsChartboost:
			{
				TGChartboost chartboostAds = GetComponent("TGChartboost") as TGChartboost;

				if(chartboostAds != null && chartboostAds.IsAdsReady() == true)
				{
					chartboostAds.ShowInterstitial();
				}
				else
				{
					ShowCustomFullScreenAd();
				}
			}
				break;
			case FullScreenAdsType.kFullScreenAdsVungle:
			{
				TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;

				if(vungleAds != null && vungleAds.IsAdsReady() == true)
				{
					// Vungle reports the screen closed right after starting the ad instead of
					// waiting for its end callback.
					vungleAds.ShowAds();
					MoveToNextScreen();
				}
				else
				{
					ShowCustomFullScreenAd();
				}
			}
				break;
			}
		}
		else
		{
			MoveToNextScreen();
		}
	}

	public void SetDelegate(GameObject callbackDelegate)
	{
		Debug.Log("TGCustomAds: SetDelegate : " + (callbackDelegate != null));
		m_callbackDelegate = callbackDelegate;
	}

	public void ResetDelegate()
	{
		m_callbackDelegate = null;
	}

	private void MoveToNextScreen()
	{
		if(m_callbackDelegate == null)
		{
			return;
		}

		m_callbackDelegate.SendMessage("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}

	private void ShowCustomFullScreenAd()
	{
		// With no delegate nothing happens, not even the closed message.
		if(m_callbackDelegate == null)
		{
			return;
		}

		// Check if full screen ad is loaded
		if(m_fullScreenAdsReady == true && m_fullScreenAdsController.m_bAdsDisplaying == false)
		{
			// if loaded then show
			m_fullScreenAdsController.gameObject.transform.position = new Vector3(Camera.main.transform.position.x, 
			                                                      			      m_fullScreenAdsController.transform.position.y, 
			                                                      			      m_fullScreenAdsController.transform.position.z);
			m_fullScreenAdsController.ShowAds(true);
			m_callbackDelegate.SendMessage("OnCustomCustomFullScreenAdsStartedFromTGCustomAds");
		}
		else
		{
			// else start next scene
			MoveToNextScreen();
		}
	}

	public int GetFullScreenIntervalCount()
	{
		return m_fullScreenAdsShowInterval;
	}

	/// <summary>
	/// Reached when the custom ad closes, and sends the same closed message as MoveToNextScreen.
	/// </summary>
	public void OnCustomFullScreenAdClose( )
	{
		if(m_callbackDelegate == null)
		{
			return;
		}
		m_callbackDelegate.SendMessage("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}

	public void OnAdLoaded()
	{
	}
	
	public void OnInterstitialLoaded()
	{
		if(m_callbackDelegate != null)
		{
			m_callbackDelegate.SendMessage("OnCustomFullScreenAdsAvailableFromTGCustomAds");
		}
	}
	
	public void OnInterstitialClosed()
	{
		MoveToNextScreen();

	}

	/// <summary>
	/// Admob's loaded and closed callbacks send the same delegate messages as the generic
	/// interstitial handlers above.
	/// </summary>
	public void OnAdmobInterstitialLoaded(string msg)
	{
		if(m_callbackDelegate != null)
		{
			m_callbackDelegate.SendMessage("OnCustomFullScreenAdsAvailableFromTGCustomAds");
		}
	}
	
	public void OnAdmobInterstitialClosed(string msg)
	{
		Debug.Log("TGCustomAds::OnAdmobInterstitialClosed: " + (m_callbackDelegate != null));
		
		MoveToNextScreen();
	}

	/// <summary>
	/// The Vungle plugin sends to the object named TGCustomAds. These handlers forward to the
	/// TGVungleAds component, which must be on the same GameObject.
	/// </summary>
	public void OnVungleAdStarted(string msg)
	{
		Debug.Log("TGCustomAds::OnVungleAdStarted");

		TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;
		vungleAds.OnVungleAdStarted(msg);
	}

	public void OnVungleAdEnded(string msg)
	{
		Debug.Log("TGCustomAds::OnVungleAdEnded");

		TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;
		vungleAds.OnVungleAdEnded(msg);
	}

	public void OnVungleAdCacheAvailable(string msg)
	{
		Debug.Log("TGCustomAds::OnVungleAdCacheAvailable");
		
		TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;
		vungleAds.OnVungleAdCacheAvailable(msg);
	}

	public void OnVungleAdNotAvailable(string msg)
	{
		Debug.Log("TGCustomAds::OnVungleAdNotAvailable");
		
		TGVungleAds vungleAds = GetComponent("TGVungleAds") as TGVungleAds;
		vungleAds.OnVungleAdNotAvailable(msg);
	}
}

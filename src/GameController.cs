/*
 * Runs an endless-road scene. Start pauses everything and launches a coroutine that preloads
 * resources and warms shaders, then calls InitializeScene, which deactivates the preplaced roads,
 * hurdles and powers into per-type pools and unpauses. While m_bPause is false, Update tops up the
 * main road list from the pools, placing each piece at an exit of the previous one and decorating
 * it with coins, a power, hurdles and lamp posts. It then returns the oldest road to its pool once
 * none of its renderers is visible. A T piece grows one left and one right branch road, held apart
 * until TShapeTurnAreaArrivedTurning keeps one side. The environment type cycles after a tile
 * count.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Update advances these in declared order and wraps from the fourth back to the first; the current
/// value chooses which per-environment road, hurdle and sequence arrays are read.
/// </summary>
public enum EnvType {
	kEnvType1,
	kEnvType2,
	kEnvType3,
	kEnvType4,
};

/// <summary>
/// Pooled objects move between the *NotInGame lists (inactive) and the m_roads, m_hurles and
/// m_powers lists (active). Every move toggles SetActive to keep the two sides consistent.
/// </summary>
public class GameController : MonoBehaviour, LevelInfo {
	
	public AudioClip m_buttonAudioClip;
	public GameObject m_ratingScreenPrefab;
	public GameObject m_ratingScreenWithoutAdsPrefab;
	public GameObject m_pauseScreenPrefab;
	
	// Roads
	public GameObject[] m_roadsLoaded1;
	/// <summary>
	/// InitializeScene and LoadAllResources dereference every slot here without a null check, so
	/// each entry must be a road carrying a RoadInfo; only m_roadsLoaded1 tolerates empty slots.
	/// </summary>
	public GameObject[] m_roadsLoaded2;
	/// <summary>
	/// IsRotatingType, IsTType and IsStraightType test membership in these lists, so a type behaves
	/// as rotating, T-shaped or straight only if it is listed.
	/// </summary>
	public RoadType[] m_roadsRotating;
	public RoadType[] m_roadsTShapes;
	public RoadType[] m_roadsStraights;
	/// <summary>
	/// Only element 0 is read, by AddEnvRoadChanger, as the piece inserted when the environment
	/// changes.
	/// </summary>
	public RoadType[] m_roadsEnvSeperators;
	/// <summary>
	/// InitializeOtherAspectsOfRoad places a road's coins at the negative of this value, at zero,
	/// or at this value, chosen at random per road.
	/// </summary>
	public float m_goldCoinPosition = 0.04019267f; 
	/// <summary>
	/// Holds one inner ArrayList per RoadType index from 0 to m_maxTypeAdded inclusive, each
	/// holding inactive roads of that type; any road whose type is above m_maxTypeAdded indexes
	/// past the end.
	/// </summary>
	private ArrayList m_roadsNotInGame = new ArrayList();
	/// <summary>
	/// Holds the main path in placement order. Index 0 is the oldest road, and only it is checked
	/// for removal; the last entry is the anchor for the next placement.
	/// </summary>
	private ArrayList m_roads = new ArrayList();
	/// <summary>
	/// Holds branch roads grown off a T piece; they stay out of m_roads until the player turns.
	/// </summary>
	private ArrayList m_roadsLeft = new ArrayList();
	private ArrayList m_roadsRight = new ArrayList();
	/// <summary>
	/// Acts as a countdown in seconds. Starting at 2 delays the first visibility check; after that
	/// it is reset to m_durationForRemovalCheck.
	/// </summary>
	private float m_testForRemoval = 2f;
	private float m_durationForRemovalCheck = 0.5f;
	/// <summary>
	/// Starts at -1 because GetNextPossibleRoadType increments before reading, so the first call
	/// reads m_sequences[0].
	/// </summary>
	private int m_sequenceIndexer = -1;
	/// <summary>
	/// Runs in parallel with m_roads, both appended and removed at index 0 together.
	/// GetNextPossibleRoadType counts over this and the two branch lists to limit repeated types.
	/// </summary>
	private ArrayList m_typesInserted = new ArrayList();
	private ArrayList m_typesInsertedLeft = new ArrayList();
	private ArrayList m_typesInsertedRight = new ArrayList();
	private int m_numberOfRoadsToBeLoadedAtAnyTime = 6;
	/// <summary>
	/// Because it is static, the running number used in road names is shared by all instances and
	/// is not reset by this component's initialization.
	/// </summary>
	private static int m_roadIndex;
	/// <summary>
	/// Holds scripted road types as ints, consumed one per GetNextPossibleRoadType call before
	/// random selection starts.
	/// </summary>
	private ArrayList m_sequences = new ArrayList();
	
	// player objects
	public GameObject m_player1;
	private PlayerControl m_playerControl1;
	private bool m_bReady;
	
	// Environment 1
	public RoadType[] m_env1Roads;
	/// <summary>
	/// Each environment's hurdle array is sampled per hurdle slot; an empty array means roads
	/// placed in that environment get no hurdles.
	/// </summary>
	public HurdleType[] m_env1Hurdles;
	/// <summary>
	/// InitializeScene copies only the starting environment's sequence into m_sequences; later
	/// environment changes do not reload sequences.
	/// </summary>
	public int[] m_env1Sequences;
	
	// Environment 2
	public RoadType[] m_env2Roads;
	public HurdleType[] m_env2Hurdles;
	public int[] m_env2Sequences;
	
	// Environment 3
	public RoadType[] m_env3Roads;
	public HurdleType[] m_env3Hurdles;
	public int[] m_env3Sequences;
	
	// Environment 4
	public RoadType[] m_env4Roads;
	public HurdleType[] m_env4Hurdles;
	public int[] m_env4Sequences;
	
	public GameObject[] m_lampPostsLeft;
	public GameObject[] m_lampPostsRight;
	/// <summary>
	/// Lamp posts are drawn from the hurdle pool under this type or m_rightLampPostType, switching
	/// at every rotating road.
	/// </summary>
	public HurdleType m_leftLampPostType;
	public HurdleType m_rightLampPostType;
	
	// time counter for lifespan
	private float m_timeToSendData;
	private float m_durationToSendData = 0.1f;
	private string[] fieldSeperators = new string[] { "," };
	
	// Gold Coins
	private float m_timeToAddGoldCoins;
	/// <summary>
	/// The coin window repeats on this cycle. The timer counts down from 10 and resets, and roads
	/// placed while it is below 4 get coins, so coins appear on roads placed during 4 of every 10
	/// seconds.
	/// </summary>
	private float m_durationToAddGoldCoins = 10.0f;
	private float m_timeToStartAddingGoldCoins = 4.0f;
	/// <summary>
	/// Holds the coins collected in this scene; AddGoldCoin adds to it and refreshes m_goldCoinsTM.
	/// </summary>
	private int m_goldCoinsCollected;
	public TextMesh m_goldCoinsTM;
	
	/// <summary>
	/// Awake sets this to 0, so the first unpaused Update arms a random power at once.
	/// </summary>
	private float m_timeToEnableRandomPower;
	/// <summary>
	/// InitializeScene overwrites this default from the purchase level.
	/// </summary>
	private float m_durationToEnableRandomPower = 20;
	/// <summary>
	/// Acts as a one-shot flag. It is cleared only when a power is actually placed, so if the
	/// chosen type's pool is empty it stays set and the next road tries again.
	/// </summary>
	private bool m_bEnableRandomPower;
	
	// Hurdles
	public GameObject[] m_hurdlesLoaded;
	/// <summary>
	/// Sets the size of m_hurdlesNotInGame: one inner list per HurdleType index up to this value
	/// inclusive.
	/// </summary>
	public HurdleType m_maxHurdleTypeAdded;
	private ArrayList m_hurdlesNotInGame = new ArrayList();
	/// <summary>
	/// Holds active hurdles and lamp posts in placement order; CheckForHurdleRemoval frees them
	/// from the front only.
	/// </summary>
	private ArrayList m_hurles = new ArrayList();
	
	// Environment
	private int m_currentEnvTileCounter;
	/// <summary>
	/// Update changes environment once the tile counter exceeds this value, e.g. at 31 for the
	/// default 30.
	/// </summary>
	public int m_changeEnvironmentAfterTiles = 30;
	/// <summary>
	/// Toggled between the left and right lamp post types at each rotating road, starting with the
	/// left type in Start.
	/// </summary>
	private HurdleType m_currentLampPostType;
	
	// Power
	public GameObject[] m_powersLoaded;
	/// <summary>
	/// Sets the upper bound for the random power index in InitializeOtherAspectsOfRoad. The pool
	/// itself is sized to PowerType.kPowerType5 regardless of this value.
	/// </summary>
	public PowerType m_maxPowerAllowed;
	private ArrayList m_powersNotInGame = new ArrayList();
	private ArrayList m_powers = new ArrayList();
	
	// general
	public RoadType m_maxTypeAdded;
	
	/// <summary>
	/// Start sets this to true. Loading completion, the pause button, ContinueFromPausedState and
	/// the ad callbacks change it, and Update does nothing while it is set.
	/// </summary>
	private bool m_bPause;
	
	/// <summary>
	/// When set, every decorated road gets coins and the timed coin window is ignored.
	/// </summary>
	public bool m_bAlwaysEnableCoins;
	
	/// <summary>
	/// Holds the starting environment from the inspector; Update changes it at run time.
	/// </summary>
	public EnvType m_envType;
	
	public GameObject m_scoreBoardGO;
	
	/// <summary>
	/// These buttons are shown or hidden together by EnableButtons.
	/// </summary>
	public GameObject[] m_buttons;
	
	// work with the AssetGPULoader
	public AssetGPULoader m_gpuLoader;
	
	public TextMesh m_loadingTM;
	/// <summary>
	/// Also read by the ad-closed callback to decide whether to stay paused.
	/// </summary>
	private float m_loadPercentage;
	
	private TGCustomAds m_customAds;
	
	/// <summary>
	/// Because these flags are static, they survive reloads of this scene, so sign-in and the
	/// full-screen ad each happen once per run of the application.
	/// </summary>
	private static bool m_bFirstTimeInScene = true;
	private static bool m_bFullScreenAdsShown = false;
	
	//--------------------------------
	// MonoBehaviour functions
	//--------------------------------
	#region MonoBehaviour functions

	// Use this for initialization
	private void Awake() {
		
		// set target frame rate
		Application.targetFrameRate = 30;
		
		// do we have a response from Initialize, if so then it works on some devices
		if ( TGInAppPurchases.Instance.m_systemReady) {
			// Only logs; nothing here depends on the purchase system being ready.
			Debug.Log ("InPurchase SystemReady");
		}
		
		// Grants 200 "gold" once. The flag is written and flushed straight after, so later
		// launches skip the grant.
		if ( ! PreviewLabs.PlayerPrefs.GetBool("FreeCoinsAdded", false) ) {
			Unibiller.CreditBalance("gold", 200);
			PreviewLabs.PlayerPrefs.SetBool("FreeCoinsAdded", true);
			PreviewLabs.PlayerPrefs.Flush();
		}
			
		// various member variables initializations
		m_playerControl1 = m_player1.GetComponent<PlayerControl>();
		
		// Shows 0 until AddGoldCoin is called.
		m_goldCoinsTM.text = string.Empty + m_goldCoinsCollected;
		
		// Starting the coin timer full means no coins appear until it falls below 4, about 6
		// seconds in.
		m_timeToAddGoldCoins = m_durationToAddGoldCoins;
		m_timeToEnableRandomPower = 0;
		
		// Shows 0 % before the loading coroutine starts.
		UpdateLoading();
	}
	
	void UpdateLoading() {
		// Turns the value into label text, e.g. a value of 40 shows "Loading.. 40 %".
		m_loadingTM.text = "Loading.. " + m_loadPercentage + " %";
	}

	// Use this for initialization
	void Start() 
    {
        // Finds the ads object by tag; it is optional, and every later use checks m_customAds for
        // null.
        GameObject customAdsGO = GameObject.FindGameObjectWithTag("TGCustomAds"); 
        m_customAds = customAdsGO == null? null: customAdsGO.GetComponent<TGCustomAds>();
		
		if ( m_customAds != null) {
			// Registers this object to receive the ad callbacks at the end of the class; OnDisable
			// removes the registration.
			m_customAds.SetDelegate(this.gameObject);
		}
		
        HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZInterstitialAd.fetch("default");

		// Lamp post alternation begins with the left type.
		m_currentLampPostType = m_leftLampPostType;
		
		// set player gameObject inactive for disabling lifeupdate, this is done to speed up the process
		// of loading  4.0 secs to 3.0 secs
		m_player1.SetActive(false);
		
		// stop all controls and music
		m_bPause = true;
		// Pausing both the player and Update here keeps the scene frozen until InitializeScene
		// finishes after loading.
		m_playerControl1.Pause(true);
		
		// launch the coroutines
		StartCoroutine("LoadAllResources");
		
	}
	
	void OnEnable() {
		// Runs sign-in on the first enable per run of the application, guarded by the static flag.
		if ( m_bFirstTimeInScene) {
			m_bFirstTimeInScene = false;

            MPServices.Instance.SignIn();
		}
	}
	
	void OnDisable() {
		if ( m_customAds != null) {
			m_customAds.SetDelegate(null);
		}
	}
	
	/// <summary>
	/// Runs once, at the end of LoadAllResources. It must run before any road streaming, because
	/// the pools it builds are indexed by type throughout.
	/// </summary>
	void InitializeScene() {
		
		
		// Creates one empty list per type index, including the max value itself, e.g. a max of 5
		// gives 6 lists.
		for ( int i = 0; i <= (int)m_maxTypeAdded; i++) {
			m_roadsNotInGame.Add(new ArrayList());
		}
		for ( int i = 0; i <= (int)m_maxHurdleTypeAdded; i++) {
			m_hurdlesNotInGame.Add(new ArrayList());
		}
		for ( int i = 0; i <= (int)PowerType.kPowerType5; i++) {
			m_powersNotInGame.Add(new ArrayList());
		}
		
		// set to false any roads which are alredy instansiated
		for ( int i = 0; i < m_roadsLoaded1.Length; i++) {
			GameObject road = m_roadsLoaded1[i];
			if ( road != null) {
				RoadInfo roadInfo = road.GetComponent<RoadInfo>();
				// Coin and shadow arrays are walked with the same index, so m_goldCoinShadows must
				// be at least as long as m_goldCoins.
				for ( int j = 0; j < roadInfo.m_goldCoins.Length; j++) {
					GameObject goldCoin = roadInfo.m_goldCoins[j];
					goldCoin.SetActive(false);
					GameObject goldCoinShadow = roadInfo.m_goldCoinShadows[j];
					goldCoinShadow.SetActive(false);
				}
				// Files each road under its own type, so a road type above m_maxTypeAdded throws
				// here.
				ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)roadInfo.m_type];
				roadsNotTmp.Add(road);
				road.SetActive(false);
			}
			
		}
		
		// set to false any roads which are alredy instansiated
		for ( int i = 0; i < m_roadsLoaded2.Length; i++) {
			GameObject road = m_roadsLoaded2[i];
			RoadInfo roadInfo = road.GetComponent<RoadInfo>();
			ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)roadInfo.m_type];
			roadsNotTmp.Add(road);
			road.SetActive(false);
		}
		
		m_loadPercentage = 90;
		UpdateLoading();
		
		// set all hurdles deactive
		for ( int i = 0; i < m_hurdlesLoaded.Length; i++) {
			GameObject hurdleGO = m_hurdlesLoaded[i];
			HurdleInfo hurdleInfo = hurdleGO.GetComponent<HurdleInfo>();
			ArrayList hurdlesNotTmp = (ArrayList)m_hurdlesNotInGame[(int)hurdleInfo.m_type];
			hurdlesNotTmp.Add(hurdleGO);
			hurdleGO.SetActive(false);
		}
		
		// set all powers inactive
		for ( int i = 0; i < m_powersLoaded.Length; i++) {
			GameObject powerGO = m_powersLoaded[i];
			PowerInfo powerInfo = powerGO.GetComponent<PowerInfo>();
			// Stores the authored rotation so later placement can compose it with the host road's
			// rotation.
			powerInfo.m_rotation = powerGO.transform.rotation;
			ArrayList powersNotTmp = (ArrayList)m_powersNotInGame[(int)powerInfo.m_type];
			powersNotTmp.Add(powerGO);
			powerGO.SetActive(false);
		}
		
		// Get sequence Info
		if ( m_envType == EnvType.kEnvType1) {
			for ( int i = 0; i < m_env1Sequences.Length; i++) {
				m_sequences.Add( m_env1Sequences[i] );
			}
		} else if ( m_envType == EnvType.kEnvType2) {
			for ( int i = 0; i < m_env2Sequences.Length; i++) {
				m_sequences.Add( m_env2Sequences[i] );
			}
		} else if ( m_envType == EnvType.kEnvType3) {
			for ( int i = 0; i < m_env3Sequences.Length; i++) {
				m_sequences.Add( m_env3Sequences[i] );
			}
		} else if ( m_envType == EnvType.kEnvType4) {
			for ( int i = 0; i < m_env4Sequences.Length; i++) {
				m_sequences.Add( m_env4Sequences[i] );
			}
		}
		
		// Lays the first road at the origin while still paused. If that road is a T piece, its two
		// branches are laid here too.
		AddRoadsIfRequired();
		
		// Now Show the buttons
		if ( PreviewLabs.PlayerPrefs.GetBool("MenuDisplay", true)) {
			EnableButtons(true);
			// turnoff the scoreBoard
			m_scoreBoardGO.SetActive(false);
		} else {
			EnableButtons(false);
			Invoke("MakePlayerReady", 1);
			Invoke ("ResetCameraFollow", 1f);
		}
		PreviewLabs.PlayerPrefs.SetBool("MenuDisplay", true);
		PreviewLabs.PlayerPrefs.Flush();
		
		// Maps purchase level to seconds between power spawns: 0→20, 1→16, 2→14, 3→12, 4→10, 5→8.
		// Any other level keeps the value already set.
		Purchase purchase = Purchases.Instance.GetFillPowerSpawnPurchase(0);
		switch( purchase.m_currentLevel) {
			case 0:
				m_durationToEnableRandomPower = 20f; // higher numbers means less check more time between checks
				break;
		
			case 1:
				m_durationToEnableRandomPower = 16;
				break;
			case 2:
				m_durationToEnableRandomPower = 14;
				break;
			case 3:
				m_durationToEnableRandomPower = 12;
				break;
			case 4:
				m_durationToEnableRandomPower = 10;
				break;
			case 5:
				m_durationToEnableRandomPower = 8;
				break;
		}
		
		// The player stays inactive until pooling is done, then is reactivated and unpaused.
		m_player1.SetActive(true);
		
		// start player
		m_playerControl1.Pause(false);
		
		m_loadPercentage = 100;
		UpdateLoading();
		m_loadingTM.gameObject.SetActive(false);
		
		// From here on Update streams roads.
		m_bPause = false;
		
	}
	
	/// <summary>
	/// Each stage yields at least one frame, so the loading label can redraw between the
	/// synchronous loads.
	/// </summary>
	private IEnumerator LoadAllResources() {
		
		// Progress values are fixed milestones per stage, not measured progress.
		m_loadPercentage = 10;
		UpdateLoading();
		yield return null;
		
		Resources.LoadAll("Textures");
		m_loadPercentage = 40;
		UpdateLoading();
		yield return null;
		
		Resources.LoadAll("Models");
		m_loadPercentage = 60;
		UpdateLoading();
		yield return null;
		
		Resources.LoadAll("Materials");
		m_loadPercentage = 70;
		UpdateLoading();
		yield return null;
		
		// The recommendation was to load all needed texture files,
		// wait a moment and warmup the shaders
		
		float textureHeights = 0;
		// Reads the main texture of every renderer on each preloaded road and yields after each
		// road. A long road list spreads over that many frames.
		for ( int i = 0; i < m_roadsLoaded1.Length; i++) {
			if ( m_roadsLoaded1[i] == null) continue;
			Renderer[] renderers = m_roadsLoaded1[i].GetComponentsInChildren<Renderer>();
			for( int j = 0; j < renderers.Length; j++) {
				if ( renderers[j].sharedMaterial != null) {
					if ( renderers[j].sharedMaterial.mainTexture != null) {
						textureHeights += renderers[j].sharedMaterial.mainTexture.height;
					}
							
				}
			}
			yield return null;
		}
		
		m_loadPercentage = 80;
		UpdateLoading();
		// Does the same for the second road array; its slots are not null-checked.
		for ( int i = 0; i < m_roadsLoaded2.Length; i++) {
			Renderer[] renderers = m_roadsLoaded2[i].GetComponentsInChildren<Renderer>();
			for( int j = 0; j < renderers.Length; j++) {
				if ( renderers[j].sharedMaterial != null) {
					if ( renderers[j].sharedMaterial.mainTexture != null) {
						textureHeights += renderers[j].sharedMaterial.mainTexture.height;
					}
							
				}
			}
			yield return null;
		}
		
		m_loadPercentage = 90;
		UpdateLoading();
		// Waits briefly after the texture pass before warming every shader.
		yield return new WaitForSeconds(0.1f);
		Shader.WarmupAllShaders();
		
		m_loadPercentage = 100;
		UpdateLoading();
		
		// call continue here so that player scene can start runnning, for some reasons it wont reset the 
		// user once again
		InitializeScene();
	}
	
	void EnableButtons( bool bEnable) {
		// Sets every menu button active or inactive as one group.
		for ( int i = 0; i < m_buttons.Length; i++) {
			m_buttons[i].SetActive(bEnable);
		}
	}
	
	/// <summary>
	/// Called by name through Invoke after a delay, so renaming it breaks the Invoke strings.
	/// </summary>
	void MakePlayerReady() {
		m_playerControl1.ResetRotation();
		m_playerControl1.SetReady();
		m_playerControl1.SetRunningState();
		// The scoreboard, hidden while the menu shows, reappears when running starts.
		m_scoreBoardGO.SetActive(true);
	}
	
	void ResetCameraFollow() {
		// Changes the follow camera's settings when play begins; main camera must carry
		// SmoothFollow.
		SmoothFollow sf = Camera.main.GetComponent<SmoothFollow>();
		sf.rotationDamping = 5f;
		sf.heightDamping = 100;
		sf.height = 0.3f;
		sf.distance = 1.5f;
	}
	
	// Update is called once per frame
	void Update () {
		
		// While paused, nothing below runs: road streaming, road removal, touch input and both
		// timers all stop.
		if ( m_bPause) {
			return;
		}
		
		// Adds at most one main road per frame.
		AddRoadsIfRequired();
		
		// add a environment road changer
		if ( m_currentEnvTileCounter > m_changeEnvironmentAfterTiles) {
			// The change waits until no T branches are pending, so the separator is appended to
			// the main path.
			if( m_roadsLeft.Count == 0 && m_roadsRight.Count == 0) {
				m_currentEnvTileCounter = 0;
				
				// change env
				if ( m_envType == EnvType.kEnvType1) {
					m_envType = EnvType.kEnvType2;
				} else if ( m_envType == EnvType.kEnvType2) {
					m_envType = EnvType.kEnvType3;
				} else if ( m_envType == EnvType.kEnvType3) {
					m_envType = EnvType.kEnvType4;
				} else if ( m_envType == EnvType.kEnvType4) {
					m_envType = EnvType.kEnvType1;
				}
				
				if( m_envType == EnvType.kEnvType4) {
					// Integer division: with 30, env4 starts its count at 7 instead of 0. That
					// leaves 24 increments to exceed 30 rather than 31, so env4 runs 7 fewer
					// tiles.
					m_currentEnvTileCounter = m_changeEnvironmentAfterTiles/4; // reduce the number of days to show type 4 env
				}
				
				// The counter was already reset, so if the separator pool is empty no separator is
				// placed this time.
				AddEnvRoadChanger();
			}
			
		}
		
		// avoid doing the job in every iteration
		m_testForRemoval -= Time.deltaTime;
		// Throttles the removal check to every m_durationForRemovalCheck seconds, and only when
		// roads exist.
		if ( m_testForRemoval < 0 && m_roads.Count > 0) {
			
			m_testForRemoval = m_durationForRemovalCheck;
			
			// Only the oldest road is tested, so at most one road is freed per check.
			GameObject earliestRoad = (GameObject)m_roads[0];
			RoadInfo roadInfo = earliestRoad.GetComponent<RoadInfo>();
			bool bVisible = false;
			 // The road counts as visible if any entry in m_GOs has a visible Renderer; each entry
			 // must carry a Renderer.
			 for (int i = 0; i < roadInfo.m_GOs.Length; i++) {
			         if (roadInfo.m_GOs[i].GetComponent<Renderer>().isVisible)
			         {
	                bVisible = true;
	                break;
			  }
			 }
			
			if ( bVisible == false) {
				
				ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)(earliestRoad.GetComponent<RoadInfo>().m_type)];
				earliestRoad.SetActive(false);
				roadsNotTmp.Add(earliestRoad);
				m_roads.RemoveAt(0);
				// Removes the matching type record to keep m_typesInserted in step with m_roads.
				m_typesInserted.RemoveAt(0);
				// Runs after the road is deactivated, so hurdles and powers parented to it now
				// pass the inactive-parent test.
				CheckForHurdleRemoval();
				CheckForPowerRemoval();
				
			}
		}
		
		HandleTouchActions();
		
		m_timeToAddGoldCoins -= Time.deltaTime;
		// Wraps the coin timer; InitializeOtherAspectsOfRoad reads it to open the coin window.
		if ( m_timeToAddGoldCoins < 0) {
			m_timeToAddGoldCoins = m_durationToAddGoldCoins;
			
		}
		
		m_timeToEnableRandomPower -= Time.deltaTime;
		// Arms a random power when this timer runs out; placing a power also restarts it.
		if ( m_timeToEnableRandomPower < 0) {
			m_bEnableRandomPower = true;
			m_timeToEnableRandomPower = m_durationToEnableRandomPower;
		}
		
	}
	
	//--------------------------------
	// end MonoBehaviour functions
	//--------------------------------
	#endregion
	
	private void CheckForHurdleRemoval() {
		// The index stays 0: each removal shifts the list, and the scan stops at the first hurdle
		// whose parent road is still active. Hurdles behind it wait even if their own road is
		// inactive.
		for ( int i = 0; i < m_hurles.Count; ) {
			GameObject obs = ( GameObject)m_hurles[i];
			HurdleInfo hurdleInfo = obs.GetComponent<HurdleInfo>();
			// Hurdles on a discarded T branch also have an inactive parent, but they are freed
			// only when they reach the front of the list.
			if ( hurdleInfo.m_parentRoad.activeSelf == true) {
				break;
			}
			ArrayList obsTmp = (ArrayList)m_hurdlesNotInGame[(int)hurdleInfo.m_type];
			obsTmp.Add(obs);
			obs.SetActive(false);
			m_hurles.RemoveAt(i);
		}
	}
	
	private void CheckForPowerRemoval() {
		// Frees powers the same way: from the front, stopping at the first power whose parent road
		// is active.
		for ( int i = 0; i < m_powers.Count; ) {
			GameObject power = ( GameObject)m_powers[i];
			PowerInfo powerInfo = power.GetComponent<PowerInfo>();
			if ( powerInfo.m_parentRoad.activeSelf == true) {
				break;
			}
			power.SetActive(false);
			ArrayList powersTmp = (ArrayList)m_powersNotInGame[(int)powerInfo.m_type];
			powersTmp.Add(power);
			m_powers.RemoveAt(i);
		}
	}
	
	/// <summary>
	/// Moves a pooled road to butt onto lastRoad and faces it along dir. The gap between centres is
	/// half of each road's length, measured along lastRoad's heading turned by dir.
	/// </summary>
	private void PlaceRoad( GameObject road, GameObject lastRoad, Direction dir) {
		
		Vector3 position = new Vector3( 0, 0, 0);
		float rotateAngle = 0;
		RoadInfo roadInfo = road.GetComponent<RoadInfo>();
		
		if ( m_roads.Count > 0) {
		
			// place the road
			RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
			// The new heading starts from the last road's yaw; East adds 90 and West adds 270.
			rotateAngle = lastRoad.transform.eulerAngles.y;
			
			// either north or magnetic east
			if ( dir == Direction.kEast) {
				rotateAngle += 90;
				
				
				// Yaws within one degree of 270, 90 or 180 pick those cases; any other yaw is
				// treated as 0. Only right-angle headings are expected.
				if ( lastRoad.transform.eulerAngles.y >= 269.0f && lastRoad.transform.eulerAngles.y <= 271f) {
					position.x = lastRoad.transform.position.x;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z + lastRoadInfo.m_length/2+roadInfo.m_length/2;
				} else if( lastRoad.transform.eulerAngles.y >= 89.0f && lastRoad.transform.eulerAngles.y <= 91f) {
					position.x = lastRoad.transform.position.x;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z - (lastRoadInfo.m_length/2+roadInfo.m_length/2);
				} else if( lastRoad.transform.eulerAngles.y >= 179.0f && lastRoad.transform.eulerAngles.y <= 181f) {
					position.x = lastRoad.transform.position.x - (lastRoadInfo.m_length/2+roadInfo.m_length/2);
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z;
				} else {
					// Worked example: last road at the origin with yaw 0 and length 2, new road
					// length 4, turning East. The new road gets x = 0 + 1 + 2 = 3 and yaw 90.
					position.x = lastRoad.transform.position.x + lastRoadInfo.m_length/2+roadInfo.m_length/2;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z;
				}
				
			} else if( dir == Direction.kWest) {
				rotateAngle += 270;
				
				if ( lastRoad.transform.eulerAngles.y >= 269.0f && lastRoad.transform.eulerAngles.y <= 271f) {
					position.x = lastRoad.transform.position.x;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z - (lastRoadInfo.m_length/2+roadInfo.m_length/2);
				} else if( lastRoad.transform.eulerAngles.y >= 89.0f && lastRoad.transform.eulerAngles.y <= 91f) {
					position.x = lastRoad.transform.position.x;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z + lastRoadInfo.m_length/2+roadInfo.m_length/2;
				} else if( lastRoad.transform.eulerAngles.y >= 179.0f && lastRoad.transform.eulerAngles.y <= 181f) {
					position.x = lastRoad.transform.position.x + lastRoadInfo.m_length/2+roadInfo.m_length/2;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z;
				} else {
					position.x = lastRoad.transform.position.x - (lastRoadInfo.m_length/2+roadInfo.m_length/2);
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z;
				}
				
			} else {
				// Any dir other than East or West continues straight along the last road's
				// heading.
				if ( lastRoad.transform.eulerAngles.y >= 269.0f && lastRoad.transform.eulerAngles.y <= 271f) {
					position.x = lastRoad.transform.position.x - (lastRoadInfo.m_length/2+roadInfo.m_length/2);
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z;
				} else if( lastRoad.transform.eulerAngles.y >= 89.0f && lastRoad.transform.eulerAngles.y <= 91f) {
					position.x = lastRoad.transform.position.x + lastRoadInfo.m_length/2+roadInfo.m_length/2;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z;
				} else if( lastRoad.transform.eulerAngles.y >= 179.0f && lastRoad.transform.eulerAngles.y <= 181f) {
					position.x = lastRoad.transform.position.x;
					position.y = lastRoad.transform.position.y;
					position.z = lastRoad.transform.position.z - (lastRoadInfo.m_length/2+roadInfo.m_length/2);
				} else {
					position.x = lastRoad.transform.position.x;
					position.y = lastRoad.transform.position.y;
					// Example: last road at yaw 0, z = 10, both lengths 2. The new road sits at z
					// = 12.
					position.z = lastRoad.transform.position.z + lastRoadInfo.m_length/2+roadInfo.m_length/2;
				}
			}
		}
		
		// Resetting the rotation first makes the yaw absolute. Totals past 360 wrap, e.g. 270 +
		// 270 = 540 reads back as 180.
		road.transform.rotation = Quaternion.identity;
		road.transform.Rotate(0f, rotateAngle, 0f);
		road.transform.position = position;
		
		
		
		// Every PlaceRoad call decorates the road and bumps the environment tile counter. The very
		// first road at the origin skips this step.
		InitializeOtherAspectsOfRoad( road, lastRoad);
	}
	
	/// <summary>
	/// Decorates a freshly placed road in this order: coins, then an optional power, hurdles, lamp
	/// posts, and finally the tile counter.
	/// </summary>
	private void InitializeOtherAspectsOfRoad( GameObject road, GameObject lastRoad) {
		
		RoadInfo roadInfo = road.GetComponent<RoadInfo>();
		RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
		
		// samle gold coins
		float goldCoinPosition = m_goldCoinPosition;
		// The random value picks the coin lane: 0 gives the negative offset, 1 the centre and 2
		// the positive offset.
		int centerPosition = TGUnityUtilities.RandomNumber(0,2);
		switch( centerPosition) {
		case 0:
			goldCoinPosition = -m_goldCoinPosition;
			break;
		case 1:
			goldCoinPosition = 0f;
			break;
		case 2:
			goldCoinPosition = m_goldCoinPosition;
			break;
		}
		
		if ( m_bAlwaysEnableCoins) {
			roadInfo.EnableGoldCoins(true, goldCoinPosition);
		} else {
			// Coins appear only while the coin timer is below m_timeToStartAddingGoldCoins.
			roadInfo.EnableGoldCoins( m_timeToAddGoldCoins < m_timeToStartAddingGoldCoins? true: false, goldCoinPosition);
		}
		
		// Power Positioner
		if ( m_bEnableRandomPower) {
			// A power needs a power positioner on the road. The power type index is random from 0
			// up to m_maxPowerAllowed.
			if ( roadInfo.m_powerPositioner != null) {
				int powerIndex = TGUnityUtilities.RandomNumber( 0, (int)m_maxPowerAllowed);
				ArrayList powersNotTmp = (ArrayList)m_powersNotInGame[powerIndex];
				// If the chosen type's pool is empty, nothing is placed and the flag stays armed.
				if ( powersNotTmp.Count > 0) {
					GameObject power = (GameObject)powersNotTmp[0];
					PowerInfo powerInfo = power.GetComponent<PowerInfo>();
					Vector3 poweredPosition = roadInfo.m_powerPositioner.transform.position;
					// Uses the positioner's x and z but a fixed height.
					poweredPosition.y = 0.6f;
					power.transform.position = poweredPosition;
					// Composes the rotation saved in InitializeScene with the road's yaw, so the
					// power turns with the road.
					power.transform.rotation = powerInfo.m_rotation * road.transform.rotation;
					power.SetActive(true);
					powerInfo.m_parentRoad = road;
					m_powers.Add( power);
					powersNotTmp.RemoveAt(0);
					
					m_bEnableRandomPower = false;
					// Restarting the timer here makes the next power at least a full interval
					// after this one.
					m_timeToEnableRandomPower = m_durationToEnableRandomPower;
				}
			}
		}
		
		// top the road from further processing as no hurdles on such roads
		if ( IsRotatingType(lastRoadInfo.m_type) == false && IsTType(lastRoadInfo.m_type) == false ) {
				
			// Put the hurdle if possible
			int nHurdleTypes = 0;
			if ( m_envType == EnvType.kEnvType1) {
				nHurdleTypes = m_env1Hurdles.Length;
			} else if ( m_envType == EnvType.kEnvType2) {
				nHurdleTypes = m_env2Hurdles.Length;
			} else if ( m_envType == EnvType.kEnvType3) {
				nHurdleTypes = m_env3Hurdles.Length;
			} else if ( m_envType == EnvType.kEnvType4) {
				nHurdleTypes = m_env4Hurdles.Length;
			}
			
			if ( nHurdleTypes > 0) {
			// Uses the first N hurdle positions in order, where N is random, rather than a random
			// subset of positions.
			int numberOfObstacles = TGUnityUtilities.RandomNumber( 0, roadInfo.m_hurdlePositions.Length);
			for ( int i = 0; i < numberOfObstacles; i++) {
				GameObject obsLocation = roadInfo.m_hurdlePositions[i];
				// get which type of obstacle we need
				HurdleType obsType = HurdleType.kType1;
				if ( m_envType == EnvType.kEnvType1) {
					obsType = m_env1Hurdles[TGUnityUtilities.RandomNumber(0, m_env1Hurdles.Length-1)];
				} else if ( m_envType == EnvType.kEnvType2) {
					obsType = m_env2Hurdles[TGUnityUtilities.RandomNumber(0, m_env2Hurdles.Length-1)];
				} else if ( m_envType == EnvType.kEnvType3) {
					obsType = m_env3Hurdles[TGUnityUtilities.RandomNumber(0, m_env3Hurdles.Length-1)];
				} else if ( m_envType == EnvType.kEnvType4) {
					obsType = m_env4Hurdles[TGUnityUtilities.RandomNumber(0, m_env4Hurdles.Length-1)];
				}
				ArrayList obsNotTmp = (ArrayList)m_hurdlesNotInGame[(int)obsType];
				// A hurdle type with an empty pool leaves that position empty.
				if ( obsNotTmp.Count > 0) {
					GameObject obs = (GameObject)obsNotTmp[0];
					// Takes x and z from the marker but keeps the hurdle's own height.
					obs.transform.position = new Vector3( obsLocation.transform.position.x, obs.transform.position.y, obsLocation.transform.position.z);
					obs.SetActive(true);
					obs.transform.rotation = road.transform.rotation;
					
					HurdleInfo hurdleInfo = obs.GetComponent<HurdleInfo>();
					hurdleInfo.m_parentRoad = road;
					m_hurles.Add( obs);
					
					obsNotTmp.RemoveAt(0);
				}
			}
			}
		}
		
		// put the lamp posts which we have
		// change the lamppost type if its a rotating area
		if ( IsRotatingType( roadInfo.m_type)) {
			m_currentLampPostType = m_currentLampPostType == m_leftLampPostType? m_rightLampPostType: m_leftLampPostType;
		}
		for ( int i = 0; i < roadInfo.m_lampPositions.Length; i++) {
			// Lamp posts are drawn from the hurdle pool and tracked in m_hurles, so
			// CheckForHurdleRemoval frees them like hurdles.
			ArrayList obsNotTmp = (ArrayList)m_hurdlesNotInGame[(int)m_currentLampPostType];
			
			if ( obsNotTmp.Count > 0) {
					GameObject obsLocation = roadInfo.m_lampPositions[i];
						GameObject obs = (GameObject)obsNotTmp[0];
						obs.transform.position = new Vector3( obsLocation.transform.position.x, obs.transform.position.y, obsLocation.transform.position.z);
						obs.SetActive(true);
						obs.transform.rotation = road.transform.rotation;
					
						HurdleInfo hurdleInfo = obs.GetComponent<HurdleInfo>();
						hurdleInfo.m_parentRoad = road;
						m_hurles.Add( obs);
						
						obsNotTmp.RemoveAt(0);
			}
		}
		
		// increment the counter for env road changing
		m_currentEnvTileCounter++;
	}
	
	/// <summary>
	/// Appends one separator road at a random exit of the last main road. It is added to the main
	/// list only, so m_roads can briefly hold more than the usual six.
	/// </summary>
	private void AddEnvRoadChanger() {
		
		RoadType newType = m_roadsEnvSeperators[0];
		ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)newType];
		
		
				
		if ( roadsNotTmp.Count > 0) {
			GameObject newRoad = (GameObject)roadsNotTmp[0];
			GameObject lastRoad = (GameObject)m_roads[m_roads.Count-1];
			RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
			
			// Select Exit
			Direction exit = lastRoadInfo.m_exit[ TGUnityUtilities.RandomNumber( 0, lastRoadInfo.m_exit.Length-1)];
				
			PlaceRoad( newRoad, lastRoad, exit);
				
			newRoad.SetActive(true);
			++m_roadIndex;
			newRoad.name = "Road " + m_roadIndex;
			m_roads.Add(newRoad);
			m_typesInserted.Add((int)(newRoad.GetComponent<RoadInfo>().m_type));
				
			roadsNotTmp.RemoveAt(0);
		}
	}
	
	private void AddRoadsIfRequired() {
		
		// Tops up one road per call while the main list is short.
		if ( m_roads.Count < m_numberOfRoadsToBeLoadedAtAnyTime) {
			
			// While T branches are pending the main path does not grow. It resumes once
			// TShapeTurnAreaArrivedTurning moves a branch into m_roads.
			if ( m_roadsLeft.Count == 0 && m_roadsRight.Count == 0) {
				RoadType type = GetNextPossibleRoadType();
				ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)type];
				// If the chosen type's pool is empty, nothing is placed this frame, but the
				// sequence index has still advanced.
				if ( roadsNotTmp.Count > 0) {
					// Processing for m_roads
					GameObject newRoad = (GameObject)roadsNotTmp[0];
					if ( m_roads.Count > 0) {
						GameObject lastRoad = (GameObject)m_roads[m_roads.Count-1];
						RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
						
						// Select Exit
						Direction exit = lastRoadInfo.m_exit[ TGUnityUtilities.RandomNumber( 0, lastRoadInfo.m_exit.Length-1)];
						
						PlaceRoad( newRoad, lastRoad, exit);
						
					} else {
						// The first road is set at the origin with identity rotation and is not
						// decorated.
						newRoad.transform.rotation = Quaternion.identity;
						newRoad.transform.position = new Vector3( 0, 0, 0);
					}
					newRoad.SetActive(true);
					
					++m_roadIndex;
					newRoad.name = "Road " + m_roadIndex;
					m_roads.Add(newRoad);
					
					roadsNotTmp.RemoveAt(0);
					m_typesInserted.Add((int)type);
					
					// A T piece gets exactly one road on each side before the next frame.
					if ( IsTType(type) == true) {
					// Processing for m_roadsLeft
					while( m_roadsLeft.Count < 1) {
						type = GetNextPossibleRoadType();
						roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)type];
						if ( roadsNotTmp.Count > 0) {
							GameObject leftRoad = (GameObject)roadsNotTmp[0];
							if ( m_roadsLeft.Count > 0) {
								GameObject lastRoad = (GameObject)m_roadsLeft[m_roadsLeft.Count-1];
								RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
								
								// Select Exit
								Direction exit = lastRoadInfo.m_exit[ TGUnityUtilities.RandomNumber( 0, lastRoadInfo.m_exit.Length-1)];
								
								PlaceRoad( leftRoad, lastRoad, exit);
							} else {
								// The first left branch road leaves the T piece to its West; the
								// right one below leaves to its East.
								PlaceRoad( leftRoad, newRoad, Direction.kWest);
							}
							
							leftRoad.SetActive(true);
							++m_roadIndex;
							leftRoad.name = "Road " + m_roadIndex;
							m_roadsLeft.Add(leftRoad);
					
							roadsNotTmp.RemoveAt(0);
							m_typesInsertedLeft.Add(type);
					}
					}
					
					// Processing for m_roadsRight
					while( m_roadsRight.Count < 1) {
						type = GetNextPossibleRoadType();
						roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)type];
						if ( roadsNotTmp.Count > 0) {
							GameObject rightRoad = (GameObject)roadsNotTmp[0];
							if ( m_roadsRight.Count > 0) {
								GameObject lastRoad = (GameObject)m_roadsRight[m_roadsRight.Count-1];
								RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
								
								// Select Exit
								Direction exit = lastRoadInfo.m_exit[ TGUnityUtilities.RandomNumber( 0, lastRoadInfo.m_exit.Length-1)];
								
								PlaceRoad( rightRoad, lastRoad, exit);
							} else {
								PlaceRoad( rightRoad, newRoad, Direction.kEast);
							}
							
							rightRoad.SetActive(true);
							++m_roadIndex;
							rightRoad.name = "Road " + m_roadIndex;
							m_roadsRight.Add(rightRoad);
				
							roadsNotTmp.RemoveAt(0);
							
							m_typesInsertedRight.Add(type);
					}
					}
					}
					
					
				}
			}
		}
				
	}
	
	/// <summary>
	/// Uses a linear search over the inspector list; the same pattern is used for T and straight
	/// types below.
	/// </summary>
	bool IsRotatingType( RoadType type) {
		bool bRetVal = false;
		for ( int i = 0; i < m_roadsRotating.Length; i++) {
			if ( type == m_roadsRotating[i]) {
				bRetVal = true;
				break;
			}
		}
		return bRetVal;
	}
	
	bool IsTType( RoadType type) {
		bool bRetVal = false;
		for ( int i = 0; i < m_roadsTShapes.Length; i++) {
			if ( type == m_roadsTShapes[i]) {
				bRetVal = true;
				break;
			}
		}
		return bRetVal;
	}
	
	bool IsStraightType( RoadType type) {
		bool bRetVal = false;
		for ( int i = 0; i < m_roadsStraights.Length; i++) {
			if ( type == m_roadsStraights[i]) {
				bRetVal = true;
				break;
			}
		}
		return bRetVal;
	}
	
	/// <summary>
	/// Chooses the next road type in three steps: a scripted sequence entry if one remains;
	/// otherwise, with a main road present, a random type from the current environment. That random
	/// type is replaced by the environment's first road type when the last road is rotating or when
	/// the type is over-used.
	/// </summary>
	private RoadType GetNextPossibleRoadType() {
		
		// first road type of chosen env
		RoadType type = RoadType.kType1;
		if ( m_envType == EnvType.kEnvType1) {
			type = m_env1Roads[0];
		} else if ( m_envType == EnvType.kEnvType2) {
			type = m_env2Roads[0];
		} else if ( m_envType == EnvType.kEnvType3) {
			type = m_env3Roads[0];
		} else if ( m_envType == EnvType.kEnvType4) {
			type = m_env4Roads[0];
		}
		
		// Process sequences
		m_sequenceIndexer++;
		if ( m_sequenceIndexer < m_sequences.Count) {
			type = (RoadType)((int)m_sequences[m_sequenceIndexer]);
		} else if ( m_roads.Count > 0) {
		
			GameObject lastRoad = (GameObject)m_roads[m_roads.Count-1];
			RoadInfo lastRoadInfo = lastRoad.GetComponent<RoadInfo>();
			// pick up a random road type
			if ( IsRotatingType(lastRoadInfo.m_type)) {
				if ( m_envType == EnvType.kEnvType1) {
					type = m_env1Roads[0];
				} if ( m_envType == EnvType.kEnvType2) {
					type = m_env2Roads[0];
				} if ( m_envType == EnvType.kEnvType3) {
					type = m_env3Roads[0];
				} if ( m_envType == EnvType.kEnvType4) {
					type = m_env4Roads[0];
				}
			} else {
				if ( m_envType == EnvType.kEnvType1) {
					type = m_env1Roads[TGUnityUtilities.RandomNumber( 0, m_env1Roads.Length-1)];
				} else if ( m_envType == EnvType.kEnvType2) {
					type = m_env2Roads[TGUnityUtilities.RandomNumber( 0, m_env2Roads.Length-1)];
				} else if ( m_envType == EnvType.kEnvType3) {
					type = m_env3Roads[TGUnityUtilities.RandomNumber( 0, m_env3Roads.Length-1)];
				} else if ( m_envType == EnvType.kEnvType4) {
					type = m_env4Roads[TGUnityUtilities.RandomNumber( 0, m_env4Roads.Length-1)];
				}
				
				// only allow roads till max allowed
				int nCount = 0;
				for( int i = 0; i < m_typesInserted.Count; i++) {
					if ( type == (RoadType)((int)m_typesInserted[i])) {
						nCount++;
					} else if ( IsRotatingType(type) && IsTType((RoadType)((int)m_typesInserted[i]))) {
						nCount++;
					} else if ( IsTType(type) && IsRotatingType((RoadType)((int)m_typesInserted[i]))) {
						nCount++;
					}
				}
				
				for( int i = 0; i < m_typesInsertedLeft.Count; i++) {
					if ( type == (RoadType)((int)m_typesInsertedLeft[i])) {
						nCount++;
					} else if ( IsRotatingType(type) && IsTType((RoadType)((int)m_typesInsertedLeft[i]))) {
						nCount++;
					} else if ( IsTType(type) && IsRotatingType((RoadType)((int)m_typesInsertedLeft[i]))) {
						nCount++;
					}
				}
				
				for( int i = 0; i < m_typesInsertedRight.Count; i++) {
					if ( type == (RoadType)((int)m_typesInsertedRight[i])) {
						nCount++;
					} else if ( IsRotatingType(type) && IsTType((RoadType)((int)m_typesInsertedRight[i]))) {
						nCount++;
					} else if ( IsTType(type) && IsRotatingType((RoadType)((int)m_typesInsertedRight[i]))) {
						nCount++;
					}
				}
				
				// too much already added, stick to the first roadtype
				if ( IsStraightType( type) == false && nCount >= 2) {
					if ( m_envType == EnvType.kEnvType1) {
						type = m_env1Roads[0];
					} if ( m_envType == EnvType.kEnvType2) {
						type = m_env2Roads[0];
					} if ( m_envType == EnvType.kEnvType3) {
						type = m_env3Roads[0];
					} if ( m_envType == EnvType.kEnvType4) {
						type = m_env4Roads[0];
					}
				}
			}
		}
		
		return type;
		
	}
	
	#region handle touch actions
	
	/// <summary>
	/// On Android, iOS and Windows Phone only the first touch is read; elsewhere the left mouse
	/// button stands in, and there is no cancel path.
	/// </summary>
	private void HandleTouchActions() {
		
		// if RuntimePlatform iOS or Android or Windows Phone
		if ( Application.platform == RuntimePlatform.Android || 
			 Application.platform == RuntimePlatform.IPhonePlayer || 
			 Application.platform == RuntimePlatform.WP8Player) {
			if ( Input.touchCount > 0) {
				if ( Input.GetTouch(0).phase == TouchPhase.Began) {
					TouchDownAt( Input.GetTouch(0).position);
				}
			}
			
			if ( Input.touchCount > 0) {
				if ( Input.GetTouch(0).phase == TouchPhase.Ended) {
					TouchUpAt( Input.GetTouch(0).position);
				}
			}
			
			if ( Input.touchCount > 0) {
				if ( Input.GetTouch(0).phase == TouchPhase.Canceled) {
					TouchCanceled( Input.GetTouch(0).position);
				}
			}
		} else { // windows
			
			if (Input.GetMouseButtonDown(0)) {
				TouchDownAt( Input.mousePosition);
			}
			
			if (Input.GetMouseButtonUp(0)) {
				TouchUpAt( Input.mousePosition);
			}
		}
	}
	
	private void TouchDownAt( Vector3 position) {
		// Casts a ray up to 1000 units from the screen point; only colliders tagged "Button"
		// react.
		Ray ray = Camera.main.ScreenPointToRay( position);
		RaycastHit hit;
		if ( Physics.Raycast( ray, out hit, 1000)) {
			if (hit.transform.tag == "Button") {
				
				// Every "Button"-tagged collider must carry a ButtonState.
				ButtonState bs = hit.transform.GetComponent<ButtonState>();
				bs.TouchDown();
				// play sound
				if ( SoundManager.IsSoundEnabled()) {
					// Plays the click at the camera's z so it is heard at the listener's depth.
					AudioSource.PlayClipAtPoint( m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				}
			}
		}
	}
	
	private void TouchUpAt( Vector3 position) {
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if (hit.transform.tag == "Button")
			{
				ButtonState bs = hit.transform.GetComponent<ButtonState>();
				// Acts only when the hit button reports m_bPressed, i.e. it was pressed earlier
				// through TouchDown. Actions are chosen by the object's name.
				if ( bs.m_bPressed) {
					if ( hit.transform.name == "PauseButton") {
						// Pauses Update and the player and shows the pause screen;
						// ContinueFromPausedState undoes both flags.
						m_bPause = true; 
						m_playerControl1.Pause(true);

						Instantiate( m_pauseScreenPrefab, m_pauseScreenPrefab.transform.position, m_pauseScreenPrefab.transform.rotation);
			 		} else if( hit.transform.name == "PlayButton") {
						EnableButtons(false);		
						// Hides the menu, resets the camera at once and starts running after 1 s,
						// the same as the no-menu path in InitializeScene.
						Invoke("MakePlayerReady", 1);
						Invoke ("ResetCameraFollow", 0);
					} else if ( hit.transform.name == "StatsButton") {
						// Sets ShowReplay to 0 before opening the leaderboard.
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 0);
						PreviewLabs.PlayerPrefs.Flush();
						Application.LoadLevel("Leaderboard");
					} else if ( hit.transform.name == "StoreButton") {
						// Records this scene as BackScene so the store can return here.
						PreviewLabs.PlayerPrefs.SetString("BackScene", "GamePlay");
						PreviewLabs.PlayerPrefs.Flush();
						Application.LoadLevel("Store");
					} else if ( hit.transform.name == "AchievementsButton") {
						PreviewLabs.PlayerPrefs.SetString("BackScene", "GamePlay");
						PreviewLabs.PlayerPrefs.Flush();
						Application.LoadLevel("Achievements");
					}
				}
			}
			
		}
		
		// reset the touch up abilty to cover cases canceled gesture but pressed abilty would still be up after that
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for ( int i = 0; i < buttons.Length; i++) {
			ButtonState bs = buttons[i].GetComponent<ButtonState>();
			if ( bs != null) {
				bs.TouchUp();
			}
		}
	}
	
	/// <summary>
	/// Ignores the position and just releases every tagged button.
	/// </summary>
	private void TouchCanceled( Vector3 position) {
		// reset the touch up abilty to cover cases canceled gesture but pressed abilty would still be up after that
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for ( int i = 0; i < buttons.Length; i++) {
			ButtonState bs = buttons[i].GetComponent<ButtonState>();
			if ( bs != null) {
				bs.TouchUp();
			}
		}
	}
	#endregion

	
	// Implementation of LevelInfo interface
	public string GetAsString() {
		// Returns an empty string for every level.
		return string.Empty;
	}
	
	/// <summary>
	/// Restores both pause flags set by the pause button.
	/// </summary>
	public void ContinueFromPausedState() {
        
		m_playerControl1.Pause(false);
		m_bPause = false;
	}
	
	public void WorkOnBackgroundSounds() {
		if ( SoundManager.IsSoundEnabled()) {
			// Plays or stops the AudioSource on this GameObject to match the sound setting.
			audio.Play();
		} else {
			audio.Stop();
		}
	}
	
	public void OnApplicationQuit() {
		Utilities.EndSessionLog();
	}
	
	/// <summary>
	/// Resolves a T junction: 1 keeps the left branch and 2 keeps the right one, and the other
	/// side's roads go back to the pool. Any other value only clears the branch type records.
	/// </summary>
	public void TShapeTurnAreaArrivedTurning( int turnDirection) {
		
		// remove the extra roads, Like if you turned right remove the roads from left
		// and vice versa
		if ( turnDirection == 1) // left
		{
			// Deactivates the discarded roads but leaves their hurdles and powers in place; those
			// are freed later from the front of their lists.
			while( m_roadsRight.Count > 0) {
				GameObject rightRoad = (GameObject)m_roadsRight[0];
				ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)(rightRoad.GetComponent<RoadInfo>().m_type)];
				rightRoad.SetActive(false);
				roadsNotTmp.Add(rightRoad);
				m_roadsRight.RemoveAt(0);
			}
			
			// Appends the kept branch roads to the main path with their type records, so they age
			// out like any other road.
			while( m_roadsLeft.Count > 0) {
				GameObject leftRoad = (GameObject)m_roadsLeft[0];
				m_typesInserted.Add((int)(leftRoad.GetComponent<RoadInfo>().m_type));
				m_roads.Add(leftRoad);
				m_roadsLeft.RemoveAt(0);
			}
			
		}
		
		if ( turnDirection == 2) // right
		{
			while( m_roadsLeft.Count > 0) {
				GameObject leftRoad = (GameObject)m_roadsLeft[0];
				ArrayList roadsNotTmp = (ArrayList)m_roadsNotInGame[(int)(leftRoad.GetComponent<RoadInfo>().m_type)];
				leftRoad.SetActive(false);
				roadsNotTmp.Add(leftRoad);
				m_roadsLeft.RemoveAt(0);
			}
			
			while( m_roadsRight.Count > 0) {
				GameObject rightRoad = (GameObject)m_roadsRight[0];
				m_typesInserted.Add((int)(rightRoad.GetComponent<RoadInfo>().m_type));
				m_roads.Add(rightRoad);
				m_roadsRight.RemoveAt(0);
			}
		}
		
		// clear common data regardless of the turn possibilities
		m_typesInsertedLeft.Clear();
		m_typesInsertedRight.Clear();
		
	}
	
	public void AddGoldCoin(int nCoins) {
		// Adds to the count and refreshes the label; negative values are not rejected.
		m_goldCoinsCollected += nCoins;
		m_goldCoinsTM.text = string.Empty + m_goldCoinsCollected;
	}
	
	public int GetGoldCoinsCollected() {
		return m_goldCoinsCollected;
	}
	
	#region TGCustomAds Delegates
	
	/// <summary>
	/// Shows the interstitial only while the player is not ready, i.e. before running starts, and
	/// at most once per run of the application.
	/// </summary>
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds() {
		// Do Nothing
		if ( m_playerControl1.m_bReady == true) {
			
		} else {
			if ( m_bFullScreenAdsShown == false) { // show only once per seasion
                if (m_customAds != null)
                {
                    m_bFullScreenAdsShown = true;
                    m_customAds.ShowInterstitial();
                }
            }
        }
	}

	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds() {
		// Pauses only Update and leaves the player control untouched.
		m_bPause = true;
    }

	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds() {
		// Both ad callbacks set only m_bPause; the player control's own pause state is never
		// changed by them.
		m_bPause = m_loadPercentage < 100; // InitializeScene unpauses once the loading is done
		Debug.Log ("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}
	#endregion
}

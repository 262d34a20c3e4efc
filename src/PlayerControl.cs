/*
 * Runs the player character of an endless runner. Update counts down power timers, raises speed,
 * adds score, reads swipes and animates collected coins. FixedUpdate turns forward speed, tilt and
 * gravity into CharacterController movement and moves the skybox, shadow and follower along in x
 * and z. Trigger and controller-hit callbacks react to tagged objects: turn areas allow a 90°
 * turn, pickups start timed powers that borrow a PowerBar from a pool, and obstacles end the run.
 * ShowGameOver runs two seconds after a crash, saves score and achievement progress, then loads
 * the Leaderboard scene; nothing moves until SetReady and while paused.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The last movement action, kept in the public m_action. kNone is only the starting value.
/// SetRunningState sets kRunning, jumping and sliding set kSwipeUp and kSwipeDown, and a finished
/// turn in ApplyRotation sets kSwipeLeft or kSwipeRight.
/// </summary>
public enum PlayerSwipeAction
{
	kNone,
	kRunning,
	kSwipeUp,
	kSwipeDown,
	kSwipeLeft,
	kSwipeRight,
};

public class PlayerControl : MonoBehaviour
{
	/// <summary>
	/// Forward speed in units per second, copied into m_moveDirectionDefault.z by
	/// SetSpeedVariables. Update raises it by one every m_durationToIncreaseSpeed seconds, up to
	/// m_maxSpeed.
	/// </summary>
	public float m_speed 				= 17.0f;
	/// <summary>
	/// Used only as the divisor for animator speed, so it must not be zero. At m_speed 10 the
	/// animator runs at 10/7 ≈ 1.43.
	/// </summary>
	public float m_minSpeed				= 7.0f;
	public float m_maxSpeed				= 30.0f;
	/// <summary>
	/// Upper bound on animator speed. At the starting speed, 17/7 ≈ 2.43 is clamped to 2.0.
	/// </summary>
	public float m_maxAnimatorSpeed		= 2.0f;

	/// <summary>
	/// Longest time in seconds between touch-down and a move for the gesture to count as a swipe.
	/// </summary>
	public float m_swipeSensitivity		= 0.4f;
	/// <summary>
	/// Slide length in seconds, copied into m_slideTimeLeft when a slide starts.
	/// </summary>
	public float m_slidingSensitivity	= 1.0f;
	/// <summary>
	/// Upward velocity of a jump. Falls and crashes use half of it for a small hop.
	/// </summary>
	public float m_jumpSpeed			= 3.5f;
	public GameObject m_skybox 			= null;
	public GameObject m_shadow 			= null;
	public TextMesh m_scoreTextMesh		= null;

	public GameObject m_goldCoinAnimateTarget	= null;
	
	/// <summary>
	/// Subtracted from vertical velocity, scaled by the fixed timestep, on each FixedUpdate in
	/// which the player is not flying.
	/// </summary>
	private float m_gravity 			= 9.0f;
	
	/// <summary>
	/// Local-space velocity template. z is the forward speed, x is the tilt steering, and y is
	/// copied back from m_moveDirection each physics step.
	/// </summary>
	private Vector3 m_moveDirectionDefault 	= new Vector3(0, 0, 1f);
	/// <summary>
	/// World-space velocity passed to CharacterController.Move. Its y carries vertical speed from
	/// one physics step to the next.
	/// </summary>
	private Vector3 m_moveDirection 		= Vector3.zero;
	private Vector3 m_swipeStartPosition	= Vector3.zero;
	
	private CharacterController m_controller= null;
	private GameController m_gameController = null;
	private Animator m_animator				= null;
	
	/// <summary>
	/// True between mouse-down and mouse-up, so the mouse path feeds the cursor to TouchMovedAt
	/// every frame while the button is held.
	/// </summary>
	private bool m_bTrackMouse				= false;
	private float m_swipeStartTime			= 0;

	private Transform m_transform			= null;
	
	private Vector3 m_skyboxVector			= Vector3.zero;
	private Vector3 m_shadowVector			= Vector3.zero;
	
	/// <summary>
	/// True while inside a turn-area trigger and until a turn is made. While true, tilt steering is
	/// switched off.
	/// </summary>
	private bool m_bSwipeLeftAndRightEnabled= false;
	/// <summary>
	/// 0 means no pending turn, 1 means left (−90°) and 2 means right (+90°).
	/// </summary>
	private int m_swipeDirection			= 0;
	/// <summary>
	/// Time of the last horizontal swipe. ApplyRotation accepts it only for 0.8 seconds.
	/// </summary>
	private float m_swipeTime				= 0;
	
	private int m_score						= 0;
	/// <summary>
	/// The score last shown on the text mesh. It lags m_score by up to half a second and is the
	/// value saved as CurrentScore.
	/// </summary>
	private int m_lastScoreUpdate			= 0;
	
	private float m_scoreUpdateTimeOut		= 0.5f;
	
	/// <summary>
	/// Stays false until SetReady. Until then Update and FixedUpdate return at once.
	/// </summary>
	public bool m_bReady					= false;
	
	public PlayerSwipeAction m_action		= PlayerSwipeAction.kNone;

	private bool m_bTShapeTurn				= false;

	public GameObject m_jet					= null;
	
	public AudioClip m_hitWallAudioClip			= null;
	public AudioClip m_hitCycleAudioClip		= null;
	public AudioClip m_hitTrafficConesAudioClip	= null;
	public AudioClip m_hitJumpAudioClip			= null;
	public AudioClip m_hitSlideAudioClip		= null;
	public AudioClip m_goldCoinAudioClip		= null;
	public AudioClip m_turnAudioClip			= null;
	public AudioClip m_jumpSteppedAudioClip		= null;
	public AudioClip m_powerPickupAudioClip		= null;

	public GameObject m_magneticPowerTrigger	= null;

	/// <summary>
	/// Pool of inactive power bars. The Set…PowerBar methods take the first entry, and the
	/// Remove…PowerBar methods hide the bar and add it back at the end.
	/// </summary>
	private ArrayList m_powerBarsNotInGame			= new ArrayList();
	public PowerBar[] m_powerBarsLoaded				= null;
	private ArrayList m_powerBars					= new ArrayList();

	// magnetic power
	private bool m_bEnableMagneticPower				= false;
	/// <summary>
	/// Overwritten in IntializeBasedOnPurchases from m_initialMagneticPowerDuration according to
	/// the purchase level.
	/// </summary>
	private float m_durationOfMagneticPower			= 10;
	private float m_initialMagneticPowerDuration	= 20;
	private float m_timeMagneticPower				= 0;

	private bool m_bGameOver						= false;
	private bool m_bRotationNeedsToRestore 			= false;
	
	/// <summary>
	/// Coins the magnet is pulling toward the player. They have already been counted by
	/// AttractGoldCoin.
	/// </summary>
	private ArrayList m_goldCoinsToAttract			= new ArrayList();
	/// <summary>
	/// Collected coins flying toward m_goldCoinAnimateTarget. Each one is deactivated when it
	/// arrives.
	/// </summary>
	private ArrayList m_goldCoinsMoveAway			= new ArrayList();

	/// <summary>
	/// Scratch vector reused for every push applied to obstacles.
	/// </summary>
	private Vector3 forceVector 					= new Vector3 (1, 1, 1);

	/// <summary>
	/// Rotation saved when a slide starts. Running and jumping restore it when
	/// m_bRotationNeedsToRestore is set.
	/// </summary>
	private Quaternion m_rotationBeforeAnimation 	= Quaternion.identity;

	public GameObject m_playerBody					= null;
	public Material m_normalBodyMaterial			= null;
	public Material m_fastRunBodyMaterial			= null;

	/// <summary>
	/// FLYING POWER VARIABLES
	/// </summary>
	private float m_initialFlyingDuration			= 7;
	private float m_flyingDuration 					= 7;
	/// <summary>
	/// Counts down every Update and goes negative. A positive value means flying: no gravity, no
	/// obstacle hits, and automatic turns.
	/// </summary>
	private float m_flyingTimeLeft					= 0;
	private PowerBar m_flyingPowerBar				= null;

	/// <summary>
	/// FASTER RUN POWER VARIABLES
	/// </summary>
	private float m_initialFastRunDuration			= 7;
	/// <summary>
	/// Overwritten at Start from m_initialFastRunDuration when the purchase level is 0 to 5. For
	/// any other level it keeps this declared value.
	/// </summary>
	private float m_fastRunDuration 				= 10;
	private float m_fastRunTimeLeft					= 0;
	private PowerBar m_magnetPowerBar				= null;
	private PowerBar m_scoreMultiplierBar			= null;
	private PowerBar m_fastRunPowerBar				= null;

	/// <summary>
	/// Set by a jump and cleared when the landing sound plays, so landing makes a sound only after
	/// a jump.
	/// </summary>
	private bool m_bJumpedForPlayingSound			= false;

	/// <summary>
	/// These counts are checked against achievement requirements in ShowGameOver.
	/// </summary>
	private int m_nFlyingPowersCollected			= 0;
	private int m_nMagnetPowersCollected			= 0;

	/// <summary>
	/// 2X SCORE MULTIPLIER
	/// </summary>
	private float m_scoreMultiplierPowerTimeLeft		= 0;
	/// <summary>
	/// Used both to reset the 2X timer and as the denominator for its bar fill.
	/// </summary>
	private float m_scoreMulitplierPowerDuration		= 10;

	/// <summary>
	/// Seconds between speed increases. m_timeToIncreaseSpeed counts down from this value.
	/// </summary>
	private float m_durationToIncreaseSpeed		= 20;
	private float m_timeToIncreaseSpeed			= 20;

	private float m_scoreMultiplier				= 1;
	/// <summary>
	/// Set to m_speed at Start, then incremented with it every ramp step, but never clamped. It
	/// scales score per second.
	/// </summary>
	private float m_speedMultiplier				= 1;

	/// <summary>
	/// Coins credited per pickup, from 1 at purchase level 0 to 6 at level 5.
	/// </summary>
	private int m_nCoinValue					= 1;
	/// <summary>
	/// 1 normally and 2 while the 2X score power is active.
	/// </summary>
	private float m_scoreMultiplierPower		= 1;

	private bool m_bScoreMultiplierPowerEnabled	= false;

	/// <summary>
	/// FAST INVISIBLE POWER
	/// </summary>
	private float m_fullSpeedOnPower			= 20;
	/// <summary>
	/// True while the fast-run power lasts. It makes the player pass through obstacles and turn
	/// automatically.
	/// </summary>
	private bool m_bEnableFastRun				= false;
	/// <summary>
	/// During the last 2 seconds of fast run, SetSpeedVariables is allowed again and swipes are
	/// read again.
	/// </summary>
	private float m_minmumToEnableSpeedVariablesWhenFastRun		= 2;

	/// <summary>
	/// Counts down every Update. A positive value means obstacle hits are ignored.
	/// </summary>
	private float m_slideTimeLeft				= 0;

	/// <summary>
	/// The next achievement to complete, or null when all are done. It is judged in ShowGameOver.
	/// </summary>
	private Achievement m_currentAchievement	= null;

	private bool m_bPause						= false;

	/// <summary>
	/// Caches components and applies purchase upgrades before anything runs. SetSpeedVariables
	/// needs m_animator, so it must come after GetComponent&lt;Animator&gt;.
	/// </summary>
	void Start ()
	{
		m_playerBody.renderer.material = m_normalBodyMaterial;

		// Keeps the follower's starting height. FixedUpdate overwrites only x and z.
		m_followerPosition = m_follower.transform.position;
		IntializeBasedOnPurchases();

		m_gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		// Ties the score rate to the starting speed. At 17 and no upgrades, score grows by about
		// 1700 per second.
		m_speedMultiplier = m_speed;
		
		m_controller = GetComponent<CharacterController>();
		m_animator = GetComponent<Animator>();
		m_transform = transform;
		
		m_skyboxVector = m_skybox.transform.position;
		m_shadowVector = m_shadow.transform.position;

		m_jet.SetActive(false);

		m_magneticPowerTrigger.SetActive(false);

		// Applies m_speed to the animator and forward motion before the first frame.
		SetSpeedVariables();

		for (int i = 0; i < m_powerBarsLoaded.Length; i++)
		{
			PowerBar powerBarTemp = m_powerBarsLoaded[i];
			powerBarTemp.gameObject.SetActive(false);
			m_powerBarsNotInGame.Add(powerBarTemp);
		}

		m_timeToIncreaseSpeed = m_durationToIncreaseSpeed;

		// The key stores the index of the last completed achievement, and −1 means none. With no
		// key, entry 0 becomes the target. If the stored value is 4 and the list has 5 entries, 5
		// < 5 fails and m_currentAchievement stays null.
		int nNumberOfaAchievementsCompleted = PreviewLabs.PlayerPrefs.GetInt("AchievementsCompleted", -1);
		if ((nNumberOfaAchievementsCompleted + 1) < Achievements.Instance.m_list.Count)
			m_currentAchievement = (Achievement)Achievements.Instance.m_list[nNumberOfaAchievementsCompleted + 1];
	}


	/// <summary>
	/// Turns purchase levels into power durations and multipliers. Levels 1 to 4 add 25% of the
	/// base per level, and level 5 adds 200%. With a flying base of 7, level 2 gives 7 + 350/100 =
	/// 10.5 seconds and level 5 gives 21. Levels outside 0 to 5 match no case, so the field keeps
	/// its current value.
	/// </summary>
	private void IntializeBasedOnPurchases()
	{
		// flying power 
		Purchase purchaseFlyingPower = Purchases.Instance.GetFillFlyingPowerPurchase(0);
		switch (purchaseFlyingPower.m_currentLevel)
		{
		case 0:
			m_flyingDuration = m_initialFlyingDuration;
			break;
		case 1:
			m_flyingDuration = m_initialFlyingDuration + ((m_initialFlyingDuration * 25) / 100);
			break;
		case 2:
			m_flyingDuration = m_initialFlyingDuration + ((m_initialFlyingDuration * 50) / 100);
			break;
		case 3:
			m_flyingDuration = m_initialFlyingDuration + ((m_initialFlyingDuration * 75) / 100);
			break;
		case 4:
			m_flyingDuration = m_initialFlyingDuration + ((m_initialFlyingDuration * 100) / 100);
			break;
		case 5:
			m_flyingDuration = m_initialFlyingDuration + ((m_initialFlyingDuration * 200) / 100);
			break;
		}
	
		// Faster run power
		Purchase purchaseFastInvisiblePower = Purchases.Instance.GetFillFastInvisiblePowerPurchase(0);
		switch (purchaseFastInvisiblePower.m_currentLevel)
		{
		case 0:
			m_fastRunDuration = m_initialFastRunDuration;
			break;
		case 1:
			m_fastRunDuration = m_initialFastRunDuration + ((m_initialFastRunDuration * 25) / 100);
			break;
		case 2:
			m_fastRunDuration = m_initialFastRunDuration + ((m_initialFastRunDuration * 50) / 100);
			break;
		case 3:
			m_fastRunDuration = m_initialFastRunDuration + ((m_initialFastRunDuration * 75) / 100);
			break;
		case 4:
			m_fastRunDuration = m_initialFastRunDuration + ((m_initialFastRunDuration * 100) / 100);
			break;
		case 5:
			m_fastRunDuration = m_initialFastRunDuration + ((m_initialFastRunDuration * 200) / 100);
			break;
		}

		// magnet power duration
		Purchase purchaseMegnetPower = Purchases.Instance.GetFillMagnetPowerPurchase(0);
		switch (purchaseMegnetPower.m_currentLevel)
		{
		case 0:
			m_durationOfMagneticPower = m_initialMagneticPowerDuration;
			break;
		case 1:
			m_durationOfMagneticPower = m_initialMagneticPowerDuration + ((m_initialMagneticPowerDuration * 25) / 100);
			break;
		case 2:
			m_durationOfMagneticPower = m_initialMagneticPowerDuration + ((m_initialMagneticPowerDuration * 50) / 100);
			break;
		case 3:
			m_durationOfMagneticPower = m_initialMagneticPowerDuration + ((m_initialMagneticPowerDuration * 75) / 100);
			break;
		case 4:
			m_durationOfMagneticPower = m_initialMagneticPowerDuration + ((m_initialMagneticPowerDuration * 100) / 100);
			break;
		case 5:
			m_durationOfMagneticPower = m_initialMagneticPowerDuration + ((m_initialMagneticPowerDuration * 200) / 100);
			break;
		}

		// coins multiplier
		Purchase purchaseCoinMultiplier = Purchases.Instance.GetFillCoinsMultiplierPurchase(0);
		// Coin value and score multiplier are simply the purchase level plus one.
		switch (purchaseCoinMultiplier.m_currentLevel)
		{
		case 0:
			m_nCoinValue = 1;
			break;
		case 1:
			m_nCoinValue = 2;
			break;
		case 2:
			m_nCoinValue = 3;
			break;
		case 3:
			m_nCoinValue = 4;
			break;
		case 4:
			m_nCoinValue = 5;
			break;
		case 5:
			m_nCoinValue = 6;
			break;
		}
		 
		// score multiplier power
		Purchase purchaseScoreMultiplier = Purchases.Instance.GetFillScoreMultiplierPurchase(0);
		switch (purchaseScoreMultiplier.m_currentLevel)
		{
		case 0:
			m_scoreMultiplier = 1;
			break;
		case 1:
			m_scoreMultiplier = 2;
			break;
		case 2:
			m_scoreMultiplier = 3;
			break;
		case 3:
			m_scoreMultiplier = 4;
			break;
		case 4:
			m_scoreMultiplier = 5;
			break;
		case 5:
			m_scoreMultiplier = 6;
			break;
		}
	}

	/// <summary>
	/// Pushes m_speed into animator speed and forward speed. The guard stops it from overriding
	/// m_fullSpeedOnPower during most of a fast run, and from restarting motion after a crash. An
	/// expired fast-run timer is negative, so it passes the check.
	/// </summary>
	void SetSpeedVariables()
	{
		if (m_fastRunTimeLeft <= m_minmumToEnableSpeedVariablesWhenFastRun && m_bGameOver == false)
		{
			// For example, at m_speed 12, 12/7 ≈ 1.71, which is below the 2.0 cap, so the
			// animation plays at 1.71×.
			float animatorSpeed		= m_speed / m_minSpeed;
			if (animatorSpeed > m_maxAnimatorSpeed)
				animatorSpeed = m_maxAnimatorSpeed;
			m_animator.speed 		= animatorSpeed;
			m_moveDirectionDefault.z= m_speed;
		}
	}
	
	/// <summary>
	/// Frame logic in this order: timers, speed ramp, power expiry, animator-state exits, score,
	/// input, magnet, and finally coin animation.
	/// </summary>
	void Update()
	{
		if (m_bReady == false || m_bPause)
			return;
		
		// These timers decrease without bound. Each check below treats any negative value as
		// expired.
		m_slideTimeLeft -= Time.deltaTime;
		m_flyingTimeLeft -= Time.deltaTime;
		m_fastRunTimeLeft -= Time.deltaTime;
		m_timeToIncreaseSpeed -= Time.deltaTime;
		m_scoreMultiplierPowerTimeLeft -= Time.deltaTime;

		// Every 20 seconds speed rises by 1. For example, 17 becomes 18 after 20 seconds, and the
		// speed stops at 30. The score multiplier keeps rising after the cap.
		if (m_timeToIncreaseSpeed < 0)
		{
			m_timeToIncreaseSpeed = m_durationToIncreaseSpeed;
			m_speedMultiplier++;
			m_speed++;

			if (m_speed > m_maxSpeed)
			{
				m_speed = m_maxSpeed;
			}

			SetSpeedVariables();
		}

		// SCORE MULTIPLIER UPDATE
		if (m_bScoreMultiplierPowerEnabled)
		{
			// The fill is the percentage of time left. With 5 of 10 seconds left the bar shows 50.
			if (m_scoreMultiplierBar != null)
				m_scoreMultiplierBar.SetFillPercentage ((m_scoreMultiplierPowerTimeLeft / m_scoreMulitplierPowerDuration) * 100);

			if (m_scoreMultiplierPowerTimeLeft < 0)
			{
				m_bScoreMultiplierPowerEnabled = false;
				m_scoreMultiplierPower = 1;
				Remove2XScoreMultiplierPowerBar();
			}
		}

		// FAST RUN UPDATE
		if (m_bEnableFastRun)
		{
			// On expiry, normal speed, obstacle collisions and the normal body material are
			// restored, and the bar goes back to the pool.
			if (m_fastRunTimeLeft < 0)
			{
				m_bEnableFastRun = false;
				SetSpeedVariables();
				RemoveFastRunPowerBar();

				m_magneticPowerTrigger.GetComponent<MagneticPowerTrigger>().SetMakeObstaclesTrigger(false);
				m_playerBody.renderer.material = m_normalBodyMaterial;
			}
			else if (m_fastRunTimeLeft < m_minmumToEnableSpeedVariablesWhenFastRun)
			{
				// With under 2 seconds left, forward speed drops from m_fullSpeedOnPower back to
				// m_speed before fast run officially ends.
				SetSpeedVariables();
			}

			if (m_fastRunPowerBar != null)
				m_fastRunPowerBar.SetFillPercentage ((m_fastRunTimeLeft / m_fastRunDuration) * 100);
		}

		
		// Animator states are leaving points. A jump ends once the controller is grounded, a slide
		// ends when its timer runs out, and flying ends when its timer goes negative.
		AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
		if (info.IsName("Base Layer.Jumping") && m_controller.isGrounded)
		{
			PlayJumpSteppedSound();
			SetRunningState();
		}
		else if (info.IsName("Base Layer.Sliding"))
		{
			if (m_slideTimeLeft <= 0)
			{
				SetRunningState();
			}
		}
		else if (info.IsName("Base Layer.Flying"))
		{
			if (m_flyingTimeLeft > 0 && m_flyingPowerBar != null)
				m_flyingPowerBar.SetFillPercentage ((m_flyingTimeLeft / m_flyingDuration) * 100);

			// A downward swipe sets the timer to 0, so the decrement at the top of the next Update
			// makes it negative and flying ends here.
			if (m_flyingTimeLeft < 0)
			{
				m_jet.SetActive(false);
				SetRunningState();
				RemoveFlyingPowerBar();
				
				m_magneticPowerTrigger.GetComponent<MagneticPowerTrigger>().SetMakeObstaclesTrigger(false);
			}
		}
		
		// Score per frame is deltaTime × 100 × speed multiplier × purchase multiplier × 2X power,
		// truncated. At 0.016 s, 17, 1 and 1 that is 27.2, so 27 is added. With level 1 and 2X
		// active it is 108.8, so 108.
		if (m_bGameOver == false)
			m_score += (int)((Time.deltaTime * 100) * m_speedMultiplier * m_scoreMultiplier * m_scoreMultiplierPower);
		
		// Refreshes the text mesh only twice a second.
		m_scoreUpdateTimeOut -= Time.deltaTime;
		if (m_scoreUpdateTimeOut <= 0)
		{
			m_scoreUpdateTimeOut = 0.5f;
			m_scoreTextMesh.text = "" + m_score;
			m_lastScoreUpdate = m_score;
		}

		HandleTouchActions();

		if (m_bEnableMagneticPower)
		{
			m_timeMagneticPower -= Time.deltaTime;
			if (m_timeMagneticPower > 0 && m_magnetPowerBar != null)
				m_magnetPowerBar.SetFillPercentage ((m_timeMagneticPower / m_durationOfMagneticPower) * 100);

			if (m_timeMagneticPower < 0)
			{
				m_bEnableMagneticPower = false;
				RemoveMagnetPowerBar();

				m_gameController.m_bAlwaysEnableCoins = false;
			}
		}

		// Each frame a coin moves 5% of its remaining distance toward its target, so a coin 10
		// units away is 9.5 units away after one frame. Within 0.1 it is hidden and removed, and
		// i-- keeps the next coin from being skipped.
		for (int i = 0; i < m_goldCoinsMoveAway.Count; i++)
		{
			GameObject goldCoin = (GameObject)m_goldCoinsMoveAway[i];

			Vector3 vToGo = goldCoin.GetComponent<GoldCoin>().m_dest;
			goldCoin.transform.position = Vector3.Lerp(goldCoin.transform.position, vToGo, 0.05f);
			if (Vector3.Distance(goldCoin.transform.position, vToGo) < 0.1f)
			{
				goldCoin.SetActive(false);
				m_goldCoinsMoveAway.RemoveAt(i);
				i--;
				continue;
			}
		}

		if (m_goldCoinsToAttract.Count > 0)
		{
			for (int i = 0; i < m_goldCoinsToAttract.Count; i++)
			{
				GameObject goldCoin = (GameObject)m_goldCoinsToAttract[i];

				// Pulls 10% of the remaining distance per frame. Within 1 unit the coin is handed
				// to the fly-away list and is not counted again.
				goldCoin.transform.position = Vector3.Lerp(goldCoin.transform.position, m_transform.position, 0.1f);
					
				if (Vector3.Distance(goldCoin.transform.position, m_transform.position) < 1)
				{
					goldCoin.GetComponent<GoldCoin>().m_shadow.SetActive(false);
					goldCoin.GetComponent<GoldCoin>().m_dest = m_goldCoinAnimateTarget.transform.position;
					m_goldCoinsMoveAway.Add(goldCoin);
					m_goldCoinsToAttract.RemoveAt(i);
					i--;
					continue;
				}
			}
		}
	}

	public GameObject m_follower = null;

	/// <summary>
	/// Builds velocity in local space, turns it into world space by the player's facing, applies
	/// gravity or the flying hover, then moves and drags the follow objects.
	/// </summary>
	void FixedUpdate()
	{
		if (m_bReady == false || m_bPause)
			return;

		{
			// Copies vertical speed in so that it survives the conversion to world space.
			m_moveDirectionDefault.y = m_moveDirection.y;
			
			// Tilt steering works only outside turn areas and while moving forward.
			if (m_bSwipeLeftAndRightEnabled == false && m_moveDirectionDefault.z > 0)
			{
				Vector3 accell			= Vector3.zero;
				accell.x				= Input.acceleration.x;
				
				// Clamps tilt to length 1, so sideways speed is at most 700 × timestep.
				if( accell.sqrMagnitude > 1 )
				{
					accell.Normalize();
				}
				
				// For example, a tilt of 0.3 with a 0.02 step gives 0.3 × 14 = 4.2 units per
				// second sideways.
				accell *= Time.deltaTime * 700;
				
				m_moveDirectionDefault.x= accell.x;
			}
			else
			{
				m_moveDirectionDefault.x = 0;
			}
			
			m_moveDirection = transform.TransformDirection(m_moveDirectionDefault);
			
			// Gravity takes 9 × 0.02 = 0.18 from vertical speed per 0.02 step, so a 3.5 jump rises
			// for about 19 steps. While flying, vertical speed is held at 0.
			if (m_flyingTimeLeft <= 0)
			{
				m_moveDirection.y -= m_gravity * Time.deltaTime;
			}
			else
			{
				m_moveDirection.y = 0;
			}
		}
		
		m_controller.Move(m_moveDirection * Time.deltaTime);
		
		// The skybox, shadow and follower follow the player in x and z but keep their own height.
		m_skyboxVector.x = m_transform.position.x;
		m_skyboxVector.z = m_transform.position.z;
		
		m_skybox.transform.position = m_skyboxVector;
		
		m_shadowVector.x = m_transform.position.x;
		m_shadowVector.z = m_transform.position.z;
		
		m_shadow.transform.position = m_shadowVector;

		m_followerPosition.x = m_transform.position.x;
		m_followerPosition.z = m_transform.position.z;

		m_follower.transform.position = m_followerPosition;
		m_follower.transform.rotation = m_transform.rotation;
	}

	/// <summary>
	/// On touch platforms only the first touch is read, and its phase is sent to the matching
	/// handler. Elsewhere the left mouse button stands in for touch.
	/// </summary>
	private void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.Android ||
		    Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.WP8Player)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					TouchMovedAt(Input.GetTouch(0).position);
				}
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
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
				m_bTrackMouse = true;
			}
		
			if (Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
				m_bTrackMouse = false;
			}
		
			// Runs every frame while the button is held, including the frame of release.
			if (m_bTrackMouse)
			{
				TouchMovedAt(Input.mousePosition);
			}
		}
	}
	
	/// <summary>
	/// Records the swipe origin only while moving forward. After a crash sets forward speed to 0,
	/// the old start time makes later gestures too slow to count.
	/// </summary>
	private void TouchDownAt(Vector3 position)
	{
		if (m_moveDirectionDefault.z != 0)
		{
			m_swipeStartPosition = position;
			m_swipeStartTime = Time.time;
		}
	}

	private void TouchMovedAt(Vector3 position)
	{
		CheckForSwipe(position);
	}

	/// <summary>
	/// A swipe needs under 0.4 seconds since touch-down and more than 5 pixels of travel. The
	/// larger axis of travel decides between vertical and horizontal. Swipes are ignored while more
	/// than 2 seconds of fast run remain.
	/// </summary>
	private void CheckForSwipe(Vector3 position)
	{
		if (m_bPause)
			return;

		if (m_fastRunTimeLeft > m_minmumToEnableSpeedVariablesWhenFastRun)
			return;
		
		if ((Time.time - m_swipeStartTime) < m_swipeSensitivity && 
		    Mathf.Abs(Vector3.Distance(m_swipeStartPosition, position)) > 5)
		{
			// Zeroing the start time lets a gesture fire only once. Later moves fail the time test
			// because Time.time − 0 is no longer under 0.4.
			m_swipeStartTime = 0;
			
			// For example, going from (100,300) to (110,200) in 0.2 s gives dy 100 > dx 10. The
			// start y is greater, which is a downward swipe in screen space, so the player slides
			// or stops flying.
			if (Mathf.Abs(m_swipeStartPosition.y - position.y) > Mathf.Abs(m_swipeStartPosition.x - position.x))
			{
				if (m_swipeStartPosition.y > position.y)
				{
					if (m_flyingTimeLeft > 0)
					{
						m_flyingTimeLeft = 0;
					}
					else
					{
						SetSlidingState();	
					}
				}
				else
				{
					SetJumpingState();
				}
			}
			else
			{
				// A horizontal swipe is always remembered. Outside a turn area it can still be
				// used by ApplyRotation when a turn area is entered within 0.8 seconds.
				if (m_swipeStartPosition.x > position.x)
				{
					m_swipeTime = Time.time;
					m_swipeDirection = 1;
				}
				else
				{
					m_swipeTime = Time.time;
					m_swipeDirection = 2;
				}
				
				if (m_bSwipeLeftAndRightEnabled)
				{
					ApplyRotation();
					m_bSwipeLeftAndRightEnabled = false;
				}	
			}
		}
	}
	
	private void TouchUpAt(Vector3 position)
	{
		CheckForSwipe(position);
	}
	
	/// <summary>
	/// Turns 90° for the pending direction if the window is open, the swipe is under 0.8 seconds
	/// old and the run is not over.
	/// </summary>
	private void ApplyRotation()
	{
		if (m_bGameOver == false && m_bSwipeLeftAndRightEnabled && (Time.time - m_swipeTime) < 0.8f)
		{
			if (m_swipeDirection == 1)
			{
				transform.Rotate(Vector3.up * -90);
				m_action = PlayerSwipeAction.kSwipeLeft;
				PlayTurnSound();
			}
			else if (m_swipeDirection == 2)
			{
				transform.Rotate(Vector3.up * 90);
				m_action = PlayerSwipeAction.kSwipeRight;
				PlayTurnSound();
			}

			// Snaps near-cardinal headings within ±10° to exactly 90, 180 or 270, so 89.7 becomes
			// 90. This also zeroes x and z rotation.
			if (transform.eulerAngles.y > 80 && transform.eulerAngles.y < 100)
				transform.eulerAngles = new Vector3(0, 90, 0);

			else if (transform.eulerAngles.y > 170 && transform.eulerAngles.y < 190)
				transform.eulerAngles = new Vector3(0, 180, 0);

			else if (transform.eulerAngles.y > 260 && transform.eulerAngles.y < 280)
				transform.eulerAngles = new Vector3(0, 270, 0);

			// At a T-junction the game controller is told which way the player went.
			if (m_bTShapeTurn)
			{
				m_gameController.TShapeTurnAreaArrivedTurning(m_swipeDirection);
			}

			// Clears the pending direction so the same swipe cannot turn twice.
			m_swipeDirection = 0;
		}
	}
	
	private void TouchCanceled(Vector3 position)
	{
		TouchUpAt(position);
	}
	
	/// <summary>
	/// Handles every trigger tag the player passes through: turns, falls, coins, power pickups and
	/// obstacles.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "TurnArea")
		{
			m_bSwipeLeftAndRightEnabled = true;
			// While flying or fast running, the turn is automatic. A west exit on the road piece
			// means left, anything else means right. The timestamp is set to now so
			// ApplyRotation's 0.8-second check passes.
			if (m_flyingTimeLeft > 0 || m_bEnableFastRun)
			{
				GameObject go = other.gameObject.transform.parent.gameObject;
				RoadInfo ri = go.GetComponent<RoadInfo>();
				if (ri.m_exit[0] == Direction.kWest)
					m_swipeDirection = 1;
				else
					m_swipeDirection = 2;
				m_swipeTime = Time.time;
			}
				
			ApplyRotation();
		}
		else if (other.tag == "TShapeTurnArea")
		{
			m_bSwipeLeftAndRightEnabled = true;
			m_bTShapeTurn = true;

			if (m_flyingTimeLeft > 0 || m_bEnableFastRun)
			{
				GameObject go = other.gameObject.transform.parent.gameObject;
				RoadInfo ri = go.GetComponent<RoadInfo>();
				// At a T-junction the automatic turn takes one exit picked by
				// TGUnityUtilities.RandomNumber.
				int nDir = TGUnityUtilities.RandomNumber(0, ri.m_exit.Length - 1);
				if (ri.m_exit[nDir] == Direction.kWest)
					m_swipeDirection = 1;
				else
					m_swipeDirection = 2;
				m_swipeTime = Time.time;
			}
			
			ApplyRotation();
		}
		else if (other.tag == "FallOverArea")
		{
			FallDown();
		}
		else if (other.tag == "FallOverArea2")
		{
			FallDown();
		}
		else if (other.tag == "GoldCoin")
		{
			// A coin is not counted twice. It counts only if it is not already flying away and no
			// coin with the same name is being pulled by the magnet, since AttractGoldCoin has
			// already counted those.
			bool bAlreadyAdded = m_goldCoinsMoveAway.Contains(other.gameObject);

			if (m_goldCoinsToAttract.Count > 0)
			{
				for (int i = 0; i < m_goldCoinsToAttract.Count; i++)
				{
					GameObject go = (GameObject)m_goldCoinsToAttract[i];
					if (go.name == other.name)
					{
						bAlreadyAdded = true;
						break;
					}
				}
			}

			if (bAlreadyAdded == false)
			{
				PlayGoldCoinSound();
				m_gameController.AddGoldCoin(m_nCoinValue);
				other.gameObject.GetComponent<GoldCoin>().m_shadow.SetActive(false);
				other.gameObject.GetComponent<GoldCoin>().m_dest = m_goldCoinAnimateTarget.transform.position;
				m_goldCoinsMoveAway.Add(other.gameObject);
			}
		}
		else if (other.tag == "MagnetPower")
		{
			PlayPowerPickupSound();
			other.gameObject.SetActive(false);

			m_bEnableMagneticPower = true;
			// Picking up another magnet restarts the full duration. The bar is taken from the pool
			// only if none is shown.
			m_timeMagneticPower = m_durationOfMagneticPower;

			SetMagentPowerBar();
			// While the magnet lasts, this tells the game controller to keep coins enabled, and
			// expiry in Update resets it.
			m_gameController.m_bAlwaysEnableCoins = true;

			m_nMagnetPowersCollected++;
		}
		else if (other.tag == "FlyingPower")
		{
			PlayPowerPickupSound();
			other.gameObject.SetActive(false);

			SetFlyingState();

			m_nFlyingPowersCollected++;
		}
		else if (other.tag == "ScoreMultiplierPower")
		{
			Debug.Log("Got ScoreMultiplierPower");

			PlayPowerPickupSound();
			other.gameObject.SetActive(false);
			// Picking up another 2X power resets its timer to full but does not stack beyond 2.
			m_scoreMultiplierPower = 2;
			m_scoreMultiplierPowerTimeLeft = m_scoreMulitplierPowerDuration;
			m_bScoreMultiplierPowerEnabled = true;

			Set2XScoreMultiplierPowerBar();
		}
		else if (other.tag == "FastInvisiblePower")
		{
			PlayPowerPickupSound();
			other.gameObject.SetActive(false);
			m_bEnableFastRun = true;
			// Sets forward speed directly, bypassing SetSpeedVariables. The guard in that method
			// keeps this value until 2 seconds remain.
			m_moveDirectionDefault.z = m_fullSpeedOnPower;
			m_fastRunTimeLeft = m_fastRunDuration;
			SetFastRunPowerBar();

			// Obstacle collisions are turned into triggers during fast run, and again during
			// flying in SetFlyingState.
			m_magneticPowerTrigger.GetComponent<MagneticPowerTrigger>().SetMakeObstaclesTrigger(true);
			m_playerBody.renderer.material = m_fastRunBodyMaterial;
		}
		else if (other.tag == "ObstacleHead" || other.tag == "ObstacleLeg")
		{
			// Obstacle hits are ignored while flying, while the slide timer is running, during
			// fast run, or while the animator is still in the Sliding state.
			if (m_flyingTimeLeft > 0 || m_slideTimeLeft > 0 || m_bEnableFastRun)
				return;

			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Base Layer.Sliding") == false)
			{
				SetFallDownState();
				Invoke("ShowGameOver", 2);
			}
		}
		else if (other.tag == "Barricade1")
		{
			if (m_bEnableFastRun)
				return;

			// Knocks a loose barricade over. Making it solid and giving it gravity lets the force
			// push it away along its own axis, −x here and +z for Barricade2 and Bicycle.
			if (other.rigidbody != null)
			{
				other.isTrigger = false;
				other.rigidbody.useGravity = true;
				forceVector.x = -200;
				forceVector.y = 0;
				forceVector.z = 0;
				other.rigidbody.AddForce(other.transform.TransformDirection(forceVector));
			}

			SetFallFrontState();
			
			PlayHitTrafficConesSound();
			
			Invoke("ShowGameOver", 2);
		}
		else if (other.tag == "Barricade2")
		{
			if (m_bEnableFastRun)
				return;

			if (other.rigidbody != null)
			{
				other.isTrigger = false;
				other.rigidbody.useGravity = true;
				forceVector.x = 0;
				forceVector.y = 0;
				forceVector.z = 200;
				other.rigidbody.AddForce(other.transform.TransformDirection(forceVector));
			}

			SetFallFrontState();
			
			PlayHitTrafficConesSound();
			
			Invoke("ShowGameOver", 2);
		}
		else if (other.tag == "Bicycle")
		{
			if (m_bEnableFastRun)
				return;

			if (other.rigidbody != null)
			{
				other.isTrigger = false;
				other.rigidbody.useGravity = true;
				forceVector.x = 0;
				forceVector.y = 0;
				forceVector.z = 200;
				other.rigidbody.AddForce(other.transform.TransformDirection(forceVector));
			}

			SetFallFrontState();
			
			PlayHitCycleSound();
			
			Invoke("ShowGameOver", 2);
		}
		return;
	}
	
	/// <summary>
	/// Leaving a turn area closes the turn window. Leaving a fall area also triggers a fall.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "TurnArea")
		{
			m_bSwipeLeftAndRightEnabled = false;
		}
		else if (other.tag == "TShapeTurnArea")
		{
			m_bSwipeLeftAndRightEnabled = false;
			m_bTShapeTurn = false;
		}
		else if (other.tag == "FallOverArea")
		{
			FallDown();
		}
		else if (other.tag == "FallOverArea2")
		{
			FallDown();
		}
		return;
	}
	
	/// <summary>
	/// Handles solid collisions with the same tags as the triggers, using a stronger 1000 push. The
	/// game-over guard stops repeated contacts in later frames from acting again.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (m_bEnableFastRun || m_flyingTimeLeft > 0 || m_bGameOver)
			return;

		if (hit.collider.tag == "ObstacleHead")
		{
			Debug.Log("OnControllerColliderHit: " + hit.collider.tag);
			SetFallDownState();
			Invoke("ShowGameOver", 2);
		}
		else if (hit.collider.tag == "ObstacleLeg")
		{
			Debug.Log("OnControllerColliderHit: " + hit.collider.tag);
			SetFallDownState();
			Invoke("ShowGameOver", 2);
		}
		else if (hit.collider.tag == "Barricade1")
		{
			if (hit.collider.rigidbody != null)
			{
				forceVector.x = -1000;
				forceVector.y = 0;
				forceVector.z = 0;
				hit.collider.rigidbody.AddForce(hit.collider.transform.TransformDirection(forceVector));
			}
			Debug.Log("OnControllerColliderHit: " + hit.collider.tag);
			SetFallFrontState();
			
			PlayHitTrafficConesSound();
			
			Invoke("ShowGameOver", 2);
		}
		else if (hit.collider.tag == "Barricade2")
		{
			if (hit.collider.rigidbody != null)
			{
				forceVector.x = 0;
				forceVector.y = 0;
				forceVector.z = 1000;
				hit.collider.rigidbody.AddForce(hit.collider.transform.TransformDirection(forceVector));
			}
			Debug.Log("OnControllerColliderHit: " + hit.collider.tag);
			SetFallFrontState();
			
			PlayHitTrafficConesSound();
			
			Invoke("ShowGameOver", 2);
		}
		else if (hit.collider.tag == "Bicycle")
		{
			if (hit.collider.rigidbody != null)
			{
				forceVector.x = 0;
				forceVector.y = 0;
				forceVector.z = 1000;
				hit.collider.rigidbody.AddForce(hit.collider.transform.TransformDirection(forceVector));
			}
			Debug.Log("OnControllerColliderHit: " + hit.collider.tag);
			SetFallFrontState();
			
			PlayHitCycleSound();
			
			Invoke("ShowGameOver", 2);
		}
	}
	
	/// <summary>
	/// Used by fall areas. It detaches the camera's SmoothFollow target, sets animator state 5,
	/// hides the shadow, and ends the run without the guard the other crash methods use.
	/// </summary>
	private void FallDown()
	{
		m_moveDirection.z = 0;
		m_moveDirection.y = m_jumpSpeed / 2;

		Camera.main.GetComponent<SmoothFollow>().target = null;
		m_animator.SetInteger("RunningState", 5);
		m_shadow.SetActive(false);
		
		m_bGameOver = true;
		Invoke("ShowGameOver", 2);
	}
	
	/// <summary>
	/// Persists the run and moves to the Leaderboard scene. The saved score is the last displayed
	/// value, while achievements are judged on the live m_score.
	/// </summary>
	private void ShowGameOver()
	{
		PreviewLabs.PlayerPrefs.SetString("CurrentScore", "" + m_lastScoreUpdate);
		PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 1);

        // Credits the coins collected this run to the "gold" balance.
        Unibiller.CreditBalance("gold", m_gameController.GetGoldCoinsCollected());
		
		if (m_currentAchievement != null)
		{
			bool bCurrentAchievementComplete = false;
			
			// Only the first positive requirement is checked, in the order score, coins, distance,
			// flying powers, magnet powers. For example, a score requirement of 5000 with an
			// m_score of 6200 completes the achievement.
			if (m_currentAchievement.m_scoreRequired > 0)
			{
				if (m_score >= m_currentAchievement.m_scoreRequired)
					bCurrentAchievementComplete = true;
			}
			else if (m_currentAchievement.m_coinsRequired > 0)
			{
				if (m_gameController.GetGoldCoinsCollected() >= m_currentAchievement.m_coinsRequired)
					bCurrentAchievementComplete = true;
			}
			else if (m_currentAchievement.m_distanceRequired > 0)
			{
			}
			else if (m_currentAchievement.m_flyingPowerRequired > 0)
			{
				if (m_nFlyingPowersCollected >= m_currentAchievement.m_flyingPowerRequired)
					bCurrentAchievementComplete = true;
			}
			else if (m_currentAchievement.m_magnetPowerRequired > 0)
			{
				if (m_nMagnetPowersCollected >= m_currentAchievement.m_magnetPowerRequired)
					bCurrentAchievementComplete = true;
			}
			
			if (bCurrentAchievementComplete)
			{
				PreviewLabs.PlayerPrefs.SetBool("NewAchievementDone", true);
				PreviewLabs.PlayerPrefs.SetInt("AchievementsCompleted", m_currentAchievement.m_index);
			}
			
		}
		
		PreviewLabs.PlayerPrefs.Flush();
		
		// Flushing first makes sure the values are written before the scene change.
		Application.LoadLevel("Leaderboard");
	}
	
	/// <summary>
	/// Counts a coin as soon as the magnet grabs it. This works only while the magnet is active,
	/// and the coin is added again even if it is already in the attract list.
	/// </summary>
	public void AttractGoldCoin(GameObject goldCoin)
	{
		if (m_bEnableMagneticPower && !m_goldCoinsMoveAway.Contains(goldCoin))
		{
			m_gameController.AddGoldCoin(m_nCoinValue);
			PlayGoldCoinSound();
			m_goldCoinsToAttract.Add(goldCoin);
			Debug.Log("m_goldCoinsToAttract: " + m_goldCoinsToAttract.Count);
		}
	}
	
	/// <summary>
	/// Called once play starts. The controller becomes 0.6 tall and centred at 0.3 so its bottom
	/// sits at local y 0. Root motion is switched off so that FixedUpdate drives movement, and the
	/// magnet trigger kept off since Start is switched on.
	/// </summary>
	public void SetReady()
	{
		m_controller.height = 0.6f;
		m_controller.center = new Vector3(m_controller.center.x, 0.3f, m_controller.center.z);
		m_bReady = true;
		m_animator.applyRootMotion = false;
		m_magneticPowerTrigger.SetActive(true);
	}

    private Vector3 m_followerPosition = Vector3.zero;

	public void ResetRotation()
	{
		m_transform.rotation = Quaternion.identity;
	}
	
	/// <summary>
	/// RunningState values set in this class are 1 run, 3 slide, 4 jump, 5 fall-area fall, 6 crash
	/// and 7 fly.
	/// </summary>
	public void SetRunningState()
	{
		if (m_bGameOver == false)
		{
			// Restores the heading saved at slide start when the flag is set.
			if (m_bRotationNeedsToRestore)
			{
				m_bRotationNeedsToRestore = false;
				m_transform.rotation = m_rotationBeforeAnimation;
			}
			m_animator.applyRootMotion = false;
			m_animator.SetInteger("RunningState", 1);
			m_action = PlayerSwipeAction.kRunning;
		}
	}
	
	private void SetJumpingState()
	{
		if (m_bGameOver == false)
		{
			// Jumping needs the controller to be grounded, so the player cannot jump again in the
			// air.
			if (m_controller.isGrounded)
			{
				if (m_bRotationNeedsToRestore)
				{
					m_bRotationNeedsToRestore = false;
					m_transform.rotation = m_rotationBeforeAnimation;	
				}
				m_moveDirection.y = m_jumpSpeed;
				m_animator.SetInteger("RunningState", 4);
				m_action = PlayerSwipeAction.kSwipeUp;
				PlayJumpSound();
			}
		}
	}
	
	/// <summary>
	/// Saves the current heading and starts the slide timer that grants obstacle immunity. It does
	/// not check for ground.
	/// </summary>
	private void SetSlidingState()
	{
		if (m_bGameOver == false)
		{
			m_rotationBeforeAnimation = m_transform.rotation;
			m_slideTimeLeft = m_slidingSensitivity;
			m_animator.SetInteger("RunningState", 3);
			m_action = PlayerSwipeAction.kSwipeDown;
			PlaySlideSound();
		}
	}

	/// <summary>
	/// Picking up flying again resets the timer to full. The existing bar is kept because
	/// m_flyingPowerBar is not null.
	/// </summary>
	private void SetFlyingState()
	{
		if (m_bGameOver == false)
		{
			m_jet.SetActive(true);
			m_flyingTimeLeft = m_flyingDuration;
			SetFlyingPowerBar();
			m_animator.SetInteger("RunningState", 7);
			PlayFlyingSound();
			
			m_magneticPowerTrigger.GetComponent<MagneticPowerTrigger>().SetMakeObstaclesTrigger(true);
		}
	}

	/// <summary>
	/// Only the first crash acts. It stops forward motion, adds a small hop, lets the crash
	/// animation drive the body, and stops the game controller's audio.
	/// </summary>
	private void SetFallDownState()
	{
		if (m_bGameOver == false)
		{
			m_bGameOver = true;
			m_moveDirectionDefault.z = 0;
			m_moveDirection.y = m_jumpSpeed / 2;
			// Root motion is turned on so the crash animation itself moves the character.
			m_animator.applyRootMotion = true;
			m_animator.SetInteger("RunningState", 6);
			PlayHitWallSound();
			m_gameController.GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// Has the same effect as SetFallDownState, including animator state 6.
	/// </summary>
	private void SetFallFrontState()
	{
		if (m_bGameOver == false)
		{
			m_bGameOver = true;
			m_moveDirectionDefault.z = 0;
			m_moveDirection.y = m_jumpSpeed / 2;
			m_animator.applyRootMotion = true;
			m_animator.SetInteger("RunningState", 6);
			PlayHitWallSound();
			m_gameController.GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// POWER BARS
	/// </summary>
	private void SetFlyingPowerBar()
	{
		// If the pool is empty, the power still runs without a bar, and the null checks in Update
		// skip its fill.
		if (m_flyingPowerBar == null && m_powerBarsNotInGame.Count > 0)
		{
			m_flyingPowerBar = (PowerBar)m_powerBarsNotInGame[0];
			m_flyingPowerBar.gameObject.SetActive(true);
			m_flyingPowerBar.SetFlyingPowerThumbnail();

			m_powerBarsNotInGame.RemoveAt(0);
		}
	}

	private void RemoveFlyingPowerBar()
	{
		if (m_flyingPowerBar != null)
		{
			// Returns the bar to the end of the pool so another power can reuse it.
			m_powerBarsNotInGame.Add(m_flyingPowerBar);
			m_flyingPowerBar.gameObject.SetActive(false);
			m_flyingPowerBar = null;
		}
	}

	private void SetMagentPowerBar()
	{
		if (m_magnetPowerBar == null && m_powerBarsNotInGame.Count > 0)
		{
			m_magnetPowerBar = (PowerBar)m_powerBarsNotInGame[0];
			m_magnetPowerBar.gameObject.SetActive(true);
			m_magnetPowerBar.SetMagnetPowerThumbnail();

			m_powerBarsNotInGame.RemoveAt(0);
		}
	}
	
	private void RemoveMagnetPowerBar()
	{
		if (m_magnetPowerBar != null)
		{
			m_powerBarsNotInGame.Add(m_magnetPowerBar);
			m_magnetPowerBar.gameObject.SetActive(false);
			m_magnetPowerBar = null;
		}
	}

	private void SetFastRunPowerBar()
	{
		if (m_fastRunPowerBar == null && m_powerBarsNotInGame.Count > 0)
		{
			m_fastRunPowerBar = (PowerBar)m_powerBarsNotInGame[0];
			m_fastRunPowerBar.gameObject.SetActive(true);
			m_fastRunPowerBar.SetFastRunThumbnail();

			m_powerBarsNotInGame.RemoveAt(0);
		}
	}
	
	private void RemoveFastRunPowerBar()
	{
		if (m_fastRunPowerBar != null)
		{
			m_powerBarsNotInGame.Add(m_fastRunPowerBar);
			m_fastRunPowerBar.gameObject.SetActive(false);
			m_fastRunPowerBar = null;
		}
	}

	private void Set2XScoreMultiplierPowerBar()
	{
		if (m_scoreMultiplierBar == null && m_powerBarsNotInGame.Count > 0)
		{
			m_scoreMultiplierBar = (PowerBar)m_powerBarsNotInGame[0];
			m_scoreMultiplierBar.gameObject.SetActive(true);
			m_scoreMultiplierBar.Set2XScoringPowerThumbnail();

			m_powerBarsNotInGame.RemoveAt(0);
		}
	}
	
	private void Remove2XScoreMultiplierPowerBar()
	{
		if (m_scoreMultiplierBar != null)
		{
			m_powerBarsNotInGame.Add(m_scoreMultiplierBar);
			m_scoreMultiplierBar.gameObject.SetActive(false);
			m_scoreMultiplierBar = null;
		}
	}

	/// <summary>
	/// Each clip plays only when SoundManager allows it, at x 0, y 0 and the camera's current z.
	/// </summary>
	private void PlayHitWallSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_hitWallAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayHitCycleSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_hitCycleAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayHitTrafficConesSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_hitTrafficConesAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayJumpSound()
	{
		m_bJumpedForPlayingSound = true;
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_hitJumpAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlaySlideSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_hitSlideAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayGoldCoinSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_goldCoinAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayTurnSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_turnAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayPowerPickupSound()
	{
		if (SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_powerPickupAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
	}

	private void PlayJumpSteppedSound()
	{
		// Plays the landing sound once per jump and clears the flag that the jump set.
		if (m_bJumpedForPlayingSound)
		{
			m_bJumpedForPlayingSound = false;
			if (SoundManager.IsSoundEnabled())
				AudioSource.PlayClipAtPoint(m_jumpSteppedAudioClip,  new Vector3(0, 0, Camera.main.transform.position.z));
		}
	}

	private void PlayFlyingSound()
	{
	}

	/// <summary>
	/// Pausing stops the bodies of Update and FixedUpdate and blocks swipes. Trigger callbacks and
	/// pending Invoke calls still run.
	/// </summary>
	public void Pause(bool bPause)
	{
		m_bPause = bPause;
	}
}

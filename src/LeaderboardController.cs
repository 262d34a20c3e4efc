/*
 * Shows a ten-row local high score table, merges in the last run's score, and routes button taps
 * to replay, menu, achievements, store or the global board. Start loads the saved rows into two
 * parallel lists, inserts any pending score, saves, reloads and fills the text rows. Update
 * reveals one row at a time, blinks the newly inserted row and handles input. Escape or Menu
 * spawns a rating overlay and pauses until ContinueFromPausedState is called, and the ads
 * callbacks set the same pause flag.
 */
using UnityEngine;
using System;
using System.Collections;

public class LeaderboardController : MonoBehaviour 
{
	/// <summary>
	/// Parallel display rows: index i of each array shows entry i of the name and score lists.
	/// </summary>
	public TextMesh[] m_names = new TextMesh[10];
	public TextMesh[] m_scores = new TextMesh[10];
	public AudioClip m_buttonAudioClip;
	public AudioClip m_gameOverSoundAudioClip;
	public GameObject m_ratingScreenPrefab;
	public GameObject m_achievementsTile;
	public Texture2D m_completedThumbnail;
	public Texture2D m_incompletedThumbnail;
	
	/// <summary>
	/// Parallel lists that Start seeds with ten defaults. An insert can grow them to eleven, but
	/// only the first ten entries are ever saved.
	/// </summary>
	private ArrayList m_listScores = new ArrayList();
	private ArrayList m_listNames = new ArrayList();
	/// <summary>
	/// Index of the next row to reveal, and the countdown before it appears. A starting countdown
	/// of zero reveals the first row on the first unpaused frame.
	/// </summary>
	private int m_enablingIndex = 0;
	private float m_enablingWaitTime = 0.0f;
	/// <summary>
	/// Row holding the newly inserted score, or -1 for none, which disables the blink.
	/// </summary>
	private int m_currentlyInsertedIndex = -1;
	private string inputText = "Your Name";
	private Color m_currentRowColor;
	private bool m_bPause = false;
    private static int m_count = 0;
	private TGCustomAds m_customAds;
	private int m_nextscreen;
    /// <summary>
    /// Static, so the count carries across scene loads. It starts at 100, so the first check shows
    /// an ad whenever the interval is 101 or less.
    /// </summary>
    private static int m_adsShowCount = 100;
	
	// Use this for initialization
	void Start () 
	{
		// The ads object may be missing, so m_customAds can stay null, and each later use checks
		// for that.
		GameObject customAdsObject = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = customAdsObject == null ? null : customAdsObject.GetComponent<TGCustomAds>();
		
		if(m_customAds != null)
			m_customAds.SetDelegate(gameObject);

		// ShowAds runs once, one second after Start.
		Invoke("ShowAds", 1f);
		m_currentRowColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		for (int i = 0; i < m_names.Length; i++)
		{
			m_names[i].renderer.enabled = false;
			m_scores[i].renderer.enabled = false;
		}
		
		// Ten default rows are seeded so that the load and save loops can index 0 to 9.
		for (int i = 0; i < 10; i++)
		{
			m_listNames.Add("Your Name");
			m_listScores.Add(0);
		}
		
		LoadScoresFromPrefs();
		int score = 0;
		// A non-null CurrentScore means a run result is waiting. The game-over sound plays even
		// when the score is zero, and Convert.ToInt32 throws on text that is not an integer.
		if (PreviewLabs.PlayerPrefs.GetString("CurrentScore") != null)
		{
		    if( SoundManager.IsSoundEnabled () )
            AudioSource.PlayClipAtPoint(m_gameOverSoundAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
			score = Convert.ToInt32(PreviewLabs.PlayerPrefs.GetString("CurrentScore"));
			if (score > 0)
			{
			    Utilities.PostScore(score, 0);
				
				// The score is inserted before the first lower entry, which pushes the rest down.
				// Example: for scores 50, 40, 30 and a new score of 40, the checks at 0 and 1 fail
				// and the insert lands at index 2. A score that is not above the tenth entry is
				// not inserted.
				for (int i = 0; i < m_listScores.Count; i++)
				{
					if (score > (int)m_listScores[i])
					{
						m_listNames.Insert(i, "Your Name");
						m_listScores.Insert(i, score);
						m_currentlyInsertedIndex = i;
						break;
					}
				}
				
				// Storing zero stops the same score from being inserted on a later visit. The save
				// writes indices 0 to 9, dropping the entry pushed to index 10.
				PreviewLabs.PlayerPrefs.SetString("CurrentScore", "" + 0);
				SaveScoresIntoPrefs();
			}
		}
		
		// Reloading after the save fills the displayed rows from the stored keys, the same way as
		// a visit with no new score.
		LoadScoresFromPrefs();
		
		for (int i = 0; i < m_names.Length; i++)
		{
			m_names[i].text = (string)m_listNames[i];
			m_scores[i].text = "" + (int)m_listScores[i];
		}
		ShowHideButtons();
		AnimateAchievement();
	}
	
	void OnDisable() 
	{
		if(m_customAds != null)
			m_customAds.SetDelegate(null);
	}
	
	void ShowAds()
	{
        // Each call counts one visit. An ad shows once the count reaches the ads object's
        // interval, and then the count restarts at zero; with an interval of 3, that means every
        // third call.
        m_adsShowCount++;
        if(m_customAds != null && m_adsShowCount >= m_customAds.GetFullScreenIntervalCount())
		{
            m_adsShowCount = 0;
            HZInterstitialAd.show("default");
        }
	}

	public void ShowHideButtons()
	{
		// With ShowReplay at 0, MenuButton moves to x 0 and ReplayButton to x 10, and both keep
		// their y and z.
		if (PreviewLabs.PlayerPrefs.GetInt("ShowReplay", 0) == 0)
		{
			GameObject[] buttonObjects = GameObject.FindGameObjectsWithTag("Button");
	        for (int i = 0; i < buttonObjects.Length; i++)
	        {
				if (buttonObjects[i].name == "MenuButton")
	            	buttonObjects[i].transform.position = new Vector3(0, buttonObjects[i].transform.position.y, buttonObjects[i].transform.position.z);
				else if (buttonObjects[i].name == "ReplayButton")
	            	buttonObjects[i].transform.position = new Vector3(10, buttonObjects[i].transform.position.y, buttonObjects[i].transform.position.z);
	        }
		}
    }
	
	// Update is called once per frame
	void Update () 
	{	
		// While paused, no input handling, row reveal or blinking runs.
		if ( m_bPause )
		return;
		
		// The rows are hidden while the rating overlay is up, and the pause flag holds until
		// ContinueFromPausedState.
		if ( Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu) )
		{
			m_bPause = true;
			EnableScoreLines(false);
			Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			return;
		}
		
		HandleTouchActions();
		
		// One row is revealed every 0.1 seconds until all rows are visible.
		if (m_enablingIndex < m_names.Length)
		{
			m_enablingWaitTime -= Time.deltaTime;
			if (m_enablingWaitTime < 0)
			{
				m_names[m_enablingIndex].renderer.enabled = true;
				m_scores[m_enablingIndex].renderer.enabled = true;
				m_enablingIndex++;
				m_enablingWaitTime = 0.1f;
			}
		}
		
		if (m_currentlyInsertedIndex >= 0)
		{
			// Alpha rises by 0.01 each frame and wraps to zero past 1, so one blink cycle lasts
			// 100 frames, about 1.7 seconds at 60 frames per second. Because alpha starts at 1,
			// the first frame already wraps it to zero.
			m_currentRowColor.a += 0.01f;
			if (m_currentRowColor.a > 1)
				m_currentRowColor.a = 0;
			
			m_names[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
			m_scores[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
		}
	}
	
	/// <summary>
	/// If the new-achievement flag is set, it is cleared and the tile shows the last completed
	/// achievement with the completed thumbnail. Otherwise the tile shows the next achievement with
	/// the incomplete thumbnail, if one remains. The tile animates only when an achievement was
	/// picked.
	/// </summary>
	void AnimateAchievement()
	{
		AchievementsTile achievementsTile = m_achievementsTile.GetComponent<AchievementsTile>();
		
		Achievement achievement = null;
		if(PreviewLabs.PlayerPrefs.GetBool("NewAchievementDone", false) == true)
		{
			PreviewLabs.PlayerPrefs.SetBool("NewAchievementDone", false);
			PreviewLabs.PlayerPrefs.Flush();
			
			int achievementsCompleted = PreviewLabs.PlayerPrefs.GetInt("AchievementsCompleted", -1);
			achievement = Achievements.Instance.m_list[achievementsCompleted] as Achievement;
			achievementsTile.SetData(m_completedThumbnail, achievement.m_title, achievement.m_subTitle);
		}
		else
		{
			// The stored value is the index of the last completed achievement. The default of -1
			// makes entry 0 the next one.
			int achievementsCompleted = PreviewLabs.PlayerPrefs.GetInt("AchievementsCompleted", -1);
			if (achievementsCompleted + 1 < Achievements.Instance.m_list.Count)
			{
				achievement = Achievements.Instance.m_list[achievementsCompleted + 1] as Achievement;
				achievementsTile.SetData(m_incompletedThumbnail, achievement.m_title, achievement.m_subTitle);
			}
		}
				
		if (achievement != null)
		{
			m_achievementsTile.animation.Play();
		}
	}
	
	private void SaveScoresChangesFromUI()
	{
		for (int i = 0; i < 10; i++)
		{
			m_listNames[i] = m_names[i].text;
			m_listScores[i] = Convert.ToInt32(m_scores[i].text);
		}
		SaveScoresIntoPrefs();
	}
	
	/// <summary>
	/// Where a saved name key reads as non-null, that row's name becomes its rank as text, such as
	/// "1" for index 0, and its score is read from the matching score key.
	/// </summary>
	private void LoadScoresFromPrefs()
	{
		for (int i = 0; i < 10; i++)
		{
			if (PreviewLabs.PlayerPrefs.GetString("TGHighScore" + i + "Name") != null)
			{
				m_listNames[i] = "" + (i + 1);
				m_listScores[i] = PreviewLabs.PlayerPrefs.GetInt("TGHighScore" + i + "Score");
			}
		}
	}
	
	/// <summary>
	/// Writes the name and score keys for indices 0 to 9, then flushes once after all the writes.
	/// </summary>
	private void SaveScoresIntoPrefs()
	{
		for (int i = 0; i < 10; i++)
		{
			PreviewLabs.PlayerPrefs.SetString("TGHighScore" + i + "Name", (string)m_listNames[i]);
			PreviewLabs.PlayerPrefs.SetInt("TGHighScore" + i + "Score", (int)m_listScores[i]);
		}
		PreviewLabs.PlayerPrefs.Flush();
	}
	
	/// <summary>
	/// Uses the same dispatch as the other screens: touch zero on touch platforms, the left mouse
	/// button elsewhere.
	/// </summary>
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

        if (Physics.Raycast(ray, out hit, 1000))
        {
            if (hit.transform.tag == "Button")
            {
			    // Here the click sound plays before the button is marked pressed. The hit is
			    // expected to carry a ButtonState.
			    if( SoundManager.IsSoundEnabled () )
	            AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				
                ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
                buttonState.TouchDown();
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
                    // Replay and Menu load the same GamePlay scene; they differ only in that
                    // Replay first sets MenuDisplay to false and flushes.
                    if (hit.transform.name == "ReplayButton")
                    {
						// Replay game.
						PreviewLabs.PlayerPrefs.SetBool("MenuDisplay", false);
						PreviewLabs.PlayerPrefs.Flush();
                        Application.LoadLevel("GamePlay");
                    }
					else if (hit.transform.name == "MenuButton")
                    {
                        Application.LoadLevel("GamePlay");
                    }
					else if (hit.transform.name == "AchievementsButton")
                    {
						// Stores Leaderboard under BackScene and flushes before the scene change;
						// the Store branch does the same.
						PreviewLabs.PlayerPrefs.SetString("BackScene", "Leaderboard");
						PreviewLabs.PlayerPrefs.Flush();
                        Application.LoadLevel("Achievements");
                    }
					else if (hit.transform.name == "StoreButton")
                    {
						PreviewLabs.PlayerPrefs.SetString("BackScene", "Leaderboard");
						PreviewLabs.PlayerPrefs.Flush();
                        Application.LoadLevel("Store");
                    }
                    else if (hit.transform.name == "GlobalScoreButton")
                    {
                        Utilities.ShowLeaderBoard(0);
                    }
                }
            }
        }

        // Every release, whether it hits or misses, ends by resetting all tagged buttons.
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
	/// Ends the Escape pause. Enabling every row also shows rows the reveal had not reached yet,
	/// while the reveal countdown carries on.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
		EnableScoreLines(true);
	}

	private void EnableScoreLines(bool bEnable)
	{
		for (int i = 0; i < m_names.Length; i++)
		{
			m_names[i].renderer.enabled = bEnable;
			m_scores[i].renderer.enabled = bEnable;
		}
	}
	
	/// <summary>
	/// These ad callbacks arrive through SetDelegate. A started ad pauses Update and a closed ad
	/// resumes it, and neither changes row visibility.
	/// </summary>
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds(){}
	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds(){
		m_bPause = true;
	}
	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds(){
		m_bPause = false;
	}
}

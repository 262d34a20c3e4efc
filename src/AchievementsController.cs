/*
 * Shows the achievement list as a vertical column of tiles that the player drags up and down, then
 * springs back into bounds. Start spawns one tile per catalogue entry and marks entries up to the
 * saved "AchievementsCompleted" index as complete. Update sends Escape to GoBack and otherwise
 * turns touch or mouse input into TouchDownAt, TouchMovedAt and TouchUpAt. Those share previousY
 * and m_touchStartY, where -100 means no drag is in progress, and a release starts
 * ApplyRubberbandEffect.
 */
using UnityEngine;
using System.Collections;

public class AchievementsController : MonoBehaviour {

	public AudioClip m_buttonAudioClip;
	public GameObject m_tilePrefab;

	public float m_yTop;
	public float m_yBottom;
	/// <summary>
	/// Tile i is placed at m_yTop - i * this spacing. With 1.0, the third tile (i = 2) starts at
	/// m_yTop - 2.
	/// </summary>
	public float m_distanceBetweenLevelScreens = 1.0f;

	/// <summary>
	/// Turns screen-pixel drag into world units: a 100-pixel move shifts every tile by 0.7.
	/// </summary>
	private float m_movingSpeed = 0.007f;

	/// <summary>
	/// -100 marks "no drag". TouchMovedAt ignores movement while previousY holds it.
	/// </summary>
	private float previousY = -100;
	private float m_touchStartY = -100;

	public Texture2D m_completeThumbnail;
	public Texture2D m_incompleteThumbnail;

	ArrayList m_GOs = new ArrayList();
	bool m_bTrackMouse;


	// Use this for initialization
	void Start () {

		// The default of -1 leaves every tile incomplete. A saved 2 marks the first three tiles
		// complete.
		int highestAchievementCompleteIndex = PreviewLabs.PlayerPrefs.GetInt( "AchievementsCompleted", -1 );

		for( int count = 0; count < Achievements.Instance.m_list.Count; count ++ )
		{
			Achievement achi = (Achievement)Achievements.Instance.m_list[count];

			GameObject tempGO = (GameObject)Instantiate( m_tilePrefab, new Vector3( m_tilePrefab.transform.position.x, m_yTop - (m_distanceBetweenLevelScreens * count), m_tilePrefab.transform.position.z ), Quaternion.identity );

			AchievementsTile tile = tempGO.GetComponent<AchievementsTile>();
			tile.m_index = achi.m_index;
			// Compares the loop position, not m_index. The two match because the catalogue assigns
			// indices in list order.
			tile.SetData( count <= highestAchievementCompleteIndex ? m_completeThumbnail : m_incompleteThumbnail, achi.m_title, achi.m_subTitle );

			m_GOs.Add( tempGO );

		}



	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown (KeyCode.Escape)) {
		
			GoBack();
		} else {
		
			HandleTouchActions ();
		
		}

	}


	void HandleTouchActions()
	{
		// Phones read only the first touch. Other platforms emulate it with the left mouse button.
		if (( Application.platform == RuntimePlatform.IPhonePlayer)||( Application.platform == RuntimePlatform.Android)||( Application.platform == RuntimePlatform.WP8Player)){
			if (Input.touchCount > 0){

				// If finger has gone down  (i.e. just touched the screen):
				if (Input.GetTouch(0).phase == TouchPhase.Began){
					TouchDownAt(Input.GetTouch(0).position);
				}
				
				// Else if finger is moving
				else if (Input.GetTouch(0).phase == TouchPhase.Moved){
					TouchMovedAt(Input.GetTouch(0).position);
				}
				
				// else if finger was lifted off screen
				else if (Input.GetTouch(0).phase == TouchPhase.Ended){
					TouchUpAt(Input.GetTouch(0).position);
					
				}
				
				// or received a cancel order.
				else if (Input.GetTouch(0).phase == TouchPhase.Canceled){
					TouchCanceled(Input.GetTouch(0).position);
					
				}
			}
		} else {
			
			// A press starts tracking and a release stops it before the move check, so the release
			// frame does not move tiles. The press frame moves them by zero.
			if (Input.GetMouseButtonDown(0)){
				TouchDownAt(Input.mousePosition);
				m_bTrackMouse = true;
			}
			
			if (Input.GetMouseButtonUp(0)){
				TouchUpAt (Input.mousePosition);
				m_bTrackMouse = false;
			}
			
			if (m_bTrackMouse) {
				TouchMovedAt (Input.mousePosition);
			}
		}
	}
	void TouchDownAt (Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		// Drag state is set only when the ray hits a collider within 1000 units, so pressing on
		// empty space starts no drag.
		if (Physics.Raycast (ray, out hit, 1000)) {

			if (hit.transform.tag == "Button"){
				ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
				buttonState.TouchDown();
			}

			m_touchStartY = position.y;
			previousY = position.y;
			
			
		}
	}


	void TouchMovedAt (Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 1000)) {

			if( previousY != -100 ){
				
				// Positive when the pointer moves up, so the tiles follow the finger's direction.
				float distanceToMove = position.y - previousY ;

				for (int count=0;count<m_GOs.Count; count ++) {
					
					((GameObject)m_GOs[count]).transform.Translate( new Vector3(0,distanceToMove * m_movingSpeed ,0) );
				}

				previousY = position.y;

			}
		
		}
	}

	void TouchUpAt (Vector3 position)
	{

		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 1000)) {


			if (hit.transform.tag == "Button"){
				ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
				if( buttonState.m_bPressed){
					if( hit.transform.name == "BackButton")
					{
						if( SoundManager.IsSoundEnabled() ){
							AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3 (0f, 0f, Camera.main.transform.position.z));
						}

						GoBack();
					}else{
						//check if it was touch and not move
						if( Mathf.Abs( m_touchStartY - position.y ) < 0.2f )
						{
							

						}
					}
				}
			}

			if( previousY != -100 ){
	
				float minDifference = 100;
				int minDifferenceTileIndex = 0;
				
				for (int count=0;count<m_GOs.Count; count ++) {
					
					GameObject tempGO = (GameObject)m_GOs[count];
					float tempDifference = Mathf.Abs( tempGO.transform.position.y );			
					
					if( tempDifference < minDifference )
					{
						minDifference = tempDifference;
						minDifferenceTileIndex = count;
					}
					
				}
				
				// Resetting the marker stops later move events from dragging until the next press
				// lands on a collider.
				previousY = -100;

				StartCoroutine( ApplyRubberbandEffect() );
				
				m_touchStartY = -100;
			}
		}

		// Releases every tagged button whether or not it was hit, so a press that slid off a
		// button does not stay pressed.
		GameObject[] goButtons = GameObject.FindGameObjectsWithTag ("Button");
		for (int i=0;i<goButtons.Length;i++)
		{
			ButtonState buttonState = goButtons[i].GetComponent<ButtonState>();
			if( buttonState != null )
			{
				buttonState.TouchUp();
			}
		}
	}
	void TouchCanceled (Vector3 position)
	{
		GameObject[] goButtons = GameObject.FindGameObjectsWithTag ("Button");
		for (int i=0;i<goButtons.Length;i++)
		{
			ButtonState buttonState = goButtons[i].GetComponent<ButtonState>();
			if( buttonState != null )
			{
				buttonState.TouchUp();
			}
		}
	}

	IEnumerator ApplyRubberbandEffect()
	{
		// Needs at least one tile, since it reads index 0. If the first tile sits below m_yTop,
		// everything moves up.
		GameObject go1 = (GameObject)m_GOs[0];
		if( go1.transform.position.y < m_yTop )
		{
			float distanceToMove = m_yTop - go1.transform.position.y;
			
			// Lerp at 0.1 toward a point a fixed gap away adds a tenth of that gap each step. A
			// gap of 1.0 therefore moves 0.1 every 0.02 s, about ten steps, and can end slightly
			// past m_yTop.
			while( go1.transform.position.y < m_yTop )
			{					
				for (int count=0;count<m_GOs.Count; count ++) {
					
					GameObject go = (GameObject)m_GOs[count];		
					
					
					
					go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(go.transform.position.x, go.transform.position.y + distanceToMove,go.transform.position.z),0.1f);
				}
				
				yield return new WaitForSeconds(0.02f);
			}
		}
		
		
		
		// Runs after the top pass finishes. It pulls the column down by the same stepping when the
		// last tile sits above m_yBottom.
		GameObject goN = (GameObject)m_GOs[m_GOs.Count-1];
		if( goN.transform.position.y > m_yBottom )
		{
			float distanceToMove = goN.transform.position.y - m_yBottom;
			
			while( goN.transform.position.y > m_yBottom )
			{					
				for (int count=0;count<m_GOs.Count; count ++) {
					
					GameObject go = (GameObject)m_GOs[count];		
					
					
					
					go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(go.transform.position.x, go.transform.position.y - distanceToMove,go.transform.position.z),0.1f);
				}				
				
				yield return new WaitForSeconds(0.02f);
			}
		}
		yield break;		
	}


	void GoBack()
	{
		// "BackScene" picks the scene to return to. Any other value leaves the current scene
		// loaded.
		if( PreviewLabs.PlayerPrefs.GetString ("BackScene") == "GamePlay" ) {
		
			Application.LoadLevel("GamePlay");
		
		}else if( PreviewLabs.PlayerPrefs.GetString ("BackScene") == "Leaderboard" ){
		
			Application.LoadLevel("Leaderboard");
		
		}
	}
}

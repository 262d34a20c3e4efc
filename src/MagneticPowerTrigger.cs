/*
 * Reacts to colliders entering a trigger volume. Gold coins are handed to the player control to be
 * attracted, and obstacles are tracked so their colliders can be switched to triggers on demand.
 * The first trigger flag seen for each obstacle is recorded, and it is restored when the obstacle
 * leaves or when the mode is turned off.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagneticPowerTrigger : MonoBehaviour 
{
	public PlayerControl m_playerControl;
	private bool m_bMakeObstaclesTrigger = false;
	private List<GameObject> m_obstacles = new List<GameObject>();
	private Dictionary<GameObject, bool> m_obstaclesWereTriggers = new Dictionary<GameObject, bool>();
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "GoldCoin")
		{
			m_playerControl.AttractGoldCoin(other.gameObject);
		}
		else if (other.tag == "ObstacleHead" || other.tag == "ObstacleLeg")
		{
			// The flag is recorded only on first sight, so a collider that this mode already made
			// a trigger is never stored as an original trigger.
			if (!m_obstaclesWereTriggers.ContainsKey(other.gameObject))
				m_obstaclesWereTriggers[other.gameObject] = other.isTrigger;
			if ( m_bMakeObstaclesTrigger )			
				other.gameObject.collider.isTrigger = true;

			m_obstacles.Add(other.gameObject);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "ObstacleHead" || other.tag == "ObstacleLeg")
		{
			m_obstacles.Remove(other.gameObject);
			// Exit restores the recorded flag even while the mode is on.
			other.gameObject.collider.isTrigger = m_obstaclesWereTriggers[other.gameObject];
		}
	}

	public void SetMakeObstaclesTrigger(bool bSet)
	{
		m_bMakeObstaclesTrigger = bSet;
		for (int i = 0; i < m_obstacles.Count; i++)
		{
			// The OR keeps colliders that were originally triggers as triggers when the mode is
			// turned off.
			m_obstacles[i].collider.isTrigger = bSet || m_obstaclesWereTriggers[m_obstacles[i]];
		}
	}
}

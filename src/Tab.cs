/*
 * Shows a tab's active title and hides the inactive one, or the reverse, so exactly one of the two
 * is visible.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
	public GameObject m_titleActive;
	public GameObject m_titleInActive;

	public void SetActive(bool bActive)
	{
		if(bActive)
		{
			m_titleActive.SetActive(true);
			m_titleInActive.SetActive(false);
		}
		else
		{
			m_titleActive.SetActive(false);
			m_titleInActive.SetActive(true);
		}
	}
}

/*
 * Fills one achievement row: its thumbnail, and its title and subtitle, each written into both a
 * text mesh and its shadow copy.
 */
using UnityEngine;

public class AchievementsTile : MonoBehaviour {

	public TextMesh m_title;
	public TextMesh m_titleShadow;
	
	public TextMesh m_subtitle;
	public TextMesh m_subtitleShadow;
	
	public GameObject m_thumbnailImage;
	
	/// <summary>
	/// Set by the controller from the catalogue entry and not read here.
	/// </summary>
	public int m_index;

	// Use this for initialization
	void Start () {	

		// Swaps in a new Material built from the renderer's current one.
		Material m = new Material( m_thumbnailImage.renderer.material);
		m_thumbnailImage.renderer.material = m;

	}

	public void SetData( Texture2D thumbnail, string title, string subtitle )
	{
		m_thumbnailImage.renderer.material.mainTexture = thumbnail;
		m_title.text = title;
		m_titleShadow.text = title;
		m_subtitle.text = subtitle;
		m_subtitleShadow.text = subtitle;
	}

}

/*
 * Fills one shop tile with a thumbnail, a title, a subtitle and a coin price, copying each text
 * into a shadow TextMesh, and shows the item's level as up to five filled pips. Start must run
 * before SetData, so the thumbnail texture lands on this tile's own material.
 */
using UnityEngine;

public class StoreTile : MonoBehaviour
{
    public TextMesh m_title;
	public TextMesh m_titleShadow;
	public TextMesh m_subtitle;
	public TextMesh m_subtitleShadow;
    public TextMesh m_coinsRequired;
	public TextMesh m_coinsRequiredShadow;
	public GameObject m_thumbnailImage;
	public GameObject m_level1Image;
	public GameObject m_level2Image;
	public GameObject m_level3Image;
	public GameObject m_level4Image;
	public GameObject m_level5Image;
	public int m_coins;
	public int m_index;
	public Texture2D m_emptyLevelImage;
	public Texture2D m_fillLevelImage;

    void Start() 
	{
		// Copying the material gives this tile its own thumbnail material, so the texture set in
		// SetData does not change other tiles that share the original.
		Material instanceMaterial = new Material(m_thumbnailImage.renderer.material);
		m_thumbnailImage.renderer.material = instanceMaterial;
	}

	public void SetData(Texture2D thumbnail, string title, string subtitle, int coinsRequired, int level)
	{
        m_thumbnailImage.renderer.material.mainTexture = thumbnail;
		m_title.text = title;
		m_titleShadow.text = title;
        m_subtitle.text = subtitle;
		m_subtitleShadow.text = subtitle;

		// The price is kept in the public m_coins field as well as shown on the tile.
		m_coins = coinsRequired;
		m_coinsRequired.text = string.Empty + coinsRequired;
		m_coinsRequiredShadow.text = string.Empty + coinsRequired;

		// Level N fills pips 1 to N, so level 3 gives pips 1, 2 and 3 the filled texture. Pips are
		// only ever set to filled here, and a level outside 1 to 5 changes none of them.
		switch(level)
		{
		case 1:
			m_level1Image.renderer.material.mainTexture = m_fillLevelImage;
			break;
		case 2:
			m_level1Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level2Image.renderer.material.mainTexture = m_fillLevelImage;
			break;
		case 3:
			m_level1Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level2Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level3Image.renderer.material.mainTexture = m_fillLevelImage;
			break;
		case 4:
			m_level1Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level2Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level3Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level4Image.renderer.material.mainTexture = m_fillLevelImage;
			break;
		case 5:
			m_level1Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level2Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level3Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level4Image.renderer.material.mainTexture = m_fillLevelImage;
			m_level5Image.renderer.material.mainTexture = m_fillLevelImage;
			break;
		}
	}
}

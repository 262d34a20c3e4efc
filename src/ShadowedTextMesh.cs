/*
 * Sets the front text and its shadow copy to the same string together.
 */
using UnityEngine;

public class ShadowedTextMesh : MonoBehaviour
{
	public TextMesh m_frontTextMesh;
	public TextMesh m_shadowTextMesh;

	public void SetText(string text)
	{
		m_frontTextMesh.text = text;
		m_shadowTextMesh.text = text;
	}
}

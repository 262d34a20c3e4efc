/*
 * Swaps a button's texture between a normal and a pressed look on touch, or, for toggles, between
 * two states set through SetState. It also records whether the button is currently held.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour 
{
	public enum BUTTON_NORMAL_STATES
	{
		NOT_SELECTED = 1,
		SELECTED = 2,
	};

	public bool m_bPressed = false;
	public Texture2D m_texture1;
	public Texture2D m_texture2;
	public bool m_isToggle = false;
	public int m_state = 1;
	
	void Awake()
	{
		// Textures go on the shared material, so every object using that material changes along
		// with this button.
		if(m_texture1)
			gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
	}
	
	public void TouchDown()
	{
		m_bPressed = true;
	    
		if(!m_isToggle)
		{
		    if(m_texture2)
    			gameObject.renderer.sharedMaterial.mainTexture = m_texture2;
		}
	}
	
	public void TouchUp()
	{
	    if(!m_isToggle)
	    {
    		if(m_texture1)
    			gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
		}

		m_bPressed = false;
	}

	public void SetState(int state)
	{
		if(m_isToggle)
		{
			m_state = state;

			if(m_state == (int)BUTTON_NORMAL_STATES.NOT_SELECTED)
			{
				gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
			}
			else
			{
				gameObject.renderer.sharedMaterial.mainTexture = m_texture2;
			}
		}
	}
}

/*
 * Polls input every frame through the same first-touch or left-mouse dispatch the menu screens
 * use, routing press, release and cancel events to handlers. The press handler casts a ray up to
 * 1000 units from the main camera but takes no action on a hit, and the release and cancel
 * handlers have empty bodies.
 */
using UnityEngine;

public class InAppCommunicationWait : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		HandleTouchActions();
	}
    
    /// <summary>
    /// Touch platforms read only touch zero and guard each phase check on the touch count; other
    /// platforms map left-button down and up and have no cancel case.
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
		}
	}
	
	private void TouchUpAt(Vector3 position)
	{
	}
	
	private void TouchCanceled(Vector3 position)
	{
	}
}

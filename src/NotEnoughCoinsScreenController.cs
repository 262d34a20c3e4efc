/*
 * Shows a blocking notice that closes on Escape or on any click or tap whose ray hits a collider
 * within 1000 units. Either way it sends the store to its buy-coins view through the object tagged
 * StoreController, then destroys this screen. On Android, iPhone and WP8 only the first touch is
 * read; elsewhere the left mouse button is used.
 */
using UnityEngine;

public class NotEnoughCoinsScreenController : MonoBehaviour {
	
	void Start() {
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetKeyDown(KeyCode.Escape)) {
			GameObject storeController = GameObject.FindGameObjectWithTag("StoreController");
			storeController.GetComponent<StoreController>().GoToBuyCoins();
			// Destroy takes effect at the end of the frame, so the return stops the touch check
			// below from calling GoToBuyCoins a second time in the same frame.
			Destroy(gameObject);
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions() {
	
		if(	Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.WP8Player) {
		
			if(Input.touchCount > 0)
				if(Input.GetTouch(0).phase == TouchPhase.Began)
					TouchDownAt(Input.GetTouch(0).position);				
				
			if(Input.touchCount > 0)
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
					TouchUpAt(Input.GetTouch(0).position);			
				
			if(Input.touchCount > 0)
				if(Input.GetTouch(0).phase == TouchPhase.Canceled)
					TouchCanceled(Input.GetTouch(0).position);
		}
		else {
			if(Input.GetMouseButtonDown(0)) {
				TouchDownAt(Input.mousePosition);
			}
		
			if(Input.GetMouseButtonUp(0)) {
				TouchUpAt(Input.mousePosition);
			}
		}
	}	
	
	
	void TouchDownAt(Vector3 position) {
		RaycastHit hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(position);
		if(Physics.Raycast(ray, out hit, 1000)) {
			GameObject storeController = GameObject.FindGameObjectWithTag("StoreController");
			storeController.GetComponent<StoreController>().GoToBuyCoins();
			Destroy(gameObject);
		}	
	}
	
	void TouchUpAt(Vector3 position) {
	}
	
	void TouchCanceled(Vector3 position) {
	}
	
}

/*
 * A lazy singleton that starts Unibill billing on the first access to Instance, and sets
 * m_systemReady once Unibill reports back through onBillerReady.
 */
using UnityEngine;

public class TGInAppPurchases 
{
	public bool m_systemReady = false;
	private bool m_bInitializeCalled = false;

	static TGInAppPurchases instance = new TGInAppPurchases();
	
	public static TGInAppPurchases Instance
	{
		get 
		{
			instance.Initialize();
			return instance;
		}
	}
	
	private void Initialize()
	{
		if(m_bInitializeCalled)
			return;

		// The flag is set before the inventory check, so a missing inventory is logged once and
		// never retried.
		m_bInitializeCalled = true;

		// Check for inventory.
		if(Resources.Load("unibillInventory.json") == null) 
		{
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			return;
		}
		
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.Initialise();
	}
	
	private void onBillerReady(UnibillState state)
	{
		Debug.Log("onBillerReady:" + state);
		// This is set whatever state is reported, so it means the callback fired.
		m_systemReady = true;
	}
}

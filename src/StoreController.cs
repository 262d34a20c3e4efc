/*
 * Runs the store screen. Tab 1 buys coins through Unibiller, and tab 2 spends gold on the upgrades
 * listed by Purchases. Start hooks the Unibiller purchase events, grants 200 gold once, opens tab
 * 2 and lays out its tiles. SetTabActive fills m_GOs with the active tab's tiles; ReloadData
 * stacks and fills them, dragging scrolls them, and ApplyRubberbandEffect eases them back into
 * range. Each frame, input goes through TouchDownAt, TouchMovedAt and TouchUpAt unless
 * m_waitingDialog is set, and the Unibiller callbacks destroy any such dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreController : MonoBehaviour {
    public AudioClip m_buttonAudioClip;
    public GameObject[] m_tab1Tiles;
    public GameObject[] m_tab2Tiles;
    public float m_yTop;
    public float m_yBottom;
    /// <summary>
    /// The vertical spacing between stacked tiles in ReloadData.
    /// </summary>
    public float m_distanceBetweenLevelScreens = 1.0f;

    public Texture2D m_magnetPowerThumbnail;
    public Texture2D m_flyingPowerThumbnail;
    public Texture2D m_fastRunPowerThumbnail;
    public Texture2D m_scoreMultiplierThumbnail;
    public Texture2D m_coinMultiplierThumbnail;
    public Texture2D m_powerSpawnThumbnail;
    public TextMesh m_coinsLeftTM;
    public TextMesh m_coinsLeftShadowTM;
    public GameObject m_notEnoughCoinsScreenPrefab;
    public GameObject m_coinsPurchaseTab;
    public GameObject m_upgradesTab;
    
    public GameObject m_waitingDialogPrefab;
    
    private GameObject m_waitingDialog;
    
    /// <summary>
    /// World units moved per pixel of drag. For example, a 100-pixel drag moves every tile 0.7
    /// units.
    /// </summary>
    private float m_movingSpeed = 0.007f;
    /// <summary>
    /// A value of -100 in either field means no drag is in progress. TouchDownAt sets both fields
    /// to the touch's y, and TouchUpAt resets them.
    /// </summary>
    float previousY = -100f;
    float m_touchStartY = -100f;
    /// <summary>
    /// True while the left mouse button is held on non-touch platforms, so TouchMovedAt runs every
    /// frame until the button is released.
    /// </summary>
    private bool m_bTrackMouse;
    /// <summary>
    /// 1 is the coin tab and 2 is the upgrades tab. ReloadData fills in tile data only on tab 2.
    /// </summary>
    private int m_activeTab;
    
    /// <summary>
    /// Holds the active tab's tiles in order. Position i is both the tile's slot counted from the
    /// top and, on tab 2, the Purchases entry it shows.
    /// </summary>
    ArrayList m_GOs = new ArrayList();
    /// <summary>
    /// BuyCoinTile.m_index picks from this array by index 0 to 4, so the order comes from
    /// Unibiller.AllPurchasableItems.
    /// </summary>
    private PurchasableItem[] m_purchasableItems;

    // Use this for initialization
    void Start () 
    {
        if(TGInAppPurchases.Instance.m_systemReady)
        {
            Debug.Log("InPurchase SystemReady");
        }
        // Every Unibiller outcome, success or not, ends in a handler that closes m_waitingDialog,
        // and that is what lets Update take input again.
        Unibiller.onPurchaseComplete += onPurchased;
        Unibiller.onPurchaseCancelled += onPurchaseCancelled;
        Unibiller.onPurchaseFailed += onPurchaseFailed;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseRefunded += onPurchaseRefunded;
        m_purchasableItems = Unibiller.AllPurchasableItems;
        decimal coinsAvailable = Unibiller.GetCurrencyBalance("gold");
        Debug.Log("Gold Coin Balance" + coinsAvailable);
        
        // The FreeCoinsAdded flag makes the 200-gold credit happen only once per saved profile.
        // Flush writes the flag out right away.
        if(!PreviewLabs.PlayerPrefs.GetBool("FreeCoinsAdded", false))
        {
            Unibiller.CreditBalance("gold", new decimal(200));
            PreviewLabs.PlayerPrefs.SetBool("FreeCoinsAdded", true);
            PreviewLabs.PlayerPrefs.Flush();
        }
        
        m_activeTab = 2;
        // SetTabActive must run before ReloadData, because ReloadData lays out whatever
        // SetTabActive put into m_GOs.
        SetTabActive(m_activeTab);
        
        ReloadData();
	}
    
    void onPurchaseCancelled(PurchasableItem item)
    {
        if(m_waitingDialog != null)
        {
            GameObject.DestroyObject(m_waitingDialog);
            m_waitingDialog = null;
        }        
    }
    
    void onPurchaseFailed(PurchasableItem item)
    {
         if(m_waitingDialog != null)
        {
            GameObject.DestroyObject(m_waitingDialog);
            m_waitingDialog = null;
        }
    }
    
    void onTransactionsRestored(bool success)
    {
         if(m_waitingDialog != null)
        {
            GameObject.DestroyObject(m_waitingDialog);
            m_waitingDialog = null;
        }
    }
     
    void onPurchaseRefunded(PurchasableItem item)  
    {
         if(m_waitingDialog != null)
        {
            GameObject.DestroyObject(m_waitingDialog);
            m_waitingDialog = null;
        }
    }
    
    void onPurchased(PurchasableItem item)
    {
        Debug.Log("Purchase OK: " + item.Id);
        Debug.Log(string.Format("{0} has now been purchased {1} times.", item.name, Unibiller.GetPurchaseCount(item)));
        decimal coinsAvailable = Unibiller.GetCurrencyBalance("gold");
        Debug.Log("Gold Coin Balance" + coinsAvailable);
        // Refreshes both labels from the new balance. The shadow label copies the main one so the
        // two stay identical.
        m_coinsLeftTM.text = string.Empty + Unibiller.GetCurrencyBalance("gold");
        m_coinsLeftShadowTM.text =  m_coinsLeftTM.text;   
        if(m_waitingDialog != null)
        {
            GameObject.DestroyObject(m_waitingDialog);
            m_waitingDialog = null;
        }
    }
    
    /// <summary>
    /// Any tab value other than 1 or 2 changes nothing and leaves m_GOs as it was.
    /// </summary>
    void SetTabActive(int tab)
    {
        if(tab == 1)
        {
            m_coinsPurchaseTab.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.SELECTED);
            m_upgradesTab.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.NOT_SELECTED);
            m_coinsPurchaseTab.GetComponent<Tab>().SetActive(true);
            m_upgradesTab.GetComponent<Tab>().SetActive(false);
            // The selected tab sits at z -2.1 and the other at -2, so the two tabs swap depth on
            // each switch.
            m_coinsPurchaseTab.transform.position = new Vector3(m_coinsPurchaseTab.transform.position.x, m_coinsPurchaseTab.transform.position.y, -2.1f);
            m_upgradesTab.transform.position = new Vector3(m_upgradesTab.transform.position.x, m_upgradesTab.transform.position.y, -2f);
            // m_GOs is rebuilt from scratch so that it holds only tiles that are active.
            m_GOs.Clear();
            
            for(int i = 0; i < m_tab1Tiles.Length; i++)
	        {
                GameObject GO = m_tab1Tiles[i];
                GO.SetActive(true);            
                m_GOs.Add(GO);
	        }
	        
	        for(int i = 0; i < m_tab2Tiles.Length; i++)
	        {
		        GameObject GO = m_tab2Tiles[i];
                GO.SetActive(false);            
	        }
        }
        else if(tab == 2)
        {
            m_coinsPurchaseTab.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.NOT_SELECTED);
            m_upgradesTab.GetComponent<ButtonState>().SetState((int)ButtonState.BUTTON_NORMAL_STATES.SELECTED);
            m_coinsPurchaseTab.GetComponent<Tab>().SetActive(false);
            m_upgradesTab.GetComponent<Tab>().SetActive(true);
            m_coinsPurchaseTab.transform.position = new Vector3(m_coinsPurchaseTab.transform.position.x, m_coinsPurchaseTab.transform.position.y, -2f);
            m_upgradesTab.transform.position = new Vector3(m_upgradesTab.transform.position.x, m_upgradesTab.transform.position.y, -2.1f);
            m_GOs.Clear();
            
            for(int i = 0; i < m_tab1Tiles.Length; i++)
	        {
                GameObject GO = m_tab1Tiles[i];
                GO.SetActive(false);            
	        }
	        
	        for(int i = 0; i < m_tab2Tiles.Length; i++)
	        {
		        GameObject GO = m_tab2Tiles[i];
                GO.SetActive(true);            
                m_GOs.Add(GO);
	        }
        }
    }
    
    void ReloadData()
    {
        m_coinsLeftTM.text = string.Empty + Unibiller.GetCurrencyBalance("gold");
        m_coinsLeftShadowTM.text =  m_coinsLeftTM.text;
        for(int i = 0; i < m_GOs.Count; i++)
        {
            GameObject goItem = (GameObject)m_GOs[i];
            // Stacks tiles downward from m_yTop and undoes any scroll offset. For example, with
            // m_yTop 2 and spacing 1, tiles 0, 1 and 2 land at y 2, 1 and 0.
            goItem.transform.position = new Vector3(goItem.transform.position.x, m_yTop - m_distanceBetweenLevelScreens * i, goItem.transform.position.z);
            if(m_activeTab == 2)
            {
                StoreTile tile = goItem.GetComponent<StoreTile>();
                // There must be at least as many Purchases entries as upgrade tiles, and each
                // upgrade tile needs a StoreTile component.
                Purchase purchase = (Purchase)Purchases.Instance.m_list[i];
                tile.m_index = purchase.m_index;
                // Slot i picks the thumbnail, which matches the fixed order in Purchases: magnet
                // first and power spawn last.
                switch(i)
                {
                case 0:
                    tile.SetData(m_magnetPowerThumbnail,
                        purchase.m_title,
                        purchase.m_subTitle,
                        purchase.m_coinsRequired,
                        purchase.m_currentLevel
                        );
                    break;
                case 1:
                    tile.SetData(m_flyingPowerThumbnail,
                        purchase.m_title,
                        purchase.m_subTitle,
                        purchase.m_coinsRequired,
                        purchase.m_currentLevel
                        );
                    break;
                case 2:
                    tile.SetData(m_fastRunPowerThumbnail,
                        purchase.m_title,
                        purchase.m_subTitle,
                        purchase.m_coinsRequired,
                        purchase.m_currentLevel
                        );
                    break;
                case 3:
                    tile.SetData(m_scoreMultiplierThumbnail,
                        purchase.m_title,
                        purchase.m_subTitle,
                        purchase.m_coinsRequired,
                        purchase.m_currentLevel
                        );
                    break;
                case 4:
                    tile.SetData(m_coinMultiplierThumbnail,
                        purchase.m_title,
                        purchase.m_subTitle,
                        purchase.m_coinsRequired,
                        purchase.m_currentLevel
                        );
                    break;
                case 5:
                    tile.SetData(m_powerSpawnThumbnail,
                        purchase.m_title,
                        purchase.m_subTitle,
                        purchase.m_coinsRequired,
                        purchase.m_currentLevel
                        );
                    break;
                }
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {        
        // While a dialog is open, neither Escape nor touches reach the store.
        if(m_waitingDialog != null)
        {
            return;
        }
           
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            GoBack();
            return;
        }
        HandleTouchActions();
    }
    
    void HandleTouchActions()
    {
        // Touch platforms read only the first touch. Every other platform uses the left mouse
        // button.
        if(Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.WP8Player ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(Input.touchCount > 0)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Began)            
                {	
                    TouchDownAt(Input.GetTouch(0).position);
                }
                if(Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    TouchMovedAt(Input.GetTouch(0).position);
                }
                if(Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    TouchUpAt(Input.GetTouch(0).position);
                }
                if(Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    TouchCanceled(Input.GetTouch(0).position);
                }
            }
        }
        else
        {
             // On the press frame, TouchDownAt runs and then TouchMovedAt runs at the same
             // position, which moves nothing. On release, the flag is cleared before the move
             // check, so no move happens that frame.
             if(Input.GetMouseButtonDown(0))
             {
                TouchDownAt(Input.mousePosition);
                m_bTrackMouse = true;
             }
             
             if(Input.GetMouseButtonUp(0))
             {
                TouchUpAt(Input.mousePosition);
                m_bTrackMouse = false;
             }
             if(m_bTrackMouse)
             {
                TouchMovedAt(Input.mousePosition);
             }   
        }
    }
    
    void TouchDownAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        
        RaycastHit hit;
        
        // A drag starts only if the press lands on a collider within 1000 units. Otherwise
        // previousY stays -100, and later moves and releases are not treated as a drag.
        if(Physics.Raycast(ray, out hit, 1000f))
        {
            if(hit.transform.tag == "Button")
            {
                ButtonState state = hit.transform.GetComponent<ButtonState>();
                // The button is marked pressed here. TouchUpAt acts on it only if it is still
                // marked pressed.
                state.TouchDown();
            }
            m_touchStartY = position.y;
            previousY = position.y;
        }
    }
    
    void TouchMovedAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        
        RaycastHit hit;
        
        if(Physics.Raycast(ray, out hit, 1000f))
        {
            // Scrolls only after a press that started a drag, and only while the pointer is still
            // over a collider. previousY advances each time, so every move applies only the change
            // since the last one.
            if(previousY != -100f)
            {
                float moveDistance = position.y - previousY;
                for(int i = 0; i < m_GOs.Count; i++)
                {
                    ((GameObject)m_GOs[i]).transform.Translate(new Vector3(0, moveDistance * m_movingSpeed, 0));
                }
                previousY = position.y;
            }
        }
    }
    
    void TouchUpAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        
        RaycastHit hit;
        
        if(Physics.Raycast(ray, out hit, 1000f))
        {
            if(hit.transform.tag == "Button")
            {
                ButtonState state = hit.transform.GetComponent<ButtonState>();
                // The tab buttons and the back button are matched by object name. Anything else is
                // handled as a tile tap.
                if(state.m_bPressed)
                {
                    if(hit.transform.name == "BackButton")
                    {                        
                        if(SoundManager.IsSoundEnabled())
                        {
                            AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
                        }
                        GoBack();
                    }
                    else if(hit.transform.name == "TabCoinsPurchase")
                    {
                        m_activeTab = 1;
                        SetTabActive(m_activeTab);
                        ReloadData();
                    }
                    else if(hit.transform.name == "TabUpgrades")
                    {
                        m_activeTab = 2;
                        SetTabActive(m_activeTab);                       
                        ReloadData();
                    }
                    else if(Mathf.Abs(m_touchStartY - position.y) < 0.3f)
                    {
                        // This branch is reached only when the pointer moved less than 0.3 pixels
                        // vertically since the press, so dragging across a tile does not buy it.
                        if(SoundManager.IsSoundEnabled())
                        {
                            AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
                        }
                        StoreTile tile = hit.transform.GetComponent<StoreTile>();
                        if(tile != null)
                        {
                            Debug.Log("tile.m_index: " + tile.m_index);   
                            Purchase purchase = (Purchase)Purchases.Instance.m_list[tile.m_index];
                            decimal coinsAvailable = Unibiller.GetCurrencyBalance("gold");
                            Debug.Log("purchase.m_coinsRequired: " + purchase.m_coinsRequired + "   coinsAvailable: " + coinsAvailable);
                            // A price of 0, as on a fully upgraded entry, makes the tap do
                            // nothing.
                            if(purchase.m_coinsRequired > 0)
                            {
                                if(purchase.m_coinsRequired <= coinsAvailable)
                                {
                                    // The new level must be saved before RefreshStoreDetails runs,
                                    // because the refresh reads it back. Example: magnet at level
                                    // 0 with 300 gold drops the balance to 50 and saves level 1,
                                    // and the rebuilt list shows 1000 for the next step.
                                    purchase.m_currentLevel++;
                                    Unibiller.DebitBalance("gold", purchase.m_coinsRequired);
                                    PreviewLabs.PlayerPrefs.SetInt(purchase.m_key, purchase.m_currentLevel);
                                    PreviewLabs.PlayerPrefs.Flush();
                                    Purchases.Instance.RefreshStoreDetails();
                                    ReloadData();                                    
                                }
                                else
                                {
                                    // Held as the dialog, so the store leaves Escape to the screen until it closes.
                                    m_waitingDialog = (GameObject)Instantiate(m_notEnoughCoinsScreenPrefab, m_notEnoughCoinsScreenPrefab.transform.position, m_notEnoughCoinsScreenPrefab.transform.rotation);
                                }
                            }
                        }
                        
                        BuyCoinTile buyTile = hit.transform.GetComponent<BuyCoinTile>();
                        if(buyTile != null)
                        {
                            // The waiting dialog opens before the purchase starts and blocks input
                            // until a Unibiller callback destroys it.
                            m_waitingDialog = (GameObject)Instantiate(m_waitingDialogPrefab, m_waitingDialogPrefab.transform.position, m_waitingDialogPrefab.transform.rotation);
                            Debug.Log("buyTile.m_index : " + buyTile.m_index);
                            switch(buyTile.m_index)
                            {
                            case 0:
                                 Unibiller.initiatePurchase(m_purchasableItems[0], string.Empty);
                                 break;
                            case 1:
                                 Unibiller.initiatePurchase(m_purchasableItems[1], string.Empty);
                                 break;
                            case 2:
                                 Unibiller.initiatePurchase(m_purchasableItems[2], string.Empty);
                                 break;
                            case 3:
                                 Unibiller.initiatePurchase(m_purchasableItems[3], string.Empty);
                                 break;
                            case 4:
                                 Unibiller.initiatePurchase(m_purchasableItems[4], string.Empty);
                                 break;
                            }    
                        }                                                                        
                    }
                }
            }	
            // The spring-back runs only for a release that follows a started drag and that lands
            // on a collider.
            if(previousY != -100f)
            {               
                
                float minYVal = 100f;
                int closestIndex = 0;
                for(int i = 0; i < m_GOs.Count; i++)
                {
                    GameObject goItem = (GameObject)m_GOs[i];
                    float yDist = Mathf.Abs(goItem.transform.position.y);
                    if(yDist < minYVal)
                    {
                        minYVal = yDist;
                        closestIndex = i;
                    } 
                }
                // Clears the drag state before easing the list back into range.
                previousY = -100f;
                StartCoroutine(ApplyRubberbandEffect());
                m_touchStartY = -100f;
            } 
        }
        
        // Releases every tagged button wherever the pointer ended, so a button that was pressed
        // and then dragged off does not stay pressed.
        GameObject[] allButtons = GameObject.FindGameObjectsWithTag("Button");
        for(int i = 0; i < allButtons.Length; i++)
        {
            ButtonState state = allButtons[i].GetComponent<ButtonState>();
            if(state != null)
            {
                state.TouchUp();
            }
        }
    }
    
    void TouchCanceled(Vector3 position)
    {
        // Clears button presses the same way as a release, but without any tap action.
        GameObject[] allButtons = GameObject.FindGameObjectsWithTag("Button");
        for(int i = 0; i < allButtons.Length; i++)
        {
            ButtonState state = allButtons[i].GetComponent<ButtonState>();
            if(state != null)
            {
                state.TouchUp();
            }
        }
    }

    IEnumerator ApplyRubberbandEffect()
    {
        // Corrects the bottom edge first and then the top edge.
        if(m_GOs.Count > 0)
        {
            GameObject goN = (GameObject)m_GOs[m_GOs.Count - 1];
            // If the last tile is above m_yBottom, the list was pulled too far up. Each step lerps
            // 10% toward a point distanceToMove lower, which is a fixed step of distanceToMove /
            // 10 every 0.02 s. For example, with 0.5 to cover, tiles fall 0.05 per step and stop
            // after about 10 steps, possibly a little past the edge.
            if(goN.transform.position.y > m_yBottom)
            {
                float distanceToMove = goN.transform.position.y - m_yBottom;
                    
                while(goN.transform.position.y > m_yBottom)
                {
                    for(int i = 0; i < m_GOs.Count; i++)
                    {
                        GameObject go = (GameObject)m_GOs[i];
                        go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(go.transform.position.x, go.transform.position.y - distanceToMove, go.transform.position.z), 0.1f);
                    }
                    yield return new WaitForSeconds(0.02f);
                }
            }
            
            GameObject go1 = (GameObject)m_GOs[0];
            // In the mirror case, if the first tile sits below m_yTop, all tiles rise in the same
            // fixed steps until it reaches m_yTop.
            if(go1.transform.position.y < m_yTop)
            {
                float distanceToMove = m_yTop - go1.transform.position.y;                
                while(go1.transform.position.y < m_yTop)
                {
                    for(int i = 0; i < m_GOs.Count; i++)
                    {
                        GameObject go = (GameObject)m_GOs[i];
                        go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(go.transform.position.x, go.transform.position.y + distanceToMove, go.transform.position.z), 0.1f);
                    }
                    yield return new WaitForSeconds(0.02f);
                }
            }
        }
    }
    
    /// <summary>
    /// Lets other objects switch the store to the coin tab and refresh it.
    /// </summary>
    public void GoToBuyCoins()
    {
        m_activeTab = 1;
        SetTabActive(m_activeTab);
        ReloadData();
    }
    
    void GoBack()
    {
        // The saved BackScene value picks the scene to return to. Any other value leaves the store
        // open.
        if(PreviewLabs.PlayerPrefs.GetString("BackScene") == "GamePlay")
        {
            Application.LoadLevel("GamePlay");
        }
        else if(PreviewLabs.PlayerPrefs.GetString("BackScene") == "Leaderboard")
        {
            Application.LoadLevel("Leaderboard");
        }
    }
}

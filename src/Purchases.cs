/*
 * Builds and caches the store's upgrade catalogue as six Purchase entries, one per upgrade. Each
 * entry reads its current level from PreviewLabs.PlayerPrefs and carries the text and coin price
 * of the next step. The first read of Instance fills m_list. RefreshStoreDetails rebuilds the list
 * from the saved levels, and the store calls it after saving a new level so that prices move on.
 * Each entry's m_index equals its list position, so callers can index m_list with it.
 */
using UnityEngine;
using System.Collections;

public class Purchases
{
    /// <summary>
    /// Created together with the class. Callers should go through Instance rather than this field,
    /// because only Instance triggers the first fill of m_list.
    /// </summary>
    private static Purchases instance = new Purchases();
    /// <summary>
    /// Guards Initialize so that m_list is built only once. Later rebuilds call RefreshStoreDetails
    /// directly.
    /// </summary>
    private bool m_bInitialized = false;
    
    /// <summary>
    /// Holds Purchase objects in a fixed order: magnet, flying, fast invisible, score multiplier,
    /// coins multiplier, power spawn. Callers cast entries back to Purchase and rely on position i
    /// always meaning the same upgrade.
    /// </summary>
    public ArrayList m_list = new ArrayList();
    
    public static Purchases Instance
    {
        get
        {
            // Runs on every access, but Initialize does work only the first time.
            instance.Initialize();
            return instance;
        }
    }
    
    private void Initialize()
    {
        if(m_bInitialized)
        {
            return;
        }
        m_bInitialized = true;
        RefreshStoreDetails();
    }
    
    public void RefreshStoreDetails()
    {
        // Cleared first so that a repeated refresh replaces the entries instead of appending to
        // them. After this call the list again holds six entries.
        m_list.Clear();
        // Counts up with each Add, so every Purchase's m_index matches the slot it lands in, from
        // 0 to 5.
        int purchaseIndex = 0;
        Purchase purchase = GetFillMagnetPowerPurchase(purchaseIndex);
        m_list.Add(purchase);
        purchaseIndex++;
        purchase = GetFillFlyingPowerPurchase(purchaseIndex);
        m_list.Add(purchase);
        purchaseIndex++;
        purchase = GetFillFastInvisiblePowerPurchase(purchaseIndex);
        m_list.Add(purchase);
        purchaseIndex++;
        purchase = GetFillScoreMultiplierPurchase(purchaseIndex);
        m_list.Add(purchase);
        purchaseIndex++;
        purchase = GetFillCoinsMultiplierPurchase(purchaseIndex);
        m_list.Add(purchase);
        purchaseIndex++;
        purchase = GetFillPowerSpawnPurchase(purchaseIndex);
        m_list.Add(purchase);
        purchaseIndex++;
    }
    
    /// <summary>
    /// Every builder follows the same pattern. It reads the level from the saved key, using 0 when
    /// the key is absent, then a switch picks the text and price for buying the next level. Levels
    /// 0 to 4 can be bought, and level 5 reads Fully Upgraded with price 0. Any other stored value
    /// matches no case, which leaves m_subTitle null and m_coinsRequired 0.
    /// </summary>
    public Purchase GetFillMagnetPowerPurchase(int purchaseIndex)
    {
        Purchase purchase = new Purchase();
        purchase.m_index = purchaseIndex;
        purchase.m_key = "MagnetPowerLevel";
        // The default of 0 means an upgrade that was never bought starts at the first price. The
        // store writes this same key back after a purchase.
        purchase.m_currentLevel = PreviewLabs.PlayerPrefs.GetInt(purchase.m_key, 0);
        purchase.m_title = "Magnet Power";
        switch(purchase.m_currentLevel)
        {
        case 0:
            purchase.m_subTitle = "Increase duration by 25%";
            // Example: at level 0 the player pays 250 coins to reach level 1. After that, a
            // refresh shows 1000 for the step to level 2.
            purchase.m_coinsRequired = 250;
            break;
        case 1:
            purchase.m_subTitle = "Increase duration by 50%";
            purchase.m_coinsRequired = 1000;
            break;
        case 2:
            purchase.m_subTitle = "Increase duration by 75%";
            purchase.m_coinsRequired = 10000;
            break;
        case 3:
            purchase.m_subTitle = "Increase duration by 100%";
            purchase.m_coinsRequired = 50000;
            break;
        case 4:
            purchase.m_subTitle = "Increase duration by 200%";
            purchase.m_coinsRequired = 100000;
            break;
        case 5:
            purchase.m_subTitle = "Fully Upgraded";
            // The store checks for a price of 0 to refuse any further buys of this upgrade.
            purchase.m_coinsRequired = 0;
            break;
        }
        return purchase;
    }
    
    /// <summary>
    /// Uses the same prices and texts as the magnet upgrade, but under its own save key.
    /// </summary>
    public Purchase GetFillFlyingPowerPurchase(int purchaseIndex)
    {
        Purchase purchase = new Purchase();
        purchase.m_index = purchaseIndex;
        purchase.m_key = "FlyingPowerLevel";
        purchase.m_currentLevel = PreviewLabs.PlayerPrefs.GetInt(purchase.m_key, 0);
        purchase.m_title = "Flying Power";
        switch(purchase.m_currentLevel)
        {
        case 0:
            purchase.m_subTitle = "Increase duration by 25%";
            purchase.m_coinsRequired = 250;
            break;
        case 1:
            purchase.m_subTitle = "Increase duration by 50%";
            purchase.m_coinsRequired = 1000;
            break;
        case 2:
            purchase.m_subTitle = "Increase duration by 75%";
            purchase.m_coinsRequired = 10000;
            break;
        case 3:
            purchase.m_subTitle = "Increase duration by 100%";
            purchase.m_coinsRequired = 50000;
            break;
        case 4:
            purchase.m_subTitle = "Increase duration by 200%";
            purchase.m_coinsRequired = 100000;
            break;
        case 5:
            purchase.m_subTitle = "Fully Upgraded";
            purchase.m_coinsRequired = 0;
            break;
        }
        return purchase;
    }
    
    /// <summary>
    /// Matches the magnet table, except that the first step costs 500 instead of 250.
    /// </summary>
    public Purchase GetFillFastInvisiblePowerPurchase(int purchaseIndex)
    {
        Purchase purchase = new Purchase();
        purchase.m_index = purchaseIndex;
        purchase.m_key = "FastInvisiblePowerLevel";
        purchase.m_currentLevel = PreviewLabs.PlayerPrefs.GetInt(purchase.m_key, 0);
        purchase.m_title = "Fast Invisible Power";
        switch(purchase.m_currentLevel)
        {
        case 0:
            purchase.m_subTitle = "Increase duration by 25%";
            purchase.m_coinsRequired = 500;
            break;
        case 1:
            purchase.m_subTitle = "Increase duration by 50%";
            purchase.m_coinsRequired = 1000;
            break;
        case 2:
            purchase.m_subTitle = "Increase duration by 75%";
            purchase.m_coinsRequired = 10000;
            break;
        case 3:
            purchase.m_subTitle = "Increase duration by 100%";
            purchase.m_coinsRequired = 50000;
            break;
        case 4:
            purchase.m_subTitle = "Increase duration by 200%";
            purchase.m_coinsRequired = 100000;
            break;
        case 5:
            purchase.m_subTitle = "Fully Upgraded";
            purchase.m_coinsRequired = 0;
            break;
        }
        return purchase;
    }
    
    /// <summary>
    /// The prices climb more steeply here: the last buyable step, from level 4, costs 500000.
    /// </summary>
    public Purchase GetFillScoreMultiplierPurchase(int purchaseIndex)
    {
        Purchase purchase = new Purchase();
        purchase.m_index = purchaseIndex;
        purchase.m_key = "ScoreMultiplierLevel";
        purchase.m_currentLevel = PreviewLabs.PlayerPrefs.GetInt(purchase.m_key, 0);
        purchase.m_title = "Score Multiplier";
        switch(purchase.m_currentLevel)
        {
        // The subtitle names the multiplier reached after buying, which is the current level plus
        // 2. Level 0 shows 2 and level 4 shows 6.
        case 0:
            purchase.m_subTitle = "Increase Score Multiplier to 2";
            purchase.m_coinsRequired = 500;
            break;
        case 1:
            purchase.m_subTitle = "Increase Score Multiplier to 3";
            purchase.m_coinsRequired = 1000;
            break;
        case 2:
            purchase.m_subTitle = "Increase Score Multiplier to 4";
            purchase.m_coinsRequired = 10000;
            break;
        case 3:
            purchase.m_subTitle = "Increase Score Multiplier to 5";
            purchase.m_coinsRequired = 100000;
            break;
        case 4:
            purchase.m_subTitle = "Increase Score Multiplier to 6";
            purchase.m_coinsRequired = 500000;
            break;
        case 5:
            purchase.m_subTitle = "Fully Upgraded";
            purchase.m_coinsRequired = 0;
            break;
        }
        return purchase;
    }
    
    /// <summary>
    /// Uses the same price ladder as the score multiplier. The subtitle gives the coin value after
    /// the step, which is again the level plus 2.
    /// </summary>
    public Purchase GetFillCoinsMultiplierPurchase(int purchaseIndex)
    {
        Purchase purchase = new Purchase();
        purchase.m_index = purchaseIndex;
        purchase.m_key = "CoinsMultiplierLevel";
        purchase.m_currentLevel = PreviewLabs.PlayerPrefs.GetInt(purchase.m_key, 0);
        purchase.m_title = "Coins Multiplier";
        switch(purchase.m_currentLevel)
        {
        case 0:
            purchase.m_subTitle = "Increase Coin value to 2";
            purchase.m_coinsRequired = 500;
            break;
        case 1:
            purchase.m_subTitle = "Increase Coin value to 3";
            purchase.m_coinsRequired = 1000;
            break;
        case 2:
            purchase.m_subTitle = "Increase Coin value to 4";
            purchase.m_coinsRequired = 10000;
            break;
        case 3:
            purchase.m_subTitle = "Increase Coin value to 5";
            purchase.m_coinsRequired = 100000;
            break;
        case 4:
            purchase.m_subTitle = "Increase Coin value to 6";
            purchase.m_coinsRequired = 500000;
            break;
        case 5:
            purchase.m_subTitle = "Fully Upgraded";
            purchase.m_coinsRequired = 0;
            break;
        }
        return purchase;
    }
    
    /// <summary>
    /// Uses the same price ladder as the multipliers. The subtitle gives the spawn-time cut after
    /// the step, starting at 20% from level 0 and rising by 10 points per level to 60% from level
    /// 4.
    /// </summary>
    public Purchase GetFillPowerSpawnPurchase(int purchaseIndex)
    {
        Purchase purchase = new Purchase();
        purchase.m_index = purchaseIndex;
        purchase.m_key = "PowerSpawnLevel";
        purchase.m_currentLevel = PreviewLabs.PlayerPrefs.GetInt(purchase.m_key, 0);
        purchase.m_title = "Power Spawn";
        switch(purchase.m_currentLevel)
        {
        case 0:
            purchase.m_subTitle = "Decrease Spawn time by 20%";
            purchase.m_coinsRequired = 500;
            break;
        case 1:
            purchase.m_subTitle = "Decrease Spawn time by 30%";
            purchase.m_coinsRequired = 1000;
            break;
        case 2:
            purchase.m_subTitle = "Decrease Spawn time by 40%";
            purchase.m_coinsRequired = 10000;
            break;
        case 3:
            purchase.m_subTitle = "Decrease Spawn time by 50%";
            purchase.m_coinsRequired = 100000;
            break;
        case 4:
            purchase.m_subTitle = "Decrease Spawn time by 60%";
            purchase.m_coinsRequired = 500000;
            break;
        case 5:
            purchase.m_subTitle = "Fully Upgraded";
            purchase.m_coinsRequired = 0;
            break;
        }
        return purchase;
    }
}

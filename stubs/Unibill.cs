/*
 * Stand-in for Unibill (an in-app billing library). Initialise reads the inventory resource
 * "unibillInventory.json" and reports ready; the "gold" ledger is real and kept in a file in
 * Application.persistentDataPath. No store is reached: every purchase answers unpaid through
 * onPurchaseFailed and credits nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
    public string Id;
    public string name;
    public string description;
}

public static class Unibiller
{
    /// <summary>
    /// Only onBillerReady and onPurchaseFailed are ever raised by this stub; Unibill also raises
    /// the other events for completed, cancelled, restored and refunded purchases.
    /// </summary>
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseRefunded;

    static PurchasableItem[] s_items;
    static Dictionary<string, decimal> s_ledger;

    static string LedgerPath { get { return Path.Combine(Application.persistentDataPath, "UnibillLedger.json"); } }

    static Dictionary<string, decimal> Ledger
    {
        get
        {
            if (s_ledger == null)
                s_ledger = File.Exists(LedgerPath) ? JsonSerializer.Deserialize<Dictionary<string, decimal>>(File.ReadAllText(LedgerPath)) : new Dictionary<string, decimal>();
            return s_ledger;
        }
    }

    public static PurchasableItem[] AllPurchasableItems
    {
        get
        {
            if (s_items == null)
            {
                TextAsset inventory = (TextAsset)Resources.Load("unibillInventory.json", typeof(TextAsset));
                s_items = inventory == null ? new PurchasableItem[0] : JsonDocument.Parse(inventory.text).RootElement.GetProperty("items").EnumerateArray()
                    .Select(e => new PurchasableItem { Id = e.GetProperty("id").GetString(), name = e.GetProperty("name").GetString(), description = e.GetProperty("description").GetString() })
                    .ToArray();
            }
            return s_items;
        }
    }

    public static void Initialise()
    {
        Debug.Log("Unibill: " + AllPurchasableItems.Length + " items");
        if (onBillerReady != null) onBillerReady(AllPurchasableItems.Length > 0 ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
    }

    public static decimal GetCurrencyBalance(string currency) { decimal v; return Ledger.TryGetValue(currency, out v) ? v : 0; }

    public static void CreditBalance(string currency, decimal amount)
    {
        Ledger[currency] = GetCurrencyBalance(currency) + amount;
        File.WriteAllText(LedgerPath, JsonSerializer.Serialize(Ledger));
    }

    public static bool DebitBalance(string currency, decimal amount)
    {
        if (GetCurrencyBalance(currency) < amount) return false;
        CreditBalance(currency, -amount);
        return true;
    }

    /// <summary>
    /// Always gives 0 here, so no item ever counts as bought; Unibill gives how many times the item
    /// has been purchased.
    /// </summary>
    public static int GetPurchaseCount(PurchasableItem item) { return 0; }

    public static void initiatePurchase(PurchasableItem item, string developerPayload)
    {
        Debug.Log("Unibill: purchase of " + item.Id + " not paid");
        if (onPurchaseFailed != null) onPurchaseFailed(item);
    }
}

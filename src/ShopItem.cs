/*
 * Serializable shop entry data: price, reward amount, weapon, unlock requirement and category,
 * plus per-store product ids and prices in storeData; OnPurchased does nothing unless overridden.
 */
using Newtonsoft.Json;
using System;
using UnityEngine.Purchasing;

[Serializable]
public class ShopItem
{
    public string id;
    public string iconId;
    public string name;
    public string description;
    public float shopPrice;
    public WeaponType weaponType;
    public int amount;
    public UnlockList unlockIndex;
    public ShopCategory category;
    public StoreData[] storeData;

    public virtual void OnPurchased() {}
}

[Serializable]
public class StoreData
{
    public EStoreId eStoreId;
    public string productId;
    public float price;
}

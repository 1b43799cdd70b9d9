/*
 * Holds the shop's weapon items and coin items, loaded from the "ShopItemsConfig" resource.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class ShopItemsConfig : Config<ShopItemsConfig> {
    /// <summary>
    /// The JSON key contains a space, so it is mapped explicitly.
    /// </summary>
    [JsonProperty("weapons items")]
    public List<ShopItem> weaponItems;


    [JsonProperty("coins")]
    public List<ShopItem> coins;

    public static void Init() {
        load("ShopItemsConfig");
    }
}

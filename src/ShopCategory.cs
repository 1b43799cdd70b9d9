/// <summary>
/// Shop sections, where None is zero and so the default when unset.
/// </summary>
public enum ShopCategory
{
    None,
    Weapons,
    Coins,
    UpgradePoints,
    Specials
}

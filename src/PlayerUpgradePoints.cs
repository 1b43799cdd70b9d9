// ReSharper disable once CheckNamespace
public class PlayerUpgradePoints : PlayerResources
{
    public PlayerUpgradePoints(int initialAmount) : base(initialAmount)
    {
    }
}

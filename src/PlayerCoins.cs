// ReSharper disable once CheckNamespace
public class PlayerCoins : PlayerResources
{
    public PlayerCoins(int initialAmount) : base(initialAmount)
    {
    }
}

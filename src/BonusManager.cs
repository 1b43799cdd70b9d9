// ReSharper disable once CheckNamespace

public class BonusManager
{
    private int waitDuration;

    public Chest chest { get; private set; }

    /// <summary>
    /// Returns the seconds until the next supply. If the stored time has passed, it starts a fresh
    /// interval from now; otherwise it reports the time left. Either way, it schedules a local
    /// notification for that wait.
    /// </summary>
    public int getNextBonusDuration()
    {
        if (UnixTimestamp.GetTotalSeconds() >= (int) Game.data.nextDatePrizeAvailable)
        {
            waitDuration = Config<BonusConfigs>.instance.supplyInterval;
            Game.data.nextDatePrizeAvailable = UnixTimestamp.GetTotalSeconds() + waitDuration;
        }
        else
        {
            waitDuration = updateWaitDuration();
        }

        Game.notificationManager.SendLocal(waitDuration, StringConstants.GAME_TITLE,
            STRING.Get(StringIDs.notification_supply.ToString()), Game.Supply);
        return waitDuration;
    }

    public int updateWaitDuration()
    {
        // Positive while the stored time is still ahead of now; negative once it has passed.
        return (int) Game.data.nextDatePrizeAvailable - UnixTimestamp.GetTotalSeconds();
    }

    public void getBonus()
    {
        Game.analyticsHelper.SendEvent(new AnalyticsEvent("get_small_bonus"));

        // Constructing a Chest grants its rewards immediately, because its constructor calls
        // openChest.
        chest = new Chest();
    }
}

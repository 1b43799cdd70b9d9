/*
 * Tracks lives as a count plus the timestamp of the last recovery, regaining one life per
 * GameData.LifeRecoverTime seconds up to GameData.MaxLives. Update sums frame time and calls
 * RecoverLives once per whole elapsed second. RemoveLife, addLife and HardRecoverLives change the
 * count and reset the recovery timestamp. Each path except HardRecoverLives reschedules the hearts
 * notification through updateLifeNotification.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Player
{
    private float secondsElapsedFloat;
    private int secondsElapsed;

    public bool LifeNotificationSended;

    private const int NOTIFICATION_DELAY = 3;

    public event VoidDelegate OnLifesUp;

    private bool _isAnimateAllHearts;

    public float lives01()
    {
        // Gives progress toward the next life from 0 to 1 over a fixed 300 seconds; for example,
        // 150 seconds since the stored time gives 0.5.
        return Mathf.Clamp01((UnixTimestamp.GetTotalSeconds() - getLifeRecoveredAt()) / 300f);
    }

    public int lifeRespawnIn()
    {
        // Seconds until the next life; this goes negative once more than one recovery period has
        // passed.
        return GameData.LifeRecoverTime - (UnixTimestamp.GetTotalSeconds() - getLifeRecoveredAt());
    }

    /// <summary>
    /// Reading the flag also clears it, so only the first read after it was set returns true.
    /// </summary>
    public bool isAnimateAllHearts
    {
        get
        {
            var result = _isAnimateAllHearts;
            _isAnimateAllHearts = false;
            return result;
        }
    }

    public int getLifeRecoveredAt()
    {
        var result = (int) Game.data.lifeRecoveredAt;
        // A value of -1 means no recovery time is recorded, so the first read stores the current
        // time.
        if (result == -1)
        {
            result = UpdateLifeRecoveredAt();
        }

        return result;
    }

    /// <summary>
    /// The penalty moves the stored time back so that leftover seconds carry into the next period;
    /// the method returns the current time, not the stored one.
    /// </summary>
    private int UpdateLifeRecoveredAt(int penalty = 0)
    {
        var now = UnixTimestamp.GetTotalSeconds();
        Game.data.lifeRecoveredAt = UnixTimestamp.GetTotalSeconds() - penalty;

        // Requests the all-hearts animation when the saved heart count is below the maximum but
        // lives are now full.
        if (PlayerPrefs.GetInt("hearts") < GameData.MaxLives &&
            (int) Game.data.lives == GameData.MaxLives)
        {
            _isAnimateAllHearts = true;
        }

        return now;
    }

    public void RecoverLives()
    {
        // Recovery runs only once lives01 reaches 1 and lives are not above MaxLives.
        if ((int) Game.data.lives > GameData.MaxLives ||
            !Mathf.Approximately(lives01(), 1f))
        {
            return;
        }

        if ((int) Game.data.lives < GameData.MaxLives && OnLifesUp != null)
        {
            OnLifesUp();
        }

        var data = Game.data;
        // Adds one life per whole period elapsed; with a period of 300 and 650 seconds elapsed,
        // two lives are added.
        data.lives = (int) data.lives +
            (UnixTimestamp.GetTotalSeconds() - getLifeRecoveredAt()) / GameData.LifeRecoverTime;

        LifeNotificationSended = (int) Game.data.lives == GameData.MaxLives;

        // The remainder, 50 in that example, becomes the penalty, so the stored time is set 50
        // seconds in the past.
        UpdateLifeRecoveredAt((UnixTimestamp.GetTotalSeconds() - getLifeRecoveredAt()) % GameData.LifeRecoverTime);

        // The hearts reminder is rescheduled from the new recovery time.
        updateLifeNotification();
    }

    public void HardRecoverLives()
    {
        Game.ui.resources.uiLivesPanel.animateAllHearts();
        Game.data.lives = GameData.MaxLives;

        Game.notificationManager.CancelNotification(Game.LivesRecovered);

        UpdateLifeRecoveredAt();
    }

    public void RemoveLife()
    {
        // At full lives the timer is idle, so losing the first life starts a period from now.
        if ((int) Game.data.lives == GameData.MaxLives)
        {
            UpdateLifeRecoveredAt();
        }

        Game.data.lives--;


        updateLifeNotification();
    }

    private void updateLifeNotification()
    {
        Game.notificationManager.CancelNotification(Game.LivesRecovered);

        if ((int) Game.data.lives >= GameData.MaxLives)
        {
            return;
        }

        // Waits for the current life, plus one period for each further missing life, plus 3
        // seconds. With MaxLives 5, lives 2, 100 seconds left and a period of 300, that is 100 +
        // 2*300 + 3 = 703.
        var waitDuration = lifeRespawnIn() +
                           (GameData.MaxLives -
                            (
                                (int) Game.data.lives +
                                1)) * GameData.LifeRecoverTime + NOTIFICATION_DELAY;
        Game.notificationManager.SendLocal(waitDuration, StringConstants.GAME_TITLE,
            STRING.Get(StringIDs.notification_hearts.ToString()), Game.LivesRecovered);
    }

    public void Update(float dt)
    {
        secondsElapsedFloat += dt;
        // Only crossing a whole-second boundary passes this check, so RecoverLives runs at most
        // once per call.
        if ((int) secondsElapsedFloat <= secondsElapsed)
        {
            return;
        }

        secondsElapsed = (int) secondsElapsedFloat;

        RecoverLives();
    }
    
    public void addLife()
    {
        if ((int) Game.data.lives >= GameData.MaxLives)
        {
            return;
        }
        
        Game.data.lives++;
        UpdateLifeRecoveredAt();
        updateLifeNotification();
    }
}

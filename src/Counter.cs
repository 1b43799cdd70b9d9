/*
 * Runs a whole-second countdown that advances only while counting and while Game.pause is false.
 * start splits the total seconds into hours, minutes and seconds; Update accumulates frame time
 * and calls singleStep once per full second. singleStep formats the current digits into
 * timerString, raises OnFinishing near the end, then decrements and raises OnTick with the text or
 * OnFinish when time runs out.
 */
using System.Collections;
using System.Text;
using UnityEngine;


public class Counter : MonoBehaviour {

    public int hours { get; private set; }
    public int minutes { get; private set; }
    public int seconds { get; private set; }

    StringBuilder timerString = new StringBuilder();
    private const int FINISHING_TIME = 6;

    float time;

    private bool _isCounting;
    public bool isCounting
    {
        get { return _isCounting; }
    }

    public event VoidDelegate OnFinish;
    public event System.Action<string> OnTick;
    public event VoidDelegate OnFinishing;

    public void start(int duration)
    {
        // Negative durations are ignored and leave any running countdown untouched.
        if (duration < 0)
        {
            return;
        }
        resetRemainingTime(duration);
        // Clearing the fraction makes the first step come a full second after start.
        time = 0;
        _isCounting = true;
    }

    /// <summary>
    /// Runs as a coroutine, so it must be started with StartCoroutine; the delay is in scaled time.
    /// </summary>
    public IEnumerator delayedStart(float delay, int duration)
    {
        yield return new WaitForSeconds(delay);
        start(duration);
    }

    public string getRemainingTime()
    {
        return timerString.ToString();
    }

    public void resetRemainingTime(int totalTime)
    {
        // Example: 3725 gives 1 h, 2 m and 5 s.
        hours = totalTime / 3600;
        int hoursSeconds = hours * 3600;
        minutes = (totalTime - hoursSeconds) / 60;
        seconds = totalTime - hoursSeconds - (minutes * 60);
    }

    void Update()
    {
        if (!_isCounting)
        {
            return;
        }
        if (Game.pause)
            return;

        time += Time.deltaTime;

        // Any excess over one second is discarded, and at most one step runs per frame.
        if (time >= 1)
        {
            time = 0;
            singleStep();
        }
    }

    void singleStep()
    {
        // The text shows the digits before this step's decrement, and hours hide the seconds, e.g.
        // "1h 2m".
        timerString.Length = 0;
        if (hours > 0)
        {
            timerString.AppendFormat("{0}h {1}m", hours, minutes);
        }
        else if (minutes > 0)
        {
            timerString.AppendFormat("{0}m {1}s", minutes, seconds);
        }
        else
        {
            timerString.AppendFormat("{0}s", seconds);
        }

        // Fires on each of the steps where 6 down to 2 seconds remain in the final minute, five
        // times in a full run.
        if (hours == 0 && minutes == 0 && seconds <= FINISHING_TIME && seconds > 1)
        {
            Finishing();
        }

        // Borrowing turns 1m 0s into 0m 59s. At 0h 0m 0s all three fields drop to -1 and Finish
        // fires, so start(3) ticks "3s", "2s" and "1s" and finishes on the fourth step.
        if (--seconds < 0)
        {
            if (--minutes >= 0)
            {
                seconds = 59;
                Tick();
            }
            else if (--hours >= 0)
            {
                seconds = 59;
                minutes = 59;
                Tick();
            }
            else
            {
                Finish();
            }
        }
        else
        {
            Tick();
        }
    }

    void Tick()
    {
        if (OnTick != null)
        {
            OnTick(getRemainingTime());
        }
    }

    public void Finish()
    {
        _isCounting = false;
        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    public void Finishing()
    {
        if (OnFinishing != null)
        {
            OnFinishing();
        }
    }
    /// <summary>
    /// Stops without raising OnFinish; only start resumes counting, and it resets the digits.
    /// </summary>
    public void Stop()
    {
        _isCounting = false;
     }

     /// <summary>
     /// Returns (minutes, seconds) by default and (hours, minutes) when isHours is true.
     /// </summary>
     public Vector2 getShortTimeDigits(bool isHours=false)
     {
        return isHours 
            ? new Vector2(hours, minutes) 
            : new Vector2(minutes, seconds);
     }

     public Vector3 getLongTimeDigits()
     {
        return new Vector3(hours, minutes, seconds);
     }

     /// <summary>
     /// Drops the hour part: 3725 returns (2, 5), not 62 minutes.
     /// </summary>
     public static Vector2 FormatSeconds(int sec)
     {
        int hours = sec / 3600;

        int hoursSeconds = hours * 3600;

        int minutes = (sec - hoursSeconds) / 60;

        int seconds = sec - hoursSeconds - (minutes * 60);

        return new Vector2(minutes, seconds);
     }
}

/*
 * Adds enemy and wave counters to PlayerScores; its isNewHighScore field hides the base property,
 * and reset clears both.
 */
using UnityEngine;

public class PlayerEndlessScores : PlayerScores {
    public int enemiesDestroyed;
    public int waveIdx;
    public bool isNewHighScore;

    public override void reset() {
        base.reset();
        isNewHighScore = false;
        enemiesDestroyed = waveIdx = 0;
    }

}

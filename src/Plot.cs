[System.Serializable]
public class Plot {
    public int slide;
    public string sprite;
    public string storyLines;
    public bool isDisposable;
    /// <summary>
    /// Delay in seconds before a plot sprite is shown.
    /// </summary>
    public const float SPRITE_DISPLAY_DELAY = 1f;

    public Plot(int slideParam, string spriteParam, string storyLinesParam, bool isDisposableParam = false) {
        slide = slideParam;
        sprite = spriteParam;
        storyLines = storyLinesParam;
        isDisposable = isDisposableParam;
    }
}

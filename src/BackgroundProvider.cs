using UnityEngine;

public static class BackgroundProvider
{
    /// <summary>
    /// The background sprite of that name from Resources/Backgrounds.
    /// </summary>
    public static Sprite GetBackGround(string name)
    {
        return Resources.Load<Sprite>("Backgrounds/" + name);
    }
}

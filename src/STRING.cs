using System.Collections.Generic;

public static class STRING
{
    private static Translations _translations;

    public static void Initialize(Translations translations)
    {
        _translations = translations;
    }

    /// <summary>
    /// The text of id in Game.language, or the id itself when there is none.
    /// </summary>
    public static string Get(string id)
    {
        Dictionary<string, string> texts;
        string text;
        if (_translations != null && Game.language != null && _translations.TryGetValue(Game.language, out texts) && texts.TryGetValue(id, out text))
        {
            return text;
        }
        return id;
    }
}

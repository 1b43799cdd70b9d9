using System.Collections.Generic;

/// <summary>
/// The "translations" resource: texts by language code, then by text id.
/// </summary>
public class Translations : Dictionary<string, Dictionary<string, string>>
{
}

/*
 * Current Unix time in whole seconds, cut toward zero and cast to int.
 */
using System;

public static class UnixTimestamp
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Whole seconds since 1970-01-01 UTC.
    /// </summary>
    public static int GetTotalSeconds()
    {
        return (int)(DateTime.UtcNow - Epoch).TotalSeconds;
    }
}

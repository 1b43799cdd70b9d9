/*
 * Maps aircraft ids to localized display names. Keys have the form AircraftConfig.simpleName
 * yields, such as "aid-jet". Each value is fetched through STRING.Get using the name of the
 * matching StringIDs member.
 */
using System.Collections.Generic;

public static class LocalizationData
{
    public static Dictionary<string,string> AircraftsDictionary = new Dictionary<string, string>();

    /// <summary>
    /// Dictionary.Add throws on an existing key, so this must run only once per process.
    /// </summary>
    public static void Init()
    {
        AircraftsDictionary.Add("aid-jet", STRING.Get(StringIDs.aidjet.ToString()));
        AircraftsDictionary.Add("bomber1-f117", STRING.Get(StringIDs.bomber1f117.ToString()));
        AircraftsDictionary.Add("bomber2-b2", STRING.Get(StringIDs.bomber2b2.ToString()));
        AircraftsDictionary.Add("bomber3", STRING.Get(StringIDs.bomber3.ToString()));
        AircraftsDictionary.Add("chopper1", STRING.Get(StringIDs.chopper1.ToString()));
        AircraftsDictionary.Add("chopper2", STRING.Get(StringIDs.chopper2.ToString()));
        AircraftsDictionary.Add("jet1", STRING.Get(StringIDs.jet1.ToString()));
        AircraftsDictionary.Add("jet2", STRING.Get(StringIDs.jet2.ToString()));
        AircraftsDictionary.Add("plane1", STRING.Get(StringIDs.plane1.ToString()));
        AircraftsDictionary.Add("plane2", STRING.Get(StringIDs.plane2.ToString()));
    }
}

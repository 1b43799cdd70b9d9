/*
 * Serializable holder for a list of modification names given as strings.
 */
using System.Collections.Generic;

[System.Serializable]
public class AircraftModificators {
    public List<string> mods;
}

/// <summary>
/// Aircraft kinds, where None is zero and so the default for an unset value.
/// </summary>
public enum AircraftType
{
    None,
    bomber1f117,
    bomber2b2,
    chopper1,
    chopper2,
    jet1,
    jet2,
    plane1,
    plane2,
    aidJet,
    bomber3,
    bomber4e3
}

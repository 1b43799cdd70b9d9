/// <summary>
/// End points mode.
/// </summary>
public enum eEndPointsMode {
	/// <summary>
	/// AUTO is 0 and so is the default for an unset field.
	/// </summary>
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}

/// <summary>
/// Wrap mode.
/// </summary>
public enum eWrapMode {
	/// <summary>
	/// ONCE is 0 and so is the default for an unset field.
	/// </summary>
	ONCE,
	LOOP
}

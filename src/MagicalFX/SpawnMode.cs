namespace MagicalFX {
	/// <summary>
	/// Spawn mode.
	/// </summary>
	public enum SpawnMode {
		/// <summary>
		/// Static is 0 and so is the default for an unset field.
		/// </summary>
		Static,
		OnDirection
	}
}

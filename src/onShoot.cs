/// <summary>
/// Callback type with no parameters and no return value, visible only inside its assembly.
/// </summary>
internal delegate void onShoot();

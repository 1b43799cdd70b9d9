/// <summary>
/// Void delegate.
/// </summary>
public delegate void VoidDelegate();

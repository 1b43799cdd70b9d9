/// <summary>
/// Delegate on when weapon is ready
/// </summary>
public delegate void WeaponCallback(IWeapon weapon);

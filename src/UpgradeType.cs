/// <summary>
/// Two upgrade kinds; Passive is 0, the default value.
/// </summary>
public enum UpgradeType
{
  Passive,
  OnTimeTick
}

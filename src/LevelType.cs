/// <summary>
/// Level kinds, where None is zero and so the default when unset.
/// </summary>
public enum LevelType
{
    None,
	BasicLevel,
	Survival,
	FruitNinja,
	Endless
}

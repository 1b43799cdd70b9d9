public enum LevelType
{
    None,
	BasicLevel,
	Survival,
	FruitNinja,
	Endless,
	Tutorial,
	VERYFIRST_1
}

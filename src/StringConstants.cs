/// <summary>
/// Holds the game's fixed string keys: names for tags, sprites, upgrade and statistics kinds,
/// languages, level indices and unlock ids. Several constants are built at compile time by joining
/// PLAYER_PREFIX to a suffix, and some UNLOCK entries alias those, so editing the prefix renames
/// them all together. Other entries repeat similar words with different case or spacing, and
/// ordinal comparison treats them as distinct strings.
/// </summary>
public static class StringConstants {
  public const string GOOGLE_PLAY_RATING_PAGE = "http://unity3d.com/";
  public const string GAME_TITLE = "Tower One";
  /// <summary>
  /// A key that starts with FREEZER_TUTORIAL_QUEST_PREFIX does not start with
  /// TUTORIAL_QUEST_PREFIX, though it contains it: "freezer_tutorial_x".StartsWith("tutorial_") is
  /// false, while Contains("tutorial_") is true.
  /// </summary>
  public const string TUTORIAL_QUEST_PREFIX = "tutorial_";
  public const string FREEZER_TUTORIAL_QUEST_PREFIX = "freezer_tutorial_";
  public const string PLAYER_PREFIX = "player_";
  /// <summary>
  /// The leading space is part of the value, so 100 + HP_POSTFIX gives "100 HP".
  /// </summary>
  public const string HP_POSTFIX = " HP";

  public const string PLAYER = "Player";
  public const string ENEMY_TAG = "Enemy";
  public const string COINS_SMALL_SPRITE = "coins small";
  public const string UPGRADE_POINTS = "upgrade points";
  public const string OK = "OK";
  public const string FIRST_RANK = "private";
  public const string WINDOW_SHOP = "w - shop";
  public const string BUTTON_NULL = "button - null";
  public const string VERSION = "v";
  public const string RESET = "Reset";
  public const string ONCE = "Once";
  public const string LOOP = "Loop";
  public const string AIDJET = "aid-jet!z";

  public const string INFINITY_SIGN = "∞";
  /// <summary>
  /// Level indices are strings, so they compare as text: "-1" equals START_TUTORIAL_LEVEL_INDEX but
  /// "-01" does not, and arithmetic on them needs parsing first.
  /// </summary>
  public const string START_TUTORIAL_LEVEL_INDEX = "-1";
  public const string FREEZER_TUTORIAL_LEVEL_INDEX = "-2";
  public const string ENDLESS_LEVEL_INDEX = "-10";

  /// <summary>
  /// Each value is PLAYER_PREFIX plus a suffix, fixed at compile time: PLAYER_EMP is "player_emp".
  /// </summary>
  public const string PLAYER_EMP = PLAYER_PREFIX + "emp";
  public const string PLAYER_FREEZER_ROCKET = PLAYER_PREFIX + "freezer_rocket";
  public const string PLAYER_BASIC_ROCKET = PLAYER_PREFIX + "basic_rocket";
  public const string PLAYER_TOWER = PLAYER_PREFIX + "tower";

  public const string PLAYER_RADAR = PLAYER_PREFIX + "radar";
  public const string PLAYER_SHIELD = PLAYER_PREFIX + "shield";
  public const string PLAYER_MINIGUN = PLAYER_PREFIX + "minigun";
  public const string PLAYER_REINFORCEMENTS = PLAYER_PREFIX + "reinforcements";
  /// <summary>
  /// This value has no prefix, so RADAR ("radar") does not equal PLAYER_RADAR ("player_radar").
  /// </summary>
  public const string RADAR = "radar";

  //  Weapon type
  public const string HEAVY_ROCKET = "heavy_rocket";

  //Upgrade type
  public const string UPGRADE_PRICE_TYPE_BASE = "Base";
  public const string UPGRADE_PRICE_TYPE_REGULAR_WEAPONS = "Regular weapons";
  public const string UPGRADE_PRICE_TYPE_SPECIAL_WEAPONS = "Special weapons";
  public const string UPGRADE_PRICE_TYPE_MODULES = "Modules";
  /// <summary>
  /// Likewise MINIGUN is "minigun", while PLAYER_MINIGUN is "player_minigun".
  /// </summary>
  public const string MINIGUN = "minigun";

  //Language
  public const string LANGUAGE_ENGLISH = "en";
  public const string LANGUAGE_RUSSIAN = "ru";
  public const string LANGUAGE_GERMAN = "de";

  //Plot sketches
  public const string BOSS_PLOT_SKETCH = "boss sketch";
  public const string TOWER_PLOT_SKETCH = "tower sketch";
  public const string FREEZER_ROCKET_SKETCH = "freezer rocket sketch";
  public const string PASSED_LEVEL_SPRITE = "passed level";

  //Avatar icons
  public const string EMP_AVATAR_SPRITENAME = "emp_avatar";
  /// <summary>
  /// This literal equals PLAYER_FREEZER_ROCKET + "_avatar" but does not follow a change to
  /// PLAYER_PREFIX; EMP_AVATAR_SPRITENAME, by contrast, has no prefix at all.
  /// </summary>
  public const string FREEZER_ROCKET_AVATAR_SPRITENAME = "player_freezer_rocket_avatar";
  public const string TOWER_AVATAR_SPRITENAME = "Tower HP";
  public const string BUTTON_GREEN_SPRITE = "button green";
  public const string BUTTON_GRAY_SPRITE = "button_gray";
  public const string QUESTION_MARK = "question mark";
  public const string STAR_SPRITE = "star";
  public const string RANK_CURRENT_SPRITE = "rank_current";

  public const string CHOPPER_1 = "chopper1";

  /// <summary>
  /// Names follow the pattern terrain_index, with index 0 to 2 for each of four terrains, so a name
  /// built as terrain + "_" + i matches only for i in that range.
  /// </summary>
  public const string BACKGROUND_WATER_0 = "water_0";
  public const string BACKGROUND_WATER_1 = "water_1";
  public const string BACKGROUND_WATER_2 = "water_2";
  public const string BACKGROUND_DESERT_0 = "desert_0";
  public const string BACKGROUND_DESERT_1 = "desert_1";
  public const string BACKGROUND_DESERT_2 = "desert_2";
  public const string BACKGROUND_MOUNTAINS_0 = "mountains_0";
  public const string BACKGROUND_MOUNTAINS_1 = "mountains_1";
  public const string BACKGROUND_MOUNTAINS_2 = "mountains_2";
  public const string BACKGROUND_LAND_0 = "land_0";
  public const string BACKGROUND_LAND_1 = "land_1";
  public const string BACKGROUND_LAND_2 = "land_2";


  //SkillsType
  public const string UPGRADE_HP_15 = "hp+15";//-----------HP-----------
  public const string UPGRADE_HP_5 = "hp+5";
  public const string UPGRADE_SPEED = "speed";
  public const string UPGRADE_DAMAGE = "damage";
  public const string UPGRADE_SLOWDOWNDAMAGE = "slowdowndamage";
  public const string UPGRADE_COOLDOWN = "cooldown";
  /// <summary>
  /// Capitalised, unlike the upgrade keys around it; "range" would not match it under ordinal
  /// comparison.
  /// </summary>
  public const string UPGRADE_RANGE = "Range";
  public const string UPGRADE_CAPACITY = "capacity";
  public const string UPGRADE_DAMAGE_REDUCE = "damage_reduce";
  public const string UPGRADE_DURATION = "duration";
  public const string UPGRADE_SLOWDOWN = "slowdown";
  /// <summary>
  /// The text differs from UPGRADE_HP_15 and UPGRADE_HP_5, so these are separate keys.
  /// </summary>
  public const string UPGRADE_HP = "Health points";
  public const string UPGRADE_RELOAD_TIME = "Reload time";
  public const string UPGRADE_HIT_AREA = "Hit area";

  //Statistics group
  public const string STATISTICS_GROUP_SPECIAL = "special";
  public const string STATISTICS_GROUP_REGULAR = "regular";
  public const string STATISTICS_GROUP_PLAYER_BASE = "player_base";
  public const string STATISTICS_GROUP_AIRCRAFT = "aircraft";

  //------------Unlocks constants----------------
  public const string UNLOCK_01 = PLAYER_BASIC_ROCKET;
  public const string UNLOCK_02 = PLAYER_FREEZER_ROCKET;
  public const string UNLOCK_03 = "Heavy Rocket";
  public const string UNLOCK_04 = PLAYER_EMP;
  public const string UNLOCK_05 = "tornado";
  public const string UNLOCK_06 = "bomb";
  public const string UNLOCK_10 = PLAYER_SHIELD;
  public const string UNLOCK_11 = PLAYER_MINIGUN;
  public const string UNLOCK_12 = "Radar";
  public const string UNLOCK_13 = "Reinforcements";
  public const string UNLOCK_14 = PLAYER_TOWER;
}

/*
 * Enums shared across the game for records, card states, error codes, screen aspects, HUD
 * messages, event value types, resources, level states and quest types.
 */
using UnityEngine;
using System;

public enum GameRecordType
{
    None,
    LevelEnd,
    SpendCoins,
    SpendUpgradePoints,
    inAppPurchase,
    SupplyCrates,
    PurchaseLifes,
    InsufficientFunds,
    RateGame
}

public enum CardState
{
    None,
    Unlocked,
    Available,
    Unavailable
}

public enum GameErrorCode
{
	/// <summary>
	/// The explicit values keep these codes fixed if members are added or reordered.
	/// </summary>
	Unknown		= -1,
	JsonFail	= 1000,
	ServerError = 2000,
}

public enum ScreenAspects
{
    ratio_16x9,
    ratio_4x3,
    ratio_iPhoneX
}

public enum HudMessage
{
    combo,
    hitsInARow,
    coins
}

public enum EEventyType
{
    None,
    String,
    Int,
    Float    
}

public enum PlayerResourceType
{
    /// <summary>
    /// COINS is zero, so an unset resource type reads as coins rather than NONE.
    /// </summary>
    COINS,
    UPGRADEPOINTS,
    NONE
}

public enum LevelState
{
	None,
	Win,
	Lost,
	InProgress
}

public enum QuestType
{
    None,
    KillThemAll,
    MakeHitsInARow,
    MakeComboKills,
    MinHealth,
    DontUseConcreteWeapon,
    SurviveUntilEnd,
    TargetHunt,
    TargetExclusiveHunt,
    TargetAvoid,
    CompleteLevel,
    DontMissAnyShot,
    DestroyOnlySingleType,
    LowHP
}

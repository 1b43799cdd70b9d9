/*
 * Keeps the player's progress in one GameData object and persists it as JSON under a single
 * ObscuredPrefs key. Scalar state lives in ObscuredInt and ObscuredString fields. Every property
 * setter in GameData writes its field and then calls Save, which stamps the modification time and
 * rewrites the whole record. Save and Load go through GameDataJson, a mirror of the data with
 * plain int and string fields: Wrap copies GameData into it and serializes it, and Unwrap
 * deserializes it and feeds the result back through SilentSet. Load either restores the stored
 * record or builds and saves a fresh one with starting lives, ammo and aircraft.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameData
{
    /// <summary>
    /// Starts as an empty list, so upgrades returns a list before any load. SilentSet replaces it
    /// with whatever list the deserialized GameDataJson holds.
    /// </summary>
    private List<UpgradeInfo> _upgrades = new List<UpgradeInfo>();

    /// <summary>
    /// In this class, the constructor, SilentSet, Load and Save write these fields directly;
    /// everything else goes through the setters. Those direct writes do not call Save by
    /// themselves.
    /// </summary>
    protected ObscuredString _id;
    protected ObscuredString _deviceId;
    protected ObscuredInt _lives;
    protected ObscuredInt _unlocks;
    protected ObscuredInt _activeEquipment;
    protected ObscuredInt _availableArmory;
    protected ObscuredInt _lifeRecoveredAt;
    protected ObscuredInt _totalScore;
    protected ObscuredInt _totalScoreEndless;
    protected ObscuredInt _highScoreEndless;
    protected ObscuredInt _rewardsEndless;
    protected ObscuredInt _shots;
    protected ObscuredInt _shotsEndless;
    protected ObscuredInt _specialShots;
    protected ObscuredInt _comboHits;
    protected ObscuredInt _comboKillsEndless;
    protected ObscuredInt _hits;
    protected ObscuredInt _hitsEndless;
    protected ObscuredInt _specialComboHits;
    protected ObscuredInt _kills;
    protected ObscuredInt _killsEndless;
    protected ObscuredInt _upgradePoints;
    protected ObscuredInt _coins;
    protected ObscuredInt _nextDatePrizeAvailable;
    protected ObscuredInt _earnedRanks;
    protected ObscuredInt _wavesEndless;
    protected ObscuredInt _wavesEndlessMax;
    /// <summary>
    /// Each entry pairs a level number with a star count. The properties stars, maxAvailable and
    /// currentMapLevel are all derived from this list, and Load gives a fresh record an empty list.
    /// </summary>
    protected List<StarsPerLevel> _starsPerLevel;
    protected FacebookData _facebookData;
    protected ObscuredString _facebookToken;
    protected WeaponAmmoList _weaponsAmmo;
    /// <summary>
    /// Exposed only through a getter, so entries added or edited in place reach storage only when
    /// some later call runs Save.
    /// </summary>
    private List<ScoresPerLevel> _scoresPerLevel;
    protected EndlessAircrafts _endlessAircrafts;
    /// <summary>
    /// Both stamps come from UnixTimestamp.GetTotalSeconds. Every Save refreshes _lastModifiedAt.
    /// _createdAt is set once when Load builds a fresh record, and is otherwise restored from JSON.
    /// </summary>
    protected long _lastModifiedAt;
    protected long _createdAt;

    /// <summary>
    /// This is the one ObscuredPrefs key that Save writes and Load reads. Changing it would leave
    /// previously stored records unread.
    /// </summary>
    [JsonIgnore()]
    protected const string _prefKey = "GameData";

    /// <summary>
    /// Assigning any property persists the record at once. Setting several properties in a row
    /// therefore serializes and writes the whole record once per assignment.
    /// </summary>
    [JsonIgnore()]
    public ObscuredString Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredString deviceId
    {
        get
        {
            return _deviceId;
        }
        set
        {
            _deviceId = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt lives
    {
        get
        {
            return _lives;
        }
        set
        {
            // Clamps the value into 0..MaxLives before storing it: 7 becomes 5 and -2 becomes 0.
            // Through this setter, stored lives never leave that range.
            if (value <= 0)
                value = 0;
            else if (value >= MaxLives)
                value = MaxLives;

            _lives = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt unlocks
    {
        get
        {
            return _unlocks;
        }
        set
        {
            _unlocks = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt activeEquipment
    {
        get
        {
            return _activeEquipment;
        }
        set
        {
            _activeEquipment = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt availableArmory
    {
        get
        {
            return _availableArmory;
        }
        set
        {
            _availableArmory = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt lifeRecoveredAt
    {
        get
        {
            return _lifeRecoveredAt;
        }
        set
        {
            _lifeRecoveredAt = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt totalScore
    {
        get
        {
            return _totalScore;
        }
        set
        {
            _totalScore = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt totalScoreEndless
    {
        get
        {
            return _totalScoreEndless;
        }
        set
        {
            _totalScoreEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt highScoreEndless
    {
        get
        {
            return _highScoreEndless;
        }
        set
        {
            _highScoreEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt rewardsEndless
    {
        get
        {
            return _rewardsEndless;
        }
        set
        {
            _rewardsEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt shots
    {
        get
        {
            return _shots;
        }
        set
        {
            _shots = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt shotsEndless
    {
        get
        {
            return _shotsEndless;
        }
        set
        {
            _shotsEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt specialShots
    {
        get
        {
            return _specialShots;
        }
        set
        {
            _specialShots = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt hits
    {
        get
        {
            return _hits;
        }
        set
        {
            _hits = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt hitsEndless
    {
        get
        {
            return _hitsEndless;
        }
        set
        {
            _hitsEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt comboHits
    {
        get
        {
            return _comboHits;
        }
        set
        {
            _comboHits = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt comboKillsEndless
    {
        get
        {
            return _comboKillsEndless;
        }
        set
        {
            _comboKillsEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt specialComboHits
    {
        get
        {
            return _specialComboHits;
        }
        set
        {
            _specialComboHits = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt kills
    {
        get
        {
            return _kills;
        }
        set
        {
            _kills = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt killsEndless
    {
        get
        {
            return _killsEndless;
        }
        set
        {
            _killsEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt upgradePoints
    {
        get
        {
            return _upgradePoints;
        }
        set
        {
            _upgradePoints = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt coins
    {
        get
        {
            return _coins;
        }
        set
        {
            _coins = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt stars
    {
        get
        {
            // Entries with a negative level number are left out of the sum. For example, entries
            // (-1, 3), (0, 2) and (1, 3) give 2 + 3 = 5.
            return starsPerLevel.Where(x => x.levelNumber >= 0).Sum(spl => spl.stars);
        }
    }

    [JsonIgnore()]
    public int maxAvailable
    {
        get
        {
            // This value is not clamped, and there is no empty-list check. LINQ Max throws
            // InvalidOperationException on an empty sequence, so callers need at least one entry
            // in starsPerLevel.
            return starsPerLevel.Max(spl => spl.levelNumber);
        }
    }

    [JsonIgnore()]
    public ObscuredInt nextDatePrizeAvailable
    {
        get
        {
            return _nextDatePrizeAvailable;
        }
        set
        {
            _nextDatePrizeAvailable = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt currentMapLevel
    {
        get
        {
            // An empty list returns 0 before Max is reached, because Max would throw on an empty
            // sequence.
            if (starsPerLevel.Count == 0)
                return 0;

            // The highest recorded level number is clamped into 0..35. A maximum of 40 returns 35,
            // a maximum of -1 returns 0, and 12 stays 12.
            ObscuredInt lvl = starsPerLevel.Max(x => x.levelNumber);
            if (lvl >= 35) return 35;
            if (lvl < 0) return 0;
            return lvl;
        }
    }

    [JsonIgnore()]
    public int nextLevelIndex
    {
        get
        {
            // One past the clamped map level, so the result ranges from 1 to 36. With an empty
            // starsPerLevel list it is 1.
            return (currentMapLevel + 1);
        }
    }

    [JsonIgnore()]
    public ObscuredInt earnedRanks
    {
        get
        {
            return _earnedRanks;
        }
        set
        {
            _earnedRanks = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt wavesEndless
    {
        get
        {
            return _wavesEndless;
        }
        set
        {
            _wavesEndless = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredInt wavesEndlessMax
    {
        get
        {
            return _wavesEndlessMax;
        }
        set
        {
            _wavesEndlessMax = value;
            Save();
        }

    }

    [JsonIgnore()]
    public List<StarsPerLevel> starsPerLevel
    {
        get
        {
            return _starsPerLevel;
        }
        set
        {
            _starsPerLevel = value;
            Save();
        }
    }

    [JsonIgnore()]
    public List<ScoresPerLevel> scoresPerLevel
    {
        get
        {
            return _scoresPerLevel;
        }
    }

    [JsonIgnore()]
    public EndlessAircrafts endlessAircrafts
    {
        get
        {
            return _endlessAircrafts;
        }
        set
        {
            _endlessAircrafts = value;
            Save();
        }
    }

    [JsonIgnore()]
    public FacebookData facebookData
    {
        get
        {
            return _facebookData;
        }
        set
        {
            _facebookData = value;
            Save();
        }
    }

    [JsonIgnore()]
    public ObscuredString facebookToken
    {
        get
        {
            return _facebookToken;
        }
        set
        {
            _facebookToken = value;
            Save();
        }
    }
    [JsonIgnore()]
    public WeaponAmmoList weaponsAmmo
    {
        get
        {
            return _weaponsAmmo;
        }
        set
        {
            _weaponsAmmo = value;
            Save();
        }
    }

    [JsonIgnore()]
    public List<UpgradeInfo> upgrades
    {
        // Returns the live list. Adding or changing upgrades does not call Save, so such edits are
        // persisted only by a later Save from another setter or an ammo change.
        get
        {
            return _upgrades;
        }
    }

    [JsonIgnore()]
    public long lastModifiedAt
    {
        get
        {
            return _lastModifiedAt;
        }
    }

    [JsonIgnore()]
    public long createdAt
    {
        get
        {
            return _createdAt;
        }
    }

    [JsonIgnore()]
    public const int MaxLives = 5;

    [JsonIgnore()]
    public const int LifeRecoverTime = 300;

    public ObscuredInt getAmmoByType(WeaponType wt)
    {
        // Reads from whichever WeaponAmmoList is current. Load and SilentSet may have replaced the
        // list that the constructor created.
        return _weaponsAmmo.getAmmoByType(wt);
    }

    /// <summary>
    /// Subscribes Save to ammo changes so that ammo edits are persisted. SilentSet and Load replace
    /// _weaponsAmmo later and subscribe the replacement too.
    /// </summary>
    public GameData()
    {
        if (_weaponsAmmo == null)
            _weaponsAmmo = new WeaponAmmoList();

        _weaponsAmmo.OnAmmoChange += delegate () { Save(); };
    }

    /// <summary>
    /// Restores every field from a deserialized GameDataJson. Most assignments write the backing
    /// fields directly, so the implicit conversions from int and string to the Obscured types
    /// happen without persisting anything. List and object fields take the same instances that gd
    /// holds.
    /// </summary>
    public void SilentSet(GameDataJson gd)
    {
        _id = gd.id;
        _deviceId = gd.deviceId;
        _lives = gd.lives;
        _unlocks = gd.unlocks;
        _scoresPerLevel = gd.scoresPerLevel;
        _activeEquipment = gd.activeEquipment;
        _availableArmory = gd.availableArmory;
        _lifeRecoveredAt = gd.lifeRecoveredAt;
        _totalScore = gd.totalScore;
        _shots = gd.shots;
        _specialShots = gd.specialShots;
        _comboHits = gd.comboHits;
        _hits = gd.hits;
        _specialComboHits = gd.specialComboHits;
        _kills = gd.kills;
        _upgradePoints = gd.upgradePoints;
        _coins = gd.coins;
        _nextDatePrizeAvailable = gd.nextDatePrizeAvailable;
        _earnedRanks = gd.earnedRanks;
        _starsPerLevel = gd.starsPerLevel;
        _facebookData = gd.facebookData;
        _facebookToken = gd.facebookToken;
        _weaponsAmmo = gd.weaponsAmmo;
        // The replacement ammo list needs its own Save subscription; without it, ammo changes
        // after a load would not be persisted.
        _weaponsAmmo.OnAmmoChange += Save;
        _upgrades = gd.upgrades;
        _endlessAircrafts = gd.endlessAircrafts;
        _lastModifiedAt = gd.lastModifiedAt;
        _createdAt = gd.createdAt;

        // These nine endless-mode values go through the property setters rather than the fields,
        // so each assignment also runs Save before the explicit Save below.
        totalScoreEndless = gd.totalScoreEndless;
        highScoreEndless = gd.highScoreEndless;
        shotsEndless = gd.shotsEndless;
        rewardsEndless = gd.rewardsEndless;
        hitsEndless = gd.hitsEndless;
        killsEndless = gd.killsEndless;
        comboKillsEndless = gd.comboKillsEndless;
        wavesEndless = gd.wavesEndless;
        wavesEndlessMax = gd.wavesEndlessMax;

        // The final Save writes the restored state back under _prefKey and refreshes
        // _lastModifiedAt. The in-memory timestamp therefore reflects this load, not the value
        // that was read from gd.
        Save();
    }

    public void Save()
    {
        // The timestamp is set before Wrap so that the serialized JSON already carries the new
        // value.
        _lastModifiedAt = UnixTimestamp.GetTotalSeconds();
        // Each call serializes the entire record through GameDataJson.Wrap and replaces the stored
        // string. Nothing is merged with what was stored before.
        ObscuredPrefs.SetString(_prefKey, GameDataJson.Wrap(this));
    }

    public static string gameDeviceId
    {
        get
        {
            // Unity's per-device identifier. Load stamps it over any stored deviceId, so a loaded
            // record names the device it is running on.
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    /// <summary>
    /// Returns the stored record when one exists and clear is false. Otherwise it builds a default
    /// record and saves it, so passing clear as true overwrites whatever was stored under _prefKey.
    /// </summary>
    public static GameData Load(bool clear = false)
    {
        string jsonGameDataStr = ObscuredPrefs.GetString(_prefKey);
        GameData result = null;

        if (!string.IsNullOrEmpty(jsonGameDataStr) && !clear)
        {
            // Unwrap runs SilentSet, which already saves, so restoring also rewrites the stored
            // record.
            result = GameDataJson.Unwrap(jsonGameDataStr);
            // Overwrites the restored deviceId with the current device's value without calling
            // Save. The new value reaches storage on the next Save.
            result._deviceId = GameData.gameDeviceId;
            return result;
        }

        result = new GameData();
        result._deviceId = GameData.gameDeviceId;
        result._starsPerLevel = new List<StarsPerLevel>();
        // A new record starts at MaxLives lives, an empty stars list and the default values for
        // the remaining counters.
        result._lives = GameData.MaxLives;

        // Replaces the list created by the constructor, with the same OnAmmoChange subscription.
        result._weaponsAmmo = new WeaponAmmoList();
        result._weaponsAmmo.OnAmmoChange += result.Save;
        // Starting Rocket0 ammo is taken from the startAmmo of the first entry in WeaponsConfig's
        // regular list.
        result._weaponsAmmo.AddAmmo(WeaponType.Rocket0, Config<WeaponsConfig>.instance.regular[0].startAmmo);

        // New players start with a single available aircraft, "plane1".
        result._endlessAircrafts = new EndlessAircrafts()
        {
            availableAircrafts = new List<string>() { "plane1" }
        };

        result._createdAt = UnixTimestamp.GetTotalSeconds();
        result._facebookData = new FacebookData();
        result._scoresPerLevel = new List<ScoresPerLevel>();

        // Persisting the defaults means that a later Load takes the restore branch instead of
        // building another new record.
        result.Save();
        return result;
    }

    public static GameData Load(GameData gd)
    {
        // Only stamps the current device id onto the given instance and returns that same
        // instance. Nothing is read from storage or saved.
        gd._deviceId = GameData.gameDeviceId;
        return gd;
    }
}

/// <summary>
/// The serialization shape of GameData: plain int, string, long and list fields under fixed JSON
/// keys. Because of this, the JSON holds plain values while ObscuredPrefs handles storage.
/// </summary>
public class GameDataJson
{
    [JsonProperty("id")]
    public string id;

    [JsonProperty("deviceId")]
    public string deviceId;

    [JsonProperty("lives")]
    public int lives;

    [JsonProperty("unlocks")]
    public int unlocks;

    [JsonProperty("activeEquipment")]
    public int activeEquipment;

    [JsonProperty("availableArmory")]
    public int availableArmory;

    [JsonProperty("lifeRecoveredAt")]
    public int lifeRecoveredAt;

    [JsonProperty("totalScore")]
    public int totalScore;

    [JsonProperty("totalScoreEndless")]
    public int totalScoreEndless;

    [JsonProperty("highScoreEndless")]
    public int highScoreEndless;

    [JsonProperty("rewardsEndless")]
    public int rewardsEndless;

    [JsonProperty("shots")]
    public int shots;

    [JsonProperty("shotsEndless")]
    public int shotsEndless;

    [JsonProperty("specialShots")]
    public int specialShots;

    [JsonProperty("comboHits")]
    public int comboHits;

    [JsonProperty("comboKillsEndless")]
    public int comboKillsEndless;

    [JsonProperty("hits")]
    public int hits;

    [JsonProperty("hitsEndless")]
    public int hitsEndless;

    [JsonProperty("specialComboHits")]
    public int specialComboHits;

    [JsonProperty("kills")]
    public int kills;

    [JsonProperty("killsEndless")]
    public int killsEndless;

    [JsonProperty("upgradePoints")]
    public int upgradePoints;

    [JsonProperty("coins")]
    public int coins;

    [JsonProperty("nextDatePrizeAvailable")]
    public int nextDatePrizeAvailable;

    [JsonProperty("earnedRanks")]
    public int earnedRanks;

    [JsonProperty("wavesEndless")]
    public int wavesEndless;

    [JsonProperty("wavesEndlessMax")]
    public int wavesEndlessMax;

    [JsonProperty("starsPerLevel")]
    public List<StarsPerLevel> starsPerLevel;

    [JsonProperty("facebookData")]
    public FacebookData facebookData;

    [JsonProperty("facebookToken")]
    public string facebookToken;

    [JsonProperty("weaponsAmmo")]
    public WeaponAmmoList weaponsAmmo;

    /// <summary>
    /// The upgrades list is written and read under this exact key spelling. Renaming the key would
    /// leave upgrades in existing saved records unread.
    /// </summary>
    [JsonProperty("upgraedes")]
    public List<UpgradeInfo> upgrades;

    [JsonProperty("scoresPerLevel")]
    public List<ScoresPerLevel> scoresPerLevel;

    [JsonProperty("endlessAircrafts")]
    public EndlessAircrafts endlessAircrafts;

    [JsonProperty("lastModifiedAt")]
    public long lastModifiedAt;

    [JsonProperty("createdAt")]
    public long createdAt;

    /// <summary>
    /// Newtonsoft.Json uses this public parameterless constructor when deserializing, then fills
    /// the fields by their JsonProperty keys.
    /// </summary>
    public GameDataJson()
    {

    }

    /// <summary>
    /// Copies GameData through its public getters, converting Obscured values to int and string.
    /// List and object fields are shared references rather than copies, so serialization reads the
    /// live objects.
    /// </summary>
    public GameDataJson(GameData gd)
    {
        id = gd.Id;
        deviceId = gd.deviceId;
        lives = gd.lives;
        unlocks = gd.unlocks;
        activeEquipment = gd.activeEquipment;
        availableArmory = gd.availableArmory;
        lifeRecoveredAt = gd.lifeRecoveredAt;
        totalScore = gd.totalScore;
        totalScoreEndless = gd.totalScoreEndless;
        highScoreEndless = gd.highScoreEndless;
        shots = gd.shots;
        shotsEndless = gd.shotsEndless;
        specialShots = gd.specialShots;
        comboHits = gd.comboHits;
        comboKillsEndless = gd.comboKillsEndless;
        hits = gd.hits;
        hitsEndless = gd.hitsEndless;
        specialComboHits = gd.specialComboHits;
        kills = gd.kills;
        killsEndless = gd.killsEndless;
        upgradePoints = gd.upgradePoints;
        coins = gd.coins;
        nextDatePrizeAvailable = gd.nextDatePrizeAvailable;
        earnedRanks = gd.earnedRanks;
        wavesEndless = gd.wavesEndless;
        wavesEndlessMax = gd.wavesEndlessMax;
        starsPerLevel = gd.starsPerLevel;
        facebookData = gd.facebookData;
        facebookToken = gd.facebookToken;
        weaponsAmmo = gd.weaponsAmmo;
        upgrades = gd.upgrades;
        scoresPerLevel = gd.scoresPerLevel;
        endlessAircrafts = gd.endlessAircrafts;
        lastModifiedAt = gd.lastModifiedAt;
        createdAt = gd.createdAt;
        rewardsEndless = gd.rewardsEndless;
    }

    public static string Wrap(GameData gd)
    {
        GameDataJson gdj = new GameDataJson(gd);
        return JsonConvert.SerializeObject(gdj);
    }

    public static GameData Unwrap(string str)
    {
        // Keys that are missing from the string leave their fields at default values, such as 0 or
        // null.
        GameDataJson gdj = JsonConvert.DeserializeObject<GameDataJson>(str);

        // The GameData constructor creates and subscribes a WeaponAmmoList, which SilentSet then
        // replaces with the deserialized one.
        GameData gdResult = new GameData();
        gdResult.SilentSet(gdj);

        return gdResult;
    }
}

[Serializable()]
public class ScoresPerLevel
{
    public int levelNumber;
    public int scores;
}

/// <summary>
/// Plain serializable per-level entry. GameData.stars skips entries whose levelNumber is negative.
/// </summary>
[Serializable()]
public class StarsPerLevel
{
    public int levelNumber;
    public int stars;
}

/*
 * Runs the preloader's private LoadConfigs by reflection, then checks the loaded data against
 * itself. Each level must be numbered by its index, the last must be Endless, and restock ammo,
 * waves and tasks must name known weapons, enemies and quests. Every weapon upgrade id must exist
 * in UpgradesConfig, and every text id must have English and German entries.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>The configs, loaded through the code's own Init path, and the references between
/// them that the jobs rely on.</summary>
public class DataTests
{
    [Fact]
    public void ConfigsLoadAndTheirReferencesResolve()
    {
        // The preloader's own loading of the configs.
        typeof(UIWindowPreloader).GetMethod("LoadConfigs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(UIWindowPreloader)), null);

        // GetUninitializedObject gives an instance without running any constructor, which is
        // enough to call LoadConfigs; the config instances it fills are read from here on.
        LevelConfig[] levels = LevelsConfig.instance.levels;
        Assert.Equal(LevelType.Endless, levels[levels.Length - 1].levelType);
        var enemies = EnemiesConfig.instance.aircrafts.Select(a => a.id).ToList();
        var quests = QuestsConfig.instance.quests.Select(q => q.questName).ToList();
        var weapons = WeaponsConfig.instance.allWeapons.Select(w => w.weaponType).ToList();
        for (int i = 0; i < levels.Length; i++)
        {
            Assert.Equal(i, levels[i].number);
            Assert.NotEmpty(levels[i].restockAmmo);
            Assert.All(levels[i].restockAmmo, r => Assert.Contains(r.weaponType, weapons));
            // A level with null waves or tasks is checked as an empty list.
            Assert.All(levels[i].waves ?? new System.Collections.Generic.List<LevelWave>(), w => Assert.All(w.enemies, e => Assert.Contains(e, enemies)));
            Assert.All(levels[i].taskList ?? new System.Collections.Generic.List<string>(), t => Assert.Contains(t, quests));
        }
        Assert.Contains(levels, l => l.levelType == LevelType.Survival);
        Assert.Contains(levels, l => l.levelType == LevelType.FruitNinja);
        Assert.Contains(levels, l => !string.IsNullOrEmpty(l.bossPlane));

        var upgrades = JsonConvert.DeserializeObject<UpgradesConfig>(((TextAsset)Resources.Load("UpgradesConfig")).text).upgrades;
        Assert.Contains(upgrades, u => u.upgradeNameId == "hp+5");
        Assert.All(WeaponsConfig.instance.allWeapons.Where(w => w.upgradeList != null).SelectMany(w => w.upgradeList),
            id => Assert.Contains(upgrades, u => u.upgradeNameId == id));

        var translations = JsonConvert.DeserializeObject<Translations>(((TextAsset)Resources.Load("translations")).text);
        var ids = Enum.GetNames(typeof(StringIDs))
            .Concat(WeaponsConfig.instance.allWeapons.Select(w => w.weaponName))
            .Concat(RanksConfig.instance.ranks.Select(r => r.name));
        foreach (string id in ids)
        {
            // Every StringIDs name, weapon name and rank name needs an entry under both en and de;
            // the message names the id that is missing.
            Assert.True(translations["en"].ContainsKey(id), "no en text: " + id);
            Assert.True(translations["de"].ContainsKey(id), "no de text: " + id);
        }
    }
}

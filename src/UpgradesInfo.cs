using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the permanent upgrades of the registered "player_" controllers in GameData.upgrades and
/// puts them back on those controllers after a (re)load.
/// </summary>
public class UpgradesInfo
{
    private List<UpgradeController> _controllers = new List<UpgradeController>();

    /// <summary>
    /// Only names starting with "player_" are kept. A controller replaces an older one registered
    /// under the same name, so a rebuilt weapon takes over its saved upgrades.
    /// </summary>
    public void RegisterController(UpgradeController controller)
    {
        if (controller == null || controller.targetName == null || !controller.targetName.StartsWith(StringConstants.PLAYER_PREFIX))
        {
            return;
        }
        _controllers.RemoveAll(x => x.targetName == controller.targetName);
        _controllers.Add(controller);
    }

    public bool isControllerRegistered(UpgradeController controller)
    {
        return _controllers.Contains(controller);
    }

    /// <summary>
    /// Replaces the entry of every registered controller with its permanent upgrades and writes
    /// GameData. Entries of controllers not registered now, e.g. unequipped modules, are kept.
    /// </summary>
    public void Save()
    {
        List<UpgradeInfo> saved = Game.data.upgrades;
        if (saved == null)
        {
            Debug.LogWarning("GameData has no upgrades list, upgrades are not saved");
            return;
        }
        foreach (UpgradeController controller in _controllers)
        {
            saved.RemoveAll(x => x.controllerName == controller.targetName);
            List<string> ids = controller.upgrades.Where(x => !x.AllowRemove).Select(x => x.upgradeNameId).ToList();
            if (ids.Count > 0)
            {
                saved.Add(new UpgradeInfo { controllerName = controller.targetName, upgradeNameIds = ids });
            }
        }
        Game.data.Save();
    }

    /// <summary>
    /// Removes the permanent upgrades of every registered controller and adds the saved ones again
    /// from UpgradeFactory, so running it after each data load never applies an upgrade twice.
    /// </summary>
    public void RefreshUpgrades()
    {
        List<UpgradeInfo> saved = Game.data.upgrades ?? new List<UpgradeInfo>();
        foreach (UpgradeController controller in _controllers)
        {
            foreach (Upgrade upgrade in controller.upgrades.Where(x => !x.AllowRemove).ToList())
            {
                controller.RemoveUpgrade(upgrade.upgradeNameId);
            }
            UpgradeInfo info = saved.FirstOrDefault(x => x.controllerName == controller.targetName);
            if (info == null || info.upgradeNameIds == null)
            {
                continue;
            }
            foreach (string upgradeNameId in info.upgradeNameIds)
            {
                controller.AddUpgrade(UpgradeFactory.instance.CreateUpgrade(upgradeNameId), null);
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules the jobs rest on, where a fault would go unseen in a battle: the damage
/// fall-off of a blast, the aircraft's path along a spline, the tab that a tab group reports, and
/// the stacking and expiry of upgrades.</summary>
public class RuleTests
{
    [Fact]
    public void DamageFallsOffInBandsOfTheBlastRadius()
    {
        var config = new WeaponConfig
        {
            damage = 10f, damageRadius = 10f,
            rPercentage1 = 0.2f, rPercentage2 = 0.3f, rPercentage3 = 0.5f,
            dPercentage1 = 1f, dPercentage2 = 0.5f, dPercentage3 = 0.25f
        };
        var weapon = new ProjectileWeapon(new GameObject(), config);

        Assert.Equal(10f, weapon.getDamage(1f));
        Assert.Equal(5f, weapon.getDamage(3f));
        Assert.Equal(2.5f, weapon.getDamage(7f));
        Assert.Equal(0f, weapon.getDamage(11f));
    }

    [Fact]
    public void SplinePassesThroughItsPointsAndLoopsOrStops()
    {
        var points = new[] { new Vector3(0f, 0f, 0f), new Vector3(3f, 4f, 0f), new Vector3(6f, 0f, 0f), new Vector3(9f, 4f, 0f) };
        var once = new SplineInterpolator();
        once.Setup(points, eEndPointsMode.AUTO, eWrapMode.ONCE);
        var loop = new SplineInterpolator();
        loop.Setup(points, eEndPointsMode.AUTO, eWrapMode.LOOP);

        for (int i = 1; i < once.nodes.Count - 1; i++)
        {
            Assert.Equal(once.nodes[i].Point, once.GetHermiteAtTime(once.nodes[i].Time));
        }
        Vector3 between = once.GetHermiteAtTime((once.nodes[1].Time + once.nodes[2].Time) / 2f);
        Assert.InRange(between.x, 0.5f, 2.5f);
        Assert.InRange(between.y, 1f, 3.5f);
        float end = once.nodes[once.nodes.Count - 2].Time;
        Assert.Equal(points[3], once.GetHermiteAtTime(end + 5f));
        Assert.Equal(loop.GetHermiteAtTime(2f), loop.GetHermiteAtTime(end + 2f));
    }

    [Fact]
    public void TabGroupReportsTheClickedTabOnce()
    {
        var group = new GameObject("tabs");
        group.SetActive(false);
        var tabGroup = group.AddComponent<TabGroup>();
        var tabs = new[] { new GameObject("tab 0").AddComponent<TabButton>(), new GameObject("tab 1").AddComponent<TabButton>() };
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        typeof(TabGroup).GetField("_tabButtons", flags).SetValue(tabGroup, tabs);
        typeof(TabGroup).GetField("_activeTabButton", flags).SetValue(tabGroup, tabs[1]);
        group.SetActive(true);
        var reported = new List<GameObject>();
        tabGroup.OnButtonClick += go => reported.Add(go);

        tabs[0].OnButtonClick();

        Assert.Equal(new[] { tabs[0].gameObject }, reported);
    }

    [Fact]
    public void UpgradesStackUpToTheirLimitAndExpire()
    {
        var speed = new ModProperty(false) { BaseValue = 10f };
        var holder = new ModPropertyHolder();
        holder.RegisterProperty(ModStats.Speed, speed);
        var controller = new UpgradeController("aircraft 1", holder);
        var slow = new Upgrade
        {
            name = "slow", upgradeNameId = "slow", duration = 1f, MaxStackCount = 2,
            ModificatorList = new List<ModModificator> { new ModModificator { name = "slow", Property = ModStats.Speed, Multiply = -0.25f } }
        };

        controller.AddUpgrade(slow);
        controller.AddUpgrade(slow);
        controller.AddUpgrade(slow);

        Assert.Equal(2, controller.upgrades.Count);
        Assert.True(speed.Value < 10f);
        for (int i = 0; i < 60; i++)
        {
            controller.FixedUpdate();
        }
        Assert.Empty(controller.upgrades);
        Assert.Equal(10f, speed.Value);
    }
}

/*
 * Builds small objects directly, without booting the game, and either steps the Engine frame loop
 * or calls methods by hand to check single rules. Private fields are set by reflection where
 * components would otherwise get them from a scene. Scenes registered through Engine.RegisterScene
 * are loaded so that their objects take part in frame steps.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules the jobs rest on, where a fault would go unseen in a battle: the damage
/// fall-off of a blast, the twin boss's lasers, the aircraft's path along a spline and an enemy's
/// along its nodes, a quest's retry, the boss's animations, the tab that a tab group reports, and
/// the stacking, expiry and removal of upgrades.</summary>
public class RuleTests
{
    [Fact]
    public void DamageFallsOffInBandsOfTheBlastRadius()
    {
        // Band sizes of 0.2, 0.3 and 0.5 of a 10-unit radius, paying 100%, 50% and 25% of 10
        // damage.
        var config = new WeaponConfig
        {
            damage = 10f, damageRadius = 10f,
            rPercentage1 = 0.2f, rPercentage2 = 0.3f, rPercentage3 = 0.5f,
            dPercentage1 = 1f, dPercentage2 = 0.5f, dPercentage3 = 0.25f
        };
        var weapon = new ProjectileWeapon(new GameObject(), config);

        // Distance 1 gets the full 10, distance 3 gets half, distance 7 a quarter, and distance
        // 11, beyond the radius, gets nothing.
        Assert.Equal(10f, weapon.getDamage(1f));
        Assert.Equal(5f, weapon.getDamage(3f));
        Assert.Equal(2.5f, weapon.getDamage(7f));
        Assert.Equal(0f, weapon.getDamage(11f));
    }

    [Fact]
    public void TwinBossLaserFiresWhereAGoalIsSetAndLeavesNothingWhenRetracted()
    {
        var laser = new GameObject("laser");
        var ends = laser.AddComponent<LaserOnOff>();
        ends.startLaserPos = new GameObject("start");
        ends.goalLaserPos = new GameObject("goal");
        ends.laserPrtStart = new GameObject("particles");
        foreach (var end in new[] { ends.startLaserPos, ends.goalLaserPos, ends.laserPrtStart }) end.transform.SetParent(laser.transform);
        var twins = new GameObject("twins").AddComponent<BossTwins>();
        // Laser is private, so the laser object with its start, goal and particle ends is injected
        // by reflection.
        typeof(BossTwins).GetField("Laser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(twins, laser);
        twins.Anim = twins.gameObject.AddComponent<Animator>();
        twins.LaserL = new GameObject("left gun").transform;
        twins.LaserR = new GameObject("right gun").transform;
        twins.LaserGoalR = new GameObject("target");
        twins.LaserGoalR.transform.position = new Vector3(5f, 0f, 0f);

        // The left gun has no goal yet; the right one still fires.
        twins.ShootLeft = true;
        // A single Step must be enough for the right laser to appear under LaserR, even though the
        // left gun has no goal.
        twins.ShootRhigt = true;
        Engine.Step();
        Assert.Equal(1, twins.LaserR.childCount);

        // Stopping the right gun and running one second must remove the laser object entirely.
        twins.ShootRhigt = false;
        Engine.Run(1f);
        Assert.Equal(0, twins.LaserR.childCount);
    }

    [Fact]
    public void SplinePassesThroughItsPointsAndLoopsOrStops()
    {
        var points = new[] { new Vector3(0f, 0f, 0f), new Vector3(3f, 4f, 0f), new Vector3(6f, 0f, 0f), new Vector3(9f, 4f, 0f) };
        var once = new SplineInterpolator();
        // The same four points are set up twice, once with ONCE and once with LOOP wrapping.
        once.Setup(points, eEndPointsMode.AUTO, eWrapMode.ONCE);
        var loop = new SplineInterpolator();
        loop.Setup(points, eEndPointsMode.AUTO, eWrapMode.LOOP);

        // The first and last nodes are skipped; every node in between must be hit exactly at its
        // own time.
        for (int i = 1; i < once.nodes.Count - 1; i++)
        {
            Assert.Equal(once.nodes[i].Point, once.GetHermiteAtTime(once.nodes[i].Time));
        }
        // Halfway in time between nodes 1 and 2, the curve must stay inside a loose box rather
        // than overshoot.
        Vector3 between = once.GetHermiteAtTime((once.nodes[1].Time + once.nodes[2].Time) / 2f);
        Assert.InRange(between.x, 0.5f, 2.5f);
        Assert.InRange(between.y, 1f, 3.5f);
        // end is the time of the second-to-last node. Five seconds past it, ONCE must rest on the
        // last point, while LOOP must repeat, so times 2 and end + 2 give the same position.
        float end = once.nodes[once.nodes.Count - 2].Time;
        Assert.Equal(points[3], once.GetHermiteAtTime(end + 5f));
        Assert.Equal(loop.GetHermiteAtTime(2f), loop.GetHermiteAtTime(end + 2f));
    }

    [Fact]
    public void FailedExclusiveHuntCountsAgainAfterARefresh()
    {
        // The quest asks for one kill of jet1!z, and a kill of plane1!z breaks the exclusive hunt.
        var quest = new Quest(new QuestConfig { questType = QuestType.TargetExclusiveHunt, questDescription = "quest_hunt_jets", numericQParam = 1, stringQParam = "jet1!z" });
        quest.updateProgress(new QuestConfig { questType = QuestType.TargetExclusiveHunt, stringQParam = "plane1!z" });
        // Refresh must clear that failure so that the later jet1!z kill completes the quest at
        // progress 1.
        quest.Refresh();
        quest.updateProgress(new QuestConfig { questType = QuestType.TargetExclusiveHunt, stringQParam = "jet1!z" });

        Assert.Equal(1f, quest.progress);
    }

    [Fact]
    public void EnemyUnderAMovedParentWalksToEveryNodeOfItsPath()
    {
        var nodes = new Transform[3];
        EnemyMovement enemy = null;
        Engine.RegisterScene("enemy path", () =>
        {
            var path = new GameObject("path");
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = new GameObject("node " + i).transform;
                nodes[i].SetParent(path.transform);
                // The nodes sit at (3,0), (3,3) and (0,3) in world space.
                nodes[i].position = new Vector3(i == 2 ? 0f : 3f, i == 0 ? 0f : 3f, 0f);
            }
            var parent = new GameObject("parent");
            // The parent is offset by (5,5) while the enemy starts at the world origin, so mixing
            // local and world positions would send it to the wrong places.
            parent.transform.position = new Vector3(5f, 5f, 0f);
            enemy = new GameObject("enemy").AddComponent<EnemyMovement>();
            enemy.transform.SetParent(parent.transform);
            enemy.transform.position = Vector3.zero;
            enemy.path = path;
            enemy.stateOn = true;
        });
        Engine.LoadScene("enemy path");

        var closest = new[] { float.MaxValue, float.MaxValue, float.MaxValue };
        // Over 300 frames, the enemy's closest approach to each node is tracked, and each must
        // come within 0.2.
        for (int frame = 0; frame < 300; frame++)
        {
            Engine.Step();
            for (int i = 0; i < nodes.Length; i++)
            {
                closest[i] = Mathf.Min(closest[i], Vector3.Distance(enemy.transform.position, nodes[i].position));
            }
        }
        Assert.All(closest, distance => Assert.True(distance < 0.2f));
    }

    [Fact]
    public void StandingBossPlaysItsDeathAndLevelsItsRoll()
    {
        BossAnimationDriver driver = null;
        Engine.RegisterScene("boss driver", () => driver = new GameObject("boss").AddComponent<BossAnimationDriver>());
        Engine.LoadScene("boss driver");

        // One second of sideways movement sets the roll. Then one second standing and dead must
        // start a death state and bring LeftRight back near 0.
        driver.XDirection = 1f;
        Engine.Run(1f);
        driver.XDirection = 0f;
        driver.dead = true;
        Engine.Run(1f);

        AnimatorStateInfo boss = driver.transform.Find("AnimatorBoss").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        Assert.Contains(new[] { "dead1", "dead2", "dead3" }, state => boss.IsName(state));
        Assert.InRange(driver.transform.Find("_animator").GetComponent<Animator>().GetFloat("LeftRight"), 0f, 0.2f);
    }

    [Fact]
    public void TabGroupReportsTheClickedTabOnce()
    {
        var group = new GameObject("tabs");
        // The object stays inactive while the private tab fields are injected, so whatever runs on
        // activation already sees them.
        group.SetActive(false);
        var tabGroup = group.AddComponent<TabGroup>();
        var tabs = new[] { new GameObject("tab 0").AddComponent<TabButton>(), new GameObject("tab 1").AddComponent<TabButton>() };
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        typeof(TabGroup).GetField("_tabButtons", flags).SetValue(tabGroup, tabs);
        // Tab 1 is marked active, so a click on tab 0 is a real change.
        typeof(TabGroup).GetField("_activeTabButton", flags).SetValue(tabGroup, tabs[1]);
        group.SetActive(true);
        var reported = new List<GameObject>();
        tabGroup.OnButtonClick += go => reported.Add(go);

        tabs[0].OnButtonClick();

        // The click must be reported exactly once, with tab 0's object.
        Assert.Equal(new[] { tabs[0].gameObject }, reported);
    }

    [Fact]
    public void UpgradesStackUpToTheirLimitAndExpire()
    {
        // Base speed is 10, and each slow stack applies a -0.25 multiply.
        var speed = new ModProperty(false) { BaseValue = 10f };
        var holder = new ModPropertyHolder();
        holder.RegisterProperty(ModStats.Speed, speed);
        var controller = new UpgradeController("aircraft 1", holder);
        var slow = new Upgrade
        {
            name = "slow", upgradeNameId = "slow", duration = 1f, MaxStackCount = 2,
            ModificatorList = new List<ModModificator> { new ModModificator { name = "slow", Property = ModStats.Speed, Multiply = -0.25f } }
        };

        // Three adds of an upgrade capped at two stacks must keep only two.
        controller.AddUpgrade(slow);
        controller.AddUpgrade(slow);
        controller.AddUpgrade(slow);

        Assert.Equal(2, controller.upgrades.Count);
        Assert.True(speed.Value < 10f);
        // Sixty fixed steps must be enough for both stacks of the 1 s upgrade to expire, bringing
        // speed back to exactly 10.
        for (int i = 0; i < 60; i++)
        {
            controller.FixedUpdate();
        }
        Assert.Empty(controller.upgrades);
        Assert.Equal(10f, speed.Value);
    }

    [Fact]
    public void UpgradesAddedAfterARemoveAllStayAndAnUnknownIdIsOnlyWarned()
    {
        var controller = new UpgradeController("aircraft 2", new ModPropertyHolder());
        var slow = new Upgrade { name = "slow", upgradeNameId = "slow", duration = 1f, ModificatorList = new List<ModModificator>() };

        controller.AddUpgrade(slow);
        // RemoveUpgrades followed by FixedUpdate empties the list; an upgrade added afterwards
        // must survive the next FixedUpdate.
        controller.RemoveUpgrades();
        controller.FixedUpdate();
        Assert.Empty(controller.upgrades);
        controller.AddUpgrade(slow);
        controller.FixedUpdate();
        // Removing the unknown id "fast" must only warn and must leave the single upgrade in
        // place.
        controller.RemoveUpgrade("fast");
        Assert.Single(controller.upgrades);
    }
}

/*
 * Checks rules that need no scene: damage to shield then health with its event order, timed shield
 * regrowth under the static pause flag, the frustum formulas, the look and shuffle helpers, and
 * how a wave builds and keeps its enemy list. The base constructor gets -1, so the engine is reset
 * but no scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

/// <summary>Jobs 13, 19 and 20 and the wave lists: the rules that need no scene.</summary>
public class RulesTests : SceneTest {
    public RulesTests() : base(-1) { }

    [Fact]
    public void Health_TakesDamageFromTheShieldFirst_ThenHealth_AndRaisesItsEvents() {
        Health h = new GameObject("Ship").AddComponent<Health>();
        var events = new List<string>();
        h.EventOnHealthChange += () => events.Add("health " + h.GetHealth());
        h.EventOnShieldChange += () => events.Add("shield " + h.GetShield());
        h.EventOnHealthZero += () => events.Add("zero");

        // Damage(5) empties the 2 shield and takes the other 3 from health, leaving 2; Damage(3)
        // clamps health at 0 and raises zero between the health and shield events.
        h.Setup(5, 2);
        h.Damage(5);
        Assert.Equal((2, 0), (h.GetHealth(), h.GetShield()));
        h.Damage(3);
        Assert.True(h.IsDead);
        Assert.Equal(0, h.GetHealth());
        h.RepairShield(4);
        Assert.Equal(4, h.GetShield());
        Assert.Equal(new[] { "health 5", "shield 2", "health 2", "shield 0", "health 0", "zero", "shield 0", "shield 4" }, events);
    }

    [Fact]
    public void Health_ShieldBelowItsMaximumRegrowsOnePointEachRegenTime() {
        // The pause flag is static, so it is cleared first and set later to show that regrowth
        // stops while paused.
        GameManager.Paused = false;
        Health h = new GameObject("Ship").AddComponent<Health>();
        // After Damage(2) the shield is 1; 59 frames stay just under the one-second regen time and
        // 2 more cross it.
        h.Setup(1, 3, 1f);
        h.Damage(2);
        Host.Run("59");
        Assert.Equal(1, h.GetShield());
        Host.Run("2");
        Assert.Equal(2, h.GetShield());
        Host.Run("62");
        Assert.Equal(3, h.GetShield());
        Host.Run("120");
        Assert.Equal(3, h.GetShield());

        h.Damage(1);
        GameManager.Paused = true;
        Host.Run("120");
        Assert.Equal(2, h.GetShield());
    }

    [Fact]
    public void CameraUtils_RelatesFrustumHeight_FieldOfView_AndDistance() {
        // For 60 degrees at distance 10 the height is 2 × 10 × tan 30° ≈ 11.547; the other two
        // calls invert it.
        Assert.Equal(11.547f, CameraUtils.FrustumHeightAtDistance(10, 60), 3);
        Assert.Equal(60f, CameraUtils.FOVForHeightAndDistance(11.547f, 10), 2);
        Assert.Equal(10f, CameraUtils.DistanceForFOVAndHeight(60, 11.547f), 3);
    }

    [Fact]
    public void Helper_LooksAt2D_Shuffles_AndCountsEnumValues() {
        var go = new GameObject("Ship");
        go.transform.position = new Vector3(1, 1, 0);
        // From (1, 1) a target straight above gives z rotation 0 and one to the right gives 270,
        // so the up axis turns toward the target.
        Helper.LookAt2D(go, new Vector2(1, 5));
        Assert.Equal(0f, go.transform.rotation.eulerAngles.z, 3);
        Helper.LookAt2D(go, new Vector2(4, 1));
        Assert.Equal(270f, go.transform.rotation.eulerAngles.z, 3);

        List<int> list = Enumerable.Range(0, 50).ToList();
        Assert.Same(list, Helper.GetShuffledList(list));
        Assert.NotEqual(Enumerable.Range(0, 50), list);
        Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));
        Assert.Null(Helper.GetShuffledList<int>(null));
        // 60000 shuffles of three items should give all 6 orders about 10000 times each, within
        // 9400 to 10600.
        var counts = Enumerable.Range(0, 60000).Select(_ => string.Concat(Helper.GetShuffledList(new List<int> { 0, 1, 2 })))
            .GroupBy(order => order).Select(orders => orders.Count()).ToList();
        Assert.Equal(6, counts.Count);
        Assert.All(counts, count => Assert.InRange(count, 9400, 10600));

        Assert.Equal(4, Helper.GetEnmuLength(PlayerVehicle.EngineTier.II));
        // A plain int is not an enum, so the count comes back as -1.
        Assert.Equal(-1, Helper.GetEnmuLength(3));
    }

    /// <summary>
    /// Ten enemy types by three AI types give 30 distinct pairs.
    /// </summary>
    private static readonly WaveSquadUnit[] _units = Enumerable.Range(0, 30)
        .Select(i => new WaveSquadUnit((BasicEnemy.EnemyType)(i % 10), (BasicEnemy.AiType)(i / 10))).ToArray();

    /// <summary>
    /// The trailing squad has Count 0 and must add nothing, since the in-order list has to equal
    /// the 30 units exactly.
    /// </summary>
    private static Wave Wave(bool inOrder) => new Wave {
        SpawnInOrder = inOrder,
        Squads = _units.Select(u => new WaveSquad { EnemyType = u.EnemyType, AiType = u.AiType, Count = 1 })
            .Append(new WaveSquad { EnemyType = BasicEnemy.EnemyType.TieFighter, Count = 0 }).ToArray()
    };

    [Fact]
    public void Wave_ListsEachSquadsUnits_InOrderOrShuffled_AndKeepsThatList() {
        Assert.Equal(_units, Wave(true).GetEnemyList());

        Wave shuffled = Wave(false);
        List<WaveSquadUnit> first = shuffled.GetEnemyList();
        Assert.NotEqual(_units, first);
        Assert.Equal(_units.OrderBy(u => u.EnemyType).ThenBy(u => u.AiType), first.OrderBy(u => u.EnemyType).ThenBy(u => u.AiType));
        // Repeated calls must return the very same list object, so a shuffled wave keeps its first
        // order.
        Assert.Equal(first, shuffled.GetEnemyList());
        Assert.Same(shuffled.GetEnemyList(), shuffled.GetEnemyList());
    }
}

/*
 * Spawns enemy waves in an endless cycle. Start copies the non-null entries of the inspector's
 * Waves array into an internal list, and a coroutine spawns each wave's units through
 * EnemyManager, with random delays between them. A wave ends only when all of its units have been
 * spawned and no basic enemies are left active. After an intermission the next wave begins, and
 * after the last wave the cycle goes back to the first with slightly higher difficulty. A Wave
 * builds its unit list once and keeps it, expanding each squad by its Count and shuffling the list
 * unless SpawnInOrder is set.
 */
using Assets.Scripts;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manages the enemy spawning and creation of wave sets.
/// </summary>
[RequireComponent(typeof(EnemyManager))]
public class WaveManager : MonoBehaviour
{
    /// <summary>
    /// Seconds waited before the first wave and between waves.
    /// </summary>
    private const float _intermissionTime = 3;
    private EnemyManager _em;
    private readonly List<Wave> _waves = new List<Wave>();
    /// <summary>
    /// Read only in Start, and for the empty check in ProcessWaves; later edits to this array do
    /// not change the waves that run.
    /// </summary>
    public Wave[] Waves = new Wave[1];

    private void Start()
    {
        if (_em == null)
        {
            _em = GetComponent<EnemyManager>();
        }
        InitializeWaves();
        StartCoroutine(ProcessWaves());
    }

    private void InitializeWaves()
    {
        if (Waves.Length > 0)
        {
            foreach (var w in Waves.Where(wave => wave != null))
            {
                _waves.Add(w);
            }
        }
    }

    public void Reset()
    {
        // Restarting the coroutine starts again at the first wave, with the difficulty multiplier
        // back at 1.
        StopAllCoroutines();
        StartCoroutine(ProcessWaves());
    }

    /// <summary>
    /// Main internal routine that processes an array of Wave objets in sequence and return when all waves has been completed.
    /// </summary>
    private IEnumerator ProcessWaves()
    {
        if (Waves.Length <= 0 || _waves is null || _waves.Count <= 0)
        {
            yield break;
        }

        var waveIndex = 0;
        Wave currentWave = _waves[0];
        var unitList = currentWave.GetEnemyList();
        var unitListIndex = 0;
        // Multiplied by 1.015 each time the cycle goes back to the first wave; on the third pass
        // it is about 1.030, so a wave with Difficulty 2 spawns enemies at about 2.06.
        var prestigeDifficulty = 1f;
        
        yield return new WaitForSeconds(_intermissionTime);

        while (true)
        {
            if (!GameManager.Paused)
            {
                // An empty wave counts as already fully spawned, so it moves on as soon as the
                // field is clear.
                if (unitList.Count <= 0 || unitListIndex >= unitList.Count)
                {
                    if (_em.GetAllActiveBasicEnemies().Count <= 0)
                    {
                        if (++waveIndex >= _waves.Count)
                        {
                            waveIndex = 0;
                            prestigeDifficulty *= 1.015f;
                        }
                        currentWave = _waves[waveIndex];

                        unitList = currentWave.GetEnemyList();
                        unitListIndex = 0;
                        yield return new WaitForSeconds(_intermissionTime);
                    }
                    else
                    {
                        // Checks every half second until the remaining enemies are gone.
                        yield return new WaitForSeconds(0.5f);
                    }
                }
                else if (unitListIndex < unitList.Count)
                {
                    var unit = unitList[unitListIndex++];

                    _em.SpawnEnemy(unit.EnemyType, unit.AiType, currentWave.Difficulty * prestigeDifficulty);

                    // The delay is a random float between MinDelay and MaxDelay.
                    yield return new WaitForSeconds(Random.Range(currentWave.MinDelay, currentWave.MaxDelay));
                }
            }

            // Also makes the loop give up the frame while the game is paused, so it waits instead
            // of spinning.
            yield return null;
        }
    }
}

[System.Serializable]
public class Wave
{
    public bool SpawnInOrder;
    public WaveSquad[] Squads;
    public float MinDelay = 1f, MaxDelay = 2f;
    [Range(0.1f,3f)]
    public float Difficulty = 1f;
    public int Lives = 3;

    private List<WaveSquadUnit> _wsuList = null;
    public List<WaveSquadUnit> GetEnemyList()
    {
        // Once built, the same order is returned on every pass, so a shuffled wave is shuffled
        // only once.
        if (_wsuList is object)
        {
            return _wsuList;
        }

        // With no squads the wave is an empty list, which ProcessWaves passes over.
        if (Squads.Length <= 0) { return new List<WaveSquadUnit>(); }

        var list = new List<WaveSquadUnit>();
        foreach (var wave in Squads)
        {
            for (var i = 0; i < wave.Count; i++)
            {
                list.Add(new WaveSquadUnit(wave));                
            }
        }

        if (!SpawnInOrder)
        {
            list = Helper.GetShuffledList(list);
        }

        // The cache holds its own copy, so changes to the returned list do not reach it.
        _wsuList = new List<WaveSquadUnit>(list);

        return list;
    }
}

[System.Serializable]
public class WaveSquad
{
    public BasicEnemy.EnemyType EnemyType;
    public BasicEnemy.AiType AiType;
    public int Count = 1;
}

public struct WaveSquadUnit
{
    public BasicEnemy.EnemyType EnemyType;
    public BasicEnemy.AiType AiType;

    public WaveSquadUnit(BasicEnemy.EnemyType type, BasicEnemy.AiType ai)
    {
        EnemyType = type;
        AiType = ai;
    }

    public WaveSquadUnit(WaveSquad ws)
    {
        EnemyType = ws.EnemyType;
        AiType = ws.AiType;
    }
}

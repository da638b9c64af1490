/*
 * Spawns enemies wave by wave from a coroutine. For each EnemyAttr entry it sets the live count,
 * spawns that many prefabs at StartPos spaced by the entry's rate, then waits until enemies
 * decrement the count to zero. It pauses produceRate seconds before the next wave and reports a
 * win after the last one; Stop halts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyAttr
{
    public GameObject enemyPrefab;
    public int count;
    public float rate;
}

public class EnemyManager : MonoBehaviour
{
    private static EnemyManager instance;
    private Coroutine coroutine;
    public EnemyAttr[] enemy;
    public float produceRate = 3f;

    public Transform StartPos;
    public static int enemyCount;
    public static EnemyManager Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }
    private void Awake()
    {
        // Set in Awake so ResultUI.Fail can reach it later.
        Instance = this;
    }

    private void Start()
    {
        coroutine = StartCoroutine(ProduceEnemy());
    }

    public void Stop()
    {
       StopCoroutine(coroutine);
    }

    IEnumerator ProduceEnemy()
    {
        foreach (EnemyAttr e in enemy)
        {
            enemyCount = e.count;
            for (int i = 0; i < e.count; i++)
            {
                Instantiate(e.enemyPrefab, StartPos.position, Quaternion.identity);
                // Skips the wait after the final spawn so the wave's end check starts at once.
                if (i != e.count - 1)
                {
                    yield return new WaitForSeconds(e.rate);
                }
            }
            while (enemyCount > 0)
            {
                yield return 0;
            }
            yield return new WaitForSeconds(produceRate);
        }
        ResultUI.Instance.Win();
    }
}

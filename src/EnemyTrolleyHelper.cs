/*
 * Keeps two static lists of enemies: spawned ones placed along the track and active ones already
 * triggered. Objects enter the spawned list through AddActive. They join the active list only when
 * CheckForActivations finds one near a valid jump point that no active enemy blocks. RetireActive
 * and OnMapPieceRemoved take objects out of both lists and pool them. The collision queries search
 * only the active list. Both lists are static, so they persist until Reset clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EnemyTrolleyHelper
{
    public static List<MiderelObjectRuntime> m_SpawnedEnemies = new List<MiderelObjectRuntime>();
    public static List<MiderelObjectRuntime> m_ActiveEnemies = new List<MiderelObjectRuntime>();

    public static void Reset()
    {
        m_SpawnedEnemies.Clear();
        m_ActiveEnemies.Clear();
    }

    public static void AddActive(MiderelObjectRuntime lObject)
    {
        // Adds to the spawned list only, and skips duplicates.
        if (!m_SpawnedEnemies.Contains(lObject))
        {
            m_SpawnedEnemies.Add(lObject);
        }
    }

    public static void RetireActive(MiderelObjectRuntime lObject)
    {
        m_ActiveEnemies.Remove(lObject);
        m_SpawnedEnemies.Remove(lObject);
        lObject.Pool();
    }

    public static void OnMapPieceRemoved(MapPiece lMap)
    {
        // Walks backwards because RetireActive removes entries from this list during the loop. A
        // forward loop would skip the element after each removal.
        for (int i = m_SpawnedEnemies.Count - 1; i >= 0; i--)
        {
            if (m_SpawnedEnemies[i].IsEnemyOnMapPiece(lMap))
            {
                RetireActive(m_SpawnedEnemies[i]);
            }
        }
    }

    public static void CheckForActivations()
    {
        // No activations happen while the speed modifier is above 1.
        if (PlayerController.Instance.currentState.speedMod > 1)
        {
            return;
        }

        if (PlayerController.Instance.m_jumpLeftPoint.IsValid)
        {
            _CheckActivation(PlayerController.Instance.m_jumpLeftPoint);
        }
        if (PlayerController.Instance.m_jumpRightPoint.IsValid)
        {
            _CheckActivation(PlayerController.Instance.m_jumpRightPoint);
        }
    }

    private static void _CheckActivation(SceneTraveler lScanTarget)
    {
        if (CanNewEnemySpawn(lScanTarget))
        {
            Sphere wall = new Sphere(lScanTarget.position, 1.1f);
            // The second sphere sits one TrolleyState.Speed step back along the tangent, so an
            // enemy just behind the point also counts.
            Sphere wallBeforeTrolley = new Sphere(lScanTarget.position - lScanTarget.tangent * TrolleyState.Speed, 1.1f);

            for (int i = 0; i < m_SpawnedEnemies.Count; i++)
            {
                Sphere enemy = new Sphere(m_SpawnedEnemies[i].m_TransformCache.position, 1.1f);
                if (wall.Contains(enemy) || wallBeforeTrolley.Contains(enemy))
                {
                    m_SpawnedEnemies[i].ActivateEnemy();
                    m_ActiveEnemies.Add(m_SpawnedEnemies[i]);
                    // At most one enemy activates per jump point per call, the first match in list
                    // order. It stays in the spawned list as well.
                    break;
                }
            }
        }
    }

    public static bool CanNewEnemySpawn(SceneTraveler lAtPosition)
    {
        bool canSpawn = true;

        // Any single active enemy that obstructs the position blocks spawning. With no active
        // enemies the answer is true.
        for (int i = 0; i < m_ActiveEnemies.Count; i++)
        {
            if (m_ActiveEnemies[i].IsObstructingSpawn(lAtPosition))
            {
                canSpawn = false;
                break;
            }
        }

        return canSpawn;
    }

    public static MiderelObjectRuntime CollidingWithOtherEnemy(MiderelObjectRuntime lEnemy)
    {
        // Uses Constants.CrocoCollisionRadius for the querying enemy and leaves that enemy out of
        // the search.
        return CollidingWithEnemy(new Sphere(lEnemy.m_TransformCache.position, Constants.CrocoCollisionRadius), lEnemy);
    }

    public static MiderelObjectRuntime CollidingWithEnemy(Sphere lCollider, MiderelObjectRuntime lExclude = null)
    {
        for (int i = 0; i < m_ActiveEnemies.Count; i++)
        {
            if (lExclude != null && m_ActiveEnemies[i] == lExclude)
            {
                continue;
            }

            // Each other enemy is tested as a radius 1.1 sphere. The first match in list order is
            // returned, or null if none matches.
            if (lCollider.Contains(new Sphere(m_ActiveEnemies[i].m_TransformCache.position, 1.1f)))
            {
                return m_ActiveEnemies[i];
            }
        }

        return null;
    }
}

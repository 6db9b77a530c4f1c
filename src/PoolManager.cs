/*
 * Scene-wide singleton for object pools. A pool gets its own parent GameObject under the manager,
 * and a UnityPool is built around that parent.
 */
using System;
using UnityEngine;

public class PoolManager : MonoSingleton<PoolManager>
{
    /// <summary>
    /// Returns the existing instance or makes one.
    /// </summary>
    public static PoolManager GetInstance()
    {
        if (MonoSingleton<PoolManager>.HasInstance)
            return MonoSingleton<PoolManager>.Instance;

        return MonoSingleton<PoolManager>.CreateInstance(false);
    }

    protected override void Init()
    {
        base.Init();
    }

    private void InitPool<T>(string poolName, Func<string, T> objGenerator, out UnityPool<T> targetPool, bool activePool) where T : UnityEngine.Object, IUnityPoolable
    {
        // The pool's objects live under this named child, one per pool.
        GameObject emptyPoolParentRect = new GameObject(poolName);
        emptyPoolParentRect.transform.SetParent(this.transform);

        targetPool = new UnityPool<T>(objGenerator, emptyPoolParentRect.transform, activePool);
    }

    public void Precache()
    {
    }
}

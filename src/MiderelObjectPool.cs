/*
 * Keeps prepared runtime objects for one MiderelGameObject in an array, all created up front under
 * one hidden, inactive group object. Pop activates and returns the slot at p_Current, then
 * advances it. Push steps p_Current back, stores the returned runtime there, deactivates it and
 * puts it back under the group. When Pop finds no idle slots, or Push finds p_Current at zero, the
 * array grows by 16 slots.
 */
using UnityEngine;

/// <summary>
/// Stack of prepared runtimes for one MiderelGameObject; p_Current counts how many have been popped,
/// so slots from p_Current up hold idle objects.
/// </summary>
public class MiderelObjectPool
{
    private MiderelGameObject p_miderelGameObject;
    private TrackObject p_trackObject;

    private GameObject p_PoolGroup;

    private MiderelObjectRuntime[] p_Pool;
    private int p_Current;

    public MiderelObjectPool(int capacity, MiderelGameObject miderelGameObject)
    {
        p_miderelGameObject = miderelGameObject;

        // Because the group is inactive, every runtime parented under it stays inactive in the
        // scene until it is popped.
        p_PoolGroup = new GameObject();
        p_PoolGroup.name = miderelGameObject.name + "_group";
        p_PoolGroup.SetActive(false);
        p_PoolGroup.hideFlags = HideFlags.HideInHierarchy;

        p_Pool = new MiderelObjectRuntime[capacity];
        for (int i = 0; i < p_Pool.Length; i++)
        {
            GameObject go = new GameObject();
            MiderelObjectRuntime runtime = go.AddComponent<MiderelObjectRuntime>();
            runtime.Init(p_miderelGameObject, this);
            runtime.m_TransformCache.parent = p_PoolGroup.transform;
            p_Pool[i] = runtime;
        }
        p_Current = 0;
    }

    public MiderelObjectRuntime Pop()
    {
        // All slots are handed out, so the array is copied into one 16 longer and the new tail
        // gets fresh runtimes. For example, capacity 8 becomes 24 and p_Current stays 8, so slot 8
        // is popped next.
        if (p_Current == p_Pool.Length)
        {
            Debug.LogWarning("Pool pop caused overflow, allocating to expand pool: " + p_miderelGameObject.name);

            MiderelObjectRuntime[] array = p_Pool;

            p_Pool = new MiderelObjectRuntime[array.Length + 16];

            for (int i = 0; i < array.Length; i++)
            {
                p_Pool[i] = array[i];
            }

            // make new objects for expanded pool
            for (int i = array.Length; i < p_Pool.Length; i++)
            {
                GameObject go = new GameObject();
                MiderelObjectRuntime runtime = go.AddComponent<MiderelObjectRuntime>();
                runtime.Init(p_miderelGameObject, this);
                runtime.m_TransformCache.parent = p_PoolGroup.transform;
                p_Pool[i] = runtime;
            }

            Debug.Log("new " + p_miderelGameObject.name + " size " + p_Pool.Length);
        }

        p_Pool[p_Current].m_Obj.SetActive(true);
        // The post-increment returns the slot at the old p_Current.
        return p_Pool[p_Current++];
    }

    public void Push(MiderelObjectRuntime runtime)
    {
        // Old entries move up by 16 into the new array, leaving slots 0 to 15 free below them.
        // p_Current is set to 16, so this push lands in slot 15.
        if (p_Current == 0)
        {
            Debug.LogWarning("Pool push caused overflow, allocating causes to expand pool: " + runtime.name);

            MiderelObjectRuntime[] array = p_Pool;

            p_Pool = new MiderelObjectRuntime[array.Length + 16];

            for (int i = 0; i < array.Length; i++)
            {
                p_Pool[i + 16] = array[i];
            }
            p_Current = 16;
        }

        p_Current -= 1;
        p_Pool[p_Current] = runtime;
        p_Pool[p_Current].m_Obj.SetActive(false);
        // Reparenting under the inactive group keeps the returned object out of the active scene.
        p_Pool[p_Current].transform.parent = p_PoolGroup.transform;
    }
}

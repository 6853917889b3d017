// Stand-in for the F3D object pool of the effects asset: Spawn reuses a despawned copy of a prefab
// or makes one, Despawn deactivates it for reuse, SpawnAudio gives a pooled AudioSource.
using System.Collections.Generic;
using UnityEngine;

public class F3DPool : MonoBehaviour
{
    private static F3DPool pool;
    private Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
    private Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
    private List<AudioSource> audioSources = new List<AudioSource>();

    /// <summary>Made on first use in each scene.</summary>
    public static F3DPool instance
    {
        get
        {
            if (!pool) pool = new GameObject("F3DPool").AddComponent<F3DPool>();
            return pool;
        }
    }

    public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        List<Transform> free;
        if (!despawned.TryGetValue(prefab, out free)) despawned[prefab] = free = new List<Transform>();
        free.RemoveAll(t => !t);
        Transform copy;
        if (free.Count > 0)
        {
            copy = free[0];
            free.RemoveAt(0);
        }
        else
        {
            copy = (Transform)Instantiate(prefab, position, rotation);
            prefabOf[copy] = prefab;
        }
        copy.parent = parent;
        copy.position = position;
        copy.rotation = rotation;
        copy.gameObject.SetActive(true);
        return copy;
    }

    public void Despawn(Transform t)
    {
        Transform prefab;
        if (!t || !t.gameObject.activeSelf) return;
        t.gameObject.SetActive(false);
        if (prefabOf.TryGetValue(t, out prefab)) despawned[prefab].Add(t);
    }

    public AudioSource SpawnAudio(AudioClip clip, Vector3 position, Transform parent)
    {
        audioSources.RemoveAll(a => !a);
        AudioSource source = audioSources.Find(a => !a.isPlaying);
        if (source == null)
        {
            source = new GameObject("PooledAudio").AddComponent<AudioSource>();
            audioSources.Add(source);
        }
        source.transform.parent = parent;
        source.transform.position = position;
        source.clip = clip;
        return source;
    }
}

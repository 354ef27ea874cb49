/*
 * Keeps one lazily created instance that caches meshes, materials, sprites and audio clips in four
 * dictionaries keyed by caller-chosen integers. The storage methods add only when the key is
 * absent, so the first stored object for a key stays; SetSprite instead replaces. ClearUp destroys
 * the cached materials, meshes and audio clips and empties all four maps. Clear also sets the maps
 * to null, after which the getters and storage methods throw NullReferenceException until Destroy
 * and Instance create a fresh instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicObject
{
    private DynamicObject() {}
    private static DynamicObject m_Instance = null;
    public static DynamicObject Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new DynamicObject();
            }

            return m_Instance;
        }
    }
    public static void Destroy()
    {
        m_Instance = null;
    }

    public void ClearUp()
    {
        // call in destory scene

        List<int> keyList = new List<int>();

        foreach (KeyValuePair<int, Material> kvp in m_DynamicMaterial)
        {
            keyList.Add(kvp.Key);
        }

        foreach (int key in keyList)
        {
            GameObject.DestroyImmediate(m_DynamicMaterial[key]);
            m_DynamicMaterial[key] = null;
        }

        keyList.Clear();
        m_DynamicMaterial.Clear();

        foreach (KeyValuePair<int, Mesh> kvp in m_DynamicMesh)
        {
            keyList.Add(kvp.Key);
        }

        foreach (int key in keyList)
        {
            // Mesh data is cleared before the mesh object itself is destroyed.
            m_DynamicMesh[key].Clear();
            GameObject.DestroyImmediate(m_DynamicMesh[key]);
            m_DynamicMesh[key] = null;
        }

        keyList.Clear();
        m_DynamicMesh.Clear();

        foreach (KeyValuePair<int, Sprite> kvp in m_DynamicSprite)
        {
            keyList.Add(kvp.Key);
        }

        foreach (int key in keyList)
        {
            // Sprites are only released here, not destroyed, unlike the other three kinds.
            m_DynamicSprite[key] = null;
        }

        keyList.Clear();
        m_DynamicSprite.Clear();

        foreach (KeyValuePair<int, AudioClip> kvp in m_DynamicAudioClip)
        {
            keyList.Add(kvp.Key);
        }

        foreach (int key in keyList)
        {
            // Audio clips use deferred Destroy, which takes effect later in the frame. Materials
            // and meshes above are destroyed immediately.
            GameObject.Destroy(m_DynamicAudioClip[key]);
            m_DynamicAudioClip[key] = null;
        }

        keyList.Clear();
        m_DynamicAudioClip.Clear();

    }


    public void Clear()
    {
        ClearUp();
        m_DynamicMaterial = null;
        m_DynamicMesh = null;
        m_DynamicSprite = null;
        m_DynamicAudioClip = null;
    }


    public AudioClip GetAudioClip(int key)
    {
        // Every getter returns null for an unknown key.
        AudioClip clip = null;
        m_DynamicAudioClip.TryGetValue(key, out clip);
        return clip;
    }

    public Mesh GetMesh(int key)
    {
        Mesh mesh = null;
        m_DynamicMesh.TryGetValue(key, out mesh);
        return mesh;
    }

    public Material GetMaterial(int key)
    {
        Material  material = null;
        m_DynamicMaterial.TryGetValue(key, out material);
        return material;
    }
    
    public Sprite GetSprite(int key)
    {
        Sprite sprite = null;
        m_DynamicSprite.TryGetValue(key, out sprite);
        return sprite;
    }

    /// <summary>
    /// The ref parameter is only read. When the key already exists, the passed mesh is not stored
    /// and stays the caller's to manage; the other storage methods behave the same way.
    /// </summary>
    public void StorageMesh(int key, ref Mesh mesh)
    {
        if (m_DynamicMesh.ContainsKey(key))
        {
            return;
        }
        m_DynamicMesh.Add(key, mesh);
    }

    public void StorageMaterial(int key, ref Material material)
    {
        if (m_DynamicMaterial.ContainsKey(key))
        {
            return;
        }
        m_DynamicMaterial.Add(key, material);
    }

    public void StorageSprite(int key, ref Sprite sprite)
    {
        if (m_DynamicSprite.ContainsKey(key))
        {
            return;
        }
        m_DynamicSprite.Add(key, sprite);
    }

    public void StorageAudioClip(int key, ref AudioClip clip)
    {
        if (m_DynamicAudioClip.ContainsKey(key))
        {
            return;
        }
        m_DynamicAudioClip.Add(key, clip);
    }


    // Destory
    public void DesotrySprite(int key)
    {
        // Only the cache entry is removed; the sprite object itself is not destroyed.
        if (m_DynamicSprite.ContainsKey(key))
        { 
            m_DynamicSprite.Remove(key);
        }
    }

    public void SetSprite(int key , ref Sprite sprite)
    {
        // An existing key gets the new sprite without the old one being destroyed, and a new key
        // is added.
        if (m_DynamicSprite.ContainsKey(key))
        {
            m_DynamicSprite[key] = null;
            m_DynamicSprite[key] = sprite;
        }
        else
        {
            m_DynamicSprite.Add(key,sprite);
        }
    }

    private Dictionary<int, AudioClip> m_DynamicAudioClip = new Dictionary<int, AudioClip>();
    private Dictionary<int, Material> m_DynamicMaterial = new Dictionary<int, Material>();
    private Dictionary<int, Mesh> m_DynamicMesh = new Dictionary<int, Mesh>();
    private Dictionary<int, Sprite> m_DynamicSprite = new Dictionary<int, Sprite>();
}

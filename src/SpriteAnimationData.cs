/*
 * Stores named sprite animations cut from one texture: mAniNames runs parallel to mAnimation,
 * whose FrameData entries hold each animation's sprites and per-frame times. It can also play them
 * on a SpriteRenderer on the same object. Play looks an animation up by name and caches its
 * sprites and times. The lowercase update method then advances frames using Time.deltaTime in play
 * mode or Time.realtimeSinceStartup in the editor. Awake disables the component and update is not
 * a Unity message, so playback advances only when a caller invokes update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite 动画数据
/// </summary>
public class SpriteAnimationData : MonoBehaviour
{


    /// <summary>
    /// 贴图数据保存
    /// </summary>
    [HideInInspector]
    [SerializeField]
    Texture2D mainTexure = null;

    #region 动画精灵管理数据start

    /// <summary>
    /// 动画名称列表
    /// </summary>
    [SerializeField]
    List<string> mAniNames = new List<string>();

    /// <summary>
    /// 动画数据列表
    /// </summary>
    [HideInInspector]
    [SerializeField]
    List<FrameData> mAnimation = new List<FrameData>();
    #endregion

    #region 精灵贴片存储
    /// <summary>
    /// 所有精灵贴片
    /// </summary>
    [SerializeField]
    public List<Sprite> mAllSprite = new List<Sprite>();
    #endregion

    /// <summary>
    /// 增加精灵贴片数据
    /// </summary>
    /// <param name="name">贴片名称</param>
    /// <param name="rect">贴片数据</param>
    /// <param name="pivot">锚点数据</param>
    /// <param name="unit">单位尺寸</param>
    public void AddSprtie(string name, Rect rect, Vector2 pivot, int unit)
    {
        // Each sprite is cut from mainTexure as it is when the call is made, then named after the
        // name argument.
        mAllSprite.Add(Sprite.Create(mainTexure, rect, pivot, unit));
        mAllSprite[mAllSprite.Count - 1].name = name;
    }


    #region 动画数据
    /// <summary>
    /// 公开动画名称
    /// </summary>
    public string[] AnimationNames
    {
        get
        {
            // An empty list gives null, not an empty array; each access builds a new array.
            if (mAniNames == null || mAniNames.Count == 0)
                return null;

            return mAniNames.ToArray();
        }
    }

    /// <summary>
    /// 查找动画索引
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public int FineIndex(string Name)
    {
        if (mAniNames == null || mAniNames.Count == 0)
            return -1;

        for (int i = 0; i < mAniNames.Count; i++)
        {
            // Names are compared by hash code, and the first match wins.
            if (mAniNames[i].GetHashCode() == Name.GetHashCode())
                return i;
        }
        return -1;
    }

    public void SetFrames(string Name, Sprite[] frame, float[] time)
    {
        int index = FineIndex(Name);
        // An unknown name changes nothing.
        if (index >= 0)
            mAnimation[index].SetData(frame, time);
    }

    public Sprite[] GetSpriteByIndex(int index)
    {
        // A negative index, as FineIndex returns for an unknown name, gives null.
        if (index < 0 || index >= mAnimation.Count)
            return null;

        return mAnimation[index].GetSprite();
    }

    public Sprite[] GetSpriteByName(string name)
    {
        return GetSpriteByIndex(FineIndex(name));
    }

    public float[] GetTimeByIndex(int index)
    {
        if (index < 0 || index >= mAnimation.Count)
            return null;

        return mAnimation[index].GetTime();
    }

    public float[] GetTimeByName(string name)
    {
        return GetTimeByIndex(FineIndex(name));
    }

    public FrameData[] GetAllAnimation()
    {
        if (mAnimation == null || mAnimation.Count == 0)
            return null;

        return mAnimation.ToArray();
    }

    public string[] GetAllAniName()
    {
        if (mAniNames == null || mAniNames.Count == 0)
            return null;

        return mAniNames.ToArray();
    }


    public void SavePrefab(string[] names, FrameData[] data)
    {
        // Both lists are replaced together, so index i in mAniNames keeps pointing at animation i
        // in mAnimation.
        mAniNames.Clear();
        mAniNames.AddRange(names);
        mAnimation.Clear();
        mAnimation.AddRange(data);
    }
    #endregion

    /// <summary>
    /// 动画贴图访问
    /// </summary>
    public Texture2D Texture
    {
        get
        {
            return mainTexure;
        }

        set
        {
            mainTexure = value;
        }
    }

    #region 动作播放控制

    /// <summary>
    /// 暂停控制
    /// </summary>
    public bool Pause
    {
        set;
        get;
    }

    /// <summary>
    /// 动画循环
    /// </summary>
    public bool Loop
    {
        set;
        get;
    }


    /// <summary>
    /// 速度调整
    /// </summary>
    public float Speed
    {
        set;
        get;
    }

    /// <summary>
    /// 动画名称
    /// </summary>
    public string Name
    {
        set;
        get;
    }

    /// <summary>
    /// 当前帧数
    /// </summary>
    public int currFrame
    {
        set;
        get;
    }

    /// <summary>
    /// 渲染队列
    /// </summary>
    public int Order
    {
        get
        {
            // Reading or writing Order can add a SpriteRenderer to the object through
            // CheckComponent.
            CheckComponent();
            if (renderer != null)
                return renderer.sortingOrder;
            return 0;
        }

        set
        {
            CheckComponent();
            if (renderer != null)
            {
                renderer.sortingOrder = value;
            }
        }
    }
    #endregion

    #region 独立使用组件功能
    SpriteRenderer renderer = null;
    // Use this for initialization
    void Awake()
    {
        Speed = 1.0f;
        Name = string.Empty;
        // currFrame starts at -1, so update returns until Play picks an animation.
        currFrame = -1;
        CheckComponent();
        // Starts disabled; AutoPlayer reads and sets enabled.
        enabled = false;
    }

    /// <summary>
    /// 自动更新
    /// </summary>
    public bool AutoPlayer
    {
        set
        {
            enabled = value;
        }

        get
        {
            return enabled;
        }
    }

    void CheckComponent()
    {
        if (renderer == null)
        {
            renderer = gameObject.GetComponent<SpriteRenderer>();
        }
        if (renderer == null)
        {
            // A newly added renderer gets the shared material cached in DynamicObject under the
            // shader name's hash, created and cached on first use.
            renderer = gameObject.AddComponent<SpriteRenderer>();
            string Name = "Mobile/Transparent_Fast";
            Material material = DynamicObject.Instance.GetMaterial(Name.GetHashCode());
            if (material == null)
            {
                material = new Material(Shader.Find(Name));
                material.mainTexture = null;
                DynamicObject.Instance.StorageMaterial(Name.GetHashCode(), ref material);
            }
            renderer.sharedMaterial = material;
        }
    }

    /// <summary>
    /// 呈现贴片
    /// </summary>
    public Sprite sprite
    {
        set
        {
            CheckComponent();
            // Assigns only when the sprite differs, so setting the same frame each call costs only
            // the comparison.
            if (renderer.sprite != value)
            {
                renderer.sprite = value;
            }
        }
        get
        {
            CheckComponent();
            return renderer.sprite;
        }
    }

    /// <summary>
    /// 停止
    /// </summary>
    float startTime = 0;
    bool isPlayer = false;
    public bool Stop
    {
        get
        {
            return !isPlayer;
        }
        set
        {
            // Any assignment, true or false, stops playback and resets both indices; update then
            // returns at once.
            isPlayer = false;
            currFrame = -1;
            currIndex = -1;
        }
    }

    public void PlayIndex(int index)
    {
        if (index < 0 || index >= AnimationNames.Length)
            return;
        Play = AnimationNames[index];
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    int currIndex = -1;
    Sprite[] Frames;
    float[] Times;
    public string Play
    {
        set
        {
            // An unknown name clears the shown sprite and the cached frames and stops playback.
            int index = FineIndex(value);
            if (index < 0)
            {
                Name = string.Empty;
                currFrame = -1;
                sprite = null;
                Frames = null;
                isPlayer = false;
            }
            else
            {
                currIndex = index;
                Frames = GetSpriteByIndex(currIndex);
                Times = GetTimeByIndex(currIndex);
                Name = value;
                currFrame = 0;
                isPlayer = true;
                // In play mode startTime counts seconds elapsed on the current frame from zero; in
                // the editor it holds the real-time stamp at which the frame began.
                startTime = Application.isPlaying ? 0 : Time.realtimeSinceStartup;
            }
        }
    }

    public void update()
    {
        if (!isPlayer || string.IsNullOrEmpty(Name) || currIndex < 0 || currFrame < 0 || Pause)
            return;

        if (Application.isPlaying)
        {
            startTime += Time.deltaTime;
            // A frame lasts Times[currFrame] * Speed, so a larger Speed slows playback: with a
            // time of 0.1 and Speed 2 the frame changes once more than 0.2 s have built up.
            if (startTime > Times[currFrame] * Speed)
            {
                int nNext = currFrame + 1;
                // Past the last frame playback wraps to frame 0; this method has no non-looping
                // end.
                currFrame = nNext >= Frames.Length ? 0 : nNext;
                startTime = 0;
                sprite = Frames[currFrame];
            }
        }
        else
        {
            // In the editor deltaTime is not used; the elapsed time comes from the real-time stamp
            // set when the frame began.
            if (Time.realtimeSinceStartup - startTime > Times[currFrame] * Speed)
            {
                int nNext = currFrame + 1;
                currFrame = nNext >= Frames.Length ? 0 : nNext;
                startTime = Time.realtimeSinceStartup;
                sprite = Frames[currFrame];
            }
        }
    }
    #endregion
}

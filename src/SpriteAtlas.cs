/*
 * Plays named frame animations built from one texture. SpriteData entries describe the sprite
 * rectangles; mNames and mFrames are parallel lists holding each animation's sprite indices,
 * per-frame durations and frame events. Initialize builds the sprite list, reusing sprites cached
 * in DynamicObject by name hash. Play picks an animation, copies its arrays and shows its first
 * frame through FrameNext. Update then advances frames by elapsed time, firing CBEvent on marked
 * frames and Complete when the sequence ends. RenderSprite and Order find or add a SpriteRenderer
 * with a shared material when first used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 贴图动画类
/// </summary>
public class SpriteAtlas : MonoBehaviour
{
    /// <summary>
    /// 所有贴图
    /// </summary>
    [SerializeField]
    public Texture2D texture = null;

    /// <summary>
    /// 精灵集合
    /// </summary>
    [SerializeField]
    public List<SpriteData> sprites = new List<SpriteData>();
    /// <summary>
    /// 名称集合
    /// </summary>
    [SerializeField]
    public List<string> mNames = new List<string>();
    /// <summary>
    /// 贴图相关
    /// </summary>
    [SerializeField]
    public List<SpriteFrame> mFrames = new List<SpriteFrame>();

    /// <summary>
    /// 动画回调
    /// </summary>
    public delegate void CallBack(FrameEvent eventType);


    /// <summary>
    /// 播放完成回调
    /// </summary>
    public delegate void VoidCallBack();

   
    /// <summary>
    /// 动画事件触发
    /// </summary>
    public CallBack CBEvent = null;

    /// <summary>
    /// 播放完成后回调
    /// </summary>
    public VoidCallBack Complete = null;

    /// <summary>
    /// 精灵创建
    /// </summary>
    bool initialize = false;

    /// <summary>
    /// Sprites built by Initialize, in the order of sprites; each animation's frame values index
    /// into this list.
    /// </summary>
    List<Sprite> mSpirtes = new List<Sprite>();

    /// <summary>
    /// When true, the next Initialize rebuilds even if it has already run.
    /// </summary>
    bool EditorUpdate = false;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize()
    {
        // Rebuilds on first use, when asked to through EditorUpdate, or when the list is empty, so
        // an atlas with no SpriteData tries again on every call.
        if (!initialize || EditorUpdate || mSpirtes == null || mSpirtes.Count == 0)
        {
            Sprite CreateSprite = null;
            mSpirtes.Clear();


            foreach (SpriteData da in sprites)
            {
                // The cache is keyed by name hash, so atlases sharing a sprite name share one
                // sprite, cut from whichever texture created it first.
                CreateSprite = DynamicObject.Instance.GetSprite(da.mName.GetHashCode());
                if (CreateSprite == null)
                {
                    CreateSprite = Sprite.Create(texture, da.mRect, da.mPivot, da.mUnit);
                    CreateSprite.name = da.mName;
                    DynamicObject.Instance.StorageSprite(CreateSprite.name.GetHashCode(), ref CreateSprite);
                }
                mSpirtes.Add(CreateSprite);
            }
            initialize = true;
            EditorUpdate = false;
        }
    }

    /// <summary>
    /// 重新获取集合
    /// </summary>
    /// <returns></returns>
    public Sprite[] GetSprites()
    {
        Initialize();
        if (mSpirtes != null && mSpirtes.Count != 0)
            return mSpirtes.ToArray();
        return null;
    }

   

    SpriteRenderer sRenderer = null;
    //检测组件
    void CheckComponent()
    {

        if (sRenderer == null)
        {
            sRenderer = gameObject.GetComponent<SpriteRenderer>();
        }
        if (sRenderer == null)
        {
            sRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
        // Checked by material name; a renderer holding any other material gets the shared one.
        if (sRenderer.sharedMaterial == null || sRenderer.sharedMaterial.name != "Mobile/Transparent_Fast")
        {
            string Name = "Mobile/Transparent_Fast";
            Material material = DynamicObject.Instance.GetMaterial(Name.GetHashCode());
            if(material == null)
            {
                material = new Material(Shader.Find(Name));
                material.mainTexture = null;
                DynamicObject.Instance.StorageMaterial(Name.GetHashCode(), ref material);
            }
            sRenderer.sharedMaterial = material;
            // bIntact is set only here, so a renderer that already held a material with the
            // expected name keeps CheckComponent running on each access.
            bIntact = true;
        }

    }

    #region 动作播放

    /// <summary>
    /// 是否开始播放
    /// </summary>
    public bool isPlay { set; get; }

    /// <summary>
    /// 暂停
    /// </summary>
    public bool Pause { set; get; }

    /// <summary>
    /// 动画循环
    /// </summary>
    public bool Loop { set; get; }

    /// <summary>
    /// 速度
    /// </summary>
    public float Speed { set { mSpeed = value; } get { return mSpeed; } }
    float mSpeed = 1.0f;

    /// <summary>
    /// 当前动画名称
    /// </summary>
    public string Name { set; get; }

    /// <summary>
    /// 当前帧数
    /// </summary>
    public int currFrame { set; get; }

    /// <summary>
    /// 自动播放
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

    /// <summary>
    /// 停止
    /// </summary>
    public bool Stop
    {
        // Stop = true also sets currFrame to -1, which makes Update return; Stop = false only sets
        // isPlay and leaves currFrame alone.
        set
        {
            isPlay = !value;
            if (value)
            {
                currFrame = -1;
            }
        }
        get
        {
            return !isPlay;
        }
    }

    /// <summary>
    /// 渲染对象排序
    /// </summary>
    public int Order
    {
        get
        {
            if (!bIntact)
            {
                CheckComponent();
            }
            if (renderer != null)
                return renderer.sortingOrder;
            return 0;
        }

        set
        {
            if (!bIntact)
            {
                CheckComponent();
            }
            if (renderer != null)
            {
                renderer.sortingOrder = value;
            }
        }
    }
    #endregion

    #region 组件对象
    // Use this for initialization
    void Awake()
    {
        Initialize();
    }

    void Start()
    {
        Initialize();
    }


    /// <summary>
    /// 播放索引
    /// </summary>
    /// <param name="index"></param>
    /// <param name="ID"></param>
    public void PlayIndexInAniList(int index, int ID = 0)
    {
        // An out-of-range index counts as finished: Complete runs and nothing plays.
        if (index < 0 || index >= mNames.Count)
        {
            if (Complete != null)
                Complete.Invoke();
            return;
        }
        nID = ID;
        Play = mNames[index];
    }

 
    bool bIntact = false;
    /// <summary>
    /// 呈现贴片
    /// </summary>
    public Sprite RenderSprite
    {
        set
        {
            if (!bIntact)
            {
                CheckComponent();
            }
            if (sRenderer.sprite != value)
            {
                sRenderer.sprite = value;
            }
        }
        get
        {
            if (!bIntact)
            {
                CheckComponent();
            }
            return sRenderer.sprite;
        }
    }

    float[] runTimes = null;
    int[] runFrames = null;
    FrameEvent[] runEvents = null;
    float startTime = 0;
    public string Play
    {
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                //重新缓存索引值
                if (string.IsNullOrEmpty(Name) || Name.GetHashCode() != value.GetHashCode())
                {
                    int index = FindAnimationByName(value);
                    // An unknown name leaves Name as it was, so the previously chosen animation
                    // restarts instead.
                    if (index >= 0)
                    {
                        Name = value;
                        runTimes = mFrames[index].mTimes.ToArray();
                        runFrames = mFrames[index].mFrames.ToArray();
                        runEvents = mFrames[index].mEvents.ToArray();
                    }
                }

                if (!string.IsNullOrEmpty(Name))
                {
                    // In play mode startTime counts elapsed seconds from zero; in the editor it
                    // holds the real-time stamp at which the current frame began.
                    startTime = Application.isPlaying ? 0 : Time.realtimeSinceStartup;
                    Stop = false;
                    Pause = false;
                    // Starting at -1 lets FrameNext step to frame 0 and show it at once, firing
                    // that frame's event.
                    currFrame = -1;
                    FrameNext();
                }
            }
        }
    }

    int nID = 0;

    int FindAnimationByName(string name)
    {
        for (int i=0;i<mNames.Count;i++)
        {
            if (mNames[i].GetHashCode() == name.GetHashCode())
            {
                return i;
            }
        }
        return -1;
    }
   
    void FrameNext()
    {
        currFrame ++;
        // Complete runs on every pass past the last frame, looping or not; looping restarts at 0,
        // otherwise -1 halts Update.
        if (currFrame >= runFrames.Length)
        {
            if (Complete != null)
                Complete();
            currFrame = Loop ? 0 : -1;
        }
        if (currFrame >= 0)
        {
            // Frames marked FrameEvent.Nothing raise no event. The event fires before the frame's
            // sprite is shown.
            if (runEvents[currFrame] != FrameEvent.Nothing && CBEvent != null)
            {
                CBEvent(runEvents[currFrame]);
            }
            // runFrames holds indices into mSpirtes, not sprites themselves.
            RenderSprite = mSpirtes[runFrames[currFrame]];
        }
    }

    public void Update()
    {
        if (!isPlay || string.IsNullOrEmpty(Name) || currFrame < 0 || Pause)
            return;

        if (Application.isPlaying)
        {
            startTime += Time.deltaTime;
            // With runTimes of 0.1 and 0.2 and Speed 1.5, frame 0 stays 0.15 s and frame 1 stays
            // 0.3 s.
            if (startTime > runTimes[currFrame] * Speed)
            {
                FrameNext();
                startTime = 0;
            }
        }
        else
        {
            if (Time.realtimeSinceStartup - startTime > runTimes[currFrame] * Speed)
            {
                FrameNext();
                startTime = Time.realtimeSinceStartup;
            }
        }
    }

    /// <summary>
    /// 播放角色动画
    /// </summary>
    /// <param name="szName"></param>
    /// <param name="bLoop"></param>
    /// <param name="fSpeed"></param>
    /// <param name="bAutoPlayer"></param>
    public void PlayRoleAni(string szName, bool bLoop, float fSpeed = 1.0f, bool bAutoPlayer = true, VoidCallBack dlg = null)
    {
        // Complete is assigned before Play because FrameNext can call it at once when the
        // animation has no frames. Loop is set after Play, so that immediate wrap uses the
        // previous Loop value.
        Complete = dlg;
        Play = szName;
        Loop = bLoop;
        Speed = fSpeed;
        AutoPlayer = bAutoPlayer;
    }

    public void ClearInfo()
    {
        CBEvent = null;
        Complete = null;
    }

    void OnDestroy()
    {
        // Drops both callbacks, as ClearInfo does, so the destroyed component no longer holds the
        // delegates or their targets.
        CBEvent = null;
        Complete = null;
    }

    #endregion
}

/*
 * Plays a frame animation on a SpriteRenderer using sprites that CTBLInfo lists for a set of frame
 * IDs and that SpriteManager loads. Play stops any current run, then finds or adds the renderer,
 * fills sprites and calls Player_Start to set the timing window. A newly added renderer gets a
 * material shared through DynamicObject, keyed by the hash of the shader name. Player_Start also
 * disables the component, so frames advance only when a caller invokes Player_Update.
 */
using UnityEngine;

/// <summary>
/// 动画播放控制数据
/// </summary>
public class AnimationCtrl : MonoBehaviour {

    /// <summary>
    /// 当前时间下的帧动画
    /// </summary>
    public int currFram = 0;
    /// <summary>
    /// 开始播放时刻
    /// </summary>
    private float startTime = 0f;
    /// <summary>
    /// 播放动画时间
    /// </summary>
    private float endTime = 0f;
    /// <summary>
    /// 动画播放时间
    /// </summary>
    private float length = 0f;

    /// <summary>
    /// 当前资源的路径
    /// </summary>
    private string currTexturePath;
    /// <summary>
    /// 精灵图片
    /// </summary>
    [SerializeField]
    private Sprite[] sprites;

    /// <summary>
    /// 渲染组件
    /// </summary>
    private SpriteRenderer spriteRender;

    /// <summary>
    /// Seconds each sprite stays on screen; Play overwrites it with its speed argument.
    /// </summary>
    private float speedRate = 0.032f;

    /// <summary>
    /// 是否可以播放
    /// </summary>
    public bool isPlay { set; get; }
    /// <summary>
    /// 是否循环
    /// </summary>
    public bool isLoop { set; get; }


    #region 播发动画片段

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="frame"></param>
    /// <param name="speed"></param>
    /// <param name="loop"></param>
    public void Play(int[] frame, float speed = 0.032f, bool loop = true)
    {
        // Stopping first sets startTime to -1, so a Player_Update call draws nothing even when the
        // frame list is rejected below.
        Player_Stop();
        if (frame == null || frame.Length == 0)
            return;
        if (spriteRender == null)
        {
            spriteRender = gameObject.GetComponent<SpriteRenderer>();
        }
        if (spriteRender == null)
        {
            spriteRender = gameObject.AddComponent<SpriteRenderer>();
            string Name = "Mobile/Transparent_Fast";
            // Every controller that adds a renderer reuses the one material cached under this
            // shader name's hash.
            Material material = DynamicObject.Instance.GetMaterial(Name.GetHashCode());
            if (material == null)
            {
                material = new Material(Shader.Find(Name));
                DynamicObject.Instance.StorageMaterial(Name.GetHashCode(), ref material);
            }
            spriteRender.sharedMaterial = material;
        }
        string ResourcePath;
        string[] ResourceNames;
        CTBLInfo.Inst.GetAnimationFrameInfo(frame, out ResourcePath, out ResourceNames);
        sprites = null;
        sprites = new Sprite[ResourceNames.Length];
        for (int i = 0; i < ResourceNames.Length; i++)
        {
            sprites[i] = SpriteManager.Instance.LoadSprite(ResourcePath, ResourceNames[i]);
        }
        isPlay = false;
        isLoop = loop;
        speedRate = speed;
        Player_Start();
    }

    /// <summary>
    /// 开始播放动画
    /// </summary>
    public void Player_Start()
    {
        startTime = Time.time;
        // The window spans one frame more than there are sprites: with 10 sprites at 0.032 s it is
        // 0.352 s, after which a non-looping play stops.
        length = (sprites.Length + 1) * speedRate;
        endTime = startTime + length;
        isPlay = true;
        this.enabled = false;
    }

    /// <summary>
    /// 停止播放动画
    /// </summary>
    public void  Player_Stop()
    {
        isPlay = false;
        startTime = -1f;
        currFram = 0;
    }

    /// <summary>
    /// 播放图片
    /// </summary>
    /// <param name="frame"></param>
    private void ChangeSprite(int frame)
    {
        spriteRender.sprite = null;
        spriteRender.sprite = sprites[frame];
    }

    /// <summary>
    /// 暂停该方法
    /// </summary>
    public void Player_Pause()
    {

    }

    /// <summary>
    /// 更新播放
    /// </summary>
    public void Player_Update()
    {
        // After Player_Stop, startTime is -1, so a stopped controller draws nothing.
        if (isPlay &&startTime > 0f)
        {
            float currdisTime = Time.time;
            if (!isLoop && currdisTime > endTime)
            {
                isPlay = false;
                return;
            }
            // Advances at most one frame per call, so a long gap between calls delays the
            // following frames rather than skipping them.
            if (currdisTime - startTime > speedRate)
            {
                startTime = currdisTime;
                currFram++;
            }
            if (currFram >= sprites.Length)
            {
                // currFram grows by one at a time, so it is here only when it equals
                // sprites.Length, and the result is 0, the first sprite.
                currFram = sprites.Length - currFram;
            }

            ChangeSprite(currFram);
        }

    }

    #endregion
}

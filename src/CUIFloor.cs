/*
 * Drives one floor tile of a trials tower, where the floor's status (locked, current or cleared)
 * sets the lock masks, the done badge, the click collider, the route pieces leading to it and, on
 * dare floors, a pulsing scale tween. PlayAniChangeStatus is the entry point. For Curr it hides
 * the route and enables the component, and Update then reveals one route piece per 0.4 s tick
 * before calling ChangeStatus. Dare floors send their request as soon as they are clicked. Reward
 * floors first play mUIAni and send the request when that animation reports completion, carrying
 * the number parsed from the floor label.
 */
using UnityEngine;

public class CUIFloor : MonoBehaviour
{
    /// <summary>
    /// SetLockGameObject toggles every object here together; on reward floors the first one must
    /// also carry a UISprite, whose atlas and sprite the locked icon copies.
    /// </summary>
    public GameObject[] goLockMask;

    public UILabel txtFloor;
    public UILabel txtSoulNum;
    public string SuccBox = "baoxiang0015";
    public string strSucc = "SGPIC-icon145";
    public string strLock = "SGPIC-icon149";

    public UISprite imgIcon;
    public GameObject goFulfil;
    /// <summary>
    /// Passing true to SetRouteActive hides these pieces and passing false shows them; Update
    /// reveals them in array order.
    /// </summary>
    public GameObject[] Route;

    /// <summary>
    /// Disabled only for cleared floors, so locked floors still receive clicks and show the lock
    /// message.
    /// </summary>
    public BoxCollider collider;

    /// <summary>
    /// Awake replaces this with the TweenScale on the same object, or with null if there is none;
    /// every use checks for null.
    /// </summary>
    public TweenScale aniScale;


    public UISpriteAnimation mUIAni;

    public enum Type
    {
        Dare,
        Reward
    }

    public enum Status
    {
        Lock,
        Curr,
        Succ,
    }

    public Type FlorrType;
    public Status mFloorStatus = Status.Curr;
    /// <summary>
    /// While this is false, OnClick ignores every click.
    /// </summary>
    public bool clickMine = false;
    	
	void Awake () {

        // Keeps Update from running until PlayAniChangeStatus(Curr) turns it on.
        enabled = false;

        aniScale = GetComponent<TweenScale>();
	}

    void SetLockGameObject(bool value)
    {
        foreach( GameObject go in goLockMask )
        {
            go.SetActive(value);
        }
    }

    public void PlayAniChangeStatus( Status status )
    {
        // Update reads this target when the reveal finishes or when there is no route at all.
        goingTo = status;

        // 播放动画
        switch (goingTo)
        {
            // Lock and Succ are applied at once; only Curr goes through the timed reveal in
            // Update.
            case Status.Lock:
                RouteIdx = 0;
                SetRouteActive( true );
                enabled = false;
                ChangeStatus(Status.Lock);

                break;

            // Until the reveal finishes, mFloorStatus keeps its previous value, so OnClick still
            // treats the floor by its old status.
            case Status.Curr:
                RouteIdx = 0;
                // Hides every route piece so that Update can reveal them one by one from index 0.
                SetRouteActive( true );
                enabled = true;
                // Restarts the tick timer, so the first piece appears a full interval after this
                // call.
                deltaTime = 0;
                break;

            case Status.Succ:
                RouteIdx = 0;
                SetRouteActive( false );
                enabled = false;
                ChangeStatus(Status.Succ);
                break;
        }
    }

    /// <summary>
    /// Index of the next route piece to reveal; once it reaches the array length, Update finishes
    /// the reveal.
    /// </summary>
    public int RouteIdx = 0;
    float deltaTime = 0;
    Status goingTo = Status.Lock;
    
    void Update()
    {
        // With no route to animate, the target status is applied on the first frame and the
        // component stops.
        if ( Route == null || Route.Length == 0 )
        {
            ChangeStatus( goingTo );
            enabled = false;
            return;
        }
            
        deltaTime += Time.deltaTime;

        // One step per interval longer than 0.4 s. With three pieces, they appear near 0.4, 0.8
        // and 1.2 s, and ChangeStatus runs on the fourth tick, near 1.6 s; steps follow frames, so
        // these times are approximate.
        if (deltaTime > 0.4f)
        {
            deltaTime = 0;
            if (RouteIdx >= Route.Length)
            {
                enabled = false;
                ChangeStatus( goingTo);
                return;
            }
            else
            {
                Route[RouteIdx++].SetActive(true); 
            }
        }
    }


    /// <summary>
    /// The argument is inverted: true deactivates every piece, and false activates them all.
    /// </summary>
    void SetRouteActive( bool hide )
    {
        foreach (GameObject go in Route)
        {
            go.SetActive(!hide);
        }
    }
	
    public void ChangeStatus(Status status)
    {
        // The done badge sprite switches between strSucc and strLock; the Curr branches leave its
        // sprite name as it was and only hide it.
        UISprite uisprite = goFulfil.GetComponent<UISprite>();

        if (FlorrType == Type.Dare)
        {
            switch (status)
            {
                case Status.Succ:
                    uisprite.spriteName = strSucc;
                    goFulfil.SetActive(true);
                    SetLockGameObject(false);
                    // Cleared dare floors stop taking clicks.
                    collider.enabled = false;
                    SetRouteActive( false );
                    mFloorStatus = Status.Succ;

                    if (aniScale != null)
                    {
                        aniScale.enabled = false;
                        transform.localScale = Vector3.one;
                    }
                    break;

                case Status.Curr:
                    goFulfil.SetActive(false);
                    SetLockGameObject(false);
                    collider.enabled = true;
                    SetRouteActive( false );
                    mFloorStatus = Status.Curr;

                    // The current dare floor pulses between normal size and 6% larger; the other
                    // statuses stop the tween and reset the scale to one.
                    if (aniScale != null)
                    {
                        aniScale.from = Vector3.one;
                        aniScale.to = Vector3.one * 1.06f;
                        aniScale.ResetToBeginning();
                        aniScale.PlayForward();
                        aniScale.style = UITweener.Style.PingPong;
                    }
                    break;

                case Status.Lock:
                    uisprite.spriteName = strLock;
                    goFulfil.SetActive(false);
                    SetLockGameObject(true);
                    collider.enabled = true; 
                    SetRouteActive( true );
                    mFloorStatus = Status.Lock;

                    if (aniScale != null)
                    {
                        aniScale.enabled = false;
                        transform.localScale = Vector3.one;
                    }
                    break;
            }

            return;
        }

        // On reward floors the box animation is hidden whatever the new status, so it shows only
        // while OnClick plays it.
        if (mUIAni != null)
        {
            mUIAni.enabled = false;
            mUIAni.gameObject.SetActive(false);
        }


        switch (status)
        {
            case Status.Succ:
                {
                    uisprite.spriteName = strSucc;
                    goFulfil.SetActive(true);

                    // Shows the opened-box sprite from the animation's atlas, so a reward floor
                    // needs mUIAni assigned when it reaches Succ.
                    imgIcon.atlas = mUIAni.GetComponent<UISprite>().atlas;
                    imgIcon.spriteName = SuccBox;
                    imgIcon.MakePixelPerfect();


                    SetLockGameObject(false);
                    collider.enabled = false;
                    SetRouteActive(false);
                    mFloorStatus = Status.Succ;
                }
                break;

            case Status.Curr:
                goFulfil.SetActive(false);
                SetLockGameObject(false);
                collider.enabled = true;
                SetRouteActive(false);
                mFloorStatus = Status.Curr;
                break;

            case Status.Lock:
                {
                    // The locked reward icon copies the atlas and sprite of the first lock mask.
                    UISprite lockIcon = goLockMask[0].GetComponent<UISprite>();

                    imgIcon.atlas = lockIcon.atlas;
                    imgIcon.spriteName = lockIcon.spriteName;
                    imgIcon.MakePixelPerfect();

                    uisprite.spriteName = strLock;
                    goFulfil.SetActive(false);
                    SetLockGameObject(true);
                    collider.enabled = true;
                    SetRouteActive(true);
                    mFloorStatus = Status.Lock;
                }
                break;
        }

    }


    /// <summary>
    /// Parsed from the label on every read, so the label must hold an integer or int.Parse throws;
    /// without a label, reads return 0 and writes are dropped.
    /// </summary>
    public int Floor
    {
        get 
        {
            if (txtFloor != null)
            {
                return int.Parse(txtFloor.text);
            }

            return 0;
        }
        set
        {
            if (txtFloor != null)
            {
                txtFloor.text = value.ToString();
            }
        }
    }
    /// <summary>
    /// Write-only, and shown only on dare floors as "X" plus the number, so 30 becomes "X30".
    /// </summary>
    public int Soul
    {
        set
        {
            if (txtSoulNum == null)
                return;

            if (FlorrType == Type.Dare)
            {
                if (txtSoulNum != null)
                {
                    txtSoulNum.text = "X" + value;
                }
            }
        }
    }


    /// <summary>
    /// A locked floor only shows a message, a current floor sends the request, and a cleared floor
    /// does nothing.
    /// </summary>
    void OnClick()
    {
        if (!clickMine)
            return;

        if (mFloorStatus == Status.Lock)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_TrialsLock));
        }
        else if (mFloorStatus == Status.Curr)
        {
            // A true result from timer slot 5 blocks the click; the Freeze calls below use the
            // same slot, with 3f for the animated box and 1f for the direct request.
            if (CSimpleTimer.Instance.Lock(5))
            { 
                return; 
            }

            if (FlorrType == Type.Reward)
            {
                if (mUIAni != null)
                {
                    mUIAni.gameObject.SetActive(true);
                    mUIAni.enabled = true;
                    mUIAni.Reset();

                    // The request is sent from the animation's completion callback, so a reward
                    // click without mUIAni sends nothing.
                    mUIAni.complate = OpenBox;

                    CSimpleTimer.Instance.Freeze(5, 3f);
                }               
            }
            else
            {
                OpenBox();
                CSimpleTimer.Instance.Freeze(5, 1f);
            }
        }
    }

    void OpenBox()
    {
        // Sends a MsgValue message typed as a trials request, whose Value is the floor number read
        // from txtFloor.
        UIWaitMgr.WaitTime(null, 1f);

        CTMsg tmsg = new CTMsg(CTMsg.EMMsg.MsgValue.ToString());
        tmsg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_TrialsReq);
        tmsg.SetInt("Value", Floor);
        CTMsgProc.Instance.SendTMsg(tmsg);
    }
}

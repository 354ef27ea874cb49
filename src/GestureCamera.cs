/*
 * Turns pinch and drag gestures into zoom and pan of the camera this component sits on, then
 * pushes the view back inside the rectangle of the registered GestureCameraTarget. A pinch changes
 * orthographic size within MinSize and MaxSize. A drag follows the finger that started it and
 * moves the camera by the viewport distance covered since the last update. Both end in
 * CheckCameraPotion, which needs SetSpriteTarget to have run first. Nothing responds while the
 * static Lock is true, its initial value.
 */
using System;
using UnityEngine;

public class GestureCamera : MonoBehaviour {

    public enum GestureMode
    {
        Nothing,
        Pinch,
        Drag
    }

    /// <summary>
    /// Shared by every instance; it starts true, so gestures are ignored until other code clears
    /// it.
    /// </summary>
    public static bool Lock = true;

    // 滚屏目标
    protected GestureCameraTarget m_pTargerRender;

    // 当前模式
    private GestureMode currMode;

    // 缩放比例
    public float pinchScaleFactor = 0.02f;

    // 缩放移动比例
    public float pinchMoveFactor = 1f;

    // 最小尺寸
    public float MinSize = 0.5f;

    // 最大尺寸
    public float MaxSize = 1f;

    // 拖拽
    private Vector3 DragStartedPos = Vector3.zero;// 拖拽开始位置
    // 当前拖拽的手指
    private int dragFingerIndex = -1;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Example: size 0.8 with Delta 10 and pinchScaleFactor 0.02 gives 0.6, and a larger pinch
    /// stops at MinSize 0.5. A positive Delta shrinks the size and so zooms in.
    /// </summary>
    void OnGesturePinch(PinchGesture gesture)
    {
        if (Lock) return;

        // Start Pinach
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            this.currMode = GestureMode.Pinch;
        }
        // Update Pinch
        else if (gesture.Phase == ContinuousGesturePhase.Updated)
        {
            if (this.currMode != GestureMode.Pinch) return;

            // 设置缩放
            float nsize = camera.orthographicSize;
            nsize -= gesture.Delta * pinchScaleFactor;
            nsize = Mathf.Clamp(nsize, MinSize, MaxSize);

            camera.orthographicSize = nsize;
            // 检查位置是否合法
            CheckCameraPotion();
        }
        // 结束
        else if (currMode == GestureMode.Pinch)
        {
            // Any phase other than start or update ends a pinch in progress.
            this.currMode = GestureMode.Nothing;
        }
    }

    void OnGestureDrag(DragGesture gesture)
    {
        if (Lock) return;
        // A drag is ignored while a pinch is active.
        if (currMode == GestureMode.Pinch) return;

        FingerGestures.Finger finger = gesture.Fingers[0];
        // 开始拖拽
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            // Remembers the start point in viewport units and the finger, so updates from other
            // fingers are skipped.
            DragStartedPos = GetBattleCameraViewPos(gesture.Position);
            dragFingerIndex = finger.Index;
        }
        else if (finger.Index == dragFingerIndex)
        {
            if (gesture.Phase == ContinuousGesturePhase.Updated)
            {
                // 设置位置
                Vector3 pos = GetBattleCameraViewPos(gesture.Position);
                // The viewport step since the last point, added to the viewport centre 0.5, is
                // converted to the world point the camera moves to.
                Vector3 indep = DragStartedPos - pos;

                // 没有加上摄像机自己的高度(-400)
                Vector3 nPos = GetBattleCameraV2W(new Vector3(0.5f + indep.x, 0.5f + indep.y, indep.z));
                Debug.Log(pos + "  " + DragStartedPos);
                transform.position = nPos * pinchMoveFactor;

                // 检查位置
                CheckCameraPotion();

                // Storing the current point makes each update move by the step since the previous
                // one, not since the drag began.
                DragStartedPos = pos;
            }
            // 结束
            else
            {
                this.currMode = GestureMode.Nothing;
                dragFingerIndex = -1;
            }
        }
    }

    // 获得UI Camera位置
    private Vector3 GetUICameraWorldPos(Vector2 screenPos)
    {
        // The UI helpers use UICamera.currentCamera; the battle helpers below use this object's
        // camera.
        return UICamera.currentCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
    }

    private Vector3 GetUICameraViewPos(Vector2 screenPos)
    {
        return UICamera.currentCamera.ScreenToViewportPoint(new Vector3(screenPos.x, screenPos.y, 0));
    }


    // 获得Camera位置
    private Vector3 GetBattleCameraViewPos(Vector2 screenPos)
    {
        return camera.ScreenToViewportPoint(new Vector3(screenPos.x, screenPos.y, 0));
    }

    // 获得Camra世界位置
    private Vector3 GetBattleCameraV2W(Vector3 viewPos)
    {
        return camera.ViewportToWorldPoint(new Vector3(viewPos.x, viewPos.y, 0));

    }

    // 设置渲染目标
    public void SetSpriteTarget(GestureCameraTarget pTarget)
    {
        // Stores the target that CheckCameraPotion reads, so it must be set before any gesture
        // reaches that check.
        Debug.LogWarning("GestureCamera Target:" + pTarget.name + " CameraName:" + camera.name);
        m_pTargerRender = pTarget;
    }

    //检验摄像机位置
    public bool CheckCameraPotion()
    {

        // Finds the view's world corners at the target's depth, and each edge past the target's
        // bounds adds its overshoot to a correction. Example: a left edge at -12 against a bound
        // of -10 moves the camera +2 in x. When the view is wider than the bounds, the left and
        // right corrections add up. Returns true in every case.
        Vector3 barLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, m_pTargerRender.transform.position.z));
        Vector3 barRight = camera.ViewportToWorldPoint(new Vector3(1, 1, m_pTargerRender.transform.position.z));
        
        Vector3 independ = Vector3.zero;
        // 左边
        if (barLeft.x < m_pTargerRender.m_tranLeftBottom.position.x)
        {
            independ += new Vector3(m_pTargerRender.m_tranLeftBottom.position.x - barLeft.x, 0, 0);
        }
        // 底部
        if (barLeft.y < m_pTargerRender.m_tranLeftBottom.position.y)
        {
            independ += new Vector3(0, m_pTargerRender.m_tranLeftBottom.position.y - barLeft.y, 0);
        }
        // 右边
        if (barRight.x > m_pTargerRender.m_tranRightTop.position.x)
        {
            independ += new Vector3(m_pTargerRender.m_tranRightTop.position.x - barRight.x, 0, 0);
        }
        // 上边
        if (barRight.y > m_pTargerRender.m_tranRightTop.position.y)
        {
            independ += new Vector3(0, m_pTargerRender.m_tranRightTop.position.y - barRight.y, 0);
        }

        transform.position += independ;
        
        return true;
    }


}

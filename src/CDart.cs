using UnityEngine;
using System;

/// <summary>
/// Projectile flown along a ballistic arc from srcPos to dstPos after a start delay; the component
/// destroys itself once the flight time T has passed.
/// </summary>
public class CDart : MonoBehaviour
{
    public const float G = 9.8f;
 
    public float V0 { get; set; }
 
    // 仰角
    public float Sita { get; set; }
 
    public float Smax { get; set; }
 
    public float H { get; set; }
 
    public float T { get; set; }
 
    public bool bMoving { get; set; }
 
    public static Vector3 srcPos = new Vector3();
    public static Vector3 dstPos = new Vector3();
    private Vector3 flightSrc;
    private Vector3 flightDst;
    private float nowT = 0;
    public float fWaitSecond { get; set; }

    public float fHighLimit { get; set; }

    public bool isEnd { get; set; }

	public void Update(){
        if (fWaitSecond > 0)
        {
            fWaitSecond -= Time.deltaTime;
            return;
        }

        UpdateObj(Time.deltaTime);
	}
 
    /// <summary>
    /// Start and end points go into static fields, so every CDart shares one srcPos and dstPos;
    /// each dart also keeps its own copy, which its flight uses.
    /// </summary>
    public void Init(Vector3 srDst, Vector3 vtDst)
    {
        // Distance is measured from this dart's start point, so the delay and height come from it.
        float dist = (srDst - vtDst).magnitude;
        fWaitSecond = dist / 3;

        fHighLimit = dist * 2;
        Sita = Mathf.PI/4;
        V0 = Mathf.Sqrt(dist * G / (float)System.Math.Sin(2 * Sita));
        srcPos.x = srDst.x;
        srcPos.y = srDst.y;
        srcPos.z = srDst.z;
        dstPos.x = vtDst.x;
        dstPos.y = vtDst.y;
        dstPos.z = vtDst.z;
        flightSrc = srcPos;
        flightDst = dstPos;
        Debug.Log("x: " + srcPos.x + ", y: " + srcPos.y + " - x: " + dstPos.x + ", y: " + dstPos.y);

        // V0 is chosen so that Smax equals the distance between the two points.
        T = 2 * V0 * (float)System.Math.Sin(Sita) / G;

        H = V0 * V0 * (float)System.Math.Sin(Sita) * (float)System.Math.Sin(Sita) / 19.6f;
 
        Smax = 2 * V0 * V0 * (float)System.Math.Sin(Sita) * (float)System.Math.Cos(Sita) / G;
    }
    private void UpdateObj(float pass){
 
        // nowT is compared before it is advanced, so one more position update runs after nowT
        // first passes T.
        if ((T < nowT))
        {
            UnityEngine.GameObject.Destroy(this);
            isEnd = true;
        	return;
        }
 
        nowT += pass;
 
        // 当前X轴位移分量
        float V0X = V0 * (float)System.Math.Cos(Sita) * nowT;
 
        // 当前Y轴位移分量
        float V0Y = V0 * (float)System.Math.Sin(Sita) * nowT - G * nowT * nowT / 2;
        
        // 根据速度分量计算位移
        Vector3 p = this.transform.localPosition;
        p.x = (flightDst.x - flightSrc.x) / Smax * V0X;
        p.y = ((fHighLimit / H - 1) * V0Y);

        double t = (double)(Vector3.Angle(flightSrc, flightDst) * Mathf.Deg2Rad);
        p.z = (float)System.Math.Sin(t) * p.x;
        // 位移赋值
        this.transform.localPosition = p;
    }
}

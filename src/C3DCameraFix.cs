using UnityEngine;

/// <summary>
/// 3D摄像机適配2D全屏(保持 16:9 的设定比例)
/// </summary>
public class C3DCameraFix : MonoBehaviour {

    public float fOriginXPos;
	protected Camera objCamera;
    public float nXScale = 16;
    public float nYScale = 9;


	// Use this for initialization
	void Start () {
		objCamera = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
	}
    private void RefreshScale()
    {
		if(objCamera != null)
		{
			// Example: 16/9 = 1.778 on a 4:3 screen (1.333) gives an offset of 0.222, so the
			// viewport shifts 0.222 left of fOriginXPos.
			float fRate = nXScale/nYScale;
			float fScrRate = (float)Screen.width/Screen.height;

			float fOffset = (fRate - fScrRate)/2;
			// Only x changes; width and height keep their current values.
			objCamera.rect = new Rect(fOriginXPos - fOffset, objCamera.rect.y, objCamera.rect.width, objCamera.rect.height);
		}

    }
}

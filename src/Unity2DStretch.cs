/*
 * Scales a transform to fit the main camera. It uses the mesh or sprite scale from Unity2DTool,
 * depending on currMode. It stretches once at Start and, in RealTime mode, again whenever the
 * scale, camera size or mode differs from what the last Stretch recorded.
 */
using UnityEngine;


[AddComponentMenu("Unity2D/Stretch")]
[ExecuteInEditMode]
public class Unity2DStretch : MonoBehaviour {

	public enum Format
	{
		Sprite,
		Mesh,
	}
    
	public enum UpdeteMode
	{
		Once,
		RealTime,
	}
	
	public Format currMode;
	
	public UpdeteMode updateMode = UpdeteMode.RealTime;

	public Transform transf;

	private Vector3 lastScale = Vector3.zero ;

	private float cameraSize ;

	private Format lastMode = Format.Mesh;


    void  Start()
    {
        CheckComponent();

		Stretch();
    }

    void  Update() {

		if(updateMode != UpdeteMode.RealTime)
		{
			return ;
		}

		// Stretch sets the very scale it then records, so any outside change to the scale is
		// overwritten on the next frame.
		if(Mathf.Abs(lastScale.x - transf.localScale.x) > float.Epsilon
		   || Mathf.Abs(lastScale.y - transf.localScale.y) > float.Epsilon
		   || Mathf.Abs(lastScale.z - transf.localScale.z) > float.Epsilon
		   || Mathf.Abs(cameraSize - Unity2DTool.CameraSize) > float.Epsilon
		   || currMode != lastMode)
		{
			Stretch();
		}
    }
	
	private void CheckComponent()
	{
		if(transf == null)
			transf = transform ;
	}

	public void Stretch()
	{
		CheckComponent() ;

		cameraSize = Unity2DTool.CameraSize ;

		switch(currMode)
		{
		case Format.Mesh :{
				transf.localScale = Unity2DTool.StretchSize ;
				break;
			}
			
		case Format.Sprite :{
				transf.localScale = Unity2DTool.StretchSpriteSize;
				break;
			}
		}
		
		// Recorded after the write, so Update sees no difference until something changes.
		lastMode = currMode ;

		lastScale = transf.localScale;
		
	}
}

/*
 * Turns the object about its Z axis in steps of speedAngle degrees, at most mFPS steps per second,
 * with Invert reversing the direction.
 */
using UnityEngine;

public class UIRotation : MonoBehaviour
{
	public int mFPS = 60;
    public bool Invert;

	public float speedAngle = 60f;
	private float mDelta = 0f;
	
	Quaternion rotation;

	void Start()
	{
		rotation.eulerAngles = new Vector3(0f, 0f, Invert ? speedAngle : -speedAngle);
	}

	// Update is called once per frame
	void Update ()
    {
		if (Application.isPlaying && mFPS > 0f)
		{
			mDelta += Time.deltaTime;
			float time = 1f / mFPS;

			// At most one step is taken per frame, and leftover time carries into the next frame.
			if (time < mDelta)
			{
				mDelta = (time > 0f) ? mDelta - time : 0f;
				transform.localRotation *= rotation;
			}
		}
	}
}
